using Xunit;

public class LaunchTests
{
    // Written the way the game writes it, so it reads back in any culture.
    static readonly string Yesterday = Day(-1);

    static string Day(int offset)
    {
        return System.DateTime.UtcNow.AddDays(offset).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void NewPlayerSeesFirstScreenAndReturningPlayerTheMenu()
    {
        using (var play = new Play())
        {
            Assert.Contains("[screen] First", play.Run("wait 1"));
        }
        using (var play = new Play("{\"BestSurviveTime\": 12.0}"))
        {
            Assert.Contains("[screen] Menu", play.Run("wait 1"));
        }
    }

    // Each launch is a session; a later UTC day adds one to the daily-play streak, the same day does not.
    [Fact]
    public void LaunchCountsSessionAndDailyPlayOncePerDay()
    {
        string saved;
        using (var play = new Play())
        {
            play.Run("wait 0.2");
            Assert.Equal(1, Utils.instance.SessionCount);
            Assert.Equal(1, DataManager.ConsecutiveDailyPlay);
            Assert.NotEqual("None", DataManager.LastDailyPlayDate);
            saved = play.PrefsFile;
        }
        using (var play = new Play(saved))
        {
            play.Run("wait 0.2");
            Assert.Equal(2, Utils.instance.SessionCount);
            Assert.Equal(1, DataManager.ConsecutiveDailyPlay);
        }
        using (var play = new Play("{\"AppSessionCount\": 6, \"ConsecutiveDailyPlay\": 1, \"LastDailyPlayDate\": \"" + Yesterday + "\"}"))
        {
            play.Run("wait 0.2");
            Assert.Equal(7, Utils.instance.SessionCount);
            Assert.Equal(2, DataManager.ConsecutiveDailyPlay);
            Assert.Contains("\"ConsecutiveDailyPlay\": 2", play.PrefsFile);
        }
        // A day skipped starts the streak again.
        using (var play = new Play("{\"ConsecutiveDailyPlay\": 4, \"LastDailyPlayDate\": \"" + Day(-3) + "\"}"))
        {
            play.Run("wait 0.2");
            Assert.Equal(1, DataManager.ConsecutiveDailyPlay);
        }
    }

    // Goals already met when the game starts (a saved best kill at the Kill skin's limit, a second
    // play day for the DailyPlay skin) unlock those skins and Congrats shows them one by one, then the menu.
    [Fact]
    public void SkinsAlreadyEarnedAreAnnouncedOnCongratsAtLaunch()
    {
        using (var play = new Play("{\"BestSurviveTime\": 12.0, \"BestKill\": 1, \"LastDailyPlayDate\": \"" + Yesterday + "\"}"))
        {
            string printed = play.Run("wait 0.5");
            Assert.Contains("[screen] Congrats", printed);
            Assert.Contains("UI_Popup_UnlockedSkin_Snowflake", printed);
            Assert.Contains("\"Skin_Hunter\": 1", play.PrefsFile);
            Assert.Contains("\"Skin_Snowflake\": 1", play.PrefsFile);
            Assert.Equal(new[] { 11 }, SkinCollection.Instance.IndexList);

            play.Run("tap Canvas/Congrats/closeButton");
            Assert.Equal(UIScreenType.Congrats, play.Scene.Screens.CurrentScreenType);
            Assert.Empty(SkinCollection.Instance.IndexList);
            Assert.Contains("[screen] Menu", play.Run("tap Canvas/Congrats/closeButton"));
        }
        using (var play = new Play("{\"BestSurviveTime\": 12.0}"))
        {
            Assert.DoesNotContain("Congrats", play.Run("wait 0.5"));
        }
    }
}
