/*
 * Drives whole game sessions through scripted input to check account behaviour: social sign-in and
 * the choice between local and server data, the login screen's panels, the server's version and
 * payment switches, saved settings, the quit prompt, the level nine guides, offline progress and
 * the login merge. Each test runs command scripts through GameSession.Run and asserts on the text
 * its show command prints. Tests that span restarts keep the first session's DataDir and pass it
 * to the next session, so saved data carries over. Boot sets host environment variables only
 * around the session's constructor, Server changes this device's account as another client would,
 * and ServerConfig writes an override file that its tests delete in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Facebook login and the data merge, about-us and customer service, the version
/// check, settings, the map guide, saving and restoring progress, and the login's merge rules.
/// </summary>
public class AccountTests
{
    /// <summary>
    /// Waits for the login screen, signs in as a guest and waits for the map; most tests use it to
    /// reach the map before their own steps.
    /// </summary>
    private const string Login = "seconds 3\nclick GuestButton\nseconds 5";

    [Fact]
    public void FacebookLoginSignsInTheAppsUserAndTheNextStartLogsInDirectly()
    {
        string dir;
        // A fresh id per run, formatted as 32 hex digits with no hyphens, so the OpenID checks can
        // pass only if the login used this value.
        string user = "fb" + Guid.NewGuid().ToString("N");
        using (GameSession game = Boot(null, facebook: true))
        {
            // Kept so the second session boots on the same saved data and finds the stored app
            // session.
            dir = game.DataDir;
            // Set after the boot and before the button press: it names the user that the social
            // login hands back, which both OpenID assertions compare against.
            Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", user);
            Assert.Contains("scene UITest", game.Run("seconds 3\nclick FacebookButton\nseconds 5\nshow"));
            Assert.Equal(user, Object.FindObjectOfType<ConnectionManager>().OpenID);
        }
        using (GameSession game = Boot(dir, facebook: true))
        {
            // The app kept the session: the game offers to go on with it.
            Assert.Contains("buttons: loginDirectlyButton, switchPlatformButton\n", game.Run("seconds 4\nshow"));
            Assert.Contains("scene UITest", game.Run("click loginDirectlyButton\nseconds 5\nshow"));
            Assert.Equal(user, Object.FindObjectOfType<ConnectionManager>().OpenID);
        }
    }

    [Fact]
    public void SwitchPlatformLogsOutAndAGuestWhoPlayedIsAskedWhichDataToKeep()
    {
        string dir;
        using (GameSession game = Boot(null, facebook: true))
        {
            dir = game.DataDir;
            Assert.Contains("scene UITest", game.Run("seconds 3\nclick FacebookButton\nseconds 5\nshow"));
        }
        using (GameSession game = Boot(dir, facebook: true))
        {
            // Switching platform logs out: the plain login buttons return and the current platform
            // becomes None.
            Assert.Contains("buttons: GuestButton, FacebookButton\n", game.Run("seconds 4\nclick switchPlatformButton\nseconds 1\nshow"));
            Assert.Equal(SocialPlatformEnum.None, SocialPlatformManager.GetInstance().currentSocialPlatformType);
            // As a guest, buying ItemComponent3 in the shop leaves 73 coins; this local progress
            // is what the next social login must offer to keep.
            Assert.Contains("_coinLabel: 73", game.Run("click GuestButton\nseconds 5\nclick _shopButton\nseconds 1\nclick ItemComponent3\nseconds 1\nshow"));
        }
        using (GameSession game = Boot(dir, facebook: true))
        {
            // Logged out of the app: the plain login list.
            Assert.Contains("buttons: GuestButton, FacebookButton\n", game.Run("seconds 4\nshow"));
            // Signing in after guest play stops on DataRemindPanel instead of entering the map.
            string ask = game.Run("click FacebookButton\nseconds 5\nshow");
            Assert.Contains("panel DataRemindPanel", ask);
            Assert.DoesNotContain("scene UITest", ask);
            // Choosing local data enters the map with the guest's 73 coins rather than the server
            // account's total.
            string map = game.Run("click localButton\nseconds 5\nshow");
            Assert.Contains("scene UITest", map);
            Assert.Contains("_coinLabel: 73", map);
        }
    }

    [Fact]
    public void AboutUsOnTheLoginScreenAndCustomerServiceWhenPaymentIsOff()
    {
        using (GameSession game = Boot(null, channel: "EGame"))
        {
            Assert.Contains("版本：1.1.3", game.Run("seconds 3\nclick aboutUsButton\nseconds 1\nshow"));
            Assert.DoesNotContain("panel AboutUsPanel", game.Run("click _confirmButton\nseconds 1\nshow"));
        }
        try
        {
            // canPay set to 0 hides the about-us button and sends a coin purchase to
            // CustomerServicePanel; this session is built without Boot, so no channel is set.
            ServerConfig("canPay", "0");
            using (GameSession game = new GameSession())
            {
                Assert.DoesNotContain("aboutUsButton", game.Run("seconds 3\nshow"));
                string shop = game.Run("click GuestButton\nseconds 5\nclick _shopButton\nseconds 1\nclick _coinButton\nseconds 1\nclick CoinComponent1\nseconds 1\nshow");
                Assert.Contains("panel CustomerServicePanel", shop);
                Assert.DoesNotContain("panel CustomerServicePanel", game.Run("click _yesButton\nseconds 1\nshow"));
            }
        }
        finally
        {
            // Removed even when an assertion fails, so later tests read no overridden config.
            File.Delete(GameSession.ServerConfigFile);
        }
    }

    [Fact]
    public void ANewerServerVersionAsksForTheUpdateBeforeTheDailyReward()
    {
        try
        {
            // A required version above the build's shows a blocking notice; the daily reward panel
            // waits until that notice is closed.
            ServerConfig("version", "2.0.0");
            using (GameSession game = new GameSession())
            {
                string map = game.Run(Login + "\nshow");
                Assert.Contains("_descriptionLabel: Version 2.0.0 is required. Please update.", map);
                Assert.DoesNotContain("panel DailyLandingPanel", map);
                Assert.Contains("panel DailyLandingPanel", game.Run("click _closeButton\nseconds 3\nshow"));
            }
            // Overwrites the file: each ServerConfig call starts again from the game's own config,
            // so only one key differs at a time; 1.4.0 yields only an availability notice.
            ServerConfig("version", "1.4.0");
            using (GameSession game = new GameSession())
            {
                Assert.Contains("_descriptionLabel: Version 1.4.0 is available.", game.Run(Login + "\nshow"));
            }
        }
        finally
        {
            File.Delete(GameSession.ServerConfigFile);
        }
    }

    [Fact]
    public void SettingsAreSavedAsThreeCharactersAndReadBackOnTheNextStart()
    {
        string dir;
        using (GameSession game = new GameSession())
        {
            dir = game.DataDir;
            // A fresh install starts with all three switches on.
            Assert.Contains("settings open: music on, sound on, notify on", game.Run(Login + "\nclick _settingButton\nseconds 1\nshow"));
            // Music twice, sound twice within the 0.3 s cool-down (the second tap is not taken), notify once; then the drawer closes.
            string drawer = game.Run("click _musicButton\nseconds 1\nclick _musicButton\nclick _soundButton\nclick _soundButton\nclick _notifyButton\nseconds 1\nclick _cancelButton\nseconds 1\nshow");
            // Traced: music on, off, on; sound on, off, with the second tap dropped; notify on,
            // off; so music on, sound off, notify off.
            Assert.Contains("settings closed: music on, sound off, notify off", drawer);
            // One character per switch in the order music, sound, notify, 1 for on: here 100.
            Assert.Equal("100", EasySaveManager.LoadCommonString("CommonInfo", "PlayerSetInfo"));
        }
        using (GameSession game = new GameSession(dataDir: dir))
        {
            // The channel's own sound setting (AndGame: on) prevails over the saved sound off; notify stays off.
            Assert.Contains("settings closed: music on, sound on, notify off", game.Run(Login + "\nshow"));
            // The channel's override changes only what is applied, not the saved string, which
            // stays 100.
            Assert.Equal("100", EasySaveManager.LoadCommonString("CommonInfo", "PlayerSetInfo"));
        }
    }

    [Fact]
    public void QuitAsksFirstWhereTheChannelHasNoExitWindowOfItsOwn()
    {
        using (GameSession game = new GameSession())
        {
            // With no channel set, Escape raises no SureLeavePanel.
            Assert.DoesNotContain("panel SureLeavePanel", game.Run(Login + "\nkey Escape\nframes 1\nshow"));
        }
        using (GameSession game = Boot(null, channel: "WoStore"))
        {
            Assert.Contains("panel SureLeavePanel\n  buttons: _yesButton, _noButton, _closeButton", game.Run(Login + "\nkey Escape\nframes 1\nshow"));
            Assert.DoesNotContain("panel SureLeavePanel", game.Run("click _noButton\nseconds 1\nshow"));
            // Quitting from the settings drawer asks again; answering yes sets the host's Quit
            // flag.
            game.Run("click _settingButton\nseconds 1\nclick quitButton\nseconds 1\nclick _yesButton");
            Assert.True(game.Host.Quit);
        }
    }

    [Fact]
    public void TheMapGuideOfLevelNineShowsOnce()
    {
        string dir;
        using (GameSession game = new GameSession())
        {
            dir = game.DataDir;
            game.Run(Login);
            // Levels 1 to 8 are posted with three stars each while this session runs, so the next
            // start opens level 9.
            for (int level = 1; level <= 8; level++)
            {
                Server("level", "level=" + level + "&star=3&score=90000");
            }
        }
        using (GameSession game = new GameSession(dataDir: dir))
        {
            // TkChooseLevel indexes are zero-based: TkChooseLevel-8 is level 9.
            string first = game.Run(Login + "\nclick _closeButton\nseconds 1\nclick TkChooseLevel-8\nseconds 2\nshow");
            Assert.Contains("_levelLabel: Level 9", first);
            Assert.Contains("map guide: You got a Rainbow Potion!", first);
            // Closing and reopening the level in the same session no longer shows the guide.
            string again = game.Run("click shipPanel\nseconds 1\nclick _closeButton\nseconds 1\nclick TkChooseLevel-8\nseconds 2\nshow");
            Assert.Contains("_levelLabel: Level 9", again);
            Assert.DoesNotContain("map guide", again);
        }
    }

    [Fact]
    public void TheLevelNineGuideAllowsOnlyItsStepsAndShowsOnce()
    {
        string dir;
        using (GameSession game = new GameSession())
        {
            dir = game.DataDir;
            game.Run(Login);
        }
        using (GameSession game = new GameSession(dataDir: dir))
        {
            // Set after the constructor, once the manager exists, so level 9 can be picked without
            // winning levels 1 to 8.
            Object.FindObjectOfType<TileGameManager>().openAllLevels = true;
            // Step 1 allows only the swap 4,2 with 3,2: the match 1,2 Up (three Sun) is masked.
            string masked = game.Run(Login + "\nclick TkChooseLevel-8\nseconds 2\nclick _startButton\nseconds 7\ndrag 1 2 Up\nseconds 2\nshow");
            Assert.Contains("guide step 1", masked);
            Assert.Contains("moves used 0", masked);
            // The one allowed swap advances the guide, and the tap passes the step after it.
            Assert.Contains("guide step 3", game.Run("drag 4 2 Left\nseconds 4\ntap 0 0\nseconds 1\nshow"));
            // Two item taps in a row: the guide keeps the first one disabled, and the wand turns
            // the tile at 2,4 into a horizontal stripe, which ends the guide.
            string wand = game.Run("click LevelItemComponent-0\nclick LevelItemComponent-1\nframes 3\nclick useButton\nframes 10\ntap 2 4\nframes 3\nclick _horizatolButton\nseconds 4\nshow");
            Assert.Contains("LevelItemComponent-0 is hidden or disabled", wand);
            Assert.Contains("FlowerHorizontalSpecial", wand);
            Assert.DoesNotContain("guide step", wand);
            // The guide's finished flag is kept in PlayerPrefs under the level's key, so it
            // survives a replay.
            Assert.Equal("1", PlayerPrefs.GetString("Lv_009Guide"));
            // On replay the swap that was masked is accepted and counts as a move.
            string again = game.Run("click _replayButton\nseconds 5\nclick _startButton\nseconds 7\ndrag 1 2 Up\nseconds 3\nshow");
            Assert.DoesNotContain("guide step", again);
            Assert.Contains("moves used 1", again);
        }
    }

    [Fact]
    public void ProgressMadeOfflineComesBackAndItsQueuedRequestsReachTheServer()
    {
        string dir;
        using (GameSession game = new GameSession())
        {
            dir = game.DataDir;
            game.Run(Login);
        }
        // Offline, the boot gets a longer wait before the guest button.
        using (GameSession game = new GameSession(online: false, dataDir: dir))
        {
            string level = game.Run("seconds 10\nclick GuestButton\nseconds 5\nclick _shopButton\nseconds 1\nclick ItemComponent3\nseconds 1"
                + "\nclick _closeButton\nseconds 1\nclick _closeButton\nseconds 1\nclick TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 5\nshow");
            Assert.Contains("scene Lv_001", level);
            // The purchase and the level start were queued locally, since no server was reachable.
            Assert.NotEmpty(EasySaveManager.LoadCommonStringList("ConsumptionRequest", "ConsumptionRequest"));
        }
        using (GameSession game = new GameSession(dataDir: dir))
        {
            string map = game.Run(Login + "\nshow");
            Assert.Contains("_coinLabel: 73", map);
            // The 73 coins from the purchase and the 4 lives left after starting a level survive
            // the restart.
            Assert.Contains("_livesLabel: 4", map);
            // The server's tools and energy are taken at login: they hold the offline changes only if the queue was replayed.
            Assert.Contains("4_2", EasySaveManager.LoadString(SystemInfo.deviceUniqueIdentifier, "PlayerInfo", "Item"));
            // Both queues are emptied once replayed to the server.
            Assert.Empty(EasySaveManager.LoadCommonStringList("ConsumptionRequest", "ConsumptionRequest"));
            Assert.Equal("", EasySaveManager.LoadCommonString("EnergyRequest", "EnergyRequest"));
        }
    }

    [Fact]
    public void LoginMergeKeepsTheLowerCoinsTheHigherEnergySizeAndTheBestLevels()
    {
        string dir;
        using (GameSession game = new GameSession())
        {
            dir = game.DataDir;
            game.Run(Login);
            // The server's account is changed behind the running session: 50 coins fewer, energy
            // size 7 and three stars on level 1.
            Server("addcoins", "coin=-50");
            Server("energysize", "energysize=7");
            Server("level", "level=1&star=3&score=90000");
        }
        using (GameSession game = new GameSession(dataDir: dir))
        {
            string map = game.Run(Login + "\nshow");
            // The server's lower coin count, 38, wins over the local one; the three stars come
            // from the server's level 1 record.
            Assert.Contains("_coinLabel: 38", map);
            Assert.Contains("_starLabel: 3/27", map);
            Assert.Equal(7, EasySaveManager.LoadInt(SystemInfo.deviceUniqueIdentifier, "PlayerInfo", "EnergySize"));
        }
    }

    /// <summary>A boot with the device's Facebook app and the build's billing channel set (host settings GAME_FACEBOOK, GAME_CHANNEL).</summary>
    internal static GameSession Boot(string dataDir, bool facebook = false, string channel = null)
    {
        // Set only around the constructor and cleared in finally, even if it throws, so later
        // sessions in the same process start without them.
        Environment.SetEnvironmentVariable("GAME_FACEBOOK", facebook ? "1" : null);
        Environment.SetEnvironmentVariable("GAME_CHANNEL", channel);
        try
        {
            return new GameSession(true, dataDir);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_FACEBOOK", null);
            Environment.SetEnvironmentVariable("GAME_CHANNEL", null);
        }
    }

    /// <summary>A request of this device's player to the game server, as another copy of the game would send it.</summary>
    private static void Server(string endpoint, string query)
    {
        // Uses the proxy named by http_proxy; the request carries an empty openid and this
        // device's id, as a guest client sends it.
        using (HttpClient http = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Environment.GetEnvironmentVariable("http_proxy")) }))
        {
            string answer = http.GetStringAsync("http://game-api.example/game/htdocs/index.php/api/" + endpoint + "?openid=&uuid=" + SystemInfo.deviceUniqueIdentifier + "&" + query).Result;
            // Any answer other than exactly status 1 fails the test at once.
            Assert.Equal("{\"status\":1}", answer);
        }
    }

    /// <summary>The server's config for this build: the game's own with one value changed.</summary>
    private static void ServerConfig(string key, string value)
    {
        // Read afresh from the game's resources on each call, so earlier overrides never
        // accumulate.
        JsonObject config = JsonNode.Parse(File.ReadAllText(Path.Combine(EngineDriver.ResourcesRoot, "GameConfig/Android.txt"))).AsObject();
        config[key] = value;
        // The changed config is wrapped under key "0" and written over ServerConfigFile; values go
        // in as JSON strings, so "0" and "2.0.0" are both stored as text.
        File.WriteAllText(GameSession.ServerConfigFile, new JsonObject { ["0"] = config }.ToJsonString());
    }
}
