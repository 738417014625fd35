/*
 * Pre-game popup offering a longer starting length for watching a rewarded ad. Each show picks a
 * random length, fills the comparison texts and sprites from the selected skin, and counts shows
 * per session for analytics. Watch shows a loaded ad and waits for the result event, which is
 * subscribed only while the screen is enabled. A finished ad starts the game with the offered
 * length, while Close, a missing ad or an unfinished ad start it with -1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using FyberPlugin;

public class StartOfferScreen : UIScreen
{
    public RectTransform container;

    public Animator PanelAnim;
    public Animator offerAnim;

    public Button WatchButton;
    public Button CloseButton;

    public Image shortSnakeHead;
    public Image shortSnakeTail;

    public Image longSnakeHead;
    public Image longSnakeTail;

    public TextMeshProUGUI longLengthText;
    public TextMeshProUGUI shortLengthText;
    public TextMeshProUGUI percentageText;

    /// <summary>
    /// Counts shows within the current session; it is reset when the session number changes.
    /// </summary>
    private int showPopupCounter = 0;
    private int m_Length;
    /// <summary>
    /// The session the counter belongs to, compared with Utils.instance.SessionCount on every show.
    /// </summary>
    private int session = -1;
    public int Length
    {
        get
        {
            return m_Length;
        }
        set
        {
            m_Length = value;
        }
    }

    AnalyticExtra extra = new AnalyticExtra("ShowCount", "0");

    private void Awake()
    {
        WatchButton.onClick.AddListener(() =>
        {
            AnalyticManager.SendEvent("UI_Button_StartLongerPopup_Watch");
            AnalyticManager.LogUI_ButtonEvent("StartLongerPopup", "Watch");
            AnalyticManager.SendEvent(string.Format("UI_Button_StartLongerPopup{0}_Watch", showPopupCounter));
            extra.value = showPopupCounter.ToString();
            AnalyticManager.LogUI_ButtonEvent("StartLongerPopup", "Watch", extra);

            // Without a loaded ad the game starts at once with -1, the same as Close.
            if (AdManager.Instance.IsRewardedAdLoaded())
            {
                // Counted before the ad is shown, whatever its outcome.
                DataManager.RewardedAdCount++;
                AnalyticManager.SetRewardedFirebaseAnalyticUserProperty(DataManager.RewardedAdCount);
                AdManager.Instance.ShowRewardedAd(AdManager.RewardedAdFrom.BigButton);
            }
            else
            {
                GameManager.Instance.StartGame(-1);
            }
        });

        CloseButton.onClick.AddListener(() =>
        {
            AnalyticManager.SendEvent("UI_Button_StartLongerPopup_Close");
            AnalyticManager.LogUI_ButtonEvent("StartLongerPopup", "Close");
            AnalyticManager.SendEvent(string.Format("UI_Button_StartLongerPopup{0}_Close", showPopupCounter));
            extra.value = showPopupCounter.ToString();
            AnalyticManager.LogUI_ButtonEvent("StartLongerPopup", "Close", extra);
            GameManager.Instance.StartGame(-1);
        });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
    }

    private void Start()
    {
        offerAnim.transform.localScale *= Values.Instance.CanvasScale;
    }

    public override void ShowScreen()
    {
        base.ShowScreen();

        if(session != Utils.instance.SessionCount)
        {
            session = Utils.instance.SessionCount;
            showPopupCounter = 0;
        }

        showPopupCounter++;
        AnalyticManager.SendEvent("UI_Popup_StartLonger");
        AnalyticManager.LogUI_PopupEvent("StartLonger");
        AnalyticManager.SendEvent(string.Format("UI_Popup_StartLonger{0}", showPopupCounter));
        AnalyticManager.LogUI_PopupEvent("StartLonger", showPopupCounter.ToString());

        // The integer Random.Range excludes its maximum, so Length runs from OfferMinLength to
        // OfferMaxLength minus one.
        Length = Random.Range(Values.Instance.OfferMinLength, Values.Instance.OfferMaxLength);
        longLengthText.text = string.Format("{0}m", Length);
        shortLengthText.text = string.Format("{0}m", Values.Instance.CharacterLength);

        // The length difference is divided by the base length cast to float, so it is not
        // truncated, then multiplied by 100: a length of 150 against 100 gives 50, shown as "%50
        // Longer".
        percentageText.text = string.Format("%{0:G7} Longer", ((Length - Values.Instance.CharacterLength) / (float)Values.Instance.CharacterLength) * 100);

        longSnakeHead.sprite = shortSnakeHead.sprite = SkinCollection.Instance.selectedSkinItem.SkinObject.skinSprites.headSprite;

        longSnakeTail.sprite = shortSnakeTail.sprite = SkinCollection.Instance.selectedSkinItem.SkinObject.skinSprites.tailSprite;

        // Restarts the Show animation from time zero on every show.
        PanelAnim.Play("Show", 0, 0f);
    }

    private void AdManager_OnRewardedAdResult(AdManager.RewardedAdFrom from, AdStatus status, AdManager.RewardedVideoResult result)
    {
        // Only results for BigButton are handled; results from other sources are ignored here.
        if (from == AdManager.RewardedAdFrom.BigButton)
        {
            if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
            {
                AnalyticManager.SendEvent("AD_StartLonger");
                AnalyticManager.LogUI_PopupEvent("AD_StartLonger");
                AnalyticManager.SendEvent(string.Format("AD_StartLonger{0}", showPopupCounter));
                AnalyticManager.LogUI_PopupEvent("AD_StartLonger", showPopupCounter.ToString());
                GameManager.Instance.StartGame(Length);
                // Incremented only after a finished ad; SkinSelector reads this count for the
                // StartLongerCount condition.
                DataManager.TotalStartLongerCount++;
            }
            else
            {
                GameManager.Instance.StartGame(-1);
            }
        }
    }
}
