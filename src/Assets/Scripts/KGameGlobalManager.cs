/*
 * Clears pending local notifications at startup and on resume. On pause it schedules an
 * AP-recovery reminder plus general return reminders through KNotifyManager.
 */
using UnityEngine;
using System;

public class KGameGlobalManager : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        CleanNotification();
	}

    void OnApplicationPause(bool paused)
    {
        if (paused == true)
        {

            //體力未回復到最大
            if (ValvaVio_Caches.sCharData.mAP != -1)
            {
                // An AP of -1 skips the reminder. Otherwise the delay is missing AP times 5, plus
                // 2 minutes, so with max 60 and AP 50 the reminder fires 52 minutes after pausing.
                int restoreAP = KCoreManager.inst.mMaxAP - ValvaVio_Caches.sCharData.mAP;

                if (restoreAP > 0)
                {
                    //min
                    int recoverInterval = 5;

                    int minutes = (restoreAP * recoverInterval)+2;
                    Debug.Log("need reocver minute :" + minutes);
                    KNotifyManager.sNotificationMessage(KMulLanguage.sGetText("S_CONNECT_COMM_HINT_7"), System.DateTime.Now.AddMinutes(minutes), false);
                }
            }


            //12小時後發出推送
            string commMsg = KMulLanguage.sGetText("S_CONNECT_COMM_HINT_8");
            // These three reminders repeat daily at the times 12, 18 and 24 hours after pausing;
            // the resume branch cancels them all.
            KNotifyManager.sNotificationMessage(commMsg,12, true);
            //18小時後發出推送
            KNotifyManager.sNotificationMessage(commMsg, 18, true);


            //24小時後發出一推送
            KNotifyManager.sNotificationMessage(KMulLanguage.sGetText("S_CONNECT_COMM_HINT_9"), System.DateTime.Now.AddHours(24), true);



        }
        else
        {
            CleanNotification();
        }
    }

    private void CleanNotification()
    {
        // Cancels scheduled notifications and clears ones already delivered, so each pause starts
        // from an empty schedule.
        NotificationServices.CancelAllLocalNotifications();
        NotificationServices.ClearLocalNotifications();
    }


}
