using Xunit;

/// <summary>The start reaches the login buttons, and a guest login reaches the map.</summary>
public class BootTests
{
    [Fact]
    public void GuestLoginReachesTheMapWithTheServersCoinsAndEnergy()
    {
        using (GameSession game = new GameSession())
        {
            Assert.Contains("buttons: \n", game.Run("show"));
            Assert.Contains("buttons: GuestButton", game.Run("seconds 3\nshow"));
            Assert.Contains("hidden or disabled", game.Run("click GuestButton\nclick GuestButton"));
            string map = game.Run("seconds 5\nshow");
            Assert.Contains("scene UITest", map);
            Assert.Contains("_coinLabel: 88", map);
            Assert.Contains("_livesLabel: 5", map);
            Assert.Contains("panel DailyLandingPanel", map);
        }
    }

    [Fact]
    public void GuestLoginWithoutTheServerTakesTheOfflinePath()
    {
        // Offline, GameSession points http_proxy at port 9 on loopback, so the login has to finish
        // with no server answers.
        using (GameSession game = new GameSession(online: false))
        {
            Assert.Contains("buttons: GuestButton", game.Run("seconds 10\nshow"));
            string map = game.Run("click GuestButton\nseconds 5\nshow");
            Assert.Contains("scene UITest", map);
            Assert.DoesNotContain("panel DailyLandingPanel", map);
        }
    }
}
