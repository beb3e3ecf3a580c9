/*
 * Caches sign-in state: the day's flip count, the sign-in timestamp and nine award slots parsed
 * from a packed string. Init fills all three, with the awards parsed by InitAwardData, and then
 * sets mInited. GetTodayRemainFlipNum and IsNeedReload read the cached values.
 */
using System;

using UnityEngine;

using static KGameDefine;
using LitJson;

public class KSigninCacheData : KCacheBase
{
    public class SigninAwardData
    {
        public bool mTakeFlag;

        public InventoryType mType;
        public int mID;
        public int mLevel;
        public int mNum;
    }

    public int mFlipNum = 0;
    public int mSigninTS = 0;
    public SigninAwardData[] awardData;
    public bool mInited = false;

    public KSigninCacheData()
    {
    }

    public KSigninCacheData(LitJson.JsonData jsonData)
    {
        Init(jsonData);
    }

    public int GetTodayRemainFlipNum()
    {
        int allFlipNum = mFlipNum;
        int taken = 0;
        for( int i = 0; awardData != null && i < awardData.Length; ++i)
        {
            if (awardData[i].mTakeFlag)
            {
                taken++;
            }
        }

        // Example: mFlipNum 3 with 5 slots taken gives -2, which is raised to 0.
        int num = allFlipNum - taken;
        if (num <= 0)
        {
            num = 0;
        }
        return num;
    }

    public void InitAwardData(LitJson.JsonData data)
    {
        string str = data["_signin_award_data"].toString();

        // An empty string leaves awardData as it was, which is null on a fresh instance.
        if (string.IsNullOrEmpty(str) == true) return;

        awardData = new SigninAwardData[9];

        string[] strs = str.Split(new char[] { ':' });

        int s_i = 0;

        for (int i = 0; i < awardData.Length; ++i)
        {
            s_i = 0;
            // Records are separated by ':' and must number at least nine. Each record has five
            // comma fields in order: taken flag, inventory type, id, level and count. Example:
            // "1,2,100,1,5" is taken, type 2, id 100, level 1, count 5.
            string[] ss = strs[i].Split(new char[] { ',' });
            awardData[i] = new SigninAwardData();
            awardData[i].mTakeFlag = int.Parse(ss[s_i++]) > 0;
            awardData[i].mType = (InventoryType)(int)int.Parse(ss[s_i++]);
            awardData[i].mID = int.Parse(ss[s_i++]);
            awardData[i].mLevel = int.Parse(ss[s_i++]);
            awardData[i].mNum = int.Parse(ss[s_i++]);

        }

    }

    public void Init(LitJson.JsonData data)
    {
        mFlipNum = data["_flip_num"].toInt();
        mSigninTS = data["_signin_ts"].toInt();

        InitAwardData(data);

        mInited = true;
    }

    public bool IsNeedReload()
    {
        int now_ts = XSGameUtil.sGetNowTimestamp();
        int day_secs = 3600 * 24;
        // Days are counted in whole 86400-second blocks of the timestamp. Example: sign-in at
        // 86399 is day 0 and now at 86400 is day 1, so a reload is needed.
        int cnt1 = now_ts / day_secs;
        int cnt2 = mSigninTS / day_secs;
        int interval = cnt1 - cnt2;
        if (interval > 0)
        {
            return true;
        }

        return false;
    }

    public override void UpdateComponets()
    {

    }
}
