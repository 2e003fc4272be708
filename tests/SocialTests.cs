using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>M15-M24, M26-M28, M32, E1: rewards, friends, ads, rate, promo, stats, notifications, level upload.</summary>
public class SocialTests
{
    private const string Login = "seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1";
    private const string StartLevelOne = "click TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 5";

    [Fact]
    public void D15()
    {
        using (GameSession game = new GameSession())
        {
            Console.WriteLine("#### " + Log(game, "seconds 3\nclick GuestButton\nseconds 5\nshow"));
            Console.WriteLine("#### " + Log(game, "click _closeButton\nseconds 1\nclick _dailyLoadButton\nseconds 2\nshow"));
            foreach (DailyGiftComponent d in UnityEngine.Object.FindObjectsOfType<DailyGiftComponent>()) Console.WriteLine(d.name + " " + d._enableSprite.enabled + " " + d.dailyGiftData.login);
            Console.WriteLine(File.ReadAllText(Path.Combine(game.DataDir, "Resources", SystemInfo.deviceUniqueIdentifier, "PlayerInfo.bytes")));
        }
    }

    [Fact]
    public void D16()
    {
        string dir;
        using (GameSession first = new GameSession())
        {
            dir = first.DataDir;
            first.Run(Login);
        }
        Console.WriteLine(Server("level", "uuid=" + SystemInfo.deviceUniqueIdentifier + "&openid=&level=1&star=1&score=1500"));
        using (GameSession game = new GameSession(dataDir: dir))
        {
            Console.WriteLine("#### " + Log(game, "seconds 3\nclick GuestButton\nseconds 5\nshow"));
            Console.WriteLine("#### " + Log(game, "click TkChooseLevel-0\nseconds 2\nshow"));
            Console.WriteLine(File.ReadAllText(Path.Combine(game.DataDir, "Resources", SystemInfo.deviceUniqueIdentifier, "PlayerInfo.bytes")));
        }
    }

    [Fact]
    public void D18()
    {
        using (GameSession game = new GameSession())
        {
            game.Run("seconds 3");
            UnityEngine.Object.FindObjectOfType<ConnectionManager>().connectFacebookSuc = true;
            Console.WriteLine("#### " + Log(game, Login + "\nclick TkChooseLevel-0\nseconds 2\nshow"));
        }
    }

    [Fact]
    public void D19()
    {
        using (GameSession game = new GameSession())
        {
            Console.WriteLine(Server("login", "uuid=dev-anna&openid=anna&nickname=Anna"));
            Console.WriteLine(Server("level", "openid=anna&level=3&star=2&score=2500"));
            game.Run(Login);
            UnityEngine.Object.FindObjectOfType<ConnectionManager>().SentFriendProgressRequest(new Dictionary<string, string> { { "f_openids", "anna" } });
            Console.WriteLine("#### " + Log(game, "seconds 1\nshow"));
            foreach (PlayerPosParent p in UnityEngine.Object.FindObjectsOfType<PlayerPosParent>()) Console.WriteLine("pos " + p.levelID + " " + p.infoList.Count);
        }
    }

    [Fact]
    public void D21()
    {
        using (GameSession game = new GameSession())
        {
            Console.WriteLine("#### " + Log(game, "seconds 3"));
            AdCalls ads = new AdCalls();
            foreach (string slot in new[] { "interstitial", "banner", "offerWallAd", "video", "appWallAd" })
                typeof(AdvertisementManager).GetField(slot, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AdvertisementManager.GetInstance(), ads);
            Console.WriteLine("#### " + Log(game, "click GuestButton\nseconds 5\nclick _closeButton\nseconds 3"));
            Console.WriteLine("calls " + string.Join(",", ads.Calls)); ads.Calls.Clear();
            Console.WriteLine("#### " + Log(game, StartLevelOne));
            Console.WriteLine("calls " + string.Join(",", ads.Calls)); ads.Calls.Clear();
            Console.WriteLine("#### " + Log(game, "click _exitButton\nseconds 6\nshow"));
            Console.WriteLine("calls " + string.Join(",", ads.Calls)); ads.Calls.Clear();
            Console.WriteLine("#### " + Log(game, StartLevelOne + "\nclick _exitButton\nseconds 6"));
            Console.WriteLine("calls " + string.Join(",", ads.Calls)); ads.Calls.Clear();
            ads.AppWallReady = true;
            Console.WriteLine("#### " + Log(game, "seconds 2\nshow\nclick moreAppButton\nseconds 1\nclick kyOfferwallButton\nclick _shopButton\nseconds 2\nshow\nclick CoinComponent0\nseconds 1"));
            Console.WriteLine("calls " + string.Join(",", ads.Calls)); ads.Calls.Clear();
        }
    }

