/*
 * Drives the settings window, which has a sound toggle, help and bug-report subpanels, character
 * switching, a forum link, back-to-login and gift-code exchange. OpenPanel hides buttons that the
 * third-party SDK does not support, resets the code input, localises the labels and refreshes the
 * sound label. A gift code is checked locally, then sent to the server through GNID_DoExchange,
 * and the reply is handled by NCDCallback_DoExchange. Closing hides the panel and then runs the
 * stored callback.
 */
using UnityEngine;
using SimpleJSON;


public class KSettingPanel : MonoBehaviour, KSubPanelBase
{
    public UIButton mButton_Close;

    public UIButton mButton_Sound_Switch;

    public UIButton mButton_Help;
    public UIButton mButton_ChangePassWord;
    public UIButton mButton_BugReport;
    public UIButton mButton_ChangeChar;
    public UIButton mButton_Forum;
    public UIButton mButton_BackToLogin;

    public UIButton mButton_Notice;

    public KSoundManager mSoundManager;

    public KHelpPanel mHelpPanel;
    public KBugAndAdviceReportPanel mReportPanel;

    CommCallback mCloseCallback;

    public UIInput mInput_ExchangeCode;
    public UIButton mButton_Exchange;

    public UILabel mLabel_BackToLogin;

    void Awake()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Sound_Switch.gameObject).onClick = BtnCallback_Sound_Switch;
        UIEventListener.Get(mButton_Help.gameObject).onClick = BtnCallback_Help;
        UIEventListener.Get(mButton_ChangePassWord.gameObject).onClick = BtnCallback_ChangePassWord;
        UIEventListener.Get(mButton_BugReport.gameObject).onClick = BtnCallback_BugReport;
        UIEventListener.Get(mButton_ChangeChar.gameObject).onClick = BtnCallback_ChangeChar;
        UIEventListener.Get(mButton_Forum.gameObject).onClick = BtnCallback_Forum;

        UIEventListener.Get(mButton_BackToLogin.gameObject).onClick = BtnCallback_BackToLogin;
        UIEventListener.Get(mButton_Exchange.gameObject).onClick = this.BtnCallback_DoExchange;
    }

    void Start()
    {
        // The SDK supplies the text for the back-to-login button.
        mLabel_BackToLogin.text = KCoreManager.GetInst().thridSDK.GetBackToLoginButtonText();
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        if (!KCoreManager.GetInst().thridSDK.haveForumButton())
        {
            mButton_Forum.gameObject.SetActive(false);
        }
        if (!KCoreManager.GetInst().thridSDK.HaveBackToLoginButton())
        {
            mButton_BackToLogin.gameObject.SetActive(false);
        }

        // Each open starts with the input showing its default text instead of a previously typed
        // code.
        this.mInput_ExchangeCode.text = this.mInput_ExchangeCode.defaultText;

        this.gameObject.SetActive(true);

        mCloseCallback = closeCallback;

        Transform allPanelTransform = this.transform.FindChild("Anchor").FindChild("All");

        // The label array and the key array below are matched by index, so both must keep the same
        // order and length.
        UILabel[] labelNameArray = new UILabel[]
        {
            allPanelTransform.FindChild("Title").GetComponentInChildren<UILabel>(),

            allPanelTransform.FindChild("ExchangeCodeComps").FindChild("Label").GetComponent<UILabel>(),
            allPanelTransform.FindChild("ExchangeCodeComps").FindChild("Input").GetComponentInChildren<UILabel>(),
            allPanelTransform.FindChild("ExchangeCodeComps").FindChild("Button_Change").GetComponentInChildren<UILabel>(),

            allPanelTransform.FindChild("Button_Table").FindChild("2_Button_Help").GetComponentInChildren<UILabel>(),
            allPanelTransform.FindChild("Button_Table").FindChild("4_Button_BugReport").GetComponentInChildren<UILabel>(),
            allPanelTransform.FindChild("Button_Table").FindChild("5_Button_ChangeChar").GetComponentInChildren<UILabel>(),
            allPanelTransform.FindChild("Button_Table").FindChild("7_Button_BackToLogin").GetComponentInChildren<UILabel>(),
            allPanelTransform.FindChild("Button_Table").FindChild("8_Button_ToForum").GetComponentInChildren<UILabel>()
        };

        string[] labelTextKeyArray = new string[]
        {
            "S_SETTING_TITLE",

            "S_GIFT_CODE_EXCHANGE",
            "S_INPUT_EXCHANGE_CODE",
            "S_EXCHANGE_GIFT_WITH_CODE",

            "S_HELP",
            "S_BUG_AND_REPROT",
            "S_SWAP_CHARACTER",
            "S_BACK_TO_LOGIN_MENU",
            "S_GAME_FORUM"
        };
        KMulLanguage.sSetLabelText(labelNameArray, labelTextKeyArray);

        UpdateSoundSwitchLabel();
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    void UpdateSoundSwitchLabel()
    {
        string switchStr = string.Empty;
        if (KCoreManager.GetInst().mSoundSwitch == true)
            switchStr = "ON";
        else
            switchStr = "OFF";

        this.mButton_Sound_Switch.GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_SOUND_SWITCH", switchStr);
    }

    void BtnCallback_Sound_Switch(GameObject obj)
    {
        // The flag is flipped through KSoundManager, and the label is rebuilt from the new value
        // of KCoreManager.mSoundSwitch.
        KSoundManager.SetSoundSwitch (!KCoreManager.GetInst().mSoundSwitch);
        UpdateSoundSwitchLabel();
    }

    void BtnCallback_Help(GameObject obj)
    {
        this.mHelpPanel.OpenPanel();
    }
    void BtnCallback_ChangePassWord(GameObject obj)
    {
        
    }
    void BtnCallback_BugReport(GameObject obj)
    {
        this.mReportPanel.OpenPanel();
    }
    void BtnCallback_ChangeChar(GameObject obj)
    {
        // These static flags are set before the scene load so that the login scene opens on
        // character selection.
        KLoginManager.sBackToLoginStart = true;
        KLoginManager.sInitPanel = KLoginManager.InitPanel.SELECT_CHAR;
        KLoadManager.GoSceneWithLoading(XS_Scene.LOGIN);
    }
    void BtnCallback_Forum(GameObject obj)
    {
        Application.OpenURL(KCoreManager.sForumWebUrl);
    }

    void BtnCallback_DoExchange(GameObject go)
    {
        // A valid code is exactly 16 ASCII letters or digits. Anything else, including the default
        // text, shows an error, clears the input and sends no request.
        if (!KUtil.RegexCheck(this.mInput_ExchangeCode.text, "^([0-9]|[a-zA-Z]){16}$"))
        {
            KCoreManager.inst.mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_CODE_INVALID"));
            this.mInput_ExchangeCode.text = this.mInput_ExchangeCode.defaultText;
            return;
        }

        KCoreManager.inst.mConnectPanel.Connect(NetAction.DO_EXCHANGE_GIFT,
            new GetNetActionData(GNID_DoExchange), new NetConnectSuccesCallback(NCDCallback_DoExchange));
    }


    string GNID_DoExchange()
    {
        JSONClass jsHead = new JSONClass();

        jsHead["code"] = this.mInput_ExchangeCode.text;

        return jsHead.ToJsonString();
    }

    void NCDCallback_DoExchange(LitJson.JsonData jsonData)
    {
        // The inventory is marked for reload because the gift may have added items.
        Summer_Cache.inventoryData.mReloadFlag = true;

        const string TO_GIFT_PANEL_KEY = "to_gift_panel";

        string hintText = KMulLanguage.sGetText("M_GIFT_PUT_INTO_INV", KGameDefine.INVENTORY_NAME);

        // If the reply contains the to_gift_panel key, a different message is shown. The key's
        // value is not read.
        if (jsonData.Contains(TO_GIFT_PANEL_KEY))
        {
            hintText = KMulLanguage.sGetText("M_GIFT_PUT_INTO_GIFT_PANEL", KGameDefine.INVENTORY_NAME);
        }

        KCoreManager.inst.mConnectPanel.mSimpleMessageDialog.SimpleShow(hintText);

        this.mInput_ExchangeCode.text = this.mInput_ExchangeCode.defaultText;
    }

    void BtnCallback_BackToLogin(GameObject obj)
    {
        KLoginManager.sBackToLoginStart = true;

        // Accounts handled by the SDK return through the SDK; otherwise the platform logout goes
        // to the login panel.
        if (KCoreManager.GetInst().thridSDK.HaveAccountSys())
        {
            KCoreManager.GetInst().thridSDK.BackToLoginDo();
        }
        else
        {
            XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.LOGIN, false);
        }
    }

    void BtnCallback_Close(GameObject obj)
    {
        // The panel is hidden before the callback runs, which is the reverse of the money-tree
        // panel.
        this.gameObject.SetActive(false);

        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
    }

    void BtnCallback_Notice(GameObject go)
    {

    }
}
