/*
 * A normal tile that changes colour after each finished move. On its first update it subscribes to
 * TileGameManager's move-finished event. Each event swaps the tile's element with a stored second
 * element, which is picked at random from the other colours the first time. After the swap it runs
 * a match check on its container so the new colour can clear at once. Destroying the tile,
 * converting it, or finding it is no longer a discolour tile unsubscribes it.
 */
using UnityEngine;

public class TileDiscolourTile : TileNormal
{
    private TileElementEnum nextTileElmentType = TileElementEnum.None;
    /// <summary>
    /// Move count of the last swap. It starts far below any real count so the first event swaps,
    /// and a repeat event within the same move is skipped.
    /// </summary>
    private float lastMoveTimes = -10000f;
    private bool isMoveFinishEnventAdded = false;
    private bool ignoreFirstTime = false;
    public TileDiscolourTile(Tile tile)
        : base(tile)
    {
    }

    public override void ResetWhenConvert()
    {
        base.ResetWhenConvert();
        TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinished;
    }

    public override void Refresh()
    {
        ParticleSystem existAni = _tile.GetComponentInChildren<ParticleSystem>();
        if(existAni)
        {
            ObjectPoolManager.Unspawn(existAni.transform);
        }
        _parObject = EffectLibrary.GetInstance().PlayDisColorEffect(_tile.GetPosition());
        // Effect objects are played at the tile and parented to it one frame later.
        SpawnDiscolourTile(_parObject);
    }

    private void SpawnDiscolourTile(GameObject par)
    {
        ScheduledTaskManager.main.WaitForFrame(1).Then(()=> {
            par.transform.parent = _tile.transform;
            Vector3 pos = _tile.transform.position;
            par.transform.localPosition = new Vector3(0, 0, pos.z-0.01f);
        });
    }

    private TileElementEnum RandomNextElementType()
    {
        // Builds the candidates 1 to tileElementCount, leaving out the current element. For
        // example, a count of 6 with current element 3 gives 1, 2, 4, 5 and 6.
        var list = new System.Collections.Generic.List<int>();
        
        for(int i = 1; i <= ConditionConfig.Instance.tileElementCount;i++)
        {
            if(i != (int)_tile.tileElementType)
            {
                list.Add(i);
            }
        }

        // The int form of Random.Range excludes the upper bound, which is exactly the valid index
        // range of the list.
        return (TileElementEnum)list[UnityEngine.Random.Range(0,list.Count)];
    }

    private void OnMoveFinished(int curMoves)
    {
        if(_tile.tileType != TileTypeEnum.DiscolourTile)
        {
            TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinished;
            return;
        }

        if(_tile.gameObject.activeSelf && lastMoveTimes != TileGameManager.Instance.currentMoveTimes)
        {
            if(nextTileElmentType == TileElementEnum.None)
            {
                nextTileElmentType = RandomNextElementType();
            }

            lastMoveTimes = TileGameManager.Instance.currentMoveTimes;
            TileElementEnum temp = _tile.tileElementType;
            // The stored and current elements are swapped, so the tile alternates between two
            // colours. Starting as Fire with Water stored, it becomes Water after one move and
            // Fire after the next.
            _tile.tileElementType = nextTileElmentType;
            _tile.SetEditorNormalTileItemType(_tile.tileElementType);
            nextTileElmentType = temp;
            CheckMatchAfterDiscolour();
            return;
        }
    }

    public override void Update()
    {
        if(!isMoveFinishEnventAdded)
        {
            isMoveFinishEnventAdded = true;
            TileGameManager.Instance.OnMoveFinishedEvent += OnMoveFinished;
            lastMoveTimes = -10000f;
        }

    }

    public override void GoDestroyState(object data)
    {
        if(stateMachine.currentState != destroyState)
        {
            TileGameManager.Instance.OnMoveFinishedEvent -= OnMoveFinished;
            nextTileElmentType = TileElementEnum.None;
            stateMachine.GoToState(destroyState, data);
            // Clearing the flag lets Update subscribe again if the object is reused.
            isMoveFinishEnventAdded = false;
            ignoreFirstTime = false;
        }
    }

    private void CheckMatchAfterDiscolour()
    {
        TileContainerBase targetTileContainerBase = _tile.GetCurrentContainer();
        TileMatchResult matchResult = TileGameManager.Instance.tileMatch.MatchMove(targetTileContainerBase);
        if (matchResult.matchType != TileMatchType.NoMatch)
        {
            TileGameManager.Instance.tileMerge.MergeMatch(matchResult);
        }
    }

}
