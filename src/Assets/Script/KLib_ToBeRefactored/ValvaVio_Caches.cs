/*
 * Global static state shared across the game. It holds hint flags, counters, the last server
 * timestamp, character data and several cache objects, some of which register with KCacheManager
 * when this class initializes. sInitCacheData copies the known keys from a server JSON object into
 * these fields. sGetServerTS exposes the timestamp as whole seconds for the time helpers in
 * XSGameUtil and elsewhere.
 */
using System;

using LitJson;
using UnityEngine;
using static KGameDefine;


public class ValvaVio_Caches
{
    public static KEventCache sEventCache = new KEventCache();
    public static int[] sBattlePointCalcRatio = null;
    public static int sBattlePoint = 0;
    public static bool sDialyQuestHintFlag = false;
    public static LitJson.JsonData sActivityHintJsonData = null;
    public static int sFriendRequestNum = 0;
    public static int sAchievementAllowTakeNum = 0;
    public static int sGiftAllowTakeNum = 0;
    public static bool sMonthlyAllowTake = false;
    public static bool sLotteryAllowFreeTake = false;
    public static int sSkillHintFlag = 0;
    public static bool sACT_SigninAllowTake = false;
    public static bool sACT_GoldConsumeAllowTake = false;
    public static bool sACT_GoldChargeAllowTake = false;

    //服务器时间戳,单位:秒
    public static double sServerTS = 0;
    /// <summary>
    /// Creating these caches here runs KCacheBase's constructor, so they join KCacheManager's list
    /// as soon as this class is first used.
    /// </summary>
    public static KSigninCacheData sSigninCache = new KSigninCacheData();
    public static KCharData sCharData = new KCharData();
    public static KLoginCharInfo sLoginCharInfo = new KLoginCharInfo();
    public static KCharInfo sKCharInfo = new KCharInfo();
    public static string sTempNoticeContent = null;

    public static KCounterCache sCounterCache = new KCounterCache();
    public static KGlobalChatChannelCache sGlobalChatChannelCache = new KGlobalChatChannelCache();

    public static string sEncodedCharUID = "0";
    /// <summary>
    /// NGUI color tags in the eight-character "[rrggbb]" form that XSGameUtil's label helpers skip
    /// over.
    /// </summary>
    public static string gmNickNameColor = "[64ff00]";
    public static string gmTextColor = "[ffff00]";
    public static string battleReplayTextColor = "[ff00ff]";

    public static RatioActivityManager sRatioActivityManager = new RatioActivityManager();

    public static void sInitCacheData(JsonData jsonData)
    {
        string key = "_frd_request_num";
        // A null object is logged and ignored, leaving every field unchanged.
        if (jsonData == null)
        {
            Debug.LogError("!!!!!!!!!!!!!-------------!!!!!!!!!!!!!!!! some json obj is null!");
            return;
        }
        // Each key updates its field only when present, so absent keys keep their earlier values.
        if (jsonData.Contains(key))
        {
            sFriendRequestNum = jsonData[key].toInt();
        }

        key = "_server_ts";
        if (jsonData.Contains(key))
        {
            int timestamp = jsonData[key].toInt();
            double ts = timestamp;
            sServerTS = ts;
        }

        key = "_acvm_num";
        if (jsonData.Contains(key))
        {
            sAchievementAllowTakeNum = jsonData[key].toInt();
        }

        key = "_gift_num";
        if (jsonData.Contains(key))
        {
            sGiftAllowTakeNum = jsonData[key].toInt();
        }

        // Unlike the other fields, the notice text is reset on every call, so the panel below
        // receives null when the key is missing.
        sTempNoticeContent = null;
        key = "_temp_notice";

        if (jsonData.Contains(key))
        {
            sTempNoticeContent = jsonData[key].toString();
        }

        if( KCoreManager.sGetConnectPanel() != null )
        {
            KCoreManager.sGetConnectPanel().tempNoticePanel.OpenPanel(sTempNoticeContent);
        }
    }

    /// <summary>
    /// 获取时间戳,单位是秒。
    /// </summary>
    /// <returns></returns>
    public static int sGetServerTS()
    {
        // The cast truncates any fractional seconds.
        int time = (int)sServerTS;
        return time;
    }
}
