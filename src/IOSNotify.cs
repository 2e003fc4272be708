/*
 * Implements NotifyBase on iOS with every method empty; CreateAndScheduleNotification returns
 * null, so callers must allow for null before passing its result to CancelNotification.
 */
using UnityEngine;

public class IOSNotify : NotifyBase {



	bool notifyInited;

	public IOSNotify()
	{

		notifyInited = false;
	}



	public override void Init ()
	{
	}

	public override void CancelAllNotifications ()
	{

	}

	public override void ScheduledNotification (int seconds, string title, string msg, bool sound, int badges = 0)
	{

	}

	public override void ScheduleReminder (int days, string title, string msg, bool sound, int badges = 0)
	{

	}


	public override PRILANEXLocalNotification CreateAndScheduleNotification (int seconds, string title, string msg, bool sound, int badges = 0)
	{




		return null;
	}

	public override void CancelNotification (PRILANEXLocalNotification prilanexNotify)
	{

	}
		
}
