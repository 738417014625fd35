/*
 * Keeps one camera following a target on chosen axes with an offset, and eases its orthographic
 * size toward TargetSize in about twenty equal steps. Awake registers the instance, sets the
 * starting size and builds four child trigger colliders. Each Update moves the camera and, while
 * the size still differs from TargetSize, steps it and refits those colliders to the new size.
 * Other code can ask whether a point lies inside the visible area, a wider area or an area scaled
 * by lodDistance.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowingCamera : MonoBehaviour
{
	/// <summary>
	/// The first camera to run Awake keeps this slot; any later one destroys itself.
	/// </summary>
	static FollowingCamera instance = null;

	public Camera _Camera;

	/// <summary>
	/// Target Transform
	/// </summary>
	public Transform target;

	/// <summary>
	/// Camera's Transform component
	/// </summary>
	Transform _transform;

	/// <summary>
	/// Camera's target orthographic size. 
	/// </summary>
	private float _targetSize;
	/// <summary>
	/// Fixed per-call size change, set whenever TargetSize is assigned; it stays zero until then,
	/// so the size does not move.
	/// </summary>
	private float _step;

	#region Unity Inspector Expose Fields
	public Vector3 offset;



	public bool follow_x = false;
	public bool follow_y = false;
	public bool follow_z = false;

	#endregion
 
	/// <summary>
	/// Camera component
	/// </summary>
	private static Camera cam;

	/// <summary>
	/// Position of camera.
	/// </summary>
	private Vector3 currentPos;

	[HideInInspector]
	public Bounds camBound;

	/// <summary>
	/// Multiplies the orthographic size to get the LOD box height; a value of 2 matches the visible
	/// area.
	/// </summary>
	public float lodDistance;

	[HideInInspector]
	public Bounds lodBound;

	[HideInInspector]
	public Bounds lod0Bound;

	/// <summary>
	/// List of edges
	/// </summary>
	private List<BoxCollider2D> cameraEdges = new List<BoxCollider2D>();

	/// <summary>
	/// Position of four edges
	/// </summary>
	private Vector3 tmpPos;

	public static FollowingCamera Instance
	{
		get { return instance; }
	}

	public float TargetSize
	{
		get { return _targetSize; }
		set
		{
			_targetSize = value;
			// Example: size 5 and target 7 give a step of 0.1, so about 20 Update calls reach the
			// target. This reads cam, so TargetSize must not be set before Awake has run.
			_step = Mathf.Abs((cam.orthographicSize - _targetSize) / 20);
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A second camera removes itself and leaves the shared static camera as it is.
			Destroy(this.gameObject);
			return;
		}
		_transform = transform;
		// cam is static and is set only by the surviving instance.
		cam = GetComponent<Camera>();
		cam.orthographicSize = Values.Instance.InitialCameraSize;

		// The colliders must exist before the first SetEdges call, which happens on the first size
		// change.
		CreateCameraEdges();
	}

	void Update()
	{
		SetCurrentPosition();
	}

	/// <summary>
	/// Allows changing Camera target.
	/// </summary>
	/// <param name="target">New target.</param>
	public void SetTarget(Transform target)
	{
		this.target = target;
		SetCurrentPosition();
	}

	/// <summary>
	/// Sets the current position.
	/// </summary>
	private void SetCurrentPosition()
	{
		Vector3 cameraPos = this._transform.localPosition;
		Vector3 targetPos = this.target != null ? this.target.localPosition : Vector3.zero;

		// The check uses the full offset position, but only the enabled axes are copied, so
		// disabled axes keep their current values.
		if (this.target != null && cameraPos != (targetPos + this.offset))
		{
			Vector3 newPos = cameraPos;
			if (follow_x)
				newPos.x = targetPos.x + this.offset.x;
			if (follow_y)
				newPos.y = targetPos.y + this.offset.y;
			if (follow_z)
				newPos.z = targetPos.z + this.offset.z;

			_transform.localPosition = newPos;
		}

		if (cam.orthographicSize != TargetSize)
		{
			// MoveTowards never overshoots, so the final step lands exactly on TargetSize and the
			// check above stops further resizing.
			cam.orthographicSize = Mathf.MoveTowards(cam.orthographicSize, TargetSize, _step);
			SetEdges();
		}
	}

	/// <summary>
	/// Gets the position at2 d. Z is not important.
	/// </summary>
	/// <returns>The position at2 d.</returns>
	public Vector3 GetPositionAt2D()
	{
		Vector3 pos = this.transform.localPosition;
		pos.z = 0;
		return pos;
	}

	public void OrthographicBounds()
	{
		float screenAspect = (float) Screen.width/ (float) Screen.height;
		float camHeight = cam.orthographicSize * 2;
		// The box is centred on the camera with a height of twice the orthographic size. Example:
		// size 5 on a 16:9 screen gives a box about 17.78 by 10.
		camBound = new Bounds(cam.transform.localPosition, new Vector3(camHeight * screenAspect, camHeight, 0));
	}

	public bool IsInsideOfCamera2D(Vector3 pos)
	{
		OrthographicBounds();
		if (pos.x > camBound.max.x || pos.x < camBound.min.x || pos.y > camBound.max.y || pos.y < camBound.min.y)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public bool IsInsideOfCamera2D(Vector3 pos, Vector3 camPos)
	{
		float screenAspect = (float)Screen.width / (float)Screen.height;
		// The factor 3 makes this box half again as tall as the visible one, centred on camPos
		// rather than on the camera.
		float camHeight = cam.orthographicSize*3;
		Bounds b = new Bounds(camPos, new Vector3(camHeight*screenAspect, camHeight, 0));
		if (pos.x > b.max.x || pos.x < b.min.x || pos.y > b.max.y || pos.y < b.min.y)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public void OrthographicBoundsLOD()
	{
		float screenAspect = (float) Screen.width / (float) Screen.height;
		float camHeight = cam.orthographicSize * lodDistance;
		lodBound = new Bounds(cam.transform.localPosition, new Vector3(camHeight * screenAspect, camHeight, 0));
	}

	public bool IsInsideOfLOD(Vector3 pos)
	{
		// The bounds are rebuilt on every call, so lodBound follows the current size, position and
		// lodDistance.
		OrthographicBoundsLOD();
		if (pos.x > lodBound.max.x || pos.x < lodBound.min.x || pos.y > lodBound.max.y || pos.y < lodBound.min.y)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public float GetEdgeDistance()
	{
		float screenAspect = (float) Screen.width/ (float) Screen.height;
		float camHeight = cam.orthographicSize;
		float camWidth = camHeight*screenAspect;

		// This is the distance from the centre to a corner, using the half-height and half-width.
		return Mathf.Sqrt(camHeight*camHeight + camWidth*camWidth);
	}

	/// <summary>
	/// Draw lines.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;

		// Shows lodBound as last computed, around the current position.
		float camWidthHalf = lodBound.size.x*0.5f;
		float camHeightHalf = lodBound.size.y*0.5f;

		Vector3 pos = transform.localPosition;

		Vector3 tl = new Vector3(pos.x - camWidthHalf, pos.y + camHeightHalf, 1);
		Vector3 tr = new Vector3(pos.x + camWidthHalf, pos.y + camHeightHalf, 1);
		Vector3 bl = new Vector3(pos.x - camWidthHalf, pos.y - camHeightHalf, 1);
		Vector3 br = new Vector3(pos.x + camWidthHalf, pos.y - camHeightHalf, 1);

		Gizmos.DrawLine(tl, tr);
		Gizmos.DrawLine(tr, br);
		Gizmos.DrawLine(br, bl);
		Gizmos.DrawLine(bl, tl);
	}

	/// <summary>
	/// Create edges for camera. The camera will be their parent.
	/// </summary>
	private void CreateCameraEdges()
	{
		// tmpPos is computed only here and reused by every SetEdges call, so later camera movement
		// does not change it.
		tmpPos = Camera.main.ScreenToWorldPoint(transform.localPosition);
		for (int i = 0; i < 4; i++)
		{
			GameObject go = new GameObject();
			go.name = "Edge";
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0, 0, 10);
			// The collider's layer is set from the CameraEdge entry.
			go.layer = GameLayers.CameraEdge.Value;
			var collider = go.AddComponent<BoxCollider2D>();
			collider.isTrigger = true;
			cameraEdges.Add(collider);
		}
	}

	/// <summary>
	/// Sets the edges.
	/// </summary>
	private void SetEdges()
	{
		float camheight = cam.orthographicSize;

		// Indices follow creation order. Example: with tmpPos (-6, 4) and a size of 3, the left
		// edge is 1 by 2 at x = -1.5 and the right edge is at x = 1.5.
		for (int i = 0; i < cameraEdges.Count; i++)
		{
			switch (i)
			{
				//left
				case 0:
					cameraEdges[i].size = new Vector2(1, Mathf.Abs(tmpPos.y) * camheight / 6);
					cameraEdges[i].transform.localPosition = new Vector2(tmpPos.x * camheight / 12, 0);
					break;

				//top
				case 1:
					cameraEdges[i].size = new Vector2(Mathf.Abs(tmpPos.x) * camheight / 6, 1);
					cameraEdges[i].transform.localPosition = new Vector2(0, tmpPos.y * camheight / 12);
					break;

				//right
				case 2:
					cameraEdges[i].size = new Vector2(1, Mathf.Abs(tmpPos.y) * camheight / 6);
					cameraEdges[i].transform.localPosition = new Vector2(-tmpPos.x * camheight / 12, 0);
					break;

				//bottom
				case 3:
					cameraEdges[i].size = new Vector2(Mathf.Abs(tmpPos.x) * camheight / 6, 1);
					cameraEdges[i].transform.localPosition = new Vector2(0, -tmpPos.y * camheight / 12);
					break;

			}
		}
	}
}
