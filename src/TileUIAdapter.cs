/*
 * Forces the tile camera's resolution to the current screen size on Awake, including inside the
 * editor.
 */
using UnityEngine;

public class TileUIAdapter : MonoBehaviour 
{
	const float baseResolutionWidth = 640;
	const float baseResolutionHeight = 960;

	const float tileCameraBaseZoomFactor = 1.06f;// (960/906.24)
	
	tk2dCamera tileCamera;


	void Awake()
	{
		tileCamera  = GetComponent<tk2dCamera>();
		tileCamera.forceResolutionInEditor = true;
		tileCamera.forceResolution = new Vector2(Screen.width,Screen.height);



	}
}
