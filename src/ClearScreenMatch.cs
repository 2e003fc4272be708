/*
 * Clears the board row by row when this double-special merge fires. DoubleSpecialMerge copies
 * every container row from the game manager into a queue, credits the item count and combo score,
 * and then starts the routine. The routine marks the game and the tile as busy and polls a
 * predicate. DestroyRows works through one row per scheduled callback, 0.05 seconds apart, and
 * raises the done flag once the queue is empty. When the flag is up, both busy flags are cleared.
 */
using System.Collections.Generic;

public class ClearScreenMatch : DoubleSpecialMatchBase {
	private List<Tile> _tilesToBeDestruct;
	private Queue<ContainerRow> _rows;
	private TileStateData _unspawnData;
	private bool _destroyingRowDone;
	private UntilTaskPredicate _waitDestroyDele;

	public ClearScreenMatch (Tile tile)
	{
		this._tile = tile;
		this._tilesToBeDestruct = new List<Tile> ();
		this._rows = new Queue<ContainerRow> ();

		this.Init ();
	}

	public override void DoubleSpecialMerge (TileStateData data)
	{
		this._destroyingRowDone = false;
		// Cached so the same delegate instance is handed to WaitUntil and read by it on each poll.
		this._waitDestroyDele = WaitDestroyToBeDone;
		foreach (var row in TileGameManager.Instance.containerRowList) {
			this._rows.Enqueue (row);
		}
		this._unspawnData = data;


		TileGameManager.Instance.IncreaseItemCount (ItemTypeEnum.MatchTwoFive);
		int points = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroyTwoFive);
		TileGameManager.Instance.IncreaseScoreCount (points);

		DoubleSpecialMergeRoutine (data);
	}

	private void DoubleSpecialMergeRoutine (TileStateData data)
	{
		TileGameManager.Instance.isDoubleSpecial = true;
		this._tile.destroying = true;

		data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;

		this.DestroyRows ();

		ScheduledTaskManager.main.WaitUntil (_waitDestroyDele).Then (() => {
			TileGameManager.Instance.isDoubleSpecial = false;
			this._tile.destroying = false;
		});
	}

	private void DestroyRows ()
	{
		ScheduledTaskManager.main.WaitFor(0.05f).Then(() => {
			if (this._rows.Count > 0) {
				ContainerRow row = this._rows.Dequeue ();
				foreach (var tileContainer in row.rowContainers) {
					Tile t = tileContainer.GetCurrentTileBesideSpawner ();
					// Skips empty slots, webs, items, quicksand, colour stars and tiles already
					// being destroyed, so none of these is destructed twice or at all.
					if (t != null && t.currentTile != null && t.tileType != TileTypeEnum.SpiderWeb
						&& t.tileType != TileTypeEnum.Item && t.tileType != TileTypeEnum.QuickSand
						&& t.tileType != TileTypeEnum.ColorStar &&!t.currentTile.TestDestroyState ()) {
						// Caged or newly spawned tiles are still destructed; they only miss the
						// speciallyDestroied mark.
						if (!tileContainer.isCaged && !t.newlySpawned) {
							t.speciallyDestroied = true;
						}
						t.Destruct (_unspawnData);
					}
				}

				// Chains the next row. With 9 rows there are 10 callbacks, and the tenth one finds
				// the queue empty and sets the flag about 0.5 seconds in.
				this.DestroyRows ();
			} else {
				this._destroyingRowDone = true;
			}
		});
	}

	private bool WaitDestroyToBeDone (float elapse)
	{
		return this._destroyingRowDone;
	}
}
