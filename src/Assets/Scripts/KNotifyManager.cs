/*
 * Schedules one local notification per call through Unity's NotificationServices. The hour
 * overload turns an hour offset into a time from now and calls the DateTime overload, which sets
 * the fire time and text, plus a daily repeat when isRepeatDay is true.
 */
using UnityEngine;
using System;

public class KNotifyManager {

    /// <summary>
    /// 給 ios 
    /// </summary>
    /// <param name="message">推送的顯示訊息 </param>
    /// <param name="hour">x小時後推送 </param>
    /// <param name="isRepeatDay">true == 每天一樣時間的推送  false==只有 x小時後的推送</param>
    public static void sNotificationMessage(string message, int hour,bool isRepeatDay)
    {
        sNotificationMessage(message, DateTime.Now.AddHours(hour), isRepeatDay);
    }

    public static void sNotificationMessage(string message, DateTime newDate, bool isRepeatDay)
    {
        LocalNotification notification = new LocalNotification();
        notification.fireDate = newDate;
        notification.alertBody = message;
        // Without isRepeatDay the notification fires once at newDate.
        if (isRepeatDay)
            notification.repeatInterval = CalendarUnit.Day;
        NotificationServices.ScheduleLocalNotification(notification);
    }
}
