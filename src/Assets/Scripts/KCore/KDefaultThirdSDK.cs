// Stand-in for the platform sign-in SDK: it signs nobody in by itself, so the game's own account system is used.
using UnityEngine;

public class KDefaultThirdSDK : IThirdSDK
{
    public const string BACK_TO_LOGIN_TEXT = "返回登录";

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

    public bool HaveAccountSys()
    {
        return false;
    }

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

    // no billing behind it: nothing is paid
    public bool ChargeGold(int chargeType, int tradeID, GameObject colliderObj)
    {
        Debug.Log("No platform billing, charge type:" + chargeType + ", trade:" + tradeID);
        return false;
    }

    public bool ChargeMonthlyCard(int chargeType, int tradeID, GameObject colliderObj)
    {
        Debug.Log("No platform billing, charge type:" + chargeType + ", trade:" + tradeID);
        return false;
    }

    public string GetBackToLoginButtonText()
    {
        return BACK_TO_LOGIN_TEXT;
    }

    public void BackToLoginDo()
    {
        XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.LOGIN, false);
    }

    public bool CanPurchase()
    {
        return false;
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
