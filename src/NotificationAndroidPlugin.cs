/*
 * Schedules and cancels local notifications through a static Java class reached with
 * AndroidJavaClass, and keeps every issued id in one semicolon-separated PlayerPrefs string under
 * a single key. CreatNotification records the id before it starts the alarm. CancelAllNotification
 * uses that list to cancel each alarm and then deletes the key. CancelNotification rewrites the
 * list without the given id. On platforms other than Android, CreatNotification only returns the
 * id and the other methods do nothing.
 */
using UnityEngine;
using System;

public class NotificationAndroidPlugin
{

    /// <summary>
    /// Created only in the constructor, when running in play mode on Android; the public methods
    /// check the platform before they use it.
    /// </summary>
    AndroidJavaClass jc = null;
    const string key = "NotificationIds";
    public NotificationAndroidPlugin()
    {
        if (Application.isPlaying && Application.platform == RuntimePlatform.Android)
        {
            jc = new AndroidJavaClass("com.telleren.notification.NotificationPlugin");
        }
    }


    int GetNotificationId()
    {
        // Builds the id from the current time as decimal fields for day, hour, minute, second and
        // tenths of a second; for example day 5 at 14:23:07.456 gives 50000000 + 1400000 + 23000 +
        // 70 + 4 = 51423074.
        int NotificationId = System.DateTime.Now.Millisecond / 100 + System.DateTime.Now.Second * 10 + System.DateTime.Now.Minute * 1000 + System.DateTime.Now.Hour * 100000 + System.DateTime.Now.Day * 10000000;

        return NotificationId;
    }

    /// <summary>
    /// 创建一个通知
    /// </summary>
    /// <param name="title">标题</param>
    /// <param name="msg">信息</param>
    /// <param name="delaySeconds">延迟时间，单位为s</param>
    /// <param name="sound">是否播放声音</param>
    /// <param name="vibrate">是否震动</param>
    /// <returns>通知Id</returns>
    public int CreatNotification(string title, string msg, int delaySeconds, bool sound, bool vibrate)
    {
        int id = GetNotificationId();
        if (Application.platform == RuntimePlatform.Android)
        {
            if (PlayerPrefs.HasKey(key))
            {
                string ids = PlayerPrefs.GetString(key);
                // Appends the id with a trailing separator, so the stored string reads like
                // "12;34;".
                ids = ids + id + ";";
                PlayerPrefs.SetString(key, ids);
            }
            else
            {
                PlayerPrefs.SetString(key, id + ";");
            }
            jc.CallStatic("StartAlarm", id, title, title, msg, delaySeconds, sound, vibrate);
        }
        return id;
    }

    public void CancelAllNotification()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            jc.CallStatic("CancelAllNotification");
            if (PlayerPrefs.HasKey(key))
            {
                // RemoveEmptyEntries drops the empty piece after the trailing ';', so every
                // remaining entry can be parsed as an int.
                string[] ids = PlayerPrefs.GetString(key).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids != null && ids.Length > 0)
                {
                    foreach (string id in ids)
                    {
                        jc.CallStatic("CancelAlarm", int.Parse(id));
                    }
                }
                PlayerPrefs.DeleteKey(key);
            }
        }
    }

    public void CancelNotification(int id)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (PlayerPrefs.HasKey(key))
            {
                string[] ids = PlayerPrefs.GetString(key).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (ids != null && ids.Length > 0)
                {
                    string newIds = string.Empty;

                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Every matching entry is blanked, so duplicates of the same id are all
                        // left out of the rebuilt list.
                        if (int.Parse(ids[i]) == id)
                        {
                            ids[i] = string.Empty;
                        }
                        if (!string.IsNullOrEmpty(ids[i]))
                        {
                            newIds = newIds + ids[i] + ";";
                        }
                    }
                    if (!string.IsNullOrEmpty(newIds))
                    {
                        PlayerPrefs.SetString(key, newIds);
                    }
                }
            }
            jc.CallStatic("CancelAlarm", id);
        }
    }
}
