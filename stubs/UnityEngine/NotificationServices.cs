// Stand-in for Unity's iOS local notifications (NotificationServices, LocalNotification, CalendarUnit): a device
// stand-in that keeps the scheduled notifications as the phone would and logs them; it sends and shows nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CalendarUnit
    {
        Day = 16
    }

    public class LocalNotification
    {
        public DateTime fireDate { get; set; }
        public string alertBody { get; set; }
        public CalendarUnit repeatInterval { get; set; }
    }

    public static class NotificationServices
    {
        static readonly List<LocalNotification> s_Scheduled = new List<LocalNotification>();

        public static LocalNotification[] scheduledLocalNotifications { get { return s_Scheduled.ToArray(); } }

        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            s_Scheduled.Add(notification);
            Debug.Log("LocalNotification scheduled at " + notification.fireDate.ToString("yyyy-MM-dd HH:mm:ss")
                + (notification.repeatInterval == CalendarUnit.Day ? ", every day" : "") + ": " + notification.alertBody);
        }

        public static void CancelAllLocalNotifications()
        {
            Debug.Log("LocalNotification cancelled " + s_Scheduled.Count + " scheduled");
            s_Scheduled.Clear();
        }

        // the received ones: none, since nothing is sent
        public static void ClearLocalNotifications()
        {
            Debug.Log("LocalNotification cleared the received ones");
        }
    }
}
