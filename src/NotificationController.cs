/*
 * Manages local Android notifications defined in the "notification" config. It cancels all of them
 * when the component wakes and when the app resumes, and schedules one per config entry when the
 * app pauses. Each entry's hour and minute of the day are turned into a delay in seconds from now.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Area730.Notifications;
using UnityEngine;

public class NotificationController : XActorBehaviour
{
    const int DAY_SECONDS = 60 * 60 * 24;

    private void Awake()
    {
        StopAllNotifications();
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            StopAllNotifications();
        }
        else
        {
            ScheduleNotifications();
        }
    }

    void ScheduleNotifications()
    {
        JsonTree notifConfigs = ConfigManager.GetConfig("notification");
        if (notifConfigs == null) return;

        DateTime now = DateTime.Now;
        int nowHour = now.Hour;
        int nowMinute = now.Minute;

        foreach (KeyValuePair<string, object> pair in notifConfigs)
        {
            JsonTree notifConfig = pair.Value as JsonTree;

            bool reachPostTime = false; //当前时间已超过发送时间
            int hour = notifConfig.GetInt("hour");
            int minute = notifConfig.GetInt("minute");
            // The post time has passed if the current hour is later, or if it is the same hour and
            // the minute has been reached.
            if (nowHour > hour || ((nowHour == hour) && (nowMinute >= minute)))
            {
                reachPostTime = true;
            }

            JsonTree notif = new JsonTree();
            // notif takes the config entry as its prototype and adds only the computed delay.
            notif.prototype = notifConfig;

            bool taskCanNotTake = false;
            int delay = 0;
            DateTime postTime = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
            string taskType = notifConfig.GetString("task_type");
            if (!String.IsNullOrEmpty(taskType))
            {
                // If today's reward for the linked task cannot be taken, the notification is
                // pushed to tomorrow even though its time has not yet come.
                taskCanNotTake = !this.gameObject.GetTaskController().IsCanTakeRewardToday(taskType);
            }

            // At 21:30 with an entry for 20:00, posting moves to tomorrow at 20:00, a delay of
            // 81000 seconds. An entry for 22:00 with an available task gives 1800.
            if (reachPostTime || taskCanNotTake)
            {
                postTime = postTime.AddDays(1);
                TimeSpan delta = postTime - now;
                delay = (int)(delta.TotalSeconds);
            }
            else
            {
                TimeSpan delta = postTime - now;
                delay = (int)(delta.TotalSeconds);
            }

            notif.SetInt("delay", delay);
            ScheduleNotification(notif);
        }
    }

    void StopAllNotifications()
    {
        UnityEngine.Debug.Log("stop Notif");

        JsonTree notifConfigs = ConfigManager.GetConfig("notification");
        if (notifConfigs == null) return;

        foreach (KeyValuePair<string, object> pair in notifConfigs)
        {
            JsonTree notifConfig = pair.Value as JsonTree;
            // Cancels by the same id that ScheduleNotification uses, so the notifications
            // scheduled on pause are the ones removed on resume.
            int id = notifConfig.GetInt("id", 0);
            AndroidNotifications.cancelNotification(id);
        }
    }

    public void ScheduleNotification(JsonTree notif)
    {
        int id = notif.GetInt("id", 0);
        string title = Localization.Get(notif.GetString("title_text"));
        string tickerText = Localization.Get(notif.GetString("ticker_text"));
        string text = Localization.Get(notif.GetString("text"));
        int delay = notif.GetInt("delay");
        int interval = notif.GetInt("interval", -1);

        DateTime now = DateTime.Now;

        NotificationBuilder nb = new NotificationBuilder(id, title, text);
        // The delay and interval are stored in seconds and passed to the builder in milliseconds.
        nb.setTicker(tickerText)
        .setDefaults(-1)
        .setAlertOnlyOnce(true)
        .setDelay(delay * 1000)
        .setRepeating(true)
        .setAutoCancel(true)
        .setLargeIcon("app_icon");

        // The default of -1 means no interval is set on the builder.
        if (interval >= 0)
        {
            nb.setInterval(interval * 1000);
        }

        Notification notification = nb.build();
        AndroidNotifications.scheduleNotification(notification);

        UnityEngine.Debug.Log("schedule notif " + notif.ToString());
    }
}
