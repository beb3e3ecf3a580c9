/*
 * Static helpers link the platform SDK to the game: they decide whether the game's own accounts
 * are used, hide the wait cover stored in sColliderObj, and return to the login scene. The
 * instance passes payment answers on to its charge panel.
 */
using UnityEngine;

/// <summary>
/// 平台管理: 用哪套帐号系统, 登出回到登录场景, 充值时的遮挡
/// </summary>
public class XSPlatform_SDK_Manager : MonoBehaviour
{
    public KChargePanel mChargePanel;

    public static GameObject sColliderObj = null;  // 等平台回应时挡住画面

    /// <summary>
    /// 第三方平台没有帐号系统时, 用游戏自己的帐号
    /// </summary>
    public static bool sCheckOurAccSystem()
    {
        // With KDefaultThirdSDK this is always true.
        return !KCoreManager.GetInst().thridSDK.HaveAccountSys();
    }

    // 平台支付的回应 (SDK 发给本物体的消息) 转给充值面板, 面板未打开时也一样 (月卡)
    public void DoPlatformCharge(string receipt)
    {
        mChargePanel.DoPlatformCharge(receipt);
    }

    public void DoPlatformChargeFailedProc(string msg)
    {
        mChargePanel.DoPlatformChargeFailedProc(msg);
    }

    public static void sCloseColliderObj()
    {
        if (sColliderObj != null)
        {
            sColliderObj.SetActive(false);
            // Cleared so that a second call does nothing.
            sColliderObj = null;
        }
    }

    /// <summary>
    /// 回到登录场景. isSwitchAccount: 平台已登出, 要玩家再点一次登录
    /// </summary>
    public static void sLogOut(string msg, KLoginManager.InitPanel initPanel, bool isSwitchAccount)
    {
        Debug.Log("Log out:" + msg + ", to:" + initPanel);

        AnySDKSDK.isSwitchAccount = isSwitchAccount;
        // The cover and mInPurchase are cleared before the scene switch, so no pending-charge
        // state outlives it.
        sCloseColliderObj();
        KCoreManager.GetInst().mInPurchase = false;

        // Set before loading, so the login scene can read which panel to open.
        KLoginManager.sInitPanel = initPanel;
        KLoadManager.GoSceneWithLoading(XS_Scene.LOGIN);
    }
}