    [Fact]
    public void E1()
    {
        using (GameSession game = new GameSession())
        {
            string config = Path.Combine(Application.dataPath, "Resources", "Config");
            Directory.CreateDirectory(config);
            Environment.SetEnvironmentVariable("GAME_PLATFORM", "WindowsEditor");
            try
            {
                new GameObject("Tool").AddComponent<DecryptConfigTool>().SaveAll();
            }
            catch (Exception e) { Console.WriteLine(e); }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
            }
            foreach (string f in Directory.GetFiles(config)) Console.WriteLine(f + " " + new FileInfo(f).Length);
        }
    }

    /// <summary>Runs host commands and returns what they printed together with the game's log lines.</summary>
    private static string Log(GameSession game, string commands)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            string shown = game.Run(commands);
            return log + shown;
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    /// <summary>An ad adapter that notes the calls the game makes on it (the shipped adapters are empty).</summary>
    private class AdCalls : AdvAdMob
    {
        public readonly List<string> Calls = new List<string>();
        public bool AppWallReady;
        public AdCalls() : base(null, 0) { }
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
        public override void LoadVideo() { Calls.Add("LoadVideo"); }
    }

    /// <summary>A GET to the game-server stand-in (through http_proxy), as another player's device would send it.</summary>
    private static string Server(string endpoint, string query)
    {
        HttpClientHandler proxy = new HttpClientHandler { Proxy = new WebProxy(Environment.GetEnvironmentVariable("http_proxy")), UseProxy = true };
        using (HttpClient http = new HttpClient(proxy))
        {
            return http.GetStringAsync("http://game-server.example/game2/htdocs/index.php/api/" + endpoint + "?" + query).Result;
        }
    }

    /// <summary>Guest login, daily reward closed, level 1 started and played with matching swaps until it ends; returns the last show.</summary>
    private static string PlayLevelOne(GameSession game)
    {
        game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1\nclick TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 5");
        string show = game.Run("show");
        for (int move = 0; move < 25 && show.Contains("board ") && !show.Contains("WinTipsPanel") && !show.Contains("LoseTipsPanel"); move++)
        {
            string drag = FindSwap(show);
            Console.WriteLine(drag);
            show = game.Run(drag + "\nseconds 4\nshow");
        }
        return show;
    }

    /// <summary>A "drag X Y Dir" that lines up three equal tiles on the board show printed.</summary>
    private static string FindSwap(string show)
    {
        List<string[]> rows = new List<string[]>();
        bool inBoard = false;
        foreach (string line in show.Split('\n'))
        {
            string[] cells = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (line.StartsWith("board "))
            {
                inBoard = true;
            }
            else if (inBoard && cells.Length > 1 && int.TryParse(cells[0], out _))
            {
                rows.Add(cells[1..]);
            }
            else
            {
                inBoard = false;
            }
        }
        for (int y = 0; y < rows.Count; y++)
        {
            for (int x = 0; x < rows[y].Length; x++)
            {
                if (x + 1 < rows[y].Length && Swapped(rows, x, y, x + 1, y)) return "drag " + x + " " + y + " Right";
                if (y + 1 < rows.Count && Swapped(rows, x, y, x, y + 1)) return "drag " + x + " " + y + " Down";
            }
        }
        return "drag 0 0 Right";
    }

    private static bool Swapped(List<string[]> b, int x1, int y1, int x2, int y2)
    {
        (b[y1][x1], b[y2][x2]) = (b[y2][x2], b[y1][x1]);
        bool line = Line(b, x1, y1) || Line(b, x2, y2);
        (b[y1][x1], b[y2][x2]) = (b[y2][x2], b[y1][x1]);
        return line;
    }

    private static bool Line(List<string[]> b, int x, int y)
    {
        string n = b[y][x];
        Func<int, int, bool> same = (cx, cy) => cy >= 0 && cy < b.Count && cx >= 0 && cx < b[cy].Length && b[cy][cx] == n;
        int h = 1, v = 1;
        for (int i = 1; same(x - i, y); i++) h++;
        for (int i = 1; same(x + i, y); i++) h++;
        for (int i = 1; same(x, y - i); i++) v++;
        for (int i = 1; same(x, y + i); i++) v++;
        return h >= 3 || v >= 3;
    }
}
