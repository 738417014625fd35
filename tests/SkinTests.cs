/*
 * Covers the skins screen: page tabs and their new-flags, the selector's panels for locked and
 * unlocked items, saving a selection, goal unlocks shown in turn on Congrats, the rewarded-ad and
 * try flows, and colour cycling. Prefs strings are built from Back, which leaves the JSON object
 * open, so each test appends its own keys and closes the brace. Go wraps Play.Run and fails when
 * the driver prints "nothing to tap", which would otherwise let a mistyped path pass;
 * SettingsTests reuses it. Skins reads the store's skinObjects by index, so tests can check Opened
 * after driver commands or direct SkinCollection calls.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkinTests
{
    /// <summary>
    /// The brace is left open on purpose so callers can add keys before closing it.
    /// </summary>
    internal const string Back = "{\"BestSurviveTime\": 3.0, \"TutorialShowed\": 1";
    /// <summary>
    /// Grid is completed with a page, item and button path. Popup prefixes the children of the
    /// rewarded skin popup.
    /// </summary>
    const string Grid = "tap Canvas/Skins/skinContainer/", Popup = "Canvas/Skins/RewardedSkinPopup/";

    /// <summary>Runs the commands and fails on a tap that found nothing to tap.</summary>
    internal static string Go(Play play, params string[] commands)
    {
        string printed = play.Run(commands);
        Assert.DoesNotContain("nothing to tap", printed);
        return printed;
    }

    /// <summary>
    /// Skin indexes here are indexes into this array, and they are not item indexes.
    /// </summary>
    static SkinObject[] Skins { get { return SkinStoreManager.Instance.SkinStore.skinObjects; } }

    [Fact]
    public void SkinsScreenShowsPagesAndPanelsAndSavesTheSelection()
    {
        // Only the second page, Christmas, is expected to carry a new-flag, and the menu's skins
        // button shows one too.
        using (var play = new Play(Back + ", \"Skin_Hunter\": 1}"))
        {
            SkinPage[] pages = SkinCollection.Instance.skinPages;
            Assert.True(pages[1].newFlagImage.enabled);
            Assert.False(pages[0].newFlagImage.enabled);
            Assert.True(play.Scene.Screens.menuScreen.skinsNewFlag.enabled);
            // lines is private, so reflection reads it to check that the tab underline takes the
            // colour of the page shown.
            var lines = (Image[])typeof(SkinsScreen).GetField("lines", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(play.Scene.Screens.skinsScreen);

            // The first opening shows the new Christmas page; the selector shows the skin in use.
            string look = Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton", "look");
            Assert.Contains("[screen] Skins", look);
            Assert.Contains("Christmas/Item11/button", look);
            Assert.DoesNotContain("Regular/Item0/button", look);
            Assert.Equal(pages[1].pageColor, lines[0].color);
            Assert.Contains("chooseColorPanel/chooseColorSelected: Selected", look);
            look = Go(play, "tap Canvas/Skins/RegularTab", "look");
            Assert.Contains("Regular/Item0/button", look);
            Assert.Equal(pages[0].pageColor, lines[1].color);

            var selector = play.Driver.Find("Canvas/Skins/SkinSelector").GetComponent<SkinSelector>();
            look = Go(play, Grid + "Regular/Item1/button", "look");
            // Item1 is locked behind a platform action, so its panel shows that action and the
            // lock.
            Assert.Contains("platformPanel/platformButtonText: Like Us", look);
            Assert.True(selector.lockPanel.activeSelf);
            look = Go(play, Grid + "Regular/Item9/button", "look");
            Assert.Contains("tryPanel/tryCondition: Get a total of 3 Kills!", look);
            // Item9 is locked behind 3 total kills, shown with progress 0/3 on fresh prefs.
            Assert.Contains("tryConditionRemaining: 0/3", look);
            Assert.DoesNotContain("platformPanel", look);
            look = Go(play, Grid + "Regular/Item5/button", "look");
            // Item5 is already unlocked, so it offers the colour chooser and no lock.
            Assert.Contains("button Canvas/Skins/SkinSelector/chooseColorPanel/selectChooseColorButton", look);
            Assert.False(selector.lockPanel.activeSelf);
            Assert.Contains("selectItemPanel/selectItemButton", Go(play, Grid + "Regular/Item6/button", "look"));
            look = Go(play, "tap Canvas/Skins/SkinSelector/selectItemPanel/selectItemButton", "look");
            Assert.Contains("selectedItemPanel/Label: Selected", look);
            Assert.Contains("\"SelectedItemIndex\": 6", play.PrefsFile);
            // Selecting item 6 saves item index 6 and skin index 11, which shows the two indexes
            // differ.
            Assert.Contains("\"SelectedSkinIndex\": 11", play.PrefsFile);
            Assert.True(SkinCollection.Instance.GetSkinItem(6).selectedPanel.activeSelf);
            Assert.False(SkinCollection.Instance.GetSkinItem(0).selectedPanel.activeSelf);
            look = Go(play, "tap Canvas/Skins/ChristmasTab", Grid + "Christmas/Item13/button", "look");
            Assert.Contains("watchAdPanel/watchAdLabel: Watch Videos", look);
            Assert.Contains("[screen] Menu", Go(play, "tap Canvas/Skins/closeButton"));
        }
        // The screen of the scene before is gone, and so is its handler.
        using (var play = new Play(Back + "}"))
        {
            Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton");
            // onPageSelected is static, so a page left over from the first Play would add a second
            // subscriber.
            Assert.Single(SkinPage.onPageSelected.GetInvocationList());
        }
    }

    [Fact]
    public void GoalsReachedInARoundUnlockOnTheDeadScreen()
    {
        using (var play = new Play(Back + ", \"TotalPlayCount\": 1}"))
        {
            // A saved play count of 1 plus this round reaches the Veteran goal, and the start
            // offer's watch button counts toward the start-longer goal. takeScreenshot keeps a
            // shot for the Screenshot screen shown after all unlocks.
            string printed = Go(play, "wait 0.2", "tap Canvas/Menu/modeSelector/Classic/button", "ads nofill",
                "tap Canvas/StartOffer/WatchButton", "wait 0.5", "tap Canvas/Game/takeScreenshot", "pause", "resume", "wait 3", "tap Canvas/Dead/panel");
            Assert.Contains("[screen] Dead", printed);
            // Congrats has to be the last screen printed, after Dead.
            Assert.EndsWith("[screen] Congrats", printed.Trim());
            Assert.True(Skins[15].Opened && Skins[17].Opened);
            // Skin 16 is the revive goal, and no revive was taken in this round.
            Assert.False(Skins[16].Opened);
            // Veteran (play count) first, then Reindeer (start-longer count); then the round's screenshot.
            var congrats = play.Scene.Screens.congratsScreen;
            Assert.Equal("VeteranHead", congrats.skinHead.sprite.name);
            // The first close moves on to the next new skin without printing a screen change.
            Assert.DoesNotContain("[screen]", Go(play, "tap Canvas/Congrats/closeButton"));
            Assert.Equal("ReindeerHead", congrats.skinHead.sprite.name);
            Assert.Contains("[screen] Screenshot", Go(play, "tap Canvas/Congrats/closeButton"));
        }
    }

    [Fact]
    public void RewardedSkinPopupCountsFinishedAdsAndUnlocksAtTheLimit()
    {
        using (var play = new Play(Back + "}"))
        {
            const string watch = "tap Canvas/Skins/SkinSelector/watchAdPanel/watchAdButton";
            string look = Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton", Grid + "Christmas/Item13/button", watch, "look");
            // The popup starts at 0 of 2 watched ads.
            Assert.Contains(Popup + "ConditionRemaining: (0/2)", look);
            Assert.Contains("button " + Popup + "WatchAdButton", look);
            // Under no-fill the rewarded ad still ends as finished, which counts one watch.
            look = Go(play, "ads nofill", "tap " + Popup + "WatchAdButton", "wait 0.5", "look");
            Assert.Contains("[ads] rewarded video ended: CLOSE_FINISHED", look);
            Assert.Contains("ConditionRemaining: (1/2)", look);
            // After a watch, a countdown of nearly a day replaces the watch button.
            Assert.Contains("CountdownMessage/Countdown: 23:59:5", look);
            Assert.DoesNotContain("button " + Popup + "WatchAdButton", look);

            // A day later, with no ad to show: the no-video message.
            Go(play, "tap " + Popup + "CloseButton", "wait 0.5");
            // Setting this countdown pref lets skin 18's popup offer a new watch.
            PlayerPrefs.SetString("RewardedSkinCountdown18", "None");
            Assert.Contains("NoVideoMessage/Label: No video available", Go(play, watch, "look"));
            Assert.False(Skins[18].Opened);

            // With fill back on, a second finished ad reaches 2 of 2, unlocks skin 18 and opens
            // Congrats.
            string printed = Go(play, "ads fill", "tap " + Popup + "CloseButton", "wait 0.5", watch, "tap " + Popup + "WatchAdButton", "wait 0.5");
            Assert.Contains("[screen] Congrats", printed);
            Assert.True(Skins[18].Opened);
        }
    }

    [Fact]
    public void TrySpinsFreeFirstThenForAnAdIntoARoundWithThatSkin()
    {
        const string tryIt = "tap Canvas/Skins/SkinSelector/tryPanel/tryButton";
        using (var play = new Play(Back + "}"))
        {
            // With no TryButtonClicked saved, the first try is free: no rewarded ad is shown and
            // the round starts with Hunter after the spin.
            string printed = Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton", "tap Canvas/Skins/RegularTab",
                Grid + "Regular/Item6/button", tryIt, "wait 5.2");
            Assert.Contains("[screen] Game", printed);
            Assert.DoesNotContain("show rewarded", printed);
            Assert.Equal("Hunter", play.Scene.Player.SkinObject.name);
            // The try skin is used only for the round, so the saved selection stays 0.
            Assert.Equal(0, SkinCollection.Instance.SelectedSkinIndex);
        }
        // With the free try marked as used, a try now needs a rewarded ad.
        using (var play = new Play(Back + ", \"TryButtonClicked\": 1}"))
        {
            var popup = play.Driver.Find("Canvas/Skins/SkinSelector").GetComponent<SkinSelector>().trySkinPopup;
            // An aborted ad closes the try popup and starts no round.
            string printed = Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton", "ads abort", Grid + "Christmas/Item11/button", tryIt, "wait 5.2");
            Assert.Contains("rewarded video ended: CLOSE_ABORTED", printed);
            Assert.DoesNotContain("[screen] Game", printed);
            Assert.False(popup.gameObject.activeSelf);
            // A finished ad leads into a round with the tried skin.
            printed = Go(play, "ads finish", "wait 0.3", tryIt, "wait 5.2");
            Assert.Contains("rewarded video ended: CLOSE_FINISHED", printed);
            Assert.Contains("[screen] Game", printed);
            Assert.Equal("Gingerbread", play.Scene.Player.SkinObject.name);
        }
    }

    [Fact]
    public void CongratsShowsEachNewSkinInTurnAndSharesItsShot()
    {
        // These saved values meet the goals of the Hunter and Reaper skins, so Congrats opens on
        // its own once the scene starts.
        using (var play = new Play(Back + ", \"BestKill\": 1, \"TotalKillCount\": 3}"))
        {
            var congrats = play.Scene.Screens.congratsScreen;
            Assert.Contains("[screen] Congrats", play.Run("wait 0.3"));
            foreach (string skin in new[] { "Hunter", "Reaper" })
            {
                Assert.Equal(skin + "Head", congrats.skinHead.sprite.name);
                string printed = Go(play, "tap Canvas/Congrats/instagramButton", "wait 0.1");
                Assert.Contains("[share] instagram text=\"Hey! Check out #snixio. I've got a new skin! http://play.google.com/store/apps/details?id=", printed);
                Assert.Contains("image=" + skin + " ", printed);
                Assert.DoesNotContain("[screen]", Go(play, "wait 0.1"));
                printed = Go(play, "tap Canvas/Congrats/closeButton");
                // Only the close on the last new skin returns to the menu.
                Assert.Equal(skin == "Reaper", printed.Contains("[screen] Menu"));
            }
        }
    }

    [Fact]
    public void GoalsUnlockAtTheirLimitAndNotBelow()
    {
        using (var play = new Play(Back + "}"))
        {
            play.Run("wait 0.2");
            // Each pair is a prefs key and the index of the skin whose goal it drives.
            var goals = new[] { ("BestKill", 11), ("BestTailLength", 12), ("BestSurviveTime", 13), ("TotalKillCount", 14),
                ("TotalPlayCount", 15), ("TotalReviveCount", 16), ("TotalStartLongerCount", 17) };
            foreach (var (key, skin) in goals)
            {
                int limit = Skins[skin].limit;
                // Each value is set just under the limit, with survival time as a float 0.01
                // short, then to the limit exactly.
                if (key == "BestSurviveTime") { PlayerPrefs.SetFloat(key, limit - .01f); } else { PlayerPrefs.SetInt(key, limit - 1); }
                SkinCollection.Instance.CheckItems(false);
                Assert.False(Skins[skin].Opened, key);
                if (key == "BestSurviveTime") { PlayerPrefs.SetFloat(key, limit); } else { PlayerPrefs.SetInt(key, limit); }
                SkinCollection.Instance.CheckItems(false);
                Assert.True(Skins[skin].Opened, key);
            }
            // IndexList holds the unlocked skin indexes in the order they were unlocked.
            Assert.Equal(goals.Select(g => g.Item2), SkinCollection.Instance.IndexList);
            // Ad-watch and daily-play goals come as single values, each for its own condition only.
            Assert.False(Skins[18].Opened || Skins[19].Opened);
            SkinCollection.Instance.Check4RewardedSkin(SkinCondition.DailyPlay, 1);
            Assert.False(Skins[19].Opened);
            // The daily-play skin opens at a value of 2 and not at 1, and skin 18, the ad-watch
            // goal, is left alone.
            SkinCollection.Instance.Check4RewardedSkin(SkinCondition.DailyPlay, 2);
            Assert.True(Skins[19].Opened);
            Assert.False(Skins[18].Opened);
        }
    }

    [Fact]
    public void ColourButtonsWrapWithinTheItemsRange()
    {
        // Saved item 5 with skin 9 shown as Neon Cyan.
        using (var play = new Play(Back + ", \"SelectedItemIndex\": 5, \"SelectedSkinIndex\": 9}"))
        {
            const string next = "tap Canvas/Skins/SkinSelector/chooseColorPanel/chooseColorNextButton";
            const string prev = "tap Canvas/Skins/SkinSelector/chooseColorPanel/chooseColorPrevButton";
            Assert.Contains("skinName: Neon Cyan", Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton", "look"));
            // Next twice from skin 9 goes to 10 and then wraps to 8, the start of the item's
            // range.
            Assert.Contains("skinName: Neon Pink", Go(play, next, next, "look"));
            Assert.Equal(8, SkinCollection.Instance.SelectedSkinIndex);
            // Previous from 8 wraps back to 10, the end of the range.
            Assert.Contains("skinName: Neon Lime", Go(play, prev, "look"));
            Assert.Equal(10, SkinCollection.Instance.SelectedSkinIndex);
            // An item not in use cycles its own colours without changing the saved skin.
            Assert.Contains("skinName: Classic Yellow", Go(play, "tap Canvas/Skins/RegularTab", Grid + "Regular/Item0/button", prev, "look"));
            Assert.Contains("skinName: Classic Green", Go(play, next, "look"));
            Assert.Equal(10, SkinCollection.Instance.SelectedSkinIndex);
        }
    }

    [Fact]
    public void SavedSkinThatIsNotUnlockedFallsBackToTheFirst()
    {
        using (var play = new Play(Back + ", \"SelectedItemIndex\": 7, \"SelectedSkinIndex\": 12}"))
        {
            // Skin 12 is not unlocked, so both the skin and the item fall back to 0.
            Assert.Equal(0, SkinCollection.Instance.SelectedSkinIndex);
            Assert.Equal(0, SkinCollection.Instance.SelectedItemIndex);
            Assert.Equal(0, SkinCollection.Instance.selectedSkinItem.itemIndex);
        }
        // With that skin marked as opened, the saved skin 12 and item 7 are kept.
        using (var play = new Play(Back + ", \"SelectedItemIndex\": 7, \"SelectedSkinIndex\": 12, \"Skin_Long Runner\": 1}"))
        {
            Assert.Equal(12, SkinCollection.Instance.SelectedSkinIndex);
            Assert.Equal(7, SkinCollection.Instance.selectedSkinItem.itemIndex);
        }
    }
}
