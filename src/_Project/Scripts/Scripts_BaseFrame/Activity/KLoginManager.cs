/*
 * Runs the login scene from the company logo and resource check through account login,
 * registration, quick or third-party-SDK login, server choice, character choice and character
 * creation, then hands off to scene loading. Button handlers check input and send requests through
 * connectPanel. Each request pairs a GNID_* method, which builds the JSON body, with an
 * NCDCallback_* method, which handles the reply. Replies fill shared state: the static
 * mServersInfo list, mUserCharInServer, _userCharsSelectInfo, the default hero arrays, the
 * KCoreManager and ValvaVio_Caches.sLoginCharInfo globals, and the PlayerPrefs entries for
 * account, password and previous server and char IDs. The menus depend on this order: the server
 * list is built only after a login-type reply has filled mServersInfo, and the create-char menu
 * reads mDefaultCreateCharID, which only the get-chars-info reply sets. A single mSKHero model is
 * moved between the char-select and create-char positions, and Update watches its loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;
using SimpleJSON;

public class KLoginManager : MonoBehaviour
{
    /// <summary>
    /// Holds one parsed entry of the "char_in_server" reply string: a server ID and a one-digit
    /// character count. CreateServerButton looks these entries up to show how many characters the
    /// account has on each server.
    /// </summary>
    public class UserCharInServer
    {
        public int mServerID;
        public int mCharNum;
    }
    public enum InitPanel
    {
        CHECK_RES,
        LOGIN,
        SELECT_CHAR,
        CREATE_CHAR
    }

    public GameObject mAllCharObj;
    public GameObject mLogoObj;
    public GameObject mBGBlackObj;

    public static  KLoginManager.InitPanel sInitPanel = InitPanel.CHECK_RES;
    /// <summary>
    /// Read by OpenLoginPanel: when true, the saved credentials are ignored once, the login panel
    /// is shown by hand, and the flag is set back to false.
    /// </summary>
    public static bool sNotAutoLogin = false;
    public KResCheckManager mResCheckManager;
    
    // 跟Server互動介面
    public KConnectPanel connectPanel;
    
    //===== Login部分的功能介面 ====
    private int _recentLoginServerID = -1;
    public GameObject myPanel_Login;
    public GameObject myPanel_Register;
    public GameObject myPanel_CreateChar;
    public GameObject myPanel_ServerSelect;
    public GameObject myPanel_CharSelect;
    
    public GameObject myPanel_CheckFile;

    //    LoginPanelUI
    public UIButton button_Login;
    public UIButton button_LoginToRegisterMenu;
    public UIButton button_QuickRegister;
    public UIInput input_LoginAcc;
    public UIInput input_LoginPass;

    //    RegisterPanelUI
    public UIButton button_RegisterAccount;
    public UIButton button_RegisterToLoginMenu;
    public UIInput input_RegisterAcc;
    public UIInput input_RegisterPass1;
    public UIInput input_RegisterPass2;

    // Server SelectMenuUI
    public UIButton mButton_Server_RecommandLogin;
    public GameObject stretch_ServerList;
    public UIDraggablePanel draggablePanel_ServerList;
    public UIButton button_ServerBase;
    public UIButton button_ServerListBack;

    /// <summary>
    /// Extra server button cloned under the list's parent for the recent server.
    /// ShowServerSelectMenu destroys it and creates it again each time the menu is built.
    /// </summary>
    private GameObject _mRecentLoginServerObj;

    /// <summary>
    /// Static, so it outlives this component. GetServersInfo clears and refills it on each login,
    /// register, quick-register or SDK reply. ShowServerSelectMenu and FindServerInfo read it.
    /// </summary>
    public static List<ServerInfo> mServersInfo = new List<ServerInfo>();
    //    CharCreateMenuUI
    public GameObject stretch_HeroSelect;
    public UIDraggablePanel draggablePanel_HeroList;

    public UIButton button_CreateChar;
    public UIButton button_CharCreateBack;
    public UIButton button_CharRandomName;
    public GameObject gameObj_CreateChar_HeroPos;

    public UIButton button_HeroSelectBase;
    public UIInput input_CharNickName;
    /// <summary>
    /// Parallel JSON arrays from the get-chars-info reply: index i of mDefaultCreateCharID is a
    /// hero ID and index i of mDefaultCharDefaultWeapon is its weapon. The hero buttons are named
    /// with these indices.
    /// </summary>
    public LitJson.JsonData mDefaultCreateCharID;
    public LitJson.JsonData mDefaultCharDefaultWeapon;

    /// <summary>
    /// Set to true when a create-char hero model load starts. Update clears it once mSKHero reports
    /// that the load is finished.
    /// </summary>
    public bool mIsHeroLoad = false;
    [HideInInspector]
    public SKHeroObjBase mSKHero;

    /// <summary>
    /// Index into mDefaultCreateCharID, not a hero ID. GNID_CreateChar sends it as hero_index.
    /// </summary>
    private int _heroSelectID;
    public UILabel mLabel_CreateChar_CharDetail;
    public UILabel mLabel_CreateChar_CharType;
	
    // CharSelect Menu UI
    public GameObject stretch_CharSelect;
    public UIDraggablePanel draggablePanel_CharSelect;

    public UIButton button_CharSelect_ToCreateCharMenu;
    public UIButton button_CharSelect_ToServerListMenu;
    public UIButton button_CharSelect_PlayGame;
    public UIButton button_CharSelect_CharBase;
    public UILabel label_CharSelect_CharName;
    public UILabel mLabel_CharSelect_Level;
    /// <summary>
    /// Index into _userCharsSelectInfo. It is -1 when the list is empty, and BtnCallback_PlayGame
    /// does nothing in that case.
    /// </summary>
    private int _selectedCharIDX;
    public static bool sBackToLoginStart = false;
    /// <summary>
    /// One character row from the char_arr of a get-chars-info reply. The level is shown as level +
    /// 1.
    /// </summary>
    private class CharSelectInfo
    {
        public string nick_name;
        public int hero_id;
        public int char_id;
        public int mWeaponID;
        public int level;
    }

    private CharSelectInfo[] _userCharsSelectInfo;
    /// <summary> 手動退回「創角」選單，讓他執行流程補角色</summary>
    private bool _flag_BackCreateCharMenu = false;
    
    public GameObject gameObj_SelectChar_HeroPos;
    /// <summary>
    /// Sprite of the currently highlighted list button. The char-select and hero-select callbacks
    /// share it: each one resets the previous sprite name before it highlights the new button.
    /// </summary>
    private UISprite _tempSelectedButton;
    

    /// <summary>
    /// A nickname that matches this pattern is refused in BtnCallback_CreateChar.
    /// </summary>
    public string mDirtyWordRegex;

    /// <summary>
    /// GetRandomName picks from these arrays with Random.Range(0, Length), so any array it reaches
    /// must not be empty.
    /// </summary>
    [HideInInspector]
    public string[] mRandom_Name_Surname;

    [HideInInspector]
    public string[] mRandom_Name_Part1;

    [HideInInspector]
    public string[] mRandom_Name_part2;


    
    /// <summary>
    /// Random.Range(int, int) excludes its upper bound, so Range(0, 10) &lt; 5 is a 50% chance. An
    /// optional surname comes first, then either Part1 + part2 or part2 + Part1. For example, if
    /// the first roll is 7 the surname is skipped, and if the second roll is 2 the result is Part1
    /// followed by part2.
    /// </summary>
    private string GetRandomName()
    {
        StringBuilder result = new StringBuilder();

        //姓氏 50%機率
        if (UnityEngine.Random.Range(0, 10) < 5)
        {
            result.Append(mRandom_Name_Surname[UnityEngine.Random.Range(0, mRandom_Name_Surname.Length)]);
            
        }


        if (UnityEngine.Random.Range(0, 10) < 5)
        {
            result.Append(mRandom_Name_Part1[UnityEngine.Random.Range(0, mRandom_Name_Part1.Length)]);
            result.Append(mRandom_Name_part2[UnityEngine.Random.Range(0, mRandom_Name_part2.Length)]);
        }
        else
        {
            result.Append(mRandom_Name_part2[UnityEngine.Random.Range(0, mRandom_Name_part2.Length)]);
            result.Append(mRandom_Name_Part1[UnityEngine.Random.Range(0, mRandom_Name_Part1.Length)]);
        }

        return result.ToString();
    }
    /// <summary>
    /// Touches the KCoreManager singleton so that it exists before Start runs StartUpGame, which
    /// reads it at once.
    /// </summary>
    void Awake()
    {
        KCoreManager.GetInst();
    }

    /// <summary>
    /// Activates the parent object of the resource-check manager, which starts the resource-check
    /// stage.
    /// </summary>
    void ToResCheck()
    {
        mResCheckManager.transform.parent.gameObject.SetActive(true);


    }
    /// <summary>
    /// Runs after the company logo: it swaps the logo for the scene objects and starts the resource
    /// check 2.5 s later.
    /// </summary>
    void ToStartGame()
    {
        mLogoObj.SetActive(false);
        mAllCharObj.SetActive(true);
        KDelayEventExecutor.sDelayExecute(ToResCheck, 2.5f);


    }

    private string mAutoLoginAcc=string.Empty;
    private string mAutoLoginPass=string.Empty;

    private int mAutoLoginServerID=-1;
    private int mAutoLoginCharID=-1;

    /// <summary>
    /// Static, so the token survives scene reloads. SDKTokenLogin and its failure retry reuse it.
    /// </summary>
    public static string mSDKToken;
    /// <summary>
    /// The logo is shown only when the SDK asks for it and KCoreManager has not shown it yet. In
    /// that case the resource check starts after 3 + 2.5 = 5.5 s; otherwise it starts after 1.5 s.
    /// The method then wires every menu button and fills the login inputs.
    /// </summary>
    void StartUpGame( string token)
    {
        mSDKToken = token;
        bool show_company_logo = KCoreManager.GetInst().thridSDK.NeedShowCompanyLogo();

        if (!KCoreManager.inst.mShowComLogo && show_company_logo)
        {

            KCoreManager.inst.mShowComLogo = true;
            mLogoObj.SetActive(true );
            mAllCharObj.SetActive(false);
            KDelayEventExecutor.sDelayExecute(ToStartGame, 3f);
        }

        else
        {
            mLogoObj.SetActive(false);
            mAllCharObj.SetActive(true);
            KDelayEventExecutor.sDelayExecute(ToResCheck, 1.5f);
        }
        // Marks the current scene as LOGIN and calls ClearData before any handler can run.
        KCoreManager.GetInst().mCurScene = XS_Scene.LOGIN;
        KCoreManager.GetInst().ClearData();



        // Login Panel
        UIEventListener.Get(button_Login.gameObject).onClick = BtnCallback_Login;
        UIEventListener.Get(button_LoginToRegisterMenu.gameObject).onClick = BtnCallback_LoginToRegisterMenu;
        UIEventListener.Get(button_QuickRegister.gameObject).onClick = BtnCallback_QuickRegister;

        string login_acc = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), string.Empty);
        string login_pass = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), string.Empty);


        // With no saved account or password, the quick-register button is shown and the login
        // button moves to x = -106 beside it. Otherwise quick register is hidden and the login
        // button sits at x = 26.
        if (login_acc.Length == 0 || login_pass.Length == 0)
        {
            button_QuickRegister.gameObject.SetActive(true);
            button_Login.transform.localPosition = new Vector3(-106, -44,0);
        }
        else
        {
            button_QuickRegister.gameObject.SetActive(false);
            button_Login.transform.localPosition = new Vector3(26, -44, 0);
        }


        // Register Panel
        UIEventListener.Get(button_RegisterAccount.gameObject).onClick = BtnCallback_RegisterAccount;
        UIEventListener.Get(button_RegisterToLoginMenu.gameObject).onClick = BtnCallback_BackToLoginMenuButton;

        // The server-list back button uses the same handler as the register back button, and that
        // handler hides both panels.
        UIEventListener.Get(button_ServerListBack.gameObject).onClick = BtnCallback_BackToLoginMenuButton;



        // CreateChar Panel
        UIEventListener.Get(button_CharRandomName.gameObject).onClick = BtnCallback_CharRandomName;
        UIEventListener.Get(button_CreateChar.gameObject).onClick = BtnCallback_CreateChar;
        UIEventListener.Get(button_CharCreateBack.gameObject).onClick = BtnCallback_CharCreateBack;



        // CharSelect Panel
        UIEventListener.Get(button_CharSelect_ToCreateCharMenu.gameObject).onClick = BtnCallback_CharSelect_ToCreateCharMenu;
        UIEventListener.Get(button_CharSelect_ToServerListMenu.gameObject).onClick = BtnCallback_CharSelect_ToServerListMenu;
        UIEventListener.Get(button_CharSelect_PlayGame.gameObject).onClick = BtnCallback_PlayGame;

        LoadLoginLocalSaveData();
    }

    /// <summary>
    /// Passes the static token on, so a token stored before this scene starts is kept.
    /// </summary>
    void Start()
    {
        StartUpGame(mSDKToken);
    }


    /// <summary>
    /// With no saved credentials, it asks the server to create an account; no body builder is
    /// given. Otherwise it logs in with the saved pair. It copies that pair into the inputs first,
    /// because NCDCallback_Login saves the input texts, not the reply.
    /// </summary>
    private void BtnCallback_QuickRegister(GameObject gameObj)
    {
        Debug.Log("Quick Register");
        string login_acc = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), string.Empty);
        string login_pass = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), string.Empty);
        if (login_acc.Length == 0 || login_pass.Length == 0)
        {
            
            connectPanel.Connect(NetAction.QUICK_REGISTER, null, NCDCallback_QuickRegister);
        }
        else
        {
            KCoreManager.GetInst().mLogin_Acc = login_acc;
            KCoreManager.GetInst().mLogin_Pass = login_pass;
            input_LoginAcc.text = login_acc;
            input_LoginPass.text = login_pass;

            JSONClass acc_data = new JSONClass();
            acc_data["acc"] = KCoreManager.GetInst().mLogin_Acc;
            acc_data["pass"] = KCoreManager.GetInst().mLogin_Pass;
            KNetActionSender net_action_sender = new KNetActionSender(0, NetAction.LOGIN, acc_data.ToString());
            connectPanel.connectDialog.ConnectServer(net_action_sender, NCDCallback_Login);
        }
        
        
        
    }
    
    /// <summary>
    /// Asks again for the current server's characters. The reply then decides the menu. For
    /// example, after picking a server with no characters, the first reply opens create-char and
    /// clears _flag_BackCreateCharMenu. Pressing back then gives a zero-char reply with the flag
    /// false, so an empty char-select list is shown.
    /// </summary>
    void BtnCallback_CharCreateBack(GameObject gameObj)
    {
        Debug.Log("Back To Char Select Menu");


        connectPanel.Connect(NetAction.GET_CHARS_INFO, GNID_GetCharsInfo, NCDCallback_GetCharsInfo);

    }

    /// <summary>
    /// ShowCreateCharMenu reads mDefaultCreateCharID[0], so it relies on the default arrays from
    /// the last get-chars-info reply.
    /// </summary>
    void BtnCallback_CharSelect_ToCreateCharMenu(GameObject gameObj)
    {
        Debug.Log("To CreateCharMenu");
        myPanel_CharSelect.SetActive(false);
        draggablePanel_CharSelect.gameObject.SetActive(false);


        ShowCreateCharMenu();
    }

    /// <summary>
    /// Sets the saved previous char and server to -1, so OpenLoginPanel will not auto-login and the
    /// SDK login body sends -1 for both. It then logs in again by SDK token or by account to
    /// refresh the server list.
    /// </summary>
    void BtnCallback_CharSelect_ToServerListMenu(GameObject gameObj)
    {
        Debug.Log("Back To Server List");

        PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_CHAR_ID), -1);
        PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), -1);

        if (KCoreManager.GetInst().thridSDK.HaveAccountSys())
        {
            SDKTokenLogin(mSDKToken);
        }
        else
        {            
            KNetActionSender netActionSender = new KNetActionSender(0, NetAction.LOGIN, GNID_Login());
            connectPanel.connectDialog.ConnectServer(netActionSender, NCDCallback_Login);
        }
        

      
    }
    /// <summary>
    /// Acts only with a valid selection. It stores the chosen char_id in the cached login char info
    /// and loads the main scene with a loader that records the login server.
    /// </summary>
    void BtnCallback_PlayGame(GameObject gameObj)
    {
        Debug.Log("PlayGame!!!");
        if (_selectedCharIDX >= 0)
        {
            int charID=_userCharsSelectInfo[_selectedCharIDX].char_id;
            ValvaVio_Caches.sLoginCharInfo.CreateCharUID(charID);

            KNetLoader_ToMainScene net_play_server = new KNetLoader_ToMainScene();
            net_play_server.mRecordLoginServer = true;//play in battle record last login server to visit later
            KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, net_play_server);
        }
    }

    /// <summary>
    /// Both account and password must be 3 to 12 characters, each a digit, an ASCII letter or an
    /// underscore. An empty field shows hint 1 and a bad format shows hint 2. The check reads
    /// label.text, the same text that GNID_Login sends.
    /// </summary>
    void BtnCallback_Login(GameObject gameObj)
    {
        // 檢查輸入的字串內容是否
        if (string.IsNullOrEmpty(input_LoginAcc.label.text) || string.IsNullOrEmpty(input_LoginPass.label.text))
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_1"));
            return;
        }
        else
        {
            bool acc_ok = KUtil.RegexCheck(input_LoginAcc.label.text, "^([0-9]|[a-zA-Z]|_){3,12}$");
            bool pass_ok = KUtil.RegexCheck(input_LoginPass.label.text, "^([0-9]|[a-zA-Z]|_){3,12}$");
            if (!acc_ok || !pass_ok)
            {
                connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_2"));
                return;
            }
        }


        KNetActionSender netActionSender = new KNetActionSender(0, NetAction.LOGIN, GNID_Login());
        connectPanel.connectDialog.ConnectServer(netActionSender, NCDCallback_Login);
       

    }

    /// <summary>
    /// Clears all three register fields each time the register panel opens.
    /// </summary>
    void BtnCallback_LoginToRegisterMenu(GameObject gameObj)
    {
        myPanel_Login.SetActive(false);
        ShowRegisterPanel();
        input_RegisterAcc.label.text = string.Empty;
        input_RegisterPass1.label.text = string.Empty;
        input_RegisterPass2.label.text = string.Empty;
    }

    void BtnCallback_RegisterAccount(GameObject gameObj)
    {
        Debug.Log(" Register Commit!");
        bool acc_ok = KUtil.RegexCheck(input_RegisterAcc.label.text, "^([0-9]|[a-zA-Z]|_){3,11}$");
        bool pass_ok = KUtil.RegexCheck(input_RegisterPass1.label.text, "^([0-9]|[a-zA-Z]|_){3,11}$");
        bool pass2_ok = KUtil.RegexCheck(input_RegisterPass2.label.text, "^([0-9]|[a-zA-Z]|_){3,11}$");
        acc_ok = pass_ok = pass2_ok = true;
        if (!acc_ok || !pass_ok || !pass2_ok)
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_3"));
            return;
        }
        else if (input_RegisterPass1.label.text != input_RegisterPass2.label.text)
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_4"));
            return;
        }
        else if (input_RegisterAcc.label.text == null || input_RegisterAcc.label.text == string.Empty)
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_5"));
            return;
        }

        else if (input_RegisterPass1.label.text == null || input_RegisterPass1.label.text == string.Empty
            || input_RegisterPass2.label.text == null || input_RegisterPass2.label.text == string.Empty)
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_6"));
            return;
        }

        // 尚有字串轉碼等等問題，先用這種連線方式
        KNetActionSender netActionSender = new KNetActionSender(0, NetAction.REGISTER, GNID_Register());

        connectPanel.connectDialog.ConnectServer(netActionSender, NCDCallback_Register);


    }
    /// <summary>
    /// Hides the register and server-list panels and sets the saved previous IDs to -1. When the
    /// SDK has its own account system, its login menu opens instead of the local panel. The local
    /// panel gets a refresh, and its inputs are refilled from KCoreManager.
    /// </summary>
    void BtnCallback_BackToLoginMenuButton(GameObject gameObj)
    {
        myPanel_Register.SetActive(false);
        myPanel_ServerSelect.SetActive(false);
        draggablePanel_ServerList.gameObject.SetActive(false);

        PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_CHAR_ID), -1);
        PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), -1);

        if (KCoreManager.GetInst().thridSDK.HaveAccountSys())
        {
            KCoreManager.GetInst().thridSDK.OpenLoginMenu(this);
        }
        else
        {
            ShowLoginPanel();
            UISprite sprite = button_Login.GetComponentInChildren<UISprite>();

            if (sprite != null)
                sprite.panel.Refresh();
            input_LoginAcc.label.text = KCoreManager.GetInst().mLogin_Acc;
            input_LoginPass.label.text = KCoreManager.GetInst().mLogin_Pass;
        }

      
    }
    /// <summary>
    /// The button name holds the server ID that CreateServerButton wrote (mServerID_InDB - 1).
    /// White-listed accounts skip the status checks. For other accounts, an unknown, STOP or HIDE
    /// server shows the shutdown text and a RealFull server shows a full-server message. The flag
    /// is set to true in every case, so the next zero-char reply opens create-char.
    /// </summary>
    void BtnCallback_ServerSelected(GameObject go)
    {
        int serverID = System.Int32.Parse(go.name);

        ValvaVio_Caches.sLoginCharInfo.serverID = serverID;
        ValvaVio_Caches.sLoginCharInfo.CreateCharUID();
        bool isWhiteList = KCoreManager.inst.CheckWhiteAcc();
        ServerInfo selectedServer = FindServerInfo(serverID);
        if (!isWhiteList && (selectedServer == null || selectedServer.mStatus == ServerStatus.STOP || selectedServer.mStatus == ServerStatus.HIDE))
        {
            connectPanel.messageDialog.Show(KCoreManager.inst.mShutdownDesc);
        }
        else if (!isWhiteList && selectedServer.mStatus == ServerStatus.RealFull)
        {
            connectPanel.messageDialog.Show("服务器已爆满，请选择其他服务器！");
        }
        else
        {
            connectPanel.Connect(NetAction.GET_CHARS_INFO, GNID_GetCharsInfo, NCDCallback_GetCharsInfo);
        }
        _flag_BackCreateCharMenu = true;
    }

    /// <summary>
    /// A linear search that matches on DB ID minus 1. For example, serverID 4 finds the entry whose
    /// mServerID_InDB is 5. Returns null when nothing matches.
    /// </summary>
    private ServerInfo FindServerInfo(int serverID)
    {
        for (int i = 0; i < mServersInfo.Count; i++)
        {
            if (mServersInfo[i].mServerID_InDB - 1 == serverID)
                return mServersInfo[i];
        }
        return null;
    }

    /// <summary>
    /// The button name is an index into _userCharsSelectInfo. The handler restores the previous
    /// highlight, loads that character's hero and weapon into mSKHero, and shows its name and level
    /// + 1.
    /// </summary>
    void BtnCallback_CharSelected(GameObject go)
    {
        if (_tempSelectedButton != null)
            _tempSelectedButton.spriteName = "8";

        _selectedCharIDX = System.Int32.Parse(go.name);

        int charID = _userCharsSelectInfo[_selectedCharIDX].char_id;




        Debug.Log("char_id :" + charID + ", Hero ID:" + _userCharsSelectInfo[_selectedCharIDX].hero_id);

        KCoreManager.sDelayLoadSKHero(this, mSKHero, _userCharsSelectInfo[_selectedCharIDX].hero_id, _userCharsSelectInfo[_selectedCharIDX].mWeaponID);

        UISprite templabel = go.GetComponentInChildren<UISprite>();
        templabel.spriteName = "9";
        _tempSelectedButton = templabel;
        label_CharSelect_CharName.text = _userCharsSelectInfo[_selectedCharIDX].nick_name;
        mLabel_CharSelect_Level.text = KMulLanguage.sGetText("S_K_LEVEL" , (_userCharsSelectInfo[_selectedCharIDX].level + 1).ToString());

    }
    /// <summary>
    /// The button name is an index into the default arrays. It gives the hero ID for the
    /// description, the type label and the model load, and mIsHeroLoad lets Update track that load.
    /// </summary>
    void BtnCallback_HeroSelected(GameObject go)
    {
        if (_tempSelectedButton != null)
            _tempSelectedButton.spriteName = "42";

        _heroSelectID = System.Int32.Parse(go.name);
        UISprite templabel = go.GetComponentInChildren<UISprite>();
        templabel.spriteName = "26";
        _tempSelectedButton = templabel;
        int hero_id = mDefaultCreateCharID[_heroSelectID].toInt();
        mLabel_CreateChar_CharDetail.text = KMulLanguage.sGetHeroDesc(hero_id);
        // The hero data's "desc" value is used as an index into HeroDescCN to get the type text.
        string chartype = KGameDefine.HeroDescCN[KGameData.sJSData_HeroData[hero_id]["desc"].toInt()];
        mLabel_CreateChar_CharType.text = chartype;
        KCoreManager.sDelayLoadSKHero(this, mSKHero, hero_id, mDefaultCharDefaultWeapon[_heroSelectID].toInt());
        this.mIsHeroLoad = true;
        Debug.Log(string.Format("hero ID :{0}", hero_id));


    }

    /// <summary>
    /// The random name is written straight into the input and is checked only when Create is
    /// pressed.
    /// </summary>
    void BtnCallback_CharRandomName(GameObject go)
    {
         string name=GetRandomName();

        Debug.Log("Rand Name:" + name);
        input_CharNickName.text = name;
        
    }

    /// <summary>
    /// The nickname must be 2 to 6 characters, each a CJK ideograph in the 一–龥 range, a digit or an
    /// ASCII letter. For example, "a" fails and shows hint 8. A valid name that matches
    /// mDirtyWordRegex shows hint 7; otherwise the create request is sent.
    /// </summary>
    void BtnCallback_CreateChar(GameObject go)
    {
        Debug.Log("Create Char");
        // judge if input name is equal to rule or not
        if (KUtil.RegexCheck(input_CharNickName.text, "^([一-龥]|[0-9]|[a-zA-Z]){2,6}$")) 
        {
            if (KUtil.RegexCheck(input_CharNickName.text, this.mDirtyWordRegex))
            {
                connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_7"));
                return;
            }
            else
            {
                connectPanel.Connect(NetAction.CREATE_CHAR, GNID_CreateChar, NCDCallback_CreateChar);
            }
        }
        else
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_8"));
            return;
        }
    }

    /// <summary>
    /// Saves the input texts as the credentials in KCoreManager and PlayerPrefs. It then refills
    /// mServersInfo, stores recent_server_id (-1 means none) and uid, and copies the optional
    /// random_acc_flag. GetServersInfo and InitCharInServer must run before ShowServerSelectMenu,
    /// because that menu reads what they fill.
    /// </summary>
    void NCDCallback_Login(LitJson.JsonData jsonData)
    {
        myPanel_CharSelect.SetActive(false);
        draggablePanel_CharSelect.gameObject.SetActive(false);
        KCoreManager.GetInst().mLogin_Acc = input_LoginAcc.text;
        KCoreManager.GetInst().mLogin_Pass = input_LoginPass.text;
        PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), input_LoginAcc.text);
        PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), input_LoginPass.text);

        GetServersInfo(jsonData);
        _recentLoginServerID = jsonData["recent_server_id"].toInt();

        ValvaVio_Caches.sLoginCharInfo.uid = jsonData["uid"].toInt();



        string random_key = "random_acc_flag";
        if (jsonData.Contains(random_key))
        {
            KCoreManager.GetInst().mRandomAccFlag = jsonData[random_key].toInt();
        }
        KCoreManager.GetInst().InitLoginJsonData(jsonData);

        InitCharInServer(jsonData);
        ShowServerSelectMenu();
       
    }


    ///<summary> 最近登入角色的伺服器ID</summary>
    private int recentLogServerID;

    /// <summary>
    /// Cleared by the register, quick-register and login parsing paths. CreateServerButton reads it
    /// for each server's character count.
    /// </summary>
    private List<UserCharInServer> mUserCharInServer = new List<UserCharInServer>();

    /// <summary>
    /// The string "0" means no characters. Otherwise each comma-separated number, divided by 10,
    /// gives the server ID, and its last digit gives the count. For example, "405,1002" gives
    /// server 40 with 5 characters and server 100 with 2. A count is therefore a single digit, and
    /// int.Parse throws on any non-numeric part.
    /// </summary>
    private void InitCharInServer(LitJson.JsonData jsonData)
    {
		// @parameter 角色ID與伺服器關聯資訊如下－－
		//                     "12345，14678，21314"	
		//					   伺服器ID：角色ID最後一個數字ID
		//                     伺服器ID為：12345/10=1234  已有角色的編號：5
        string usersInWhichServer = jsonData["char_in_server"].toString();
        mUserCharInServer.Clear();
        if( usersInWhichServer.CompareTo("0") == 0 )
        {
            return;
        }

        string[] idList = usersInWhichServer.Split(',');
		for( int i = 0; i < idList.Length; ++i )
		{
            int serverID = int.Parse(idList[i]) / 10;
            int charNum = int.Parse(idList[i].Substring(idList[i].Length - 1));

            UserCharInServer serverData = new UserCharInServer();
		    serverData.mServerID = serverID;
            serverData.mCharNum = charNum;

            mUserCharInServer.Add(serverData);
		}
    }


    /// <summary>
    /// Shows the new account and password. ShowServerSelectMenu runs as the dialog's callback, so
    /// the server list appears after the message.
    /// </summary>
    void NCDCallback_QuickRegister(LitJson.JsonData jsonData)
    {
        string nextAlertMsg= DoQuickRegisterInit(jsonData);   
        connectPanel.messageDialog.Show(nextAlertMsg, ShowServerSelectMenu, UIWidget.Pivot.Center);
    }

    /// <summary>
    /// Shared by the quick-register reply and the SDK reply that creates an account. It empties the
    /// per-server character counts, saves the acc and pass from the reply to KCoreManager,
    /// PlayerPrefs and the inputs, and sets no recent server. It returns the hint text that holds
    /// both values.
    /// </summary>
    string DoQuickRegisterInit(LitJson.JsonData jsonData)
    {        
        mUserCharInServer.Clear();
        KCoreManager.GetInst().InitLoginJsonData(jsonData);
        string acc = jsonData["acc"].toString();
        string pass = jsonData["pass"].toString();
        int uid = jsonData["uid"].toInt();

		string random_key = "random_acc_flag";
		if( jsonData.Contains(random_key) )
		{
			KCoreManager.GetInst().mRandomAccFlag = jsonData[random_key].toInt();
		}

        GetServersInfo(jsonData);
        StringBuilder permAccountHint = new StringBuilder(); 
        permAccountHint.Append(KMulLanguage.sGetText("S_LOGIN_HINT_9" , acc , pass));

        ValvaVio_Caches.sLoginCharInfo.uid = uid;
        KCoreManager.GetInst().mLogin_Acc = acc;

        KCoreManager.GetInst().mLogin_Pass = pass;
        PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), acc);
        PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), pass);
        input_LoginAcc.text = KCoreManager.GetInst().mLogin_Acc;
        input_LoginPass.text = KCoreManager.GetInst().mLogin_Pass;
        _recentLoginServerID = -1;

        return permAccountHint.ToString();
    }

    /// <summary>
    /// Hides the server and create panels and stores the default hero arrays that
    /// ShowCreateCharMenu needs. It then builds char_num entries from char_arr. With characters,
    /// the select menu opens. With none, the create menu opens only when _flag_BackCreateCharMenu
    /// is set, and the flag is cleared; otherwise an empty select menu is shown.
    /// </summary>
    public void NCDCallback_GetCharsInfo(LitJson.JsonData data)
    {


        myPanel_ServerSelect.SetActive(false);
        draggablePanel_ServerList.gameObject.SetActive(false);

        myPanel_CreateChar.SetActive(false);
        draggablePanel_HeroList.gameObject.SetActive(false);
        mIsHeroLoad = false;
        int charSelect_CharNum = data["char_num"].toInt();
        mDefaultCreateCharID = data["default_create_char_id"];
        mDefaultCharDefaultWeapon = data["default_char_default_weapon"];
        CharSelectInfo[] charSelect_Info = new CharSelectInfo[charSelect_CharNum];

        if (charSelect_CharNum > 0)
        {
            LitJson.JsonData charArrJsonData = data["char_arr"];
            for (int i = 0; i < charSelect_CharNum; i++)
            {

                charSelect_Info[i] = new CharSelectInfo();
                charSelect_Info[i].nick_name = charArrJsonData[i]["nick_name"].toString();
                charSelect_Info[i].hero_id = charArrJsonData[i]["hero_id"].toInt();
                charSelect_Info[i].mWeaponID = charArrJsonData[i]["weapon_id"].toInt();
                charSelect_Info[i].char_id = charArrJsonData[i]["char_id"].toInt();
                charSelect_Info[i].level = charArrJsonData[i]["level"].toInt();
            }
            ShowSelectCharMenu(charSelect_Info);
           
        }
        else if (_flag_BackCreateCharMenu==true)
        {
            ShowCreateCharMenu();
            _flag_BackCreateCharMenu = false;
        }
        else
        {
            ShowSelectCharMenu(charSelect_Info);                   
        }
       

    }

    /// <summary>
    /// Decodes char_uid into the cached login char info and loads the opening scene instead of the
    /// main scene.
    /// </summary>
    void NCDCallback_CreateChar(LitJson.JsonData jsonData)
    {
        Debug.Log("Craete char Callback");
        long char_uid = jsonData["char_uid"].toLong();
        Debug.Log(">>>>>>>>>>>>>>>>>>>>> create char :" + char_uid);
        Debug.Log("char_uid : " + char_uid);


        ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(char_uid);
        KLoadManager.GoSceneWithLoading(XS_Scene.OPENNING, null);
    }

    /// <summary>
    /// Works like quick register, but the credentials come from the register inputs: account and
    /// first password. The server list appears after the confirmation dialog.
    /// </summary>
    void NCDCallback_Register(LitJson.JsonData jsonData)
    {
        Debug.Log("Reg success! ");
        mUserCharInServer.Clear();

        ValvaVio_Caches.sLoginCharInfo.uid = jsonData["uid"].toInt();

        KCoreManager.GetInst().mLogin_Acc = input_RegisterAcc.text;
        KCoreManager.GetInst().mLogin_Pass = input_RegisterPass1.text;
        PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), input_RegisterAcc.text);
        PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), input_RegisterPass1.text);
        input_LoginAcc.text = KCoreManager.GetInst().mLogin_Acc;
        input_LoginPass.text = KCoreManager.GetInst().mLogin_Pass;

        GetServersInfo(jsonData);
        KCoreManager.GetInst().InitLoginJsonData(jsonData);
        _recentLoginServerID = -1;

        connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_LOGIN_HINT_10"), ShowServerSelectMenu);


    }

    #region Game NodeData 區域


    /// <summary>
    /// Reads label.text, the same text that BtnCallback_Login checked.
    /// </summary>
    string GNID_Login()
    {

        JSONClass acc_data = new JSONClass();
        acc_data["acc"] = input_LoginAcc.label.text;
        acc_data["pass"] = input_LoginPass.label.text;

        string retJSONString = acc_data.ToString();
        return retJSONString;
    }

    /// <summary>
    /// The server ID comes from the cached login char info, which BtnCallback_ServerSelected set.
    /// </summary>
    string GNID_GetCharsInfo()
    {
        JSONClass getCharsData = new JSONClass();
        getCharsData["server_id"].AsInt = (ValvaVio_Caches.sLoginCharInfo.serverID);
        return getCharsData.ToJsonString();
    }
    /// <summary>
    /// Uses the saved previous server and falls back to 0 here, not -1.
    /// </summary>
    public string GNID_GetCharsInfo_InMainMenu()
    {
        JSONClass getCharsData = new JSONClass();

        int serverID = PlayerPrefs.GetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), 0);
        getCharsData["server_id"].AsInt = (serverID);
        return getCharsData.ToJsonString();
    }

    public void NCDCallback_Failed_GetCharsInfo_InMainScene()
    {
        this.ShowLoginPanel();
    }    
    string GNID_Register()
    {

        JSONClass register_data = new JSONClass();
        register_data["acc"] = input_RegisterAcc.label.text;
        register_data["pass"] = input_RegisterPass1.label.text;

        return register_data.ToJsonString();
    }

    /// <summary>
    /// Sends the hero index within the default list, not the hero ID.
    /// </summary>
    string GNID_CreateChar()
    {
        JSONClass createChar_data = new JSONClass();
        createChar_data["nick_name"] = input_CharNickName.text;
        createChar_data["server_id"].AsInt = (ValvaVio_Caches.sLoginCharInfo.serverID);
        createChar_data["hero_index"].AsInt = (_heroSelectID);

        return createChar_data.ToJsonString();
    }

    #endregion






    /// <summary>
    /// Stores the array for the select callbacks, then destroys the old buttons. Destroy takes
    /// effect later in the frame, so each button is detached first; that way the layout below sees
    /// only the new buttons.
    /// </summary>
    void ShowSelectCharMenu(CharSelectInfo[] chars)
    {
        _userCharsSelectInfo = chars;
        ShowCharSelectPanel();
        draggablePanel_CharSelect.gameObject.SetActive(true);
        button_CharSelect_CharBase.gameObject.SetActive(true);
        UIButton[] allButtons = draggablePanel_CharSelect.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < allButtons.Length; i++)
        {
            allButtons[i].transform.parent = null;
            GameObject.Destroy(allButtons[i].gameObject);
        }

        int charSelect_CharNum = chars.Length; 
        if (charSelect_CharNum <= 0)
        {
            button_CharSelect_PlayGame.gameObject.SetActive(false);
        }
        else
        {
            button_CharSelect_PlayGame.gameObject.SetActive(true);
        }


        UISprite firstBtn = null;
        // Resets the clip range's x to 0 before the new buttons are placed.
        UnityEngine.Vector4 clipRange = draggablePanel_CharSelect.gameObject.GetComponent<UIPanel>().clipRange;
        clipRange.x = 0;
        draggablePanel_CharSelect.gameObject.GetComponent<UIPanel>().clipRange = clipRange;

        // yTemp starts at 62 + 93 = 155 and drops 62 before each button, so the buttons sit at y =
        // 93, 31, -31, -93 and so on.
        float xpos = 0;
        float yWidth = 62;
        float yTemp = yWidth + yWidth * 1.5f;


        for (int i = 0; i < charSelect_CharNum; i++)
        {

            GameObject charSlectButton = (GameObject)GameObject.Instantiate(button_CharSelect_CharBase.gameObject);
            charSlectButton.transform.parent = stretch_CharSelect.transform;
            charSlectButton.transform.localPosition = new Vector3(0, 0, -1);
            charSlectButton.transform.localScale = new Vector3(1, 1, 1);
            if (i == 0)
            {
                firstBtn = charSlectButton.GetComponentInChildren<UISprite>();
            }
            float positionX = xpos; 
            yTemp -= yWidth;
            charSlectButton.transform.localPosition = new Vector3(positionX, yTemp, 0);
            charSlectButton.name = "" + i;
            UILabel name = charSlectButton.GetComponentInChildren<UILabel>();
            name.text = chars[i].nick_name;

            UIEventListener.Get(charSlectButton).onClick = BtnCallback_CharSelected;
        }

        // Setting the drag scale's y to 0 stops vertical dragging when four or fewer buttons fit.
        // Five or more allow scrolling.
        if (charSelect_CharNum <= 4)
        {
            this.draggablePanel_CharSelect.scale.y = 0;
        }
        else
        {
            this.draggablePanel_CharSelect.scale.y = 1;
        }

        button_CharSelect_CharBase.gameObject.SetActive(false);
        // With characters, index 0 is selected and highlighted, and the model moves to the select
        // position with the first hero loaded. With none, the labels are cleared, the index
        // becomes -1 so Play does nothing, and the model is hidden.
        if (charSelect_CharNum > 0)
        {
            _selectedCharIDX = 0;
            label_CharSelect_CharName.text = chars[0].nick_name;
            mLabel_CharSelect_Level.text = KMulLanguage.sGetText("S_K_LEVEL"  , (chars[0].level + 1).ToString());

            if (firstBtn != null)
            {
                _tempSelectedButton = firstBtn;
                firstBtn.spriteName = "9";
            }
            // Hero SelectMenu part
            mSKHero.SetParent(gameObj_SelectChar_HeroPos.transform);
            mSKHero.SetTransform(Vector3.zero, Vector3.one);
            KCoreManager.sDelayLoadSKHero(this, mSKHero, _userCharsSelectInfo[0].hero_id, _userCharsSelectInfo[0].mWeaponID);

        }
        else
        {


            label_CharSelect_CharName.text = string.Empty;
            mLabel_CharSelect_Level.text = string.Empty;
            _selectedCharIDX = -1;
            mSKHero.SetActive(false);
        }
        draggablePanel_CharSelect.VALVAVIO_Reposition();

    }


    /// <summary>
    /// Needs at least one default hero, because it reads index 0 for the first model load and the
    /// first highlight.
    /// </summary>
    public void ShowCreateCharMenu()
    {

        int hero_id = mDefaultCreateCharID[0].toInt();
        mSKHero.SetParent(gameObj_CreateChar_HeroPos.transform);
        mSKHero.SetTransform(Vector3.zero, Vector3.one);
        KCoreManager.sDelayLoadSKHero(this, mSKHero, hero_id, mDefaultCharDefaultWeapon[0].toInt());
        mSKHero.SetParent(gameObj_CreateChar_HeroPos.transform);
        mSKHero.SetTransform(Vector3.zero, Vector3.one);
        mIsHeroLoad = true;

        // Hero SelectMenu part
        ShowCreateCharPanel();
        draggablePanel_HeroList.gameObject.SetActive(true);
        button_HeroSelectBase.gameObject.SetActive(true);

        int hero_cnt = mDefaultCreateCharID.Count;

        UISprite firstBtn = null;
        draggablePanel_HeroList.ResetPosition();
        // Removes the previous hero buttons before cloning new ones from button_HeroSelectBase.
        UIButton[] allButtons = draggablePanel_HeroList.GetComponentsInChildren<UIButton>();
        for (int i = 0;
            i < allButtons.Length;
            i++)
        {
            GameObject.Destroy(allButtons[i].gameObject);
        }


        float xpos =120;
        float xWidth = 140;
        float yTemp = -40;
        float yWidth = -(xpos + xpos * 0.5f + 10);

        for (int i = 0;
            i < hero_cnt;
            i++)
        {

            GameObject charSlectButton = (GameObject)GameObject.Instantiate(button_HeroSelectBase.gameObject);
            charSlectButton.transform.parent = stretch_HeroSelect.transform;
            charSlectButton.transform.localPosition = new Vector3(0, 0, 0);
            charSlectButton.transform.localScale = new Vector3(1, 1, 1);
            charSlectButton.name = "" + i;

            if (i == 0)
            {
                firstBtn = charSlectButton.GetComponentInChildren<UISprite>();
            }

            float positionX = -xWidth;

            if (i % 2 == 0)
            {
                positionX += xWidth;
                if (i != 0)
                {
                                        yWidth+=  xpos  ;
                }
            }

            // Each button shows the inventory name and icon of the hero ID at index i.
            int heroID = mDefaultCreateCharID[i].toInt();

            string hero_name = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.HERO, heroID);
            UILabel name = charSlectButton.GetComponentInChildren<UILabel>();
            if (name != null)
            {
                name.text = hero_name;
            }




            charSlectButton.GetComponentInChildren<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, heroID, 100, false);

            UIEventListener.Get(charSlectButton).onClick = BtnCallback_HeroSelected;
        }

        // The buttons' final layout comes from the UIGrid: it repositions now and is flagged to
        // reposition again.
        UIGrid gridSort = draggablePanel_HeroList.GetComponentInChildren<UIGrid>();
        gridSort.Reposition();
        gridSort.repositionNow = true;
        // Highlights the first hero and shows its description and type. _heroSelectID is reset to
        // 0, so creating without a click uses the first hero.
        if (firstBtn != null)
        {
            _tempSelectedButton = firstBtn;
            firstBtn.spriteName = "26";
            hero_id = mDefaultCreateCharID[0].toInt();
            mLabel_CreateChar_CharDetail.text = KMulLanguage.sGetHeroDesc(hero_id);
            string chartype = KGameDefine.HeroDescCN[KGameData.sJSData_HeroData[hero_id]["desc"].toInt()];
            mLabel_CreateChar_CharType.text = chartype;
        }
        _heroSelectID = 0;



        button_HeroSelectBase.gameObject.SetActive(false);
        // Prefills a random nickname, then refreshes the label's panel so the new text is drawn.
        input_CharNickName.text = GetRandomName();
        draggablePanel_HeroList.VALVAVIO_Reposition();
        input_CharNickName.label.panel.Refresh();

    }





    #region Server List Menu
    /// <summary>
    /// Rebuilds the server list from mServersInfo, creating buttons from the last entry to the
    /// first. HIDE servers are skipped unless the account is white-listed. With a recent server,
    /// the recommend button is named with its ID and uses the same select handler. An extra copy of
    /// that server's button is also placed apart from the list, unless the server is unknown or
    /// hidden.
    /// </summary>
    public void ShowServerSelectMenu()
    {
        myPanel_Login.SetActive(false);
        myPanel_Register.SetActive(false);
        ShowServerListPanel();
        draggablePanel_ServerList.gameObject.SetActive(true);
        button_ServerBase.gameObject.SetActive(true);

        draggablePanel_ServerList.ResetPosition();

        UIButton[] allButtons = draggablePanel_ServerList.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < allButtons.Length; i++)
        {
            allButtons[i].gameObject.transform.parent = null;
            GameObject.Destroy(allButtons[i].gameObject);
        }
        if( _mRecentLoginServerObj != null )
        {
            _mRecentLoginServerObj.transform.parent = null;
            GameObject.Destroy(_mRecentLoginServerObj);
        }
        _mRecentLoginServerObj = null;

        bool isWhiteList = KCoreManager.inst.CheckWhiteAcc();
        for (int i = mServersInfo.Count - 1; i >= 0; i--)
        {
            if (!isWhiteList && mServersInfo[i].mStatus == ServerStatus.HIDE)
                continue;
            CreateServerButton(mServersInfo[i],stretch_ServerList.transform);
        }

        this.stretch_ServerList.GetComponentInChildren<UIGrid>().repositionNow = true;
        draggablePanel_ServerList.VALVAVIO_Reposition();
        if (_recentLoginServerID == -1)
        {
            mButton_Server_RecommandLogin.gameObject.SetActive(false);
        }
        else
        {
            mButton_Server_RecommandLogin.gameObject.SetActive(true);

            mButton_Server_RecommandLogin.gameObject.name = "" + _recentLoginServerID;
            UIEventListener.Get(mButton_Server_RecommandLogin.gameObject).onClick = BtnCallback_ServerSelected;
            ServerInfo recentServer = FindServerInfo(_recentLoginServerID);
            if (recentServer != null && recentServer.mStatus != ServerStatus.HIDE)
            {
                _mRecentLoginServerObj = CreateServerButton(recentServer, draggablePanel_ServerList.transform.parent);
                _mRecentLoginServerObj.transform.localPosition = KUtil.sResetVector(_mRecentLoginServerObj.transform.localPosition, 0, 185);
            }

        }
        button_ServerBase.gameObject.SetActive(false);

    }

    /// <summary>
    /// The status enum is cast to an index into six sprite names, so a status value must be 0 to 5.
    /// The button name and the shown ID are mServerID_InDB - 1. For example, DB ID 8 named X gives
    /// the NGUI label "[bbbbbb][7][-]X", with the ID in grey. The character count comes from
    /// mUserCharInServer and is hidden when it is 0.
    /// </summary>
    private GameObject CreateServerButton(ServerInfo serverInfo, Transform parentTrans)
    {
        int serverID = serverInfo.mServerID_InDB - 1;

        string[] spriteIDArr = {    "43",
                                    "29",
                                    "27",
                                    "22",
                                    "43",
                                    "27"
                                   };
        GameObject serverSlectButton = (GameObject)GameObject.Instantiate(button_ServerBase.gameObject);
        Transform trans = serverSlectButton.transform;
        trans.parent = parentTrans;
        string spriteID = spriteIDArr[(int)serverInfo.mStatus];
        trans.FindChild("StatusFlag").GetComponent<UISprite>().spriteName = spriteID;
        trans.localScale = new Vector3(1, 1, 1);
        serverSlectButton.name = "" + serverID;

        int char_num = 0;

        for (int i = 0; i < mUserCharInServer.Count; ++i)
        {
            if( serverID == mUserCharInServer[i].mServerID )
            {
                char_num = mUserCharInServer[i].mCharNum;
                break;
            }
        }

        UILabel num = trans.FindChild("NumLabel").GetComponent<UILabel>();

        if (char_num == 0)
        {
            num.enabled = false;
        }
        else
        {
            num.enabled = true;
            num.text = "" + char_num;
        }

        UILabel name = trans.FindChild("Label").GetComponent<UILabel>();
        name.text = "[bbbbbb][" + serverID + "][-]" + serverInfo.mName;

        UIEventListener.Get(serverSlectButton).onClick = BtnCallback_ServerSelected;
        return serverSlectButton;

    }
    #endregion




    //================ Relogin模式，自動上次登入狀態 =========================
    void LoadLoginLocalSaveData()
    {

        //================ Relogin模式，自動上次登入狀態 =========================
        KCoreManager.GetInst().mLogin_Acc = string.Empty;
        KCoreManager.GetInst().mLogin_Pass = string.Empty;

        // Loads the saved account and password, or empty strings when none exist, into
        // KCoreManager and the login inputs.
        KCoreManager.GetInst().mLogin_Acc = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), string.Empty);
        KCoreManager.GetInst().mLogin_Pass = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), string.Empty);
        input_LoginAcc.text = KCoreManager.GetInst().mLogin_Acc;
        input_LoginPass.text = KCoreManager.GetInst().mLogin_Pass;

    }
    /// <summary>
    /// Replaces the static list each time. An entry is kept only when its hideForTS is 0.
    /// </summary>
    private void GetServersInfo(LitJson.JsonData jsonData)
    {
        LitJson.JsonData serversInfo = jsonData["servers_info"];
        mServersInfo.Clear();

        for (int i = 0; i < serversInfo.Count; i++)
        {
            ServerInfo serverData = new ServerInfo();
            serverData.Init(serversInfo[i]);
            if (serverData.hideForTS == 0)
                mServersInfo.Add(serverData);
        }
    }



    /// <summary>
    /// Polls only while a create-char hero load is pending, and stops once mSKHero reports that the
    /// load is finished.
    /// </summary>
    void Update()
    {


        if (mIsHeroLoad)
        {
            if (mSKHero.IsLoadFinish() == true)
            {
                mIsHeroLoad = false;
            }


        }

    }


    /// <summary>
    /// Stores the token and sends the SDK login. The failure callback resends with the same token,
    /// and this code sets no retry count or delay.
    /// </summary>
    public void SDKTokenLogin(string token)
    {
        mSDKToken = token;
        this.connectPanel.Connect(NetAction.THIRD_SDK_LOGIN, GNID_THIRD_SDK_LOGIN, NCDCallback_ThirdSDKLogin, NCDCallback_ThirdSDKLoginFailed);

    }


    /// <summary>
    /// Sends the token with the saved previous server and char IDs. Each ID is -1 when it was never
    /// saved or was cleared by a back button.
    /// </summary>
    string GNID_THIRD_SDK_LOGIN()
    {

        JSONClass KData = new JSONClass();
        KData["token"] = mSDKToken;

        int prev_server_id = PlayerPrefs.GetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), -1);
        int prev_char_id = PlayerPrefs.GetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_CHAR_ID), -1);




        KData["prev_server_id"].AsInt = prev_server_id;
        KData["prev_char_id"].AsInt = prev_char_id;
        return KData.ToJsonString();
    }


    /// <summary>
    /// Fills the inputs with fixed strings first, because the later paths save the input texts. A
    /// reply with _is_create_acc takes the quick-register path. A reply with char_uid logs in
    /// straight to the main scene. Any other reply is handled as a normal login.
    /// </summary>
    void NCDCallback_ThirdSDKLogin(LitJson.JsonData data)
    {

        input_LoginAcc.text = "thrid_sdk_acc";
        input_LoginPass.text = "thrid_sdk_pass";
        string key = "_is_create_acc";
        // quick register
        if (data.Contains(key))
        {
            this.DoQuickRegisterInit(data);
            this.ShowServerSelectMenu();
            return;
        }

        key = "char_uid";
        if (data.Contains(key))
        {
            this.AutoLoginProc(data[key].toLong(), data);
            return;
            
        }

        this.NCDCallback_Login(data);


    }

    void NCDCallback_ThirdSDKLoginFailed()
    {
        this.SDKTokenLogin(mSDKToken);
    }

    /// <summary>
    /// An SDK account system takes over entirely. Otherwise sNotAutoLogin forces the manual panel
    /// once. Auto-login runs only when the saved account and password are non-empty and the saved
    /// server and char are not -1. It hides the black background and asks the server whether that
    /// character exists.
    /// </summary>
    public void OpenLoginPanel()
    {

        if (KCoreManager.GetInst().thridSDK.HaveAccountSys())
        {
            KCoreManager.GetInst().thridSDK.OpenLoginMenu(this);
            return;
        }
        if (KLoginManager.sNotAutoLogin)
        {
            this.ShowLoginPanel();
            mBGBlackObj.gameObject.SetActive(true);
            sNotAutoLogin = false;
        }
        else
        {
            string local_acc = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), string.Empty);
            string local_pass = PlayerPrefs.GetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), string.Empty);
            int local_serverID = PlayerPrefs.GetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), -1);
            int local_charID = PlayerPrefs.GetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_CHAR_ID), -1);

            if (string.IsNullOrEmpty(local_acc) || string.IsNullOrEmpty(local_pass) || local_serverID == -1 || local_charID == -1)
            {
                this.ShowLoginPanel();
                mBGBlackObj.gameObject.SetActive(true);
            }
            else
            {
                mBGBlackObj.gameObject.SetActive(false);

                this.mAutoLoginAcc = local_acc;
                this.mAutoLoginPass = local_pass;
                this.mAutoLoginServerID = local_serverID;
                this.mAutoLoginCharID = local_charID;

                this.connectPanel.Connect(NetAction.CHECK_USER_CHAR_EXIST, this.GNID_HECK_USER_CHAR_EXIST, this.NCDCallback_CHECK_USER_CHAR_EXIST, this.NCDCallback_Failed_HECK_USER_CHAR_EXIST);
            }
        }
    }

    /// <summary>
    /// Sends the saved server, char, account and password that OpenLoginPanel copied into the
    /// auto-login fields.
    /// </summary>
    string GNID_HECK_USER_CHAR_EXIST()
    {
        JSONClass getCharsData = new JSONClass();
        getCharsData["server_id"].AsInt = (this.mAutoLoginServerID);
        getCharsData["char_id"].AsInt = (this.mAutoLoginCharID);
        getCharsData["acc"] = this.mAutoLoginAcc;
        getCharsData["pass"] = this.mAutoLoginPass;

        return getCharsData.ToJsonString();
    }

    /// <summary>
    /// A char_uid above 0 means the saved character exists, so play starts at once. Otherwise the
    /// manual login panel opens.
    /// </summary>
    void NCDCallback_CHECK_USER_CHAR_EXIST(LitJson.JsonData jsonData)
    {
        long char_uid = jsonData["char_uid"].toLong();
        if (char_uid > 0)
        {
            this.AutoLoginProc(char_uid, jsonData);
        }
        else
        {
            this.ShowLoginPanel();
        }
    }

    /// <summary>
    /// Copies the optional random_acc_flag and hands the reply to KCoreManager. It then decodes
    /// char_uid into the cached login char info and loads the main scene with a loader that records
    /// the login server.
    /// </summary>
    void AutoLoginProc(long char_uid , LitJson.JsonData jsonData)
    {
        string random_key = "random_acc_flag";
        if (jsonData.Contains(random_key))
        {
            KCoreManager.GetInst().mRandomAccFlag = jsonData[random_key].toInt();
        }

        KCoreManager.GetInst().InitLoginJsonData(jsonData);

        ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(char_uid);
        KNetLoader_ToMainScene net_play_server = new KNetLoader_ToMainScene();
        net_play_server.mRecordLoginServer = true;//play in battle record last login server to visit later
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, net_play_server);
    }

    void NCDCallback_Failed_HECK_USER_CHAR_EXIST()
    {
        this.ShowLoginPanel();
    }

    private bool mulLanguage_Inited_LoginPanel = false;
    /// <summary>
    /// Each Show*Panel method activates its panel first. GameObject.Find only finds active objects,
    /// and it runs on the first call only. The label array and the key array are paired by
    /// position, so their order must match.
    /// </summary>
    public void ShowLoginPanel()
    {
        myPanel_Login.SetActive(true);

        if (!mulLanguage_Inited_LoginPanel)
        {
            Transform panelTrans = GameObject.Find("Panel_Login").transform.FindChild("CenterAnchor").FindChild("Offset");

            UILabel[] comp = { button_Login.GetComponentInChildren<UILabel>(),
                               button_LoginToRegisterMenu.GetComponentInChildren<UILabel>(),
                               button_QuickRegister.GetComponentInChildren<UILabel>(),

                             panelTrans.FindChild("Label_Hint_Acc").GetComponent<UILabel>(),
                             panelTrans.FindChild("Label_Hint_Pass").GetComponent<UILabel>()  };

            string[] names = { "S_LOGIN",
                               "S_REG",
                               "S_QUICK_REG",

                         "S_ACC", "S_PASS"};
            KMulLanguage.sSetLabelText(comp, names);
            mulLanguage_Inited_LoginPanel = true;
        }
    }

    private bool mulLanguage_Inited_RegisterPanel = false;
    public void ShowRegisterPanel()
    {
        myPanel_Register.SetActive(true);

        if (!mulLanguage_Inited_RegisterPanel)
        {
            Transform panelTrans = GameObject.Find("Panel_Register").transform.FindChild("CenterAnchor").FindChild("Offset");

            UILabel[] comp = { panelTrans.FindChild("Button_Back").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Button_Register").GetComponentInChildren<UILabel>(),
                               
                               

                         panelTrans.FindChild("Label_Hint_Acc").GetComponent<UILabel>(),
                         panelTrans.FindChild("Label_Hint_Confirm_Pass").GetComponent<UILabel>(),
                         panelTrans.FindChild("Label_Hint_Pass").GetComponent<UILabel>()};

            string[] names = { 
                               "S_BACK",
                               "S_REG","S_ACC", "S_PASS_CONFIRM","S_PASS"};
            KMulLanguage.sSetLabelText(comp, names);
            mulLanguage_Inited_RegisterPanel = true;
        }
    }
    private bool mulLanguage_Inited_ServerListPanel = false;
    void ShowServerListPanel()
    {
        myPanel_ServerSelect.SetActive(true);
        if (!mulLanguage_Inited_ServerListPanel)
        {
            Transform panelTrans = GameObject.Find("Panel_ServerList").transform.FindChild("CenterAnchor").FindChild("Offset").FindChild("Layer_1");
            UILabel[] comp = { panelTrans.FindChild("Label_Recent_Server").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Label_ServerList").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Button_RecomanndLogin").GetComponentInChildren<UILabel>()
                               };

            string[] names = {  "S_RECENT_LOGIN",
                                "S_SERVER_LIST",

                         "S_CONFIRM",
                        };
            KMulLanguage.sSetLabelText(comp, names);
            mulLanguage_Inited_ServerListPanel = true;
        }
    }
    private bool mulLanguage_Inited_CharSelectPanel = false;
    void ShowCharSelectPanel()
    {
        myPanel_CharSelect.SetActive(true);
        if (!mulLanguage_Inited_CharSelectPanel)
        {
            Transform panelTrans = GameObject.Find("Panel_CharSelect").transform.FindChild("CenterAnchor").FindChild("Offset");

            UILabel[] comp = { panelTrans.FindChild("CharSelectPanel").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Button_PlayGame2").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Button_ToServerList2").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Button_ToCreateChar2").GetComponentInChildren<UILabel>()
                               
                       
            };

            string[] names = {  "S_CHAR_LIST",
                                "S_START_GAME",
                         "S_SERVER",
                         "S_CREATE_CHAR",
                        
            };
            KMulLanguage.sSetLabelText(comp, names);
            mulLanguage_Inited_CharSelectPanel = true;
        }
    }

    private bool mulLanguage_Inited_CreateCharPanel = false;
    void ShowCreateCharPanel()
    {
        myPanel_CreateChar.gameObject.SetActive(true);

        if (!mulLanguage_Inited_CreateCharPanel)
        {

            Transform panelTrans = GameObject.Find("Panel_CreateChar").transform.FindChild("CenterAnchor").FindChild("Offset");

            UILabel[] comp = { panelTrans.FindChild("Title").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("label_Char_Title").GetComponent<UILabel>(),
                               panelTrans.FindChild("Button_Create").GetComponentInChildren<UILabel>(),
                               panelTrans.FindChild("Button_Back").GetComponentInChildren<UILabel>()};

            string[] names = {   "S_CREATE_CHAR",
                                 "S_CHAR_LIST",
                         "S_CREATE_CHAR_C",
                               "S_BACK"};
            KMulLanguage.sSetLabelText(comp, names);
            mulLanguage_Inited_CreateCharPanel = true;
        }
    }

    /// <summary>
    /// Keeps at most six characters, the upper bound of the nickname rule. For example, "abcdefgh"
    /// becomes "abcdef".
    /// </summary>
    public void OnSubmit(string obj)
    {
        int maxLength = 6;
        if (obj.Length > maxLength)
        {
            obj = obj.Substring(0, maxLength);
        }

        input_CharNickName.text = obj;
    }
}
