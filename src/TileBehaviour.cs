using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of Tile. It holds one per-type behaviour (TileBase) for every tile type, picks the current
/// one from tileType and forwards state changes to it. It also keeps the flags and ray points the
/// states and matches read, dresses the sprite for the type and colour, and runs the blasts of the
/// special pieces.
/// </summary>
public abstract class TileBehaviour : MonoBehaviour
{
	protected TileBase _tileNormal;
	protected TileBase _tileItem;
	protected TileBase _tileT;
	protected TileBase _tileSpawner;
	protected TileBase _tileSpider;
	protected TileBase _tileVerticalSpecial;
	protected TileBase _tileHorizontalSpecial;
	protected TileBase _tileFiveSpecial;
	protected TileBase _tileBlockerColorStar;
	protected TileBase _tileBlockerQuickSand;
	protected TileBase _tileDoubleObstacle;
	protected TileBase _tileDiscolourTile;
	protected TileBase _tileTimeBomb;
	protected TileBase _tileTimeBonus;
	protected TileBase _currentTile;

	[SerializeField]
	protected TileTypeEnum _tileType;
	[SerializeField]
	protected TileElementEnum _tileElementType;
	[SerializeField]
	protected ItemTypeEnum _itemType;

	protected Transform _transform;
	protected Vector2 _tileSize;
	protected RayCaster _rayCaster;
	protected int _tLayerMask;
	protected int _cLayerMask;
	protected TileContainerBase _currentContainer;

	// Points just outside each edge of the tile (half a tile plus 0.05), so rays start in the
	// neighbouring cell and never in this one.
	protected Vector3 _upRayCastPoint;
	protected Vector3 _downRayCastPoint;
	protected Vector3 _leftRayCastPoint;
	protected Vector3 _rightRayCastPoint;

	// For the potential-move check: the centre points lie just beyond the cell the tile would
	// move into; each corner point lies in the diagonal cell and serves two moves (for example the
	// up-left point starts the left ray of a move up and the up ray of a move left).
	protected Vector3 _upCenterCastPoint;
	protected Vector3 _downCenterCastPoint;
	protected Vector3 _leftCenterCastPoint;
	protected Vector3 _rightCenterCastPoint;
	protected Vector3 _upLeftCastPoint;
	protected Vector3 _upRightCastPoint;
	protected Vector3 _downLeftCastPoint;
	protected Vector3 _downRightCastPoint;

	public TileStateMachine stateMachine;

	public bool isBlocked;
	public bool isCaged;
	public bool isBookedForConvert;
	public bool isBookedForSlide;
	public bool newlyConverted;
	public bool newlySpawned;
	public bool convertedByItem;
	public bool convertedByFive;
	public bool destroiedByFive;
	public bool isDestroiedByHammer;
	public bool speciallyDestroied;
	public bool manuallyMerged;
	public bool destroying;
	public bool onSpot;
	public bool verticalMatchChecked;
	public bool inItemReciever;

	public int extraScore;
	// Hits a colour star takes, or moves a time bomb waits; -1 lets the bomb use the level default.
	public int durability = -1;
	public DoubleSpecialEnum doubleSpecialType;
	public TileMatchResult matchResult = new TileMatchResult();
	public MoveDirectionEnum moveDirection;

	// The library is fetched each time, because Clear hands out a new instance on the next level.
	protected EffectLibrary effect
	{
		get { return EffectLibrary.GetInstance(); }
	}

	public TileBase currentTile
	{
		get { return _currentTile; }
	}

	/// <summary>
	/// Switches to the behaviour of the new type. A piece at rest or in a swap moves into the new
	/// behaviour's rest state at once, otherwise the board would never count it as still; a piece
	/// being destroyed or pooled is left in its state.
	/// </summary>
	public TileTypeEnum tileType
	{
		get { return _tileType; }
		set
		{
			_tileType = value;
			TileBase next = GetTileBaseByType(value);
			if (next == null || next == _currentTile)
			{
				return;
			}
			TileBase previous = _currentTile;
			_currentTile = next;
			if (previous != null && stateMachine != null)
			{
				TileBaseState state = stateMachine.currentState;
				if (previous.TestStationaryState() || (state != null && (state == previous.moveState || state == previous.switchState)))
				{
					_currentTile.GoStationaryState(null);
				}
			}
		}
	}

