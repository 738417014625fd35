/*
 * Keeps the skin screen's state: the persisted selected item and skin, unlock checks and page
 * switching. Awake sets up the singleton and initializes each page, which initializes its items.
 * It then resets the selection to 0 if that skin is locked and caches every SkinItem under
 * skinContainer. Unlocks go through OpenSkinItem, which marks the skin opened, records analytics
 * and selects the item. While the player is alive, Update only flags items whose limit the current
 * run has reached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SkinCollection : MonoBehaviour {

    /// <summary>
    /// Singleton reference; a second SkinCollection destroys its own GameObject in Awake.
    /// </summary>
    private static SkinCollection instance;
    public bool isNewSkinAdded;
    private string newSkinAddedTag;
    public Transform skinContainer;
    public ToggleGroup pageToggleGroup;
    public SkinPage[] skinPages;
    private SkinItem[] skinItems;
    public SkinItem selectedSkinItem;
    /// <summary>
    /// {0} is a number placeholder filled with string.Format; the ComeBackTomorrow text has none.
    /// </summary>
    public Dictionary<SkinCondition, string> conditionLabelTexts = new Dictionary<SkinCondition, string> () {
        { SkinCondition.Kill, "Make {0} Kills!" },
        { SkinCondition.Score, "Make {0} Length!" },
        { SkinCondition.Survive, "Survive for {0} seconds!" },
        { SkinCondition.TotalKill, "Get a total of {0} Kills!" },
        { SkinCondition.ComeBackTomorrow, "Come back tomorrow!" },
        { SkinCondition.DailyPlay, "Play {0} consecutive days!" },
        { SkinCondition.WatchAd, "Watch {0} ads\nwithin 24 hours!" },
        { SkinCondition.PlayCount, "Play {0} games!" },
        { SkinCondition.StartLongerCount, "Start {0} times longer!" },
        { SkinCondition.ReviveCount, "Use {0} extra lifes!" }
    };

    public static SkinCollection Instance {
        get { return instance; }
    }
    /// <summary>
    /// Stored under a key that includes Application.version, so the flag reads false again after
    /// each version change.
    /// </summary>
    public bool SkinsScreenOpenedAfterSkinUpdate {
        get { return PlayerPrefs.GetInt (newSkinAddedTag, 0) > 0; }
        set { PlayerPrefs.SetInt (newSkinAddedTag, value ? 1 : 0); }
    }
    public int SelectedItemIndex {
        get { return PlayerPrefs.GetInt ("SelectedItemIndex", 0); }
        set { PlayerPrefs.SetInt ("SelectedItemIndex", value); }
    }

    public int SelectedSkinIndex {
        get { return PlayerPrefs.GetInt ("SelectedSkinIndex", 0); }
        set { PlayerPrefs.SetInt ("SelectedSkinIndex", value); }
    }
    public List<int> IndexList;

    void Awake () {
        if (instance == null)
            instance = this;
        else
            Destroy (this.gameObject);

        newSkinAddedTag = string.Format ("SkinsScreenOpened_{0}", Application.version);
        IndexList = new List<int> ();
        foreach (var page in skinPages) {
            page.Initialize ();
            pageToggleGroup.RegisterToggle (page.toggle);
            page.toggle.group = pageToggleGroup;
        }

        // Falls back to item and skin 0 when the saved skin is locked; the saved index must lie
        // within skinObjects.
        if (!SkinStoreManager.Instance.SkinStore.skinObjects[SelectedSkinIndex].Opened) {
            SelectedSkinIndex = 0;
            SelectedItemIndex = 0;
        }
        // The true argument also collects items on inactive pages, so every page's items can be
        // searched.
        skinItems = skinContainer.GetComponentsInChildren<SkinItem> (true);
        for (int i = 0; i < skinItems.Length; i++) {
            if (skinItems[i].isNew) {
                isNewSkinAdded = true;
                break;
            }

        }
        selectedSkinItem = GetSkinItem (SelectedItemIndex);
    }
    void Update () {
        // Each frame during a run, only the notifier check runs; unlocking from records needs an
        // explicit CheckItems() call.
        if (GameManager.Instance.Player.Alive) {
            CheckItems (true);
        }
    }

    public void CheckItems (bool forNotifier = false) {
        // forNotifier checks the current run without unlocking anything; the default path unlocks
        // from stored records.
        if (forNotifier) {
            CheckItemsForNotifier ();
            return;
        }
        int best_tail_length = ScoreManager.BestTailLength;
        int best_kill_count = ScoreManager.BestKill;
        // The cast truncates, so a best survival of 59.9 seconds counts as 59.
        int best_survive_time = (int) ScoreManager.BestSurviveTime;
        int best_total_kill_count = ScoreManager.TotalKillCount;
        int totalPlayCount = DataManager.TotalPlayCount;
        int totalReviveCount = DataManager.TotalReviveCount;
        int totalStartLongerCount = DataManager.TotalStartLongerCount;

        foreach (var item in skinItems) {
            SkinObject skinObject = item.SkinObject;

            if (skinObject.skinType == SkinType.Condition) {
                if (!skinObject.Opened) {
                    // A limit equal to the record unlocks, so limit 50 with a best length of 50
                    // opens the skin. Conditions not listed here, such as WatchAd or DailyPlay,
                    // never open on this path.
                    if (
                        ((skinObject.skinCondition == SkinCondition.Score) && (skinObject.limit <= best_tail_length)) ||
                        ((skinObject.skinCondition == SkinCondition.Kill) && (skinObject.limit <= best_kill_count)) ||
                        ((skinObject.skinCondition == SkinCondition.Survive) && (skinObject.limit <= best_survive_time)) ||
                        ((skinObject.skinCondition == SkinCondition.TotalKill) && (skinObject.limit <= best_total_kill_count)) ||
                        ((skinObject.skinCondition == SkinCondition.PlayCount) && (skinObject.limit <= totalPlayCount)) ||
                        ((skinObject.skinCondition == SkinCondition.ReviveCount) && (skinObject.limit <= totalReviveCount)) ||
                        ((skinObject.skinCondition == SkinCondition.StartLongerCount) && (skinObject.limit <= totalStartLongerCount))
                    ) {
                        OpenSkinItem (item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlocks every locked Condition skin of the given condition whose limit is at most value, and
    /// selects each one opened, so the last match ends up selected.
    /// </summary>
    public void Check4RewardedSkin (SkinCondition condition, int value) {
        CheckItem (condition, value);
    }

    private void CheckItem (SkinCondition condition, int value) {
        foreach (var item in skinItems) {
            if (item.SkinObject.skinType == SkinType.Condition) {
                if (!item.SkinObject.Opened) {
                    if (item.SkinObject.skinCondition == condition) {
                        //check value
                        if (item.SkinObject.limit <= value) {
                            OpenSkinItem (item);
                        }
                    }
                }
            }
        }
    }

    private void CheckItemsForNotifier () {
        // Uses live values from the current run; the total kill count adds this run's kills to the
        // stored total.
        int player_tail_length = GameManager.Instance.Player.TailLength;
        int player_kill_count = GameManager.Instance.Player.killCount;
        int game_time_length = (int) GameManager.Instance.GameLength;
        int total_kill_count = (ScoreManager.TotalKillCount + GameManager.Instance.Player.killCount);
        foreach (var item in skinItems) {
            SkinObject skinObject = item.SkinObject;
            if (!skinObject.Opened) {
                if (skinObject.skinType == SkinType.Condition && !item.Notified) {
                    if (
                        ((skinObject.skinCondition == SkinCondition.Score) && (skinObject.limit <= player_tail_length)) ||
                        ((skinObject.skinCondition == SkinCondition.Kill) && (skinObject.limit <= player_kill_count)) ||
                        ((skinObject.skinCondition == SkinCondition.Survive) && (skinObject.limit <= game_time_length)) ||
                        ((skinObject.skinCondition == SkinCondition.TotalKill) && (skinObject.limit <= total_kill_count))
                    ) {
                        // Only sets the Notified flag, once per item; the skin stays locked here.
                        item.Notified = true;
                    }
                }
            }
        }
    }

    public void OpenSkinItem (SkinItem skinItem) {
        // The unlock steps and analytics run only while the skin is locked; an already opened skin
        // is still selected below.
        if (!skinItem.SkinObject.Opened) {
            skinItem.SkinObject.SetOpenStatus (true);
            // IndexList collects the skin indices unlocked in this session.
            IndexList.Add (skinItem.skinIndex);
            DataManager.UnlockedSkinCount++;
            AnalyticManager.SendEvent ("GD_Player_Progress_Skins_Unlocked_" + skinItem.SkinObject.name);
            AnalyticManager.LogGD_PlayerEvent ("Progress", "Skins_Unlocked", skinItem.SkinObject.name);
            AnalyticManager.SetFirebaseUserProperty ("UnlockedSkinCount", DataManager.UnlockedSkinCount.ToString());
        }
        SelectItem (skinItem.itemIndex, skinItem.skinIndex);
    }

    public void SelectItem (int itemIndex, int skinIndex) {
        // The previous item is found through the still-stored SelectedItemIndex, so it must be
        // deselected before the indices are overwritten.
        GetSkinItem (SelectedItemIndex).DeselectItem ();
        SelectedItemIndex = itemIndex;
        SelectedSkinIndex = skinIndex;
        SkinItem skinItem = GetSkinItem (itemIndex);
        skinItem.SelectItem ();
        if (UIScreenController.Instance.CurrentScreenType == UIScreenType.Skins) {
            OpenSkinPage (skinItem.pageType);
        }
        selectedSkinItem = skinItem;
    }

    /// <summary>
    /// Counts a play day at most once per UTC date; a day skipped starts the count again at 1.
    /// </summary>
    public void DailyPlayCalculation () {

        // The "None" value marks a first call: seeding it with now makes today equal lastDate, so
        // the count does not change on that call.
        if (DataManager.LastDailyPlayDate == "None") {
            DataManager.LastDailyPlayDate = DateTime.UtcNow.ToString (CultureInfo.InvariantCulture);
        }
        DateTime lastDate = Convert.ToDateTime (DataManager.LastDailyPlayDate, CultureInfo.InvariantCulture).Date;
        DateTime today = DateTime.UtcNow.Date;
        if (today > lastDate) {
            // One day later continues the streak and a larger gap restarts it: a count of 3
            // becomes 4 the next day but 1 two days later.
            DataManager.ConsecutiveDailyPlay = today == lastDate.AddDays (1) ? DataManager.ConsecutiveDailyPlay + 1 : 1;
            DataManager.LastDailyPlayDate = DateTime.UtcNow.ToString (CultureInfo.InvariantCulture);
        }

    }

    public SkinItem GetSkinItem (int index) {
        // The range check compares with the item count, but the search matches itemIndex rather
        // than array position, so item indices are expected to lie in 0 to Length-1; otherwise the
        // method returns null.
        if (index < skinItems.Length && index >= 0) {
            for (int i = 0; i < skinItems.Length; i++) {
                if (skinItems[i].itemIndex == index) {
                    return skinItems[i];
                }
            }
            Debug.Log ("item index not found");
            return null;
        } else {
            Debug.Log ("index must be in range");
            return null;
        }
    }
    public void CloseAllSkinPages () {
        for (int i = 0; i < skinPages.Length; i++) {
            // Turning a toggle off fires its onValueChanged, which SkinPage uses to hide the page.
            skinPages[i].toggle.isOn = false;
        }
    }
    public void OpenSkinPage (SkinPageType pageType) {
        for (int i = 0; i < skinPages.Length; i++) {
            if (skinPages[i].pageType == pageType) {
                // Only the first page with that type is switched on; the shared ToggleGroup turns
                // the other toggles off.
                skinPages[i].toggle.isOn = true;
                break;
            }
        }
    }
}
