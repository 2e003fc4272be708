/*
 * Sets up one in-app billing channel for the game and passes purchase, login, exit and menu
 * requests through to it. On Awake it either builds the channel from the Inspector-chosen
 * `channelEnum`, or asks a Java helper for the SIM's IMSI and builds the channel later, when the
 * `IMSI` callback arrives. `IMSI`, `LoginMessage` and `ResultMessage` are private and not called
 * here, so they are entered from outside this class with a single string argument. They turn that
 * text into the `PurchaseSuccess`, `PurchaseFail` and `LoginResult` events. Until a channel
 * exists, every query returns false or a default, and every action does nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class BillingManager : MonoBehaviour
{
    public BillingChannelEnum channelEnum;
    public string appId;
    public string appKey;

    public bool hasSplash;
    public bool isMoreTelecomsOperator;

    /// <summary>
    /// Null until `SetChannel` runs, which in the `isMoreTelecomsOperator` case happens only after
    /// the `IMSI` callback.
    /// </summary>
    ChannelBase channel;

    /// <summary>
    /// Set by the first instance whose Awake runs; later instances do not replace it.
    /// </summary>
    static BillingManager instance;
    /// <summary>
    /// Stays at its default until `IMSI` assigns it, and it only affects the choice of channel for
    /// the ThreeNet case.
    /// </summary>
    TelecomsOperatorEnum currentTelecomsOperator;
    /// <summary>
    /// Set or cleared by `LoginMessage` codes "1" and "2"; once true, `MustLogin` reports false.
    /// </summary>
    bool hasLogged;

    public event Action<string> PurchaseSuccess;

    public event Action<string> PurchaseFail;

    public event Action<bool> LoginResult;

    public static BillingManager Instance
    {
        get
        {
            return instance;
        }

    }



    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }
        // Every instance is kept across scene loads, including ones that did not become
        // `Instance`.
        DontDestroyOnLoad(this);

        if (isMoreTelecomsOperator)
        {
            // Channel creation is deferred: `SetChannel` is called from `IMSI` once the Java side
            // answers.
            GetIMSI();
        }
        else
        {
            SetChannel();
        }

    }

    static Dictionary<string, int> pw = new Dictionary<string, int>()
    { 
        {"003",250},
        {"004",90},
        {"005",120},
        {"006",150},
        {"007",160}, 
        {"008",60},  
        {"009",6},   
        {"0010",15}, 
        {"0011",60}, 
        {"200",70},  
        {"0012",10}, 
        {"0013",20}, 
        {"0014",25}, 
        {"0015",30}, 
        {"0016",40}, 
        {"0017",30}, 
        {"0018",80}, 
        {"0019",100},
        {"0020",150},
        {"0021",200},
        {"0022",700},
    };

    static Dictionary<string, int> px = new Dictionary<string, int>()
    { 
        {"000",440},
        {"001",440},
        {"002",240},
        {"200",69}, 
		{"003",120},
        {"004",120},
        {"005",360},
        {"006",360},
        {"007",320}, 
        {"008",200},  
        {"009",60},   
        {"0010",150}, 
        {"0011",300}, 
        {"0012",100}, 
        {"0013",200}, 
        {"0014",250}, 
        {"0015",300}, 
        {"0016",400}, 
        {"0017",400}, 
        {"0018",200}, 
        {"0019",600},
        {"0020",1000},
        {"0021",1800},
        {"0022",800},
    };

    /// <summary>
    /// Forwards Unity's pause and resume to the channel, but only after one has been created.
    /// </summary>
    void OnApplicationPause(bool pause)
    {

        if (channel != null)
        {
            if (pause)
            { 
                channel.OnPause();
            }
            else
            {
                channel.OnResume();
            }
        }
    }



    /// <summary>
    /// Builds the channel for `channelEnum` and initialises it with `appId` and `appKey`; an
    /// unlisted value leaves `channel` null, so every later call becomes a no-op.
    /// </summary>
    void SetChannel()
    {
        switch (channelEnum)
        {

			case BillingChannelEnum.WoStore:
				channel = new WoStoreChannel();
				break;
			case BillingChannelEnum.EGame:
				
				channel = new EGameChannel();
                break;
            case BillingChannelEnum.AndGame:

                channel = new AndGameChannel();
                break;
            case BillingChannelEnum.CTEStore:

                channel = new CteStoreChannel();

                break;
            case BillingChannelEnum.UcStore:

                channel = new UcChannel();
                break;
            case BillingChannelEnum.UcAndGameStore:
                channel = new UcAndGameChannel();
                break;
            case BillingChannelEnum.QiHu360:
                channel = new QiHuChannel();
                break;
            case BillingChannelEnum.ThreeNet:
                // ThreeNet picks its concrete channel from the detected operator and switches off
                // the about, exit window, more-apps and exit features before `Init` runs.
                channel = SetChannelByTelecomsOperator();
                channel.SetHasAboutUs(false);
                channel.SetHasExitWindow(false);
                channel.SetHasMoreApp(false);
                channel.SetHasExit(false);
                break;
            case BillingChannelEnum.XiaoMi:
                channel = new XiaoMiChannel();
                break;
            default: break;
        }
        if (channel != null)
        {
            channel.Init(appId, appKey);
        }
    }

    /// <summary>
    /// The None operator and any unlisted value fall through to the same AndGame channel as YD.
    /// </summary>
    ChannelBase SetChannelByTelecomsOperator()
    {
        switch (currentTelecomsOperator)
        {
            case TelecomsOperatorEnum.DX:
                return new EGameChannel();
            case TelecomsOperatorEnum.LT:
                return new WoStoreChannel();
            case TelecomsOperatorEnum.YD:
                return new AndGameChannel();
            default: return new AndGameChannel();
        }
    }


    void GetIMSI()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.company.imsi.GetIMSI");
        jc.CallStatic("GetImsi");
    }

    public void Init()
    {
    }


    public void Pay(string productId)
    {
        if (channel != null)
        {
            channel.Pay(productId);
        }
    }

    public TelecomsOperatorEnum GetTelecomsOperator()
    {
        return currentTelecomsOperator;
    }

    void IMSI(string imsi)
    {

        // An empty or null IMSI is treated as YD.
        if (imsi == string.Empty || string.IsNullOrEmpty(imsi))
        {
            currentTelecomsOperator = TelecomsOperatorEnum.YD;
            SetChannel();
            return;
        }

        // Expects at least five characters; the prefix is compared as plain text against the lists
        // below. For example, "46001..." gives "46001" and selects LT.
        string iOperator = imsi.Substring(0, 5);
        Debug.Log("imsi  5 : " + iOperator);
        if (iOperator == "46003" || iOperator == "20404" || iOperator == "46099" || iOperator == "45404")
        { //中国电信
            currentTelecomsOperator = TelecomsOperatorEnum.DX;

        }
        else if (iOperator == "46001")
        {//中国联通
            currentTelecomsOperator = TelecomsOperatorEnum.LT;

        }
        else if (iOperator == "46000" || iOperator == "46002" || iOperator == "46007")
        {//中国移动
            currentTelecomsOperator = TelecomsOperatorEnum.YD;

        }
        else
        {
            currentTelecomsOperator = TelecomsOperatorEnum.None;

        }

        // Runs for every non-empty IMSI, including ones that map to None.
        SetChannel();


    }





    /// <summary>
    /// Takes the first ';'-separated field as the status. For example, "1;x" sets `hasLogged`.
    /// Codes other than "1" and "2" leave `hasLogged` unchanged, but `LoginResult` is still raised
    /// with its current value.
    /// </summary>
    void LoginMessage(string resultMsg)
    {
        Debug.Log("Login message  : " + resultMsg);

        string[] results = resultMsg.Split(';');


        switch (results[0])
        {
            case "1":
                hasLogged = true;
                break;
            case "2":
                hasLogged = false;
                // A "2" code also skips the guide, if a `GuideManager` exists.
                if (GuideManager.Instance() != null)
                {
                    GuideManager.Instance().SkipGuid();
                }
                break;
            default:
                break;
        }

        if (LoginResult != null)
        {
            LoginResult(hasLogged);
        }

    }

    void ResultMessage(string resultMsg)
    {
        Debug.Log("Result message  : " + resultMsg);

        string[] results;
        if (channel != null)
        {
            // The channel first rewrites its raw result into the "status;productId;detail" form
            // that is split below; with no channel, the message is dropped.
            resultMsg = channel.ConvertResult(resultMsg);
            results = resultMsg.Split(';');
        }
        else
        {
            return;
        }

        switch (results[0])
        {
            // Only the exact status "success" counts as success. For example, "success;0012"
            // raises `PurchaseSuccess("0012")`, so a success result needs at least two fields.
            case "success":
                if (PurchaseSuccess != null)
                {
                    PurchaseSuccess(results[1]);
                }
                break;
            default:

                if (PurchaseFail != null)
                {
                    // A result with three or more fields is reported as status and detail. For
                    // example, "fail;0012;cancel" becomes "fail:cancel", while "fail" alone is
                    // passed on unchanged.
                    if (results != null && results.Length >= 3)
                    {
                        PurchaseFail(results[0] + ":" + results[2]);
                    }
                    else
                    {
                        PurchaseFail(results[0]);
                    }
                }

                break;
        }
    }




    public bool HasSplash()
    {
        return hasSplash;
    }

    public bool MustLogin()
    {
        if (channel == null)
            return false;

        if (hasLogged)
            return false;

        // Login is only demanded while the player has not already logged in during this session.
        return channel.mustLogin;
    }
    public bool HasLogin()
    {
        if (channel == null)
            return false;

        return channel.hasLogin;
    }

    public void Login(bool isLandScape)
    {
        if (channel == null)
            return;

        // Assumes that any channel reporting `hasLogin` also implements `LoginInterface`;
        // otherwise the cast throws `InvalidCastException`.
        if (channel.hasLogin)
        {
            ((LoginInterface)(object)channel).Login(isLandScape);
        }
    }


    public bool HasMoreApp()
    {
        if (channel == null)
            return false;
        return channel.hasMoreApp;
    }

    public void MoreApp()
    {
        if (channel == null)
            return;
        channel.MoreApp();
    }

    public bool HasAboutUs()
    {
        if (channel == null)
            return false;
        return channel.hasAboutUs;
    }

    public bool HasSoundSetting()
    {
        if (channel == null)
            return false;

        return channel.hasSoundSetting;
    }

    public bool GetSoundSetting()
    {
        if (channel != null)
        {
            return channel.GetSoundSetting();
        }
        return false;
    }
    public bool HasExitWindow()
    {
        if (channel == null)
            return false;
        return channel.hasExitWindow;
    }

    public void ShowExitWindow()
    {
        if (channel != null)
        {
            channel.ShowExitWindow();
        }
    }

    public bool HasExit()
    {
        if (channel == null)
            return false;

        return channel.hasExit;
    }


    public void Exit()
    {
        if (channel == null)
            return;
        channel.Exit();
    }


    /// <summary>
    /// Returns the channel's Android activity name, or Unity's default native activity class when
    /// no channel has been created yet.
    /// </summary>
    public string GetActivityName()
    {
        if (channel != null)
        {
            return channel.activityName;
        }
        return "com.unity3d.player.UnityPlayerNativeActivity";
    }

    void Print(string text)
    {
        Debug.Log(text);
    }

}
