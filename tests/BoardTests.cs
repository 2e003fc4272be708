using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The board, on the layouts of levels 1 and 2 (host/Levels) and the dead boards of tests/Levels/Lv_002 and Lv_003: a level starts full with a move and no line, swaps clear and
/// refill, specials are made and fire, two stripes combine, a dead board shuffles and hints; then the matcher's rules
/// on level 1 with painted colours (6, Water, is a colour its spawners never make).
/// </summary>
public class BoardTests
{
    private static TileGameManager Manager
    {
        get { return Object.FindObjectOfType<TileGameManager>(); }
    }

    /// <summary>A guest on the map (every level open for levels past 1), then Play on level n (testLevels: the layout in tests/Levels); seconds to wait after.</summary>
    private static GameSession Open(int n, int seconds = 7, bool testLevels = false)
    {
        GameSession game = new GameSession(testLevels: testLevels);
        Manager.openAllLevels = n > 1;
        game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1\nclick TkChooseLevel-" + (n - 1)
            + "\nseconds 1\nclick _startButton\nseconds " + seconds);
        return game;
    }

    /// <summary>The board of the last show: cells[y][x] as printed.</summary>
    private static string[][] Board(string show)
    {
        string[] lines = show.Substring(show.LastIndexOf("\nboard ")).Split('\n');
        return lines.Skip(2).TakeWhile(l => l.Length > 4 && char.IsDigit(l[2]))
            .Select(l => l.Substring(4).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
    }

    /// <summary>True when three equal tiles stand in a row or column.</summary>
    private static bool HasLine(string[][] b)
    {
        Func<int, int, string> at = (x, y) => y >= 0 && y < b.Length && x >= 0 && x < b[y].Length ? b[y][x] : "_";
        for (int y = 0; y < b.Length; y++)
            for (int x = 0; x < b[y].Length; x++)
                if (b[y][x] != "." && b[y][x] != "_" && ((at(x + 1, y) == b[y][x] && at(x + 2, y) == b[y][x]) || (at(x, y + 1) == b[y][x] && at(x, y + 2) == b[y][x])))
                    return true;
        return false;
    }

    /// <summary>The swaps with the right or lower neighbour ("x y Right|Down") that do, or do not, make a line.</summary>
    private static List<string> Swaps(string[][] b, bool lining)
    {
        List<string> found = new List<string>();
        for (int y = 0; y < b.Length; y++)
            for (int x = 0; x < b[y].Length; x++)
                foreach (int d in new[] { 0, 1 })
                {
                    int x2 = x + 1 - d, y2 = y + d;
                    if (y2 >= b.Length || x2 >= b[y].Length || b[y2][x2] == "_" || b[y][x] == "_") continue;
                    string[][] c = b.Select(r => (string[])r.Clone()).ToArray();
                    c[y][x] = b[y2][x2];
                    c[y2][x2] = b[y][x];
                    if (HasLine(c) == lining) found.Add(x + " " + y + (d == 0 ? " Right" : " Down"));
                }
        return found;
    }

    private static int Score(string show)
    {
        return int.Parse(show.Substring(show.LastIndexOf(", score ") + 8).Split('\n')[0]);
    }

    /// <summary>Level 1 at rest with every tile painted (x + 2y) % 5 + 1, which lines up nothing, and the given cells (x, y, ...) Water.</summary>
    private static Tile[,] Paint(params int[] water)
    {
        GFRectGrid grid = Object.FindObjectOfType<TileGameLayout>().GetComponent<GFRectGrid>();
        Tile[,] tiles = new Tile[8, 8];
        foreach (Tile t in Manager.activeTiles.Where(t => t.tileType == TileTypeEnum.Normal))
        {
            Vector3 g = grid.WorldToGrid(t.transform.position);
            int x = (int)Math.Round(g.x), y = (int)Math.Round(-g.y);
            tiles[x, y] = t;
            t.tileElementType = (TileElementEnum)((x + 2 * y) % 5 + 1);
        }
        for (int i = 0; i < water.Length; i += 2)
        {
            tiles[water[i], water[i + 1]].tileElementType = TileElementEnum.TileWater;
        }
        return tiles;
    }

    /// <summary>The counts the board's clears add up (ItemTypeEnum, as the collect goals read them).</summary>
    private static Dictionary<ItemTypeEnum, int> Counts()
    {
        Dictionary<ItemTypeEnum, int> counts = new Dictionary<ItemTypeEnum, int>();
        Manager.OnCollectionChangeEvent += list => list.ForEach(m => counts[m.itemType] = m.itemCount);
        return counts;
    }

    [Fact]
    public void LevelStartsFullWithoutALineAndWithAMove()
    {
        using (GameSession game = Open(1, 3))
        {
            string first = game.Run("show");
            Assert.Contains("_typeCountLabel: 20", first);
            Assert.Contains("collectLabel: Reach the target score within the moves", first);
            Assert.All(Board(first)[0], c => Assert.Equal(".", c));
            string[][] full = Board(game.Run("seconds 4\nshow"));
            Assert.Equal(8, full.Length);
            Assert.DoesNotContain(".", full.SelectMany(r => r));
            Assert.False(HasLine(full));
            Assert.NotEmpty(Swaps(full, true));
        }
    }

    [Fact]
    public void SwapThatLinesUpClearsScoresAndRefillsAndOneThatDoesNotSlidesBack()
    {
        using (GameSession game = Open(1))
        {
            string[][] before = Board(game.Run("show"));
            string wrong = game.Run("drag " + Swaps(before, false)[0] + "\nseconds 2\nshow");
            Assert.Contains("moves used 0, score 0", wrong);
            Assert.Equal(before, Board(wrong));
            string after = game.Run("drag " + Swaps(before, true)[0] + "\nseconds 6\nshow");
            Assert.Contains("_typeCountLabel: 19", after);
            Assert.Matches("moves used 1, score ([6-9][0-9]|[1-9][0-9]{2,})\n", after);
            Assert.NotEqual(before, Board(after));
            Assert.DoesNotContain(".", Board(after).SelectMany(r => r));
            Assert.False(HasLine(Board(after)));
        }
    }

    [Fact]
    public void FourTAndFiveMakeTheirSpecialsAndTheColourAndAreaFire()
    {
        using (GameSession game = Open(2))
        {
            Dictionary<ItemTypeEnum, int> counts = Counts();
            Assert.Equal("RainbowPotion", Board(game.Run("drag 2 0 Down\nseconds 4\nshow"))[1][2]);
            Assert.Equal("MashroomTSpecial", Board(game.Run("drag 6 7 Up\nseconds 4\nshow"))[6][6]);
            string[][] stripes = Board(game.Run("drag 1 5 Right\nseconds 4\ndrag 4 5 Left\nseconds 4\nshow"));
            Assert.Equal(new[] { "SunHorizontalSpecial", "TreeHorizontalSpecial" }, stripes[6].Skip(2).Take(2));
            Assert.Equal(new[] { "RainbowPotion", "Mashroom" }, new[] { stripes[4][2], stripes[5][2] });
            // The rainbow swapped with a Mashroom clears that colour, the Mashroom T among them, which blasts its ring.
            string fired = game.Run("drag 2 4 Down\nseconds 6\nshow");
            Assert.DoesNotContain("MashroomTSpecial", fired);
            Assert.True(counts[ItemTypeEnum.MatchFive] >= 1 && counts[ItemTypeEnum.MatchT] >= 1);
        }
    }

    [Fact]
    public void TwoStripesSwappedClearTheirRowAndColumn()
    {
        using (GameSession game = Open(2))
        {
            Dictionary<ItemTypeEnum, int> counts = Counts();
            string before = game.Run("drag 2 0 Down\nseconds 4\ndrag 6 7 Up\nseconds 4\ndrag 1 5 Right\nseconds 4\ndrag 4 5 Left\nseconds 4\nshow");
            Assert.Contains("moves used 4, score 1380", before);
            string after = game.Run("drag 2 6 Right\nseconds 6\nshow");
            Assert.Contains("moves used 5", after);
            // The combo's 400 (destroyTwoSpecial), each tile its lanes clear, the T's ring and the refills' lines.
            Assert.Equal(3160, Score(after));
            Assert.DoesNotContain("HorizontalSpecial", after);
            // The T on the stripes' row is hit and fires too.
            Assert.DoesNotContain("MashroomTSpecial", after);
            Assert.True(counts[ItemTypeEnum.MatchSpecial] >= 1 && counts[ItemTypeEnum.MatchT] >= 1);
        }
    }

    [Fact]
    public void DeadBoardShufflesIntoAMoveAndTheHintFollows()
    {
        using (GameSession game = Open(3, testLevels: true))
        {
            int shuffles = 0;
            Manager.OnShowNoMatchedEvent += () => shuffles++;
            string notice = null;
            Manager.OnShowNoMatchedEvent += () => notice = game.Run("show");
            // A drag onto an empty cell (a wall) does nothing.
            Assert.Contains("moves used 0", game.Run("drag 1 1 Left\nseconds 2\nshow"));
            string dead = game.Run("drag 1 1 Up\nseconds 1\nshow");
            Assert.Contains("moves used 1", dead);
            Assert.Empty(Swaps(Board(dead), true));
            string shuffled = game.Run("seconds 3\nshow");
            Assert.Equal(1, shuffles);
            Assert.Contains("NoMatchLabel: No more moves!", notice);
            Assert.DoesNotContain("No more moves", shuffled);
            Assert.DoesNotContain("Water", shuffled);
            Assert.NotEmpty(Swaps(Board(shuffled), true));
            Assert.False(HasLine(Board(shuffled)));
            Assert.DoesNotContain("hint:", shuffled);
            Assert.Contains("hint: ", game.Run("seconds 6\nshow"));
        }
    }

    [Fact]
    public void ALineOnlyADoubleObstacleWouldCompleteIsNoMoveSoTheBoardShuffles()
    {
        // tests/Levels/Lv_002: after its one move, the only lines a hint could offer take a double obstacle as partner or as mover.
        using (GameSession game = Open(2, testLevels: true))
        {
            int shuffles = 0;
            Manager.OnShowNoMatchedEvent += () => shuffles++;
            string shuffled = game.Run("drag 1 1 Up\nseconds 4\nshow");
            Assert.Equal(1, shuffles);
            Assert.NotEmpty(Swaps(Board(shuffled), true));
            Assert.Contains("hint: ", game.Run("seconds 6\nshow"));
        }
    }

    [Fact]
    public void ShuffleLeavesALineOfTilesItCannotRecolourAndEnds()
    {
        // tests/Levels/Lv_001: colour star, double obstacle, colour star, all Tree, in the top row; the start shuffle meets them.
        using (GameSession game = Open(1, testLevels: true))
        {
            string[][] board = Board(game.Run("show"));
            Assert.Equal(new[] { "StartTree", "StartTree" }, new[] { board[0][0], board[0][2] });
            Assert.StartsWith("DoubleObstacle", board[0][1]);
            Assert.False(HasLine(board));
            Assert.Contains("hint: ", game.Run("seconds 6\nshow"));
        }
    }

    [Fact]
    public void MatcherTellsThreeFourFiveTAndLApartAndPicksTheTileToConvert()
    {
        using (GameSession game = Open(1))
        {
            Tile[,] t = Paint(1, 1, 2, 1, 3, 1, /* four */ 0, 3, 1, 3, 2, 3, 3, 3, /* five */ 0, 6, 1, 6, 2, 6, 3, 6, 4, 6,
                /* T */ 4, 0, 5, 0, 6, 0, 5, 1, 5, 2, /* L */ 5, 4, 6, 4, 7, 4, 7, 5, 7, 6);
            TileMatch match = Manager.tileMatch;
            List<ContainerRow> rows = Manager.containerRowList;
            // Cell a tile moved into, the kind, the tiles cleared; where the cascade scan starts and the tile it converts.
            var cases = new[] { (2, 1, TileMatchType.MatchThree, 3, 1, 1, 2, 1), (0, 3, TileMatchType.MatchFour, 4, 0, 3, 2, 3),
                (2, 6, TileMatchType.MatchFive, 5, 0, 6, 2, 6), (6, 0, TileMatchType.MatchT, 5, 4, 0, 5, 0), (7, 4, TileMatchType.MatchL, 5, 5, 4, 7, 4) };
            foreach (var c in cases)
            {
                TileMatchResult moved = match.MatchMove(t[c.Item1, c.Item2].GetCurrentContainer());
                Assert.Equal(c.Item3, moved.matchType);
                Assert.Equal(c.Item4, moved.matchedTiles.Count);
                Assert.Same(t[c.Item1, c.Item2], moved.matchedTiles[moved.convertTileIndex]);
                int row = rows.FindIndex(r => r.rowContainers.Contains(t[c.Item5, c.Item6].GetCurrentContainer()));
                TileMatchResult still = match.MatchStill(rows, row, row);
                Assert.Equal(c.Item3, still.matchType);
                Assert.Same(t[c.Item7, c.Item8], still.matchedTiles[still.convertTileIndex]);
            }
            Assert.Equal(TileMatchType.NoMatch, match.MatchMove(t[4, 1].GetCurrentContainer()).matchType);
        }
    }

    [Fact]
    public void LineTheFallMakesIsClearedAsACombo()
    {
        using (GameSession game = Open(1))
        {
            // Row 5: Water, Sun, Water over a Water; column 3 above and below: Sun, (Sun), Water, Sun.
            Tile[,] t = Paint(2, 5, 4, 5, 3, 6);
            t[3, 4].tileElementType = TileElementEnum.TileSun;
            t[3, 7].tileElementType = TileElementEnum.TileSun;
            string after = game.Run("drag 3 6 Up\nseconds 6\nshow");
            Assert.Contains("moves used 1", after);
            // 60 for the Water line, then 60 x 2 for the Sun line the fall lines up: the second clear counts double.
            Assert.Equal(180, Score(after));
            Assert.False(HasLine(Board(after)));
        }
    }

    [Fact]
    public void EveryMoveRefillsTheBoardAndLetsItGoIdle()
    {
        using (GameSession game = Open(1))
        {
            // First three Water down column 3 (its spawner makes three tiles in one frame: the ceiling rows hold them),
            // then the Sun that falls to (3, 7) lines up with those beside it: a cascade.
            Tile[,] t = Paint(3, 5, 3, 6, 4, 7);
            t[2, 7].tileElementType = t[3, 7].tileElementType = t[3, 4].tileElementType = TileElementEnum.TileSun;
            Func<bool> idle = () => !Manager.moveLock && Manager.CheckIfTilesStill() && Manager.currentContainers.All(
                c => c.containerType != TileContainerTypeEnum.Normal || c.containerState == TileContainerStateEnum.Filled);
            string move = "4 7 Left";
            for (int i = 1; i <= 5; i++)
            {
                game.Run("drag " + move);
                int calm = 0;
                for (int frame = 0; frame < 240 && calm < 30; frame++)
                {
                    game.Host.Run(1);
                    calm = frame > 10 && idle() ? calm + 1 : 0;
                }
                string show = game.Run("show");
                Assert.True(calm == 30, "not idle within 8 s after move " + i + " (" + move + ")\n" + show);
                Assert.Contains("moves used " + i + ",", show);
                Assert.DoesNotContain(".", Board(show).SelectMany(r => r));
                // Every active tile stands in a cell: none was spawned off the board (at the origin).
                Assert.Equal(64, Manager.activeTiles.Count);
                move = Swaps(Board(show), true)[0];
            }
        }
    }
}
