/*
 * Drives whole rounds through the play harness to check what follows a round's end: the live
 * leaderboard and crown, the revive offer and its countdown, the dead screen's ruler and saved
 * results, and the screenshot taken in a round and shared after it. Remake and Die are the shared
 * setup. Remake re-spawns the player with a chosen length and kill count. Die ends the round
 * through the game's own death call and returns what the harness printed while the next screen
 * came up. Tests then read scene objects, printed lines such as "[screen] Revive", and the saved
 * prefs file.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndOfRoundTests
{
    /// <summary>Ends the player's round the way a fatal hit does, then waits for the next screen.</summary>
    static string Die(Play play)
    {
        // DieProgress is the same call a fatal hit makes, so the revive and dead flow that follows
        // is the game's own; the 1.6 s wait lets the next screen be printed into the returned
        // text.
        play.Scene.Game.DieProgress(play.Scene.Player);
        return play.Run("wait 1.6");
    }

    /// <summary>Re-makes the still player in place with a length and kills of the test's choosing.</summary>
    static void Remake(Play play, int length, int kills)
    {
        Character me = play.Scene.Player;
        // The player object itself is passed in to be re-made at its own position, and tests keep
        // reading that same reference afterwards.
        play.Scene.Game.SpawnCharacter(me.name, 0, me, me.Position, length, kills);
    }

    [Fact]
    public void LeaderboardRanksTheLivingEverySecondAndCrownsTheLeader()
    {
        using (var play = Arena.Start())
        {
            Character me = play.Scene.Player;
            // The Leaderboard component sits on the game screen's leaderboard rect, and its texts
            // are what this test compares.
            var board = play.Scene.Screens.gameScreen.leaderboardRect.GetComponent<Leaderboard>();
            // Round 0 checks the board with the starting lengths, then makes the player the
            // longest; round 1 checks the board after that change.
            for (int round = 0; round < 2; round++)
            {
                // Runs to the frame of the next refresh.
                string survival = board.playerSurvival.text;
                // Frames run until the survival text changes, meaning the board has refreshed,
                // with a cap of 70 frames so a board that never refreshes fails the asserts below
                // instead of looping.
                for (int frame = 0; frame < 70 && board.playerSurvival.text == survival; frame++)
                {
                    play.Driver.Frame();
                }
                // The expected order is rebuilt from the living characters, highest score first,
                // and rank is zero-based: the leader has rank 0.
                Character[] ranked = play.Scene.Game.characters.Where(c => c.Alive).OrderByDescending(c => c.Score).ToArray();
                for (int r = 0; r < ranked.Length; r++)
                {
                    Assert.Equal(r, ranked[r].rank);
                }
                // Only the top three rows are compared, so this needs at least three living
                // characters.
                for (int r = 0; r < 3; r++)
                {
                    Assert.Equal(ranked[r].name, board.leaderboardItems[r].nameText.text);
                    Assert.Equal(ranked[r].Score.ToString(), board.leaderboardItems[r].scoreText.text);
                }
                // The player's own row shows rank plus one after a '#', so rank 0 reads "#1";
                // survival is GameLength with no decimals.
                Assert.Equal("#" + (me.rank + 1), board.playerRank.indexText.text);
                Assert.Equal(play.Scene.Game.GameLength.ToString("0"), board.playerSurvival.text);
                Assert.Equal(me.killCount.ToString(), board.playerKill.text);
                Assert.Equal(me.TailLength.ToString(), board.playerLenght.text);
                if (round == 0)
                {
                    // Then the player becomes the longest by far.
                    Remake(play, 2000, 3);
                }
            }
            // With a length of 2000 the player has the top score, so its row reads "#1".
            Assert.Equal("#1", board.playerRank.indexText.text);
            // After half a second the crown is on the player, and no living, unpaused bot shows
            // one.
            play.Run("wait 0.5");
            Assert.True(me.Crown.gameObject.activeSelf);
            Assert.DoesNotContain(play.Scene.Game.aiCharacters, b => b.Alive && !b.isPause && b.Crown.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ReviveOfferWatchedRespawnsWithLengthAndKillsKeptOtherwiseTheDeadScreen()
    {
        using (var play = Arena.Start())
        {
            Character me = play.Scene.Player;
            // Values other than the start ones, so the revive can be seen to keep them.
            Remake(play, 37, 2);
            Assert.Contains("[screen] Revive", Die(play));
            Assert.Contains("[screen] Game", play.Run("tap Canvas/Revive/WatchButton"));
            Assert.True(me.Alive);
            Assert.Equal(37, me.TailLength);
            Assert.Equal(2, me.killCount);
            // A watched revive adds one to TotalReviveCount in the saved prefs.
            Assert.Contains("\"TotalReviveCount\": 1", play.PrefsFile);

            // Revived once already: no second offer.
            string next = Die(play);
            // A second death in the same round goes straight to Dead with no revive offer.
            Assert.Contains("[screen] Dead", next);
            Assert.DoesNotContain("[screen] Revive", next);
        }
        // The two ways of turning the offer down: Close, or Watch with an ad that aborts. Both end
        // on Dead, leave the player dead and save no revive count.
        foreach (string[] no in new[] { new[] { "tap Canvas/Revive/CloseButton" }, new[] { "ads abort", "tap Canvas/Revive/WatchButton", "wait 0.2" } })
        {
            using (var play = Arena.Start())
            {
                Assert.Contains("[screen] Revive", Die(play));
                Assert.Contains("[screen] Dead", play.Run(no));
                Assert.False(play.Scene.Player.Alive);
                Assert.DoesNotContain("TotalReviveCount", play.PrefsFile);
            }
        }
        // Watch tapped on the countdown's last frame: the offer waits for the ad, which revives.
        using (var play = Arena.Start())
        {
            Die(play);
            var revive = play.Scene.Screens.reviveScreen;
            // Runs until the countdown reads one second left, within 300 frames, and then 59 more
            // frames, which brings the Watch tap to the countdown's last frame; the ad's revive
            // still wins over expiry.
            for (int frame = 0; frame < 300 && revive.WaitText.text != "tap in 1 seconds"; frame++)
            {
                play.Driver.Frame();
            }
            for (int frame = 0; frame < 59; frame++)
            {
                play.Driver.Frame();
            }
            play.Run("tap Canvas/Revive/WatchButton", "wait 0.1");
            Assert.Equal(UIScreenType.Game, UIScreenController.Instance.CurrentScreenType);
            Assert.True(play.Scene.Player.Alive);
        }
    }

    [Fact]
    public void ReviveCountsDownEachSecondThenExpiresToTheDeadScreen()
    {
        using (var play = Arena.Start())
        {
            Die(play);
            var revive = play.Scene.Screens.reviveScreen;
            // The decline button's text is checked once; then on each second the screen is still
            // Revive and the text counts 5, 4, 3, 2, 1.
            Assert.Equal("No, thanks", revive.CloseButtonText.text);
            for (int left = 5; left > 0; left--)
            {
                Assert.Equal(UIScreenType.Revive, UIScreenController.Instance.CurrentScreenType);
                Assert.Equal("tap in " + left + " seconds", revive.WaitText.text);
                play.Run("wait 1");
            }
            // After the fifth second the expiry is logged as ButtonName=Expired and the Dead
            // screen is current.
            Assert.Contains("RevivePopup ButtonName=Expired", play.All);
            Assert.Equal(UIScreenType.Dead, UIScreenController.Instance.CurrentScreenType);
        }
    }

    [Fact]
    public void DeadScreenShowsTheRoundOnTheRulerSavesResultsAndMovesOn()
    {
        // Best 45 with this round at 40: the best sits on the ruler, no new-best flag.
        using (var play = Arena.Start(Arena.Veteran.Replace("}", ", \"BestScore\": 45, \"TotalKillCount\": 1}")))
        {
            var dead = play.Scene.Screens.deadScreen;
            // A round of 40 against a saved best of 45 and one saved kill: the ruler counts down
            // from 1.25 times the score in steps of a quarter of it (50, 40 … 10), and the best
            // marker stands at 300.
            Remake(play, 40, 1);
            Die(play);
            string shown = play.Run("tap Canvas/Revive/CloseButton", "look");
            Assert.Contains("text Canvas/Dead/killText: 1 kill\n", shown);
            Assert.Contains("text Canvas/Dead/lengthText: 40 m", shown);
            Assert.Contains("text Canvas/Dead/survivalText: " + (int)play.Scene.Game.GameLength + " sec", shown);
            Assert.Equal(new[] { "50 m", "40 m", "30 m", "20 m", "10 m" }, dead.rulerTexts.Select(t => t.text));
            Assert.True(dead.bestOnRulerRect.gameObject.activeSelf);
            Assert.Equal("45 m", dead.bestOnRulerText.text);
            Assert.Equal(300, dead.bestOnRulerRect.anchoredPosition.y, 3);
            Assert.False(dead.bestOnTop.activeSelf);
            // Only the kills leaderboard gets a score here, where 40 stays below the saved best of
            // 45.
            Assert.Contains("[social] score LEADERBOARD_KILLS_ID=1", shown);
            Assert.DoesNotContain("LEADERBOARD_LONGEST_ID", shown);
            // The saved results add this round's kill to the total (1 + 1 = 2) and keep BestScore
            // at 45.
            foreach (string saved in new[] { "\"LastScore\": 40,", "\"LastTailLength\": 40,", "\"LastKill\": 1,", "\"BestKill\": 1,", "\"TotalKillCount\": 2,", "\"BestScore\": 45,", "\"BestTailLength\": 200," })
            {
                Assert.Contains(saved, play.PrefsFile);
            }
            // After 1.1 s the new-best flag is still hidden, since 40 did not beat 45.
            play.Run("wait 1.1");
            Assert.False(dead.flagImage.gameObject.activeSelf);
            // A tap: the kill earned a skin, so Congrats comes next.
            Assert.Contains("[screen] Congrats", play.Run("tap Canvas/Dead/panel"));
        }

        // A new player's first round is a new best; the screen moves on to the menu by itself.
        using (var play = Arena.Start(null))
        {
            // Start(null) gives a player with no prefs, so the start length of 10 is saved as the
            // best tail length; the flag shows, nothing is sent to the social leaderboards, and
            // after 3.5 s more the menu comes up without a tap.
            var dead = play.Scene.Screens.deadScreen;
            Die(play);
            play.Run("tap Canvas/Revive/CloseButton", "wait 1.1");
            Assert.True(dead.flagImage.gameObject.activeSelf);
            Assert.False(dead.bestOnTop.activeSelf);
            Assert.Contains("\"BestTailLength\": 10,", play.PrefsFile);
            Assert.DoesNotContain("[social]", play.All);
            Assert.Contains("[screen] Menu", play.Run("wait 3.5"));
        }
    }

    [Fact]
    public void RulerPlacesTheBestInItsBandClampedAwayFromTheLabels()
    {
        using (var play = Arena.Start())
        {
            var dead = play.Scene.Screens.deadScreen;
            // score, best -> marker height (null: not on the ruler), best shown on top
            foreach (var c in new (int, int, float?, bool)[]
            {
                (100, 90, 120, false), (100, 76, 40, false), (100, 99, 160, false), (100, 75, 0, false),
                (100, 125, null, true), (100, 24, null, false),
            })
            {
                // Each case calls SetValues directly, passing the score twice, 7 as the survival
                // time and 0 kills. The heights fit bands of 200 between labels: against 100, a
                // best of 90 is 15/25 of the way up the 75–100 band, so 120; 76 and 99 are pulled
                // in to 40 and 160; 125 is above the ruler and shows on top.
                dead.SetValues(c.Item1, 7, 0, c.Item1, c.Item2);
                Assert.Equal(c.Item3 != null, dead.bestOnRulerRect.gameObject.activeSelf);
                if (c.Item3 != null)
                {
                    Assert.Equal(c.Item3.Value, dead.bestOnRulerRect.anchoredPosition.y, 3);
                    Assert.Equal(c.Item2 + " m", dead.bestOnRulerText.text);
                }
                Assert.Equal(c.Item4, dead.bestOnTop.activeSelf);
            }
            Assert.Equal("0 kills", dead.killText.text);
            // One kill takes the singular "1 kill", and the second argument shows as "7 sec".
            dead.SetValues(100, 7, 1, 100, 0);
            Assert.Equal(new[] { "125 m", "100 m", "75 m", "50 m", "25 m" }, dead.rulerTexts.Select(t => t.text));
            Assert.Equal("1 kill", dead.killText.text);
            Assert.Equal("7 sec", dead.survivalText.text);
        }
    }

    [Fact]
    public void ScreenshotIsA4To5ShotWithTheLogoSharedOnInstagramAfterTheRound()
    {
        using (var play = Arena.Start())
        {
            // The shot is made from the in-game button; after 0.2 s its texture is ready to read.
            play.Run("tap Canvas/Game/takeScreenshot", "wait 0.2");
            Texture2D shot = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
            // On the harness's 1920x1080 screen the full height is kept and the width is cut to
            // 4:5, 1080 * 4 / 5 = 864; (432, 72) is at the horizontal centre.
            Assert.Equal((864, 1080), (shot.width, shot.height));
            // The round logo sits centred near the bottom; its transparent corners keep the screen.
            Assert.Equal(Color.white, shot.GetPixel(432, 72));
            Assert.NotEqual(Color.white, shot.GetPixel(5, 5));
            // (401, 41) falls inside the logo's square but outside its round shape, so it shows
            // the same screen colour as the far corner.
            Assert.Equal(shot.GetPixel(5, 5), shot.GetPixel(401, 41));
            Assert.Same(shot, play.Scene.Screens.gameScreen.screenshotImage.texture);

            Die(play);
            play.Run("tap Canvas/Revive/CloseButton", "wait 1.1");
            // After the round, a tap on the dead panel goes to the Screenshot screen, which shows
            // the same texture at 800x1000, also 4:5.
            Assert.Contains("[screen] Screenshot", play.Run("tap Canvas/Dead/panel"));
            var screen = play.Scene.Screens.screenshotScreen;
            Assert.Same(shot, screen.ssImage.texture);
            Assert.Equal(new Vector2(800, 1000), screen.ssImage.rectTransform.sizeDelta);
            string shared = play.Run("tap Canvas/Screenshot/instButton");
            // The share text is checked only up to the start of its link, and the shot's size is
            // printed after it.
            Assert.Contains("[share] instagram text=\"Hey! Look at that awesome screenshot from #snixio ! http", shared);
            Assert.Contains(" 864x1080", shared);
            Assert.Contains("[screen] Menu", play.Run("tap Canvas/Screenshot/closeButton"));
            // Closing the Screenshot screen to the menu clears the game's screenshotTaken flag.
            Assert.False(play.Scene.Game.screenshotTaken);

            // A portrait screen narrower than 4:5 gives a shot of its full width.
            Screen.width = 1080;
            Screen.height = 1920;
            // For a 1080x1920 portrait screen the width is kept and the height follows from 4:5,
            // 1080 * 5 / 4 = 1350; finally puts back the 1920x1080 size even when an assert fails.
            try
            {
                CaptureScreenshot.instance.TakeScreenshotWithLogo();
                play.Run("wait 0.1");
                shot = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
                Assert.Equal((1080, 1350), (shot.width, shot.height));
            }
            finally
            {
                Screen.width = 1920;
                Screen.height = 1080;
            }
        }
    }
}
