using Xunit;

public class MenuTests
{
    const string Returning = "{\"BestSurviveTime\": 12.5, \"TutorialShowed\": 1}";
    const string Classic = "tap Canvas/Menu/modeSelector/Classic/button";

    static UIScreenType Shown(Play play)
    {
        return play.Scene.Screens.CurrentScreenType;
    }

    // First screen Play -> Tutorial (leading into the game) -> Start Game starts a round.
    [Fact]
    public void FirstScreenPlayLeadsThroughTutorialIntoARound()
    {
        using (var play = new Play())
        {
            Assert.Contains("[screen] Tutorial", play.Run("tap Canvas/First/playButton"));
            Assert.Contains("CloseButtonText: Start Game", play.Run("look"));
            Assert.Contains("[screen] Game", play.Run("tap Canvas/Tutorial/CloseButton", "wait 0.2"));
            Assert.True(play.Scene.Player.Alive);
            Assert.Equal(10, play.Scene.Player.TailLength);
            Assert.True(TutorialScreen.TutorialShowed);
            Assert.Equal(1, DataManager.TotalPlayCount);
        }
    }

    // The menu shows the saved name and the best and last stats; a typed name is the round's name and is saved.
    [Fact]
    public void MenuShowsStatsAndKeepsTheTypedName()
    {
        using (var play = new Play("{\"BestSurviveTime\": 12.5, \"BestScore\": 33, \"BestKill\": 2, \"LastScore\": 21, \"LastKill\": 1, " +
            "\"LastSurviveTime\": 7.8, \"PlayerName\": \"Old\", \"TutorialShowed\": 1, \"Skin_Hunter\": 1}"))
        {
            string look = play.Run("look");
            foreach (string text in new[] { "nameInput: Old", "bestScoreText: 33", "bestKillText: 2", "bestSurviveTime: 12",
                "lastScoreText: 21", "lastKillText: 1", "lastSurviveTime: 7" })
            {
                Assert.Contains("text Canvas/Menu/" + text + "\n", look.Replace("\r", ""));
            }
            play.Run("type Canvas/Menu/nameInput Zed", Classic, "tap Canvas/StartOffer/CloseButton", "wait 0.2");
            Assert.True(play.Scene.Player.Alive);
            Assert.Equal("Zed", play.Scene.Player.name);
            Assert.Contains("\"PlayerName\": \"Zed\"", play.PrefsFile);
        }
    }

    // Play -> Tutorial if never shown, else the start-longer offer when a rewarded ad is ready, else a round.
    [Fact]
    public void MenuPlayRoutesToTutorialOfferOrRound()
    {
        using (var play = new Play("{\"BestSurviveTime\": 12.5}"))
        {
            Assert.Contains("[screen] Tutorial", play.Run("wait 0.1", Classic));
            Assert.False(play.Scene.Player.Alive);
        }
        using (var play = new Play(Returning))
        {
            Assert.Contains("[screen] StartOffer", play.Run("wait 0.1", Classic));
            Assert.False(play.Scene.Player.Alive);
        }
        using (var play = new Play(Returning))
        {
            Assert.False(AdManager.Instance.IsRewardedAdLoaded());
            Assert.Contains("[screen] Game", play.Run(Classic, "wait 0.2"));
            Assert.Equal(10, play.Scene.Player.TailLength);
        }
    }

    // Dragging the carousel snaps to one of five modes and saves it; a Coming Soon mode does not play,
    // Classic does; the saved mode comes back at launch.
    [Fact]
    public void ModeCarouselSavesTheChoiceAndOnlyClassicPlays()
    {
        using (var play = new Play(Returning))
        {
            play.Run("drag Canvas/Menu/modeSelector -400", "wait 0.5");
            Assert.Contains("\"SelectedGameMode\": 2", play.PrefsFile);
            Assert.Contains("modeName: Coming Soon", play.Run("look"));
            play.Run("tap Canvas/Menu/modeSelector/Mode3/button", "wait 0.2");
            // the tap reached the selected mode's button (it disables itself), yet no round started
            Assert.False(play.Driver.Find("Canvas/Menu/modeSelector/Mode3/button").GetComponent<UnityEngine.UI.Button>().enabled);
            Assert.Equal(UIScreenType.Menu, Shown(play));
            Assert.Equal(0, DataManager.TotalPlayCount);

            play.Run("drag Canvas/Menu/modeSelector -2000", "wait 0.5");
            Assert.Contains("\"SelectedGameMode\": 4", play.PrefsFile);
            play.Run("drag Canvas/Menu/modeSelector 3000", "wait 0.5");
            Assert.Contains("\"SelectedGameMode\": 0", play.PrefsFile);
            Assert.Contains("modeName: Classic Arena", play.Run("look"));
            play.Run(Classic);
            Assert.Equal(UIScreenType.StartOffer, Shown(play));
        }
        using (var play = new Play("{\"BestSurviveTime\": 12.5, \"SelectedGameMode\": 3}"))
        {
            Assert.Contains("modeName: Coming Soon", play.Run("look"));
        }
    }

    // Watch -> a finished ad starts the offered longer snake and counts a start-longer.
    [Fact]
    public void StartLongerOfferFinishedAdGivesTheLongerSnake()
    {
        // Seed 8 offers 34 m: %240 Longer, a float that is not exact.
        using (var play = new Play(Returning, seed: 8))
        {
            play.Run("wait 0.1", Classic);
            int offered = play.Scene.Screens.startOfferScreen.Length;
            Assert.InRange(offered, 20, 49);
            string shown = play.Run("look");
            Assert.Contains("longLengthText: " + offered + "m", shown);
            Assert.Contains("percentageText: %" + (offered - 10) * 10 + " Longer", shown);
            string printed = play.Run("tap Canvas/StartOffer/WatchButton", "wait 0.2");
            Assert.Contains("[ads] rewarded video ended: CLOSE_FINISHED", printed);
            Assert.Contains("[screen] Game", printed);
            Assert.Equal(offered, play.Scene.Player.TailLength);
            Assert.Equal(1, DataManager.TotalStartLongerCount);
        }
    }

    // An aborted ad or Close -> a round at the normal length, not counted.
    [Fact]
    public void StartLongerOfferAbortOrCloseGiveANormalRound()
    {
        foreach (string how in new[] { "abort", "close" })
        {
            using (var play = new Play(Returning))
            {
                play.Run(how == "abort" ? "ads abort" : "ads finish", "wait 0.1", Classic);
                Assert.Equal(UIScreenType.StartOffer, Shown(play));
                play.Run(how == "close" ? "tap Canvas/StartOffer/CloseButton" : "tap Canvas/StartOffer/WatchButton", "wait 0.2");
                Assert.Equal(UIScreenType.Game, Shown(play));
                Assert.True(play.Scene.Player.Alive);
                Assert.Equal(10, play.Scene.Player.TailLength);
                Assert.Equal(0, DataManager.TotalStartLongerCount);
            }
        }
    }
}
