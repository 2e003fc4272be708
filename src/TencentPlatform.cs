/*
 * An Android platform that sends QQ and QQ Zone shares to methods of the current Unity activity.
 * It reaches the activity through the UnityPlayer Java class, which it holds from construction;
 * its other platform calls do nothing.
 */
using UnityEngine;

public class TencentPlatform : PlatformBase,PlatformInterface {
	

	AndroidJavaClass jc;

	public TencentPlatform () 
	{
		jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	}

    public void Login()
    {
    }


    public void  Share()
	{
		
	}

	public void ShareToQQZone(string title,string summary,string URL,string imageURL)
	{
		// The activity reference is disposed after each call, and the activity is also passed as
		// the first argument to the Java method.
		using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			jo.Call("ShareToQQZone",jo,title,summary,URL,imageURL);
		}

	}

	public void ShareToQQ(string title,string summary,string URL,string imageURL,string appName)
	{
		using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			jo.Call("ShareToQQ",jo,title,summary,URL,imageURL,appName);
		}

	}

	public void GetOpenID()
	{
		
	}

	public void LogOut ()
	{
	}

	public void RateMe ()
	{
	}
	public void PurchaseItem (string productId)
	{
	}

	public void ScheduledNotification (int time, string message)
	{
	}
    public void CancelAllNotifications()
    {
    }
}
