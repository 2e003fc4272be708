/*
 * Level-layout component that holds the map size, the selection-container size and the element
 * count for a level, and can show or hide the tiles and containers placed under it. Setting
 * showTileGroup or showContainerGroup updates the matching gizmo flag and activates or deactivates
 * every Tile or TileContainerBase below the first TileGroup or ContainerGroup child. Setting
 * levelElementCount writes the value through to the ConditionConfig found in the scene. Awake
 * caches the transform and the GFRectGrid on the same object.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 绘制选择区域、地图格子标签、地图尺寸等等
/// </summary>
[System.Serializable]
public class TileGameLayout : MonoBehaviour {

    #region [Varaibles] 成员变量

    [SerializeField]
    private int _levelElementCount;

    public bool reserveSprite = false;

    private Transform _transform;
    //地图尺寸：也就是网格数量，矩形固定正方形
    //地图实际边长 = 地图尺寸 * 选择区域边长
    [SerializeField]
    private Vector2 _gridCoordinate;

    [SerializeField]
    private Vector2 _levelContainerArray;
    //效率优化缓存
    private GFRectGrid _grid;//游戏网格
    private ConditionConfig _condition;

    //预制路径
    private string _containerPath;
    private string _tilePath;

    #endregion

    #region 选择区容器
    private bool _drawContainerGizmo = true;

    private bool _showContainerGroup = true;

    public bool showContainerGroup
    {
        get { return _showContainerGroup; }

        set
        {
            // Assigning the same value again returns early, so the children are walked only when
            // the value actually changes.
            if (_showContainerGroup == value)
            {
                return;
            }
            else
            {
                _drawContainerGizmo = value;
                _showContainerGroup = value;
                ToggleContainerGroup(_showContainerGroup);
            }
        }
    }

    private List<Tile> _tileList = new List<Tile>();
    #endregion

    #region 游戏区方块
    private bool _drawTileGizmo = true;

    private bool _showTileGroup = true;

    public bool showTileGroup
    {
        get { return _showTileGroup; }

        set
        {            
            if (_showTileGroup == value)
            {
                return;
            }
            else
            {
                _showTileGroup = value;
                _drawTileGizmo = value;
                ToggleTileGroup(_showTileGroup);
            }
        }
    }
    #endregion

    #region properties
    //地图大小
    public Vector2 gridCoordinate
    {
        get { return _gridCoordinate; }
        set { _gridCoordinate = value; }
    }

    //选择容器大小
    public Vector2 levelContainerArray
    {
        get { return _levelContainerArray; }
        set { _levelContainerArray = value; }
    }

    public int levelElementCount
    {
        get { return _levelElementCount; }
        set 
        {
            // The value is stored here and also pushed to ConditionConfig on every assignment,
            // even when it is unchanged.
            _levelElementCount = value;
            SetLevelElementCount(_levelElementCount);
        }
    }
    #endregion
    #region 函数

    private void Awake()
    {
        _transform = transform;
        
        //初始化网格对象
        _grid = GetComponent<GFRectGrid>();
    }

    // Use this for initialization
    void Start()
    {
    }

    //是否渲染选择容器部分
    public void ToggleTileGroup(bool toggle)
    {
        TileGroup tileGroup = GetComponentInChildren<TileGroup>();
        // Inactive children are included so that hidden tiles can be found and shown again; a
        // TileGroup must exist under this object.
        Component[] comps = tileGroup.transform.GetComponentsInChildren(typeof(Tile), true);
        foreach (Component comp in comps)
        {
            comp.gameObject.SetActive(toggle);
        }
    }

    public void ToggleContainerGroup(bool toggle)
    {
        ContainerGroup tileGroup = GetComponentInChildren<ContainerGroup>();
        Component[] comps = tileGroup.transform.GetComponentsInChildren(typeof(TileContainerBase), true);
        foreach (Component comp in comps)
        {
            comp.gameObject.SetActive(toggle);
        }
    }
    //设置元素个数
    private void SetLevelElementCount(int count)
    {
        // The config is looked up again on each call instead of being cached in Awake.
        _condition = GameObjectUtil.FindObjectByType<ConditionConfig>();
        //低版本change方法无法使用
        _condition.tileElementCount = count;
    }

    //可选，设置整个虚拟关卡层的位置
    public void SetPosition(Vector3 pos)
    {
        // Logs the previous position before the whole layer is moved.
        Debug.Log(transform.position);
        transform.position = pos;
    }
    #endregion

    #region EditorGizmo
    void OnDrawGizmos()
    {
    }
#endregion
}
