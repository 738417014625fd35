/*
 * Shows a start prompt while the player has no movement direction and hides it once one is chosen,
 * checking the player's last added direction every frame. The text depends on the selected
 * controller: the swipe wording for Dynamic, and the choose-direction wording otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControllerInfoPanelScript : MonoBehaviour
{
    private readonly string chooseDirectionMessage = "CHOOSE A DIRECTION\nTO START";
    private readonly string swipeMessage = "SWIPE ANY DIRECTION\nTO START";
    private readonly string keyboardMessage = "USE ARROWS OR WASD\nTO START";

    public TextMeshProUGUI InfoText;

    /// <summary>
    /// Starts true, so the first frame with no direction counts as a change and shows the prompt.
    /// </summary>
    private bool promptHidden = true;

    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.Player.LastAddedDirection != UnitDirection.None && !promptHidden)
        {
            promptHidden = true;
            InfoText.gameObject.SetActive(false);
        }
        else if (GameManager.Instance.Player.LastAddedDirection == UnitDirection.None && promptHidden)
        {
            promptHidden = false;
            if (GameManager.Instance.SelectedController == ControllerType.Dynamic)
                InfoText.text = swipeMessage;
            else
                InfoText.text = chooseDirectionMessage;
            InfoText.gameObject.SetActive(true);
        }
    }
}
