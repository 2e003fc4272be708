using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Blockers, special tiles, the end of a level and in-game items, played on the layouts of
/// levels 5, 6, 8, 10, 12 and 13 (host/Levels; the level lost in its one move: tests/Levels/Lv_013; the sand corridor: tests/Levels/Lv_010); then the goal and star rules.
/// </summary>
public class GoalTests
{
    /// <summary>
    /// A guest profile made by a first start, then a second start with every level open (the game's own switch), at level n;
    /// the commands given run on the map and on the level's panel before Play; testLevels: the tests' own layouts (tests/Levels).
    /// </summary>
    private static GameSession OpenLevel(int n, string onMap = "", string onPanel = "", bool testLevels = false)
    {
        string dir;
        using (GameSession first = new GameSession(online: false, testLevels: testLevels))
        {
            first.Run("seconds 10\nclick GuestButton\nseconds 5");
            dir = first.DataDir;
        }
        GameSession game = new GameSession(online: false, dataDir: dir, testLevels: testLevels);
        Object.FindObjectOfType<TileGameManager>().openAllLevels = true;
        game.Run("seconds 10\nclick GuestButton\nseconds 5\n" + onMap + "click TkChooseLevel-" + (n - 1) + "\nseconds 1\n" + onPanel + "click _startButton\nseconds 7");
        return game;
    }

