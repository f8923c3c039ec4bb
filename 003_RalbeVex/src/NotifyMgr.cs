/*
 * Schedules and clears local notifications around the app being paused. Init registers a callback:
 * on true it schedules a set of "come back" reminders plus one for when lives refill, and on false
 * it repairs the stored refill time and removes them all. Dormant reminders use ids 100 to 104 and
 * the refill one uses 200. A stored "LastFullLifeTime" limits refill notifications to one per
 * calendar day.
 */
using UnityEngine;
using System.Collections.Generic;
using RalbeVex.Public;
using System;
using SimpleJSON;

public class NotifyMgr
{
    private const int dormantNotificationBeginId = 100;
    private const int dormantDaysCount = 5;
    private const int fullLifeNotificationId = 200;
    private static System.Action<bool> pauseHandler;

    public NotifyMgr ()
	{

	}

    public static void TestNotify()
    {
        ModifyAllGeneralNotifications();
        return;
    }

    public static void Init()
    {
        // Repairs the stored refill time before the first pause can read it.
        ModifyFullLifeNotifyTime();
       
        RalbeVex.Private.AY_Helper.AddOnSystem(
            (bool pauseStatus) => {
                if (pauseStatus)
                {
                    ModifyAllGeneralNotifications();
                }
                else
                {
                    ModifyFullLifeNotifyTime();
                    RemoveAllNotification();
                }
            }
        );
    }

    private static void ModifyAllGeneralNotifications()
    {
        // Nothing is scheduled once every level is finished.
        if (PlayerArchiveDataMngr.Instance.FinishedAllLevels)
            return;

        ModifyDormentNotification();
        ModifyFullLifeNotification();
        return;
    }

    /// <summary>
    /// Removes the same id set the scheduler can create, 100 to 104 and 200, whether or not each
    /// one was scheduled.
    /// </summary>
    public static void RemoveAllNotification()
    {
        List<int> notifyIds = new List<int>();
        for (int i = 0; i < dormantDaysCount; ++i)
        {
            notifyIds.Add(dormantNotificationBeginId + i);
        }
        notifyIds.Add(fullLifeNotificationId);
        foreach (int notifyId in notifyIds)
            AY_Notification.RemoveNotification(notifyId);
    }

    /// <summary>
    /// Day offsets for the reminders with ids 100 to 104, each fired at 19:30 of that day.
    /// </summary>
    static int[] dormentNotificationDays = new int[] { 1, 3, 5, 10, 15 };
    private static void ModifyDormentNotification()
    {
        int hour = 19;
        int minute = 30;
        string title = AY_Localization.GetViewText("Others", "NotifacationAndroidTitle");
        string ticker = AY_Localization.GetViewText("Others", "NotifacationAndroidTicker");
        string message = AY_Localization.GetViewText("Others", "DormentNotification");
        for (int i = 0; i < dormantDaysCount; ++i)
        {
            int days = dormentNotificationDays[i];
            if (days > 1)
            {
                // Chooses the plural text for offsets above 1 and fills in the day count.
                message = string.Format(AY_Localization.GetViewText("Others", "DormentNotification_Plural"), days);
            }
            else
            {
                message = string.Format(AY_Localization.GetViewText("Others", "DormentNotification_Single"), days);
            }
            int notifyId = dormantNotificationBeginId + i;
            DateTime time = DateTime.Now.AddDays(days).Add(new TimeSpan(hour, minute, 0)); ;
            if (time > DateTime.Now)
            {
                AY_Notification.AddNotification(title, message, ticker, message, notifyId, days, hour, minute, NotifyRepeatMode.None, GetNotifySourceJson(notifyId));
            }
        }
    }

    public static string GetNotifySourceJson(int notifyId)
    {
        JSONNode source = JSONNode.Parse("{}", true);
        source["notify_id"].AsInt = notifyId;
        return source.ToString();
    }

    public static string GetNotifySourceStr(int notifyId)
    {
        // Integer division by 100 maps ids 100 to 199 to the return source and 200 to 299 to the
        // life source, for example 103 to "notify_return".
        if (notifyId / dormantNotificationBeginId == 1)
        {
            return "notify_return";
        } else if (notifyId / dormantNotificationBeginId == 2)
        {
            return "notify_life";
        } else
        {
            return string.Empty;
        }
    }

