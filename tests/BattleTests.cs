using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The battle: level 4 (the first battle, a witch of 50 blood) played by swaps to her defeat; then level 11 (100 blood each,
/// Config/DamageData: attack 10/25, witch magic 10/20) played by swaps for the counting and damage rules; the revive
/// cases on its board with a princess of 40 blood (tests/Levels/Lv_011); level 15, the last, won to the clearance.
/// </summary>
public class BattleTests
{
    private static readonly string[] Colours = { "Fire", "Flower", "Mashroom", "Sun", "Tree", "Water" };

    private static TileGameManager Manager
    {
        get { return Object.FindObjectOfType<TileGameManager>(); }
    }

    /// <summary>A guest on the map with every level open (first the map commands given), then Play on level n (testLevels: its layout in tests/Levels).</summary>
    private static GameSession Open(int n, string onMap = "", bool testLevels = false)
    {
        GameSession game = new GameSession(testLevels: testLevels);
        Manager.openAllLevels = true;
        game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1\n" + onMap + "click TkChooseLevel-" + (n - 1) + "\nseconds 1\nclick _startButton\nseconds 8");
        return game;
    }

    /// <summary>The number after the text in the last show ("enemy blood " gives the blood).</summary>
    private static int Count(string show, string after)
    {
        int at = show.LastIndexOf(after) + after.Length;
        return int.Parse(show.Substring(at, show.IndexOfAny(new[] { '/', ' ' }, at) - at));
    }

    /// <summary>The witch's swaps (her colours first), each settled, until the show holds the text; the last show.</summary>
    private static string PlayForTheWitchUntil(GameSession game, string until)
    {
        string show = game.Run("show");
        for (int i = 0; i < 15 && !show.Contains(until); i++) show = Settled(game, BestSwap(show, true));
        return show;
    }

    /// <summary>The move, then the show once both characters are back at rest (their attacks and hits played out).</summary>
    private static string Settled(GameSession game, string move)
    {
        string show = game.Run(move + "\nseconds 4\nshow");
        for (int i = 0; i < 8 && !show.Contains("states: princess EmptyState, enemy EmptyState"); i++) show = game.Run("seconds 1\nshow");
        return show;
    }

    /// <summary>"drag X Y Dir" for the swap of the last show's board that lines up most tiles, the princess's (or the witch's) first.</summary>
    private static string BestSwap(string show, bool witch = false)
    {
        List<string[]> b = new List<string[]>();
        foreach (string line in show.Substring(show.LastIndexOf("\nboard ")).Split('\n'))
        {
            string[] cells = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (cells.Length > 1 && char.IsDigit(cells[0][0]))
                b.Add(Array.ConvertAll(cells, c => Array.Find(Colours, k => c.StartsWith(k)) ?? "-"));
        }
        Func<int, int, string> at = (x, y) => y >= 0 && y < b.Count && x >= 1 && x < b[y].Length ? b[y][x] : "-";
        Func<int, int, int, int, int> run = (x, y, dx, dy) => { int n = 0; while (at(x + dx * (n + 1), y + dy * (n + 1)) == at(x, y)) n++; return n; };
        string pick = null;
        int best = 0;
        for (int y = 0; y < b.Count; y++)
            for (int x = 1; x < b[y].Length; x++)
                for (int d = 0; d < 2; d++)
                {
                    int x2 = x + 1 - d, y2 = y + d, score = 0;
                    string a = at(x, y), c = at(x2, y2);
                    if (a == "-" || c == "-" || a == c) continue;
                    b[y][x] = c; b[y2][x2] = a;
                    foreach (int[] p in new[] { new[] { x, y }, new[] { x2, y2 } })
                    {
                        int h = run(p[0], p[1], 1, 0) + run(p[0], p[1], -1, 0) + 1, v = run(p[0], p[1], 0, 1) + run(p[0], p[1], 0, -1) + 1;
                        score += ((h >= 3 ? h : 0) + (v >= 3 ? v : 0)) * ((Array.IndexOf(Colours, at(p[0], p[1])) < 3) != witch ? 10 : 1);
                    }
                    b[y][x] = a; b[y2][x2] = c;
                    if (score > best) { best = score; pick = "drag " + (x - 1) + " " + y + (d == 0 ? " Right" : " Down"); }
                }
        return pick;
    }

    [Fact]
    public void SwapsFillTheGaugesTheAttacksLowerTheWitchsBloodAndHerDefeatWins()
    {
        using (GameSession game = Open(4))
        {
            string show = game.Run("show");
            Assert.Contains("battle: princess blood 100/100 (bar 1.00), enemy blood 50/50 (bar 1.00)", show);
            for (int i = 0; i < 20 && !show.Contains("states: princess EmptyState, enemy EmptyState"); i++) show = game.Run("frames 10\nshow");
            // A tap plays a reaction; a second tap while she plays it is ignored; the witch takes her own.
            Assert.Contains("states: princess PerfState", game.Run("tap PetCollider\nframes 2\ntap PetCollider\nframes 2\nshow"));
            Assert.Contains("enemy PerfState", game.Run("frames 60\ntap EnemyCollider\nframes 2\nshow"));
            bool attacked = false;
            // The witch beaten with the score reached: the win's reactions (the award time and its panel follow).
            for (int i = 0; i < 30 && !show.Contains("states: princess VictoryState, enemy LoseState"); i++)
            {
                show = game.Run(BestSwap(show) + "\nframes 60\nshow");
                int blood = Count(show, "enemy blood ");
                if (blood > 0 && blood < 50 && !attacked)
                {
                    attacked = true;
                    int count = Count(show, "anger: princess ");
                    Assert.Contains("anger: princess " + count + " (bar " + (count / 21f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")", show);
                }
            }
            Assert.True(attacked, show);
            Assert.Contains("enemy blood 0/50", show);
            Assert.Contains("states: princess VictoryState, enemy LoseState", show);
        }
    }

    [Fact]
    public void EveryFullSevenStrikesTenAndEveryTwentyOneAStrongBlowOnBothSides()
    {
        // Level 11 (100 blood each) played by swaps, the princess's colours first, then the witch's. Each side's
        // gauge counts its own colours; each full 7 deals 10 (the direct part and the hit's), and 21 are used up in a
        // strong blow: the princess's 3 x 10 + (25 - 10) = 45, the witch's 3 x 10 + (20 - 10) = 40.
        using (GameSession game = Open(11))
        {
            string show = game.Run("show");
            int[] strong = new int[2], last = new int[2];
            bool[] struck = new bool[2];
            for (int i = 0; i < 24 && Count(show, "enemy blood ") > 0 && Count(show, "princess blood ") > 0; i++)
            {
                show = Settled(game, BestSwap(show, i >= 12));
                int[] anger = { Count(show, "anger: princess "), Count(show, "), enemy ") };
                for (int side = 0; side < 2; side++)
                {
                    if (anger[side] < last[side]) strong[side]++;
                    last[side] = anger[side];
                    struck[side] |= anger[side] >= 7 || strong[side] > 0;
                }
                if (Count(show, "enemy blood ") > 0)
                {
                    Assert.True(100 - 45 * strong[0] - 10 * (anger[0] / 7) == Count(show, "enemy blood "), show);
                    Assert.True(100 - 40 * strong[1] - 10 * (anger[1] / 7) == Count(show, "princess blood "), show);
                }
            }
            Assert.True(struck[0] && struck[1] && strong[0] + strong[1] > 0, show);
        }
    }

    [Fact]
    public void ThePrincessAtZeroGetsTheReviveOfferAndGivingUpLoses()
    {
        using (GameSession game = Open(11, testLevels: true))
        {
            string show = PlayForTheWitchUntil(game, "FailureReasonPanel");
            Assert.Contains("princess blood 0/40", show);
            Assert.Contains("panel FailureReasonPanel", show);
            Assert.Contains("buttons: _continueButton, _giveUpButton", show);
            show = game.Run("click _giveUpButton\nseconds 2\nshow");
            Assert.Contains("panel LoseTipsPanel", show);
            Assert.Contains("states: princess LoseState, enemy VictoryState", show);
        }
    }

    [Fact]
    public void AnOwnedReviveBringsThePrincessBackWithThirtyBloodAndFiveMoves()
    {
        // The revive bought in the shop for 40 coins.
        using (GameSession game = Open(11, "click _shopButton\nseconds 2\nclick ItemComponent10\nseconds 1\nclick _closeButton\nseconds 1\nclick _closeButton\nseconds 1\n", true))
        {
            string show = PlayForTheWitchUntil(game, "SureUsePanel");
            Assert.Contains("panel SureUsePanel", show);
            int left = Count(show, "_typeCountLabel: ");
            show = game.Run("click _yesButton\nseconds 2\nshow");
            Assert.Equal(0, GameManager.Instance().ItemSystem.GetItemCount(ItemType.ResurrectionInGame));
            Assert.True(show.Contains("princess blood 30/40 ") && Count(show, "_typeCountLabel: ") == left + 5, show);
            Assert.DoesNotContain("TipsPanel", show);
        }
    }

    [Fact]
    public void WithoutAReviveContinueBuysOneByMoneyWhichIsUsedAtOnceWhenPaid()
    {
        using (GameSession game = Open(11, testLevels: true))
        {
            PlayForTheWitchUntil(game, "FailureReasonPanel");
            game.Run("click _continueButton\nseconds 1\nclick _yesButton\nseconds 1");
            Assert.Contains("panel FailureReasonPanel", game.Run("show"));
            try
            {
                CmBillingAndroid.AnswerPaidForTest = true;
                game.Run("click _continueButton\nseconds 1\nclick _yesButton\nseconds 2");
            }
            finally
            {
                CmBillingAndroid.AnswerPaidForTest = false;
            }
            string show = game.Run("show");
            Assert.True(show.Contains("princess blood 30/40 "), show);
            Assert.DoesNotContain("FailureReasonPanel", show);
            Assert.Equal(0, GameManager.Instance().ItemSystem.GetItemCount(ItemType.ResurrectionInGame));
        }
    }

    [Fact]
    public void WinningTheLastLevelShowsTheClearanceBackOnTheMap()
    {
        using (GameSession game = Open(15))
        {
            string show = game.Run("show");
            for (int i = 0; i < 40 && !show.Contains("panel WinTipsPanel"); i++) show = game.Run(BestSwap(show) + "\nseconds 3\nshow");
            Assert.Contains("panel WinTipsPanel", show);
            Assert.Contains("panel ClearancePanel", game.Run("click _nextButton\nseconds 3\nshow"));
            Assert.DoesNotContain("ClearancePanel", game.Run("click _closeButton\nseconds 2\nshow"));
        }
    }
}