	/// <summary>
	/// Setting the colour also shows the sprite of the colour for the current type.
	/// </summary>
	public TileElementEnum tileElementType
	{
		get { return _tileElementType; }
		set
		{
			_tileElementType = value;
			DressTile();
		}
	}

	public ItemTypeEnum itemType
	{
		get { return _itemType; }
	}

	public TileContainerBase currentContainer
	{
		get { return _currentContainer; }
		set { _currentContainer = value; }
	}

	public RayCaster rayCaster
	{
		get { return _rayCaster; }
	}

	public Vector2 tileSize
	{
		get { return _tileSize; }
	}

	protected virtual void InitAwake()
	{
		_transform = transform;
		_rayCaster = _transform.GetComponentInChildren<RayCaster>();
		_tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
		_cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
		_tileSize = new Vector2(1.28f, 1.28f);
	}

	/// <summary>
	/// Kinds that need per-frame work (spawner, time bonus, colour star, sand, ...) get it here, while
	/// at rest: sand's work puts it back to rest, which would undo its clearing.
	/// </summary>
	protected void Update()
	{
		if (_currentTile != null && _currentTile.TestStationaryState())
		{
			_currentTile.Update();
		}
	}

	#region 类型与外观
	/// <summary>
	/// First setup after every behaviour exists. A fresh state machine starts in the first state
	/// added, the item's rest state, without having entered it; an item therefore passes through its
	/// empty default state so that its rest state is entered for real.
	/// </summary>
	public void SetTile(TileTypeEnum type, TileElementEnum element, bool init)
	{
		_tileElementType = element;
		tileType = type;
		if (_currentTile == null)
		{
			return;
		}
		if (init)
		{
			if (_currentTile == _tileItem && stateMachine.currentState == _tileItem.tileItemStationaryState)
			{
				stateMachine.GoToState(_tileItem.tileEmptyState, null);
			}
			_currentTile.GoStationaryState(null);
		}
		if (_tileType != TileTypeEnum.Item)
		{
			_itemType = ElementToItemType(element);
		}
		DressTile();
	}

	/// <summary>
	/// Sets up a pooled piece handed out by a spawner; the caller then sends it to rest. A colour
	/// tile counts as the item of its colour unless an item type is given.
	/// </summary>
	public void SetInitSpawn(TileTypeEnum type, TileElementEnum element, ItemTypeEnum item)
	{
		_tileElementType = element;
		_itemType = item != ItemTypeEnum.None ? item : ElementToItemType(element);
		tileType = type;
		DressTile();
		if (_currentTile != null)
		{
			_currentTile.Refresh();
		}
	}

	public void SetElementType(TileElementEnum element)
	{
		_tileElementType = element;
	}

	public void SetEditorElementType(TileElementEnum element)
	{
		_tileElementType = element;
	}

	public void SetItemTypeSimple(ItemTypeEnum item)
	{
		_itemType = item;
	}

	/// <summary>
	/// A cleared colour tile counts as the item of its colour.
	/// </summary>
	public void SetNormalTileItemType(TileElementEnum element)
	{
		_itemType = ElementToItemType(element);
	}

	public void SetEditorNormalTileItemType(TileElementEnum element)
	{
		_itemType = ElementToItemType(element);
	}

	/// <summary>
	/// The six colours have the same numbers in both enums (1 to 6); anything else counts as None.
	/// </summary>
	private ItemTypeEnum ElementToItemType(TileElementEnum element)
	{
		if (element >= TileElementEnum.TileFire && element <= TileElementEnum.TileWater)
		{
			return (ItemTypeEnum)element;
		}
		return ItemTypeEnum.None;
	}

