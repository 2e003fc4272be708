/*
 * Runs scene changes behind a splash animation. LoadScene clears shared game state and, fifteen
 * frames later, additively loads "LoaderScene". A Loader instance waits for its SplashRoot's
 * in-animation, loads "Empty" and then the requested scene, and lets the out-animation finish
 * before destroying itself.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Loader : MonoBehaviour 
{
	public delegate void sceneLoadingHandler();
	public static event sceneLoadingHandler OnLevelStartLoadingEvent;
	public static event sceneLoadingHandler OnLevelLoadingCompleteEvent;
	public static event sceneLoadingHandler OnAnimationOutEvent;
	
	/// <summary>
	/// True from LoadScene until OnAnimationOut; while it is set, further LoadScene calls are
	/// ignored.
	/// </summary>
	private static bool _loading;
	private static string _sceneName = null;
	public GameObject loadingEffect;
	private Animator _animator;
	private Task _loadEmptyRoutine;
	private Task _loadSceneRoutine;
	
	public static bool loading { get { return _loading; } } 
	void Awake() 
	{
		_animator = GetComponentInChildren<Animator>();
		SplashRoot SD = GetComponentInChildren<SplashRoot>();
		SD.OnAnimationInEvent += OnAnimationIn;
		SD.OnAnimationOutEvent += OnAnimationOut;
	}
	
	void Start () 
	{
		if(OnLevelStartLoadingEvent != null) OnLevelStartLoadingEvent();
		// Keeps this object alive across the two single-scene loads that follow, which would
		// otherwise destroy it mid-sequence.
		DontDestroyOnLoad(gameObject);
	}
	
	public static void LoadScene(string sceneName)
	{
		if(_loading) return;
		
		_sceneName = sceneName;
		_loading = true;
	
		TileGameManager.Instance.Clear();
		TaskManager.StopCoroutines();
		ScheduledTaskManager.main.StopAllTaskQueues();
		AssetLibrary.Instance.Clear();
		EffectLibrary.GetInstance().Clear();
		GetFontTool.GetInstance().Clear();
		// Pools are cleared and the loader scene is added only after 15 frames, whereas
		// UnloadUnusedAssets below runs at once.
		ScheduledTaskManager.main.WaitForFrame(15).Then(delegate{
			ObjectPoolManager.ClearAll();
			Application.LoadLevelAdditive("LoaderScene");
		});
		Resources.UnloadUnusedAssets();
	}

	
	private void OnAnimationIn()
	{
		// Freezes the splash animation until the target scene has loaded; LoadSceneAsynchRoutine
		// sets the speed back to 1.
		_animator.speed = 0;
		StartCoroutine(LoadEmptyAsynchRoutine("Empty"));
	}
	
	private void OnAnimationOut()
	{
		if(OnAnimationOutEvent != null) OnAnimationOutEvent();
		_loading = false;
		Destroy(gameObject);
	}
	
	private IEnumerator LoadEmptyAsynchRoutine(string name)
	{
		// Loading the empty scene first replaces the old scene before the requested one begins
		// loading.
		AsyncOperation asynch = Application.LoadLevelAsync(name);
		yield return asynch;
		// The target comes from the static _sceneName that LoadScene stored.
		StartCoroutine(LoadSceneAsynchRoutine(_sceneName));
	}
	
	private IEnumerator LoadSceneAsynchRoutine(string name)
	{
		AsyncOperation asynch = Application.LoadLevelAsync(name);
		yield return asynch;
		_animator.speed = 1;
		if(loadingEffect != null) loadingEffect.SetActive(false);
		if(OnLevelLoadingCompleteEvent != null) OnLevelLoadingCompleteEvent();
	}
}
