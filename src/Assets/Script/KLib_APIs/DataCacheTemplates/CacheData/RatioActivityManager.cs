/*
 * Holds the server's list of ratio activities, each a JSON entry with ratio_type, ratio, start_ts
 * and end_ts. It answers which of them are running now. An entry counts as running only when both
 * timestamps are non-zero and the server time lies between them, inclusive.
 * GetAvailableActivityData, CheckActivityAvailable and GetActivityOpenNum apply that same window
 * test. GetRatio and GetRatioValue ignore it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using static KGameDefine;

public class KRatioActivityData
{
    public RatioActivtyType mType;
    public int mEndTS;
    public float mRatio;

    public KRatioActivityData()
    {
        
    }
}

public class RatioActivityManager
{
    /// <summary>
    /// This is a JSON array and stays null until UpdateData sees the key; until then every query
    /// returns its empty or default answer.
    /// </summary>
    public LitJson.JsonData data = null;


    public void UpdateData(LitJson.JsonData jsonData)
    {
        string key = "ratio_activity_data";
        // If the key is absent, the previously stored array is kept rather than cleared.
        if (jsonData.Contains(key))
        {
            data = jsonData[key];
        }
    }

    public List<KRatioActivityData> GetAvailableActivityData()
    {
        List<KRatioActivityData> arr = new List<KRatioActivityData>();
        if (data != null)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                int startTS = data[i]["start_ts"].toInt();
                int endTS = data[i]["end_ts"].toInt();
                int nowTS = XSGameUtil.sGetNowTimestamp();
                
                // Example: with start_ts 1000 and end_ts 2000, a now of 1000 or 2000 is inside the
                // window, while 999 or 2001 is skipped.
                if (startTS == 0 || endTS == 0 || nowTS < startTS || nowTS > endTS)
                    continue;

                KRatioActivityData item = new KRatioActivityData();
                item.mType = (RatioActivtyType)data[i]["ratio_type"].toInt();
                item.mEndTS = data[i]["end_ts"].toInt();
                item.mRatio = data[i]["ratio"].toFloat();
                if (item.mEndTS < 0)
                    item.mEndTS = 0;
                arr.Add(item);
            }
        }

        return arr;
    }

    public float GetRatioForShow(RatioActivtyType type)
    {
        return GetRatio(type);
    }

    /// <summary>
    /// Returns the ratio of the first entry whose type matches, whether or not it is inside its
    /// time window. It returns 1.0 when nothing matches.
    /// </summary>
    float GetRatio(RatioActivtyType type)
    {
        float default_value = 1.0f;

        if (data != null)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                if (data[i]["ratio_type"].toInt() == (int)type)
                {
                    float value = data[i]["ratio"].toFloat();
                    return value;
                }
            }
        }

        return default_value;
    }

    public int GetRatioValue(RatioActivtyType type, int cost)
    {
        float ratio = GetRatio(type);
        // The ratio is scaled to a whole percentage by formatting ratio * 100 with invariant
        // culture and cutting at the decimal point. Example: ratio 0.755 gives "75.5", which
        // becomes 75.
        string ratio_str = (ratio * 100.0f).ToString(System.Globalization.CultureInfo.InvariantCulture);
        int idx = ratio_str.IndexOf(".");
        if (idx > 0)
        {
            ratio_str = ratio_str.Substring(0, idx);
        }
        int ratio_int = int.Parse(ratio_str);

        // Integer division truncates. Example: ratio 1.5 and cost 7 give 150 * 7 / 100 = 10.
        int ret = ratio_int * cost / 100;
        return ret;
    }

    public bool CheckActivityAvailable(RatioActivtyType type)
    {
        bool result = false;

        if (data != null)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                // Only the first entry with this type is examined. A later entry of the same type
                // never changes the answer.
                if (data[i]["ratio_type"].toInt() == (int)type)
                {
                    int startTS = data[i]["start_ts"].toInt();
                    int endTS = data[i]["end_ts"].toInt();
                    int nowTS = XSGameUtil.sGetNowTimestamp();

                    if (startTS == 0 || endTS == 0 || nowTS < startTS || nowTS > endTS)
                        return false;

                    return true;
                }
            }
        }

        return result;
    }

    public int GetActivityOpenNum()
    {
        int result = 0;

        if (data != null)
        {
            for (int i = 0; i < data.Count; ++i)
            {
                int startTS = data[i]["start_ts"].toInt();
                int endTS = data[i]["end_ts"].toInt();
                int nowTS = XSGameUtil.sGetNowTimestamp();

                if (startTS == 0 || endTS == 0 || nowTS < startTS || nowTS > endTS)
                    continue;

                result++;
            }
        }

        return result;
    }

}