	public BlockerElementEnum TileToBlockerType(TileElementEnum element)
	{
		switch (element)
		{
		case TileElementEnum.TileFire:
			return BlockerElementEnum.StartFire;
		case TileElementEnum.TileFlower:
			return BlockerElementEnum.StartFlower;
		case TileElementEnum.TileMashroom:
			return BlockerElementEnum.StartMashroom;
		case TileElementEnum.TileSun:
			return BlockerElementEnum.StartSun;
		case TileElementEnum.TileTree:
			return BlockerElementEnum.StartTree;
		case TileElementEnum.TileWater:
			return BlockerElementEnum.StartWater;
		}
		return BlockerElementEnum.None;
	}

	/// <summary>
	/// Sprite name of a time bomb of the colour, e.g. TimedBombFire.
	/// </summary>
	public string TileToTimeBombType(TileElementEnum element)
	{
		switch (element)
		{
		case TileElementEnum.TileFire:
			return "TimedBombFire";
		case TileElementEnum.TileFlower:
			return "TimedBombFlower";
		case TileElementEnum.TileMashroom:
			return "TimedBombMarshroom";
		case TileElementEnum.TileSun:
			return "TimedBombSun";
		case TileElementEnum.TileTree:
			return "TimedBombTree";
		case TileElementEnum.TileWater:
			return "TimedBombWater";
		}
		return "TimedBomb";
	}

	public void DressSpecialHorizontalEditor(TileElementEnum element)
	{
		DressSpecial(element, "HorizontalSpecial");
	}

	public void DressSpecialVerticalEditor(TileElementEnum element)
	{
		DressSpecial(element, "VerticalSpecial");
	}

	public void DressSpecialTEditor(TileElementEnum element)
	{
		DressSpecial(element, "TSpecial");
	}

	/// <summary>
	/// The special sprites are named colour plus kind, e.g. TileFireHorizontalSpecial.
	/// </summary>
	private void DressSpecial(TileElementEnum element, string kind)
	{
		tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
		if (sprite != null && element >= TileElementEnum.TileFire && element <= TileElementEnum.TileWater)
		{
			sprite.SetSprite(element.ToString() + kind);
		}
	}

	/// <summary>
	/// A special's look follows its colour; the kind re-dresses itself for the new one.
	/// </summary>
	public void ChangeEffect(TileElementEnum element)
	{
		ChangeEffect();
	}

	public void ChangeEffect()
	{
		if (_currentTile != null)
		{
			_currentTile.Refresh();
		}
	}

	/// <summary>
	/// Shows the sprite for the type and colour. Spawners, colour stars, sand, spider webs and
	/// double obstacles set their own sprites every frame and are left alone.
	/// </summary>
	private void DressTile()
	{
		tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
		if (sprite == null)
		{
			return;
		}
		switch (_tileType)
		{
		case TileTypeEnum.Normal:
		case TileTypeEnum.DiscolourTile:
		case TileTypeEnum.TimeBonus:
			if (_tileElementType != TileElementEnum.None)
			{
				sprite.SetSprite(_tileElementType.ToString());
			}
			break;
		case TileTypeEnum.TimeBomb:
			sprite.SetSprite(TileToTimeBombType(_tileElementType));
			break;
		case TileTypeEnum.SpecialHorizon:
			DressSpecialHorizontalEditor(_tileElementType);
			break;
		case TileTypeEnum.SpecialVertical:
			DressSpecialVerticalEditor(_tileElementType);
			break;
		case TileTypeEnum.MatchT:
			DressSpecialTEditor(_tileElementType);
			break;
		case TileTypeEnum.MatchFive:
		case TileTypeEnum.Super:
			sprite.SetSprite(TileElementEnum.RainbowPotion.ToString());
			break;
		case TileTypeEnum.Item:
			if (_itemType != ItemTypeEnum.None)
			{
				sprite.SetSprite(_itemType.ToString());
			}
			break;
		}
	}

