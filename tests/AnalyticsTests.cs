/*
 * Checks what the game prints to its GameAnalytics, Firebase and Facebook channels by driving a
 * Play session and matching the printed lines exactly. Some tests run a scripted session (a
 * finished round, a launch with a link, a pushed notification) and look for lines anywhere in the
 * output. Others call AnalyticManager setters directly and compare the complete output of each
 * call, relying on Fresh returning only what was printed since the previous call.
 */
using System;
using System.Linq;
using Xunit;

public class AnalyticsTests
{
    /// <summary>
    /// Splitting on '\n' and trimming '\r' makes both line endings compare alike. Output that ends
    /// in a newline leaves an empty last element, which the exact matches expect.
    /// </summary>
    static string[] Lines(string printed)
    {
        return printed.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
    }

    [Fact]
    public void RoundResultGoesToAllThreeServicesWithBands()
    {
        // The stored best time of 8.0 is below the round's 11, so the round sets a new best and
        // the time dimension is banded.
        using (var play = new Play("{\"BestSurviveTime\": 8.0, \"TutorialShowed\": 1}"))
        {
            string[] lines = Lines(ServiceTests.Round(play, 11));
            Assert.Contains("[analytics] gameanalytics design GD_Player_GameResult_SurvivalTime value=11", lines);
            Assert.Contains("[facebook] LogAppEvent GD_Player value=11 StatusType=GameResult Stats=SurvivalTime", lines);
            Assert.Contains("[analytics] firebase GD_Player StatusType=GameResult Stats=SurvivalTime Value=11", lines);
            // New bests: time 11 and score 10 are banded; kills stay 0, no new best, no band.
            Assert.Contains("[analytics] gameanalytics dimension03=Time_10", lines);
            Assert.Contains("[analytics] firebase user Time=Time_10", lines);
            Assert.Contains("[analytics] gameanalytics dimension02=Score_20", lines);
            Assert.Contains("[analytics] firebase user Score=Score_20", lines);
            Assert.DoesNotContain(lines, l => l.Contains("dimension01"));
        }
    }

    [Fact]
    public void FacebookStartReportsLinksOnLaunchAndResume()
    {
        string[] events = { "GetLinkCallback", "FromDeepLink" };
        using (var play = new Play(link: "https://fb.me/snake"))
        {
            // The launch output and the pause/resume output are checked separately, so the link
            // and its events must be reported on each, not just once.
            foreach (string printed in new[] { play.Fresh(), play.Run("wait 0.1", "pause", "resume") })
            {
                string[] lines = Lines(printed);
                Assert.Contains("[facebook] ActivateApp", lines);
                Assert.Contains("[facebook] GetAppLink url=https://fb.me/snake", lines);
                Assert.Contains("[facebook] FetchDeferredAppLinkData url=https://fb.me/snake", lines);
                foreach (string e in events)
                {
                    Assert.Contains("[analytics] gameanalytics design " + e, lines);
                    Assert.Contains("[analytics] firebase " + e, lines);
                    Assert.Contains("[facebook] LogAppEvent " + e, lines);
                }
            }
            // Init is checked against the whole session's output, so it only needs to appear once.
            Assert.Contains("[facebook] Init", play.All);
        }
        // Without a link the app is still activated, but no link events are logged.
        using (var play = new Play())
        {
            string printed = play.Fresh();
            Assert.Contains("[facebook] ActivateApp", printed);
            Assert.DoesNotContain("GetLinkCallback", printed);
            Assert.DoesNotContain("FromDeepLink", printed);
        }
    }

    [Fact]
    public void PushNotificationIsLoggedThenCountedAsOpened()
    {
        using (var play = new Play())
        {
            string[] lines = Lines(play.Run("wait 0.1", "notify Come back"));
            // IndexOf gives -1 for a missing line, so the assertion below checks both that the log
            // line exists and that the opened event comes after it.
            int received = Array.IndexOf(lines, "[log] GameControllerExample:HandleNotificationReceived: Come back");
            int opened = Array.IndexOf(lines, "[analytics] gameanalytics design ApplicationOpenedWithNotification");
            Assert.True(received >= 0 && opened > received);
            Assert.Contains("[analytics] firebase ApplicationOpenedWithNotification", lines);
            Assert.Contains("[facebook] LogAppEvent ApplicationOpenedWithNotification", lines);
        }
    }

    [Fact]
    public void DimensionBandsByLowerBoundWithLastBandAbove()
    {
        // Each case pairs a value with the exact GameAnalytics dimension and Firebase user
        // property it must print. Values past the last band print Inf.
        var cases = new (Action<int> set, int value, string dimension, string property)[]
        {
            (AnalyticManager.SetGameAnalyticCustomDimension01, 15, "dimension01=Kills_15", "Kills=Kills_15"),
            (AnalyticManager.SetGameAnalyticCustomDimension01, 51, "dimension01=Kills_Inf", "Kills=Kills_Inf"),
            (AnalyticManager.SetGameAnalyticCustomDimension02, 30, "dimension02=Score_30", "Score=Score_30"),
            (AnalyticManager.SetGameAnalyticCustomDimension02, 2501, "dimension02=Score_Inf", "Score=Score_Inf"),
            (AnalyticManager.SetGameAnalyticCustomDimension03, 10, "dimension03=Time_10", "Time=Time_10"),
            (AnalyticManager.SetGameAnalyticCustomDimension03, 501, "dimension03=Time_Inf", "Time=Time_Inf"),
        };
        using (var play = new Play())
        {
            // Discards what the launch printed, so each later Fresh holds only one setter's
            // output.
            play.Fresh();
            foreach (var c in cases)
            {
                c.set(c.value);
                Assert.Equal(new[] { "[analytics] gameanalytics " + c.dimension, "[analytics] firebase user " + c.property, "" }, Lines(play.Fresh()));
            }
        }
    }

    [Fact]
    public void AdCountBandsSendTheLowerBound()
    {
        // For example, 7 rewarded ads print 5 and 33 interstitials print 30, while 151 and 5000
        // both print 250.
        var cases = new (Action<int> set, int value, string property)[]
        {
            (AnalyticManager.SetRewardedFirebaseAnalyticUserProperty, 7, "Rewarded=5"),
            (AnalyticManager.SetRewardedFirebaseAnalyticUserProperty, 151, "Rewarded=250"),
            (AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty, 33, "Interstitial=30"),
            (AnalyticManager.SetInterstitialFirebaseAnalyticUserProperty, 5000, "Interstitial=250"),
        };
        using (var play = new Play())
        {
            play.Fresh();
            foreach (var c in cases)
            {
                c.set(c.value);
                // Ad counts produce only a Firebase user property, with no GameAnalytics line.
                Assert.Equal(new[] { "[analytics] firebase user " + c.property, "" }, Lines(play.Fresh()));
            }
        }
    }
}
