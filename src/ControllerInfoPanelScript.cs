using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControllerInfoPanelScript : MonoBehaviour
{
    private readonly string message1 = "CHOOSE A DIRECTION\nTO START";
    private readonly string message2 = "SWIPE ANY DIRECTION\nTO START";
    private readonly string message3 = "USE ARROWS OR WASD\nTO START";

    public TextMeshProUGUI InfoText;

    /// <summary>
    /// Starts true so that the first frame with no direction shows the start prompt.
    /// </summary>
    private bool isChange = true;

    // Update is called once per frame
    void Update()
    {
        // State changes only on a transition, so the text and its visibility are set once per
        // change, not every frame.
        if (GameManager.Instance.Player.LastAddedDirection != UnitDirection.None && !isChange)
        {
            isChange = true;
            InfoText.gameObject.SetActive(false);
        }
        else if (GameManager.Instance.Player.LastAddedDirection == UnitDirection.None && isChange)
        {
            isChange = false;
            if (GameManager.Instance.SelectedController == ControllerType.Dynamic)
                InfoText.text = message2;
            else
                InfoText.text = message1;
            InfoText.gameObject.SetActive(true);
        }
    }
}
