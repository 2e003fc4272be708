using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// G10: level 4 (the first battle, a witch of 50 blood) played by swaps to her defeat; then on level 11 (100 blood each,
/// Config/DamageData: attack 10/25, witch magic 10/20) the counting and damage rules, fed through the board's own count
/// (TileGameManager.IncreaseItemCount) and the check the game runs when a move settles.
/// </summary>
public class BattleTests
{
    private static readonly string[] Colours = { "Fire", "Flower", "Mashroom", "Sun", "Tree", "Water" };

    private static TileGameManager Manager
    {
        get { return Object.FindObjectOfType<TileGameManager>(); }
    }

    /// <summary>A guest on the map with every level open (first the map commands given), then Play on level n.</summary>
    private static GameSession Open(int n, string onMap = "")
    {
        GameSession game = new GameSession();
        Manager.openAllLevels = true;
        game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1\n" + onMap + "click TkChooseLevel-" + (n - 1) + "\nseconds 1\nclick _startButton\nseconds 8");
        return game;
    }

    /// <summary>Counts from zero: both gauges and the attacks already paid.</summary>
    private static void ResetCounts()
    {
        TileGameManager m = Manager;
        m.princessCollectionCount = m.witchCollectionCount = 0;
        foreach (string f in new[] { "_princessAttackTimes", "_witchAttackTimes" })
            typeof(TileGameManager).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, 0);
    }

    /// <summary>Cleared tiles counted as the board counts them, then the check a settled move runs; then the commands.</summary>
    private static string Settle(GameSession game, int princess, int witch, string commands)
    {
        for (int i = 0; i < princess; i++) Manager.IncreaseItemCount(ItemTypeEnum.TileFire);
        for (int i = 0; i < witch; i++) Manager.IncreaseItemCount(ItemTypeEnum.TileSun);
        typeof(TileGameManager).GetMethod("CheckPrincessAndWitchCollection", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Manager, null);
        return game.Run(commands);
    }

    /// <summary>"drag X Y Dir" for the swap of the last show's board that lines up most tiles, the princess's first.</summary>
    private static string BestSwap(string show)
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
                        score += ((h >= 3 ? h : 0) + (v >= 3 ? v : 0)) * (Array.IndexOf(Colours, at(p[0], p[1])) < 3 ? 10 : 1);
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
                int at = show.IndexOf("enemy blood ") + 12, blood = int.Parse(show.Substring(at, show.IndexOf('/', at) - at));
                if (blood > 0 && blood < 50 && !attacked)
                {
                    attacked = true;
                    string count = show.Substring(show.IndexOf("anger: princess ") + 16).Split(' ')[0];
                    Assert.Contains("anger: princess " + count + " (bar " + (int.Parse(count) / 21f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")", show);
                }
            }
            Assert.True(attacked, show);
            Assert.Contains("enemy blood 0/50", show);
            Assert.Contains("states: princess VictoryState, enemy LoseState", show);
        }
    }

    [Fact]
    public void TheElementListsCountAndEveryFullSevenAttacksTwentyOneMakingAStrongOne()
    {
        using (GameSession game = Open(11))
        {
            ResetCounts();
            foreach (ItemTypeEnum t in new[] { ItemTypeEnum.TileFlower, ItemTypeEnum.TileMashroom, ItemTypeEnum.TileTree, ItemTypeEnum.TileWater, ItemTypeEnum.Ice, ItemTypeEnum.MatchT })
                Manager.IncreaseItemCount(t);
            string show = Settle(game, 4, 0, "seconds 2\nshow");
            Assert.Contains("anger: princess 6 (bar 0.29), enemy 2 (bar 0.10)", show);
            Assert.Contains("enemy blood 100/100", show);
            // The seventh: an attack, its hit after the wait time; the gauge keeps its count below 21.
            Assert.Contains("states: princess Attack1, enemy HitByAttack1", Settle(game, 1, 0, "frames 3\nshow"));
            show = game.Run("seconds 3\nshow");
            Assert.Contains("enemy blood 90/100", show);
            Assert.Contains("anger: princess 7 (bar 0.33)", show);
            Assert.Contains("enemy blood 80/100", Settle(game, 7, 0, "seconds 3\nshow"));
            // 28: 21 used up; the sevens not yet paid (2 x 10) and the strong attack's extra (25 - 10) less the hit's 25, then the hit.
            show = Settle(game, 14, 0, "frames 3\nshow");
            Assert.Contains("states: princess Attack2, enemy HitByAttack2", show);
            show = game.Run("seconds 3\nshow");
            Assert.Contains("enemy blood 45/100", show);
            Assert.Contains("anger: princess 7 (bar 0.33)", show);
            // 21 again with one seven paid: 10 before the hit, 25 with it.
            Assert.Contains("enemy blood 10/100", Settle(game, 14, 0, "seconds 3\nshow"));
            Assert.Contains("princess blood 100/100", game.Run("show"));
        }
    }

    [Fact]
    public void TheWitchCastsWhenThePrincessDoesNotStrikesOnlyByTheBarWhenSheDoesAndNeverWhenSheIsBeaten()
    {
        using (GameSession game = Open(11))
        {
            ResetCounts();
            Assert.Contains("states: princess Hit1State, enemy Magic1State", Settle(game, 0, 7, "frames 3\nshow"));
            Assert.Contains("princess blood 90/100", game.Run("seconds 3\nshow"));
            // Both sevens at once: the princess attacks; the witch's 10 goes to the bar without her cast.
            string show = Settle(game, 7, 7, "frames 3\nshow");
            Assert.Contains("states: princess Attack1, enemy HitByAttack1", show);
            show = game.Run("seconds 3\nshow");
            Assert.Contains("princess blood 80/100 (bar 0.80), enemy blood 90/100", show);
            // The witch's 21: her strong cast, 20 with its hit.
            Assert.Contains("states: princess Hit2State, enemy Magic2State", Settle(game, 0, 7, "frames 3\nshow"));
            Assert.Contains("princess blood 60/100", game.Run("seconds 3\nshow"));
            // A batch that beats her: the witch's seven is neither struck nor used up.
            show = Settle(game, 84, 7, "seconds 3\nshow");
            Assert.Contains("princess blood 60/100 (bar 0.60), enemy blood 0/100", show);
            Assert.Contains(", enemy 7 (bar", show);
        }
    }

    [Fact]
    public void ThePrincessAtZeroGetsTheReviveOfferAndGivingUpLoses()
    {
        using (GameSession game = Open(11))
        {
            ResetCounts();
            string show = Settle(game, 0, 84, "seconds 4\nshow");
            Assert.Contains("princess blood 0/100", show);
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
        using (GameSession game = Open(11, "click _shopButton\nseconds 2\nclick ItemComponent10\nseconds 1\nclick _closeButton\nseconds 1\nclick _closeButton\nseconds 1\n"))
        {
            ResetCounts();
            string show = Settle(game, 0, 84, "seconds 4\nshow");
            Assert.Contains("panel SureUsePanel", show);
            show = game.Run("click _yesButton\nseconds 2\nshow");
            Assert.Equal(0, GameManager.Instance().ItemSystem.GetItemCount(ItemType.ResurrectionInGame));
            Assert.Contains("princess blood 30/100", show);
            Assert.Contains("_typeCountLabel: 35", show);
            Assert.DoesNotContain("TipsPanel", show);
        }
    }

    [Fact]
    public void WithoutAReviveContinueBuysOneByMoneyWhichIsUsedAtOnceWhenPaid()
    {
        using (GameSession game = Open(11))
        {
            ResetCounts();
            Settle(game, 0, 84, "seconds 4\nclick _continueButton\nseconds 1\nclick _yesButton\nseconds 1");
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
            Assert.Contains("princess blood 30/100", show);
            Assert.DoesNotContain("FailureReasonPanel", show);
            Assert.Equal(0, GameManager.Instance().ItemSystem.GetItemCount(ItemType.ResurrectionInGame));
        }
    }
}
