/*
 * Holds the player character's level, currencies, action points, current hero, charge totals and
 * gift flags as received from the server. InitByJsonData overwrites only the keys present in the
 * JSON and then refreshes the linked info panel through UpdateComponets. The 30-day gift helpers
 * decode the packed taken-flags integer and compare it with the number of days reached. The gift
 * count comes from KGameData's table when that table is loaded.
 */
using UnityEngine;

using LitJson;


public class KCharData : KCacheBase
{
    public const int DAY_30_GIFT_NUM = 30;

    //等级从0开始,显示时+1
    public int mLevel;
    public int mExp;
    public int mGold;
    public int mMoney;
    public int mAP;
    public int mHeroID;
    public int mHeroPoint;
    public int mBuyApTime;
    public int mChargeExp;
    public int mChargeTotal;
    //VIP等级礼包的领取标记
    public bool[] mChargeGiftFlag = new bool[32];
    //30天礼包:已领取标记,已到达天数
    public int m30DayGiftFlag;
    public int m30DayGiftDays;

    /// <summary>
    /// For updating showing info 
    /// </summary>
    public KCharInfoPanelManager mCharInfoPanel;

    /// <summary>
    /// 只更新服务器发来的字段
    /// </summary>
    public void InitByJsonData(JsonData jsonData)
    {
        if (jsonData == null)
        {
            Debug.LogError("KCharData: json is null!");
            return;
        }

        ReadInt(jsonData, "level", ref mLevel);
        ReadInt(jsonData, "exp", ref mExp);
        ReadInt(jsonData, "gold", ref mGold);
        ReadInt(jsonData, "money", ref mMoney);
        ReadInt(jsonData, "ap", ref mAP);
        ReadInt(jsonData, "hero_id", ref mHeroID);
        ReadInt(jsonData, "hero_point", ref mHeroPoint);
        ReadInt(jsonData, "buy_ap_time", ref mBuyApTime);
        ReadInt(jsonData, "charge_exp", ref mChargeExp);
        ReadInt(jsonData, "charge_total", ref mChargeTotal);
        ReadInt(jsonData, "day_30_gift_flag", ref m30DayGiftFlag);
        ReadInt(jsonData, "day_30_gift_days", ref m30DayGiftDays);

        // The flags arrive as one integer and are decoded into a new array that replaces the old
        // one. Without the key, the previous array stays.
        string key = "charge_gift_flag";
        if (jsonData.Contains(key))
        {
            mChargeGiftFlag = KDataUtil.sDecodeIntData(jsonData[key].toInt());
        }

        // The panel is refreshed once, after every field is read, so it never shows a half-updated
        // state.
        UpdateComponets();
    }

    /// <summary>
    /// A missing key leaves the field untouched, which is what lets partial server updates keep the
    /// other values.
    /// </summary>
    static void ReadInt(JsonData jsonData, string key, ref int value)
    {
        if (jsonData.Contains(key))
        {
            value = jsonData[key].toInt();
        }
    }

    public int GetLevelForShow()
    {
        return mLevel + 1;
    }

    /// <summary>
    /// Uses the loaded gift table's count when present and 30 otherwise, capped at 32 either way.
    /// </summary>
    static int sGet30DayGiftNum()
    {
        int num = DAY_30_GIFT_NUM;
        if (KGameData.sJsData_30DayGiftData != null)
        {
            num = KGameData.sJsData_30DayGiftData.Count;
        }
        return System.Math.Min(num, 32);
    }

    //已到达但未领取的天数
    public int Get30DayGiftTakeNum()
    {
        bool[] taked = KDataUtil.sDecodeIntData(m30DayGiftFlag);
        // Example: 5 days reached, 30 gifts, with days 0 and 2 taken. The loop checks indexes 0 to
        // 4 and counts 3 untaken.
        int days = System.Math.Min(m30DayGiftDays, sGet30DayGiftNum());
        int num = 0;
        for (int i = 0; i < days; i++)
        {
            if (!taked[i])
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Checks every gift, whatever number of days has been reached, so it is true only when every
    /// gift index is taken (trivially true for a count of 0).
    /// </summary>
    public bool Check30DayAllTaked()
    {
        bool[] taked = KDataUtil.sDecodeIntData(m30DayGiftFlag);
        int giftNum = sGet30DayGiftNum();
        for (int i = 0; i < giftNum; i++)
        {
            if (!taked[i])
            {
                return false;
            }
        }
        return true;
    }

    public override void UpdateComponets()
    {
        if (mCharInfoPanel != null)
        {
            mCharInfoPanel.InitByCharData();
        }
    }

    /// <summary>
    /// With the panel dropped, later UpdateComponets calls update nothing.
    /// </summary>
    public override void ClearAssignGameObject()
    {
        mCharInfoPanel = null;
    }
}
