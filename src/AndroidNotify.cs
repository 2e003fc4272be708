/*
 * Implements NotifyBase on Android by delegating to a NotificationAndroidPlugin created in the
 * constructor. Scheduling passes title, message, delay in seconds and the sound flag to
 * CreatNotification; CreateAndScheduleNotification stores the returned id so CancelNotification
 * can cancel that notification later. The badges argument is never used.
 */
using UnityEngine;
using System.Collections.Generic;

public class AndroidNotify : NotifyBase {

	private NotificationAndroidPlugin _notification;

	public AndroidNotify()
	{
		_notification = new NotificationAndroidPlugin();

	}
		
	/// <summary>
	/// Schedules nothing; only a log line is written.
	/// </summary>
	public override void ScheduleReminder(
	    int days,
		string title,
		string msg,
		bool sound,
		int badges  = 0)
	{
		Debug.Log("need to imp android schedule reminder notify");
    }
	public override void Init()
	{
	}

	public override void ScheduledNotification(
	    int seconds,
		string title, 
		string msg, 
		bool sound,
		int badges  = 0
		)
	{
		_notification.CreatNotification(title, msg, seconds, sound, true);
		Debug.Log("########### ANDROID NOTIFY SCHEDULED ############");
	}

	public override void CancelAllNotifications()
	{
	    _notification.CancelAllNotification();
		Debug.Log("########### ANDROID NOTIFY ALL CANCELED ############");
	}

	/// <summary>
	/// Passes the key-value data of a tapped notification to the base NotificationClicked.
	/// </summary>
	void OnNotificationClicked(Dictionary<string, string> res)
	{
		NotificationClicked(res);	
	}

	public override PRILANEXLocalNotification CreateAndScheduleNotification (
				int seconds,
				string title, 
				string msg, 
				bool sound,
				int badges  = 0)
	{
		
		int notifyId = _notification.CreatNotification(title, msg, seconds, sound, true);

		PRILANEXLocalNotification prilanexNotify = new PRILANEXLocalNotification();
		prilanexNotify.androidNotificationId = notifyId;
		Debug.Log("########### ANDROID NOTIFY CREATE && SCHEDULED ############");
		return prilanexNotify;
	}

	/// <summary>
	/// Expects an object returned by CreateAndScheduleNotification; a null argument throws when
	/// androidNotificationId is read.
	/// </summary>
	public override void CancelNotification (PRILANEXLocalNotification prilanexNotify)
	{
		
		_notification.CancelNotification(prilanexNotify.androidNotificationId);
		Debug.Log("########### ANDROID NOTIFY CANCELED ############");
	}
}
