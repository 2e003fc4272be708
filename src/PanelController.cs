/*
 * Opens, stacks and closes UI panels for one scene-wide controller reached through static methods.
 * Panels are instantiated lazily from the prefabs in panelList under panelParent, cached per type
 * in panelDic and reused afterwards. openedList is the stack of shown panel types, its last entry
 * being the top and the current panel, and its order sets each panel's depth in steps of 4. Awake
 * must run before any static call succeeds, and OnDestroy clears the instance so later calls log
 * an error and return a default.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PanelController : GameBaseBehaviour
{
	public UIPanelEnum defaultPanel;
	[Serializable]
	public class PanelInfo
	{
		public UIPanelEnum type;
		public Transform prefab;
	}
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; every static method checks it first.
	/// </summary>
	private static PanelController _instance;

	private GameBasePanel _currentPanel;
	public GameBasePanel currentPanel
	{
		get { return _currentPanel; }
	}
	
	public static bool panelActiveEnable = true;

	public Transform panelParent;
	public List<PanelInfo> panelList;
	/// <summary>
	/// Mirrors openedList.Count after each open or close; DisposeAllPanel resets it to zero and
	/// clears openedList.
	/// </summary>
	private int openedCount = 0;
	public List<UIPanelEnum> openedList;		//存储已经打开的界面
	/// <summary>
	/// Holds every panel created so far, open or not; closing a panel leaves its entry here.
	/// </summary>
	private Dictionary<UIPanelEnum, GameObject> panelDic;
	private Camera uiCamera;

	/// <summary>
	/// 使用PanelController.DisplayPanel(UIPanelType)接口打开制定panel
	/// </summary>
	public static bool DisplayPanel(UIPanelEnum type)
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return false;
		}

		return _instance.ShowPanel(type);
	}

	public static bool DisplayPanel(UIPanelEnum type, WindowInfo param)
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return false;
		}

		return _instance.ShowPanel(type, param);
	}

	public static bool DisplayPanel(UIPanelEnum type, Vector3 pos, Quaternion roat)
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return false;
		}
		
		return _instance.ShowPanel(type, pos, roat);
	}

    /// <summary>
    /// 使用PanelController.HidePanel(UIPanelType)接口隐藏指定panel
    /// </summary>
    public static void HidePanel(UIPanelEnum type)
    {
        // Only logs and returns when no controller exists.
        if (_instance == null)
        {
            Debug.LogError("panel controller is not find!!!");
            return;
        }
        _instance.DisposePanel(type);
    }

    public static void HideAllPanel()
    {
        if (_instance == null)
        {
            Debug.LogError("panel controller is not find!!!");
            return;
        }
        _instance.DisposeAllPanel();
    }

    /// <summary>
    /// 获取当前panel（UIPanelController的currentPanel属性）
    /// </summary>
    public static GameBasePanel GetCurrentPanel()
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return null;
		}
		return _instance.currentPanel;
	}

	/// <summary>
	/// 获取处于最上次的Panel类型
	/// </summary>
	public static UIPanelEnum GetTopPanel()
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return UIPanelEnum.None;
		}
		return _instance.GetTopPanelType();
	}

	public static GameBasePanel GetOpenedPanelByType(UIPanelEnum type)
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return null;
		}
		GameObject instPanel = _instance.GetOpenedObjectByType(type);
		if (instPanel == null)
			return null;
		return instPanel.GetComponent<GameBasePanel>();
	}

	public static bool HasPanelOpened (UIPanelEnum type)
	{
		if (_instance == null)
		{
			Debug.LogError("panel controller is not find!!!");
			return false;
		}

		return _instance.HasOpened(type);
	}

	//----------------------------
	private void Awake()
	{
		_instance = this;
		panelDic = new Dictionary<UIPanelEnum, GameObject>();
		openedList = new List<UIPanelEnum>();
	}

	private void Start()
	{
		// Falls back to a child named PanelParent when none is assigned in the inspector, then
		// opens defaultPanel; a None default opens nothing.
		if (panelParent == null)
			panelParent = transform.FindChild("PanelParent");
		ShowPanel(defaultPanel);
	}

	private void OnDestroy()
	{
		_currentPanel = null;
		openedList.Clear();
		openedList = null;
		panelDic.Clear();
		panelDic = null;
		openedCount = 0;
		panelList.Clear();
		panelList = null;
		_instance = null;
	}
    
	/// <summary>
	/// Returns the panel only when its type is in openedList and its GameObject is active, so a
	/// cached but closed or hidden panel yields null.
	/// </summary>
	public GameObject GetOpenedObjectByType(UIPanelEnum type)
	{
		bool opened = false;
		for (int i = 0; i < openedList.Count; i ++)
		{
			if (type == openedList[i])
			{
				opened = true;
				break;
			}
		}
		if (!opened) return null;
		
		GameObject instPanel = GetGameObject(type);
		if (instPanel == null || !instPanel.activeSelf)
			return null;
		return instPanel;
	}
    
    /// <summary>
    /// The last entry of openedList is the most recently shown panel; an empty list gives None.
    /// </summary>
    public UIPanelEnum GetTopPanelType()
    {
        var result = UIPanelEnum.None;
		if (openedList.Count > 0)
		{
			result = openedList[openedList.Count - 1];
		}
        return result;
    }

    /// <summary>
    /// Destroys the GameObject only on the disposing path, but marks the object disposed either way
    /// so a second call does nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
	{
		if (!_disposed)
		{
			if (disposing)
			{
				UnityEngine.Object.DestroyObject(this.gameObject);
			}
		}
		_disposed = true;
	}

	private GameObject GetGameObject(UIPanelEnum type)
	{
		foreach (var item in panelDic)
		{
			if (item.Key.Equals(type))
			{
				return item.Value;
			}
		}
		return null;
	}

	private bool SwitchPanel(UIPanelEnum soureType, UIPanelEnum destType)
	{
		
		return false;
	}

	/// <summary>
	/// Only creates a missing panel and sets its local position and rotation; it neither opens it
	/// nor adds it to openedList, and an existing panel is left untouched while still returning
	/// true.
	/// </summary>
	private bool ShowPanel(UIPanelEnum type, Vector3 pos, Quaternion rotation)
	{
		GameObject go = GetGameObject(type);
		if (go != null)
		{
			return true;
		}
		go = CreateGameObject(type, panelParent);
		if (go != null)
		{
			go.transform.localPosition = pos;
			go.transform.localRotation = rotation;
			panelDic[type] = go;
			return true;
		}
		return false;
	}

	private bool ShowPanel(UIPanelEnum type)
	{
		if (type == UIPanelEnum.None)
			return false;
        // Opens with no parent panel; the ShowPanel below fills in selfPanel before handing this
        // info to the panel.
        WindowInfo info = new WindowInfo(){ parentPanel = UIPanelEnum.None};
		return ShowPanel(type, info);
	}

	private bool ShowPanel(UIPanelEnum type, WindowInfo param)
	{
		GameObject go = GetGameObject(type);
		if (go != null)
		{
			ShowPanel(type, go.transform, param);
			return true;
		}
		go = CreateGameObject(type, panelParent);
		if (go != null)
		{
			ShowPanel(type, go.transform, param);

			// Cached after the first show, so later calls take the branch above and reuse the same
			// instance.
			panelDic[type] = go;

			return true;
		}
		return false;
	}
	
	private void ShowPanel(UIPanelEnum type, Transform PanelObj, WindowInfo param)
	{
		// A panel hidden by DisposeAllPanel is reactivated here before it is reopened.
		if (!PanelObj.gameObject.activeSelf)
		{
			GameObjectUtil.ActiveChildren(PanelObj.gameObject, true);
		}
		GameBasePanel panel = PanelObj.GetComponent<GameBasePanel>();
		// Runs before this type is moved to the end, so the other open panels are renumbered by
		// their order in openedList and this panel's depth is set afterwards.
		UpdatePanelsDepth();
		if (panel != null)			//打开界面不管是否存在，都会遮罩更新,所有后开的界面遮罩比之前的更深
		{
			_currentPanel = panel;
			// Remove then Add keeps each type at most once in openedList and moves a reopened type
			// to the top.
			openedList.Remove(type);
			openedList.Add(type);
			openedCount = openedList.Count;
			// Reopening a type that is already listed moves it to the end and gets depth count *
			// 4, above every restacked panel. For example, with three panels open it gets 12,
			// while the others sit at 0, 4 and 8.
			int depth = openedCount * 4;
			param.selfPanel = type;
			panel.DelayOpen(param, depth);
		}
	}
	private void UpdatePanelsDepth()
	{
		// Inactive panels are skipped, because GetOpenedPanelByType returns null for them, yet
		// they still occupy an index.
		for (int i = 0; i < openedList.Count; i++)
		{
			var panel = GetOpenedPanelByType(openedList[i]);
			if (panel != null)
			{
				panel.SetPanelDepth(i * 4);
			}
		}
	}

	public bool HasOpened(UIPanelEnum type)
	{
		for (int i = 0; i < openedList.Count; i++)
		{
			if (type == openedList[i])
				return true;
		}
		return false;
	}
	private GameObject CreateGameObject(UIPanelEnum type, Transform parent)
	{
		GameObject go = null;
		// Uses the first panelList entry of the type; a missing entry returns null silently, while
		// an entry without a prefab logs a warning and also returns null.
		for (int i = 0; i < panelList.Count; i++)
		{
			if (panelList[i].type == type)
			{
				Transform t = panelList[i].prefab;
				if (t == null)
				{
					Debug.LogWarning("can not find prefab that name = " + type);
				}
				else
				{
					go = GameObjectUtil.InstantiateObject(t, parent, LayerMaskEnum.UI).gameObject;
				}

				break;
			}
		}
		return go;
	}
	
	private void ClosePanel(UIPanelEnum type, GameObject go)
	{
		if (go == null) return;
		GameBasePanel panel = go.GetComponent<GameBasePanel>();
		if (panel != null)
		{
			if (openedList.Contains(type))
			{
				openedList.Remove(type);
			}
			// The current panel falls back to the new top of the stack, or null when nothing is
			// left, before the closed panel's Close runs.
			if (openedList.Count > 0)
			{
				UIPanelEnum panelEnum = openedList[openedList.Count - 1];
				_currentPanel = GetGameObject(panelEnum).GetComponent<GameBasePanel>();
			}
			else
				_currentPanel = null;
			panel.Close();
			openedCount = openedList.Count;
		}
	}
    
    /// <summary>
    /// Closes and deactivates every created panel, and clears openedList and _currentPanel.
    /// </summary>
    private void DisposeAllPanel()
    {
        openedCount = 0;
        openedList.Clear();
        _currentPanel = null;
        foreach (var item in panelDic)
        {
            GameBasePanel panel = item.Value.GetComponent<GameBasePanel>();
            if (panel != null)
            {
                panel.Close();
            }
            // Objects are deactivated but kept in panelDic, so a later DisplayPanel reuses and
            // reactivates them instead of instantiating again.
            GameObjectUtil.ActiveChildren(item.Value, false);
        }
    }

	/// <summary>
	/// A type never created is ignored; a created but already closed one still goes through
	/// ClosePanel.
	/// </summary>
	private void DisposePanel(UIPanelEnum type)
	{
		GameObject go = GetGameObject(type);
		if (go == null)
		{
			return;
		}
		ClosePanel(type, go);
	}
}
