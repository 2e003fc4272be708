/*
 * Shows ads from up to three providers when their on-screen buttons are clicked, and keeps each
 * button visible only while its provider reports an ad ready. Start builds or reuses the providers
 * through InitAdvs and hooks click handlers. After one second it mutes sound, requests the first
 * loads for each enabled toggle and starts a self-repeating ten-second availability check. Each
 * show method hides its button, shows the ad and asks for a new load one second later. Update then
 * turns buttons back on as availability returns, so the toggle fields decide both which providers
 * exist and which buttons may appear.
 */
using UnityEngine;

public class AdvShower : MonoBehaviour {
	const string admobIOSInterstitialKey = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";
	const string admobAndroidInterstitialKey = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
	
	const string tapForTapKey = "YOUR_TAPFORTAP_KEY";
	const string inmobiIOSKey = "YOUR_INMOBI_KEY";
	const string inmobiAndroidKey = "YOUR_INMOBI_KEY";

	const string nativeXIosKey = "YOUR_NATIVEX_IOS_APP_ID";
	const string nativeXAndroidKey = "YOUR_NATIVEX_ANDROID_APP_ID";
	
	/// <summary>
	/// Each provider stays null unless its toggle is set when InitAdvs runs, which is why the show
	/// methods and the availability check test for null first.
	/// </summary>
	AdvertisementBase chartboost;
	AdvertisementBase tapForTap;
	AdvertisementBase admob;
	AdvertisementBase nativeX;
	AdvertisementBase tapjoy;
    public Transform TapForTap_Button;
	public Transform Admob_Button;
	public Transform Inmobi_Button;
	public Transform nativeXOL_Button;
	public Transform nativeXVD_Button;
	public Transform nativeXOW_Button;

	public bool ToggleTap4Tap = false;
	public bool ToggleAdMob = false;
    public bool ToggleNativeXOL = false;
    public bool ToggleNativeXVD = false;
    public bool ToggleInmobi = false;
    // Use this for initialization
    void Start () {
		// Keeps Update and scheduled callbacks running while the application is not focused.
		Application.runInBackground = true;

		// Must run before the delayed loads below and before the first Update, because both
		// dereference the provider fields.
		InitAdvs();

        UIEventListener.Get(TapForTap_Button.gameObject).onClick += new UIEventListener.VoidDelegate(TapForTapButtonHandler);

		UIEventListener.Get(Admob_Button.gameObject).onClick += new UIEventListener.VoidDelegate(AdmobButtonHandler);

		UIEventListener.Get(Inmobi_Button.gameObject).onClick += new UIEventListener.VoidDelegate(InmobiButtonHandler);

		UIEventListener.Get(nativeXOL_Button.gameObject).onClick += new UIEventListener.VoidDelegate(NativeXOLButtonHandler);

		UIEventListener.Get(nativeXVD_Button.gameObject).onClick += new UIEventListener.VoidDelegate(NativeXVDButtonHandler);

		UIEventListener.Get(nativeXOW_Button.gameObject).onClick += new UIEventListener.VoidDelegate(NativeXOWButtonHandler);

		// The first loads wait one second. Each one fires only for providers whose toggle is set,
		// matching what InitAdvs created.
		ScheduledTaskManager.main.WaitFor (1.0f).Then (()=>{
			SoundManager.Mute();

			if(ToggleTap4Tap){
				tapForTap.LoadInterstitialAd(false);

			}

			if(ToggleAdMob){
	    		admob.LoadInterstitialAd(false);


			}

            if (ToggleNativeXOL)
            {
                nativeX.LoadInterstitialAd(false);
            }

            if (ToggleNativeXVD)
            {
                nativeX.LoadVideo();

            }

            // Starts the availability loop once; it then reschedules itself.
            AdvAvailabilityCheck();  
		});
    }

