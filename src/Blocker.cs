/*
 * Puts a blocker on a board cell and hands its type-specific behaviour to a BlockerBase object
 * that InitBlocker builds from the blocker type. The blocker finds the container under it by
 * casting a ray forward into the TileContainer layer. It forwards that container's tile, blocker
 * and neighbour destruction events to its own events, which the behaviour objects subscribe to.
 * LateUpdateEvent fires every frame so behaviours can finish their destruction after all updates.
 * The blocker also acts on taps while an item state is active, and it sets the sprite and depth
 * for editor setup.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Blocker : MonoBehaviour
{		
	/// <summary>
	/// Raised with the destroyed blocker when the current container reports one; OnBlockerDestroied
	/// relays it, so behaviour objects listen on the blocker rather than on the container.
	/// </summary>
	public delegate void BlockerDestroiedHandler(Blocker destroiedBlocker);
	public event BlockerDestroiedHandler OnBlockerDestriedEvent;
	
	public delegate void tileDestroiedHandler(TileBehaviour destroiedTile);
	public event tileDestroiedHandler OnTileDestriedEvent;
	
	/// <summary>
	/// Set by SetNewlyConvertRoutine for one frame; the cracked-stone behaviour ignores neighbour
	/// destructions while it is true.
	/// </summary>
	public bool newlyConverted = false;
    public bool speciallyDestroied = false;
	public bool isDestroiedByHammer = false;
    BoxCollider2D _collider;
    public TileStateMachine stateMachine;
	
	/// <summary>
	/// Serialized so the type chosen in the editor carries into play; Start builds the behaviour
	/// from it.
	/// </summary>
	[SerializeField]
	BlockerTypeEnum _blockerType;
    BlockerElementEnum _blockerElementType;
	
	tk2dSprite _blockerSprite;
	TileContainerBase _currentContainer;
	[SerializeField]
	int _durability;
    /// <summary>
    /// Type-specific behaviour built by InitBlocker; Destruct calls its Destroy, so any type that
    /// reaches that call needs one.
    /// </summary>
    public BlockerBase _currentBlocker;
    public RayCaster rayCaster;
	
	Transform _transform;
	/// <summary>
	/// TileContainer layer mask, cached in Awake and used by GetCurrentContainer and the upward
	/// cast.
	/// </summary>
	int _cLayerMask;
	
	/// <summary>
	/// Assigning a different type rebuilds the behaviour through InitBlocker; assigning the current
	/// type does nothing. The editor setters write the field directly and bypass this.
	/// </summary>
	public BlockerTypeEnum blockerType
	{
		get{ return _blockerType;}
		set
		{
			if (_blockerType != value)
			{
				_blockerType = value;
                InitBlocker(_blockerType);
			}
		}
	}

    public BlockerElementEnum blockerElementType
    {
        get { return _blockerElementType; }
        set { _blockerElementType = value; }
    }

	public tk2dSprite blockerSprite
	{
		get { return _blockerSprite; }
	}
	
	public TileContainerBase currentContainer
	{
		get{return _currentContainer;}
	}
	
	public int durability
	{
		get{return _durability;}
		set{_durability = value;}
	}
	
	Vector2 _tileSize;
	public Vector2 tileSize
	{
		get{ return _tileSize; }
	}
	
	
	Vector3 _rightOffset;
	Vector3 _rightRayCastPoint;
	Vector3 _leftOffset;
	Vector3 _leftRayCastPoint;
	Vector3 _upOffset;
	Vector3 _upRayCastPoint;
	Vector3 _downOffset;
	Vector3 _downRayCastPoint;
	
	GameObject _selfObject;
	
	public GameObject selfObject
	{
		get{ return _selfObject; }
	}
	
	/// <summary>
	/// Awake runs before the first OnEnable and already subscribes, so removing each handler before
	/// adding it keeps exactly one subscription per event across disable and enable cycles.
	/// </summary>
	void OnEnable()
	{
		SubscribeTapEvent();
		if (_currentContainer != null)
		{
			_currentContainer.OnTileDestriedEvent -= OnTileDestroied;
			_currentContainer.OnBlockerDestriedEvent -= OnBlockerDestroied;
			_currentContainer.OnTileNeighbourDestroiedEvent -= OnTileNeighbourDestroied;
			_currentContainer.OnTileDestriedEvent += OnTileDestroied;
			_currentContainer.OnBlockerDestriedEvent += OnBlockerDestroied;
			_currentContainer.OnTileNeighbourDestroiedEvent += OnTileNeighbourDestroied;
		}
	}
	
	/// <summary>
	/// Raised once per frame from LateUpdate; behaviour objects hook it to finish destruction after
	/// every Update of the frame has run.
	/// </summary>
	public delegate void LateUpdateDelegate();
	public event LateUpdateDelegate LateUpdateEvent;
	/// <summary>
	/// Order matters here. The mask and the ray caster must exist before GetCurrentContainer casts,
	/// and the sprite must be found before its size is read. A blocker over no container gets null,
	/// and the subscriptions below then throw.
	/// </summary>
	void Awake()
	{
		_transform = transform;
		_selfObject = gameObject;
		_cLayerMask = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
		
		rayCaster = GetComponentInChildren<RayCaster>();
		_collider = _transform.GetComponent<BoxCollider2D>();

		_currentContainer = GetCurrentContainer();
		_currentContainer.OnTileDestriedEvent += OnTileDestroied;
		_currentContainer.OnBlockerDestriedEvent += OnBlockerDestroied;
		_currentContainer.OnTileNeighbourDestroiedEvent += OnTileNeighbourDestroied;
		
		_blockerSprite = GetComponentInChildren<tk2dSprite>();
		// Size is the untrimmed sprite bounds times the sprite scale; bounds of 0.8 by 0.8 at
		// scale 1.25 give 1 by 1.
		_tileSize = new Vector2(_blockerSprite.GetCurrentSpriteDef().GetUntrimmedBounds().size.x * _blockerSprite.scale.x, _blockerSprite.GetCurrentSpriteDef().GetUntrimmedBounds().size.y * _blockerSprite.scale.y);
		// Depends on _currentContainer, assigned above.
		InitRayPosition();
		
	}	
	/// <summary>
	/// The behaviour is built here rather than in Awake because its constructor reads
	/// currentContainer and blockerSprite, which Awake fills in.
	/// </summary>
	void Start()
	{
        InitBlocker(_blockerType);
	}
	
	void SubscribeTapEvent()
    {
        // Every enabled blocker receives every tap; OnUseItem filters by container.
        EasyTouch.On_SimpleTap += OnUseItem;
    }
	
	void LateUpdate()
	{
		if(LateUpdateEvent != null)
		{
			// A handler that removes itself during this call still completes; it just isn't called
			// next frame.
			LateUpdateEvent();
		}
	}

	
	void UnsubscribeTapEvent()
    {
        EasyTouch.On_SimpleTap -= OnUseItem;
    }
	
	/// <summary>
	/// Applies the active item to this blocker's cell when a tap lands on it and the board is idle.
	/// </summary>
	void OnUseItem(Gesture gesture)
	{
		Vector3 cameraVector = Camera.main.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 0));
		TileContainerBase currentContainer = null;
		// Only the hammer state casts a ray, from the tap's world point along the blocker's
		// forward axis, to find the tapped container.
		if (TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHammerItem)
		{
			int raycastlayer = LayerMaskUtil.GetRaycastLayer(LayerMaskEnum.TileContainer);
			RaycastHit2D hit = Physics2D.Raycast(cameraVector, _transform.forward, Mathf.Infinity, raycastlayer);
			if(hit.collider != null)
			{
				currentContainer = hit.transform.GetComponent<TileContainerBase>();
			}
		}
		
		// A tap with no container found under it does nothing.
		if(currentContainer == null)
		{
			return;	
		}
		
		// GetCurrentContainer casts again from this blocker, so only the blocker whose own cell
		// was tapped goes on.
		if (currentContainer == GetCurrentContainer())
		{
			// No item is used while the board is locked or tiles are moving.
			if(!TileGameManager.Instance.moveLock && !TileGameManager.Instance.inMoveState)
			{
				
				ItemStateDate itemStateDate = new ItemStateDate();
				itemStateDate.tileContainerBase = GetCurrentContainer();
				itemStateDate.gesture = gesture;
				itemStateDate.useInGame = true;
				if (TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHammerItem)
				{
					// The hammer is used only when the cell has no current tile.
					Tile currentTile = itemStateDate.tileContainerBase.GetCurrentTile();
					if(currentTile == null)
					{
						GameManager.Instance().ItemSystem.UseItem(ItemType.Hammer, itemStateDate);
					}
				}
				else
				if (TileGameManager.Instance.gameStateEnum == GameStateEnum.UseHorizontalMagicStickItem)
				{
					// Each magic stick needs a Normal, DiscolourTile or TimeBonus tile in the
					// cell; other tiles and empty cells leave the tap unused.
					Tile currentTile = itemStateDate.tileContainerBase.GetCurrentTile();
					if(currentTile != null)
					{
						if (currentTile.tileType == TileTypeEnum.Normal || currentTile.tileType == TileTypeEnum.DiscolourTile || currentTile.tileType == TileTypeEnum.TimeBonus)
						{
							GameManager.Instance().ItemSystem.UseItem(ItemType.HorizontalMagicStick, itemStateDate);
						}
					}
				}
				else
				if (TileGameManager.Instance.gameStateEnum == GameStateEnum.UseVerticalMagicStickItem)
				{
					Tile currentTile = itemStateDate.tileContainerBase.GetCurrentTile();
					if(currentTile != null)
					{	
						if (currentTile.tileType == TileTypeEnum.Normal || currentTile.tileType == TileTypeEnum.DiscolourTile || currentTile.tileType == TileTypeEnum.TimeBonus)
						{
							GameManager.Instance().ItemSystem.UseItem(ItemType.VerticalMagicStick, itemStateDate);
						}
					}
				}
				else
				if (TileGameManager.Instance.gameStateEnum == GameStateEnum.UseCrossMagicStickItem)
				{
					Tile currentTile = itemStateDate.tileContainerBase.GetCurrentTile();
					if(currentTile != null)
					{
						if (currentTile.tileType == TileTypeEnum.Normal || currentTile.tileType == TileTypeEnum.DiscolourTile || currentTile.tileType == TileTypeEnum.TimeBonus)
						{
							GameManager.Instance().ItemSystem.UseItem(ItemType.CrossMagicStick, itemStateDate);
						}
					}
				}
			}
		}
	}
	
	public Vector2 GetTileSize()
	{
		return _tileSize;
	}
	
	/// <summary>
	/// Each probe point sits half the container size plus 0.05 from the centre, just past that
	/// edge; a 1 by 1 container puts the right point at +0.55 on x. These are world positions taken
	/// now and don't follow later movement.
	/// </summary>
	void InitRayPosition()
	{
		_rightOffset = new Vector3(_currentContainer.GetContainerSize().x * 0.5f + 0.05f, 0, 0);
		_rightRayCastPoint = _transform.position + _rightOffset;
		
		_leftOffset = new Vector3(-_currentContainer.GetContainerSize().x * 0.5f - 0.05f , 0 ,0);
		_leftRayCastPoint = _transform.position + _leftOffset;
		
		_upOffset = new Vector3(0 , _currentContainer.GetContainerSize().y * 0.5f + 0.05f , 0);
		_upRayCastPoint = _transform.position + _upOffset;
		
		_downOffset = new Vector3(0 , -_currentContainer.GetContainerSize().y * 0.5f - 0.05f , 0);
		_downRayCastPoint = _transform.position + _downOffset;
	}
	
	/// <summary>
	/// ColorStar builds no behaviour, and unlisted types fall through, so _currentBlocker keeps its
	/// previous value, which is null on the first call.
	/// </summary>
	void InitBlocker(BlockerTypeEnum blockerType)
	{
		switch (blockerType)
		{
            case BlockerTypeEnum.Ice:
                _currentBlocker = new BlockerIce(this);
                break;
            case BlockerTypeEnum.HeavyIce:
                _currentBlocker = new BlockerHeavyIce(this);
                break;
            case BlockerTypeEnum.CrackedStone:
                _currentBlocker = new BlockerCrackedStone(this);
                break;
            case BlockerTypeEnum.Stone:
                _currentBlocker = new BlockerStone(this);
                break;
            case BlockerTypeEnum.Cage:
                _currentBlocker = new BlockerCage(this);
                break;
            case BlockerTypeEnum.ColorStar:
                break;
            case BlockerTypeEnum.SpecialStone:
					_currentBlocker = new BlockerSpecialStone(this);
				break;
            case BlockerTypeEnum.EvilEye:
                _currentBlocker = new BlockerEvilEye(this);
                break;
		}   
	}
	
	public void SetNewlyConvert()
    {
        SetNewlyConvertRoutine();
    }
	
	/// <summary>
	/// The flag stays true until the scheduled one-frame wait completes and clears it.
	/// </summary>
	void SetNewlyConvertRoutine()
	{
		newlyConverted = true;
		ScheduledTaskManager.main.WaitForFrame(1).Then(delegate()
		{
			newlyConverted = false;
		});
    }
	
	/// <summary>
	/// Forwards the container's events to this blocker's own events; nothing is raised when no one
	/// has subscribed.
	/// </summary>
	void OnTileDestroied(TileBehaviour destroiedTile)
	{
		if(OnTileDestriedEvent != null)
		{
			OnTileDestriedEvent(destroiedTile);
		}
	}
	
	void OnBlockerDestroied(Blocker destroiedBlocker)
	{
		if(OnBlockerDestriedEvent != null)
		{
			OnBlockerDestriedEvent(destroiedBlocker);
		}
	}
	
	public delegate void tileNeighbourDestroiedHandler(Tile destrioedTile);
	public event tileDestroiedHandler OnTileNeighbourDestroiedEvent;
	void OnTileNeighbourDestroied(TileBehaviour destroiedTile)
	{
		if(OnTileNeighbourDestroiedEvent != null)
		{
			OnTileNeighbourDestroiedEvent(destroiedTile);
		}
	}
	
	/// <summary>
	/// Casts forward from the child RayCaster on the TileContainer layer. Returns the hit
	/// container, or null when nothing is hit or the hit has no TileContainerBase. The result isn't
	/// cached, so every call casts again.
	/// </summary>
	public TileContainerBase GetCurrentContainer()
	{
		TileContainerBase currentContainer = null;
		if (rayCaster != null)
		{
			RaycastHit2D raycastHit = rayCaster.CastRayForward(_cLayerMask);
			if (raycastHit.collider != null)
			{
			 	currentContainer = raycastHit.collider.GetComponent<TileContainerBase>();
			}	
		}
		else
		{
			Debug.LogError("ray caster not inited.");
		}
		
		return currentContainer;	
	}
	
	/// <summary>
	/// Editor setup writes the type field directly, so no behaviour is built. The sprite is named
	/// after the enum value, and its depth is then set.
	/// </summary>
	public void SetEditorBlockerType(BlockerTypeEnum blockerType)
	{
		Debug.Log("set blocker to " + blockerType.ToString());
		_blockerType = blockerType;
		tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(blockerType.ToString());
		SetEditorSpriteZ(sprite);
	}

    /// <summary>
    /// Same as above, but the sprite is named after the element value while the depth still follows
    /// the blocker type.
    /// </summary>
    public void SetEditorBlockerType(BlockerTypeEnum blockerType, BlockerElementEnum elementType)
    {
        Debug.Log("set blocker to " + blockerType.ToString());
        _blockerType = blockerType;
        _blockerElementType = elementType;
        tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();
        sprite.SetSprite(_blockerElementType.ToString());
        SetEditorSpriteZ(sprite);
    }
	
	/// <summary>
	/// Reads the depth for each type from TileConfigData on the object tagged GameManager. EvilEye
	/// uses the chameleon layer, and any unlisted type gets z 0. Only the z of the sprite position
	/// changes.
	/// </summary>
	public void SetEditorSpriteZ(tk2dSprite sprite)
	{
		Transform gmTransform = GameObjectUtil.FindTransformWithTag(GameTagEnum.GameManager);
		TileConfigData configData = gmTransform.GetComponent<TileConfigData>();
		
		float z = 0;
		switch (_blockerType)
		{
			case BlockerTypeEnum.Ice:
				z = configData.blockerIceLayer;
				break;
			case BlockerTypeEnum.HeavyIce:
				z = configData.blockerHeavyIceLayer;
				break;
			case BlockerTypeEnum.CrackedStone:
				z = configData.blockerCrackedStoneLayer;
				break;
			case BlockerTypeEnum.Stone:
				z = configData.blockerStoneLayer;
				break;
			case BlockerTypeEnum.Cage:
				z = configData.blockerCageLayer;
				break;
			case BlockerTypeEnum.EvilEye:
				z = configData.blockerChameleonLayer;
				break;
			case BlockerTypeEnum.SpiderWeb:
				z = configData.blockerSpiderWebLayer;
				break;
			case BlockerTypeEnum.QuickSand:
				z = configData.blockerQuickSandLayer;
				break;
			case BlockerTypeEnum.ColorStar:
				z = configData.blockerColorStarLayer;
				break;
            case BlockerTypeEnum.SpecialStone:
				z = configData.blockerRockLayer;
				break;
		}
		
		sprite.transform.position = Vector3Helper.ModifyZ(sprite.transform.position, z);
	}
	
	public void SpawnBlocker(BlockerTypeEnum blockerType)
	{
	}
	
	/// <summary>
	/// Casts up to 30 units upward from the up probe point. Each Normal, Ceiling or Spawner
	/// container hit refreshes its ground container. Obstacles are logged and skipped, but the loop
	/// continues past them.
	/// </summary>
	public void UpdateContainersGroundUpwards() 
	{
		RaycastHit2D[] hits = rayCaster.CastRayUpAll(_upRayCastPoint, 30, _cLayerMask);
		if (hits != null && hits.Length > 0)
		{
			foreach(RaycastHit2D hit in hits)
			{
				TileContainerBase tm = hit.collider.GetComponent<TileContainerBase>();
				if (tm)
				{
					if (tm.containerType == TileContainerTypeEnum.Normal || tm.containerType == TileContainerTypeEnum.Ceiling || tm.containerType == TileContainerTypeEnum.Spawner)
					{
						if (!tm.isObstacle)
						{
							tm.UpdateGroundContainer();
						}
						else
						{
							Debug.Log ("updating ground container, meet obstacle.");
						}
					}
				}
				else
				{
					Debug.LogError("couldn't find container when update upward container's ground.");	
				}
			}	
		}
	}
	
	public Transform GetTransform()
	{
		return _transform;
	}
	
	/// <summary>
	/// true disables the collider and false enables it; the cracked stone mutes itself as it starts
	/// to break.
	/// </summary>
	public void Mute(bool toggle)
	{
		if (toggle)
		{
			_collider.enabled = false;
		}
		else
		{
			_collider.enabled = true;
		}
	}
	
	/// <summary>
	/// Stone types run their own Destroy and then notify the container. In a caged container only
	/// the container is notified. Any other type only runs its behaviour's Destroy. The method
	/// needs a container under the blocker, because tm is used unchecked.
	/// </summary>
	public void Destruct()
	{
		TileContainerBase tm = GetCurrentContainer(); 
		
		if (_blockerType == BlockerTypeEnum.SpecialStone || _blockerType == BlockerTypeEnum.CrackedStone || _blockerType == BlockerTypeEnum.Stone)
		{
			_currentBlocker.Destroy();	
			tm.OnBlockerDestroied(this);
		}
		else
		if(tm.isCaged)
		{
			tm.OnBlockerDestroied(this);
		}
		else
		{
			_currentBlocker.Destroy();
		}
	}
    
	/// <summary>
	/// Mirrors OnEnable; removing a handler that was never added has no effect in C#.
	/// </summary>
	void OnDisable()
    {
          _currentContainer.OnTileDestriedEvent -= OnTileDestroied;
          _currentContainer.OnBlockerDestriedEvent -= OnBlockerDestroied;
         _currentContainer.OnTileNeighbourDestroiedEvent -= OnTileNeighbourDestroied;
		
		UnsubscribeTapEvent();
    }
	
	/// <summary>
	/// Unsubscribes here as well, so neither the container nor the static tap event keeps calling a
	/// destroyed blocker.
	/// </summary>
	void OnDestroy()
	{
		_currentContainer.OnTileDestriedEvent -= OnTileDestroied;
        _currentContainer.OnBlockerDestriedEvent -= OnBlockerDestroied;
        _currentContainer.OnTileNeighbourDestroiedEvent -= OnTileNeighbourDestroied;
		
		UnsubscribeTapEvent();	
	}
}
