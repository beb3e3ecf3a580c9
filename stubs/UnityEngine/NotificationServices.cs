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
        static readonly List<LocalNotification> s_Received = new List<LocalNotification>();

        public static LocalNotification[] scheduledLocalNotifications { get { Deliver(); return s_Scheduled.ToArray(); } }

        public static void ScheduleLocalNotification(LocalNotification notification)
        {
            Deliver();
            s_Scheduled.Add(notification);
            Debug.Log("LocalNotification scheduled at " + notification.fireDate.ToString("yyyy-MM-dd HH:mm:ss")
                + (notification.repeatInterval == CalendarUnit.Day ? ", every day" : "") + ": " + notification.alertBody);
        }

        public static void CancelAllLocalNotifications()
        {
            Deliver();
            Debug.Log("LocalNotification cancelled " + s_Scheduled.Count + " scheduled");
            s_Scheduled.Clear();
        }

        public static void ClearLocalNotifications()
        {
            Deliver();
            Debug.Log("LocalNotification cleared " + s_Received.Count + " received");
            s_Received.Clear();
        }

        // what the phone has received by now: a one-off leaves the schedule, a daily one comes again the next day
        static void Deliver()
        {
            foreach (LocalNotification n in s_Scheduled.ToArray())
                while (n.fireDate <= DateTime.Now && s_Scheduled.Contains(n))
                {
                    s_Received.Add(n);
                    if (n.repeatInterval == CalendarUnit.Day) n.fireDate = n.fireDate.AddDays(1);
                    else s_Scheduled.Remove(n);
                }
        }
    }
}
