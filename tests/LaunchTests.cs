using Xunit;

public class LaunchTests
{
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
}
