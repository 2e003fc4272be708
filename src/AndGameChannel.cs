/*
 * Routes billing, more-games, sound and exit calls to the CmBillingAndroid singleton. Init turns
 * on the more-apps, sound-setting and exit-window flags before starting the SDK. Pay runs only on
 * Android and passes the names "BillingListener" and "ResultMessage" along with the product id.
 */
using UnityEngine;

public class AndGameChannel : ChannelBase {
	public AndGameChannel()
	{
	}
	
	public override void Init(string _appId, string _appKey)
	{
		_hasMoreApp = _hasSoundSetting = _hasExitWindow = true;
		
		CmBillingAndroid.Instance.InitializeApp();
	}
	
	public override void Pay(string _productId)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			CmBillingAndroid.Instance.DoBilling(true, true, _productId, string.Empty, "BillingListener", "ResultMessage");
		}
	}
	
	public override void MoreApp()
	{
		CmBillingAndroid.Instance.ShowMoreGames();
	}

	/// <summary>
	/// Turns "p7|1" into "success;p7;" and any other second field, such as "p7|0", into
	/// "faild;p7;". Input with no '|' throws IndexOutOfRangeException at parameters[1].
	/// </summary>
	public override string ConvertResult(string r)
	{
		string[] parameters = r.Split(new char[] {'|'});
		
		if ( parameters[1] == "1" )
		{
			r = "success;" + parameters[0] + ";";
		}
		else
		{
			r = "faild;" + parameters[0] + ";";
		}
		
		return r;
	}
	
	public override bool GetSoundSetting()
	{
		return CmBillingAndroid.Instance.IsMusicEnabled();
	}
	
	public override void ShowExitWindow()
	{
		CmBillingAndroid.Instance.ExitWithUI();
	}
}
