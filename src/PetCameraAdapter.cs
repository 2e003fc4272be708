/*
 * Sets the zoom factor and vertical anchor offset of the parent tk2dCamera by looking up the
 * current resolution in a list configured in the inspector. Awake builds a dictionary from that
 * list, and Start detects the resolution and applies the matching CameraAdaptInfo. If no entry
 * matches, it falls back to the _320x480 entry.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable()]
public class ResolutionObject
{
	public ResolutionEnum resolution;
	public CameraAdaptInfo adaptInfo;
}

[System.Serializable()]
public class PetCameraAdapter : MonoBehaviour
{
	public List<ResolutionObject> resolutionObjects;
	
	tk2dCamera _petPanelCam;
	tk2dCameraAnchor _petCamAnchor;
	Dictionary<ResolutionEnum,CameraAdaptInfo> resolutionDic;
	ResolutionEnum resolutionKey;
	
	void Awake()
	{
		// Expects to sit directly under the tk2dCamera and to carry its own tk2dCameraAnchor.
		_petPanelCam = transform.parent.GetComponent<tk2dCamera>();
		_petCamAnchor = GetComponent<tk2dCameraAnchor>();
		
		resolutionDic = new Dictionary<ResolutionEnum, CameraAdaptInfo>();
		
		foreach(var item in resolutionObjects)
		{
			// If a resolution is listed twice, the first entry wins and later ones are ignored.
			if(!resolutionDic.ContainsKey(item.resolution))
			{
				resolutionDic.Add(item.resolution,item.adaptInfo);
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		resolutionKey = GetResolutionKey();
		
		if (resolutionDic.ContainsKey(resolutionKey))
		{
			CameraAdaptInfo info = resolutionDic[resolutionKey];
			
			SetPetCamera(info);
		}
		else
		{
			// Covers ResolutionEnum.None and any detected resolution that has no entry in the
			// list.
			CameraAdaptInfo info = resolutionDic[ResolutionEnum._320x480];
			
			SetPetCamera(info);
		}
	}
	
	private void SetPetCamera(CameraAdaptInfo info)
	{
		_petPanelCam.ZoomFactor = info.cameraFactor;
		_petCamAnchor.AnchorOffsetPixels = new Vector2(0,info.cameraAnchorYOffset);
	}
	
	private Vector2 GetCurrentResolution()
	{
		Vector2 currentRes = Vector2.zero;

		// In the editor and desktop players this uses the camera's target resolution rather than
		// the window size.
		if(Application.platform == RuntimePlatform.WindowsEditor 
		   || Application.platform == RuntimePlatform.OSXEditor
		   || Application.platform == RuntimePlatform.WindowsPlayer
		   || Application.platform == RuntimePlatform.OSXPlayer)
		{
			currentRes = _petPanelCam.TargetResolution;
		}
		else if(Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			// The web player leaves the result at zero. Zero matches no case, so the key becomes
			// None and Start uses the fallback.
			Debug.Log("res not set!");
		}
		else
		{
			currentRes = new Vector2(Screen.width,Screen.height);
		}

		return currentRes;
		
	}
	
	/// <summary>
	/// Matches width and height exactly, in portrait order only. For example, 480x800 gives
	/// _480x800, while 800x480 or 481x800 gives None.
	/// </summary>
	private ResolutionEnum GetResolutionKey()
	{
		Vector2 v = GetCurrentResolution();
		
		ResolutionEnum result = ResolutionEnum.None;
		
		if(v.x == 320 && v.y == 480)
		{
			result = ResolutionEnum._320x480;
		}
		else if(v.x == 480 && v.y == 800)
		{
			result = ResolutionEnum._480x800;
		}
		else if(v.x == 480 && v.y == 854)
		{
			result = ResolutionEnum._480x854;
		}
		else if(v.x == 480 && v.y == 640)
		{
			result = ResolutionEnum._480x640;
		}
		else if(v.x == 540 && v.y == 960)
		{
			result = ResolutionEnum._540x960;
		}
		else if(v.x == 600 && v.y == 1024)
		{
			result = ResolutionEnum._600x1024;
		}
		else if(v.x == 640 && v.y == 960)
		{
			result = ResolutionEnum._640x960;
		}
		else if(v.x == 640 && v.y == 1136)
		{
			result = ResolutionEnum._640x1136;
		}
		else if(v.x == 720 && v.y == 1280)
		{
			result = ResolutionEnum._720x1280;
		}
		else if(v.x == 768 && v.y == 1024)
		{
			result = ResolutionEnum._768x1024;
		}
		else if(v.x == 800 && v.y == 1280)
		{
			result = ResolutionEnum._800x1280;
		}
		else if(v.x == 1080 && v.y == 1920)
		{
			result = ResolutionEnum._1080x1920;
		}
		else if(v.x == 1200 && v.y == 1920)
		{
			result = ResolutionEnum._1200x1920;
		}
		else if(v.x == 1536 && v.y == 2048)
		{
			result = ResolutionEnum._1536x2048;
		}
		else if(v.x == 1600 && v.y == 2560)
		{
			result = ResolutionEnum._1600x2560;
		}
		
		return result;
	}
}
