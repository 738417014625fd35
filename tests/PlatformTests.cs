/*
 * Checks platform-facing behaviour through the play harness: pause and resume in a round and in
 * the menu, the smoothed frame-time readout, the Facebook example menu, taps on the transparent
 * parts of a button, and the generic Pool. HitBoxItemPool gives Pool<HitBox> a concrete
 * non-generic class, so the last test can add it with AddComponent.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HitBoxItemPool : Pool<HitBox>
{
}

public class PlatformTests
{
    [Fact]
    public void PauseEndsTheRoundCountsASessionAfterAMinuteAndKeepsSignIn()
    {
        string prefs;
        using (var play = new Play("{\"BestSurviveTime\": 12.0, \"TutorialShowed\": 1}"))
        {
            // The leaderboard button is tapped first so that sign-in happens; the next launch,
            // built from the saved prefs, is expected to report it.
            play.Run("wait 0.1", "tap Canvas/Menu/leaderboardButton", "tap Canvas/Menu/modeSelector/Classic/button",
                "tap Canvas/StartOffer/CloseButton", "wait 1");
            Assert.True(play.Scene.Player.Alive);
            // Pausing and resuming in a round ends it: the player is dead and the revive screen
            // follows, and a short pause counts no new session.
            play.Run("pause", "resume");
            Assert.False(play.Scene.Player.Alive);
            Assert.Equal(1, Utils.instance.SessionCount);
            Assert.Contains("[screen] Revive", play.Run("wait 1.6"));
            play.Run("pause");
            // pauseTime is private, so it is set by reflection to 61 seconds ago; the resume then
            // sees a pause of more than a minute and counts a second session, with no real wait.
            typeof(Utils).GetField("pauseTime", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(Utils.instance, DateTime.Now.AddSeconds(-61));
            play.Run("resume");
            Assert.Equal(2, Utils.instance.SessionCount);
            prefs = play.PrefsFile;
        }
        using (var play = new Play(prefs))
        {
            Assert.Contains("[social] signed in as Player", play.Fresh());
        }
    }

    [Fact]
    public void FpsDisplayShowsSmoothedFrameTime()
    {
        using (var play = new Play())
        {
            // Each 16.7 ms frame moves the readout a tenth of the way from zero.
            Assert.Contains("text Canvas/fpsText: 1.7 ms (600 fps)", play.Run("look"));
            // Going on from 1.667 by a tenth of the gap to 16.67 gives 1.667 + 1.5 = 3.167, shown
            // as 3.2 ms and 1000 / 3.167 ≈ 316 fps.
            Assert.Contains("text Canvas/fpsText: 3.2 ms (316 fps)", play.Run("wait 0.02", "look"));
        }
    }

    [Fact]
    public void FacebookExampleMenus()
    {
        // The link given to Play is what GetAppLink and FetchDeferredAppLinkData report back; Log
        // Out has no button at this point, so pressing it finds nothing.
        using (var play = new Play(link: "https://fb.me/snake"))
        {
            Assert.Contains("[facebook] RefreshCurrentAccessToken error=", play.Run("wait 0.1", "press Refresh Access Token"));
            Assert.Contains("[facebook] LogAppEvent fb_mobile_achievement_unlocked fb_description=Clicked 'Log AppEvent' button",
                play.Run("press Log FB App Event"));
            Assert.Contains("nothing to press: Log Out", play.Run("press Log Out"));
            Assert.Contains("[facebook] GetAppLink url=https://fb.me/snake", play.Run("press Get App Link"));
            Assert.Contains("[facebook] FetchDeferredAppLinkData url=https://fb.me/snake", play.Run("press Fetch Deferred App Link"));
        }
    }

    [Fact]
    public void TapOnTransparentCornerOfModeButtonPassesThrough()
    {
        using (var play = new Play("{\"BestSurviveTime\": 12.0}"))
        {
            // Offsets are from the button's centre: (-95, -45) lands on a transparent corner, so
            // the tap passes through and the menu stays; (150, 0) hits nothing; (0, 0) hits the
            // button and, with no tutorial seen yet, opens Tutorial.
            Assert.Contains("tap passed through", play.Run("wait 0.1", "tap Canvas/Menu/modeSelector/Classic/button -95 -45"));
            Assert.Equal(UIScreenType.Menu, play.Scene.Screens.CurrentScreenType);
            Assert.Contains("nothing to tap at", play.Run("tap Canvas/Menu/modeSelector/Classic/button 150 0"));
            Assert.Contains("[screen] Tutorial", play.Run("tap Canvas/Menu/modeSelector/Classic/button 0 0"));
        }
    }

    [Fact]
    public void GenericPoolWarmsGetsAndReturns()
    {
        // No Play session is used here; the pool is built by hand, with its container as its own
        // transform.
        Engine.Reset();
        var pool = new GameObject("Pool").AddComponent<HitBoxItemPool>();
        pool.itemPrefab = new GameObject("Box").AddComponent<HitBox>();
        pool.itemContainer = pool.transform;
        var home = new Vector3(-50, 7, 0);
        pool.SetInitialPosition(home);
        // Warm(2) makes two items up front as children, each at the initial position.
        pool.Warm(2);
        Assert.Equal(2, pool.transform.childCount);
        // GetItem hands items out in child order, and they still stand at the initial position.
        HitBox a = pool.GetItem(), b = pool.GetItem();
        Assert.Same(pool.transform.GetChild(0).GetComponent<HitBox>(), a);
        Assert.Same(pool.transform.GetChild(1).GetComponent<HitBox>(), b);
        Assert.True(a.transform.position == home);
        // Empty: a new one is made.
        HitBox c = pool.GetItem();
        Assert.Equal(3, pool.transform.childCount);
        Assert.NotSame(a, c);
        Assert.NotSame(b, c);
        // ReturnItem moves b back to the initial position, and the next GetItem hands back that
        // returned item instead of making a fourth.
        b.transform.position = Vector3.zero;
        pool.ReturnItem(b);
        Assert.True(b.transform.position == home);
        Assert.Same(b, pool.GetItem());
    }
}
