/*
 * Runs the game's startup sequence as a singleton Unity component and holds the item and energy
 * systems it creates in Awake. One second after Start, InitGame brings up the connection. Its
 * callback then starts the game config manager and the social platform manager together. Update
 * polls the flags those two callbacks set and calls StartGame once, when both are done. Each frame
 * it also ticks the energy system, the button tool and BestHTTP. The player's three on/off
 * settings are stored as one three-character string of '1' and '0'.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using BestHTTP;
using cn.sharesdk.unity3d;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public struct SettingEnableStruct
    {
        public bool musicEnable;
        public bool soundEnable;
        public bool notifyEnable;
    }

    private static GameManager instance = null;
    public bool developing;

    private ItemSystem itemSystem;
    /// <summary>
    /// Creates the system on first access if needed. CreateSystems in Awake normally sets it
    /// already, so this path mainly covers access from a duplicate instance that never ran
    /// CreateSystems.
    /// </summary>
    public ItemSystem ItemSystem
    {
        get
        {
            if (itemSystem == null)
            {
                itemSystem = new ItemSystem();
            }
            return itemSystem;
        }
    }

    private EnergySystem _energySystem;
    public EnergySystem EnergySystem
    {
        get
        {
            if (_energySystem == null)
            {
                _energySystem = new EnergySystem();
            }
            return _energySystem;
        }
    }

    /// <summary>
    /// Set by the two completion callbacks and read in Update. InitGame clears all three so a new
    /// start sequence waits for fresh callbacks.
    /// </summary>
    private bool gameManagerInitDone;
    private bool gameConfigManagerInitDone;
    private bool socialPlatformManagerInitDone;

    /// <summary>
    /// Static and raised only when some caller invokes OnApplicationQuiting. It is not a Unity
    /// message method, so Unity does not raise it by itself.
    /// </summary>
    public static event Action OnApplicationQuit;
    
    public event Action OnGameStartEvent;
    
    public static GameManager Instance()
    {
        return instance;
    }

    public void OnApplicationQuiting()
    {
        if (OnApplicationQuit != null)
        {
            OnApplicationQuit();
        }
    }
    
    private void Awake()
    {
		// ShareSDK is opened only when isFacebookOnPhone is false. This happens before the
		// singleton check, so a duplicate GameManager opens it too.
		if (!TileGameManager.Instance.isFacebookOnPhone)
		{
			ShareSDK.setCallbackObjectName("GameManager");
			ShareSDK.open(null);
		}

        if (instance == null)
        {
            instance = this;
            CreateSystems();
        }
        else
        {
            Debug.Log("There is already a 'GameManager' in the scene!");
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    void Start()
    {
        // Defers InitGame by one second through the scheduled task manager instead of running it
        // during Start.
        ScheduledTaskManager.main.WaitFor(1f).Then(() => { InitGame(); });
    }

    void Update()
    {
        EnergySystem.Update();
        // gameManagerInitDone keeps StartGame to a single call even though both ready flags stay
        // true on later frames.
        if (!gameManagerInitDone && gameConfigManagerInitDone && socialPlatformManagerInitDone)
        {
            gameManagerInitDone = true;
            StartGame();
        }
        ButtonTool.GetInstance().OnUpdate();
    }

    void InitGame()
    {
        gameManagerInitDone = false;
        gameConfigManagerInitDone = false;
        socialPlatformManagerInitDone = false;

        InitConnection();
    }

    void InitConnection()
    {
        ConnectionCenter.GetInstance().OnConnectionInited += OnConnectionInited;
        ConnectionCenter.GetInstance().InitConnection();
    }

    void OnConnectionInited(bool connected)
    {
        // Unsubscribing first means a later InitConnection starts the chain once again instead of
        // stacking handlers. Both completion handlers are attached before the Init calls so that a
        // completion raised during Init is not missed.
        ConnectionCenter.GetInstance().OnConnectionInited -= OnConnectionInited;

        GameConfigManager.Instance.OnGameConfigManagerInitComplete += OnGameConfigManagerInitComplete;
        SocialPlatformManager.GetInstance().OnSocialPlatformInitComplete += OnSocialPlatformManagerInitComplete;

        GameConfigManager.Instance.InitGameConfigManager(connected);
        SocialPlatformManager.GetInstance().Init();
    }

    void OnGameConfigManagerInitComplete()
    {
        GameConfigManager.Instance.OnGameConfigManagerInitComplete -= OnGameConfigManagerInitComplete;
        gameConfigManagerInitDone = true;
    }

    void OnSocialPlatformManagerInitComplete()
    {
        SocialPlatformManager.GetInstance().OnSocialPlatformInitComplete -= OnSocialPlatformManagerInitComplete;
        socialPlatformManagerInitDone = true;
    }

    void StartGame()
    {
        if (OnGameStartEvent != null)
        {
            OnGameStartEvent();
        }

        // Video preloading is gated by the config's toggleVideo, so it needs the config to be
        // ready.
        if (GameConfigManager.Instance.toggleVideo)
        {
            AdvertisementManager.GetInstance().LoadVideo();
        }
    }
    
    void OnApplicationPause(bool pause)
    {
        if(pause)
        {
        }
        else
        {
            // On resume, reloads a video only when none is available, so an already loaded one is
            // kept.
            if(GameConfigManager.Instance.toggleVideo)
            {
                if(!AdvertisementManager.GetInstance().IsVideoAvailable())
                {
                    AdvertisementManager.GetInstance().LoadVideo();
                }
            }
        }
    }

	void LateUpdate()
	{
		// Pumps BestHTTP's request processing once per frame, after every Update.
		HTTPManager.OnUpdate();
	}
    #region setting enable
    public SettingEnableStruct GetPlayerSetting()
    {
        SettingEnableStruct _set;
        // Position 0 holds music, 1 sound and 2 notify, and any character other than '1' reads as
        // off. For example, "101" gives music on, sound off and notify on. The stored string must
        // have at least three characters.
        if (EasySaveManager.IsCommonInfoExist(FileEnum.CommonInfo.ToString(), "PlayerSetInfo"))
        {
            string _senBack = EasySaveManager.LoadCommonString(FileEnum.CommonInfo.ToString(), "PlayerSetInfo");
            _set.musicEnable = (_senBack[0] == '1') ? true : false;
            _set.soundEnable = (_senBack[1] == '1') ? true : false;
            _set.notifyEnable = (_senBack[2] == '1') ? true : false;
        }
        else
        {
            // With no saved entry, every setting defaults to on.
            _set.musicEnable = true;
            _set.soundEnable = true;
            _set.notifyEnable = true;
        }
        return _set;
    }
    public void SavePlayerSetting(SettingEnableStruct _set)
    {
        string _saveVal = string.Empty;
        // Appends in the same order GetPlayerSetting reads: music, sound, notify.
        _saveVal = _set.musicEnable ? (_saveVal + "1") : (_saveVal + "0");
        _saveVal = _set.soundEnable ? (_saveVal + "1") : (_saveVal + "0");
        _saveVal = _set.notifyEnable ? (_saveVal + "1") : (_saveVal + "0");
        EasySaveManager.SaveCommonString(_saveVal, FileEnum.CommonInfo.ToString(),
            "PlayerSetInfo");
    }
    #endregion

    #region private method

    void CreateSystems()
    {
        if (itemSystem == null)
        {
            itemSystem = new ItemSystem();
        }

        if (_energySystem == null)
        {
            _energySystem = new EnergySystem();
        }
        // Loads saved item data right after the systems exist.
        this.ItemSystem.Deserialize();
    }

    #endregion
}
