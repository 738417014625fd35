/*
 * Lets the player choose the dpad layout. Each SettingsControllerItem raises a static event with
 * its controller type when its button is pressed. The settings screen, subscribed to that event,
 * unmarks the previous item, marks the matching one and stores the type in GameManager. On show,
 * the screen marks the stored type the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsControllerItem : MonoBehaviour
{
	public delegate void ControllerItemActions(ControllerType type);
	/// <summary>
	/// Static, so a press on any item instance reaches every subscribed screen.
	/// </summary>
	public static event ControllerItemActions OnItemSelected;

	public ControllerType controllerType;
	public Image hover;

	public Button selectButton;
	public Image selectImage;
	public TextMeshProUGUI buttonLabel;
	public Sprite selectedSprite;
	public Sprite selectSprite;

	bool selected = false;

	readonly string SELECTED_TEXT = "Selected";
	readonly string SELECT_TEXT = "Select";

	void Start()
	{
		selectButton.onClick.AddListener(Handle_SelectButton);
	}

	void Handle_SelectButton()
	{
		if (OnItemSelected != null)
		{
			OnItemSelected.Invoke(controllerType);
		}
	}

	public void SetStatus(bool selected)
	{
		// Only a change of state updates the visuals; since the field starts false, a first
		// SetStatus(false) leaves the item as it was.
		if (this.selected != selected)
		{
			this.selected = selected;

			if (selected)
			{
				selectImage.sprite = selectedSprite;
				hover.enabled = true;
				buttonLabel.text = SELECTED_TEXT;
				// The selected item's button is disabled, so it can't raise the event again until
				// another item is chosen.
				selectButton.enabled = false;
				transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			}
			else
			{
				selectImage.sprite = selectSprite;
				hover.enabled = false;
				buttonLabel.text = SELECT_TEXT;
				selectButton.enabled = true;
				transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
	}
}

public class SettingsScreen : UIScreen
{
	public RectTransform container;
	public SettingsControllerItem leftController;
	public SettingsControllerItem dynamicController;
	public SettingsControllerItem rightController;
	public Button closeButton;

	SettingsControllerItem selectedController;

	void Start()
	{
		// Subscribed in Start and removed in OnDestroy, so the static event holds no destroyed screen.
		SettingsControllerItem.OnItemSelected += SelectController;
		closeButton.onClick.AddListener(() =>
		{
			AnalyticManager.SendEvent(string.Format("UI_Button_ControlPopup_Close_{0}", GameManager.Instance.SelectedController.ToString()));
			AnalyticManager.LogUI_ButtonEvent("ControlPopup", "Close", new AnalyticExtra("ControlType", GameManager.Instance.SelectedController.ToString()));
			UIScreenController.Instance.OpenMenu();
		});
	}

	void OnDestroy()
	{
		SettingsControllerItem.OnItemSelected -= SelectController;
	}

	public override void ShowScreen()
	{
		base.ShowScreen();

		AnalyticManager.SendEvent("UI_Popup_Control");
		AnalyticManager.LogUI_PopupEvent("Control", string.Empty);

		// Marks the item for the stored type; this also writes the same type back to GameManager.
		SelectController(GameManager.Instance.SelectedController);
	}

	void SelectController(ControllerType type)
	{
		// Null only before the first selection; afterwards the previous item is unmarked before
		// the new one is marked.
		if (selectedController != null)
		{
			selectedController.SetStatus(false);
		}

		switch (type)
		{
			case ControllerType.Right:
				selectedController = rightController;
				break;
			case ControllerType.Dynamic:
				selectedController = dynamicController;
				break;
			case ControllerType.Left:
				selectedController = leftController;
				break;
			// An unmatched type shows the left item, but the unmatched type itself is still stored
			// below.
			default:
				Debug.Log("Use left dpad as default");
				selectedController = leftController;
				break;
		}

		selectedController.SetStatus(true);
		GameManager.Instance.SelectedController = type;
	}
}