	private TileBase GetTileBaseByType(TileTypeEnum type)
	{
		switch (type)
		{
		case TileTypeEnum.Normal:
			return _tileNormal;
		case TileTypeEnum.Item:
			return _tileItem;
		case TileTypeEnum.Spawner:
			return _tileSpawner;
		case TileTypeEnum.SpecialHorizon:
			return _tileHorizontalSpecial;
		case TileTypeEnum.SpecialVertical:
			return _tileVerticalSpecial;
		case TileTypeEnum.MatchT:
			return _tileT;
		case TileTypeEnum.MatchFive:
		case TileTypeEnum.Super:
			return _tileFiveSpecial;
		case TileTypeEnum.ColorStar:
			return _tileBlockerColorStar;
		case TileTypeEnum.QuickSand:
			return _tileBlockerQuickSand;
		case TileTypeEnum.SpiderWeb:
			return _tileSpider;
		case TileTypeEnum.DoubleObstacle:
			return _tileDoubleObstacle;
		case TileTypeEnum.DiscolourTile:
			return _tileDiscolourTile;
		case TileTypeEnum.TimeBomb:
			return _tileTimeBomb;
		case TileTypeEnum.TimeBonus:
			return _tileTimeBonus;
		}
		return null;
	}
	#endregion

	#region 位置与射线
	public Vector3 GetPosition()
	{
		return _transform.position;
	}

	public Transform GetTransform()
	{
		return _transform;
	}

	public Vector2 GetTileSize()
	{
		return _tileSize;
	}

	public RayCaster GetRayCaster()
	{
		return _rayCaster;
	}

	/// <summary>
	/// The container under the tile, found by a ray on the container layer; null off the board.
	/// </summary>
	public TileContainerBase GetCurrentContainer()
	{
		if (_rayCaster == null)
		{
			return null;
		}
		RaycastHit2D hit = _rayCaster.CastRayForward(_cLayerMask);
		if (hit.collider != null)
		{
			return hit.collider.GetComponent<TileContainerBase>();
		}
		return null;
	}

	public void UpdateRayPosition()
	{
		Vector3 pos = _transform.position;
		float ex = _tileSize.x * 0.5f + 0.05f;
		float ey = _tileSize.y * 0.5f + 0.05f;
		_upRayCastPoint = pos + new Vector3(0, ey, 0);
		_downRayCastPoint = pos + new Vector3(0, -ey, 0);
		_leftRayCastPoint = pos + new Vector3(-ex, 0, 0);
		_rightRayCastPoint = pos + new Vector3(ex, 0, 0);
	}

	public void UpdatePotentialRayPosition()
	{
		Vector3 pos = _transform.position;
		float ex = _tileSize.x * 0.5f + 0.05f;
		float ey = _tileSize.y * 0.5f + 0.05f;
		_upCenterCastPoint = pos + new Vector3(0, _tileSize.y + ey, 0);
		_downCenterCastPoint = pos + new Vector3(0, -_tileSize.y - ey, 0);
		_leftCenterCastPoint = pos + new Vector3(-_tileSize.x - ex, 0, 0);
		_rightCenterCastPoint = pos + new Vector3(_tileSize.x + ex, 0, 0);
		_upLeftCastPoint = pos + new Vector3(-ex, ey, 0);
		_upRightCastPoint = pos + new Vector3(ex, ey, 0);
		_downLeftCastPoint = pos + new Vector3(-ex, -ey, 0);
		_downRightCastPoint = pos + new Vector3(ex, -ey, 0);
	}
	#endregion

	#region 状态切换
	public void GoStationaryState(object data = null)
	{
		if (_currentTile != null)
		{
			_currentTile.GoStationaryState(data);
		}
	}

