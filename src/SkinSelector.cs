/*
 * Drives the skin detail panel: whenever a skin item is clicked, or the component is enabled, it
 * shows that skin's sprites and name. It then picks one SelectorMode and the matching panel from
 * the skin's unlock state and type. The center action button and all bottom buttons share two
 * dispatch handlers that act on the stored selectorMode, so the mode set by the last refresh
 * decides what a click does. Selecting a skin commits it to SkinCollection and then refreshes the
 * same item, so the panel moves to its already-selected state. The color arrows cycle a
 * multiple-color item through its skin index range without committing it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SkinSelector : MonoBehaviour
{
    public TextMeshProUGUI skinName;
    public Image skinHead;
    public Image skinTail;

    public Button actionButton; // center
    
    public GameObject lockPanel;
    public Image lockImage;

    /// <summary>
    /// Starts as None, so until the first refresh neither action handler matches any of its
    /// branches.
    /// </summary>
    SelectorMode selectorMode;

    /// <summary>
    /// The mode panel shown by the last refresh; it is hidden at the start of the next one.
    /// </summary>
    GameObject currentPanel;

    [Header("Select Item")]
    public GameObject selectItemPanel;
    public Button selectItemButton;

    [Header("Selected Item")]
    public GameObject selectedItemPanel;

    [Header("Color")]
    public GameObject chooseColorPanel;
    public Button selectChooseColorButton;
    public RectTransform colorSelectorPanel;

    public Button chooseColorNextButton;
    public Button chooseColorPrevButton;

    public TextMeshProUGUI chooseColorSelected;

    [Header("Platform")]
    public GameObject platformPanel;
    public Button platformButton;
    public TextMeshProUGUI platformButtonText;
    public TextMeshProUGUI platformText;

    [Header("Watch Ad")]
    public GameObject watchAdPanel;
    public Button watchAdButton;
    public TextMeshProUGUI watchAdLabel;
    public TextMeshProUGUI watchAdRemaining;
    public RewardedSkinPopup rewardedSkinPopup;

    [Header("Try")]
    public GameObject tryPanel;
    public Button tryButton;
    public TextMeshProUGUI tryCondition;
    public TextMeshProUGUI tryConditionRemaining;
    public TrySkinPopup trySkinPopup;

    [Header("Mobile Lock")]
    public GameObject MobileLock;
    public Button googleBadge;
    public Button appleBadge;

    /// <summary>
    /// Reused for every watch and try click; only its value is rewritten with the current skin name
    /// before each log call.
    /// </summary>
    AnalyticExtra skinNameAnalytic = new AnalyticExtra("SkinName", string.Empty);

    /// <summary>
    /// The item whose details are shown; its hover state is turned off when another item replaces
    /// it.
    /// </summary>
    SkinItem selectedSkinItem;
    /// <summary>
    /// Assigned only when an opened multiple-color skin is shown; the color arrow handlers read it.
    /// </summary>
    MultipleSkinItem selectedMultipleSkinItem;

    void Start()
    {
        // center button
        actionButton.onClick.AddListener(Handle_SelectedSkinActionButton);
        // bottom buttons
        watchAdButton.onClick.AddListener(Handle_SelectedSkinBottomActionButton);
        // The bottom buttons all route to one handler, so which one was pressed does not matter;
        // selectorMode alone decides the action.
        tryButton.onClick.AddListener(Handle_SelectedSkinBottomActionButton);
        platformButton.onClick.AddListener(Handle_SelectedSkinBottomActionButton);
        selectItemButton.onClick.AddListener(Handle_SelectedSkinBottomActionButton);
        selectChooseColorButton.onClick.AddListener(Handle_SelectedSkinBottomActionButton);


        chooseColorNextButton.onClick.AddListener(Handle_ChooseColorNextButton);
        chooseColorPrevButton.onClick.AddListener(Handle_ChooseColorPrevButton);
    }

    private void OnEnable()
    {
        SkinItem.OnSkinItemClicked += SkinItem_OnSkinItemClicked;
        // Refreshes at once for the skin already stored as selected in SkinCollection, so the
        // panel is filled before any click arrives.
        SkinItem_OnSkinItemClicked(SkinCollection.Instance.SelectedItemIndex, SkinCollection.Instance.SelectedSkinIndex);
    }

    private void OnDisable()
    {
        // Unsubscribing matters because the event is static and would otherwise keep calling into
        // this component while it is disabled.
        SkinItem.OnSkinItemClicked -= SkinItem_OnSkinItemClicked;
    }

    /// <summary>
    /// Rebuilds the panel for one item in a fixed order: hide the old panel and hover, look up the
    /// item by itemIndex, show its visuals, then choose the mode and panel. Opened multiple-color
    /// skins get ChooseColor, and other opened skins get SelectedItem or SelectItem depending on
    /// whether they are the stored selection. Locked shareable skins get Platform, and locked
    /// condition skins get WatchAd or Try.
    /// </summary>
    void SkinItem_OnSkinItemClicked(int itemIndex, int skinIndex)
    {
        if (currentPanel != null) { currentPanel.SetActive(false); }
        if (selectedSkinItem != null) { selectedSkinItem.ChangeHoverStatus(false); }
        selectedSkinItem = SkinCollection.Instance.GetSkinItem(itemIndex);
        selectedSkinItem.ChangeHoverStatus(true);

        SetItemVisuals(selectedSkinItem.SkinObject);

        if (selectedSkinItem.SkinObject.Opened)
        {
            lockPanel.SetActive(false);
            if (selectedSkinItem.SkinObject.skinType == SkinType.Multible)
            {
                selectedMultipleSkinItem = selectedSkinItem.GetComponent<MultipleSkinItem>();

                selectorMode = SelectorMode.ChooseColor;
                currentPanel = chooseColorPanel;

                // If this item is already the stored selection, the select button is hidden and
                // the selected label is shown instead; otherwise it is the reverse.
                if (selectedSkinItem.itemIndex == SkinCollection.Instance.SelectedItemIndex)
                {
                    selectChooseColorButton.gameObject.SetActive(false);
                    chooseColorSelected.enabled = true;
                }
                else
                {
                    selectChooseColorButton.gameObject.SetActive(true);
                    chooseColorSelected.enabled = false;
                }
            }
            else if (selectedSkinItem.itemIndex == SkinCollection.Instance.SelectedItemIndex)
            {
                selectorMode = SelectorMode.SelectedItem;
                currentPanel = selectedItemPanel;
            }
            else
            {
                selectorMode = SelectorMode.SelectItem;
                currentPanel = selectItemPanel;
            }
        }
        else if(selectedSkinItem.SkinObject.skinType == SkinType.Shareable)
        {
            lockPanel.SetActive(true);
            // The lock picture is copied from the clicked item's own lock icon.
            lockImage.sprite = selectedSkinItem.lockIcon.sprite;

            selectorMode = SelectorMode.Platform;
            currentPanel = platformPanel;
            // Reset to 72 on every refresh because the video-channel branch lowers it to 56;
            // without the reset the smaller size would carry over to the other platforms.
            platformButtonText.fontSize = 72.0f;

            if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Facebook)
            {
                platformButton.image.sprite = SkinStoreManager.Instance.facebookButtonSprite;
                platformButtonText.text = "Like Us";
                platformText.text = "Like our page";
            }
            else if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Twitter)
            {
                platformButton.image.sprite = SkinStoreManager.Instance.twitterButtonSprite;
                platformButtonText.text = "Follow";
                platformText.text = "Follow us";
            }
            else if(selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Youtube)
            {
                platformButton.image.sprite = SkinStoreManager.Instance.youtubeButtonSprite;
                platformButtonText.text = "Subscribe";
                platformText.text = "Subscribe our channel";
                platformButtonText.fontSize = 56.0f;
            }
            else if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Instagram)
            {
                platformButton.image.sprite = SkinStoreManager.Instance.instagramButtonSprite;
                platformButtonText.text = "Follow";
                platformText.text = "Follow us";
            }
        }
        else if (selectedSkinItem.SkinObject.skinType == SkinType.Condition) // check conditions
        {
            lockPanel.SetActive(true);
            lockImage.sprite = selectedSkinItem.lockIcon.sprite;

            if (selectedSkinItem.SkinObject.skinCondition == SkinCondition.WatchAd)
            {
                selectorMode = SelectorMode.WatchAd; 
                currentPanel = watchAdPanel; 
                watchAdLabel.text = "Watch Videos";
                watchAdRemaining.text = " ";
            }
            else
            {
                selectorMode = SelectorMode.Try;
                currentPanel = tryPanel;
                // The label template is chosen by the skin's condition, and the skin's limit is
                // passed as its first format argument.
                tryCondition.text = string.Format(SkinCollection.Instance.conditionLabelTexts[selectedSkinItem.SkinObject.skinCondition], selectedSkinItem.SkinObject.limit);

                // Sets the try button and condition label layout to the current connectivity
                // before the panel is shown.
                SetTryStatus();

                // Progress is shown as the current count over the limit; for example, a TotalKill
                // skin with limit 50 and 12 total kills reads "12/50". Conditions without a
                // counter here get a blank space.
                switch (selectedSkinItem.SkinObject.skinCondition)
                {
                    case SkinCondition.TotalKill:
                        tryConditionRemaining.text = string.Format("{0}/{1}", ScoreManager.TotalKillCount, selectedSkinItem.SkinObject.limit);
                        break;
                    case SkinCondition.DailyPlay:
                        tryConditionRemaining.text = string.Format("{0}/{1}", DataManager.ConsecutiveDailyPlay, selectedSkinItem.SkinObject.limit);
                        break;
                    case SkinCondition.PlayCount:
                        tryConditionRemaining.text = string.Format("{0}/{1}", DataManager.TotalPlayCount, selectedSkinItem.SkinObject.limit);
                        break;
                    case SkinCondition.ReviveCount:
                        tryConditionRemaining.text = string.Format("{0}/{1}", DataManager.TotalReviveCount, selectedSkinItem.SkinObject.limit);
                        break;
                    case SkinCondition.StartLongerCount:
                        tryConditionRemaining.text = string.Format("{0}/{1}", DataManager.TotalStartLongerCount, selectedSkinItem.SkinObject.limit);
                        break;
                    default:
                        tryConditionRemaining.text = " ";
                        break;
                }
            }
        }

        // Pairs with the SetActive(false) at the top, so the previous mode's panel is hidden
        // before the newly chosen one is shown.
        currentPanel.SetActive(true);
    }

    /// <summary>
    /// Switches the try layout between online and offline, acting only when the try button's active
    /// state differs from reachability, so repeated calls with unchanged connectivity leave it
    /// alone. Online, the button shows and the label is anchored bottom-center at 1200 by 80, 15
    /// units below that point. Offline, the button hides and the label is centered at 720 by 160,
    /// 15 units above center.
    /// </summary>
    void SetTryStatus()
    {
        bool isInternetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if (tryButton.gameObject.activeSelf != isInternetAvailable) // if status is not same
        {
            if (isInternetAvailable)
            {
                tryButton.gameObject.SetActive(true);
                tryCondition.rectTransform.sizeDelta = new Vector2(1200, 80);
                Vector2 pos = new Vector2(0.5f, 0);
                tryCondition.rectTransform.anchorMin = pos;
                tryCondition.rectTransform.anchorMax = pos;
                tryCondition.rectTransform.pivot = pos;
                tryCondition.rectTransform.anchoredPosition = new Vector2(0, -15);
            }
            else
            {
                tryButton.gameObject.SetActive(false);
                tryCondition.rectTransform.sizeDelta = new Vector2(720, 160);
                Vector2 pos = new Vector2(0.5f, 0.5f);
                tryCondition.rectTransform.anchorMin = pos;
                tryCondition.rectTransform.anchorMax = pos;
                tryCondition.rectTransform.pivot = pos;
                tryCondition.rectTransform.anchoredPosition = new Vector2(0, 15);
            }
        }
    }

    /// <summary>
    /// Center button handler. ChooseColor selects only when the shown item is not the stored
    /// selection, and Try proceeds only while the try button is active, which SetTryStatus ties to
    /// connectivity. SelectedItem and None do nothing.
    /// </summary>
    void Handle_SelectedSkinActionButton()
    {
        AnalyticManager.SendEvent("UI_Button_SkinScreen_ActionCenter");
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "ActionCenter");
        if (selectorMode == SelectorMode.SelectItem) { Handle_SelectItemButtonClick(); }
        else if(selectorMode == SelectorMode.ChooseColor) { if (selectedSkinItem.itemIndex != SkinCollection.Instance.SelectedItemIndex) { Handle_SelectItemButtonClick(); } }
        else if (selectorMode == SelectorMode.Platform) { Handle_PlatformButtonClick(); }
        else if (selectorMode == SelectorMode.WatchAd) { Handle_WatchAdButtonClick(); }
        else if (selectorMode == SelectorMode.Try) { if (tryButton.gameObject.activeSelf) { Handle_TryButtonClick(); } }
    }

    /// <summary>
    /// Same dispatch as the center handler, except that Try mode skips the try button check.
    /// </summary>
    void Handle_SelectedSkinBottomActionButton()
    {
        AnalyticManager.SendEvent("UI_Button_SkinScreen_ActionBottom");
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "ActionBottom");
        if (selectorMode == SelectorMode.SelectItem) { Handle_SelectItemButtonClick(); }
        else if (selectorMode == SelectorMode.ChooseColor) { if (selectedSkinItem.itemIndex != SkinCollection.Instance.SelectedItemIndex) { Handle_SelectItemButtonClick(); } }
        else if (selectorMode == SelectorMode.Platform) { Handle_PlatformButtonClick(); }
        else if (selectorMode == SelectorMode.WatchAd) { Handle_WatchAdButtonClick(); }
        else if (selectorMode == SelectorMode.Try) { Handle_TryButtonClick(); }
    }

    /// <summary>
    /// Opens the page for the locked skin's platform; a platform not listed here does nothing.
    /// </summary>
    void Handle_PlatformButtonClick()
    {
        if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Facebook)
        {
            Utils.instance.OpenFacebookPage();
        }
        else if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Twitter)
        {
            Utils.instance.OpenTwitterPage();
        }
        else if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Youtube)
        {
            Utils.instance.OpenYoutubePage();
        }
        else if (selectedSkinItem.SkinObject.skinPlatform == SkinPlatform.Instagram)
        {
            Utils.instance.OpenInstagramPage();
        }
    }

    /// <summary>
    /// Commits the shown item and its skin index, then refreshes the same item. Because its index
    /// now matches the stored selection, the refresh switches to SelectedItem, or to ChooseColor
    /// with the selected label shown.
    /// </summary>
    void Handle_SelectItemButtonClick()
    {
        SkinCollection.Instance.SelectItem(selectedSkinItem.itemIndex, selectedSkinItem.skinIndex);
        SkinItem_OnSkinItemClicked(selectedSkinItem.itemIndex, selectedSkinItem.skinIndex);
    }

    /// <summary>
    /// Logs the per-skin watch event, then hands the item to the rewarded popup, which carries the
    /// flow on.
    /// </summary>
    void Handle_WatchAdButtonClick()
    {
        AnalyticManager.SendEvent(string.Format("UI_Button_SkinScreen_Watch_{0}", selectedSkinItem.SkinObject.name));
        skinNameAnalytic.value = selectedSkinItem.SkinObject.name;
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Watch", skinNameAnalytic);
        rewardedSkinPopup.ShowScreen(selectedSkinItem);
    }

    void Handle_TryButtonClick()
    {
        AnalyticManager.SendEvent("UI_Button_SkinScreen_Try");
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Try");
        // Logs both a generic try event and a per-skin one; the button event is logged once
        // without and once with the skin name.
        AnalyticManager.SendEvent(string.Format("UI_Button_SkinScreen_Try_{0}", selectedSkinItem.SkinObject.name));
        skinNameAnalytic.value = selectedSkinItem.SkinObject.name;
        AnalyticManager.LogUI_ButtonEvent("SkinScreen", "Try", skinNameAnalytic);
        trySkinPopup.ShowScreen(selectedSkinItem.SkinObject.skinSprites.headSprite, selectedSkinItem.skinIndex);
    }

    /// <summary>
    /// Advances the color and wraps: with startSkinIndex 3 and endSkinIndex 5, index 5 becomes 6,
    /// which is past the end, so it goes to 3. Only the visuals change; the selection is committed
    /// only through the select action.
    /// </summary>
    void Handle_ChooseColorNextButton()
    {
        int nextIndex = selectedMultipleSkinItem.skinIndex + 1;
        if(nextIndex > selectedMultipleSkinItem.endSkinIndex) { nextIndex = selectedMultipleSkinItem.startSkinIndex; }
        selectedMultipleSkinItem.SetItemIndex(nextIndex);
        SetItemVisuals(selectedMultipleSkinItem.SkinObject);
    }

    /// <summary>
    /// Steps back and wraps the other way: with the same range, 3 becomes 2, which is below the
    /// start, so it goes to 5.
    /// </summary>
    void Handle_ChooseColorPrevButton()
    {
        int prevIndex = selectedMultipleSkinItem.skinIndex - 1;
        if (prevIndex < selectedMultipleSkinItem.startSkinIndex) { prevIndex = selectedMultipleSkinItem.endSkinIndex; }
        selectedMultipleSkinItem.SetItemIndex(prevIndex);
        SetItemVisuals(selectedMultipleSkinItem.SkinObject);
    }

    /// <summary>
    /// Reads the sprites and name from the given SkinObject; the arrow handlers pass it after
    /// SetItemIndex has changed the color.
    /// </summary>
    void SetItemVisuals(SkinObject skinObject)
    {
        skinHead.sprite = skinObject.skinSprites.headSprite;
        skinTail.sprite = skinObject.skinSprites.tailSprite;
        skinName.text = skinObject.name;
    }

    /// <summary>
    /// Set in SkinItem_OnSkinItemClicked and read by both button dispatch handlers.
    /// </summary>
    enum SelectorMode
    {
        None,
        SelectItem,
        SelectedItem,
    	ChooseColor,
    	Platform,
    	WatchAd,
    	Try,
    }
}
