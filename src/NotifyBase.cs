using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Platform-neutral contract; subclasses do the scheduling and report back only through
/// NotificationDone and NotificationClicked.
/// </summary>
public abstract class NotifyBase
{
    //	 Initialize local notification.
    public abstract void Init();

    //	 Schedule notification.
    public abstract void ScheduledNotification(int seconds, string title, string msg, bool sound, int badges = 0);

    //	 Schedule next reminder n days later
    public abstract void ScheduleReminder(int days, string title, string msg, bool sound, int badges = 0);

    //	 Cancel all local notifications.
    public abstract void CancelAllNotifications();

    // Create a specific notification and put it in the schedule queue
    public abstract PRILANEXLocalNotification CreateAndScheduleNotification(
        int seconds, string title, string msg, bool sound, int badges = 0);

    // Remove a specific notification from the schedule queue
    public abstract void CancelNotification(PRILANEXLocalNotification prilanexNotify);

    //	 Delegate fires when the scheduled notification completes.
    public event Action<bool> OnScheduledNotificationResult;

    //	 Notification clicked
    public event Action<Dictionary<string, string>> OnNotificationClicked;

    // Notification processing completed notified by subclasses
    protected void NotificationDone(bool res)
    {
        // Copy-free null check: with no subscribers the result is silently dropped, so subclasses
        // may call this even before anyone listens.
        if (OnScheduledNotificationResult != null)
        {
            OnScheduledNotificationResult(res);
        }
    }

    // Notification has been clicked
    protected void NotificationClicked(Dictionary<string, string> res)
    {
        // Same rule as NotificationDone: no subscribers means the click payload is discarded
        // without error.
        if (OnNotificationClicked != null)
        {
            OnNotificationClicked(res);
        }
    }
}