    /// <summary>The cells of board row y as show prints them.</summary>
    private static string[] Row(string show, int y)
    {
        string line = show.Split('\n').Last(l => l.StartsWith("  " + y + " "));
        return line.Substring(4).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>A level record in the save: the file named after the level under the account's folder.</summary>
    private static string Record(GameSession game, string id)
    {
        return File.ReadAllText(Directory.GetFiles(Path.Combine(game.DataDir, "Resources"), id + ".bytes", SearchOption.AllDirectories)[0]);
    }

    [Fact]
    public void BlockersTakeTheirHitsAndTheIceAndStoneCountsFeedTheGoals()
    {
        // A second hammer bought in the shop for coins, for the evil eye.
        using (GameSession game = OpenLevel(10, "click _shopButton\nseconds 2\nclick ItemComponent3\nseconds 1\nclick _closeButton\nseconds 1\nclick _closeButton\nseconds 1\n"))
        {
            string before = game.Run("show");
            Assert.Contains("_collLabel: 3", before);
            Assert.Contains("_collLabel: 5", before);
            // The caged tile cannot be swapped.
            Assert.Contains("moves used 0", game.Run("drag 1 3 Right\nseconds 2\nshow"));
            string after = game.Run("drag 3 4 Up\nseconds 4\nshow");
            Assert.Contains("moves used 1", after);
            Assert.Equal(new[] { "CrackedStone", "SpecialStone" }, new[] { Row(after, 2)[1], Row(after, 2)[3] });
            Assert.DoesNotContain("Stone", Row(after, 2)[2]);
            Assert.StartsWith("Ice/", Row(after, 3)[3]);
            Assert.DoesNotContain("Cage", after);
            Assert.DoesNotContain("QuickSand", after);
            Assert.DoesNotContain("HeavyIce", after);
            // The double obstacle took one of its two hits; every cleared cell was refilled (slides too).
            Assert.StartsWith("DoubleObstacleOne", Row(after, 4)[2]);
            Assert.DoesNotContain(".", Enumerable.Range(0, 6).SelectMany(y => Row(after, y)));
            // Ice left: 3 - (ice + heavy ice turned to ice); stone left: 5 - (stone cracked + cracked removed + rock hit).
            Assert.Contains("_collLabel: 1", after);
            Assert.Contains("_collLabel: 2", after);
            // The evil eye greys its neighbours after an odd move; greyed tiles that a stripe clears (the horizontal stick on
            // row 4, then the hammer on it) free their cells, which refill.
            Assert.EndsWith("(grey)", Row(after, 5)[4]);
            string cleared = game.Run("click LevelItemComponent-2\nframes 3\nclick useButton\nframes 10\ntap 3 4\nframes 3\nclick _horizatolButton\nseconds 2\n"
                + "click LevelItemComponent-1\nframes 3\nclick useButton\nframes 10\ntap 3 4\nseconds 4\nshow");
            Assert.DoesNotContain("(grey)", Row(cleared, 4)[5]);
            Assert.DoesNotContain(".", Enumerable.Range(0, 6).SelectMany(y => Row(cleared, y)));
            // The eye smashed while its neighbours are grey gives them back.
            Assert.Contains("(grey)", cleared);
            string freed = game.Run("click LevelItemComponent-1\nframes 3\nclick useButton\nframes 10\ntap 5 5\nseconds 4\nshow");
            Assert.DoesNotContain("(grey)", freed);
        }
    }

    [Fact]
    public void TimeBonusAddsFiveSecondsDiscolourTurnsAndTheBombEndsTheLevel()
    {
        using (GameSession game = OpenLevel(5))
        {
            string before = game.Run("show");
            Assert.Equal("TimedBombSun:2", Row(before, 2)[2]);
            Assert.Equal("Fire:+5", Row(before, 3)[2]);
            Assert.Equal("Flower", Row(before, 5)[1]);
            string after = game.Run("drag 3 4 Up\nseconds 4\nshow");
            Assert.DoesNotContain(":+5", after);
            Assert.Contains("TimedBombSun:1", after);
            Assert.NotEqual("Flower", Row(after, 5)[1]);
            // 60 s, 3 whole seconds counted since the move, +5 s.
            Assert.Contains("_typeCountLabel: 62", after);
            Assert.Contains("panel LoseTipsPanel", game.Run("drag 4 5 Right\nseconds 4\nshow"));
        }
    }

    [Fact]
    public void CollectingTheItemWinsAfterTheAwardTimeSavesStarsGivesALifeBackAndUnlocksTheNextLevel()
    {
        using (GameSession game = OpenLevel(8))
        {
            Assert.Contains("FryingPan", game.Run("show"));
            Assert.Contains("\"locked\": \"1\"", Record(game, "009"));
            string award = null;
            Object.FindObjectOfType<TileGameManager>().OnShowAwardTimeEvent += () => award = game.Run("show");
            // The match below lets the item fall to the ground row, where it is collected.
            string won = game.Run("drag 2 5 Left\nseconds 12\nshow");
            Assert.DoesNotContain("FryingPan", won);
            Assert.Contains("_collLabel: 0", won);
            Assert.Contains("panel WinTipsPanel", won);
            Assert.Contains("_levelLabel: Level 8", won);
            Assert.Contains("AwardLabel: Award time!", award);
            Assert.DoesNotContain("Award time", won);
            // Award time: the 4 moves left became line specials and fired, 160 + 1860 points, 2 stars (60, 1000, 3000).
            Assert.Contains("_scoreLabel: 2020", won);
            string record = Record(game, "008");
            Assert.True(record.Contains("\"passed\": \"1\"") && record.Contains("\"star\": \"2\"") && record.Contains("\"highScore\": \"2020\""), record);
            Assert.Contains("\"locked\": \"0\"", Record(game, "009"));
            // The level cost one life, the win gives it back.
            string map = game.Run("click _closeButton\nseconds 5\nshow"); Assert.True(map.Contains("_livesLabel: 5"), map);
        }
    }

    [Fact]
    public void QuickSandSpreadsOnlyBesideItself()
    {
        using (GameSession game = OpenLevel(10, testLevels: true))
        {
            // Ten moves on the right: the sand takes 1,1, then the corridor to 5,6: the pool's ten copies are out.
            foreach (string move in new[] { "8 0 Down", "6 1 Right", "6 0 Down", "8 0 Down", "6 1 Down", "8 0 Down", "6 1 Down", "7 0 Right", "9 0 Down", "8 0 Down" })
            {
                game.Run("drag " + move + "\nseconds 4");
            }
            // Three Fire over the cage destroy the sand at 1,1 (its copy back to the pool); the next spread reuses that copy at 6,6.
            string reused = game.Run("drag 4 2 Up\nseconds 4\ndrag 8 0 Right\nseconds 4\nshow");
            Assert.Equal(".", Row(reused, 1)[1]);
            Assert.Equal("QuickSand", Row(reused, 6)[6]);
            // Nothing free beside any sand: no spread, not to 2,1, beside the copy's old cell only.
            string after = game.Run("drag 9 0 Right\nseconds 4\nshow");
            Assert.Contains("moves used 13", after);
            Assert.NotEqual("QuickSand", Row(after, 1)[2]);
        }
    }

    [Fact]
    public void OutOfMovesOffersFiveMoreMovesThenTheLosePanel()
    {
        using (GameSession game = OpenLevel(13, testLevels: true))
        {
            Assert.Contains("panel SureUsePanel", game.Run("drag 3 4 Up\nseconds 4\nshow"));
            string lost = game.Run("click _closeButton\nseconds 2\nshow");
            Assert.Contains("panel LoseTipsPanel", lost);
            Assert.Contains("_levelLabel: Level 13", lost);
        }
    }

    [Fact]
    public void TakingTheFiveMoreMovesOfferPlaysOn()
    {
        using (GameSession game = OpenLevel(13, testLevels: true))
        {
            game.Run("drag 3 4 Up\nseconds 4");
            string on = game.Run("click _yesButton\nseconds 2\nshow");
            Assert.Contains("_typeCountLabel: 5", on);
            Assert.DoesNotContain("TipsPanel", on);
            Assert.Equal(0, GameManager.Instance().ItemSystem.GetItemCount(ItemType.FiveMoreSteps));
        }
    }

    [Fact]
    public void ATimedLevelIsLostWhenTheClockRunsOut()
    {
        using (GameSession game = OpenLevel(5))
        {
            // The clock starts with the first move; 60 s plus the bonus's 5.
            Assert.DoesNotContain("LoseTipsPanel", game.Run("drag 3 4 Up\nseconds 55\nshow"));
            Assert.Contains("panel LoseTipsPanel", game.Run("seconds 15\nshow"));
        }
    }

    [Fact]
    public void InGameItemsEachTakeOneFromTheBackpack()
    {
        // The guest owns no swap: one bought in the shop (ItemComponent7) for coins.
        using (GameSession game = OpenLevel(10, "click _shopButton\nseconds 2\nclick ItemComponent7\nseconds 1\nclick _closeButton\nseconds 1\nclick _closeButton\nseconds 1\n"))
        {
            ItemSystem items = GameManager.Instance().ItemSystem;
            // Hammer on the colour star: one of its two hits.
            string hammered = game.Run("click LevelItemComponent-1\nframes 3\nclick useButton\nframes 10\ntap 1 4\nseconds 3\nshow");
            Assert.Equal("StartTree:1", Row(hammered, 4)[1]);
            Assert.DoesNotContain("itemNameLabel", hammered);
            Assert.Equal(0, items.GetItemCount(ItemType.Hammer));
            // None left: the buy panel instead, by money: unpaid nothing, paid (the test's answer) one hammer.
            Assert.Contains("panel SureBuyPanel\n  _priceLabel: ¥2", game.Run("click LevelItemComponent-1\nframes 3\nshow"));
            game.Run("click _yesButton\nframes 10");
            Assert.Equal(0, items.GetItemCount(ItemType.Hammer));
            try
            {
                CmBillingAndroid.AnswerPaidForTest = true;
                game.Run("click LevelItemComponent-1\nframes 3\nclick _yesButton\nframes 10");
            }
            finally
            {
                CmBillingAndroid.AnswerPaidForTest = false;
            }
            Assert.Equal(1, items.GetItemCount(ItemType.Hammer));
            string crossed = game.Run("click LevelItemComponent-3\nframes 3\nclick useButton\nframes 10\ntap 4 1\nseconds 3\nshow");
            Assert.Equal("FlowerTSpecial", Row(crossed, 1)[4]);
            string striped = game.Run("click LevelItemComponent-2\nframes 3\nclick useButton\nframes 10\ntap 4 0\nframes 3\nclick _horizatolButton\nseconds 3\nshow");
            Assert.Equal("TreeHorizontalSpecial", Row(striped, 0)[4]);
            Assert.DoesNotContain("_horizatolButton", striped);
            Assert.Contains("_typeCountLabel: 35", game.Run("click LevelItemComponent-0\nframes 3\nclick useButton\nseconds 2\nshow"));
            Assert.Equal(0, items.GetItemCount(ItemType.CrossMagicStick) + items.GetItemCount(ItemType.HorizontalMagicStick) + items.GetItemCount(ItemType.FiveMoreSteps));
            Assert.Contains("moves used 0", striped);
            // The swap: two taps swap the tiles at once, no line needed, no move counted.
            string swapped = game.Run("click LevelItemComponent-4\nframes 3\nclick useButton\nframes 10\ntap 3 0\nframes 5\ntap 3 1\nseconds 3\nshow");
            Assert.Equal(new[] { "Fire", "Sun" }, new[] { Row(swapped, 0)[3], Row(swapped, 1)[3] });
            Assert.Contains("moves used 0", swapped);
            Assert.Equal(0, items.GetItemCount(ItemType.SwappingItem));
        }
    }

    [Fact]
    public void TheConvertersChosenBeforeTheLevelPutSpecialsOnTheBoard()
    {
        // The guest starts with one of each; the random destroyer is offered from level 13 on, the rainbow potion from level 9.
        using (GameSession game = OpenLevel(13, "", "click LevelItemComponent(Clone)#0\nframes 5\nclick useButton\nframes 5\nclick LevelItemComponent(Clone)#1\nframes 5\nclick useButton\nframes 5\n"))
        {
            string[] cells = Enumerable.Range(0, 6).SelectMany(y => Row(game.Run("show"), y)).ToArray();
            Assert.Single(cells, c => c == "RainbowPotion");
            Assert.Contains(cells, c => c.EndsWith("Special"));
            ItemSystem items = GameManager.Instance().ItemSystem;
            Assert.Equal(new[] { 0, 0 }, new[] { items.GetItemCount(ItemType.RandomDestroyer), items.GetItemCount(ItemType.EnergyBallFiveDestroyer) });
        }
    }

    [Fact]
    public void TheScoreBoosterChosenBeforeTheLevelRaisesTheWonScoreByFifteenPercent()
    {
        string dir;
        using (GameSession first = new GameSession(online: false))
        {
            first.Run("seconds 10\nclick GuestButton\nseconds 5");
            dir = first.DataDir;
        }
        using (GameSession game = new GameSession(online: false, dataDir: dir))
        {
            Object.FindObjectOfType<TileGameManager>().openAllLevels = true;
            game.Run("seconds 10\nclick GuestButton\nseconds 5\nclick TkChooseLevel-11\nseconds 1");
            Assert.Contains("useButton is hidden or disabled", game.Run("click useButton"));
            Assert.Contains("itemNameLabel: Score Booster", game.Run("click LevelItemComponent(Clone)\nframes 5\nshow"));
            game.Run("click useButton\nframes 5\nclick _startButton\nseconds 7");
            Assert.Equal(0, GameManager.Instance().ItemSystem.GetItemCount(ItemType.RaiseTenPerDestroyer));
            string won = game.Run("drag 3 4 Up\nseconds 4\nshow");
            Assert.Contains("_scoreLabel: 60", won);
            Assert.Contains("_scoreLabel: 69", won);
            Assert.Contains("\"highScore\": \"69\"", Record(game, "012"));
        }
    }

    [Fact]
    public void TheSpiderSwapsOnlyIntoAMatchAndItsWebCountsWhenSmashed()
    {
        using (GameSession game = OpenLevel(6))
        {
            List<ItemCollectModel> collected = new List<ItemCollectModel>();
            Object.FindObjectOfType<TileGameManager>().OnCollectionChangeEvent += list => collected = list;
            // Off the board there is nothing to swap with; the Mashroom on the right makes no line, so it slides back.
            string swapping = game.Run("drag 0 2 Left\nseconds 2\ndrag 0 2 Right\nframes 4\nshow");
            Assert.Equal(new[] { "Mashroom", "SpiderWeb" }, Row(swapping, 2).Take(2));
            string back = game.Run("seconds 2\nshow");
            Assert.Equal(new[] { "SpiderWeb", "Mashroom" }, Row(back, 2).Take(2));
            Assert.Contains("moves used 0", back);
            // The Mashroom above lines up three in row 2: the spider keeps its new cell.
            string swapped = game.Run("drag 0 2 Up\nseconds 4\nshow");
            Assert.Contains("moves used 1", swapped);
            Assert.Equal("SpiderWeb", Row(swapped, 1)[0]);
            Assert.NotEqual("SpiderWeb", Row(swapped, 2)[0]);
            // The hammer destroys the web: 60 + 20 points, one SpiderWeb collected.
            string smashed = game.Run("click LevelItemComponent-1\nframes 3\nclick useButton\nframes 10\ntap 0 1\nseconds 3\nshow");
            Assert.DoesNotContain("SpiderWeb", smashed);
            Assert.Contains("score 80", smashed);
            Assert.Equal(1, collected.Single(i => i.itemType == ItemTypeEnum.SpiderWeb).itemCount);
        }
    }

    [Fact]
    public void TheSpawnerDropsTheListedItemOnceAndTheGroundCollectsIt()
    {
        using (GameSession game = OpenLevel(6))
        {
            List<ItemCollectModel> collected = new List<ItemCollectModel>();
            Object.FindObjectOfType<TileGameManager>().OnCollectionChangeEvent += list => collected = list;
            // Three Fire cleared in column 5: its spawner's first tile after the move is the listed frying pan.
            Assert.Equal("FryingPan", Row(game.Run("drag 4 2 Right\nframes 12\nshow"), 0)[5]);
            string landed = game.Run("seconds 4\nshow");
            Assert.DoesNotContain("FryingPan", landed);
            Assert.Contains("score 160", landed);
            Assert.Equal(1, collected.Single(i => i.itemType == ItemTypeEnum.FryingPan).itemCount);
            // The list held one pan: the next refill drops none.
            Assert.DoesNotContain("FryingPan", game.Run("drag 0 2 Up\nseconds 4\nshow"));
            // A drop entry of no item: the spawner makes a plain tile instead, and leaves no cell marked filled without a tile.
            ConditionConfig.Instance.dropItemList.Add(new ItemCollectModel { itemType = ItemTypeEnum.None, itemCount = 1 });
            System.Func<int> hollow = () => Object.FindObjectsOfType<TileContainerBase>().Count(c => c.containerState == TileContainerStateEnum.Filled && c.GetCurrentTile() == null);
            int before = hollow();
            Assert.Contains("moves used 3", game.Run("drag 1 2 Right\nseconds 4\nshow"));
            Assert.Equal(2, ConditionConfig.Instance.ItemIndex);
            Assert.Equal(before, hollow());
        }
    }

    [Fact]
    public void StarsFollowTheThreeThresholds()
    {
        using (GameSession game = new GameSession(online: false))
        {
            TileGameManager manager = Object.FindObjectOfType<TileGameManager>();
            List<StarStageModel> stages = new[] { 100, 200, 300 }.Select(s => new StarStageModel { starScore = s }).ToList();
            Assert.Equal(new[] { 0, 1, 1, 2, 3, 3 }, new[] { 99, 100, 199, 200, 300, 5000 }.Select(s => manager.GetStarCount(s, stages)));
            Assert.Equal(0, manager.GetStarCount(5000, stages.Take(2).ToList()));
        }
    }

    [Fact]
    public void GoalsCompareTheRunningCountsWithTheTargets()
    {
        WinConditionData goal = new WinConditionData { moves = 2, scores = 100, iceDestroiedCount = 3 };
        goal.itemList.Add(new ItemCollectModel { itemType = ItemTypeEnum.FryingPan, itemCount = 2 });
        Assert.False(goal.ScoreSimple());
        goal.TestResult(new WinConditionData { moves = 2, scores = 100 });
        Assert.False(goal.HasMoves);
        Assert.True(goal.IsAchieveScore);
        // Five more moves raise the limit against the moves already used.
        goal.moves += 5;
        Assert.True(goal.HasMoves);
        goal.TestIceResult(2);
        Assert.False(goal.IsAchieveIceDestroied);
        goal.TestIceResult(3);
        Assert.True(goal.IsAchieveIceDestroied);
        goal.TestCollectResult(new List<ItemCollectModel> { new ItemCollectModel { itemType = ItemTypeEnum.FryingPan, itemCount = 1 }, new ItemCollectModel { itemType = ItemTypeEnum.Cake, itemCount = 5 } });
        Assert.False(goal.IsAchieveItem);
        goal.TestCollectResult(new List<ItemCollectModel> { new ItemCollectModel { itemType = ItemTypeEnum.FryingPan, itemCount = 2 } });
        Assert.True(goal.IsAchieveItem);
        WinConditionData timed = new WinConditionData { timeRemain = 60 };
        timed.TestTimeResult(59);
        Assert.True(timed.HasTimes);
        timed.TestTimeResult(60);
        Assert.False(timed.HasTimes);
        Assert.True(new WinConditionData { scores = 100 }.ScoreSimple());
    }
}
