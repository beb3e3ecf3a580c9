// Stand-in for the platform SDK: it signs nobody in by itself, so the game's own account system is used; it hands
// charges to the channel's payment service (GHallTotalPay), whose stand-in never pays.
using UnityEngine;

public class KDefaultThirdSDK : IThirdSDK
{
    public const string BACK_TO_LOGIN_TEXT = "返回登录";

    /// <summary>
    /// Opens the update page only when KCoreManager.sUpdateWebUrl is set; a null or empty URL does
    /// nothing.
    /// </summary>
    public void UpdateProgramDo()
    {
        if (!string.IsNullOrEmpty(KCoreManager.sUpdateWebUrl))
        {
            Application.OpenURL(KCoreManager.sUpdateWebUrl);
        }
    }

    public bool ExitGameOnNeedToUpdateProgram()
    {
        return true;
    }

    public void PressEscDo()
    {
        // Application.Quit ends the app, so the persistent data is saved first.
        KCoreManager.inst.SavePersistData();
        Application.Quit();
    }

    public bool UseDefaultEscProc()
    {
        return true;
    }

    public void StartUpInit()
    {
    }

    public bool NeedShowCompanyLogo()
    {
        return false;
    }

    /// <summary>
    /// False here makes XSPlatform_SDK_Manager.sCheckOurAccSystem return true, so the game's own
    /// accounts are used.
    /// </summary>
    public bool HaveAccountSys()
    {
        return false;
    }

    /// <summary>
    /// With no platform sign-in, the login menu is just the game's own login panel.
    /// </summary>
    public void OpenLoginMenu(KLoginManager loginManager)
    {
        loginManager.ShowLoginPanel();
    }

    public void LogoutAccount()
    {
    }

    public void UpdateUmengPay(int um_rmb_num, int um_gold_num)
    {
    }

    public void SwitchAccount()
    {
    }

    public bool HaveRefreshGoldButton()
    {
        return false;
    }

    public bool ChargeGold(int chargeType, int tradeID, GameObject colliderObj)
    {
        return sChargeByChannel(chargeType, tradeID, colliderObj);
    }

    public bool ChargeMonthlyCard(int chargeType, int tradeID, GameObject colliderObj)
    {
        return sChargeByChannel(chargeType, tradeID, colliderObj);
    }

    // the order goes to the channel's payment (GHall) through the charge panel, which hears its answer
    static bool sChargeByChannel(int chargeType, int tradeID, GameObject colliderObj)
    {
        // Gold and monthly-card charges both come here; the panel gets the charge type and trade
        // id before GHallCharge so it knows what to charge.
        KChargePanel chargePanel = KCoreManager.inst.mMainSceneManager.mPlatformSDKManager.mChargePanel;
        chargePanel.mChargeType = chargeType;
        chargePanel.mTradeID = tradeID;
        // Stored so that sCloseColliderObj, also called by sLogOut, can hide the cover later;
        // colliderObj must not be null, since SetActive is called on it directly.
        XSPlatform_SDK_Manager.sColliderObj = colliderObj;
        colliderObj.SetActive(true);
        chargePanel.GHallCharge();
        // True means the charge was started, not that it was paid.
        return true;
    }

    public string GetBackToLoginButtonText()
    {
        return BACK_TO_LOGIN_TEXT;
    }

    public void BackToLoginDo()
    {
        // Goes back to the login panel without marking an account switch; the "null" text only
        // reaches the log line.
        XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.LOGIN, false);
    }

    public bool CanPurchase()
    {
        return true;
    }

    public bool haveForumButton()
    {
        return true;
    }

    public bool HalfHourBackToLogin()
    {
        return true;
    }

    public bool HaveBackToLoginButton()
    {
        return true;
    }
}