    private static void ModifyFullLifeNotification()
    {
        if (!CanAddFullLifeNotify()) return;

        string title = AY_Localization.GetViewText("Others", "NotifacationAndroidTitle");
        string ticker = AY_Localization.GetViewText("Others", "NotifacationAndroidTicker");
        string message = AY_Localization.GetViewText("Others", "FullLifeNotification");
        // Seconds until all lives are refilled, with one extra minute added below.
        int useSeconds = GetFullLifeUseSeconds();
        DateTime time = DateTime.Now.AddSeconds(useSeconds).AddMinutes(1);
        // The target time is stored even when no notification is added. CanAddFullLifeNotify then
        // blocks another one until a later calendar day.
        AY_Data.SetString("apprecorder", "LastFullLifeTime", time.ToString(), true);
        if (time > DateTime.Now)
        {
            // Passes the day offset from today's date to the target's date, and hour and minute
            // from the target time.
            if ((time.Date - DateTime.Now.Date).Days > 0)
                AY_Notification.AddNotification(title, message, ticker, message, fullLifeNotificationId, (time.Date - DateTime.Now.Date).Days
                    , time.Hour, time.Minute, NotifyRepeatMode.None, GetNotifySourceJson(fullLifeNotificationId));
            else
                AY_Notification.AddNotification(title, message, ticker, message, fullLifeNotificationId, 0
                    , time.Hour, time.Minute, NotifyRepeatMode.None, GetNotifySourceJson(fullLifeNotificationId));
        }
        return;
    }

    private static int GetFullLifeUseSeconds()
    {
        int seconds = 0;
        // Missing hearts out of 5: the first arrives at HpReceiveTime and each later one
        // ReceiveInterval after. For example, 3 hearts, 120 s to the next and an interval of 1800
        // give 120 + 1 × 1800 = 1920.
        int lifeDisPoints = 5 - HPMgr.GetItemHeartCount();
        int firstPointSeconds = (int)(HPMgr.HpReceiveTime - DateTime.Now).TotalSeconds;
        if (lifeDisPoints == 1)
        {
            seconds = firstPointSeconds;
        } else
        {
            seconds = firstPointSeconds + (lifeDisPoints - 1) * HPMgr.ReceiveInterval;
        }
        return seconds;
    }

    private static JSONArray GetNotificationMessages(string messageName)
    {
        return AY_Data.GetJsonNode(AY_Localization.Language, "Others")[messageName].AsArray;
    }

    static bool CanAddFullLifeNotify()
    {
        bool res = false;
        // Allowed when nothing is stored or the stored date is at least one calendar day before
        // today. A stored value that does not parse blocks it, and so does full life.
        string lastHpTime = AY_Data.GetString("apprecorder", "LastFullLifeTime");
        if (string.IsNullOrEmpty(lastHpTime))
        {
            res = true;
        }
        else
        {
            DateTime date;
            bool parsed = DateTime.TryParse(lastHpTime, out date);
            if (parsed)
            {
                TimeSpan timeDiff = DateTime.Now.Date - date.Date;
                if (timeDiff.Days >= 1)
                    res = true;
            }
        }
        bool isFull = HPMgr.GetLifeType() == HPMgr.LifeType.Full;
        return res && !isFull;
    }

    /// <summary>
    /// Runs on Init and on resume, so a target still in the future, which was pushed back in the
    /// last schedule, does not block the next pause from scheduling.
    /// </summary>
    public static void ModifyFullLifeNotifyTime()
    {
        string lastHpTime = AY_Data.GetString("apprecorder", "LastFullLifeTime");
        if (!string.IsNullOrEmpty(lastHpTime))
        {
            DateTime preTime;
            // A stored time in the future, such as after a backward clock change, or one that is
            // not a valid date in the current culture, is reset to one day ago so the next day
            // check passes.
            if (!DateTime.TryParse(lastHpTime, out preTime) || (DateTime.Now - preTime).TotalSeconds < 0)
            {
                DateTime before1Day = DateTime.Now.AddDays(-1);
                AY_Data.SetString("apprecorder", "LastFullLifeTime", before1Day.ToString(), true);
            }
        }
    }
}
