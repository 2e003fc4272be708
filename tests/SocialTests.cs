/*
 * Each test drives a GameSession with a script of commands (seconds, click, drag, show, pause,
 * resume) and checks one of four things: the text snapshot that Run returns, the saved PlayerInfo
 * file, the game's console log captured by Logged, or the ad calls recorded by AdCalls. Server
 * sends HTTP GETs through the proxy named in http_proxy, so it can seed or read server records the
 * way another device would. Facebook tests boot through FacebookBoot, which sets the signed-in
 * user and friends before the script clicks FacebookButton. Some tests keep the first session's
 * data directory so that a second session boots from the account that was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Daily and level gifts, friends, leaderboard, share, ads, rate, promotion,
/// statistics, notifications, level upload, the config editor tool.
/// </summary>
public class SocialTests
{
    /// <summary>
    /// Waits for boot, signs in as guest and closes the panel that follows the first login; the
    /// daily test shows that panel is DailyLandingPanel.
    /// </summary>
    private const string Login = "seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1";
    /// <summary>
    /// Same as Login but through FacebookButton, so the user and friends set by FacebookBoot are
    /// the ones signed in.
    /// </summary>
    private const string FacebookLogin = "seconds 3\nclick FacebookButton\nseconds 5\nclick _closeButton\nseconds 1";
    /// <summary>
    /// Opens level 1 from its map tile, starts it, and gives the level five seconds to load.
    /// </summary>
    private const string StartLevelOne = "click TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 5";

    [Fact]
    public void DailyRewardIsClaimedOnceFromTheServersCalendar()
    {
        using (GameSession game = new GameSession())
        {
            // There is no close click here, so the landing panel stays open for the snapshot.
            string map = game.Run("seconds 3\nclick GuestButton\nseconds 5\nshow");
            Assert.Contains("panel DailyLandingPanel", map);
            Assert.Contains("_dayToCleanLabel: Resets in 7 days", map);
            // Day 1's gift (item 1 x1) on top of the starter item 1_1.
            Assert.Contains("\"1_2,2_1,", Saved(game));
            // Reopening the calendar through _dailyLoadButton shows it again, but the unchanged
            // inventory string proves no second gift was added.
            string again = game.Run("click _closeButton\nseconds 1\nclick _dailyLoadButton\nseconds 2\nshow");
            Assert.Contains("panel DailyLandingPanel", again);
            Assert.Contains("\"1_2,2_1,", Saved(game));
            // A login count of 1 on the first day's component confirms the day was counted only
            // once.
            Assert.Equal(1, Array.Find(Object.FindObjectsOfType<DailyGiftComponent>(), d => d.name == "DailyGiftComponent-0").dailyGiftData.login);
        }
    }

    [Fact]
    public void LevelGiftIsHandedOutOnceOnAPassedGiftLevel()
    {
        string dir;
        using (GameSession first = new GameSession())
        {
            // Only the directory is kept from this session; the second session loads the guest
            // account saved here.
            dir = first.DataDir;
            first.Run(Login);
        }
        // Level 1 passed on another device of the player: the next login merges it in.
        Server("level", "uuid=" + SystemInfo.deviceUniqueIdentifier + "&level=1&star=1&score=1500");
        using (GameSession game = new GameSession(dataDir: dir))
        {
            // A passed level with a gift opens GiftPanel instead of LevelInfoPanel.
            string gift = game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick TkChooseLevel-0\nseconds 2\nshow");
            Assert.Contains("panel GiftPanel", gift);
            Assert.Contains("_highScoreLabel: 1500", gift);
            // Level 1's package "4_1;8_1": one hammer more, one swap item new.
            Assert.Matches("\"1_2,2_1,3_1,4_2,5_1,7_1,9_1,12_1,8_1\"", Saved(game));
            // After both panels are closed, tapping level 1 again must give plain level info,
            // because the gift was marked as handed out.
            string again = game.Run("click _closeButton\nseconds 1\nclick _closeButton\nseconds 1\nclick TkChooseLevel-0\nseconds 2\nshow");
            Assert.Contains("panel LevelInfoPanel", again);
            Assert.DoesNotContain("panel GiftPanel", again);
        }
    }

    [Fact]
    public void FriendGiftsAreAcceptedAndRequestsAnswered()
    {
        // A fresh id for each run keeps requests stored by earlier runs out of this player's mail.
        string me = "fb" + Guid.NewGuid().ToString("N");
        using (GameSession game = FacebookBoot(me, "friend1"))
        {
            // Both requests are stored before login, so the login fetch finds them.
            Server("appRequest", "player_id=friend1&m_type=Send&friendsIds=" + me + "&data=Send:Life");
            Server("appRequest", "player_id=friend1&m_type=Request&friendsIds=" + me + "&data=Request:Life");
            game.Run(FacebookLogin);
            // Removing one life leaves room for the gifted life, which brings the count from 4
            // back to 5.
            GameManager.Instance().EnergySystem.RemoveEnergy(1);
            string mail = game.Run("click _mailButton\nseconds 1\nshow");
            Assert.Contains("msg: friend1 sent you a life", mail);
            Assert.Contains("msg: friend1 asks you for a life", mail);
            Assert.Contains("_mailcountLabel: 2", mail);
            // Accepting the gift adds a life; answering the request sends a life back to friend1,
            // as the check on friend1's inbox below shows.
            string done = game.Run("click MessageComponent_0/yesButton\nseconds 1\nclick MessageComponent_1/yesButton\nseconds 1\nshow");
            Assert.Contains("_livesLabel: 5", done);
            Assert.DoesNotContain("msg: friend1", done);
            // Both handled requests have been deleted from the server, so the player's inbox comes
            // back empty.
            Assert.Equal("{\"data\":[]}", Server("checkRequest", "player_id=" + me));
            Assert.Contains("\"player_id\":\"" + me + "\",\"m_type\":\"Send\",\"data\":\"Send:Life\"", Server("checkRequest", "player_id=friend1"));
            // Closing the mail box counts the mails again: none left, the count goes.
            Assert.DoesNotContain("_mailcountLabel", game.Run("click _closeButton\nseconds 1\nshow"));
        }
    }

    [Fact]
    public void AGiftTakenMeanwhileOnAnotherDeviceGivesNoLife()
    {
        string me = "fb" + Guid.NewGuid().ToString("N");
        using (GameSession game = FacebookBoot(me, "friend1"))
        {
            Server("appRequest", "player_id=friend1&m_type=Send&friendsIds=" + me + "&data=Send:Life");
            game.Run(FacebookLogin);
            GameManager.Instance().EnergySystem.RemoveEnergy(1);
            Assert.Contains("msg: friend1 sent you a life", game.Run("click _mailButton\nseconds 1\nshow"));
            // The player's other device accepts the same gift first: the server deletes it.
            Server("deleteRequest", "m_ids=" + Regex.Match(Server("checkRequest", "player_id=" + me), "\"id\":\"(\\d+)\"").Groups[1].Value);
            game.Run("click MessageComponent_0/yesButton\nseconds 1");
            // The count stays at 4 because the server no longer has the request when the player
            // accepts it.
            Assert.Equal(4, GameManager.Instance().EnergySystem.GetCurrentEnergyCount());
        }
    }

    [Fact]
    public void LevelLeaderboardRanksThePlayerAmongFriends()
    {
        // Both ids are random per run, so the leaderboard holds only these two players.
        string me = "fb" + Guid.NewGuid().ToString("N"), bob = "fb" + Guid.NewGuid().ToString("N");
        using (GameSession game = FacebookBoot(me, bob))
        {
            // Registering bob with a nickname equal to his id is what lets the board show his id
            // as his name.
            Server("login", "uuid=bob-phone&openid=" + bob + "&nickname=" + bob);
            Server("level", "openid=" + bob + "&level=1&star=3&score=2500");
            game.Run(FacebookLogin);
            // The player's own result is posted after login; the board is read when the level is
            // tapped.
            Server("level", "openid=" + me + "&level=1&star=2&score=1500");
            string board = game.Run("click TkChooseLevel-0\nseconds 2\nshow");
            // Bob's 2500 ranks above the player's 1500, and each rank line is followed by that
            // entry's name and score.
            Assert.Contains("_rankLabel: 1\n  _nameLabel: " + bob + "\n  _scoreLabel: 2500", board);
            Assert.Contains("_rankLabel: 2\n  _nameLabel: " + me + "\n  _scoreLabel: 1500", board);
        }
    }

    [Fact]
    public void FriendsProgressPutsThemOnTheMap()
    {
        string me = "fb" + Guid.NewGuid().ToString("N"), anna = "fb" + Guid.NewGuid().ToString("N");
        // The friend list also carries an id that has no server record; the assertion checks only
        // anna.
        using (GameSession game = FacebookBoot(me, anna + ",nobody"))
        {
            Server("login", "uuid=anna-phone&openid=" + anna + "&nickname=Anna");
            Server("level", "openid=" + anna + "&level=3&star=2&score=2500");
            // Anna has passed level 3, so her marker stands on level 4, the next one to play, and
            // shows her stars.
            Assert.Contains("map player " + anna + " at level 4, stars 2", game.Run(FacebookLogin + "\nshow"));
        }
    }

    [Fact]
    public void ShareSdkIsOpenedAtStart()
    {
        GameSession game = null;
        // The session is created inside Logged so its boot lines are captured; it is assigned out
        // of the lambda so it can be disposed afterwards.
        string boot = Logged(() => { game = new GameSession(); return game.Run("seconds 1"); });
        using (game)
        {
            Assert.Contains("ShareSDK.setCallbackObjectName(GameManager)", boot);
            Assert.Contains("ShareSDK.open()", boot);
        }
    }

    [Fact]
    public void InterstitialAndBannerTakeTurnsAtLevelStartAndOnTheMap()
    {
        using (GameSession game = new GameSession())
        {
            game.Run("seconds 3");
            // Recording starts only here, after three seconds of boot, so calls made during boot
            // are not counted; the first assertion shows that reaching the map makes none.
            AdCalls ads = AdCalls.Install("interstitial", "banner");
            game.Run(Login + "\nseconds 2");
            Assert.Empty(ads.Calls);
            game.Run(StartLevelOne);
            // Starting a level destroys the banner and preloads an interstitial without showing
            // it.
            Assert.Equal("DestroyBanner,LoadInterstitialAd(False)", string.Join(",", ads.Calls));
            game.Run("click _exitButton\nseconds 6\n" + StartLevelOne + "\nclick _exitButton\nseconds 6");
            // Exiting, starting again and exiting once more adds only one shown interstitial and
            // one banner rebuilt on the map.
            Assert.Equal("DestroyBanner,LoadInterstitialAd(False),ShowInterstitialAd,CreateBanner,ShowBanner", string.Join(",", ads.Calls));
        }
    }

    [Fact]
    public void RewardVideoIsPreloadedAtStartAndLevelStart()
    {
        GameSession game = null;
        string boot = Logged(() => { game = new GameSession(); return game.Run("seconds 3"); });
        using (game)
        {
            // AdvTapjoy, not connected: it connects first.
            Assert.Contains("Tapjoy.Connect", boot);
            string start = Logged(() => game.Run(Login + "\n" + StartLevelOne));
            // The search for Tapjoy.Connect starts after the level-start preload line, so the
            // connect must come after that line.
            Assert.True(start.IndexOf("Tapjoy.Connect", start.IndexOf("LoadVideo When Game Start", StringComparison.Ordinal), StringComparison.Ordinal) > 0);
        }
    }

    [Fact]
    public void OfferWallAndAppWallOpenFromTheirButtons()
    {
        using (GameSession game = new GameSession())
        {
            game.Run("seconds 3");
            // Both slots point at one recorder, so all calls land in a single ordered list.
            AdCalls ads = AdCalls.Install("offerWallAd", "appWallAd");
            string map = game.Run(Login + "\nshow");
            Assert.DoesNotContain("moreAppButton", map);
            // While no app wall is available the button stays hidden, and the click command
            // reports that it cannot click it.
            Assert.Contains("click: moreAppButton is hidden or disabled", game.Run("click moreAppButton"));
            ads.AppWallReady = true;
            // Two seconds give the map time to see AppWallReady and show the button before it is
            // clicked.
            game.Run("seconds 2\nclick moreAppButton\nseconds 1");
            // The offer-wall button on the map goes to CmBillingAndroid.ShowMoreGames, not to the
            // recorded adapter.
            Assert.Contains("CmBillingAndroid.ShowMoreGames", Logged(() => game.Run("click kyOfferwallButton")));
            game.Run("click _shopButton\nseconds 2\nclick _coinButton\nseconds 1\nclick CoinComponent0\nseconds 1");
            // The app wall is preloaded without being shown before anything else is called on the
            // recorder.
            Assert.Equal("LoadMoreAppsAd(False)", ads.Calls[0]);
            // Repeated preloads are filtered out, leaving the order: app wall shown from its
            // button, then the shop's coin item loading and showing the offer wall.
            Assert.Equal("ShowMoreAppsAd,LoadOfferwall(True),ShowOfferwall", string.Join(",", ads.Calls.FindAll(c => !c.StartsWith("LoadMoreAppsAd"))));
        }
    }

    [Fact]
    public void RatePromptIsAskedForOnTheMap()
    {
        using (GameSession game = new GameSession())
        {
            // Reaching the map logs a rate event with the value True.
            Assert.Contains("UniRate.LogEvent(True)", Logged(() => game.Run(Login)));
        }
    }

    [Fact]
    public void CrossPromotionLoadsWhenTheGameGoesToTheBackground()
    {
        using (GameSession game = new GameSession())
        {
            game.Run(Login);
            // Sending the game to the background connects Tapjoy to load the promotion.
            Assert.Contains("Tapjoy.Connect", Logged(() => game.Run("pause\nseconds 1")));
        }
    }

    [Fact]
    public void StatisticsTrackPlaysBoostersAndPurchases()
    {
        using (GameSession game = new GameSession())
        {
            // ItemComponent3 in the shop is bought with coins, and the tracker names the item
            // Hammer.
            string log = Logged(() => game.Run(Login + "\nclick _shopButton\nseconds 2\nclick ItemComponent3\nseconds 2"));
            Assert.Contains("Tapjoy.TrackEvent Booster Category | Booster Purchased By Coins | Hammer |  | 0", log);
            // Billing answers paid only inside this block; the finally resets it so a failing run
            // cannot leave paid answers for later tests.
            CmBillingAndroid.AnswerPaidForTest = true;
            try
            {
                log = Logged(() => game.Run("click _closeButton\nseconds 1\nclick _coinButton\nseconds 1\nclick CoinComponent1\nseconds 2"));
            }
            finally
            {
                CmBillingAndroid.AnswerPaidForTest = false;
            }
            // CoinComponent1 is reported as the Coins60 product at 6 CNY.
            Assert.Contains("Tapjoy.TrackPurchase Product.Coins60 | CNY | 6", log);
            // A booster is picked on the level info panel before the start, so the level start
            // also logs a booster consumed.
            log = Logged(() => game.Run("click _closeButton\nseconds 1\nclick _closeButton\nseconds 1\nclick TkChooseLevel-0\nseconds 1\nclick LevelItemComponent(Clone)\nseconds 1\nclick useButton\nclick _startButton\nseconds 6"));
            Assert.Contains("Tapjoy.TrackEvent Game Level | Level Played | 1", log);
            Assert.Contains("Tapjoy.TrackEvent Booster Category | Booster Consumed | RaiseTenPerDestroyer |  | 0", log);
        }
    }

    [Fact]
    public void LivesFullNotificationIsScheduledOnPauseAndCancelledOnResume()
    {
        using (GameSession game = new GameSession())
        {
            game.Run(Login);
            // Lives full: nothing to announce.
            Assert.DoesNotContain("StartAlarm", Logged(() => game.Run("pause\nseconds 1\nresume\nseconds 1")));
            // Starting a level spends a life, so the next pause has a refill to announce.
            game.Run(StartLevelOne);
            string paused = Logged(() => game.Run("pause\nseconds 1"));
            // The alarm is scheduled with its title, message and text; only the shape of its other
            // arguments is checked.
            Assert.Matches(@"NotificationPlugin\.StartAlarm\(\d+, Your lives are full!, Your lives are full!, Come back and play!, 14\d\d, True, True\)", paused);
            // The scheduled ids are kept in PlayerPrefs under NotificationIds until resume cancels
            // them and removes the key.
            Assert.True(PlayerPrefs.HasKey("NotificationIds"));
            Assert.Contains("NotificationPlugin.CancelAllNotification()", Logged(() => game.Run("resume\nseconds 1")));
            Assert.False(PlayerPrefs.HasKey("NotificationIds"));
        }
    }

    [Fact]
    public void WinningALevelUploadsItsResultAndTools()
    {
        string dir;
        using (GameSession first = new GameSession())
        {
            dir = first.DataDir;
            first.Run(Login);
        }
        using (GameSession game = new GameSession(dataDir: dir))
        {
            // Every level open (the game's own switch); level 8 is won by one match that drops its item to the ground.
            Object.FindObjectOfType<TileGameManager>().openAllLevels = true;
            game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick TkChooseLevel-7\nseconds 1\nclick _startButton\nseconds 7");
            // One drag at column 2, row 5 to the left wins the level; twelve seconds cover the
            // fall and the win panel.
            Assert.Contains("panel WinTipsPanel", game.Run("drag 2 5 Left\nseconds 12\nshow"));
            // A login with the device id returns the server's record for this account, including
            // its levels and tools.
            string record = Server("login", "uuid=" + SystemInfo.deviceUniqueIdentifier + "&openid=&nickname=me");
            Assert.Matches("\"levels\":\\[\\{\"level\":8,\"star\":[1-3],\"score\":[1-9]", record);
            // The uploaded tools string must equal the Item value in the saved PlayerInfo file.
            Assert.Contains("\"tools\":\"" + Regex.Match(Saved(game), "\"Item\": \\{[^}]*\"value\": \"([^\"]*)\"").Groups[1].Value + "\"", record);
        }
    }

    [Fact]
    public void WinPanelSharesThroughPostPanelAndInvitesThroughTheShareService()
    {
        using (GameSession game = new GameSession())
        {
            // Level 8 is won by one match that drops its item to the ground (every level open: the game's own switch).
            Object.FindObjectOfType<TileGameManager>().openAllLevels = true;
            game.Run(Login + "\nclick TkChooseLevel-7\nseconds 1\nclick _startButton\nseconds 7");
            Assert.Contains("panel WinTipsPanel", game.Run("drag 2 5 Left\nseconds 12\nshow"));
            // Closed unposted: only the buttons come back.
            string closed = Logged(() => game.Run("click _shareButton\nseconds 1\nclick closeButton\nseconds 1\nshow"));
            Assert.DoesNotContain("showShareMenu", closed);
            Assert.True(closed.Contains("buttons: _nextButton, _closeButton, _shareButton, _inviteButton"), closed);
            // Posted with the field left empty: the level's three-star text, then the service's answer.
            string shared = Logged(() => game.Run("click _shareButton\nseconds 1\nclick postButton\nseconds 1\nshow"));
            Assert.Contains("ShareSDK.showShareMenu(content=Three stars on level 8!", shared);
            Assert.Contains("notice: Shared!", shared);
            // Seven seconds let the previous notice clear before the invite is sent.
            string invited = Logged(() => game.Run("seconds 7\nclick _inviteButton\nseconds 1\nshow"));
            Assert.Contains("ShareSDK.showShareMenu(content=I passed level 8. Come and play with me!, title=Play with me)", invited);
            Assert.Contains("notice: Invite sent", invited);
        }
    }

    [Fact]
    public void EditorToolEncryptsThePlainConfigsIntoTheShippedFiles()
    {
        using (GameSession game = new GameSession())
        {
            string config = Path.Combine(Application.dataPath, "Resources", "Config");
            // The directory must exist, or GetFiles would throw instead of returning an empty
            // list.
            Directory.CreateDirectory(config);
            DecryptConfigTool tool = new GameObject("DecryptConfigTool").AddComponent<DecryptConfigTool>();
            // Outside the editor the tool writes nothing.
            tool.SaveAll();
            Assert.Empty(Directory.GetFiles(config));
            // GAME_PLATFORM is set only around the call and cleared in finally, so other tests
            // boot with no platform set.
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "WindowsEditor");
            try
            {
                tool.SaveAll();
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
            }
            // The editor run writes nine files into Resources/Config.
            Assert.Equal(9, Directory.GetFiles(config).Length);
            foreach (string name in new[] { "ItemConfig", "STProduct_AndGameConfig" })
            {
                // Two of the written files must match the shipped config text exactly.
                Assert.Equal(File.ReadAllText(Path.Combine(EngineDriver.ResourcesRoot, "Config", name + ".txt")), File.ReadAllText(Path.Combine(config, name + ".txt")));
            }
        }
    }

    /// <summary>
    /// A boot with the Facebook app on the device (GAME_FACEBOOK), whose sign-in answers the user with
    /// those friends (GAME_FACEBOOK_USER, GAME_FACEBOOK_FRIENDS; the next session clears them).
    /// </summary>
    private static GameSession FacebookBoot(string user, string friends)
    {
        // The variables are set after Boot, since starting a session clears them; they are read
        // when the script signs in.
        GameSession game = AccountTests.Boot(null, facebook: true);
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", user);
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_FRIENDS", friends);
        return game;
    }

    /// <summary>The saved PlayerInfo file of the guest account (the device id).</summary>
    private static string Saved(GameSession game)
    {
        // The guest account's folder is named by the device id under the session's data directory.
        return File.ReadAllText(Path.Combine(game.DataDir, "Resources", SystemInfo.deviceUniqueIdentifier, "PlayerInfo.bytes"));
    }

    /// <summary>What the run returns, after the game's log lines written meanwhile.</summary>
    private static string Logged(Func<string> run)
    {
        // Console output is redirected for the duration of the run; the finally restores it even
        // if the run throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            string shown = run();
            // The log comes first, so a search in the result can find log lines and the returned
            // snapshot in one string.
            return log + shown;
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    /// <summary>A GET to the game-server stand-in through http_proxy, as another player's device sends it.</summary>
    private static string Server(string endpoint, string query)
    {
        // The proxy comes from the http_proxy variable, so requests reach the server the game
        // session uses.
        using (HttpClient http = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(Environment.GetEnvironmentVariable("http_proxy")), UseProxy = true }))
        {
            // Result blocks until the reply arrives; a failed request surfaces as an
            // AggregateException from this call.
            return http.GetStringAsync("http://game-api.example/game/htdocs/index.php/api/" + endpoint + "?" + query).Result;
        }
    }

    /// <summary>An ad adapter noting the calls the game makes on it, put in AdvertisementManager's slots (the shipped adapters are empty).</summary>
    private class AdCalls : AdvAdMob
    {
        /// <summary>
        /// Calls in the order the game made them; the bool arguments appear as True or False.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Returned by IsAppWallAvailabe; it is false until a test sets it.
        /// </summary>
        public bool AppWallReady;

        private AdCalls() : base(null, 0)
        {
        }

        public static AdCalls Install(params string[] slots)
        {
            AdCalls ads = new AdCalls();
            foreach (string slot in slots)
            {
                // Each named private field of the manager instance is overwritten with this
                // recorder by reflection; a misspelled name makes GetField return null and the
                // call throw.
                typeof(AdvertisementManager).GetField(slot, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AdvertisementManager.GetInstance(), ads);
            }
            return ads;
        }

        public override void CreateBanner() { Calls.Add("CreateBanner"); }
        public override void ShowBanner() { Calls.Add("ShowBanner"); }
        public override void DestroyBanner() { Calls.Add("DestroyBanner"); }
        public override void LoadInterstitialAd(bool show) { Calls.Add("LoadInterstitialAd(" + show + ")"); }
        public override void ShowInterstitialAd() { Calls.Add("ShowInterstitialAd"); }
        public override void LoadMoreAppsAd(bool show) { Calls.Add("LoadMoreAppsAd(" + show + ")"); }
        public override void ShowMoreAppsAd() { Calls.Add("ShowMoreAppsAd"); }
        public override bool IsAppWallAvailabe() { return AppWallReady; }
        public override void LoadOfferwall(bool show) { Calls.Add("LoadOfferwall(" + show + ")"); }
        public override void ShowOfferwall() { Calls.Add("ShowOfferwall"); }
    }
}
