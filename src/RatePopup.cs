/*
 * Runs the rate-the-app prompt and an optional rate button on the menu, and stores the player's
 * answer and a session mark in PlayerPrefs. Callers check CanShowRate after a game and then call
 * ShowPopup. The Rate and No buttons record Showed or Ignore, send analytics, refresh the menu
 * button and hide the popup with an animation. The menu button follows the stored status through
 * the session-count event and through direct refresh calls.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RatePopup : MonoBehaviour
{
    public enum RatePopupStatus
    {
        None,
        Showed,
        Remind,
        Ignore
    }

    public GameObject panel;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI rateText;
    public TextMeshProUGUI noText;
    public Button rateButton;
    public Button noButton;
    public Button rateButtonAtMenu;

    public static RatePopup instance = null;

    [SerializeField]
    private Animator m_Anim;

    private string title = "Do you enjoy playing?";
    private string message = "Your support with ratings and reviews can help us grow the game.";
    private string rate = "Rate Now";
    private string later = "Later";
    private string no = "No, thanks";

    private void Awake()
    {
        if (instance == null)
        {
 	        instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        titleText.text = title;
        rateText.text = rate;
        noText.text = no;

        rateButton.onClick.AddListener(() =>
        {
            RateStatus = RatePopupStatus.Showed;
        
            AnalyticManager.SendEvent("UI_Button_RateAppPopup_Yes");
            AnalyticManager.LogUI_ButtonEvent("RateAppPopup", "Yes", null);
            AnalyticManager.SetFirebaseUserProperty("Rate", "Yes");
        
            // Called directly so the menu button reflects the new status now, rather than at the
            // next session-count change.
            Utils_OnSessionCountChanged();

            Application.OpenURL(Utils.StorePageURLRate);
            HidePopup();
        });

        noButton.onClick.AddListener(() =>
        {
            RateStatus = RatePopupStatus.Ignore;
            // Records the session count at the moment of refusal; CanShowRate measures its session
            // gap from this stored value.
            RateSessionCount = Utils.instance.SessionCount;
        
            AnalyticManager.SendEvent("UI_Button_RateAppPopup_No");
            AnalyticManager.LogUI_ButtonEvent("RateAppPopup", "No", null);
            AnalyticManager.SetFirebaseUserProperty("Rate", "No");

            Utils_OnSessionCountChanged();
        
            HidePopup();
        });

        if (rateButtonAtMenu != null)
        {
            rateButtonAtMenu.onClick.AddListener(() =>
            {
                RateStatus = RatePopupStatus.Showed;

                Application.OpenURL(Utils.StorePageURLRate);

                AnalyticManager.SendEvent("UI_Button_MainMenu_RateApp");
                AnalyticManager.LogUI_ButtonEvent("MainMenu", "RateApp", null);
                AnalyticManager.SetFirebaseUserProperty("Rate", "Yes");

                rateButtonAtMenu.gameObject.SetActive(false);
            });
        }
    }

    private void OnEnable()
    {
        Utils.OnSessionCountChanged += Utils_OnSessionCountChanged;
    }

    private void OnDisable()
    {
        Utils.OnSessionCountChanged -= Utils_OnSessionCountChanged;
    }

    private void Utils_OnSessionCountChanged()
    {
        if (rateButtonAtMenu != null)
        {
            // The menu button is visible for Remind and Ignore, and hidden for None and Showed.
            if (RateStatus == RatePopupStatus.Remind)
            {
                rateButtonAtMenu.gameObject.SetActive(true);
            }
            else if (RateStatus == RatePopupStatus.Ignore)
            {
                rateButtonAtMenu.gameObject.SetActive(true);
            }
            else
            {
                rateButtonAtMenu.gameObject.SetActive(false);
            }
        }
    }

    public int RateSessionCount
    {
        get { return PlayerPrefs.GetInt("RateSessionCount", 0); }
        set { PlayerPrefs.SetInt("RateSessionCount", value); }
    }

    public RatePopupStatus RateStatus
    {
        // The status is stored as the enum member's name, so renaming a member stops values saved
        // under the old name from parsing.
        get { return (RatePopupStatus)System.Enum.Parse(typeof(RatePopupStatus), PlayerPrefs.GetString("RateStatus", RatePopupStatus.None.ToString())); }
        private set { PlayerPrefs.SetString("RateStatus", value.ToString()); }
    }

    public string RemindDate
    {
        // When no date is stored, the getter returns today's date, so the Remind check in
        // CanShowRate fails for the current day.
        get { return PlayerPrefs.GetString("RemindDate", System.DateTime.Now.ToString("M/d/yyyy")); }
        set { PlayerPrefs.SetString("RemindDate", value); }
    }

    public void ShowPopup()
    {
        panel.SetActive(true);
        
        m_Anim.Play("Show", 0, 0f);
    }

    public void HidePopup()
    {
        m_Anim.Play("Hide", 0, 0f);

        StartCoroutine(HidePanel());
    }

    public bool CanShowRate(float gameLength)
    {
        if (RateStatus == RatePopupStatus.None)
        {
            // For None, both thresholds must hold. Example: MinGameTime 60, AfterSession 3,
            // SessionCount 3 and no stored RateSessionCount (so 0); a game length of 90 gives 3 -
            // 0 = 3 and the method returns true. Showed and Ignore fall through to false.
            if (gameLength > Values.Instance.rate.MinGameTime && (Utils.instance.SessionCount - RateSessionCount) >= Values.Instance.rate.AfterSession)
            {
                return true;
            }
        }
        else if (RateStatus == RatePopupStatus.Remind)
        {
            if (gameLength > Values.Instance.laterRate.MinGameTime && (Utils.instance.SessionCount - RateSessionCount) >= Values.Instance.laterRate.AfterSession)
            {
                // Remind also requires the stored remind date to differ from today's date in the
                // same format, so this branch never returns true on the day held in RemindDate.
                if (!RemindDate.Equals(System.DateTime.Now.ToString("M/d/yyyy")))
                {
                    return true;
                }
            }
        }
        return false;
    }

    IEnumerator HidePanel()
    {
        // The first frame is skipped so the animator has entered the Hide state before its
        // normalized time is read. Without this wait, the check could read the previous, already
        // finished state and close the panel early.
        yield return new WaitForEndOfFrame();
        while (m_Anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            yield return new WaitForEndOfFrame();
        }

        panel.SetActive(false);
    }
}
