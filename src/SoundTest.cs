/*
 * Music controller that registers itself as the static instance in Awake. Whenever Loader reports
 * that a level has finished loading, it picks a track through SoundManager, choosing by scene name
 * and, for level scenes, by level type.
 */
using UnityEngine;

public class SoundTest : MonoBehaviour {
	public AudioClip playSceneMusic;
	public AudioClip battleSceneMusic;
	public AudioClip startMusic;
	public AudioClip winMusic;
	public AudioClip loseMusic;
	private static SoundTest instance;
	public SoundTest()
	{

	}
	public static SoundTest Instance
	{
		get
		{
			return instance;
		}
	}
	void Awake()
	{
		Loader.OnLevelLoadingCompleteEvent += OnLevelLoadingComplete;
		instance = this;
	}
	void Start () {
		SoundManager.Instance.ignoreLevelLoad = true;
		SoundManager.Play(playSceneMusic,true);
	}
	void OnLevelLoadingComplete()
	{
		SoundManager.SetVolumeMusic(0.6f);
		// The checks run in order, so a name containing both Lv and UI takes the Lv branch; the
		// two-frame wait comes before reading TileGameManager's level data.
		if(Application.loadedLevelName.Contains("Lv"))
		{
			ScheduledTaskManager.main.WaitForFrame(2).Then(delegate {
				if(TileGameManager.Instance.levelInfoData.levelType == LevelEnum.Battle)
				{
					SoundManager.Play(battleSceneMusic,true);
				}
				else{
					SoundManager.Play(playSceneMusic,true);
				}
			});
		}
		else if(Application.loadedLevelName.Contains("Start"))
		{
			SoundManager.Play(playSceneMusic,true);
		}
		else if(Application.loadedLevelName.Contains("UI"))
		{
			SoundManager.Play(startMusic,true);

		}
	}

	public void OnWin()
	{
		SoundManager.Play(winMusic,false);
	}
	public void OnLose()
	{
		SoundManager.Play(loseMusic,true);
	}
	void OnDisable()
	{
		Loader.OnLevelLoadingCompleteEvent -= OnLevelLoadingComplete;
	}
}
