/*
 * Applies match results to the board: it destroys matched tiles, turns the chosen tile into a
 * special one, adds score, shows a floating score and then lets the columns drop once the board is
 * quiet. Each merge path follows the same chain. It raises
 * TileGameManager.Instance.destroyingCount, starts the destruction, and schedules
 * ScheduledTaskManager callbacks: a few frames' wait, then a WaitUntil predicate over shared lists
 * or queues, then a short frame wait. It finally runs DropEvaluate on the columns and calls
 * MergePostCheck. The five-sweep, leftover-special and leftover-move paths step through a queue
 * one item per scheduled call, and their predicates report done only once that queue is empty.
 * watchCleanup and cleanupCountUp, advanced by the manager's OnUpdate event, give
 * WaitForDestroyToBeDone a time limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileMerge
{
    /// <summary>
    /// Raised by PlayLeftEffect once for each tile picked in ConvertLeftMoveToSpecial; that path
    /// never calls Destruct itself, so whatever happens to the tile is up to the subscribers.
    /// </summary>
    public  delegate void LeftConvertHandler(Tile tile);
    public event LeftConvertHandler OnLeftConvertEvent;

    /// <summary>
    /// Tiles whose destroying flag holds back WaitForDestroyToBeDone, WaitForDestroyFive and
    /// WaitForDestroyLeftOver; each merge path clears it on entry, and WaitForDestroyToBeDone
    /// clears it after its time limit runs out.
    /// </summary>
    public List<TileBehaviour> tilesToBeDestroied;
    private List<TileBehaviour> tilesToBeDestroiedByFive = new List<TileBehaviour>();
	public Queue<TileBehaviour> convertedTiles;
    /// <summary>
    /// Work queue for DestroyTilesFive, which takes one tile from it per step; WaitForDestroyFive
    /// stays false while it holds any tile.
    /// </summary>
    private Queue<Tile> tilesToBeDestroiedByFiveQueue = new Queue<Tile>();
    /// <summary>
    /// Work queue for DestroyLeftOverTiles; MergeLeftoverSpecial does not clear it, and only its
    /// Contains check stops a tile from being queued twice.
    /// </summary>
    private Queue<Tile> leftOverTilesQueue = new Queue<Tile>();
    /// <summary>
    /// Distinct indices into _tilesLeftPool, one per leftover move, used one per step by
    /// DestroyBombedTiles or PlayLeftEffect; WaitForDestroyBomb reports done only when it is empty.
    /// </summary>
    private Queue<int>  _randomNumList = new Queue<int>();
    /// <summary>
    /// Candidate tiles for the leftover-move conversions, rebuilt at the start of each conversion
    /// and indexed by _randomNumList.
    /// </summary>
    private List<TileBehaviour> _tilesLeftPool = new List<TileBehaviour>();
    
    /// <summary>
    /// One state object reused for every tile that DestroyBombedTiles destructs; its sourceTile and
    /// score are overwritten at each step.
    /// </summary>
    private TileStateData _tmpData = new TileStateData();

    /// <summary>
    /// True while a leftover-special merge or a leftover-move conversion runs, and set false only
    /// in that path's last scheduled callback.
    /// </summary>
    public bool merging = false;

    private bool _horizontalLeftMerging;
    private bool _horizontalRightMerging;

    /// <summary>
    /// Ground columns that every settle step walks to run DropEvaluate; UpdateColumnList replaces
    /// the list's contents.
    /// </summary>
    private List<Column> _columns;

    /// <summary>
    /// Set by DoubleSpecialMerge just before UpdateTileDoubleSpecialMatchType reads them.
    /// </summary>
    private Tile _sourceTile, _switchTile;

    private DoubleSpecialMatchBase _doubleSpecialMatch;

    /// <summary>
    /// Base scores read from config in the constructor; each one goes through GetComboScore before
    /// it is added, so the amount added depends on the manager's combo state.
    /// </summary>
    private int _matchThreeScore;
    private int _matchFourScore;
    private int _matchTScore;
    private int _matchFiveScore;

    private ConditionConfig _conditionConfig;

    //the count number of tile element type.
    private int _tileElementTypeCount;

    /// <summary>
    /// Popup settings that each match clones; the MatchFour, MatchT and MatchFive paths then raise
    /// sizeFactor on their clone from 0.95 to 1.02.
    /// </summary>
    private FloatScoreData _scoreTemplate;
    public ShowScore showScore;

    /// <summary>
    /// WaitForDestroyToBeDone keeps returning false while this holds any container, until the time
    /// limit clears it; the three, four and T paths empty it on entry.
    /// </summary>
    public List<TileContainerBase> containersToBeProcessed = new List<TileContainerBase>();

    /// <summary>
    /// Shared state for a five-swap: the source tile and every swept tile get this same object in
    /// Destruct, and its targetPosition is where each sweep effect starts.
    /// </summary>
    private TileStateData _unspawnFiveData;

    private UntilTaskPredicate _waitForDestroyFiveDele;

    private UntilTaskPredicate _waitForLeftOverDele;

    /// <summary>
    /// Leftover moves still to spend; it is clamped to the pool size and lowered once per step. For
    /// example, 7 moves with 4 eligible tiles becomes 4, and the steps report 3, 2, 1, 0.
    /// </summary>
    private int _count = 0;

    private UntilTaskPredicate _waitForBombedDele; 

    public List<Column> columns { get { return _columns; } }

    /// <summary>
    /// Distinct tiles of the last three, four, T/L or five match; the tile chosen for conversion is
    /// removed from the result before this is filled, so it never appears here.
    /// </summary>
    public List<Tile> currentMatchedTiles = new List<Tile>();


    /// <summary>
    /// Needs TileGameManager.Instance and ConfigContext.Instance to exist already. It subscribes
    /// OnUpdate so cleanupCountUp can advance, and it builds the predicate delegates once so every
    /// later WaitUntil reuses them.
    /// </summary>
    public TileMerge()
    {
        _columns = new List<Column>();
        tilesToBeDestroied = new List<TileBehaviour>();
        convertedTiles = new Queue<TileBehaviour>();
        showScore = new ShowScore();
        TileGameManager.Instance.OnUpdate += OnUpdate;
        _waitForDestroyToBeDoneDele = new UntilTaskPredicate(WaitForDestroyToBeDone);
        _waitForDestroyFiveDele = new UntilTaskPredicate(WaitForDestroyFive);
        _waitForLeftOverDele = new UntilTaskPredicate(WaitForDestroyLeftOver);
        _waitForBombedDele = new UntilTaskPredicate(WaitForDestroyBomb);
        _waitForFramesDele = new UntilTaskPredicate(WaitForFrames);
        _scoreTemplate = new FloatScoreData();
        _scoreTemplate.sizeFactor = 0.95f;
        _scoreTemplate.floatSpeed = 0.5f;
        _scoreTemplate.fadeInTime = 0.15f;
        _scoreTemplate.displayTime = 0.7f;
        _scoreTemplate.fadeOutTime = 0.25f;
        currentMatchedTiles = new List<Tile>();
        _matchThreeScore = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
        _matchFourScore = ConfigContext.Instance.configFiles.scorePoint.matchSpecial;
        _matchTScore = ConfigContext.Instance.configFiles.scorePoint.matchT;
        _matchFiveScore = ConfigContext.Instance.configFiles.scorePoint.matchFive;
    }

    /// <summary>
    /// Picks the merge routine from the match type. MatchL and MatchT share MatchT, so an L shape
    /// also yields a T special, and NoMatch only logs an error, leaving destroyingCount unchanged.
    /// </summary>
    public void MergeMatch(TileMatchResult result)
    {
        switch (result.matchType)
        {
            case TileMatchType.MatchFive:
                MatchFive(result);
                break;
            case TileMatchType.MatchFour:
                MatchFour(result);
                break;
            case TileMatchType.MatchL:
                MatchT(result);
                break;
            case TileMatchType.MatchT:
                MatchT(result);
                break;
            case TileMatchType.MatchThree:
                MatchThree(result);
                break;
            case TileMatchType.NoMatch:
                Debug.LogError("there is no match!");
                break;
        }
    }

    /// <summary>
    /// Settles the board without destroying anything, for example after some other code has changed
    /// columns.
    /// </summary>
    public void CheckDrop()
    {
        CheckDropRoutine();
    }

    /// <summary>
    /// Unlike the merge paths, this only runs DropEvaluate on columns flagged changed, and it waits
    /// on WaitForDestroyToBeDone straight away with no frame delay first. Resetting cleanupCountUp
    /// restarts the 120-update limit for this wait.
    /// </summary>
    private void CheckDropRoutine()
    {
        TileGameManager.Instance.destroyingCount++;
        watchCleanup = true;
        cleanupCountUp = 0;        
        ScheduledTaskManager.main.WaitUntil(_waitForDestroyToBeDoneDele).Then(() =>
        {
            watchCleanup = false;            
            foreach (Column column in _columns)
            {
                if (column.changed)
                {
                    column.DropEvaluate();
                    column.changed = false;
                }
            }
            TileGameManager.Instance.destroyingCount--;            
            TileGameManager.Instance.MergePostCheck();
        });
    }

    /// <summary>
    /// Coroutine form of the settle step: it polls TileGameManager.Instance.destroying once per
    /// frame, waits another 0.05 s and evaluates only the changed columns. It neither changes
    /// destroyingCount nor calls MergePostCheck, so the caller must follow up.
    /// </summary>
    public IEnumerator SwappingCheckDrop()
    {
        while (TileGameManager.Instance.destroying)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.05f);
        foreach (Column column in _columns)
        {
            if (column.changed)
            {
                column.DropEvaluate();
                column.changed = false;
            }
        }
    }

    private void MatchThree(TileMatchResult result)
    {
        // Clearing both lists first drops whatever the previous merge left in them, so the
        // predicate waits only on this match's tiles.
        currentMatchedTiles.Clear();
        TileGameManager.Instance.destroyingCount++;
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchNormal"));
        tilesToBeDestroied.Clear();
        containersToBeProcessed.Clear();
        // Matched tiles can repeat when rows cross, so each tile goes into the wait list and the
        // matched list only once.
        foreach (Tile t in result.matchedTiles)
        {
            if (!tilesToBeDestroied.Contains(t))
            {
                tilesToBeDestroied.Add(t);
            }
            if (!currentMatchedTiles.Contains(t))
            {
                currentMatchedTiles.Add(t);
            }
        }

        // The popup shows this combo-adjusted score plus the extra scores collected below. For
        // example, comboScore 60 with tile extras 0, 20 and 0 shows "+80".
        int comboScore = TileGameManager.Instance.GetComboScore(_matchThreeScore);

        TileGameManager.Instance.IncreaseScoreCount(comboScore);

        // A score of 0 on the state given to each Destruct, so the per-tile part of the popup
        // comes only from extraScore.
        TileStateData data = new TileStateData();
        data.score = 0;

        FloatScoreData floatScoreData = new FloatScoreData();
        floatScoreData = _scoreTemplate.Clone();
        Vector3 position = GetMeanVector3(result.matchedTiles);
        floatScoreData.position = position;       

        int floatScore = 0;

        foreach (Tile t in result.matchedTiles)
        {
            // Skips tiles already being destroyed by another effect, so none is destructed twice
            // or has its extraScore counted twice. extraScore is reset after it is read so a later
            // Destruct cannot count it again.
            if (!t.currentTile.TestDestroyState())
            {
                t.Destruct(data);
                floatScore += t.extraScore;
                t.extraScore = 0;
            }
        }       

        floatScoreData.content = "+" + (comboScore + floatScore).ToString();

        // Anchors the popup to the first matched tile, so result.matchedTiles must not be empty
        // here.
        floatScoreData.tile = result.matchedTiles[0];

        showScore.Show(floatScoreData);

        // Restarts the time limit that WaitForDestroyToBeDone checks; OnUpdate only counts while
        // watchCleanup is true.
        watchCleanup = true;
        cleanupCountUp = 0;
        // Three frames pass before the predicate is first polled, then one more once it passes.
        // Only then is every column evaluated, changed or not, and destroyingCount lowered before
        // MergePostCheck.
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            ScheduledTaskManager.main.WaitUntil(_waitForDestroyToBeDoneDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(1).Then(() =>
                {
                    watchCleanup = false;
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.MergePostCheck();
                });
            });
        });
    }

    private void MatchFour(TileMatchResult result)
    { 
        TileGameManager.Instance.destroyingCount++;
        currentMatchedTiles.Clear();        
        tilesToBeDestroied.Clear();
        containersToBeProcessed.Clear();

        //the tile that needs conversion is booked so that the counting of the special tile is more accurate
        Tile tileToBeConverted = result.matchedTiles[result.convertTileIndex] as Tile;
        tileToBeConverted.isBookedForConvert = true;
        // Removing the converted tile keeps it out of the destroy list, the popup's mean position
        // and the extraScore total, so it survives as the new special.
        result.matchedTiles.Remove(tileToBeConverted);

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchFour"));

        // A player swap makes the converted tile's move direction choose the stripe orientation. A
        // cascade match picks horizontal or vertical by coin flip.
        if (result.manuallyMoved)
        {
            if (tileToBeConverted.moveDirection == MoveDirectionEnum.Horizontal)
            {
                tileToBeConverted.ConvertToSpecialHorizon();
            }
            else
            {
                tileToBeConverted.ConvertToSpecialVertical();
            }
        }
        else
        {
            if (GetRandomBool())
            {
                tileToBeConverted.ConvertToSpecialHorizon();
            }
            else
            {
                tileToBeConverted.ConvertToSpecialVertical();
            }
        }

        foreach (Tile t in result.matchedTiles)
        {
            if (!tilesToBeDestroied.Contains(t))
            {
                tilesToBeDestroied.Add(t);
            }
            if (!currentMatchedTiles.Contains(t))
            {
                currentMatchedTiles.Add(t);
            }
        }


        int comboScore = TileGameManager.Instance.GetComboScore(_matchFourScore);
        TileGameManager.Instance.IncreaseScoreCount(comboScore);

        TileStateData data = new TileStateData();
        data.score = 0;

        FloatScoreData floatScoreData = new FloatScoreData();
        floatScoreData = _scoreTemplate.Clone();
        Vector3 position = GetMeanVector3(result.matchedTiles);
        floatScoreData.position = position;

        int floatScore = 0;
        foreach (Tile t in result.matchedTiles)
        {
            if (!t.currentTile.TestDestroyState())
            {
                t.Destruct(data);
                floatScore += t.extraScore;
                t.extraScore = 0;
            }
        }

        floatScoreData.content = "+" + (comboScore + floatScore).ToString();
        floatScoreData.sizeFactor = 1.02f;

        // With the converted tile already removed, a four-match needs at least one other tile left
        // for this index.
        floatScoreData.tile = result.matchedTiles[0];

        showScore.Show(floatScoreData);

        watchCleanup = true;
        cleanupCountUp = 0;
        ScheduledTaskManager.main.WaitForFrame(3).Then(() => 
        {
            ScheduledTaskManager.main.WaitUntil(_waitForDestroyToBeDoneDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(1).Then(()=> 
                {
                    watchCleanup = false;
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    // The booking stays on until the columns have dropped, so the converted tile
                    // is not counted as an ordinary tile while the board settles.
                    tileToBeConverted.isBookedForConvert = false;
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.MergePostCheck();
                });               
            });
        });
    }

    private void MatchT(TileMatchResult result)
    {
        TileGameManager.Instance.destroyingCount++;
        currentMatchedTiles.Clear();
        tilesToBeDestroied.Clear();
        containersToBeProcessed.Clear();
        Tile tileToBeConverted = result.matchedTiles[result.convertTileIndex] as Tile;
        tileToBeConverted.isBookedForConvert = true;
        result.matchedTiles.Remove(tileToBeConverted);
        // The converted tile becomes a T special whether the match was a T or an L.
        tileToBeConverted.ConvertToT();
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchT"));
        foreach (Tile t in result.matchedTiles)
        {
            if (!tilesToBeDestroied.Contains(t))
            {
                tilesToBeDestroied.Add(t);
            }
            if (!currentMatchedTiles.Contains(t))
            {
                currentMatchedTiles.Add(t);
            }
        }

        int comboScore = TileGameManager.Instance.GetComboScore(_matchTScore);
        TileGameManager.Instance.IncreaseScoreCount(comboScore);

        TileStateData data = new TileStateData();
        data.score = 0;

        FloatScoreData floatScoreData = new FloatScoreData();
        floatScoreData = _scoreTemplate.Clone();
        Vector3 position = GetMeanVector3(result.matchedTiles);
        floatScoreData.position = position;

        int floatScore = 0;
        foreach (Tile t in result.matchedTiles)
        {
            if (!t.currentTile.TestDestroyState())
            {
                t.Destruct(data);
                floatScore += t.extraScore;
                t.extraScore = 0;
            }
        }

        floatScoreData.content = "+" + (comboScore + floatScore).ToString();
        floatScoreData.sizeFactor = 1.02f;

        floatScoreData.tile = result.matchedTiles[0];

        showScore.Show(floatScoreData);

        watchCleanup = true;
        cleanupCountUp = 0;
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            ScheduledTaskManager.main.WaitUntil(_waitForDestroyToBeDoneDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(1).Then(()=> 
                {
                    watchCleanup = false;
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    tileToBeConverted.isBookedForConvert = false;
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.MergePostCheck();
                });                
            });
        });
    }

    private int _framesToBeWaited = 0;

    private UntilTaskPredicate _waitForFramesDele;

    /// <summary>
    /// Follows MatchFour's shape with a five special. It does not clear containersToBeProcessed,
    /// and it waits five frames instead of one once the predicate passes.
    /// </summary>
    private void MatchFive(TileMatchResult result)
    {       
        TileGameManager.Instance.destroyingCount++;
        currentMatchedTiles.Clear();        
        tilesToBeDestroied.Clear();
        int comboScore = TileGameManager.Instance.GetComboScore(_matchFiveScore);
        TileGameManager.Instance.IncreaseScoreCount(comboScore);

        TileStateData data = new TileStateData();
        data.score = 0;
        // As in the other paths, the converted tile leaves result.matchedTiles before the destroy
        // loop, so only the other tiles are destructed.
        Tile tileToBeConverted = result.matchedTiles[result.convertTileIndex] as Tile;
        tileToBeConverted.isBookedForConvert = true;
        result.matchedTiles.Remove(tileToBeConverted);
        tileToBeConverted.ConvertToFive();
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchFive"));
        foreach (Tile t in result.matchedTiles)
        {
            if (!tilesToBeDestroied.Contains(t))
            {
                tilesToBeDestroied.Add(t);
            }
            if (!currentMatchedTiles.Contains(t))
            {
                currentMatchedTiles.Add(t);
            }
        }

        FloatScoreData floatScoreData = new FloatScoreData();
		floatScoreData = _scoreTemplate.Clone();
		Vector3 position = GetMeanVector3(result.matchedTiles);
		floatScoreData.position = position;

        int floatScore = 0;
        foreach (Tile t in result.matchedTiles)
        {
            if (!t.currentTile.TestDestroyState())
            {
                floatScore += t.extraScore;
                t.Destruct(data);
                t.extraScore = 0;
            }
        }

        floatScoreData.content = "+" + (comboScore + floatScore).ToString();
        floatScoreData.sizeFactor = 1.02f;

        floatScoreData.tile = result.matchedTiles[0];

        showScore.Show(floatScoreData);

        watchCleanup = true;
        cleanupCountUp = 0;
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            ScheduledTaskManager.main.WaitUntil(_waitForDestroyToBeDoneDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(5).Then(()=> 
                {
                    watchCleanup = false;
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    tileToBeConverted.isBookedForConvert = false;
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.MergePostCheck();
                });               
            });
        });
    }

    /// <summary>
    /// Combines two swapped special tiles. Both go into tilesToBeDestroied so the settle wait
    /// covers them, but only the source tile's DoubleSpecialMerge is called with the state.
    /// </summary>
    public void DoubleSpecialMerge(TileStateData data)
    {
        TileGameManager.Instance.destroyingCount++;
        _sourceTile = data.sourceTile as Tile;

        _switchTile = data.switchTile as Tile;

        // The pair must be classified before the source tile acts, because that step writes
        // doubleSpecialType on both tiles.
        UpdateTileDoubleSpecialMatchType();

        tilesToBeDestroied.Clear();
        tilesToBeDestroied.Add(_sourceTile);
        tilesToBeDestroied.Add(_switchTile);

        _sourceTile.DoubleSpecialMerge(data);
        watchCleanup = true;
        cleanupCountUp = 0;
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            ScheduledTaskManager.main.WaitUntil(_waitForDestroyToBeDoneDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(1).Then(()=> 
                {
                    watchCleanup = false;
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.MergePostCheck();
                });               
            });
        });
    }

    /// <summary>
    /// The lookup is symmetric in the two tiles. Stripe with stripe gives StripeMatch, stripe with
    /// T gives CombinationCrossMatch and T with T gives DoubleTCrossMatch. Super or MatchFive with
    /// a stripe or T gives ConvertSameColorToSpecialMatch, and two of Super or MatchFive give
    /// ClearScreenMatch. Any other pair leaves doubleSpecialType as it was.
    /// </summary>
    private void UpdateTileDoubleSpecialMatchType()
    {
        if (_sourceTile.tileType == TileTypeEnum.SpecialHorizon || _sourceTile.tileType == TileTypeEnum.SpecialVertical)
        {
            if (_switchTile.tileType == TileTypeEnum.SpecialHorizon || _switchTile.tileType == TileTypeEnum.SpecialVertical)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.StripeMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.StripeMatch;
            }
            else if (_switchTile.tileType == TileTypeEnum.MatchT)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
            }
            else if (_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
            }
        }
        else if (_sourceTile.tileType == TileTypeEnum.MatchT)
        {
            if (_switchTile.tileType == TileTypeEnum.SpecialHorizon || _switchTile.tileType == TileTypeEnum.SpecialVertical)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.CombinationCrossMatch;
            }
            else if (_switchTile.tileType == TileTypeEnum.MatchT)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.DoubleTCrossMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.DoubleTCrossMatch;
            }
            else if (_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
            }
        }
        else if (_sourceTile.tileType == TileTypeEnum.Super || _sourceTile.tileType == TileTypeEnum.MatchFive)
        {
            if (_switchTile.tileType == TileTypeEnum.SpecialHorizon || _switchTile.tileType == TileTypeEnum.SpecialVertical)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
            }
            else if (_switchTile.tileType == TileTypeEnum.MatchT)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.ConvertSameColorToSpecialMatch;
            }
            else if (_switchTile.tileType == TileTypeEnum.Super || _switchTile.tileType == TileTypeEnum.MatchFive)
            {
                _sourceTile.doubleSpecialType = DoubleSpecialEnum.ClearScreenMatch;
                _switchTile.doubleSpecialType = DoubleSpecialEnum.ClearScreenMatch;
            }       
        }
    }

    /// <summary>
    /// Swapping a five special onto a tile destroys every eligible tile of the swapped tile's
    /// colour, one at a time, starting from the five's position.
    /// </summary>
    public void MergeFive(TileBehaviour sourceTile, TileBehaviour switchTile)
    {        
        TileGameManager.Instance.destroyingCount++;
		_unspawnFiveData = new TileStateData();
		_unspawnFiveData.sourceTile = sourceTile;
		_unspawnFiveData.switchTile = switchTile;

		_unspawnFiveData.targetPosition = sourceTile.GetPosition();

		// The five-swap is scored as a normal match through the combo, and that score is stored on
		// the shared state that every swept tile's Destruct receives.
		int comboScore = TileGameManager.Instance.GetComboScore(ConfigContext.Instance.configFiles.scorePoint.matchNormal);
		_unspawnFiveData.score = comboScore;

        tilesToBeDestroiedByFive.Clear();
        tilesToBeDestroiedByFiveQueue.Clear();
        // tilesToBeDestroied is emptied and not refilled here, so WaitForDestroyFive finds no
        // destroying tiles in it and depends only on the sweep queue.
        tilesToBeDestroied.Clear();

        // Eligible tiles are active tiles of switchTile's element type that are not already being
        // destroyed. Items, spider webs, other fives, quicksand, and newly spawned or newly
        // converted tiles are left out.
        foreach (Tile t in TileGameManager.Instance.activeTiles)
        {
            if (t.gameObject.activeSelf 
                && !t.currentTile.TestDestroyState()
                && t.tileType != TileTypeEnum.Item
                && t.tileType != TileTypeEnum.SpiderWeb
                && t.tileType != TileTypeEnum.MatchFive
                && t.tileType != TileTypeEnum.QuickSand
                && !t.newlySpawned
                && !t.newlyConverted
                && switchTile.tileElementType == t.tileElementType)
            {
                tilesToBeDestroiedByFive.Add(t);
                tilesToBeDestroiedByFiveQueue.Enqueue(t);
            }
        }

        sourceTile.manuallyMerged = true;

        // The effect receives how many tiles the sweep will hit.
        EffectLibrary.GetInstance().PlayFiveRotate(sourceTile.GetPosition(), tilesToBeDestroiedByFiveQueue.Count);

        // The five itself is destructed first, with the same shared state the sweep tiles get.
        sourceTile.Destruct(_unspawnFiveData);

		DestroyTilesFive();

		// This wait has no cleanupCountUp limit, since WaitForDestroyFive ignores it; the final
		// drop runs only after the sweep queue has emptied and ten more frames have passed.
		ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
		{
			ScheduledTaskManager.main.WaitUntil(_waitForDestroyFiveDele).Then(() =>
			{
                ScheduledTaskManager.main.WaitForFrame(10).Then(()=> 
                {
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.MergePostCheck();
                });								
			});
		});
    }

    /// <summary>
    /// Each call schedules one step three frames later; a step takes one tile, destructs it if it
    /// is still alive, and schedules the next. For example, four queued tiles are hit at frames 3,
    /// 6, 9 and 12, and the check at frame 15 finds the queue empty and schedules nothing more.
    /// </summary>
    private void DestroyTilesFive()
    {
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            if (tilesToBeDestroiedByFiveQueue.Count > 0)
            {                
                Tile t = tilesToBeDestroiedByFiveQueue.Dequeue();
                // A queued tile may already have been destroyed by a cascade since it was picked;
                // it is then dropped from the queue without an effect.
                if (t.currentTile != null && !t.currentTile.TestDestroyState())
                {
                    t.speciallyDestroied = true;
                    EffectLibrary.GetInstance().PlayFive2(_unspawnFiveData.targetPosition, t.GetPosition());                    
                    t.Destruct(_unspawnFiveData);                    
                }                
                DestroyTilesFive();
            }
        });
    }

    /// <summary>
    /// Done only when no tile in tilesToBeDestroied is still destroying and the sweep queue is
    /// empty.
    /// </summary>
    private bool WaitForDestroyFive(float elapse)
    {
        bool result = true;
        bool waitresult = true;
        bool waitResult2 = true;
        
        foreach (Tile t in tilesToBeDestroied)
        {            
            if (t.destroying)
            {
                waitresult = false;
                break;
            }
        }
        
        if (tilesToBeDestroiedByFiveQueue.Count > 0)
        {
            waitResult2 = false;
        }

        if (!waitresult || !waitResult2)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Sets off every special tile left on the board, one at a time. It raises destroyingCount and
    /// both merging flags, and all three are cleared in the last callback.
    /// </summary>
    public void MergeLeftoverSpecial()
    {
        TileGameManager.Instance.destroyingCount++;
        TileGameManager.Instance.leftOverMerging = true;
        merging = true;
        tilesToBeDestroied.Clear();

        foreach (Tile t in TileGameManager.Instance.activeTiles)
        {
            // Tiles are picked by type alone; whether each is still alive is checked only when
            // DestroyLeftOverTiles reaches it.
            if (t.tileType == TileTypeEnum.MatchFive || 
                t.tileType == TileTypeEnum.MatchT ||
                t.tileType == TileTypeEnum.SpecialHorizon ||
                t.tileType == TileTypeEnum.SpecialVertical)
            {
                if (!tilesToBeDestroied.Contains(t))
                {
                    tilesToBeDestroied.Add(t);
                }
                if (!leftOverTilesQueue.Contains(t))
                {
                    leftOverTilesQueue.Enqueue(t);
                }
            }
        }

        DestroyLeftOverTiles();

        // Waits three frames, then for WaitForDestroyLeftOver, then three more frames, before
        // dropping the columns and clearing the flags.
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            ScheduledTaskManager.main.WaitUntil(_waitForLeftOverDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(3).Then(()=> 
                {
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    TileGameManager.Instance.destroyingCount--;
                    TileGameManager.Instance.leftOverMerging = false;
                    TileGameManager.Instance.MergePostCheck();
                    merging = false;
                });				
            });
        });
    }

    /// <summary>
    /// Steps one queued special every three frames. A tile that is already gone is skipped without
    /// destructing, and the chain moves on to the next one.
    /// </summary>
    private void DestroyLeftOverTiles()
    {
        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            if (leftOverTilesQueue.Count > 0)
            {
                Tile t = leftOverTilesQueue.Dequeue();
                if (t != null)
                {
                    if (t.currentTile != null && !t.currentTile.TestDestroyState())
                    {                        
                        // A five special needs a colour target, so random active tiles are drawn
                        // until one has an element type other than None, and that tile becomes the
                        // sourceTile for the five's Destruct.
                        if (t.tileType == TileTypeEnum.MatchFive)
                        {
                            int index = 0;
                            Tile tile = null;
                            while (tile == null || tile.tileElementType == TileElementTypeEnum.None)
                            {
                                index = UnityEngine.Random.Range(0, TileGameManager.Instance.activeTiles.Count);
                                tile = TileGameManager.Instance.activeTiles[index];
                            }
                            TileStateData data = new TileStateData();
                            data.sourceTile = tile;
                            t.Destruct(data);
                        }
                        else
                        {    
                            t.Destruct();
                        }
                        DestroyLeftOverTiles();
                    }
                    else
                    {
                        DestroyLeftOverTiles();
                    }
                }                
            }
        });        
    }

    /// <summary>
    /// Same test as WaitForDestroyFive, but the queue checked is leftOverTilesQueue.
    /// </summary>
    private bool WaitForDestroyLeftOver(float elapse)
    {
        bool result = true;
        bool waitresult = true;
        bool waitResult2 = true;
        
        foreach (Tile t in tilesToBeDestroied)
        {            
            if (t.destroying)
            {
                waitresult = false;
                break;
            }
        }
        
        if (leftOverTilesQueue.Count > 0)
        {
            waitResult2 = false;
        }

        if (!waitresult || !waitResult2)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Spends the remaining moves by destroying that many random ordinary tiles, one every five
    /// frames. It sets merging and leftOverMerging but never changes destroyingCount.
    /// </summary>
    public void ConvertLeftMoveToBomb(int movesLeft)
    {
        merging = true;
        _count = movesLeft;
        TileGameManager.Instance.leftOverMerging = true;
        _tilesLeftPool.Clear();

        // The pool holds active tiles that are not destroying, sliding or dropping, sit in an
        // uncaged container, and are Normal, DiscolourTile, TimeBomb or TimeBonus.
        foreach (Tile t in TileGameManager.Instance.activeTiles)
        {
            if (t.currentTile.TestDestroyState() || t.currentTile.TestSlideState() || t.currentTile.TestDropState())
            {
                continue;
            }

            TileContainerBase container = t.GetCurrentContainer();
            if (container != null && container.isCaged == false)
            {
                if (t.tileType == TileTypeEnum.Normal || 
                    t.tileType == TileTypeEnum.DiscolourTile ||
                    t.tileType == TileTypeEnum.TimeBomb ||
                    t.tileType == TileTypeEnum.TimeBonus)
                {
                    if (!_tilesLeftPool.Contains(t))
                    {
                        _tilesLeftPool.Add(t);
                    }
                }
            }            
        }

        // There can be no more moves than candidates: 7 moves and 4 candidates gives 4 steps, and
        // 0 candidates gives 0 steps, so the queue stays empty and the wait passes at once.
        if (_count >= _tilesLeftPool.Count)
        {
            _count = _tilesLeftPool.Count;
        }

        _randomNumList.Clear();

        // Draws distinct indices by retrying on repeats. Because _count is at most the pool size,
        // a free index always exists; when _count equals the pool size the result is a random
        // ordering of the whole pool.
        for (int i = 0; i < _count; i++)
        {
            int randomNum = UnityEngine.Random.Range(0, _tilesLeftPool.Count);
            while (HasInt(randomNum, _randomNumList))
            {
                randomNum = UnityEngine.Random.Range(0, _tilesLeftPool.Count);
            }
            _randomNumList.Enqueue(randomNum);
        }

        DestroyBombedTiles();

        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            ScheduledTaskManager.main.WaitUntil(_waitForBombedDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(3).Then(()=> 
                {
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    
                    merging = false;
                    TileGameManager.Instance.leftOverMerging = false;
                    TileGameManager.Instance.MergePostCheck();
                });				
            });
        });
    }

    /// <summary>
    /// Each step waits five frames, lowers _count and passes the new value to
    /// DecreaeLeftOverMoveCount. It then destructs the next picked tile with the configured
    /// per-tile score and schedules the following step. Since the queue is checked before
    /// scheduling, nothing is scheduled once it is empty.
    /// </summary>
    private void DestroyBombedTiles()
    {
        if (_randomNumList.Count > 0)
        {      
            ScheduledTaskManager.main.WaitForFrame(5).Then(() =>
            {      
                _count--;
                TileGameManager.Instance.DecreaeLeftOverMoveCount(_count);
                int i = _randomNumList.Dequeue();
                Tile t = _tilesLeftPool[i] as Tile;
                
                _tmpData.sourceTile = t;
                _tmpData.score = ConfigContext.Instance.configFiles.scorePoint.destroyLeftMoveTile;

                Vector3 destroyPos = t.GetPosition();

                destroyPos = new Vector3(destroyPos.x, destroyPos.y, -1f);

                t.speciallyDestroied = true;
                
                EffectLibrary.GetInstance().PlayFlashEffect(t.GetPosition());
                
                t.Destruct(_tmpData);              
                DestroyBombedTiles();
            });
        }
    }

    /// <summary>
    /// Builds the same pool and random picks as ConvertLeftMoveToBomb, but hands each tile to
    /// OnLeftConvertEvent instead of destructing it.
    /// </summary>
    public void ConvertLeftMoveToSpecial(int movesLeft)
    {
        merging = true;
        _count = movesLeft;
        TileGameManager.Instance.leftOverMerging = true;
        _tilesLeftPool.Clear();

        foreach (Tile t in TileGameManager.Instance.activeTiles)
        {
            if (t.currentTile.TestDestroyState() || t.currentTile.TestSlideState() || t.currentTile.TestDropState())
            {
                continue;
            }

            TileContainerBase container = t.GetCurrentContainer();
            if (container != null && container.isCaged == false)
            {
                if (t.tileType == TileTypeEnum.Normal || 
                    t.tileType == TileTypeEnum.DiscolourTile ||
                    t.tileType == TileTypeEnum.TimeBomb ||
                    t.tileType == TileTypeEnum.TimeBonus)
                {
                    if (!_tilesLeftPool.Contains(t))
                    {
                        _tilesLeftPool.Add(t);
                    }
                }
            }            
        }

        if (_count >= _tilesLeftPool.Count)
        {
            _count = _tilesLeftPool.Count;
        }

        _randomNumList.Clear();

        for (int i = 0; i < _count; i++)
        {
            int randomNum = UnityEngine.Random.Range(0, _tilesLeftPool.Count);
            while (HasInt(randomNum, _randomNumList))
            {
                randomNum = UnityEngine.Random.Range(0, _tilesLeftPool.Count);
            }
            _randomNumList.Enqueue(randomNum);
        }

        PlayLeftEffect();

        ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
        {
            // WaitForDestroyBomb only checks that every index has been used, so this step waits
            // for every tile to be announced, not for anything the subscribers start.
            ScheduledTaskManager.main.WaitUntil(_waitForBombedDele).Then(() =>
            {
                ScheduledTaskManager.main.WaitForFrame(3).Then(()=> 
                {
                    foreach (Column column in _columns)
                    {
                        column.DropEvaluate();
                        column.changed = false;
                    }
                    merging = false;
                    TileGameManager.Instance.leftOverMerging = false;
                    TileGameManager.Instance.MergePostCheck();
                });				
            });
        });
    }

    /// <summary>
    /// The first tile is announced at once and each later one three frames after the one before.
    /// _count and the reported move count go down by one per tile.
    /// </summary>
    private void PlayLeftEffect()
    {
        if (_randomNumList.Count > 0)
        {   
            _count--;
            TileGameManager.Instance.DecreaeLeftOverMoveCount(_count);
            int i = _randomNumList.Dequeue();
            
            Tile t = _tilesLeftPool[i] as Tile;
            
            // With no subscriber the tiles are still taken from the queue and the move count still
            // drops, but no tile changes.
            if (OnLeftConvertEvent != null)
            {
                OnLeftConvertEvent(t);
            }

            ScheduledTaskManager.main.WaitForFrame(3).Then(() =>
            {
                PlayLeftEffect();
            });
        }        
    }

    /// <summary>
    /// Done once every picked index has been taken from _randomNumList; both leftover-move paths
    /// use it.
    /// </summary>
    private bool WaitForDestroyBomb(float elapse)
    {
        if (_randomNumList.Count > 0)
        {
            return false;
        }
        return true;
    }    

    /// <summary>
    /// Linear scan over the whole queue; used only to reject repeat draws, which the pool sizes
    /// involved keep cheap.
    /// </summary>
    private bool HasInt(int randomNum, Queue<int> randomNumList)
    {
        bool hasInt = false;
        foreach (int i in randomNumList)
        {
            if (i == randomNum)
            {
                hasInt = true;
            }
        }
        return hasInt;
    }

    /// <summary>
    /// A null or empty container list leaves the current columns as they are. Otherwise the list is
    /// rebuilt from Ground containers that carry a Column component, with each column kept once.
    /// </summary>
    public void UpdateColumnList(List<TileContainerBase> currentContainers)
    {
        if (currentContainers != null && currentContainers.Count > 0)
        {
            _columns.Clear();            
            
            foreach (TileContainerBase item in currentContainers)
            {
                if (item.containerType == TileContainerTypeEnum.Ground)
                {
                    Column column = item.GetComponent<Column>();
                    if (column != null && !_columns.Contains(column))
                    {
                        _columns.Add(column);
                    }                    
                }
            }

        }
    }

    /// <summary>
    /// Returns false at the first tile in tilesToBeDestroied that is still destroying, or while any
    /// container is pending. Once cleanupCountUp passes 120 (the 121st counted update), it clears
    /// the list that is holding it back and reports done, so a tile that never finishes cannot
    /// stall the merge forever.
    /// </summary>
    private bool WaitForDestroyToBeDone(float elapse)
    {
        if (tilesToBeDestroied.Count > 0)
        {
            foreach (Tile tile in tilesToBeDestroied)
            {
                if (tile.destroying)
                {
                    if (cleanupCountUp > 120)
                    {
                        tilesToBeDestroied.Clear();
                        return true;
                    }
                    return false;
                }
            }
        }

        if (containersToBeProcessed.Count > 0)
        {
            if (cleanupCountUp > 120)
            {
                containersToBeProcessed.Clear();
                return true;
            }
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Set by each path that waits on WaitForDestroyToBeDone and cleared in its final callback, so
    /// updates are only counted during those waits.
    /// </summary>
    private bool watchCleanup = false;
    
    private int cleanupCountUp = 0;

    
    /// <summary>
    /// Runs every manager update, via the subscription made in the constructor.
    /// </summary>
    private void OnUpdate()
    {
        if (watchCleanup)
        {
            cleanupCountUp++;
        }
    }

    private UntilTaskPredicate _waitForDestroyToBeDoneDele;

    /// <summary>
    /// Done once _framesToBeWaited has been counted down to zero by OnLateUpdate.
    /// </summary>
    private bool WaitForFrames(float elapse)
    {
        if (_framesToBeWaited > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Public so the owner can call it once per late update; the count stops at zero.
    /// </summary>
    public void OnLateUpdate()
    {
        if (_framesToBeWaited > 0)
        {
            _framesToBeWaited--;
        }
    }

    /// <summary>
    /// Averages the tiles' world positions. For example, (0,0,0), (1,0,0) and (2,0,0) give (1,0,0),
    /// and an empty list gives Vector3.zero. Each element is cast to Tile in the foreach, so an
    /// element of another TileBehaviour type throws InvalidCastException.
    /// </summary>
    private Vector3 GetMeanVector3(List<TileBehaviour> tiles)
    {
        if (tiles.Count == 0)
        {
            return Vector3.zero;
        }
        List<Vector3> positions = new List<Vector3>();
        foreach (Tile t in tiles)
        {
            positions.Add(t.GetPosition());
        }

        float x = 0;
        float y = 0;
        float z = 0;
        foreach (Vector3 p in positions)
        {
            x += p.x;
            y += p.y;
            z += p.z;
        }
        return new Vector3(x / positions.Count, y / positions.Count, z / positions.Count);
    }

    /// <summary>
    /// Draws a float in 0 to 100 and returns true when it is above 50, which gives about even odds.
    /// </summary>
    private bool GetRandomBool()
    {
        return UnityEngine.Random.Range(0f, 100f) > 50 ? true : false;
    }
}
