/*
 * Static helpers that turn second counts into display strings and compare the current day against
 * a stored timestamp. FormatTime builds clock-style durations. GetTimeStamp yields fractional
 * seconds since 1970 on the local clock, and JudgeTheDayEnum reduces that value and a stored one
 * to whole-day indexes to classify the gap between them. ConvertDateTimeInt and GetNowStamp
 * convert between DateTime values, second counts and a year-month-day text form.
 */
using UnityEngine;
using System;

public class DateUtil
{
    /// <summary>
    /// The private constructor means the class is used only through its static members.
    /// </summary>
    private DateUtil() { }
    /// <summary>
    /// 时间格式化 HH:mm:ss
    /// </summary>
    /// <param name="seconds"> 秒 </param>
    /// <returns></returns>
    public static string FormatTime(int seconds)
    {       
        string result = string.Empty;  
        // Negative input returns the short minutes:seconds form rather than a negative duration.
        if (seconds < 0)
            return "00:00";
        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);

        // From one full day up, hours are counted in total instead of wrapping at 24, so 90061
        // seconds gives 25:01:01. D2 only pads, so 100 hours or more prints three digits.
        if(seconds >= 86400)
        {
            int hours = seconds / 3600;
            int minutes = seconds % 3600 / 60;
            int sec = seconds % 3600 % 60;
            result = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, sec);
        }
        else if (seconds > 3600)
        {
            // Between 3601 and 86399 seconds the TimeSpan parts are used, and here Hours never
            // reaches 24.
            result = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            // Up to and including 3600 seconds only minutes:seconds is shown, so 75 gives 01:15
            // and 3600 gives 60:00.
            int minutes = 0;
            int sec = 0;
            if (seconds >= 60)
            {
                minutes = seconds / 60;
                sec = seconds % 60;
            }
            else
            {
                minutes = 0;
                sec = seconds;
            }
            result = string.Format("{0:D2}:{1:D2}", minutes, sec);
        }

        return result;
    }

    /// <summary>
    /// 时间自 1970-1-1
    /// </summary>
    /// <returns></returns>
    public static double GetTimeStamp()
    {
        // DateTime.Now is local time, so the result counts local wall-clock seconds since the
        // epoch and keeps a fractional part.
        return  (DateTime.Now - (new DateTime(1970, 1, 1, 0, 0, 0, 0))).TotalSeconds;
    }

    /// <summary>
    /// 与最后登录日的比较，用于日期相关的功能。
    /// </summary>
    /// <param name="lastLandDayTime"></param>
    /// <returns></returns>
    public static CompToLastLandDayEnum JudgeTheDayEnum(int lastLandDayTime)
    {
        CompToLastLandDayEnum resultEnum = CompToLastLandDayEnum.None;
        int nowStamp = (int)Math.Truncate(GetTimeStamp());
        // Both values are integer-divided by 86400 to get day indexes. A stored stamp one day
        // behind now yields NextDay, and one later than now yields PassedDay. Every branch assigns
        // a result, so None is never returned.
        int lastStamp = (int)(lastLandDayTime) / 86400;
        int nowDaystamp = nowStamp / 86400;
        if (nowDaystamp == lastStamp)
        {
            //SameDay.
            resultEnum = CompToLastLandDayEnum.SameDay;
        }
        else if (nowDaystamp - lastStamp > 0)
        {
            //Future.
            if (nowDaystamp - lastStamp == 1)
            {
                //NextDay
                resultEnum = CompToLastLandDayEnum.NextDay;
            }
            else if (nowDaystamp - lastStamp > 1)
            {
                resultEnum = CompToLastLandDayEnum.FutureDay;
            }
        }
        else
        {
            resultEnum = CompToLastLandDayEnum.PassedDay;
        }

        return resultEnum;
    }

    /// <summary>
    /// convert dateTable int
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static long ConvertDateTimeInt(DateTime time)
    {
        long dateInt = 0;
        // The epoch goes through the current time zone's ToLocalTime before the subtraction, and
        // the long cast drops any fractional seconds.
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        
        dateInt = (long)((time - dtStart).TotalSeconds);
        
        return dateInt;
    }
    /// <summary>
    /// 将自 1970-1-1 起的秒数转换为日期字符串
    /// </summary>
    /// <returns></returns>
    public static string GetNowStamp(int seconds)
    {
        // The seconds are added to 1970-01-01 without any time-zone conversion.
        System.DateTime dt = new System.DateTime(1970, 1, 1); 
        System.DateTime dt2 = dt.AddSeconds(seconds);
        
        // The invariant-culture 12-hour text is split on spaces into date, time and AM/PM, and the
        // date part is split on '/' into month, day and year.
        string dt2str = dt2.ToString("M/d/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
        string[] spit = dt2str.Split(' ');
        
        string[] spitnew = spit[0].Split('/');
        string timeTemp = "00";
        // 12 AM becomes hour 00, so seconds = 0 gives 1970-1-1 00:00:00.
        if (dt2str.Contains("AM") && spit[1].Substring(0,2) == "12")
        {
            
            timeTemp = "00" + spit[1].Substring(2);
            
        }
        else if (dt2str.Contains("AM") && spit[1].Substring(1, 1) == ":")
        {
            // Single-digit AM hours gain a leading zero, so 9:05:09 becomes 09:05:09.
            timeTemp = "0" + spit[1];
        }else
        if (dt2str.Contains("PM"))
        {
            string[] duration = spit[1].Split(':');
            int hour = int.Parse(duration[0]);
            // PM hours other than 12 get 12 added, so 3:04:05 PM becomes 15:04:05 while 12:30:00
            // PM stays as it is.
            if (hour != 12)
                hour += 12;
            duration[0] = hour.ToString();
            timeTemp = duration[0] + ":" + duration[1] + ":" + duration[2];
        }
        else
        {
            // The remaining case is 10 or 11 AM, which already has two digits.
            timeTemp = spit[1];
        }
        // Month and day are not padded, so single-digit months and days stay one digit in the
        // year-month-day result.
        dt2str = spitnew[2] + "-" + spitnew[0] + "-" +spitnew[1] + " " + timeTemp;
        return dt2str;
    }
}
