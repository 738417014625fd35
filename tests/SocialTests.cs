/*
 * Tests the social platform buttons by driving a scripted Play session, which starts from a JSON
 * prefs string and runs commands through SkinTests.Go or Play.Run. Each test checks the printed
 * log for "[url]" and "[screen]" lines, then checks the Congrats skin sprite, the saved prefs file
 * or the active buttons. Opening a platform page unlocks that platform's skin and shows Congrats.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SocialTests
{
    /// <summary>
    /// SkinTests.Back is JSON left open, so this closes it. The cycling test instead adds a
    /// CurrentPlatformButtonName key before closing.
    /// </summary>
    const string Back = SkinTests.Back + "}";

    [Fact]
    public void MenuPlatformButtonOpensAppThenPageAndUnlocksThatSkin()
    {
        using (var play = new Play(Back))
        {
            // After 0.2 s only the app URL has printed. The web page URL and Congrats appear only
            // after the further wait.
            string printed = SkinTests.Go(play, "wait 0.2", "tap Canvas/Menu/facebookButton");
            Assert.Contains("[url] fb://page/", printed);
            Assert.DoesNotContain("[url] https://www.facebook.com/examplestudio", printed);
            printed = SkinTests.Go(play, "wait 1");
            Assert.Contains("[url] https://www.facebook.com/examplestudio", printed);
            Assert.Contains("[screen] Congrats", printed);
            Assert.Equal("Blue WaveHead", play.Scene.Screens.congratsScreen.skinHead.sprite.name);
            string look = SkinTests.Go(play, "tap Canvas/Congrats/closeButton", "look");
            Assert.Contains("[screen] Menu", look);
            Assert.Contains("button Canvas/Menu/youtubeButton", look);
            // Once Facebook's skin is unlocked, the menu shows the YouTube button instead of
            // Facebook.
            Assert.DoesNotContain("button Canvas/Menu/facebookButton", look);
            Assert.Contains("\"Skin_Blue Wave\": 1", play.PrefsFile);
        }
    }

    [Fact]
    public void SelectorPlatformButtonUnlocksItsSkinAndCongratsReturnsToSkins()
    {
        using (var play = new Play(Back))
        {
            string printed = SkinTests.Go(play, "wait 0.2", "tap Canvas/Menu/skinsButton", "tap Canvas/Skins/RegularTab",
                "tap Canvas/Skins/skinContainer/Regular/Item2/button", "tap Canvas/Skins/SkinSelector/platformPanel/platformButton", "wait 1");
            Assert.Contains("[url] twitter://user?screen_name=examplestudio", printed);
            Assert.Contains("[url] https://www.twitter.com/examplestudio", printed);
            Assert.Contains("[screen] Congrats", printed);
            Assert.Equal("Sky ChirpHead", play.Scene.Screens.congratsScreen.skinHead.sprite.name);
            Assert.Contains("[screen] Skins", SkinTests.Go(play, "tap Canvas/Congrats/closeButton"));
            // The skin chosen in the selector is still selected after Congrats closes.
            Assert.Equal(5, SkinCollection.Instance.SelectedSkinIndex);
            // Leaving for the platform's app within 0.75 s skips the page URL; the skin still unlocks.
            printed = SkinTests.Go(play, "tap Canvas/Skins/skinContainer/Regular/Item3/button",
                "tap Canvas/Skins/SkinSelector/platformPanel/platformButton", "pause", "resume", "wait 1");
            // YouTube's app URL is the https form without "www", so the DoesNotContain check tells
            // it apart from the page URL.
            Assert.Contains("[url] https://youtube.com/examplestudio", printed);
            Assert.DoesNotContain("[url] https://www.youtube.com/examplestudio", printed);
            Assert.Contains("[screen] Congrats", printed);
        }
    }

    [Fact]
    public void NextPlatformButtonShowsTheFirstUnopenedPageThenCycles()
    {
        using (var play = new Play(SkinTests.Back + ", \"CurrentPlatformButtonName\": \"Instagram\"}"))
        {
            play.Run("wait 0.1");
            Utils u = Utils.instance;
            Button[] all = { u.facebookButton, u.twitterButton, u.youtubeButton, u.instagramButton };
            // Passes only when exactly one of the four buttons is active and it is b.
            void Shows(Button b)
            {
                Assert.Equal(new[] { b }, all.Where(x => x.gameObject.activeSelf));
            }
            Shows(u.instagramButton);
            // Marks a page as opened through its "<name>PageOpened" pref before advancing.
            void Next(string opened, Button b)
            {
                if (opened != null) { PlayerPrefs.SetInt(opened + "PageOpened", 1); }
                u.NextPlatformButton();
                Shows(b);
            }
            // While a page is unopened, the first unopened one in the order Facebook, YouTube,
            // Instagram, Twitter is shown. So here Facebook follows Instagram.
            Next(null, u.facebookButton);
            Next("Facebook", u.youtubeButton);
            Next("Youtube", u.instagramButton);
            Next("Instagram", u.twitterButton);
            Next("Twitter", u.facebookButton);
            // With all four opened, the buttons cycle in plain order.
            Next(null, u.youtubeButton);
            Next(null, u.instagramButton);
            Next(null, u.twitterButton);
            Assert.Contains("\"CurrentPlatformButtonName\": \"Twitter\"", play.PrefsFile);
        }
    }
}
