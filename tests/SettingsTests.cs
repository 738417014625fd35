/*
 * Checks the controller choice on the settings screen, the fallback for an unknown saved value,
 * and the tutorial opened from the menu. Every run goes through SkinTests.Go, so a tap on a path
 * that doesn't exist fails the test. The choice is followed from a tap, to the SelectedController
 * pref, to the pad the game screen turns on.
 */
using System.Linq;
using System.Reflection;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Closes the prefs object that SkinTests.Back leaves open.
    /// </summary>
    const string Back = SkinTests.Back + "}";

    [Fact]
    public void ChosenControllerIsSavedAndUsedByTheGameScreen()
    {
        using (var play = new Play(Back))
        {
            string look = SkinTests.Go(play, "wait 0.2", "tap Canvas/Menu/settingsButton", "look");
            // The selected item shows a label instead of its select button.
            Assert.Contains("leftController/buttonLabel: Selected", look);
            Assert.DoesNotContain("button Canvas/Settings/leftController/selectButton", look);
            look = SkinTests.Go(play, "tap Canvas/Settings/rightController/selectButton", "look");
            Assert.Contains("rightController/buttonLabel: Selected", look);
            Assert.Contains("button Canvas/Settings/leftController/selectButton", look);
            SettingsScreen settings = play.Scene.Screens.settingsScreen;
            // Only the chosen right item keeps its hover highlight, in the order left, dynamic,
            // right.
            Assert.Equal(new[] { false, false, true }, new[] { settings.leftController, settings.dynamicController, settings.rightController }.Select(i => i.hover.enabled));
            // The right pad is saved as 0, the same value RoundTests maps to dpadRight.
            Assert.Contains("\"SelectedController\": 0", play.PrefsFile);
            Assert.Contains("[screen] Menu", SkinTests.Go(play, "tap Canvas/Settings/closeButton"));
            Assert.Contains("[screen] Game", SkinTests.Go(play, "tap Canvas/Menu/modeSelector/Classic/button", "tap Canvas/StartOffer/CloseButton"));
            GameScreen game = play.Scene.Screens.gameScreen;
            Assert.True(game.dpadRight.activeSelf);
            Assert.False(game.dpadLeft.activeSelf || game.dpadDynamic.activeSelf);
        }
        // The screen of the scene before is gone, and so is its handler.
        using (var play = new Play(Back))
        {
            SkinTests.Go(play, "wait 0.2", "tap Canvas/Menu/settingsButton");
            // OnItemSelected is static and outlives a scene, so a subscription left by the first
            // Play would show here as a second entry.
            var selected = (System.Delegate)typeof(SettingsControllerItem).GetField("OnItemSelected", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Single(selected.GetInvocationList());
        }
    }

    [Fact]
    public void UnknownSavedControllerCountsAsDynamic()
    {
        using (var play = new Play(SkinTests.Back + ", \"SelectedController\": 7}"))
        {
            Assert.Contains("dynamicController/buttonLabel: Selected", SkinTests.Go(play, "wait 0.1", "tap Canvas/Menu/settingsButton", "look"));
            // The out-of-range value 7 is rewritten in prefs as 1.
            Assert.Contains("\"SelectedController\": 1", play.PrefsFile);
        }
    }

    [Fact]
    public void TutorialFromMenuShowsVideoProgressAndClosesToMenu()
    {
        using (var play = new Play(Back))
        {
            TutorialScreen tutorial = play.Scene.Screens.tutorialScreen;
            Assert.Contains("[screen] Tutorial", SkinTests.Go(play, "wait 0.1", "tap Canvas/Menu/tutorialButton"));
            Assert.Contains("CloseButtonText: Close", SkinTests.Go(play, "wait 2", "look"));
            // After about 2 s the progress bar has to be between 0.15 and 0.25.
            Assert.InRange(tutorial.TutorialDuration.value, .15f, .25f);
            Assert.Contains("[screen] Menu", SkinTests.Go(play, "tap Canvas/Tutorial/CloseButton"));
            // Shown again from the start; Close still leads to the menu.
            SkinTests.Go(play, "tap Canvas/Menu/tutorialButton", "wait 0.1");
            // Reopening the tutorial resets progress to under 0.05.
            Assert.True(tutorial.TutorialDuration.value < .05f);
            Assert.Contains("[screen] Menu", SkinTests.Go(play, "tap Canvas/Tutorial/CloseButton"));
        }
    }
}
