/*
 * Lets the player unlock a skin by watching rewarded ads. Each skin has a watch counter and a
 * cooldown, stored in PlayerPrefs under keys ending in the skin index. ShowScreen loads the skin's
 * data and activates the popup, and OnEnable then picks one of three states: a running countdown,
 * a watch button when an ad is loaded, or a no-video message. A finished ad tagged OpenSkin
 * reaches AdSucceed through the shared rewarded-ad event, and AdSucceed counts the view, starts
 * the cooldown and opens the congratulations screen when a skin is queued. Update ticks the
 * countdown until it runs out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardedSkinPopup : MonoBehaviour
{
    public Image skinHead;
    public Image skinTail;
    public GameObject NoVideoMessage;
    public GameObject CountdownMessage;
    public TextMeshProUGUI ConditionRemaining;
    public TextMeshProUGUI Countdown;
    bool isCountDownActive = false;
    public Button WatchAdButton;
    public Button CloseButton;

    private bool canShowRewardedAd = false;

    int skinIndex;
    int skinLimit;
    double timeLimit;
    string skinName;
    Transform[] ParentsChild;

    public string RewardedSkinCountdown
    {
        // The value "None" means no cooldown; any other value is the UTC start time of the
        // cooldown. For skin index 4 the key is RewardedSkinCountdown4.
        get { return PlayerPrefs.GetString("RewardedSkinCountdown" + skinIndex, "None"); }
        set { PlayerPrefs.SetString("RewardedSkinCountdown" + skinIndex, value); }
    }

    public int RewardedSkinCounter
    {
        get { return PlayerPrefs.GetInt("RewardedSkinCounter" + skinIndex, 0); }
        set { PlayerPrefs.SetInt("RewardedSkinCounter" + skinIndex, value); }
    }

    private void Awake()
    {
        CloseButton.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
        });

        WatchAdButton.onClick.AddListener(() =>
        {
            AnalyticManager.SendEvent(string.Format("UI_Button_SkinPopup_Watch"));
            AnalyticManager.LogUI_ButtonEvent("SkinPopup", "Watch", null);

            AnalyticManager.SendEvent(string.Format("UI_Button_SkinPopup{0}_Watch", skinName));
            AnalyticManager.LogUI_ButtonEvent("SkinPopup", string.Format("{0}Watch", skinName), null);

            AnalyticManager.SendEvent(string.Format("UI_Button_SkinPopup{0}_Watch{1}", skinName, RewardedSkinCounter));
            AnalyticManager.LogUI_ButtonEvent("SkinPopup", string.Format("{0}Watch{1}", skinName, RewardedSkinCounter), null);

            // Without a loaded ad, the popup closes and shows its siblings again instead of
            // waiting for an ad.
            if (AdManager.Instance.IsRewardedAdLoaded())
            {
                DataManager.RewardedAdCount++;
                AnalyticManager.SetRewardedFirebaseAnalyticUserProperty(DataManager.RewardedAdCount);

                AdManager.Instance.ShowRewardedAd(AdManager.RewardedAdFrom.OpenSkin);
            }
            else
            {
                // Aç ve objenin kapatmak için
                PopupOpen(false);
                this.gameObject.SetActive(false);
            }
        });

        // Captured once and includes every transform under the parent, inactive ones too.
        // PopupOpen filters this list down to the parent's direct children.
        ParentsChild = transform.parent.GetComponentsInChildren<Transform>(true);
    }

    private void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdWatched;

        // set status in OnEnable method
        canShowRewardedAd = CanShowRewardedAd();

        // The stored countdown is a UtcNow string written and parsed in the invariant culture, so
        // a culture change between saving and reading keeps the parse.
        if (RewardedSkinCountdown != "None")
        {
            // countdownStartDate keeps the parsed start time so Update can compute the remaining
            // time from it.
            countdownStartDate = System.Convert.ToDateTime(RewardedSkinCountdown, System.Globalization.CultureInfo.InvariantCulture);

            CountdownMessage.SetActive(true);
            NoVideoMessage.SetActive(false);
            WatchAdButton.gameObject.SetActive(false);
            isCountDownActive = true;

            AnalyticManager.SendEvent(string.Format("UI_Popup_Skin{0}_Counter", skinName));
            AnalyticManager.LogUI_PopupEvent("Skin", string.Format("{0}Counter", skinName));
        }
        else
        {
            // canShowRewardedAd is computed once per enable. An ad that finishes loading while the
            // popup is open does not bring back the watch button until the next enable.
            if (canShowRewardedAd)
            {
                CountdownMessage.SetActive(false);
                NoVideoMessage.SetActive(false);
                WatchAdButton.gameObject.SetActive(true);
                isCountDownActive = false;

                AnalyticManager.SendEvent(string.Format("UI_Popup_Skin{0}_WatchNow", skinName));
                AnalyticManager.LogUI_PopupEvent("Skin", string.Format("{0}WatchNow", skinName));
            }
            else
            {
                NoVideoMessage.SetActive(true);
                CountdownMessage.SetActive(false);
                WatchAdButton.gameObject.SetActive(false);
                isCountDownActive = false;

                AnalyticManager.SendEvent(string.Format("UI_Popup_Skin{0}_NoAds", skinName));
                AnalyticManager.LogUI_PopupEvent("Skin", string.Format("{0}NoAds", skinName));
            }
        }
    }

    System.DateTime countdownStartDate;

    private void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdWatched;

        NoVideoMessage.SetActive(false);
        CountdownMessage.SetActive(false);
        WatchAdButton.gameObject.SetActive(false);
        isCountDownActive = false;

        // Requesting an ad on close gives the next opening a chance to find one already loaded.
        if (!AdManager.Instance.IsRewardedAdLoaded())
        {
            AdManager.Instance.RequestRewardedAd();
        }
    }

    public void ShowScreen(SkinItem Skin)
    {
        skinHead.sprite = Skin.SkinObject.skinSprites.headSprite;
        skinTail.sprite = Skin.SkinObject.skinSprites.tailSprite;
        // These fields are set before SetActive(true). If the popup was inactive, OnEnable then
        // reads this skin's counter and countdown keys and reports this skin's name.
        skinIndex = Skin.skinIndex;
        skinLimit = Skin.SkinObject.limit;
        timeLimit = Skin.SkinObject.watchAgainHourLimit;
        skinName = Skin.SkinObject.name;

        // Shows progress such as (2/5), meaning two watches out of a limit of five.
        ConditionRemaining.text = string.Format("({0}/{1})", RewardedSkinCounter, skinLimit);
        this.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (isCountDownActive)
        {
            // Example: with timeLimit 2 and a start at 10:00:00 UTC, the text reads 00:44:30 at
            // 11:15:30. From 12:00:00 on, the stored countdown is cleared.
            if (System.DateTime.Compare(System.Convert.ToDateTime(RewardedSkinCountdown, System.Globalization.CultureInfo.InvariantCulture).AddHours(timeLimit), System.DateTime.UtcNow) > 0)
            {
                Countdown.text = new System.DateTime((countdownStartDate.AddHours(timeLimit) - System.DateTime.UtcNow).Ticks).ToString("HH:mm:ss");
            }
            else
            {
                // On expiry the no-video message is shown, not the watch button, because ad
                // availability is checked again only in OnEnable.
                isCountDownActive = false;
                RewardedSkinCountdown = "None";
                NoVideoMessage.SetActive(true);
                CountdownMessage.SetActive(false);
                WatchAdButton.gameObject.SetActive(false);
            }
        }
    }

    private void AdManager_OnRewardedAdWatched(AdManager.RewardedAdFrom from ,FyberPlugin.AdStatus status, AdManager.RewardedVideoResult result)
    {
        if (from == AdManager.RewardedAdFrom.OpenSkin)
        {
            // Any result other than a finished view closes the popup without counting a watch.
            if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
            {
                AnalyticManager.SendEvent("AD_Skin");
                AnalyticManager.LogUI_PopupEvent("AD_Skin", string.Empty);

                AdSucceed();
            }
            else
            {
                // Aç ve objenin kapatmak için
                PopupOpen(false);
                this.gameObject.SetActive(false);
            }
        }
    }

    private bool CanShowRewardedAd()
    {
        if (AdManager.Instance.IsRewardedAdLoaded())
        {
            // A running cooldown blocks the watch button even when an ad is loaded.
            if (RewardedSkinCountdown.Equals("None"))
            {
                return true;
            }
        }
        return false;
    }

    void AddCountdown4RewardedSkin()
    {
        // The cooldown start is written only when no cooldown is running, in the invariant culture
        // to match the parses. The counter rises on every successful view.
        if (RewardedSkinCountdown.Equals("None"))
        {
            RewardedSkinCountdown = System.DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        RewardedSkinCounter++;
    }

    void PopupOpen(bool _open = true)
    {
        foreach (Transform Child in ParentsChild)
        {
            // Only direct children of the parent whose names do not contain "Popup" are toggled.
            // Passing false activates them, and passing true, the default, deactivates them.
            if (!Child.gameObject.name.Contains("Popup") && Child.gameObject.transform.parent == transform.parent)
                Child.gameObject.SetActive(!_open);
        }
    }

    void AdSucceed()
    {
        AddCountdown4RewardedSkin();
        ConditionRemaining.text = string.Format("({0}/{1})", RewardedSkinCounter, skinLimit);
        // A non-empty IndexList after this call opens the congratulations screen, which consumes
        // that list one index per display.
        SkinCollection.Instance.Check4RewardedSkin(SkinCondition.WatchAd, RewardedSkinCounter);

        if (SkinCollection.Instance.IndexList.Count > 0)
        {
            // Aç ve objenin kapatmak için
            PopupOpen(false);
            this.gameObject.SetActive(false);
            UIScreenController.Instance.OpenCongrats();
        }

        // When the popup stays open, this replaces the watch button with the countdown that
        // AddCountdown4RewardedSkin started.
        if (!RewardedSkinCountdown.Equals("None"))
        {
            countdownStartDate = System.Convert.ToDateTime(RewardedSkinCountdown, System.Globalization.CultureInfo.InvariantCulture);

            CountdownMessage.SetActive(true);
            NoVideoMessage.SetActive(false);
            WatchAdButton.gameObject.SetActive(false);
            isCountDownActive = true;
        }
    }
}
