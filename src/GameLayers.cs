/// <summary>
/// Layer numbers must match the layers defined in the project settings, since they are given to
/// GameObject.layer directly.
/// </summary>
public struct GameLayers
{
	public static readonly GameLayers Tail = new GameLayers(8, "Tail");
	public static readonly GameLayers Area = new GameLayers(9, "Area");
	public static readonly GameLayers HitBox = new GameLayers(10, "HitBox");
	public static readonly GameLayers Character = new GameLayers(11, "Character");
	public static readonly GameLayers Collectible = new GameLayers(12, "Collectible");

	public static readonly GameLayers InnerWall = new GameLayers(13, "InnerWall");

	public static readonly GameLayers OuterWall = new GameLayers(14, "OuterWall");

	public static readonly GameLayers CameraEdge = new GameLayers(15, "CameraEdge");

	
	/// <summary>
	/// Any instantiation of this struct should be via a public static field. In this case, it is
	/// GameLayers.Tail, GameLayers.Area, etc.
	/// </summary>
	private GameLayers(int value, string name)
	{
		this.name = name;
		this.value = value;
	}

	private readonly string name;
	private readonly int value;

	public int Value
	{
		get
		{
			return value;
		}
	}

	public string Name
	{
		get { return name; }
	}

	public override string ToString()
	{
		return name;
	}
}
