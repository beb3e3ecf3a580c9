/*
 * Decides which event entries should show a hint, from global cache flags and server time.
 * GetAvailableEvent tests every KEventType value and returns the numeric values whose condition
 * holds. CheckRecoverAPAllow covers the AP recovery case using the daily recovery flags and the
 * current server hour.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class KEventCache
{
    public KEventCache()
    {
    }

    public int[] GetAvailableEvent()
    {
        List<int> l_event_show = new List<int>();
        // Values are visited as 0 to count - 1, so this relies on KEventType values being
        // contiguous from 0.
        int enum_num = Enum.GetValues(typeof(KEventType)).Length;
        for (int i = 0; i < enum_num; i++)
        {
            KEventType et = (KEventType)i;
            bool flag_show = false;
            switch (et)
            {
                case KEventType.Achievement:
                    flag_show = (ValvaVio_Caches.sAchievementAllowTakeNum > 0);
                    break;
                case KEventType.VIP:
                    flag_show = KMainSceneManager.sCheckVipGiftAllowTake();
                    break;
                case KEventType.MonthlylCard:
                    flag_show = ValvaVio_Caches.sMonthlyAllowTake;
                    break;
                // GiftPanel never sets the flag, so it is never returned.
                case KEventType.GiftPanel:
                    break;
                case KEventType.LotteryPanel:
                    flag_show = ValvaVio_Caches.sLotteryAllowFreeTake;
                    break;
                case KEventType.Dayt30Gift:
                    flag_show = (ValvaVio_Caches.sCharData.Get30DayGiftTakeNum() > 0);
                    break;
                case KEventType.DailyQuest:
                    // Shown once the character level reaches DAY_MISSION_OPEN - 1 and the daily
                    // quest hint flag is set.
                    int level = KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < level)
                    {
                        flag_show = false;
                    }
                    else
                    {
                        flag_show = ValvaVio_Caches.sDialyQuestHintFlag;
                    }

                    break;
                case KEventType.FirstChargeGift:
                    flag_show = ValvaVio_Caches.sKCharInfo.checkAllowTakeFirstChargeGift();
                    break;
                case KEventType.ACT_RecoverAP:
                    flag_show = CheckRecoverAPAllow();
                    break;
                case KEventType.ACT_LevelUp:
                    // The activity hint array is read by fixed positions here and in the cases
                    // below. A null array leaves those events hidden.
                    if (ValvaVio_Caches.sActivityHintJsonData != null)
                    {
                        flag_show = ValvaVio_Caches.sActivityHintJsonData[1].toInt() > 0;
                    }
                    break;
                case KEventType.ACT_InviteFriend:
                    if (ValvaVio_Caches.sActivityHintJsonData != null)
                    {
                        flag_show = ValvaVio_Caches.sActivityHintJsonData[2].toInt() > 0;
                    }
                    break;
                case KEventType.ACT_ConsumeGold:
                    flag_show = ValvaVio_Caches.sACT_GoldConsumeAllowTake;
                    break;
                case KEventType.ACT_ChargeGold:
                    flag_show = ValvaVio_Caches.sACT_GoldChargeAllowTake;
                    break;
                case KEventType.ACT_GrowPlan:
                    if (ValvaVio_Caches.sActivityHintJsonData != null)
                    {
                        flag_show = ValvaVio_Caches.sActivityHintJsonData[6].toInt() > 0;
                    }
                    break;
            }
            if (flag_show)
            {
                // The numeric enum value is stored, not its position in the result array.
                l_event_show.Add(i);
            }
        }

        return l_event_show.ToArray();
    }

    public bool CheckRecoverAPAllow()
    {
        bool result = false;
        if (KMainSceneManager.sActive_DailyRecoverFlags != null)
        {
            bool[] t = KMainSceneManager.sActive_DailyRecoverFlags;
            int time_1 = 12;
            int time_2 = 18;
            int hour = KDateUtil.sGetNowHourByTS(ValvaVio_Caches.sGetServerTS());

            // Each window covers two hours, for example 12 and 13. Example: at hour 13 with t[0]
            // false the result is true, while at hour 14 it is false. t must have at least two
            // entries.
            if (hour >= time_1 && hour <= time_1 + 1)
            {
                if (!t[0])
                {
                    result = true;
                }
            }
            else if (hour >= time_2 && hour <= time_2 + 1)
            {
                if (!t[1])
                {
                    result = true;
                }
            }

        }
        return result;
    }
}
