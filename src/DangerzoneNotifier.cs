/*
 * Singleton UI that switches among three warning states for the play area: everything hidden, a
 * warning popup with an icon, or the popup with a countdown of seconds left. Callers pass the
 * state and, for the danger state, the remaining time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DangerzoneNotifier : MonoBehaviour
{
    private static DangerzoneNotifier _instance;

    public GameObject WarningPopup, Countdown, WarningIcon;
    public TextMeshProUGUI TimeCounter;

    private MessageType _type;

    public static DangerzoneNotifier Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // Each Awake overwrites the static field, so the instance that woke most recently is the
        // one returned.
        _instance = this;
    }

    public void ShowMessage(MessageType mType, float time = 0f)
    {
        switch (mType)
        {
            case MessageType.None:
                WarningPopup.SetActive(false);
                Countdown.SetActive(false);
                WarningIcon.SetActive(false);
                break;
            case MessageType.WarningZone:
                WarningPopup.SetActive(true);
                Countdown.SetActive(false);
                WarningIcon.SetActive(true);
                break;
            case MessageType.DangerZone:
                WarningPopup.SetActive(true);
                WarningIcon.SetActive(false);
                Countdown.SetActive(true);
                // Shown with two decimals, so 3.14159 appears as "3.14". The other states ignore
                // the time.
                TimeCounter.text = time.ToString("0.00");
                break;
        }
    }

    public enum MessageType
    {
        None,
        WarningZone,
        DangerZone
    }
}
