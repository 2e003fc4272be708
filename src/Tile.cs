/*
 * Drives one piece on a match-three grid. It takes touch input, looks for matches by casting rays
 * across the container layer, turns itself into special pieces and spawns quick-sand blockers.
 * Awake caches components and masks. InitTile builds one behaviour object per piece kind before
 * SetTile picks among them. Start derives the colour count that every random recolour draws from.
 * Drags and taps arrive through EasyTouch events attached while the component is enabled, and go
 * either to the move state or to item use, depending on the game state. The match searches share
 * the _tempMatch scratch list, which each CheckMatch call clears and refills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tile : TileBehaviour
{
	/// <summary>
	/// Strategy chosen by DoubleSpecialMerge from doubleSpecialType; it carries out the combined
	/// special effect.
	/// </summary>
	private DoubleSpecialMatchBase _doubleSpecialMatch;
	private MatchBase _match;
	/// <summary>
	/// Scratch list refilled by CacheNeighbours with up to four adjacent containers;
	/// InfectNeighboursToQuickSand reads it straight after.
	/// </summary>
	private List<TileContainerBase> _neighbourContainers;
	/// <summary>
	/// Holds the tiles found by the last directional check that got past its neighbour guard, with
	/// this tile added when that check succeeded.
	/// </summary>
	private List<Tile> _tilePotentialMatch;
	private List<Tile> _matchableTilesRow;
	private List<Tile> _matchableTilesCol;
	private Queue<Move> _moveInfo;
	/// <summary>
	/// Scratch list shared by both CheckMatch overloads. Each call clears it and leaves only the
	/// tiles of a run that reached two, so callers must copy it out before the next call.
	/// </summary>
	private List<Tile> _tempMatch = new List<Tile>();

	public ShowScore showScore;
	/// <summary>
	/// Raised by InitTile once the behaviour objects exist; SpawnBlockerRoutine checks it so a
	/// pooled tile does not build them twice.
	/// </summary>
	public bool initialized;
	public bool isDroping;

	public TileContainerBase _targetContainer;
	
	private BoxCollider2D _collider;
	private tk2dSprite _tileSprite;
	[SerializeField]
	private tk2dTextMesh tileLabel;
	private Transform _spriteRoot;
	private Animator _animator;
	public GameObject _effectObj;
	private GameObject _selfObject;
	/// <summary>
	/// Exclusive upper bound for Random.Range when picking a colour. Start sets it, and it stays 0
	/// unless Start ran with a ConditionConfig present.
	/// </summary>
	private int _tileElementTypeCount;
	private TileConfigData _configData;
	private ConditionConfig _conditionConfig;
	/// <summary>
	/// Set only when Start itself ran InitTile for a spawner piece.
	/// </summary>
	private bool isTileInitialized;
	/// <summary>
	/// Layer mask of the guide overlay; OnDragStart drops a drag when a forward ray hits this
	/// layer.
	/// </summary>
	private int _guideMask;

	public List<Tile> tilePotentialMatch {get{return _tilePotentialMatch;}}
	public List<Tile> matchableTilesRow {get{return _matchableTilesRow;}}
	public List<Tile> matchableTilesCol {get{return _matchableTilesCol;}}
	
	public Queue<Move> moveInfo
	{
		get{ return _moveInfo;}
		set{_moveInfo = value;}
	}
	
	public TileContainerBase targetContainer{
		get{ return _targetContainer;}
		set{ _targetContainer = value;}
	}

	public tk2dSprite tileSprite
	{
		get{return _tileSprite;}
	}
	
	public tk2dTextMesh TileLabel
	{
		get{return tileLabel;}
	}

	public GameObject selfObject
	{
		get{return _selfObject;}
	}
	
	public TileConfigData configData
	{
		get{return _configData;}
		set{_configData = value;}
	}
	
	public ConditionConfig conditionConfig
	{
		get{return _conditionConfig;}
	}

	/// <summary>
	/// Pooled tiles are enabled and disabled many times, so each activation attaches the input
	/// handlers and each deactivation removes them.
	/// </summary>
	void OnEnable()
	{
		SubscribeDragEvent();
	}

	void Awake()
	{
		InitAwake();
	}
	
	/// <summary>
	/// Builds one behaviour object per piece kind, each bound to this tile, and only then calls
	/// SetTile, so SetTile can switch to any of them; initialized is raised last.
	/// </summary>
	public void InitTile()
	{
		_tileItem = new TileItem(this);
		_tileNormal = new TileNormal(this);
		_tileSpawner = new TileSpawner(this);
		_tileSpider = new TileSpider(this);
		_tileVerticalSpecial = new TileVerticalSpecial(this);
		_tileHorizontalSpecial = new TileHorizontalSpecial(this);
		_tileFiveSpecial = new TileFiveSpecial(this);
		_tileBlockerColorStar = new TileBlockerColorStar(this);
		_tileBlockerQuickSand = new TileBlockerQuickSand(this);
		_tileT = new TileT(this);
		_tileDoubleObstacle = new TileBlockerDoubleObstacle(this);
		_tileDiscolourTile = new TileDiscolourTile(this);
		_tileTimeBonus = new TileTimeBonus(this);
		_tileTimeBomb = new TileTimeBomb(this);
		SetTile(_tileType,_tileElementType,true);
		initialized = true;
	}

	/// <summary>
	/// Runs from Awake: base setup first, then components, layer masks and shared config are
	/// cached. TileGameManager.Instance must already exist here, because the config is read from
	/// it.
	/// </summary>
	protected override void InitAwake()
	{
		base.InitAwake();
		_selfObject = this.gameObject;
		initialized = false;
		
		_guideMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.GuideMask);

		_tilePotentialMatch = new List<Tile>();
		_matchableTilesRow = new List<Tile>();
		_matchableTilesCol = new List<Tile>();
		_neighbourContainers = new List<TileContainerBase>();
		_moveInfo = new Queue<Move>();
		_conditionConfig = GameObjectUtil.FindObjectByType<ConditionConfig>();
		_configData = TileGameManager.Instance.configData;
		stateMachine = _transform.GetComponent<TileStateMachine>();
		_tLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.Tile);
		_collider = _transform.GetComponent<BoxCollider2D>();
		// The sprite's parent becomes the sprite root that SetSpriteZ moves; when no sprite is
		// found the root stays null and GetSpriteRoot searches again later.
		_tileSprite = _transform.GetComponentInChildren<tk2dSprite>();
		if(_tileSprite != null)
		{
			_spriteRoot = _tileSprite.transform.parent;
		}
		_tileSize = new Vector2(1.28f,1.28f);
		showScore = new ShowScore();
		_cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
	}

	void Start()
	{
		// Spawner pieces set themselves up here; pieces of other kinds are not initialised by this
		// method.
		if(!isTileInitialized && tileType == TileTypeEnum.Spawner)
		{
			InitTile();
			isTileInitialized = true;
		}
		_animator = _tileSprite.GetComponent<Animator>();
		if(_conditionConfig != null)
		{
			// Colour count is one more than the configured element count, capped at 7, and forced
			// to 7 when below 4. For example 4 elements give 5, 2 elements give 3 which becomes 7,
			// and 10 elements give 11 which is capped to 7. Random.Range with ints excludes the
			// upper bound, so a count of 5 yields colours 1 to 4.
			int memory = 7; 
			int local = 0;
			local = _conditionConfig.tileElementCount + 1;
			if(local < 4)
			{
				local = memory; 
			}
			else
			{
				local = memory > local ? local : memory;
			}
			_tileElementTypeCount = local;
		}
	}
	
	public int GetElementTypeCount()
	{
		return _tileElementTypeCount;
	}
	
	/// <summary>
	/// Events raised by the On... methods further down; each raiser checks for subscribers first,
	/// so firing with none attached does nothing.
	/// </summary>
	public delegate void containerChangedHandler(TileBaseState state);
	public event containerChangedHandler OnGroundContainerReachedEvent;
	public event containerChangedHandler OnCurrentContainerChanged;

	public delegate void ContainerTileDestroyHandler(TileContainerBase container);
	public event ContainerTileDestroyHandler OnContainerTileDestroyEvent;

	public delegate void animationCompleteHandler();
	public event animationCompleteHandler OnAnimationCompleteEvent;

	public delegate void delayContainerBelowDestoried(TileContainerBase container);
	public event delayContainerBelowDestoried OnDelayContainerBelowDestroiedEvent;
	
	private void SubscribeDragEvent()
	{
		EasyTouch.On_DragStart += OnDragStart;
		EasyTouch.On_SimpleTap += OnUseItem;
	}
	
	private void UnsubscribeDragEvent()
	{
		EasyTouch.On_DragStart -= OnDragStart;
		EasyTouch.On_SimpleTap -= OnUseItem;
	}

	/// <summary>
	/// Tap handler. It acts only when the tap picked this tile's own object and neither the board
	/// nor this tile is locked, moving or switching.
	/// </summary>
	private void OnUseItem(Gesture gesture)
	{
		if(gesture.pickObject == selfObject && !TileGameManager.Instance.moveLock &&
		   _currentTile.TestStationaryState() && _currentTile.stateMachine.currentState != _currentTile.switchState &&
		   _currentTile.stateMachine.currentState != _currentTile.moveState && !isBlocked && !TileGameManager.Instance.inMoveState)
		{
			UseItemFunction(gesture);
		}
	}

	/// <summary>
	/// Applies the active item to this tile. While the guide overlay is active, a forward ray that
	/// hits the guide mask means the tap is covered and nothing happens. Each item mode accepts its
	/// own list of piece kinds and silently ignores the rest.
	/// </summary>
	private void UseItemFunction(Gesture gesture)
	{
		if(ConditionConfig.Instance.hasColliderMask)
		{
			RaycastHit2D hit = _rayCaster.CastRayForward(GuideManager.Instance().guideMask);
			if(hit.collider != null)
				return;
		}
		ItemStateDate data = new ItemStateDate();
		data.tileContainerBase = GetCurrentContainer();
		data.gesture = gesture;
		data.useInGame = true;
		// Hammer is applied at once to any listed kind; during a guide step the guide then waits
		// for the resulting match.
		if(TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHammerItem)
		{
			if(tileType == TileTypeEnum.ColorStar || tileType == TileTypeEnum.SpiderWeb || tileType == TileTypeEnum.QuickSand || tileType == TileTypeEnum.MatchFive || tileType == TileTypeEnum.MatchT ||
			   tileType == TileTypeEnum.Normal || tileType == TileTypeEnum.DiscolourTile || tileType == TileTypeEnum.TimeBomb || tileType == TileTypeEnum.TimeBonus || 
			   tileType == TileTypeEnum.SpecialHorizon || tileType == TileTypeEnum.SpecialVertical || tileType == TileTypeEnum.Super)
			{
				GameManager.Instance().ItemSystem.UseItem(ItemType.Hammer, data);
				if(ConditionConfig.Instance.hasColliderMask)
				{
					GuideManager.Instance().WaitForMatchAndGoToNextStep();
				}
			}
		}else if(TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHorizontalMagicStickItem)
		{
			// The horizontal magic stick is not used here; the UI is notified with the target data
			// instead.
			if(tileType == TileTypeEnum.Normal || tileType == TileTypeEnum.DiscolourTile || tileType == TileTypeEnum.TimeBonus || tileType == TileTypeEnum.MatchT ||
			   tileType == TileTypeEnum.MatchFive || tileType == TileTypeEnum.SpecialVertical || tileType == TileTypeEnum.SpecialHorizon)
			{
				NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUseHorizontalMagicStick,data);
			}
		}else if(TileGameManager.Instance.gameStateEnum == GameStateEnum.UseCrossMagicStickItem)
		{
			// Cross magic stick applies directly like the hammer, but accepts fewer kinds.
			if(tileType == TileTypeEnum.Normal || tileType == TileTypeEnum.DiscolourTile || tileType == TileTypeEnum.TimeBonus || tileType == TileTypeEnum.SpecialHorizon ||
			   tileType == TileTypeEnum.SpecialVertical || tileType == TileTypeEnum.MatchFive)
			{
				GameManager.Instance().ItemSystem.UseItem(ItemType.CrossMagicStick, data);
				if(ConditionConfig.Instance.hasColliderMask)
				{
					GuideManager.Instance().WaitForMatchAndGoToNextStep();
				}
			}
		}else if(TileGameManager.Instance.gameStateEnum == GameStateEnum.UseSwappingItem)
		{
			// The swapping item collects two distinct, uncaged containers over two taps and fires
			// on the second one.
			if(!GetCurrentContainer().isCaged)
			{
				if(tileType == TileTypeEnum.Normal || tileType == TileTypeEnum.DiscolourTile || tileType == TileTypeEnum.MatchFive || tileType == TileTypeEnum.MatchT || 
				   tileType == TileTypeEnum.SpecialHorizon || tileType == TileTypeEnum.SpecialVertical || tileType == TileTypeEnum.Super || tileType == TileTypeEnum.TimeBomb || 
				   tileType == TileTypeEnum.TimeBonus)
				{

					// With two containers already chosen, further taps are ignored until the list
					// shrinks.
					if(TileGameManager.Instance.twoSwappingContainers.Count == 2)
					{
						return;
					}
					// A container already chosen is not added again, so tapping the same tile
					// twice keeps the count at one.
					if(TileGameManager.Instance.twoSwappingContainers.Count < 2 && !TileGameManager.Instance.HasHadTheContainerBase(data.tileContainerBase))
					{
						TileGameManager.Instance.twoSwappingContainers.Add(data.tileContainerBase);
						SpawnChoseEffect();
					}
					if(TileGameManager.Instance.twoSwappingContainers.Count == 2)
					{
						GameManager.Instance().ItemSystem.UseItem(ItemType.SwappingItem, data);
						if(ConditionConfig.Instance.hasColliderMask)
						{
							GuideManager.Instance().WaitForMatchAndGoToNextStep();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Marks this tile as chosen with a pooled effect. One frame after spawning, the effect is
	/// moved to the tile's position with z lowered by 0.01, so it sits apart from the tile sprite
	/// on the z axis.
	/// </summary>
	public void SpawnChoseEffect()
	{
		Transform effect = EffectLibrary.GetInstance().GetChoseEffectPrefab();
		_effectObj = ObjectPoolManager.Spawn(effect,GetTransform().position,Quaternion.identity);
		ScheduledTaskManager.main.WaitForFrame(1).Then(()=>{
			Vector3 pos = this.transform.position;
			_effectObj.transform.localPosition = new Vector3(pos.x,pos.y,pos.z - 0.01f);
		});
	}

	/// <summary>
	/// Same one-frame-later positioning as SpawnChoseEffect, written as a coroutine for a given
	/// object.
	/// </summary>
	IEnumerator SpawnSpecialRoutineHorizon(GameObject par)
	{
		yield return null;
		Vector3 pos = this.transform.position;
		par.transform.localPosition = new Vector3(pos.x,pos.y,pos.z - 0.01f);
	}
	
	/// <summary>
	/// Drag handler. Drags under the guide overlay are dropped first. After that, the drag must
	/// start on this tile while the whole board is still, not sliding or dropping, and not being
	/// infected with quick sand.
	/// </summary>
	public void OnDragStart(Gesture gesture){
		if(ConditionConfig.Instance.hasColliderMask)
		{
			RaycastHit2D hit = _rayCaster.CastRayForward(_guideMask);
			if(hit.collider != null)
				return;
		}
		if(gesture.pickObject == selfObject && !TileGameManager.Instance.moveLock && !TileGameManager.Instance.quickSandInfecting &&
		   _currentTile.TestStationaryState() && _currentTile.stateMachine.currentState != _currentTile.switchState && _currentTile.stateMachine.currentState != _currentTile.moveState &&
		   !isBlocked && !TileGameManager.Instance.CheckTilesSliding() && TileGameManager.Instance.CheckIfTilesStill() && !TileGameManager.Instance.CheckTilsDropping() &&
		   !TileGameManager.Instance.inMoveState)
		{
			// With no item mode active, a drag on an uncaged tile starts a move, after resetting
			// the hint timer and the combo count.
			if(TileGameManager.Instance.gameStateEnum == GameStateEnum.None)
			{
				if(TileGameManager.Instance.gameJustStarted)
				{
					TileGameManager.Instance.gameJustStarted = false;
				}
				TileContainerBase container = GetCurrentContainer();
				if(!container.isCaged)
				{
					TileGameManager.Instance.ResetHintCountDownTime();
					TileGameManager.Instance.ResetComboCount();
					TileStateData data = new TileStateData();
					data.gesture = gesture;
					GoMoveState(data);
				}
			}else
			{
				ItemStateDate data = new ItemStateDate();
				data.tileContainerBase = GetCurrentContainer();
				data.gesture = gesture;
				data.useInGame = true;
				// In an item mode, a very short drag of 0.1 seconds or less counts as a tap and
				// applies the item.
				if(gesture.actionTime <= 0.1f)
				{
					UseItemFunction(gesture);
				}
			}
		}
	}
	
	/// <summary>
	/// Converts at most one neighbour to quick sand and returns whether it did. Neighbours are
	/// shuffled so the choice is random. The first one taken must be a filled, normal, uncaged,
	/// unspidered, non-obstacle container holding an unblocked, unbooked piece of a listed kind.
	/// </summary>
	public bool InfectNeighboursToQuickSand()
	{
		bool local = false;
		CacheNeighbours();
		List<TileContainerBase> tempList = RandomizeListTool.RandomizeContainerList(_neighbourContainers);
		foreach(TileContainerBase container in tempList)
		{
			if(container.containerType == TileContainerTypeEnum.Normal && !container.isCaged && !container.isObstacle && !container.isSpidered
			   && container.containerState == TileContainerStateEnum.Filled)
			{
				Tile tempTile = container.GetCurrentTile();
				if(tempTile != null)
				{
					if(tempTile.tileType == TileTypeEnum.Normal || tempTile.tileType == TileTypeEnum.DiscolourTile || tempTile.tileType == TileTypeEnum.TimeBomb || 
					   tempTile.tileType == TileTypeEnum.TimeBonus || tempTile.tileType == TileTypeEnum.MatchFive || tempTile.tileType == TileTypeEnum.MatchT || 
					   tempTile.tileType == TileTypeEnum.SpecialHorizon || tempTile.tileType == TileTypeEnum.SpecialVertical || tempTile.tileType == TileTypeEnum.Super)
					{
						if(!tempTile.isBlocked && !tempTile.isBookedForConvert && !tempTile.isBookedForSlide)
						{
							local = true;
							tempTile.SpawnQuickSand();
							effect.PlayQuickSand(tempTile.GetPosition());
							break;
						}
					}
				}
			}
		}
		return local;
	}
	
	
	/// <summary>
	/// Refills the list with each existing neighbour of the current container in the order down, up,
	/// left, right, up to four entries.
	/// </summary>
	private void CacheNeighbours()
	{
		_neighbourContainers.Clear();
		// Also refreshes the _currentContainer field as a side effect.
		_currentContainer = GetCurrentContainer();
		if(_currentContainer)
		{
			if(_currentContainer.neighborDown != null)
			{
				_neighbourContainers.Add(_currentContainer.neighborDown);
			}
			if(_currentContainer.neighborUp != null)
			{
				_neighbourContainers.Add(_currentContainer.neighborUp);
			}
			if(_currentContainer.neighborLeft != null)
			{
				_neighbourContainers.Add(_currentContainer.neighborLeft);
			}
			if(_currentContainer.neighborRight != null)
			{
				_neighbourContainers.Add(_currentContainer.neighborRight);
			}
		}
	}
	
	/// <summary>
	/// Removes the tile from the manager's active list before returning it to the pool, so the list
	/// does not keep the pooled object.
	/// </summary>
	public void UnspawnMe()
	{
		if(TileGameManager.Instance.activeTiles.Contains(this))
		{
			TileGameManager.Instance.activeTiles.Remove(this);
		}
		ObjectPoolManager.Unspawn(_transform); 
	}
	
	/// <summary>
	/// Quick sand and colour star get their configured layer depth; every other kind gets z 0. Only
	/// the sprite root moves, not the tile's own transform.
	/// </summary>
	public void SetSpriteZ()
	{
		TileConfigData configData = TileGameManager.Instance.configData;
		float local = 0f;
		switch(_tileType)
		{
		case TileTypeEnum.QuickSand:
			local = configData.blockerQuickSandLayer;
			break;
		case TileTypeEnum.ColorStar:
			local = configData.blockerColorStarLayer;
			break;
		}
		_spriteRoot.position = Vector3Helper.ModifyZ(_spriteRoot.position,local);
	}
	
	/// <summary>
	/// Gives this tile a random colour different from its current one, then redresses it according
	/// to its kind. Blocked tiles are left as they are.
	/// </summary>
	public void SwitchTileElementEnum()
	{
		if(!isBlocked)
		{
			// The loop retries until the pick differs from the current colour; with a count of 5
			// the picks range over 1 to 4.
			int local = Random.Range(1,_tileElementTypeCount);
			while(tileElementType == (TileElementEnum)local)
			{
				local = Random.Range(1,_tileElementTypeCount);
			}
			TileElementEnum o = (TileElementEnum)local;
			// Plain kinds only need the element and its item type; special kinds also need their
			// editor dressing and effect recoloured.
			if(tileType == TileTypeEnum.Normal || tileType == TileTypeEnum.TimeBonus || tileType == TileTypeEnum.DiscolourTile)
			{
				tileElementType = o;
				SetEditorNormalTileItemType(tileElementType);
				if(tileType == TileTypeEnum.TimeBomb)
				{
					var t = (TileTimeBomb)currentTile;
					t.ResetSpriteAfterElmentChange();
				}
			}else if(tileType == TileTypeEnum.SpecialHorizon)
			{
				SetEditorElementType(o);
				DressSpecialHorizontalEditor(o);
				ChangeEffect(o);
				SetEditorNormalTileItemType(tileElementType);
			}else if(tileType == TileTypeEnum.SpecialVertical)
			{
				SetEditorElementType(o);
				DressSpecialVerticalEditor(o);
				ChangeEffect(o);
				SetEditorNormalTileItemType(tileElementType);
			}else if(tileType == TileTypeEnum.MatchT)
			{
				SetEditorElementType(o);
				DressSpecialTEditor(o);
				ChangeEffect(o);
				SetEditorNormalTileItemType(tileElementType);
			}else if(tileType == TileTypeEnum.MatchFive)
			{
				// Five-match pieces get only a refreshed effect and no new element.
				ChangeEffect();
			}else if(tileType == TileTypeEnum.TimeBomb)
			{
				// Time bombs take their sprite by name from the bomb type mapped from the new
				// colour.
				SetEditorElementType(o);
				tk2dSprite spr = GetComponentInChildren<tk2dSprite>();
				string n = TileToTimeBombType(o).ToString();
				spr.SetSprite(n);
				SetEditorNormalTileItemType(tileElementType);
			}
		}
	}
	
	
	/// <summary>
	/// Reports whether moving this tile one step in some direction would make a line of three, and
	/// fills _tilePotentialMatch with that line.
	/// </summary>
	public bool CheckPotentialMatch()
	{
		bool local = false;
		TileContainerBase container = GetCurrentContainer();
		if(container == null)
		{
			return local;
		}
		// Sand, spider web, item, spawner, double obstacle, caged, obstacle, blocked and colourless pieces never
		// take part in potential matches.
		if(tileType == TileTypeEnum.SpiderWeb || tileType == TileTypeEnum.Item || tileType == TileTypeEnum.QuickSand || tileType ==TileTypeEnum.Spawner|| tileType == TileTypeEnum.DoubleObstacle ||
		   GetCurrentContainer().isCaged || GetCurrentContainer().isObstacle || isBlocked || tileElementType == TileElementEnum.None){
			return local;
		}
		
		// Cast points must be refreshed from the current position before any directional check
		// casts from them.
		UpdatePotentialRayPosition();
		
		// Directions are tried up, right, down, left, and the first success stops the search, so
		// the list holds only that direction's tiles.
		if(CheckPotentialMatchUp())
		{
			local = true;
		}
		else if(CheckPotentialMatchRight())
		{
			local = true;
		}
		else if(CheckPotentialMatchDown())
		{
			local = true;
		}
		else if(CheckPotentialMatchLeft())
		{
			local = true;
		}
		return local;
	}
	
	/// <summary>
	/// Imagines this tile moved one step up. The up neighbour must be a normal, uncaged,
	/// non-obstacle container holding a tile; with no up neighbour the guard is skipped and the
	/// casts still run. Rays go further up from the target cell, and left and right from it.
	/// </summary>
	private bool CheckPotentialMatchUp()
	{
		bool local = false;
		TileContainerBase tempContainer = GetCurrentContainer().neighborUp;
		if(tempContainer != null)
		{
			if(tempContainer.GetCurrentTile() == null || tempContainer.isObstacle || tempContainer.containerType != TileContainerTypeEnum.Normal ||
			   tempContainer.isCaged || tileElementType == TileElementEnum.None)
			{
				return local;
			}
		}
		_tilePotentialMatch.Clear();
		int count1,count2;
		
		RaycastHit2D[] hits1 = _rayCaster.CastRayUpAll(_upCenterCastPoint,5f,_cLayerMask);
		RaycastHit2D[] hits2 = _rayCaster.CastRayLeftAll(_upLeftCastPoint,5f,_cLayerMask);
		RaycastHit2D[] hits3 = _rayCaster.CastRayRightAll(_upRightCastPoint,5f,_cLayerMask);
		
		count1 = CheckMatch(hits1);
		
		// Two matching tiles in a straight run beyond the target cell, plus this tile, make three.
		if(count1 >= 2)
		{
			local = true;
			// Copy now, because the next CheckMatch call clears _tempMatch.
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		
		// Left and right runs are summed: one matching tile on each side gives 2, which with this
		// tile makes a line of three across.
		count2 = CheckMatch(hits2,hits3);
		
		if(count2 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		// This tile joins the list only when some line was found.
		if(local && !_tilePotentialMatch.Contains(this))
		{
			_tilePotentialMatch.Add(this);
		}
		
		return local;
	}
	
	/// <summary>
	/// Mirror of CheckPotentialMatchUp for a step down: a straight run further down and a crosswise
	/// run through the cell below.
	/// </summary>
	private bool CheckPotentialMatchDown()
	{
		bool local = false;
		TileContainerBase tempContainer = GetCurrentContainer().neighborDown;
		if(tempContainer != null)
		{
			if(tempContainer.GetCurrentTile() == null || tempContainer.isObstacle || tempContainer.containerType != TileContainerTypeEnum.Normal ||
			   tempContainer.isCaged || tileElementType == TileElementEnum.None)
			{
				return local;
			}
		}
		_tilePotentialMatch.Clear();
		int count1,count2;
		
		RaycastHit2D[] hits1 = _rayCaster.CastRayDownAll(_downCenterCastPoint, 5f,_cLayerMask);
		RaycastHit2D[] hits2 = _rayCaster.CastRayLeftAll(_downLeftCastPoint,5f,_cLayerMask);
		RaycastHit2D[] hits3 = _rayCaster.CastRayRightAll(_downRightCastPoint,5f,_cLayerMask);
		
		count1 = CheckMatch(hits1);
		
		if(count1 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		
		count2 = CheckMatch(hits2,hits3);
		
		if(count2 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		if(local && !_tilePotentialMatch.Contains(this))
		{
			_tilePotentialMatch.Add(this);
		}
		return local;
	}
	
	/// <summary>
	/// Mirror for a step left: a straight run further left and a vertical run through the cell on
	/// the left, combining up and down.
	/// </summary>
	private bool CheckPotentialMatchLeft()
	{
		bool local = false;
		TileContainerBase tempContainer = GetCurrentContainer().neighborLeft;
		if(tempContainer != null)
		{
			if(tempContainer.GetCurrentTile() == null || tempContainer.isObstacle || tempContainer.containerType != TileContainerTypeEnum.Normal ||
			   tempContainer.isCaged || tileElementType == TileElementEnum.None)
			{
				return local;
			}
		}
		_tilePotentialMatch.Clear();
		int count1,count2;
		
		RaycastHit2D[] hits1 = _rayCaster.CastRayLeftAll(_leftCenterCastPoint,5f,_cLayerMask);
		RaycastHit2D[] hits2 = _rayCaster.CastRayUpAll(_upLeftCastPoint, 5f,_cLayerMask);
		RaycastHit2D[] hits3 = _rayCaster.CastRayDownAll(_downLeftCastPoint,5f,_cLayerMask);
		
		count2 = CheckMatch(hits1);
		
		if(count2 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		
		count1 = CheckMatch(hits2,hits3);
		
		if(count1 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		
		if(local && !_tilePotentialMatch.Contains(this))
		{
			_tilePotentialMatch.Add(this);
		}
		
		return local;
	}
	
	/// <summary>
	/// Mirror for a step right: a straight run to the right and a vertical run through the cell on
	/// the right.
	/// </summary>
	private bool CheckPotentialMatchRight()
	{
		bool local = false;
		TileContainerBase tempContainer = GetCurrentContainer().neighborRight;
		if(tempContainer != null)
		{
			if(tempContainer.GetCurrentTile() == null || tempContainer.isObstacle || tempContainer.containerType != TileContainerTypeEnum.Normal ||
			   tempContainer.isCaged || tileElementType == TileElementEnum.None)
			{
				return local;
			}
		}
		_tilePotentialMatch.Clear();
		int count1,count2;

		RaycastHit2D[] hits1 = _rayCaster.CastRayRightAll(_rightCenterCastPoint,5f,_cLayerMask);
		RaycastHit2D[] hits2 = _rayCaster.CastRayUpAll(_upRightCastPoint,5f,_cLayerMask);
		RaycastHit2D[] hits3 = _rayCaster.CastRayDownAll(_downRightCastPoint,5f,_cLayerMask);
		
		count2 = CheckMatch(hits1);
		
		if(count2 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		
		count1 = CheckMatch(hits2,hits3);
		
		if(count1 >= 2)
		{
			local = true;
			foreach(Tile tile in _tempMatch)
			{
				if(!_tilePotentialMatch.Contains(tile))
				{
					_tilePotentialMatch.Add(tile);
				}
			}
		}
		
		if(local && !_tilePotentialMatch.Contains(this))
		{
			_tilePotentialMatch.Add(this);
		}
		
		return local;
	}
	
	/// <summary>
	/// Counts the unbroken run of same-coloured matchable tiles along the hits, in the order given.
	/// It stops at the first empty, unfilled, blocked or differently coloured cell. A run shorter
	/// than 2 counts as 0 and clears _tempMatch, so callers only need to test for at least 2.
	/// </summary>
	private int CheckMatch(RaycastHit2D[] hits)
	{
		int local = 0;
		_tempMatch.Clear();
		
		if(hits != null && hits.Length > 0)
		{
			foreach(RaycastHit2D hit in hits)
			{
				TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentMatchableTile();
				// The spider-web and colourless tests read this tile, not the hit one, so such a
				// tile matches nothing at all.
				if(tile == null || container.containerState == TileContainerStateEnum.Unfilled
				   || tile.tileElementType != _tileElementType || tile.isBlocked || tileType == TileTypeEnum.SpiderWeb ||tileElementType == TileElementEnum.None)
				{
					break;
				}
				else
				{
					local++;
					_tempMatch.Add(tile);
				}
			}
		}
		if(local < 2)
		{
			local = 0;
			_tempMatch.Clear();
		}
		return local;
	}
	
	/// <summary>
	/// Two-sided version: each array is walked separately and stops at its own first break, but the
	/// threshold of 2 applies to the total. For instance runs of 1 and 1 give 2 and are kept, while
	/// 1 and 0 give 0.
	/// </summary>
	private int CheckMatch(RaycastHit2D[] hitsOne, RaycastHit2D[] hitsTwo)
	{
		int local = 0;
		_tempMatch.Clear();
		
		if(hitsOne != null && hitsOne.Length > 0)
		{
			foreach(RaycastHit2D hit in hitsOne)
			{
				TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentMatchableTile();
				if(tile == null || container.containerState == TileContainerStateEnum.Unfilled
				   || tile.tileElementType != _tileElementType || tileType == TileTypeEnum.SpiderWeb || tile.isBlocked || tileElementType == TileElementEnum.None)
				{
					break;
				}
				else
				{
					local++;
					_tempMatch.Add(tile);
				}
			}
		}
		// _tempMatch is not cleared between the two walks, so tiles from both sides end up in it.
		if(hitsTwo != null && hitsTwo.Length > 0)
		{
			foreach(RaycastHit2D hit in hitsTwo)
			{
				TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentMatchableTile();
				if(tile == null || container.containerState == TileContainerStateEnum.Unfilled
				   || tile.tileElementType != _tileElementType || tileType == TileTypeEnum.SpiderWeb || tile.isBlocked || tileElementType == TileElementEnum.None)
				{
					break;
				}
				else
				{
					local++;
					_tempMatch.Add(tile);
				}
			}
		}
		if(local < 2)
		{
			local = 0;
			_tempMatch.Clear();
		}
		return local;
	}
	
	/// <summary>
	/// Detects an existing line of three through this tile, looking only right and down. Counts
	/// start at 1 for this tile, so a count above 2 means three in a row. For every such line
	/// found, the first Normal, Discolour, TimeBomb or TimeBonus tile of that line gets a new
	/// colour; a line with none of them is not counted as matched.
	/// </summary>
	public bool CheckTileMatched()
	{
		bool local = false;
		bool rowMatched = false;
		bool colMatched = false;
		int matchRowCount = 1;
		int matchColCount = 1;
		
		// Cast points follow the current position, so they are refreshed before casting.
		UpdateRayPosition();
		
		RaycastHit2D[] hit_1 = _rayCaster.CastRayRightAll(_rightRayCastPoint,5f,_cLayerMask);
		if(hit_1 != null && hit_1.Length > 0)
		{
			foreach(RaycastHit2D hit in hit_1)
			{
				TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentTile();
				// Unlike CheckMatch, this reads the current tile rather than the matchable one and
				// does not skip blocked tiles.
				if(tile == null || container.containerState == TileContainerStateEnum.Unfilled
				   || tile.tileElementType != _tileElementType || tileType == TileTypeEnum.SpiderWeb || tileElementType == TileElementEnum.None)
				{
					break;
				}
				else
				{
					matchRowCount ++;
				}
			}
		}
		
		RaycastHit2D[] hit_2 = _rayCaster.CastRayDownAll(_downRayCastPoint,5f,_cLayerMask);
		if(hit_2 != null && hit_2.Length > 0)
		{
			foreach(RaycastHit2D hit in hit_2)
			{
				TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentTile();
				if(tile == null || container.containerState == TileContainerStateEnum.Unfilled
				   || tile.tileElementType != _tileElementType|| tileType == TileTypeEnum.SpiderWeb || tileElementType == TileElementEnum.None)
				{
					break;
				}
				else
				{
					matchColCount ++;
				}
			}
		}
		
		if(matchRowCount > 2)
		{
			rowMatched = true;
		}
		
		if(rowMatched)
		{
			// Counting broke at the first mismatch, so the first matchRowCount minus one hits are
			// exactly the counted cells; a count of 3 visits indices 0 and 1.
			for(int i = 0; i < matchRowCount - 1; i++)
			{
				TileContainerBase container = hit_1[i].collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentTile();
				// Only the first recolourable tile is changed, and its new colour differs from the
				// line's colour, which breaks this line; specials in the line are left alone.
				if(tile._tileType == TileTypeEnum.Normal || tile.tileType == TileTypeEnum.DiscolourTile || tile.tileType == TileTypeEnum.TimeBomb || tile.tileType == TileTypeEnum.TimeBonus)
				{
					local = true;
					SwitchNeighbourTileEnum(tile);
					break;
				}
			}
		}
		
		if(matchColCount > 2)
		{
			colMatched = true;
		}
		
		if(colMatched)
		{
			for(int i = 0; i < matchColCount - 1; i++)
			{
				TileContainerBase container = hit_2[i].collider.GetComponent<TileContainerBase>();
				Tile tile = container.GetCurrentTile();
				if(tile._tileType == TileTypeEnum.Normal || tile.tileType == TileTypeEnum.DiscolourTile || tile.tileType == TileTypeEnum.TimeBomb || tile.tileType == TileTypeEnum.TimeBonus)
				{
					local = true;
					SwitchNeighbourTileEnum(tile);
					break;
				}
			}
		}
		return local;
	}
	
	/// <summary>
	/// Picks a colour different from the given tile's current one, using this tile's colour count
	/// as the bound, and applies it through SetNormalTileItemType.
	/// </summary>
	private void SwitchNeighbourTileEnum(Tile _tile)
	{
		int local = Random.Range(1,_tileElementTypeCount);
		while(_tile.tileElementType == (TileElementEnum)local)
		{
			local = Random.Range(1,_tileElementTypeCount);
		}
		_tile.tileElementType = (TileElementEnum)local;
		_tile.SetNormalTileItemType(_tile.tileElementType);
	}
	
	/// <summary>
	/// Picks the double-special strategy from doubleSpecialType, playing a sound for the
	/// ConvertSameColorToSpecialMatch and ClearScreenMatch kinds. It then reports a combo of 2 to
	/// the hamster, and to the enemy in battle levels, before running the merge.
	/// </summary>
	public void DoubleSpecialMerge(TileStateData data)
	{
		if(doubleSpecialType == DoubleSpecialEnum.StripeMatch)
		{
			_doubleSpecialMatch = new StripeMatch(this);
		}else if(doubleSpecialType == DoubleSpecialEnum.MixedCrossMatch)
		{
			_doubleSpecialMatch = new MixedCrossMatch(this);
		}else if(doubleSpecialType == DoubleSpecialEnum.ConvertSameColorToSpecialMatch)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("FiveAndSpecialMatch"));
			_doubleSpecialMatch = new ConvertSameColorToSpecialMatch(this);
		}else if(doubleSpecialType == DoubleSpecialEnum.CombinationCrossMatch)
		{
			_doubleSpecialMatch = new StriptnTMatch(this);
		}else if(doubleSpecialType == DoubleSpecialEnum.DoubleTCrossMatch)
		{
			_doubleSpecialMatch = new DoubleTMatch(this);
		}else if(doubleSpecialType == DoubleSpecialEnum.ClearScreenMatch)
		{
			SoundManager.PlaySFX(SoundManager.LoadFromGroup("FiveAndSpecialMatch"));
			_doubleSpecialMatch = new ClearScreenMatch(this);
		}

		if(_doubleSpecialMatch != null)
		{
			NotifyUtil.SendNotifyToHamster("Combo",2);
			if(ConditionConfig.Instance.levelType == LevelEnum.Battle)
			{
				NotifyUtil.SendNotifyToEnemy("Combo",2);
			}
			_doubleSpecialMatch.DoubleSpecialMerge(data);
		}

	}
	
	public void Hide()
	{
		if(_tileSprite)
		{
			_tileSprite.GetComponent<Renderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// A disabled collider is not hit by 2D raycasts, so a muted tile cannot be picked or found by
	/// the match rays.
	/// </summary>
	public void Mute(bool toggle)
	{
		if(toggle)
		{
			_collider.enabled = false;
		}else
		{
			_collider.enabled = true;
		}
	}
	
	public void Show()
	{
		_tileSprite.GetComponent<Renderer>().enabled = true;
	}
	
	/// <summary>
	/// Falls back to a child search when Awake found no sprite and the root was never cached.
	/// </summary>
	public Transform GetSpriteRoot()
	{
		if(_spriteRoot != null)
		{
			return _spriteRoot;
		}
		return GetComponentInChildren<tk2dSprite>().transform.parent;
	}
	
	/// <summary>
	/// Walks up to 30 units upward through the column and asks each normal, ceiling or spawner
	/// container to recompute its ground. The first obstacle ends the walk, so containers above it
	/// are left unchanged.
	/// </summary>
	public void UpdateContainersGroundUpwards()
	{
		RaycastHit2D[] hits = _rayCaster.CastRayUpAll(_upRayCastPoint,30f,_cLayerMask);
		if(hits != null && hits.Length > 0)
		{
			foreach(RaycastHit2D hit in hits)
			{
				TileContainerBase container = hit.collider.GetComponent<TileContainerBase>();
				if(container)
				{
					if(container.isObstacle){
						break;
					}
					if(container.containerType == TileContainerTypeEnum.Normal 
					   || container.containerType == TileContainerTypeEnum.Ceiling
					   || container.containerType == TileContainerTypeEnum.Spawner)
					{
						container.UpdateGroundContainer();
					}
				}else
				{
					Debug.LogError("couldn't find container when update upward container's ground.");
				}
			}
		}
	}
	
	public TileConfigData GetConfigData()
	{
		return _configData;
	}
	
	public void OnGroundContainerReached(TileBaseState inState)
	{
		if(OnGroundContainerReachedEvent != null)
		{
			OnGroundContainerReachedEvent(inState);
		}
	}

	public void OnAnimationComplete()
	{
		if(OnAnimationCompleteEvent != null)
		{
			OnAnimationCompleteEvent();
		}
	}

	public void OnDelayContainerBelowEmpty(TileContainerBase container)
	{
		if(OnDelayContainerBelowDestroiedEvent != null)
		{
			OnDelayContainerBelowDestroiedEvent(container);
		}
	}

	public void OnContainerTileDestroy(TileContainerBase container)
	{
		if(OnContainerTileDestroyEvent != null)
		{
			OnContainerTileDestroyEvent(container);
		}
	}
	
	/// <summary>
	/// Turns this tile into a five-match piece unless it is already being destroyed. A match-made
	/// conversion runs ConvertFive and reports a combo. An item-made one clears the flag, sets the
	/// kind directly and leaves the tile colourless with no item type.
	/// </summary>
	public void ConvertToFive()
	{
		if(!_currentTile.TestDestroyState())
		{
			TileContainerBase container = GetCurrentContainer();
			_currentTile.ResetWhenConvert();
			if(!convertedByItem)
			{
				ConvertFive(container);
				NotifyUtil.SendNotifyToHamster("Combo",2);
				if(ConditionConfig.Instance.levelType == LevelEnum.Battle)
				{
					NotifyUtil.SendNotifyToEnemy("Combo",2);
				}
			}else
			{
				convertedByItem = false;
				PlayConvertAnimation();
				SetNewlyConverted(10);
				tileType = TileTypeEnum.MatchFive;
				_currentTile.Refresh();
				_itemType = ItemTypeEnum.None;
				_tileElementType = TileElementEnum.None;
			}
		}
	}
	
	/// <summary>
	/// Reports this tile as destroyed to its neighbours and container, counts its item, then
	/// changes its kind. The switch chose its case from the old kind before tileType is reassigned,
	/// so a special being converted first fires its own effect with this tile as the source. Super
	/// and five-match pieces keep their kind.
	/// </summary>
	private void ConvertFive(TileContainerBase container)
	{
		effect.PlayMomentFlashEffect(container.GetPosition());
		OnNeighbourDestroied(this);
		container.OnTileDestroied(this);
		TileGameManager.Instance.IncreaseItemCount(itemType);
		PlayConvertAnimation();
		newlyConverted = true;
		// Keeps the tile marked as newly converted for the next 10 LateUpdate frames.
		SetNewlyConverted(10);
		TileStateData data = new TileStateData();
		data.sourceTile = this;
		switch(_tileType)
		{
		default:
			break;
		case TileTypeEnum.Normal:
		case TileTypeEnum.DiscolourTile:
		case TileTypeEnum.TimeBomb:
		case TileTypeEnum.TimeBonus:
			tileType = TileTypeEnum.MatchFive;
			_currentTile.Refresh();
			break;
		case TileTypeEnum.MatchT:
			tileType = TileTypeEnum.MatchFive;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchT);
			DestructT(data);
			break;
		case TileTypeEnum.SpecialHorizon:
			tileType = TileTypeEnum.MatchFive;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			DestructHorizontal(data);
			break;
		case TileTypeEnum.SpecialVertical:
			tileType = TileTypeEnum.MatchFive;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			DestructVertical(data);
			break;
		case TileTypeEnum.Super:
		case TileTypeEnum.MatchFive:
			break;
		}
	}
	
	/// <summary>
	/// Same flow as ConvertToFive for the T piece. An item-made conversion also removes any child
	/// UnspawnEffect before changing kind, and keeps the colour.
	/// </summary>
	public void ConvertToT()
	{
		if(!_currentTile.TestDestroyState())
		{
			_currentTile.ResetWhenConvert();
			TileContainerBase container = GetCurrentContainer();
			if(!convertedByItem)
			{
				ConvertT(container);
			}else
			{
				convertedByItem = false;
				PlayConvertAnimation();
				SetNewlyConverted(10);

				UnspawnEffect unspawn = GetComponentInChildren<UnspawnEffect>();
				if(unspawn != null)
				{
					unspawn.Unspawn();
				}
				tileType = TileTypeEnum.MatchT;
				_currentTile.Refresh();
			}
		}
	}
	
	/// <summary>
	/// As ConvertFive, but the new kind is MatchT and any child UnspawnEffect is removed first. A T
	/// piece converted again fires its T effect before becoming a T.
	/// </summary>
	private void ConvertT(TileContainerBase container)
	{
		effect.PlayMomentFlashEffect(container.GetPosition());
		OnNeighbourDestroied(this);
		container.OnTileDestroied(this);
		TileGameManager.Instance.IncreaseItemCount(itemType);
		PlayConvertAnimation();
		newlyConverted = true;
		SetNewlyConverted(10);
		TileStateData data = new TileStateData();
		data.sourceTile = this;
		UnspawnEffect unspawn = GetComponentInChildren<UnspawnEffect>();
		if(unspawn != null)
		{
			unspawn.Unspawn();
		}
		switch(_tileType)
		{
		default:
			break;
		case TileTypeEnum.Normal:
		case TileTypeEnum.DiscolourTile:
		case TileTypeEnum.TimeBomb:
		case TileTypeEnum.TimeBonus:
			tileType = TileTypeEnum.MatchT;
			_currentTile.Refresh();
			break;
		case TileTypeEnum.MatchT:
			tileType = TileTypeEnum.MatchT;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchT);
			DestructT(data);
			break;
		case TileTypeEnum.SpecialHorizon:
			tileType = TileTypeEnum.MatchT;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			DestructHorizontal(data);
			break;
		case TileTypeEnum.SpecialVertical:
			tileType = TileTypeEnum.MatchT;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			DestructVertical(data);
			break;
		case TileTypeEnum.Super:
		case TileTypeEnum.MatchFive:
			break;
		}
	}
	
	/// <summary>
	/// Same pattern as ConvertToT, producing a horizontal special.
	/// </summary>
	public void ConvertToSpecialHorizon()
	{
		if(!_currentTile.TestDestroyState())
		{
			TileContainerBase container = GetCurrentContainer();
			_currentTile.ResetWhenConvert();
			if(!convertedByItem)
			{
				ConvertHorizontial(container);
			}else
			{
				convertedByItem = false;
				PlayConvertAnimation();
				SetNewlyConverted(10);

				UnspawnEffect unspawn = GetComponentInChildren<UnspawnEffect>();
				if(unspawn != null)
				{
					unspawn.Unspawn();
				}
				tileType = TileTypeEnum.SpecialHorizon;
				_currentTile.Refresh();
			}
		}
	}
	
	/// <summary>
	/// Same sequence as ConvertT with SpecialHorizon as the new kind; old specials still fire their
	/// own destruction first.
	/// </summary>
	private void ConvertHorizontial(TileContainerBase container)
	{
		effect.PlayMomentFlashEffect(container.GetPosition());
		OnNeighbourDestroied(this);
		container.OnTileDestroied(this);
		TileGameManager.Instance.IncreaseItemCount(itemType);
		PlayConvertAnimation();
		newlyConverted = true;
		SetNewlyConverted(10);
		TileStateData data = new TileStateData();
		data.sourceTile = this;
		UnspawnEffect unspawn = GetComponentInChildren<UnspawnEffect>();
		if(unspawn != null)
		{
			unspawn.Unspawn();
		}
		switch(_tileType)
		{
		default:
			break;
		case TileTypeEnum.Normal:
		case TileTypeEnum.DiscolourTile:
		case TileTypeEnum.TimeBomb:
		case TileTypeEnum.TimeBonus:
			tileType = TileTypeEnum.SpecialHorizon;
			_currentTile.Refresh();
			break;
		case TileTypeEnum.MatchT:
			tileType = TileTypeEnum.SpecialHorizon;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchT);
			DestructT(data);
			break;
		case TileTypeEnum.SpecialHorizon:
			tileType = TileTypeEnum.SpecialHorizon;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			DestructHorizontal(data);
			break;
		case TileTypeEnum.SpecialVertical:
			tileType = TileTypeEnum.SpecialHorizon;
			_currentTile.Refresh();
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			DestructVertical(data);
			break;
		case TileTypeEnum.Super:
		case TileTypeEnum.MatchFive:
			break;
		}
	}
	
	/// <summary>
	/// Same pattern as ConvertToT, producing a vertical special.
	/// </summary>
	public void ConvertToSpecialVertical()
	{
		if(!_currentTile.TestDestroyState())
		{
			TileContainerBase container = GetCurrentContainer();
			_currentTile.ResetWhenConvert();
			if(!convertedByItem)
			{
				ConvertVertical(container);
			}else
			{
				convertedByItem = false;
				PlayConvertAnimation();
				SetNewlyConverted(10);

				UnspawnEffect unspawn = GetComponentInChildren<UnspawnEffect>();
				if(unspawn != null)
				{
					unspawn.Unspawn();
				}
				tileType = TileTypeEnum.SpecialVertical;
				_currentTile.Refresh();
			}

		}
	}
	
	/// <summary>
	/// Same as ConvertHorizontial with SpecialVertical as the result; here the item count is raised
	/// before Refresh, whereas the other converters raise it after.
	/// </summary>
	private void ConvertVertical(TileContainerBase container)
	{
		effect.PlayMomentFlashEffect(container.GetPosition());
		OnNeighbourDestroied(this);
		container.OnTileDestroied(this);
		TileGameManager.Instance.IncreaseItemCount(itemType);
		PlayConvertAnimation();
		newlyConverted = true;
		SetNewlyConverted(10);
		TileStateData data = new TileStateData();
		data.sourceTile = this;
		UnspawnEffect unspawn = GetComponentInChildren<UnspawnEffect>();
		if(unspawn != null)
		{
			unspawn.Unspawn();
		}
		switch(_tileType)
		{
		default:
			break;
		case TileTypeEnum.Normal:
		case TileTypeEnum.DiscolourTile:
		case TileTypeEnum.TimeBomb:
		case TileTypeEnum.TimeBonus:
			tileType = TileTypeEnum.SpecialVertical;
			_currentTile.Refresh();
			break;
		case TileTypeEnum.MatchT:
			tileType = TileTypeEnum.SpecialVertical;
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchT);
			_currentTile.Refresh();
			DestructT(data);
			break;
		case TileTypeEnum.SpecialHorizon:
			tileType = TileTypeEnum.SpecialVertical;
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			_currentTile.Refresh();
			DestructHorizontal(data);
			break;
		case TileTypeEnum.SpecialVertical:
			tileType = TileTypeEnum.SpecialVertical;
			TileGameManager.Instance.IncreaseItemCount(ItemTypeEnum.MatchSpecial);
			_currentTile.Refresh();
			DestructVertical(data);
			break;
		case TileTypeEnum.Super:
		case TileTypeEnum.MatchFive:
			break;
		}
	}
	
	/// <summary>
	/// Places a quick-sand blocker on this tile's position; the blocker replaces this tile once it
	/// has faded in.
	/// </summary>
	public void SpawnQuickSand()
	{
		TileStateData data = new TileStateData();
		data.targetPosition = _transform.position;
		data.tileType = TileTypeEnum.QuickSand;
		SpawnBlocker(data);
	}
	
	/// <summary>
	/// Spawns a pooled blocker tile at the target position and hands the rest to
	/// SpawnBlockerRoutine, which runs on this tile.
	/// </summary>
	public void SpawnBlocker(TileStateData data)
	{
		Vector3 pos = data.targetPosition;
		Transform local = AssetLibrary.Instance.GetTileBlocker();
		GameObject obj = ObjectPoolManager.Spawn(local,pos,Quaternion.identity);
		StartCoroutine(SpawnBlockerRoutine(obj,data));
	}
	
	IEnumerator SpawnBlockerRoutine(GameObject obj,TileStateData data)
	{
		float fadeTime = 0.5f;
		Tile tile = obj.GetComponent<Tile>();
		// A pooled tile may already carry its behaviour objects, so InitTile runs only when they
		// are missing.
		if(!tile.initialized)
		{
			tile.InitTile();
		}
		// Setting alpha to 0 before the frame wait keeps the new tile invisible until it is
		// configured.
		tile.tileSprite.color = new Color(tile.tileSprite.color.r,tile.tileSprite.color.g,tile.tileSprite.color.b,0f);
		yield return null;
		tile.isBlocked = false;
		tile.tileElementType = TileElementEnum.None;
		tile.tileType = data.tileType;
		tile.SetSpriteZ();
		// The new tile becomes pickable and this one stops being pickable, so input during the
		// fade goes to the blocker.
		tile.Mute(false);
		Mute(true);
		// The suffix is appended each time the pooled object is reused, so the name grows with
		// each reuse.
		tile.name += Random.Range(0,1000).ToString();
		tile.GetTransform().parent = TileGameManager.Instance.tileGroupTransform;
		tile.FadeInTile(fadeTime);
		TileGameManager.Instance.AddQuickSand(tile);
		
		// This tile goes back to the pool only after the fade time, so the blocker is fully shown
		// before this tile disappears.
		yield return new WaitForSeconds(fadeTime);
		UnspawnMe();
	}

	/// <summary>
	/// Marks the tile as newly converted for the given number of frames; LateUpdate clears the flag
	/// when the count runs out.
	/// </summary>
	public void SetNewlyConverted(int frame)
	{
		newlyConverted = true;
		newlyConvertCountDown = frame;
		newlyConvertSet = false;
	}

	/// <summary>
	/// Frames left before LateUpdate clears newlyConverted.
	/// </summary>
	private int newlyConvertCountDown;
	/// <summary>
	/// Set once the flag has been cleared, so the clearing happens only once per SetNewlyConverted
	/// call.
	/// </summary>
	private bool newlyConvertSet;

	/// <summary>
	/// With a count of 10, the count reaches 0 on the tenth LateUpdate and newlyConverted is
	/// cleared in that same call. A fresh tile starts with a count of 0, so its first LateUpdate
	/// clears the flag at once.
	/// </summary>
	void LateUpdate()
	{
		if(newlyConvertCountDown > 0)
		{
			newlyConvertCountDown --;
		}
		if(!newlyConvertSet)
		{
			if(newlyConvertCountDown <= 0)
			{
				newlyConverted = false;
				newlyConvertSet = true;
			}
		}
	}
	
	/// <summary>
	/// factor is the fade duration in seconds.
	/// </summary>
	public void FadeInTile(float factor)
	{
		StartCoroutine(FadeInTileRoutine(factor));
	}
	
	/// <summary>
	/// While the fade runs, the manager's quickSandInfecting flag stays raised, which makes
	/// OnDragStart reject drags. elapsedTime advances by deltaTime over factor, so a factor of 0.5
	/// takes about 30 frames at 60 frames per second. The last step uses a value of at least 1,
	/// which Lerp clamps, so alpha ends at exactly 1.
	/// </summary>
	IEnumerator FadeInTileRoutine(float factor)
	{
		TileGameManager.Instance.quickSandInfecting = true;
		float elapsedTime = 0;
		float alpha = 0;
		Color col = _tileSprite.color;
		while(elapsedTime < 1)
		{
			elapsedTime += Time.deltaTime / factor;
			alpha = Mathf.Lerp(0,1,elapsedTime);
			_tileSprite.color = new Color(col.r,col.g,col.b,alpha);
			yield return null;
		}
		TileGameManager.Instance.quickSandInfecting = false;
	}
	
	public void FadeOutTile(float factor)
	{
		StartCoroutine(FadeOutTileRoutine(factor));
	}
	
	/// <summary>
	/// Same timing as the fade-in but from alpha 1 to 0, after which the tile returns itself to the
	/// pool.
	/// </summary>
	IEnumerator FadeOutTileRoutine(float factor)
	{
		float elapsedTime = 0;
		float alpha = 1;
		Color col = _tileSprite.color;
		while(elapsedTime < 1)
		{
			elapsedTime += Time.deltaTime / factor;
			alpha = Mathf.Lerp(1,0,elapsedTime);
			_tileSprite.color = new Color(col.r,col.g,col.b,alpha);
			yield return null;
		}
		UnspawnMe();
	}
	
	/// <summary>
	/// Animator state hashes are computed once; comparing them with the current state keeps a
	/// running land or convert animation from restarting.
	/// </summary>
	private int _landAnimationHash = Animator.StringToHash("Base.Land");
	private int _convertHash = Animator.StringToHash("Base.Convert");
	
	public void PlayDropVerticalAnimation()
	{
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash != _landAnimationHash)
		{
			// Playing at normalised time 0 starts the state from its first frame.
			_animator.Play(_landAnimationHash,0,0);
		}
	}
	
	public void PlayConvertAnimation()
	{
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash != _convertHash)
		{
			_animator.Play(_convertHash,0,0);
		}
	}
	
	/// <summary>
	/// The hint flag changes only when an animator exists and the tile is not being destroyed, so a
	/// tile mid-destruction keeps its current animation.
	/// </summary>
	public void ToggleHintAnimation(bool toggle)
	{
		if(toggle)
		{
			if(_animator != null && !_currentTile.TestDestroyState())
			{
				_animator.SetBool("isHint",true);		
			}
		}else
		{
			if(_animator != null && !_currentTile.TestDestroyState())
			{
				_animator.SetBool("isHint",false);			
			}
		}
	}
	
	/// <summary>
	/// Removing handlers that are not attached has no effect on C# events, so unsubscribing in both
	/// OnDisable and OnDestroy does no harm.
	/// </summary>
	void OnDisable()
	{
		UnsubscribeDragEvent();
	}
	
	void OnDestroy()
	{
		UnsubscribeDragEvent();
	}

}
