/*
 * Checks the menu's service buttons and the end-of-round offers by driving a Play with text
 * commands, then reading the lines the game printed and the prefs file it wrote. Round is the
 * shared path for the round-based tests: Play, close the start offer, live, end the round by
 * pausing and resuming, decline the revive offer and tap through the dead screen, so the screen
 * that follows is the one the end-of-round logic picks. The timing tests call RatePopup and
 * AdManager directly and set PlayerPrefs between calls, so each assertion sees only the values set
 * just before it.
 */
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Used by both the share text and the market URL assertions, so both check the same id.
    /// </summary>
    const string Store = "details?id=com.example.snakearena";

    /// <summary>
    /// From the menu with a rewarded ad ready: Play, close the start offer, live the given seconds,
    /// go to the background (which ends the round), close the revive offer, tap the dead screen.
    /// </summary>
    public static string Round(Play play, float seconds)
    {
        // Seconds are formatted with the invariant culture so that a fraction is always written
        // with a period, e.g. 1.5 gives "wait 1.5", whatever the machine's culture. The order of
        // commands matters: each tap comes after a wait that lets its screen appear.
        return play.Run("wait 0.1", "tap Canvas/Menu/modeSelector/Classic/button", "tap Canvas/StartOffer/CloseButton",
            "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), "pause", "resume", "wait 1.6",
            "tap Canvas/Revive/CloseButton", "wait 1.1", "tap Canvas/Dead/panel", "wait 0.1");
    }

    [Fact]
    public void LeaderboardButtonSignsInSendsBestsAndShowsBoards()
    {
        // No kills key is given, so the kills board is expected to get 0.
        using (var play = new Play("{\"BestSurviveTime\": 12.0, \"BestTailLength\": 33}"))
        {
            string printed = play.Run("wait 0.1", "tap Canvas/Menu/leaderboardButton");
            Assert.Contains("[social] signed in as Player", printed);
            Assert.Contains("[social] score LEADERBOARD_LONGEST_ID=33", printed);
            // The saved best of 12.0 is printed as the whole number 12.
            Assert.Contains("[social] score LEADERBOARD_SURVIVAL_TIME_ID=12", printed);
            Assert.Contains("[social] score LEADERBOARD_KILLS_ID=0", printed);
            Assert.Contains("[social] leaderboards: LEADERBOARD_KILLS_ID=0 LEADERBOARD_LONGEST_ID=33 LEADERBOARD_SURVIVAL_TIME_ID=12", printed);
            // A successful sign-in is remembered in prefs as 1.
            Assert.Contains("\"SocialPlatformLoggedIn\": 1", play.PrefsFile);
        }
    }

    [Fact]
    public void ShareButtonSharesTheStoreLink()
    {
        using (var play = new Play("{\"BestSurviveTime\": 12.0}"))
        {
            string printed = play.Run("wait 0.1", "tap Canvas/Menu/shareButton");
            Assert.Contains("[share] media caption=\"Share...\" text=\"Best snake game on the market! Join #snixio http://play.google.com/store/apps/" + Store + "\"", printed);
        }
    }

    [Fact]
    public void RatePopupAfterSecondSessionAndLongRound()
    {
        // The saved session count is 1, one short of the two needed in RatePopupTiming; the popup
        // still appears after this launch.
        const string prefs = "{\"BestSurviveTime\": 12.0, \"AppSessionCount\": 1, \"TutorialShowed\": 1}";
        using (var play = new Play(prefs))
        {
            // Twenty-one seconds is past the 20 s minimum that RatePopupTiming checks.
            Round(play, 21);
            Assert.Equal(UIScreenType.Menu, play.Scene.Screens.CurrentScreenType);
            Assert.True(RatePopup.instance.panel.activeSelf);
            Assert.Contains("[url] market://" + Store, play.Run("tap Canvas/RatePopup/panel/rateButton", "wait 1"));
            Assert.False(RatePopup.instance.panel.activeSelf);
            Assert.Contains("\"RateStatus\": \"Showed\"", play.PrefsFile);
        }
        // A fresh Play with the same prefs takes the decline path instead.
        using (var play = new Play(prefs))
        {
            Round(play, 21);
            Assert.True(RatePopup.instance.panel.activeSelf);
            play.Run("tap Canvas/RatePopup/panel/noButton", "wait 1");
            Assert.False(RatePopup.instance.panel.activeSelf);
            Assert.Contains("\"RateStatus\": \"Ignore\"", play.PrefsFile);
            // Declining also records a session count of 2 in RateSessionCount.
            Assert.Contains("\"RateSessionCount\": 2", play.PrefsFile);
            // Ignored: the menu offers its own rate button instead.
            Assert.Contains("[url] market://" + Store, play.Run("tap Canvas/Menu/rateButton"));
            Assert.Contains("\"RateStatus\": \"Showed\"", play.PrefsFile);
            // Once rated, the menu's own rate button is hidden.
            Assert.False(play.Driver.Find("Canvas/Menu/rateButton").activeSelf);
        }
    }

    [Fact]
    public void InterstitialAfterALongEnoughRound()
    {
        using (var play = new Play("{\"BestSurviveTime\": 12.0, \"TutorialShowed\": 1, \"Skin_Survivor\": 1}"))
        {
            // Thirty seconds meets the interstitial minimum checked in
            // InterstitialOnlyLoadedAndAfterMinimumRound.
            string printed = Round(play, 30);
            Assert.Contains("[ads] show interstitial", printed);
            Assert.Equal(UIScreenType.Menu, play.Scene.Screens.CurrentScreenType);
            Assert.Contains("\"InterstitialAdCount\": 1", play.PrefsFile);
            Assert.Contains("[analytics] firebase user Interstitial=1", printed);
        }
    }

    [Fact]
    public void RatePopupTiming()
    {
        using (var play = new Play())
        {
            play.Run("wait 0.1");
            RatePopup rate = RatePopup.instance;
            // None: at least two sessions since RateSessionCount, and a round longer than 20 s.
            PlayerPrefs.SetInt("AppSessionCount", 1);
            // With one session the check fails even for a 100 s round.
            Assert.False(rate.CanShowRate(100));
            PlayerPrefs.SetInt("AppSessionCount", 2);
            Assert.False(rate.CanShowRate(20));
            // 20 fails and 20.5 passes, so the round must be strictly longer than 20 s.
            Assert.True(rate.CanShowRate(20.5f));
            // Remind: four sessions, longer than 30 s, and not on the remind date.
            PlayerPrefs.SetString("RateStatus", "Remind");
            PlayerPrefs.SetInt("AppSessionCount", 4);
            // With no remind date stored yet, the check fails even for a long round.
            Assert.False(rate.CanShowRate(100));
            PlayerPrefs.SetString("RemindDate", "1/1/2000");
            Assert.False(rate.CanShowRate(30));
            // 30 fails and 31 passes, so under Remind the round must be strictly longer than 30 s.
            Assert.True(rate.CanShowRate(31));
            PlayerPrefs.SetInt("AppSessionCount", 3);
            // Three sessions is below the four that Remind needs.
            Assert.False(rate.CanShowRate(100));
            // Ignore never shows it again.
            PlayerPrefs.SetInt("AppSessionCount", 50);
            PlayerPrefs.SetString("RateStatus", "Ignore");
            Assert.False(rate.CanShowRate(1000));
        }
    }

    [Fact]
    public void InterstitialOnlyLoadedAndAfterMinimumRound()
    {
        using (var play = new Play())
        {
            play.Run("wait 0.1");
            Assert.False(AdManager.Instance.CanShowInterstitialAd(29.9f));
            // 29.9 fails and 30 passes, so the minimum round length counts as reached at 30 s.
            Assert.True(AdManager.Instance.CanShowInterstitialAd(30));
            // After a no-fill load and a show attempt, the check fails even for a 100 s round.
            play.Run("ads nofill");
            AdManager.Instance.ShowInterstitialAd();
            play.Run("wait 0.1");
            Assert.False(AdManager.Instance.CanShowInterstitialAd(100));
        }
    }
}
