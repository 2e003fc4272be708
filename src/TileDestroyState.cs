/*
 * Destroys a tile in two passes. OnEnter does the bookkeeping, queues the tile for destruction,
 * marks it destroying and tells its container. The next OnLateUpdate then triggers spawning, marks
 * the container unfilled, hides the tile, adds combo score and counts, plays the destroy effect
 * and unspawns it. The _spawnTriggered flag makes that second pass run once per entry.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[System.Serializable]
public class TileDestroyState : TileBaseState
{
	
    public TileDestroyState()
    {
    }
	
    public override void InitState()
    {
        base.InitState();
        stateName = StateEnum.TileDestroyState;

        OnNeighbourDestroied(tile);
    }

	/// <summary>
	/// Starts true so OnLateUpdate does nothing until OnEnter clears it.
	/// </summary>
	private bool _spawnTriggered = true;
	private TileStateData _data;

    public override void OnEnter(object data)
    {
	    // A fresh TileStateData stands in when data is null, so _data.score can still be read
	    // later.
	    _data = new TileStateData();
        if (data != null)
        {
            _data = data as TileStateData;
        }

        CleanUpTargetContainer();

        if (_currentContainer != null)
	    {
	        _currentContainer.groundContainer.IncreaseDestroiedColumTileCount();
	    }

        tile.Mute(true);

        // The Contains checks keep the tile listed once in tilesToBeDestroied and remove it from
        // activeTiles only when present.
        if (!TileGameManager.Instance.tileMerge.tilesToBeDestroied.Contains(tile))
        {
            TileGameManager.Instance.tileMerge.tilesToBeDestroied.Add(tile);
        }

        if (TileGameManager.Instance.activeTiles.Contains(tile))
        {
            TileGameManager.Instance.activeTiles.Remove(tile);
        }

        UnspawnTileRoutine();
    }

    //--> unspawn tile
    void UnspawnTileRoutine()
    {
        tile.destroying = true;

        if (_currentContainer != null)
        {
            // Marks the column as changed when the container is known.
            _currentContainer.groundContainer.column.changed = true;
            _currentContainer.OnTileDestroied(tile);
        }

        _spawnTriggered = false;
    }

    public override void OnLateUpdate()
    {
        if (!_spawnTriggered)
        {
            TriggerToSpawn();
            // Set at once, so the rest of this block does not repeat on later frames.
            _spawnTriggered = true;

            // The container may be unknown at entry, so it is looked up again here before being
            // marked unfilled.
            if (_currentContainer == null)
            {
                _currentContainer = GetCurrentContainer();
            }

            if (_currentContainer != null)
            {
                if (_currentContainer.groundContainer == null)
                {
                    _currentContainer.UpdateGroundContainer();
                }
                _currentContainer.containerState = TileContainerStateEnum.Unfilled;
                _currentContainer.SetJustDestroiedMarkOn(4);
            }

            tile.Hide();

            //calculate comboscore
            int comboScore = TileGameManager.Instance.GetComboScore(_data.score);

            TileGameManager.Instance.IncreaseScoreCount(comboScore);

            if (tile.speciallyDestroied)
            {
                // The floating score adds the tile's extra score to the combo score, e.g. combo 60
                // plus extra 20 shows "80".
                int score = comboScore + tile.extraScore;
                FloatScoreData scoreData = GetScoreData(score.ToString());
                showScore.Show(scoreData);
            }

            TileGameManager.Instance.IncreaseItemCount(tile.itemType);
            TileGameManager.totalTileDestroyCount++;

            //play tile destroy effect
            EffectLibrary.GetInstance().PlayTileDestroy(tile.GetPosition());

            tile.destroying = false;

            UnspawnMe();
        }
    }

    public override void OnExit()
    {
    }
}
