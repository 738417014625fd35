/// <summary>
/// One extra analytics parameter, added by name to a UI event.
/// </summary>
public class AnalyticExtra
{
    public string name;
    public string value;

    public AnalyticExtra(string name, string value)
    {
        this.name = name;
        this.value = value;
    }
}
