/*
 * Turns every active plain tile of one colour into special tiles and then destroys them one at a
 * time. DoubleSpecialMerge takes the colour from the switched tile when this tile is a MatchFive,
 * otherwise from this tile itself. It queues matching Normal, DiscolourTile, TimeBomb and
 * TimeBonus tiles and adds their containers to the process list. It converts them to T tiles or to
 * randomly oriented line specials depending on the pair, scores the combination and destructs both
 * swapped tiles. DestroyConvertedTiles then pops one tile every two frames and sets the done flag
 * when the queue is empty. The busy flags clear after three frames and that flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConvertSameColorToSpecialMatch : DoubleSpecialMatchBase {
	private TileElementEnum testElementType;
	private TileTypeEnum targetMatchType;
	private TileStateData _unspawnData;

	/// <summary>
	/// Filled in DoubleSpecialMerge and drained to empty by DestroyConvertedTiles, so each run
	/// starts from an empty queue.
	/// </summary>
	private Queue<Tile> _tilesToBeConvert = new Queue<Tile>();
	private bool _unspawnDone;

	private UntilTaskPredicate _waitUnspawnDoneDele;

	public ConvertSameColorToSpecialMatch (Tile tile) {
		this._tile = tile;
		// The predicate is bound once here and reused by every merge.
		this._waitUnspawnDoneDele = WaitDestroyDone;
		this.Init ();

		this._currentContainer = this._tile.GetCurrentContainer ();
	}

	public override void DoubleSpecialMerge (TileStateData data)
	{
		this._unspawnData = data;

		TileGameManager.Instance.isDoubleSpecial = true;
		this._tile.destroying = true;
		this._unspawnDone = false;

		TileBehaviour tileA = data.sourceTile;
		TileBehaviour tileB = data.switchTile;

		data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;

		// With MatchFive, the colour comes from the switched tile; otherwise this tile's own
		// colour is used.
		if (this._tile.tileType == TileTypeEnum.MatchFive) {
			foreach (var tk in TileGameManager.Instance.activeTiles) {
				if (tk.tileType == TileTypeEnum.Normal || tk.tileType == TileTypeEnum.DiscolourTile || tk.tileType == TileTypeEnum.TimeBomb || tk.tileType == TileTypeEnum.TimeBonus) {
					if (tk.tileElementType == tileB.tileElementType) {
						_tilesToBeConvert.Enqueue (tk);
						this.AddContainterToProcessList (tk.GetCurrentContainer());
					}
				}
			}
		}
		else {
			foreach (var tk in TileGameManager.Instance.activeTiles) {
				if (tk.tileType == TileTypeEnum.Normal || tk.tileType == TileTypeEnum.DiscolourTile || tk.tileType == TileTypeEnum.TimeBomb || tk.tileType == TileTypeEnum.TimeBonus) {
					if (tk.tileElementType == this._tile.tileElementType) {
						_tilesToBeConvert.Enqueue (tk);
						this.AddContainterToProcessList (tk.GetCurrentContainer());
					}
				}
			}
		}

		// MatchFive with MatchT gives T tiles, and MatchFive with a line special gives line
		// specials. A MatchFive paired with any other type converts and scores nothing, but the
		// queued tiles are still destroyed.
		if (this._tile.tileType == TileTypeEnum.MatchFive) {
			if (tileB.tileType == TileTypeEnum.MatchT) {
				foreach ( Tile mg in _tilesToBeConvert ){
					if (!mg.currentTile.TestDestroyState ()) {
						mg.convertedByItem = true;
						mg.convertedByFive = true;
						mg.ConvertToT ();
					}
				}
				TileGameManager.Instance.IncreaseItemCount (ItemTypeEnum.MatchTAndFive);
				int points = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroyTAndFive);
				TileGameManager.Instance.IncreaseScoreCount (points);
			}
			else if (tileB.tileType == TileTypeEnum.SpecialHorizon || tileB.tileType == TileTypeEnum.SpecialVertical) {
				foreach ( Tile mg in _tilesToBeConvert ){
					// Random.Range with ints excludes the upper bound, so n is 0 to 100. Values 51
					// to 100 (50 of 101) give horizontal; values 0 to 50 give vertical.
					int n = Random.Range (0,101);
					bool horizon = (n > 50) ? true : false;
					if(horizon) {
						if (!mg.currentTile.TestDestroyState ()) {
							mg.convertedByItem = true;
							mg.ConvertToSpecialHorizon ();
						}
					}
					else {
						if (!mg.currentTile.TestDestroyState ()) {
							mg.convertedByItem = true;
							mg.ConvertToSpecialVertical ();
						}
					}
				}
				TileGameManager.Instance.IncreaseItemCount (ItemTypeEnum.MatchSpecialAndFive);
				int points = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroySpecialAndFive);
				TileGameManager.Instance.IncreaseScoreCount (points);
			}
		}
		else if (this._tile.tileType == TileTypeEnum.MatchT) {
			foreach ( Tile mg in _tilesToBeConvert ){
				if (!mg.currentTile.TestDestroyState ()) {
					mg.convertedByItem = true;
					mg.convertedByFive = true;
					mg.ConvertToT ();
				}
			}
			TileGameManager.Instance.IncreaseItemCount (ItemTypeEnum.MatchTAndFive);
			int points = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroyTAndFive);
			TileGameManager.Instance.IncreaseScoreCount (points);
		}
		else if (this._tile.tileType == TileTypeEnum.SpecialHorizon || this._tile.tileType == TileTypeEnum.SpecialVertical) {
			foreach ( Tile mg in _tilesToBeConvert ){
				int n = Random.Range (0,101);
				bool horizon = (n > 50) ? true : false;
				if(horizon) {
					if (!mg.currentTile.TestDestroyState ()) {
						mg.convertedByItem = true;
						mg.ConvertToSpecialHorizon ();
					}
				}
				else {
					if (!mg.currentTile.TestDestroyState ()) {
						mg.convertedByItem = true;
						mg.ConvertToSpecialVertical ();
					}
				}
			}
			TileGameManager.Instance.IncreaseItemCount (ItemTypeEnum.MatchSpecialAndFive);
			int points = TileGameManager.Instance.GetComboScore (ConfigContext.Instance.configFiles.scorePoint.destroySpecialAndFive);
			TileGameManager.Instance.IncreaseScoreCount (points);
		}

		if (tileA != null) {
			if (tileA.currentTile != null && !tileA.currentTile.TestDestroyState ()) {
				tileA.Destruct (data);
			}
		}

		if (tileB != null) {
			if (tileB.currentTile != null && !tileB.currentTile.TestDestroyState ()) {
				tileB.Destruct (data);
			}
		}

		this.DestroyConvertedTiles ();
		// DestroyConvertedTiles only schedules work, so the queue is still full here and Peek
		// reads the first collected tile.
		if (_tilesToBeConvert.Count > 0) {
			testElementType = _tilesToBeConvert.Peek ().tileElementType;
			targetMatchType = _tilesToBeConvert.Peek ().tileType;
		}

		// Waits three frames before polling the done flag.
		ScheduledTaskManager.main.WaitForFrame(3).Then(() => {
			ScheduledTaskManager.main.WaitUntil(_waitUnspawnDoneDele).Then(()=>{
				TileGameManager.Instance.isDoubleSpecial = false;
				this._tile.destroying = false;
			});
		});
	}

	/// <summary>
	/// Each callback destructs the head tile if it is not already being destroyed, schedules the
	/// next step, then frees its container. For 3 tiles, the destructs happen about 2, 4 and 6
	/// frames in, and the flag is set at about 8.
	/// </summary>
	private void DestroyConvertedTiles ()
	{
		ScheduledTaskManager.main.WaitForFrame(2).Then(()=>{
			if (this._tilesToBeConvert.Count > 0) {
				Tile containedTile = this._tilesToBeConvert.Dequeue ();
				if (containedTile.currentTile != null && !containedTile.currentTile.TestDestroyState ()) {
					containedTile.Destruct (this._unspawnData);
				}
				this.DestroyConvertedTiles ();
				this.RemoveContainerFromProcessList (containedTile.GetCurrentContainer());
			}
			else {
				this._unspawnDone = true;
			}
		});
	}

	/// <summary>
	/// Ignores elapse and only reports the flag set when the queue ran empty.
	/// </summary>
	private bool WaitDestroyDone (float elapse)
	{
		return this._unspawnDone;
	}
}
