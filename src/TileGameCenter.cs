/*
 * Sets the vertical offset of the tile board and the background blocker once TileGameManager
 * reports that initialisation has finished. Awake caches the cameras and anchors, centres both
 * anchors and subscribes to that event, and OnDestroy removes the handler. PositionMe then works
 * out one pixel offset from container size, grid coordinate and screen height, and gives it to
 * both anchors.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dCameraAnchor))]
public class TileGameCenter : MonoBehaviour 
{

	public int columnCountMax;
	public int columnCountCurrent;

	int _rowCountMax;

	Transform _rootTrans;
	tk2dCamera _camera;
	tk2dCameraAnchor _centerAnchor;
	tk2dCameraAnchor _backgroundAnchor;
	Transform _blockerRoot;
	Transform _blocker;

	void Awake () 
	{
		// Overwrites any value set in the inspector.
		columnCountMax = 17;
		_rowCountMax = TileGameManager.Instance.configData.rowCountMax;
		_rootTrans = transform.root;
		_camera = _rootTrans.GetComponent<tk2dCamera>();
		

		// Needs a BackgroundBlocker in the scene with a child Renderer and a tk2dCameraAnchor.
		_blockerRoot = GameObjectUtil.FindObjectByType<BackgroundBlocker>().transform;
		_blocker = _blockerRoot.GetComponentInChildren<Renderer>().transform;
		_centerAnchor = GetComponent<tk2dCameraAnchor>();
		_centerAnchor.AnchorPoint = tk2dBaseSprite.Anchor.MiddleCenter;
		
		_backgroundAnchor = _blockerRoot.GetComponent<tk2dCameraAnchor>();
		_backgroundAnchor.AnchorPoint = tk2dBaseSprite.Anchor.MiddleCenter;
		
		
		TileGameManager.Instance.OnGameInitFinishedEvent+= OnGameInited;
	}

	void Start () 
	{
	}

	void OnGameInited()
	{
		PositionMe();
	}
	
	private void PositionMe()
	{
		int pSize = GetContainerSize();
		
		columnCountCurrent = GetCurrentColumnCount();
		
		int groupSize = pSize * columnCountCurrent;

		float frustumHeight = 0;
		
		// Editor, desktop and web player builds all use the camera's target height. Other
		// platforms use the display's current height.
		if(Application.platform == RuntimePlatform.OSXEditor 
		   || Application.platform == RuntimePlatform.WindowsEditor)
		{
			frustumHeight = _camera.TargetResolution.y;
		}
		else if(Application.platform == RuntimePlatform.OSXPlayer 
		        || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			frustumHeight = _camera.TargetResolution.y;
			
		}
		else if(Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			frustumHeight = _camera.TargetResolution.y;
			
		}
		else
		{
			frustumHeight = Screen.currentResolution.height;
		}
		
			
		// Example: height 1280 and gridCoordinate.y 3 give 640 * 5 * 0.03 = 96. The cast truncates
		// toward zero.
		float yRowOffset = ((1920 - frustumHeight)*(8 - TileGameManager.Instance.gridCoordinate.y))*0.03f;
		int offsetTmp = (int)yRowOffset;
		
		// Example: pSize 64 and 7 columns give groupSize 448 and (544 - 224) * 0.5 = 160.
		float columnCountOffset = (columnCountMax * pSize * 0.5f - groupSize * 0.5f) * 0.5f;
		
		// Converted directly from the float, rounding to the nearest whole pixel.
		int columnCountOffsetInt = System.Convert.ToInt32(columnCountOffset);
		int yOffset = System.Convert.ToInt32(groupSize * 0.5f);
		// Continuing the example: 224 + 160 - 96 = 288 pixels.
		yOffset = yOffset + columnCountOffsetInt - offsetTmp;
		
		_centerAnchor.AnchorOffsetPixels = new Vector2(0,yOffset);

		// The board and background get the same offset, so they move together.
		_backgroundAnchor.AnchorOffsetPixels = new Vector2(0,yOffset); 
		
		
		
	}
	
	
	private int GetCurrentColumnCount()
	{
		// Returns gridCoordinate.y * 2 + 1. For example, y of 3 gives 7.
		Vector2 v = TileGameManager.Instance.gridCoordinate;
		int rowCount = System.Convert.ToInt32(v.y.ToString());
		rowCount = rowCount*2 + 1;
		
		return rowCount;
	}
	
	private int GetCurrentRowCount()
	{
		Vector2 v = TileGameManager.Instance.gridCoordinate;
		int columnCount = System.Convert.ToInt32(v.x.ToString());
		
		return columnCount;
	}
	
	private int GetContainerSize()
	{
		TileContainerBase c = null;
		
		// Uses the first Normal container. Its y size is scaled by 100 and parsed back through its
		// string form.
		foreach(TileContainerBase p in TileGameManager.Instance.currentContainers)
		{
			if(p.containerType == TileContainerTypeEnum.Normal)
			{
				c = p;
				break;
			}
		}
		
		float f = c.GetContainerSize().y * 100;
		int size = System.Convert.ToInt32(f.ToString());
		return size;
	}
	
	void OnDestroy()
	{
		TileGameManager.Instance.OnGameInitFinishedEvent-= OnGameInited;
	}
	
}