	//Initialize Advertisement
	void InitAdvs(){
        if (ToggleAdMob)
        {
            if (GameConfigManager.Instance.admobIntertstitial == null)
            {
				admob = new AdvAdMob(Application.platform == RuntimePlatform.IPhonePlayer ? admobIOSInterstitialKey : admobAndroidInterstitialKey, 0);
            }
            else
            {
                admob = GameConfigManager.Instance.admobIntertstitial;
            }
        }

        if (ToggleTap4Tap)
        {
            if (GameConfigManager.Instance.tapForTap == null)
            {
                tapForTap = new AdvTapForTap(tapForTapKey);
            }
            else
            {
                tapForTap = GameConfigManager.Instance.tapForTap;
            }
        }

        if (ToggleNativeXOL || ToggleNativeXVD)
        {
            if (GameConfigManager.Instance.nativeX == null)
            {
                nativeX = new AdvNativeX(nativeXIosKey, nativeXAndroidKey);
             }
            else
            {
                nativeX = GameConfigManager.Instance.nativeX;
            }
        }
    }

    void TapForTapButtonHandler(GameObject go)
    {
        ShowTapForTapAd();
        Debug.Log("Show tap for tap Ad");
    }

	void AdmobButtonHandler(GameObject go)
	{
		ShowAdmobAd ();
		Debug.Log ("Show Admob ad");
	}

	void InmobiButtonHandler(GameObject go)
	{
		ShowInmobiAd();
		Debug.Log("Show Inmobi Ad");
	}

	void NativeXOLButtonHandler(GameObject go)
	{
		ShowNativeXOL ();	
		Debug.Log ("Show nativeX Ad");
	}

	void NativeXVDButtonHandler(GameObject go)
	{
		ShowNativeXVD ();
		Debug.Log ("Show nativex video Ad");
	}

	void NativeXOWButtonHandler(GameObject go)
	{
		ShowNativeXOW();
		Debug.Log("Show nativex more apps");
	}

    /// <summary>
    /// Hiding the button first blocks repeat clicks until Update sees IsInterstitialavailable
    /// become true again. The reload one second later replaces the ad just consumed.
    /// </summary>
    void ShowTapForTapAd()
    {
        if (tapForTap == null)
        {
            return;
        }
        HideButton(TapForTap_Button);

        tapForTap.ShowInterstitialAd();
        ScheduledTaskManager.main.WaitFor(1.0f).Then(() =>
        {
            tapForTap.LoadInterstitialAd(false);
        });
    }

    void ShowAdmobAd()
	{
		if(admob == null){return;}

		HideButton(Admob_Button);

		admob.ShowInterstitialAd ();
		ScheduledTaskManager.main.WaitFor (1.0f).Then (() => {
            admob.LoadInterstitialAd(false);
		});
	}

	void ShowInmobiAd()
	{

	}

	/// <summary>
	/// The show call waits three frames, and the reload waits one second. The two are scheduled
	/// independently, so the reload does not wait for the ad to close.
	/// </summary>
	void ShowNativeXOL()
	{
		if(nativeX == null){return;}

		HideButton(nativeXOL_Button);

		ScheduledTaskManager.main.WaitForFrame (3).Then (() => {
			nativeX.ShowInterstitialAd ();
		});

		ScheduledTaskManager.main.WaitFor (1.0f).Then (() => {
            nativeX.LoadInterstitialAd(false);
		});

	}

	void ShowNativeXVD()
	{
		if(nativeX == null){return;}

		HideButton(nativeXVD_Button);

		ScheduledTaskManager.main.WaitForFrame (3).Then (() => {
			nativeX.ShowVideo ();
		});
		
		ScheduledTaskManager.main.WaitFor (1.0f).Then (() => {
			nativeX.LoadInterstitialAd(false);
		});
	}

	/// <summary>
	/// Update never manages the more-apps button. This method therefore re-activates the button
	/// itself one second later, after requesting new interstitial and more-apps loads.
	/// </summary>
	void ShowNativeXOW()
	{
		if (nativeX == null) {
			return;
		}
		
		HideButton(nativeXOW_Button);
		
		ScheduledTaskManager.main.WaitForFrame (3).Then (() => {
			nativeX.ShowMoreAppsAd ();
		});
		
		ScheduledTaskManager.main.WaitFor (1.0f).Then (() => {
			nativeX.LoadInterstitialAd(false);
			nativeX.LoadMoreAppsAd(false);
			ShowButton(nativeXOW_Button);
		});	
	}

