/*
 * Turns one pointer's position relative to a center point into one of four d-pad directions,
 * swapping and rotating the image sprite and raising a static event on every change. A pointer
 * claims the pad on enter and steers it while dragging. It releases the pad when the drag ends,
 * when the pointer exits without dragging, or when the pad is disabled, and each release resets
 * the direction to None. The center comes from the parent rect and a canvas-to-screen scale set in
 * Start, and in dynamic placement the parent is hidden on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class JoystickDPad : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDragHandler, IEndDragHandler {
	
	public RectTransform canvas;

	public Image image;
	public Sprite defaultSprite;
	public Sprite upSprite;

	private DPadDirection direction;
	/// <summary>
	/// Minimum pixel distance from the center before a direction is chosen; it stays 0 unless
	/// dynamic placement sets it.
	/// </summary>
	private float threshold;
	private float scale = 1f;

	public delegate void DPadAction (DPadDirection direction);
	public static event DPadAction OnDPadDirectionChanged; 
	public RectTransform rectTransform;
	private Vector2 centerPos;
	public DPadPosition dpadPosition;
	public RectTransform parentRect;

	/// <summary>
	/// -1 means no pointer owns the pad; otherwise only events from this pointer id are handled.
	/// </summary>
	private int pointerId = -1;
	public int PointerId{
		get{ return pointerId; }
	}

	private Vector2 screenSize;

	void Start () {

		screenSize = new Vector2 (Screen.width, Screen.height);

		// Scale converts canvas units to screen pixels, e.g. a 1080-high screen over a 540-high
		// canvas gives 2; width is used only when the heights already match.
		if (screenSize.y != canvas.sizeDelta.y) {
			scale = screenSize.y / canvas.sizeDelta.y;
		}else{
			scale = screenSize.x / canvas.sizeDelta.x;

		}

		direction = DPadDirection.None;
		SetCenterPosition ();

	}

	/// <summary>
	/// On first activation this runs before Start, so the center here uses scale 1 and a zero
	/// screen size until Start recomputes it.
	/// </summary>
	void OnEnable(){
		image.sprite = defaultSprite;
		pointerId = -1;
		direction = DPadDirection.None;
		SetCenterPosition ();

	}

	void OnDisable(){
		pointerId = -1;
		ChangeDirection (DPadDirection.None);
	}

	private void SetCenterPosition(){

		//fixed position
		if (dpadPosition == DPadPosition.Left) {
			
			// Left placement: the center is the anchored offset plus half the size, converted to
			// pixels and multiplied by the parent's x scale.
			centerPos = (parentRect.anchoredPosition + parentRect.sizeDelta / 2) * scale * parentRect.localScale.x;

		} 
		//dpad on the right
		else if (dpadPosition == DPadPosition.Right) {

			// Right placement measures from the right screen edge: the x offset minus half this
			// rect's width is added to the screen width.
			Vector2 halfRect = new Vector2 (parentRect.anchoredPosition.x - (rectTransform.sizeDelta.x / 2), parentRect.anchoredPosition.y + (rectTransform.sizeDelta.y / 2)) * scale;
			centerPos = new Vector2 (screenSize.x + halfRect.x, halfRect.y);

		} 
		//dynamic position
		else if (dpadPosition == DPadPosition.Dynamic) {
			
			// Dynamic placement uses a 1-pixel dead zone and centers on the parent's anchored
			// position in pixels.
			threshold = 1f;
			centerPos = (parentRect.anchoredPosition) * scale;

		}

	}

	public void OnPointerEnter	(PointerEventData eventData)
	{ 
		if (pointerId == -1) {
			SelectPointer (eventData);
		}

	}

	public void OnDrag (PointerEventData eventData)
	{
		
		if (eventData.pointerId == pointerId) {

			SelectDirection (eventData.position);
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{

		if (eventData.pointerId == pointerId) {
			pointerId = -1;
			ChangeDirection (DPadDirection.None);

			// A dynamic pad is only shown while a pointer holds it.
			if (dpadPosition == DPadPosition.Dynamic) {
				parentRect.gameObject.SetActive (false);
			}
		}

	}

	public void OnPointerExit (PointerEventData eventData)
	{

		//set the state of the joystick to free
		if (!eventData.dragging && eventData.pointerId == pointerId) {
			pointerId = -1;
			ChangeDirection (DPadDirection.None);

			if (dpadPosition == DPadPosition.Dynamic) {
				parentRect.gameObject.SetActive (false);
			}

		} 
	}

	private void ChangeDirection(DPadDirection dir){

		// Only a real change updates the sprite and fires the event, so staying in one sector does
		// nothing.
		if (direction != dir) {													// check if the direction changed

			if (dir == DPadDirection.None) {									//set to default sprite
				image.sprite = defaultSprite;

			} else {															//set to up sprite and rotate to the correct direction

				image.sprite = upSprite;

				// The single up sprite is rotated about z: Right -90, Down 180, Left 90 degrees.
				switch (dir) {
					case DPadDirection.Up:
						image.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
						break;
					case DPadDirection.Right:
						image.transform.localEulerAngles = new Vector3 (0f, 0f, -90f);
						break;
					case DPadDirection.Down:
						image.transform.localEulerAngles = new Vector3 (0f, 0f, 180f);
						break;
					case DPadDirection.Left:
						image.transform.localEulerAngles = new Vector3 (0f, 0f, 90f);
						break;
				}
			}

			direction = dir;		//update direction

			//call the event if needed
			if (OnDPadDirectionChanged != null) {
				OnDPadDirectionChanged (direction);
			}

		}
	}

	private void SelectPointer(PointerEventData eventData){

		// A new pointer is taken only while the direction is None.
		if (direction == DPadDirection.None) {
			
			pointerId = eventData.pointerId;
			// Setting pointerDrag routes this pointer's later drag and end-drag events to this
			// object even though the press began elsewhere.
			eventData.pointerDrag = gameObject;	

			SelectDirection (eventData.position);


		}
	}

	private void SelectDirection(Vector2 pos){

		var distance = Vector2.Distance (pos, centerPos);		// calculate the distance

		if (distance > threshold) {

			Vector2 dragDirection = (pos - centerPos).normalized;

			// A normalized component above 0.7 picks the axis, e.g. (0.8, 0.6) gives Right;
			// near-diagonal vectors like (0.707, 0.707) match no branch and keep the previous
			// direction.
			if (dragDirection.y > 0.7f && dragDirection.x > -0.7f && dragDirection.x < 0.7f) {
				ChangeDirection (DPadDirection.Up);
			} else if (dragDirection.y < -0.7f && dragDirection.x > -0.7f && dragDirection.x < 0.7f) {
				ChangeDirection (DPadDirection.Down);
			} else if (dragDirection.x > 0.7f && dragDirection.y > -0.7f && dragDirection.y < 0.7f) {
				ChangeDirection (DPadDirection.Right);
			} else if (dragDirection.x < -0.7f && dragDirection.y > -0.7f && dragDirection.y < 0.7f) {
				ChangeDirection (DPadDirection.Left);
			}
		} else {
			ChangeDirection (DPadDirection.None);
		}
	}

}
