/*
 * Schedules and cancels local notifications through the NotifyBase taken from the game config, but
 * only while notifications are switched on and the notify type is not None. A single shared
 * instance, made on the first GetInstance call, hooks the app's pause and quit events. Going to
 * the background or quitting schedules a notification for when the player's energy is fully
 * restored, and coming back cancels every pending one. Results and clicks from NotifyBase are
 * raised again as this class's own events.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// notification perference message will be set at here
/// </summary>
public class NotificationManager : ManagerBase {
    private NotifyBase notify;
    private static NotificationManager _instance;
    public event Action<bool> OnScheduledNotifyResult;
    public event Action<Dictionary<string, string>> OnNotificationClicked;

    /// <summary>
    /// Wiring happens only if the condition holds at construction; otherwise notify stays null and
    /// no events are hooked.
    /// </summary>
    public NotificationManager()
    {
        if (GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
            notify = GameConfigManager.Instance.configData.notify;

            GameManager.OnApplicationQuit += OnApplicationQuite;
            GameConfigManager.Instance.OnAppPauseEvent += OnApplicationPause;

            notify.OnNotificationClicked += OnNotificationClick;
        }
    }

    public static NotificationManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NotificationManager();
        }
        return _instance;
    }

    /// <summary>
    /// Subscribes to the result event before scheduling so the result cannot be missed; the handler
    /// removes itself after one result.
    /// </summary>
    public void ScheduledNotification(int seconds, string title, string msg, bool sound, int badge = 0)
    {
        if (GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
            notify.OnScheduledNotificationResult += OnScheduledNotificationResult;
            notify.ScheduledNotification(seconds, title, msg, sound, badge);      
        } 
    }

    public PRILANEXLocalNotification CreateAndScheduleNotification(int seconds, string title, string msg, bool sound, int badge = 0)
    {
        PRILANEXLocalNotification localNotification = null;
        if (GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
			UnityEngine.Debug.Log("trigger notification");
            notify.OnScheduledNotificationResult += OnScheduledNotificationResult;
            localNotification = notify.CreateAndScheduleNotification(seconds, title, msg, sound, badge);            
        }
        return localNotification;
    }

	public void CancelNotification(PRILANEXLocalNotification prilanexNotify)
	{
        if (GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
			notify.CancelNotification (prilanexNotify);
		}
	}

    public void CancelAllNotifications()
	{
        if (GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
			notify.CancelAllNotifications ();
		}
	}

    /// <summary>
    /// Each subscription is removed on the first result received, and then the result is passed on.
    /// </summary>
    private void OnScheduledNotificationResult(bool res)
    {
        notify.OnScheduledNotificationResult -= OnScheduledNotificationResult;
        if (OnScheduledNotifyResult != null)
        {
            OnScheduledNotifyResult(res);
        }
    }

	/// <summary>
	/// Going to the background re-initializes notify and schedules one notification at the energy
	/// resume time, if the player allows notifications and that time is above zero; a resume time
	/// of 0 seconds schedules nothing. Returning to the app cancels every pending notification.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
        if (notify != null && GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
    		if(pause)
    		{
    			notify.Init();
    			int seconds = GetFullLifeSeconds();
    			if(GameManager.Instance().GetPlayerSetting().notifyEnable && seconds > 0)
    			{
    				ScheduledNotification(seconds, GetFullLifeTitle(), GetFullLifeMsg(), true, 0);
    			}
    		}
    		else
    		{
                CancelAllNotifications();
    		}
        }
	}

    /// <summary>
    /// Schedules ten reminders at 5, 10, … 50 seconds, each delay being 5 times the loop counter.
    /// </summary>
    private void ScheduleReminder()
    {
        int delay = 5;
        //Loop for remindind player every 5 seconds
        for (int i = 1; i <= 10; ++i)
        {
            notify.ScheduleReminder(delay * i, GetReminderTitle(), GetReminderMsg(), true, 0);
        }
    }    

	/// <summary>
	/// Unsubscribes from the quit event first so this runs only once, then schedules the same
	/// full-energy notification as the pause handler.
	/// </summary>
	private void OnApplicationQuite()
	{
        if (notify != null && GetGameConfigManager().toggleNotify && GetGameConfigManager().configData.notifyType != NotifyEnum.None)
        {
    		GameManager.OnApplicationQuit -= OnApplicationQuite;
            if (GetGameConfigManager().toggleNotify)
            {
                notify.Init();
                int seconds = GetFullLifeSeconds();
                if (GameManager.Instance().GetPlayerSetting().notifyEnable && seconds > 0)
                {
                    ScheduledNotification(seconds, GetFullLifeTitle(), GetFullLifeMsg(), true, 0);
                }
            }
        }
	}

    private void OnNotificationClick(Dictionary<string, string> res)
    {
        if (OnNotificationClicked != null)
        {
            OnNotificationClicked(res);
        }
    }

	/// <summary>
	/// Seconds until energy is full, taken from the energy system's resume time.
	/// </summary>
	private int GetFullLifeSeconds()
	{
		return GameManager.Instance ().EnergySystem.GetTheResumeTime();
	}

	/// <summary>
	/// Falls back to built-in text when the language table returns null for the key.
	/// </summary>
	private string GetFullLifeTitle()
	{
		string value = Language.Get ("Notification.Title");

		return value != null ? value : "Gem Crush Saga's Notification. Life is full filled!";
	}

	private string GetFullLifeMsg()
	{
		string value = Language.Get ("Notification.Message");

		return value != null ? value : "Click here to get back to gem crush saga game!";
	}

    private string GetReminderTitle()
    {
        return "You Are Missed!";
    }

    private string GetReminderMsg()
    {
        return "We all miss you, please came back. *^_^*";
    }
}