	public void GoDropState(object data = null)
	{
		if (_currentTile != null)
		{
			_currentTile.GoDropState(data);
		}
	}

	public void GoSlideState(object data = null)
	{
		if (_currentTile != null)
		{
			_currentTile.GoSlideState(data);
		}
	}

	public void GoMoveState(object data = null)
	{
		if (_currentTile != null)
		{
			_currentTile.GoMoveState(data);
		}
	}

	public void GoSwitchState(object data = null)
	{
		if (_currentTile != null)
		{
			_currentTile.GoSwitchState(data);
		}
	}

	public void GoDestroyState(object data = null)
	{
		if (_currentTile != null)
		{
			_currentTile.GoDestroyState(data);
		}
	}
	#endregion

	#region 消除
	/// <summary>
	/// Clears this piece. Data always reaches the kind, because the rainbow piece needs it.
	/// </summary>
	public void Destruct(TileStateData data = null)
	{
		if (data == null)
		{
			data = new TileStateData();
		}
		GoDestroyState(data);
	}

	/// <summary>
	/// Tells the four neighbouring containers that this piece was cleared, so neighbour blockers
	/// (stones, sand, double obstacles) take their hit.
	/// </summary>
	public void OnNeighbourDestroied(TileBehaviour destroiedTile)
	{
		TileContainerBase container = GetCurrentContainer();
		if (container == null)
		{
			return;
		}
		if (container.neighborUp != null)
		{
			container.neighborUp.OnTileNeighbourDestroied(destroiedTile);
		}
		if (container.neighborRight != null)
		{
			container.neighborRight.OnTileNeighbourDestroied(destroiedTile);
		}
		if (container.neighborDown != null)
		{
			container.neighborDown.OnTileNeighbourDestroied(destroiedTile);
		}
		if (container.neighborLeft != null)
		{
			container.neighborLeft.OnTileNeighbourDestroied(destroiedTile);
		}
	}

	/// <summary>
	/// Row stripe: clears every cell left and right of this piece.
	/// </summary>
	public void DestructHorizontal(TileStateData data)
	{
		UpdateRayPosition();
		effect.PlayHorizontalEffect(GetPosition());
		List<TileContainerBase> containers = new List<TileContainerBase>();
		AddLine(containers, _rayCaster.CastRayLeftAll(_leftRayCastPoint, 30f, _cLayerMask));
		AddLine(containers, _rayCaster.CastRayRightAll(_rightRayCastPoint, 30f, _cLayerMask));
		DestroyContainers(containers);
	}

	/// <summary>
	/// Column stripe: clears every cell above and below this piece.
	/// </summary>
	public void DestructVertical(TileStateData data)
	{
		UpdateRayPosition();
		effect.PlayVerticalEffect(GetPosition());
		List<TileContainerBase> containers = new List<TileContainerBase>();
		AddLine(containers, _rayCaster.CastRayUpAll(_upRayCastPoint, 30f, _cLayerMask));
		AddLine(containers, _rayCaster.CastRayDownAll(_downRayCastPoint, 30f, _cLayerMask));
		DestroyContainers(containers);
	}

