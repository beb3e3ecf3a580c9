/*
 * Calls into the current Android Unity activity through one cached Java object to log in, switch
 * accounts, charge, query platform capabilities and quit. Login and Charge first store the given
 * mask object in XSPlatform_SDK_Manager.sColliderObj, then call the activity. The static
 * isSwitchAccount flag sends the next Login call to SwitchAccount instead. SwitchAccount falls
 * back to a plain Login when the platform reports that it cannot switch accounts.
 */
using UnityEngine;

/// <summary>
/// 与AnySDK平台通信的管理类
/// </summary>
public class AnySDKSDK {
    public static bool isSwitchAccount = false;//是否为直接切换 如果为否 那么切换账号后会自动登录，如果为则需要点击一次登录键
    private static AndroidJavaObject chargeActivity = null;
    /// <summary>
    /// Looks up UnityPlayer.currentActivity only on the first call and reuses the cached object
    /// afterwards; the using block disposes only the temporary class handle.
    /// </summary>
    private static AndroidJavaObject GetInstActivity()
    {
        if (chargeActivity == null)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                chargeActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
        return chargeActivity;
    }
    /// <summary>
    /// SDK登录
    /// </summary>
    /// <param name="ChargeMask">背景屏蔽门，玩家点击登录后，屏蔽掉背景</param>
    public static void Login(GameObject ChargeMask)
    {
        XSPlatform_SDK_Manager.sColliderObj = ChargeMask;
        if (isSwitchAccount)//如果是切换账号状态，开始切换账号
        {
            SwitchAccount();
        }
        else//否则开始登录
        {
            GetInstActivity().Call("Login");
        }
        // The flag is cleared after either branch, so switch mode applies to a single Login call.
        isSwitchAccount = false;
    }
    /// <summary>
    /// 判断SDK平台是否支持账户切换
    /// </summary>
    /// <returns></returns>
    public static bool IsSupportAccountSwitch()
    {
        return GetInstActivity().Call<bool>("IsSupportAccountSwitch");
    }
    /// <summary>
    /// 判断SDK平台是否支持退出按钮
    /// </summary>
    /// <returns></returns>
    public static bool IsSupportExit() {
        return GetInstActivity().Call<bool>("IsSupportExit"); 
    }
    /// <summary>
    /// 得到当前渠道号
    /// </summary>
    /// <returns></returns>
    public static string GetChannelID() {
        return GetInstActivity().Call<string>("GetChannelID");
    }
    /// <summary>
    /// 玩家充值
    /// </summary>
    /// <param name="tradeID">充值订单号，有服务器产生</param>
    /// <param name="charge_name">充值的名字</param>
    public static void Charge(int purchaseType, int tradeID, string charge_name, GameObject ChargeMask)
    {
        XSPlatform_SDK_Manager.sColliderObj = ChargeMask;

        // The cast to int drops any fractional part of the price before it is passed to Java.
        int payMoney = (int)XSPurchaseManager.sGetPurchasePrice(purchaseType);
        // Joins the character uid, trade id, purchase type and program version with underscores,
        // e.g. uid 1001, trade 55, type 3 gives "1001_55_3_" followed by the version.
        string ext = ValvaVio_Caches.sLoginCharInfo.char_uid + "_" + tradeID + "_" + purchaseType + "_" + KCoreManager.sGetProgramVersion();
        // Only purchase type 6 is flagged as a subscription.
        bool isSubscribe = (purchaseType == 6);
        GetInstActivity().Call("Charge", (ValvaVio_Caches.sLoginCharInfo.char_uid + string.Empty), ValvaVio_Caches.sKCharInfo.mNickName, ValvaVio_Caches.sCharData.mLevel,
            ValvaVio_Caches.sCharData.mGold, payMoney, purchaseType, isSubscribe, ext, ValvaVio_Caches.sLoginCharInfo.serverID);
    }
    /// <summary>
    /// 切换账号第二部分，真正意义上切换账号
    /// </summary>
    public static void SwitchAccount()
    {
        if (IsSupportAccountSwitch())//判断当前SDK平台是否支持账号切换
        {//如果支持 直接切换账号
            GetInstActivity().Call("SwitchAccount");
        }
        else
        { //否则直接调用登录API 替代
            GetInstActivity().Call("Login");
        }
    }
    /// <summary>
    /// 退出 调用之前需要返回退出提示，玩家确定后调用该API
    /// </summary>
    public static void Quit()
    {
        GetInstActivity().Call("Quit");
    }
}
