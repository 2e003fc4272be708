using System.Collections.Generic;

/// <summary>
/// A level goal. In a scene's list each entry is one goal (conditionType and its value);
/// ConditionManager merges them into one object whose Test* methods compare the running counts
/// with the targets. The same shape carries the running counts (moves used, score, seconds).
/// </summary>
[System.Serializable]
public class WinConditionData
{
    public ConditionEnum conditionType;
    public int moves;
    public int scores;
    public int timeRemain;
    public int iceDestroiedCount;
    public int stoneDestroiedCount;
    public List<ItemCollectModel> itemList = new List<ItemCollectModel>();

    public bool IsScoreSimple;

    private int _movesUsed;
    private int _timeUsed;
    private int _scoreGot;
    private int _iceGot;
    private int _stoneGot;
    private List<ItemCollectModel> _collected = new List<ItemCollectModel>();

    public bool HasMoves
    {
        get { return _movesUsed < moves; }
    }

    public bool HasTimes
    {
        get { return _timeUsed < timeRemain; }
    }

    public bool IsAchieveScore
    {
        get { return _scoreGot >= scores; }
    }

    public bool IsAchieveIceDestroied
    {
        get { return _iceGot >= iceDestroiedCount; }
    }

    public bool IsAchieveStoneDestroied
    {
        get { return _stoneGot >= stoneDestroiedCount; }
    }

    /// <summary>
    /// Every collect target is met when the cleared count of its type reaches the target count.
    /// </summary>
    public bool IsAchieveItem
    {
        get
        {
            if (itemList == null)
            {
                return true;
            }
            foreach (ItemCollectModel target in itemList)
            {
                int got = 0;
                foreach (ItemCollectModel item in _collected)
                {
                    if (item.itemType == target.itemType)
                    {
                        got += item.itemCount;
                    }
                }
                if (got < target.itemCount)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// True when the score is the only goal: no collect, ice or stone target.
    /// </summary>
    public bool ScoreSimple()
    {
        return (itemList == null || itemList.Count == 0) && iceDestroiedCount <= 0 && stoneDestroiedCount <= 0;
    }

    /// <summary>
    /// current holds the moves used so far and the score.
    /// </summary>
    public void TestResult(WinConditionData current)
    {
        if (current == null)
        {
            return;
        }
        _movesUsed = current.moves;
        _scoreGot = current.scores;
    }

    /// <summary>
    /// time is the seconds counted so far.
    /// </summary>
    public void TestTimeResult(int time)
    {
        _timeUsed = time;
    }

    /// <summary>
    /// collectList holds what has been cleared so far, one entry per type.
    /// </summary>
    public void TestCollectResult(List<ItemCollectModel> collectList)
    {
        _collected.Clear();
        if (collectList == null)
        {
            return;
        }
        foreach (ItemCollectModel item in collectList)
        {
            ItemCollectModel copy = new ItemCollectModel();
            copy.itemType = item.itemType;
            copy.itemCount = item.itemCount;
            _collected.Add(copy);
        }
    }

    public void TestIceResult(int count)
    {
        _iceGot = count;
    }

    public void TestStoneResult(int count)
    {
        _stoneGot = count;
    }

    /// <summary>
    /// Clears values and running counts, so a reused object starts the next level afresh. The
    /// item list is replaced, not cleared, because it may be shared with a scene's goal list.
    /// </summary>
    public void ResetMe()
    {
        moves = 0;
        scores = 0;
        timeRemain = 0;
        iceDestroiedCount = 0;
        stoneDestroiedCount = 0;
        itemList = new List<ItemCollectModel>();
        _movesUsed = 0;
        _timeUsed = 0;
        _scoreGot = 0;
        _iceGot = 0;
        _stoneGot = 0;
        _collected.Clear();
        IsScoreSimple = false;
    }
}