	/// <summary>
	/// T piece: clears the ring of eight cells around it (two T pieces together clear two rings).
	/// </summary>
	public void DestructT(TileStateData data)
	{
		effect.PlaySpecialT(GetPosition());
		Vector3 pos = GetPosition();
		List<TileContainerBase> containers = new List<TileContainerBase>();
		for (int x = -1; x <= 1; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				if (x == 0 && y == 0)
				{
					continue;
				}
				Vector3 point = pos + new Vector3(x * _tileSize.x, y * _tileSize.y, 0);
				RaycastHit2D hit = _rayCaster.CastRayForward(point, _cLayerMask);
				if (hit.collider != null)
				{
					TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
					if (container != null && !containers.Contains(container))
					{
						containers.Add(container);
					}
				}
			}
		}
		DestroyContainers(containers);
	}

	/// <summary>
	/// Rainbow piece cleared without a swap: clears every tile of one colour, the colour of the
	/// source tile (the hammer gives the piece itself a colour first), else a colour still on the
	/// board.
	/// </summary>
	public void DestructFive(TileStateData data)
	{
		TileElementEnum colour = TileElementEnum.None;
		if (data != null && data.sourceTile != null)
		{
			colour = data.sourceTile.tileElementType;
		}
		List<Tile> activeTiles = new List<Tile>(TileGameManager.Instance.activeTiles);
		if (colour == TileElementEnum.None)
		{
			List<TileElementEnum> colours = new List<TileElementEnum>();
			foreach (Tile t in activeTiles)
			{
				if (t != null && t.tileElementType != TileElementEnum.None && !colours.Contains(t.tileElementType))
				{
					colours.Add(t.tileElementType);
				}
			}
			if (colours.Count == 0)
			{
				return;
			}
			colour = colours[Random.Range(0, colours.Count)];
		}

		List<Tile> targets = new List<Tile>();
		foreach (Tile t in activeTiles)
		{
			if (t != null && t != this && t.gameObject.activeSelf && t.currentTile != null
				&& !t.currentTile.TestDestroyState()
				&& t.tileElementType == colour
				&& t.tileType != TileTypeEnum.Item
				&& t.tileType != TileTypeEnum.SpiderWeb
				&& t.tileType != TileTypeEnum.MatchFive
				&& t.tileType != TileTypeEnum.QuickSand)
			{
				targets.Add(t);
			}
		}
		effect.PlayFiveRotate(GetPosition(), targets.Count);
		foreach (Tile t in targets)
		{
			if (t.currentTile.TestDestroyState())
			{
				continue;
			}
			t.speciallyDestroied = true;
			t.destroiedByFive = true;
			effect.PlayFive2(GetPosition(), t.GetPosition());
			t.Destruct(GetSweepData());
		}
	}

	private void AddLine(List<TileContainerBase> containers, RaycastHit2D[] hits)
	{
		if (hits == null)
		{
			return;
		}
		foreach (RaycastHit2D hit in hits)
		{
			if (hit.collider == null)
			{
				continue;
			}
			TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
			if (container != null && !containers.Contains(container))
			{
				containers.Add(container);
			}
		}
	}

	/// <summary>
	/// Each swept tile scores as a normal match and gets its own data, since destroy states write
	/// their own score into it.
	/// </summary>
	private TileStateData GetSweepData()
	{
		TileStateData data = new TileStateData();
		data.sourceTile = this;
		data.score = ConfigContext.Instance.configFiles.scorePoint.matchNormal;
		return data;
	}

	/// <summary>
	/// Hits what a blast reaches in each playable cell: a caged tile breaks its cage instead (as
	/// the hammer does), a free tile is cleared, an empty cell's blockers are destroyed. Items and
	/// tiles already clearing or sliding are skipped.
	/// </summary>
	private void DestroyContainers(List<TileContainerBase> containers)
	{
		foreach (TileContainerBase container in containers)
		{
			if (container == null || container.containerType != TileContainerTypeEnum.Normal)
			{
				continue;
			}
			Tile t = container.GetCurrentTileBesideSpawner();
			if (t == null)
			{
				List<Blocker> blockers = container.GetCurrentBlockers();
				if (blockers != null)
				{
					foreach (Blocker blocker in blockers)
					{
						if (blocker != null && blocker._currentBlocker != null)
						{
							blocker.Destruct();
						}
					}
				}
				continue;
			}
			if (t == this || t.currentTile == null || t.tileType == TileTypeEnum.Item
				|| t.currentTile.TestDestroyState() || t.currentTile.TestSlideState())
			{
				continue;
			}
			if (container.isCaged)
			{
				container.OnTileDestroied(t);
				continue;
			}
			t.speciallyDestroied = true;
			t.Destruct(GetSweepData());
		}
	}
	#endregion
}