	/// <summary>
	/// Every ten seconds, each non-null provider with no ad ready is asked to load one. NativeX is
	/// checked for both an interstitial and a video. The recursive call only schedules the next
	/// pass inside the callback, so the stack does not grow, and nothing in this method stops the
	/// loop.
	/// </summary>
	void AdvAvailabilityCheck()
	{
		ScheduledTaskManager.main.WaitFor (10.0f).Then (() => {
			
			if(admob != null){
				if(admob.IsInterstitialavailable() == false){
					admob.LoadInterstitialAd(false);
				}
			}
			
			if(tapForTap != null){
				if(tapForTap.IsInterstitialavailable() == false){
					tapForTap.LoadInterstitialAd(false);
				}
			}
			
			if(nativeX != null){	
				if(nativeX.IsInterstitialavailable() == false){
					nativeX.LoadInterstitialAd(false);
				}
				
				if(nativeX.IsVideoAvailable() == false){
					nativeX.LoadVideo();
				}
			}
			
			AdvAvailabilityCheck();
		});
	
	}

    // Update is called once per frame
    void Update () {
	
		// Each provider block follows the same rule: its button is active only when the toggle is
		// set and the ad is available, and inactive otherwise. The activeSelf tests avoid calling
		// SetActive every frame when the state already matches. For example, once a reload
		// finishes and IsInterstitialavailable returns true, Admob_Button is activated on the next
		// frame.
		if(ToggleAdMob)
		{
			if(admob.IsInterstitialavailable())
			{
				if(Admob_Button.gameObject.activeSelf == false)
				{
					ShowButton(Admob_Button);
				}
			}
			else{
				if(Admob_Button.gameObject.activeSelf)
				{
					HideButton(Admob_Button);
				}
			}
		}
		else{
			if(Admob_Button.gameObject.activeSelf)
			{
				HideButton(Admob_Button);
			}
		}

        if (ToggleTap4Tap)
        {
            if (tapForTap.IsInterstitialavailable ()  && ToggleTap4Tap)
            {
                if (TapForTap_Button.gameObject.activeSelf == false)
                {
                    ShowButton(TapForTap_Button);
                }
            }
            else
            {
                if (TapForTap_Button.gameObject.activeSelf)
                {
                    HideButton(TapForTap_Button);
                }
            }
        }
        else
        {
            if (TapForTap_Button.gameObject.activeSelf)
            {
                HideButton(TapForTap_Button);
            }
        }

        if (ToggleNativeXOL)
        {
            if (nativeX.IsInterstitialavailable())
            {
                if (nativeXOL_Button.gameObject.activeSelf == false)
                {
                    ShowButton(nativeXOL_Button);
                }
            }
            else
            {
                if (nativeXOL_Button.gameObject.activeSelf)
                {
                    HideButton(nativeXOL_Button);
                }
            }
        }
        else
        {
            if (nativeXOL_Button.gameObject.activeSelf)
            {
                HideButton(nativeXOL_Button);
            }
        }

        // The video button follows IsVideoAvailable rather than interstitial availability.
        if (ToggleNativeXVD)
        {
            if (nativeX.IsVideoAvailable())
            {
                if (nativeXVD_Button.gameObject.activeSelf == false)
                {
                    ShowButton(nativeXVD_Button);
                }
            }
            else
            {
                if (nativeXVD_Button.gameObject.activeSelf)
                {
                    HideButton(nativeXVD_Button);
                }
            }
        }
        else
        {
            if (nativeXVD_Button.gameObject.activeSelf)
            {
                HideButton(nativeXVD_Button);
            }
        }

	    
	}

	/// <summary>
	/// Deactivating the button's GameObject also keeps it from receiving clicks until ShowButton or
	/// Update re-activates it.
	/// </summary>
	void HideButton(Transform button){
		button.gameObject.SetActive (false);
	}


	void ShowButton(Transform button){
		button.gameObject.SetActive (true);
	}
	
	void OnGUI(){

	}
}
