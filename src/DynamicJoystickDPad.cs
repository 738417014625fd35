/*
 * Shows the d-pad where a free pointer presses this area and switches it to dynamic placement;
 * disabling this component hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DynamicJoystickDPad : MonoBehaviour, IPointerDownHandler {

	public JoystickDPad dpad;

	void OnDisable(){
		dpad.parentRect.gameObject.SetActive (false);
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// -1 means no pointer owns the d-pad, so a press during an active drag does not move it.
		if (dpad.PointerId == -1) {

			dpad.dpadPosition = DPadPosition.Dynamic;

			dpad.parentRect.transform.position = eventData.position;
			dpad.parentRect.gameObject.SetActive (true);

		}
	}
}
