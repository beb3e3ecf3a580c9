/*
 * Checks and downloads resources before login as a state machine. Assigning the state property
 * resets the delay timer and starts that state's request; a WWW coroutine stores the reply in
 * _sysObj and raises mConnectOverFlag, and Update then reads the reply and picks the next state or
 * shows a retry dialog. The order is GetServerAddr, CheckProgramVersion, DownloadNetVersionCtrl,
 * then CheckFiles per listed file with DownloadResFile for any file not matched locally, then
 * Success and LoadCommData, which opens the login panel. Requests unanswered after 20 seconds
 * count as failed. If sInitPanel isn't CHECK_RES, only login data is loaded.
 */
using UnityEngine;
using UIExtensions;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;

public class KResCheckManager : MonoBehaviour
{
	
	public enum State
	{
		Nothing,
		GetServerAddr,
		CheckProgramVersion,
		DownloadNetVersionCtrl,
		DownloadResFile,
		CheckFiles,
		GenerateLocal_Version_Ctrl,
		Success,
		LoadCommData,
		NOT_CHECK_RES
	};
	

    /// <summary>
    /// Seconds Update waits, counted in _delayTime, before acting in CheckFiles, DownloadResFile,
    /// Success and LoadCommData.
    /// </summary>
    public const float CHECK_FILE_DELAY = 0.01f;
    public const float DOWNLOAD_FILE_DELAY = 0.1f;
    public const float CHECK_FILE_SUCCESS_DELAY = 0.1f;
    public const float LOAD_COMM_DATA_DELAY = 0.1f;

    public static string sDebugLoadCommStr = "hehe";
	
    int mTempCnt = 0;

    public UILabel label_Hint;
    public KLoginManager loginManager;
    public UISprite mSpriteLoadBarFill;
    /// <summary>
    /// Set to 1 on entering each request state and set to 0 only by a coroutine that got a reply,
    /// so no network or a timeout reads as failure.
    /// </summary>
    int mConnectErrorCode = 1;		// 0 OK ; 1 Err


    /// <summary>
    /// Second comma field of the program version reply; copied into KCoreManager.mResVersion once
    /// all files are checked.
    /// </summary>
    private string mNet_res_version = "0.0.0";
    /// <summary>
    /// Arms the timeout monitor in Update; set by each StartDownLoadFile or StartConnectURL call
    /// and cleared when the result is processed or the 20 seconds pass.
    /// </summary>
    bool mIsStartConnect = false;
    /// <summary>
    /// Seconds since the current request started; reset to 0 with every new request.
    /// </summary>
    float mConnectTime = 0;
    /// <summary>
    /// Raised once per finished or timed-out request; Update clears it as it handles the result, so
    /// each result is handled once.
    /// </summary>
    bool mConnectOverFlag = false;
    State _state;
    /// <summary>
    /// Every assignment, even to the current value, resets _delayTime to 0 and runs the entry
    /// action of the new state. CheckFiles assigns itself again to restart the delay for the next
    /// file.
    /// </summary>
    State state
    {
        get { return _state; }
        set
        {
            _delayTime = 0;
            _state = value;
            switch (_state)
            {
                // Request states clear the bar, the previous reply and the flags before starting,
                // so a retry begins with no leftover reply or success code.
                case State.GetServerAddr:
                    mSpriteLoadBarFill.fillAmount = 0;
                    ResetLoadBar();
                    _sysObj = null;
                    mConnectOverFlag = false;
                    mConnectErrorCode = 1;
                    // Sends the program version so the server can answer with the address pair
                    // parsed in Update.
                    StartConnectURL("get_addr.jsp", "p_version=" + KCoreManager.GetInst().mProgramVersion);
                    label_Hint.text = KMulLanguage.sGetText("S_CHECK_PROGRAM_VERSION");
                    break;
                case State.CheckProgramVersion:
                    mSpriteLoadBarFill.fillAmount = 0;
                    ResetLoadBar();
                    _sysObj = null;
                    mConnectOverFlag = false;
                    mConnectErrorCode = 1;
                    // True fetches the file from the download root instead of the platform folder.
                    StartDownLoadFile("net_program_version.txt", true);
                    label_Hint.text = KMulLanguage.sGetText("S_CHECK_PROGRAM_VERSION");
                    break;
                case State.Success:
                    label_Hint.text = KMulLanguage.sGetText("S_INIT_PROGRAM_DATA");
                    break;
                case State.LoadCommData:
                    label_Hint.text = KMulLanguage.sGetText("S_INIT_PROGRAM_DATA");
                    break;
                case State.CheckFiles:
                    SetLabelCurFile(KMulLanguage.sGetText("S_VERIFY_DATA"));
                    break;
                case State.DownloadNetVersionCtrl:
                    mTempCnt = 0;
                    mSpriteLoadBarFill.fillAmount = 0;
                    ResetLoadBar();
                    _sysObj = null;
                    mConnectOverFlag = false;
                    mConnectErrorCode = 1;
                    StartDownLoadFile("net_version_ctrl.txt");
                    break;
                // Entering DownloadResFile starts no request; Update starts it after
                // DOWNLOAD_FILE_DELAY.
                case State.DownloadResFile:
                    _sysObj = null;
                    mConnectOverFlag = false;
                    mConnectErrorCode = 1;
                    SetLabelCurFile(KMulLanguage.sGetText("S_LOADING_FILE"));
                    break;
                // Skips every check and only loads the name and filter data; Update waits for
                // mIsLoginDataLoadSuccess.
                case State.NOT_CHECK_RES:
                    label_Hint.text = KMulLanguage.sGetText("S_LOADING");
                    StartCoroutine(LoadLoginData());
                    break;
            }
        }
    }

    /// <summary>
    /// Device data is uploaded at most once per run, guarded by the static sUploadedDevice.
    /// </summary>
    void Start()
    {
        KCoreManager.GetInst();	//init Core Manager
        //add device upload
        if (!sUploadedDevice)
        {
            sUploadedDevice = true;
            StartCoroutine(KCoreManager.sDeviceAndPlatformUpload());
        }

        if (KLoginManager.sInitPanel == KLoginManager.InitPanel.CHECK_RES)
        {
            label_Hint.text = KMulLanguage.sGetText("S_CHECK_PROGRAM_UPDATE");
            state = State.GetServerAddr;
        }
        else
        {
            state = State.NOT_CHECK_RES;
        }
    }

    void StartDownLoadFile(string file)
    {
        StartDownLoadFile(file, false);
    }


    /// <summary>
    /// notRes true drops the platform folder from the path; see E_DownloadFile.
    /// </summary>
    void StartDownLoadFile(string file, bool notRes)
    {
        // Clearing mIsWWWLoadOver tells the timeout monitor this request has not answered yet.
        mConnectTime = 0;
        mIsStartConnect = true;
        mIsWWWLoadOver = false;
        StartCoroutine(E_DownloadFile(file, notRes));
    }

    void StartConnectURL(string file, string param)
    {
        mConnectTime = 0;
        mIsStartConnect = true;
        mIsWWWLoadOver = false;
        StartCoroutine(E_ConnectURL(file, param));
    }


    /// <summary>
    /// With no network only the error code is set. Otherwise it builds the query from param and the
    /// current timestamp, e.g. param "p_version=V" and timestamp T give "?p_version=V&amp;_d=T",
    /// stores the trimmed reply text in _sysObj and sets code 0. It ends by raising
    /// mConnectOverFlag unless the timeout monitor stopped it first.
    /// </summary>
    IEnumerator E_ConnectURL(string file, string param)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            mConnectErrorCode = 1;
        }
        else
        {
            string nowTS = (KDateUtil.sGetNowTimestamp()).ToString();
            // An empty param gets a placeholder key so the query still has a key before "&_d=".
            if (string.IsNullOrEmpty(param))
            {
                param = "_nil_data=1";
            }
            string plusStr = "?" + param + "&_d=" + nowTS;

            string urlPath = KPlatformConfig.SERVER_ADDRESS + "/" + file + plusStr;
            Debug.Log("<<<<<<<<>>>>>>>>>>>>> connect URL:" + urlPath);
            WWW www = new WWW(urlPath);
            yield return www;
            // Set right after the reply arrives, so the timeout monitor leaves an answered request
            // alone.
            mIsWWWLoadOver = true;

            if (www.error != null)
            {
                mConnectErrorCode = 1;
                Debug.LogError("Connect URL err:" + file + "," + www.error + ",name:" + urlPath);
            }
            else
            {
                string rtvData = www.text;
                rtvData = rtvData.Trim();

                _sysObj = rtvData;

                mConnectErrorCode = 0;
            }
        }


        mConnectOverFlag = true;
    }




    /// <summary>
    /// Builds the path as download root, "/android/", file and a timestamp query, or root, "/" and
    /// file when noRes is true. The reply is stored according to the state at finish time, and like
    /// E_ConnectURL it ends by raising mConnectOverFlag.
    /// </summary>
    IEnumerator E_DownloadFile(string file, bool noRes)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            mConnectErrorCode = 1;
        }
        else
        {
            string nowTS = "?_t=" + (KDateUtil.sGetNowTimestamp()).ToString();

            string platformPath = "android";

            string downloadPath = KPlatformConfig.SERVER_DOWNLOAD_FILE + "/" + platformPath + "/" + file + nowTS;
            if (noRes)
            {
                downloadPath = KPlatformConfig.SERVER_DOWNLOAD_FILE + "/" + file + nowTS;
            }

            Debug.Log("[ DownloadPath : " + downloadPath);

            WWW www = new WWW(downloadPath);
            yield return www;
            mIsWWWLoadOver = true;
            if (www.error != null)
            {
                mConnectErrorCode = 1;
                Debug.LogError("Download file err:" + file + "," + www.error + ",name:" + downloadPath);
            }
            else
            {
                // Resource files are kept as bytes because Update writes them to disk and hashes
                // them; the other replies are parsed as text.
                switch (state)
                {
                    case State.DownloadNetVersionCtrl:
                        _sysObj = www.text;
                        break;
                    case State.DownloadResFile:
                        _sysObj = www.bytes;
                        break;
                    case State.CheckProgramVersion:
                        _sysObj = www.text;
                        break;
                }
                mConnectErrorCode = 0;
            }
        }

        mConnectOverFlag = true;

    }


    /// <summary>
    /// The Retry_ methods are dialog callbacks; reassigning the state reruns its entry action and
    /// so sends the request again.
    /// </summary>
    void Retry_DownloadNetVersionCtrl()
    {
        state = State.DownloadNetVersionCtrl;
    }

    void Retry_DownloadFile()
    {
        state = State.DownloadResFile;
    }

    void Retry_CheckProgramVersion()
    {
        state = State.CheckProgramVersion;
    }

    void Retry_GetServerAddr()
    {
        state = State.GetServerAddr;
    }

    void QuitApplication()
    {
        Debug.Log("Quit Game!");
        Application.Quit();
    }




    /// <summary>
    /// login scene
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadLoginData()
    {
        // Waits for the random name data before raising mIsLoginDataLoadSuccess, which Update
        // polls in NOT_CHECK_RES and LoadCommData.
        yield return StartCoroutine(LoadRandomNameData());

        mIsLoginDataLoadSuccess = true;
    }


    /// <summary>
    /// Loads three asset bundles in turn, each holding a TextAsset of the same name whose
    /// comma-separated text becomes a name array on loginManager. The dirty word filter text then
    /// comes from Resources. Version 0 is passed to LoadFromCacheOrDownload for every bundle.
    /// </summary>
    IEnumerator LoadRandomNameData()
    {
        int wwwResLoadVersion = 0;

        WWW www = null;
        string path = KCoreManager.GetInst().GetAssetLoadPathForWWW("MiscData/char_surname.ab");
        www = WWW.LoadFromCacheOrDownload(path, wwwResLoadVersion);
        yield return www;

        string name = "char_surname";
        string context = ((TextAsset)www.assetBundle.Load(name)).text;
        loginManager.mRandom_Name_Surname = context.Split(',');
        // Unload(false) frees the bundle but keeps assets already loaded from it; the text was
        // already split.
        www.assetBundle.Unload(false);
        www = null;



        path = KCoreManager.GetInst().GetAssetLoadPathForWWW("MiscData/char_name_part1.ab");
        www = WWW.LoadFromCacheOrDownload(path, wwwResLoadVersion);
        yield return www;

        name = "char_name_part1";
        context = ((TextAsset)www.assetBundle.Load(name)).text;
        loginManager.mRandom_Name_Part1 = context.Split(',');
        www.assetBundle.Unload(false);
        www = null;


        path = KCoreManager.GetInst().GetAssetLoadPathForWWW("MiscData/char_name_part2.ab");
        www = WWW.LoadFromCacheOrDownload(path, wwwResLoadVersion);
        yield return www;

        name = "char_name_part2";
        context = ((TextAsset)www.assetBundle.Load(name)).text;
        loginManager.mRandom_Name_part2 = context.Split(',');
        www.assetBundle.Unload(false);
        www = null;


        TextAsset txt = Resources.Load("dirty_word_filter") as TextAsset;
        loginManager.mDirtyWordRegex = txt.text;
    }


    private bool mIsWWWLoadOver = false;
    private bool mIsLoginDataLoadSuccess = false;

    /// <summary>
    /// Each frame runs the per-state work first, then the timeout monitor, then the handling of a
    /// finished request, so a timeout raised this frame is handled in the same frame.
    /// </summary>
    void Update()
    {
        switch (state)
        {
            case State.NOT_CHECK_RES:

                // The hero object is made once, hidden and on the "GameUI" layer, before the next
                // panel needs it.
                if (loginManager.mSKHero == null)
                {
                    loginManager.mSKHero = new SKHeroObjBase(loginManager, 0, -1);
                    loginManager.mSKHero.SetLayer("GameUI");
                    loginManager.mSKHero.SetActive(false);
                }


                // Once login data is loaded, opens what sInitPanel asks for, destroys the check
                // panel and this object, and resets sInitPanel to CHECK_RES so the next entry runs
                // the full check.
                if (mIsLoginDataLoadSuccess)
                {
                    switch (KLoginManager.sInitPanel)
                    {
                        case KLoginManager.InitPanel.LOGIN:

                            //Check Has Accunt Sys
                            bool findAccSys = false;
                            // When the third-party SDK has its own account system, its account
                            // switch takes the place of the login panel.
                            if (KCoreManager.GetInst().thridSDK.HaveAccountSys())
                            {
                                KCoreManager.GetInst().thridSDK.SwitchAccount();
                                findAccSys = true;
                            }

                            if (!findAccSys)
                            {
                                loginManager.ShowLoginPanel();
                            }
                            break;

                        // SELECT_CHAR and CREATE_CHAR both fetch character info with the same
                        // callbacks.
                        case KLoginManager.InitPanel.SELECT_CHAR:
                            loginManager.connectPanel.Connect(NetAction.GET_CHARS_INFO, loginManager.GNID_GetCharsInfo_InMainMenu, loginManager.NCDCallback_GetCharsInfo, loginManager.NCDCallback_Failed_GetCharsInfo_InMainScene);
                            break;

                        case KLoginManager.InitPanel.CREATE_CHAR:
                            loginManager.connectPanel.Connect(NetAction.GET_CHARS_INFO, loginManager.GNID_GetCharsInfo_InMainMenu, loginManager.NCDCallback_GetCharsInfo, loginManager.NCDCallback_Failed_GetCharsInfo_InMainScene);
                            break;
                    }

                    loginManager.mBGBlackObj.gameObject.SetActive(true);
                    Destroy(loginManager.myPanel_CheckFile);
                    Destroy(gameObject);
                    KLoginManager.sInitPanel = KLoginManager.InitPanel.CHECK_RES;
                }

                break;




            case State.LoadCommData:
                // Maps loader progress onto the last part of the bar: if GetLoadPercent returns
                // 50, 50 × 0.03 / 10 = 0.15 and the bar shows 0.87; at 100 it would be 1.02,
                // clamped to 1.
                float comm_progress = KLoadManager._s_GlobalDataLoader.GetLoadPercent() * 0.03f / 10f;
                mSpriteLoadBarFill.fillAmount = 0.72f + comm_progress;

                if (mSpriteLoadBarFill.fillAmount > 1f)
                {
                    mSpriteLoadBarFill.fillAmount = 1f;
                }

                ResetLoadBar();


                if (KLoadManager._s_GlobalDataLoader.IsFinished() && mIsLoginDataLoadSuccess)
                {
                    if (loginManager.mSKHero == null)
                    {
                        loginManager.mSKHero = new SKHeroObjBase(loginManager, 0, -1);
                        loginManager.mSKHero.SetLayer("GameUI");
                        loginManager.mSKHero.SetActive(false);
                    }

                    // _delayTime becomes -1 once the delay passes, so destroying this object and
                    // opening the login panel run only once.
                    if (_delayTime != -1)
                    {
                        _delayTime += Time.deltaTime;
                    }

                    if (_delayTime != -1 && _delayTime >= LOAD_COMM_DATA_DELAY)
                    {
                        _delayTime = -1;

                        Destroy(loginManager.myPanel_CheckFile);
                        Destroy(gameObject);
                        loginManager.OpenLoginPanel();
                    }
                }

                break;

            case State.Success:
                #region Update Local Version_Ctrl
                // After CHECK_FILE_SUCCESS_DELAY, hands the names and load flags of the local
                // entries to the core manager, stores the resource version, drops the lists and
                // starts the global data and login data loads before moving to LoadCommData.
                if (_delayTime != -1)
                {
                    _delayTime += Time.deltaTime;
                }

                if (_delayTime != -1 && _delayTime >= CHECK_FILE_SUCCESS_DELAY)
                {
                    _delayTime = -1;

                    //Update Core Data
                    int versionCnt = _localVersionData.Count;
                    string[] localVersionFile = new string[versionCnt];
                    int[] localVersionLoadFlag = new int[versionCnt];

                    for (int i = 0; i < versionCnt; i++)
                    {
                        // Entries are "name,md5,flag"; the third field is parsed as an int, and
                        // entries written by UpdateLocalVersionCtrl always hold 1 there.
                        string[] rtvArray = ((string)_localVersionData[i]).Split(',');
                        localVersionFile[i] = rtvArray[0];
                        localVersionLoadFlag[i] = int.Parse(rtvArray[2]);
                    }

                    KCoreManager.GetInst().InitAssetLoadFlag(localVersionFile, localVersionLoadFlag);


                    //Update Res Version
                    KCoreManager.GetInst().mResVersion = mNet_res_version;


                    _netVersionFile = null;
                    _netVersionMd5 = null;

                    _localVersionData.Clear();
                    _localVersionData = null;
                    System.GC.Collect();//force called GC

                    #region start GlobalDataLoader
                    //Start Load Global Data 
                    KGlobalDataLoader gdLoader = new KGlobalDataLoader();
                    StartCoroutine(gdLoader.StartLoad(null));
                    // Stored in KLoadManager so LoadCommData can poll its progress and completion.
                    KLoadManager._s_GlobalDataLoader = gdLoader;
                    StartCoroutine(LoadLoginData());

                    state = State.LoadCommData;
                    // Set after the state change, whose LoadCommData entry leaves the bar alone;
                    // from the next frame LoadCommData shows 0.72 plus loader progress.
                    mSpriteLoadBarFill.fillAmount = 0.7f;
                    ResetLoadBar();
                    #endregion
                }
                #endregion
                break;


            // After the delay, starts the current file's download once under "/assetbundles/"; -1
            // keeps it from starting again.
            case State.DownloadResFile:
                if (_delayTime != -1)
                {
                    _delayTime += Time.deltaTime;
                }

                if (_delayTime != -1 && _delayTime >= DOWNLOAD_FILE_DELAY)
                {
                    string fileStr = _netVersionFile[_checkFileID];
                    Debug.Log("---------->DownLoad File : " + fileStr);
                    StartDownLoadFile("/assetbundles/" + _netVersionFile[_checkFileID]);
                    _delayTime = -1;
                }
                break;


            // Per file, after CHECK_FILE_DELAY, the bar grows by 60 / N × 0.01 = 0.6 / N, so N
            // checks add 0.6 to the 0.1 set after the control file, reaching 0.7. With N = 30 each
            // file adds 0.02.
            case State.CheckFiles:
                _delayTime += Time.deltaTime;
                if (_delayTime >= CHECK_FILE_DELAY)
                {
                    mSpriteLoadBarFill.fillAmount += 60.0f / _netVersionFile.Length * CHECK_FILE_DELAY;
                    ResetLoadBar();

                    string netFile = _netVersionFile[_checkFileID];
                    string netMD5 = _netVersionMd5[_checkFileID];



                    // Stays true, which sends this file to DownloadResFile, when no local entry
                    // has its name or the first entry with its name has a different MD5.
                    bool isFoundFile = true;
                    for (int localFileIndex = 0; localFileIndex < _localVersionData.Count; localFileIndex++)
                    {
                        string[] rtvArray = ((string)_localVersionData[localFileIndex]).Split(',');
                        // Only the first local entry with a matching name is compared; the loop
                        // stops there either way.
                        if (rtvArray[0].CompareTo(netFile) == 0)
                        {
                            if (rtvArray[1].CompareTo(netMD5) == 0)
                            {
                                //same file
                                isFoundFile = false;

                                _checkFileID++;
                                // After the last file the check moves to Success; otherwise
                                // CheckFiles is reassigned to restart the delay for the next file.
                                if (_checkFileID >= _netVersionMd5.Length)
                                {
                                    state = State.Success;
                                }
                                else
                                {
                                    state = State.CheckFiles;
                                }
                            }
                            break;
                        }
                    }

                    //Not found
                    if (isFoundFile)
                    {
                        state = State.DownloadResFile;
                    }
                }
                break;

        }

        #region Connect TimeOut Monitor
        // If a request has not answered 20 seconds after starting, StopAllCoroutines ends every
        // coroutine on this component, not only the request, and the flags are set as a failed,
        // finished request so the block below shows the retry dialog.
        if (mIsStartConnect)
        {
            mConnectTime += Time.deltaTime;

            if (mConnectTime >= 20)
            {
                mIsStartConnect = false;
                if (!mIsWWWLoadOver)
                {
                    StopAllCoroutines();
                    mConnectTime = 0;
                    mConnectOverFlag = true;
                    mConnectErrorCode = 1;
                    Debug.LogError("Connect Time out !!!");
                }
            }
        }
        #endregion



        #region Process Business Logic
        // Flags are cleared before the state changes, because a state entry that starts a new
        // request sets mIsStartConnect again and must not have it wiped.
        if (mConnectOverFlag)
        {
            mIsStartConnect = false;
            mConnectOverFlag = false;
            switch (state)
            {
                #region #1 GetServerAddr
                case State.GetServerAddr:
                    if (mConnectErrorCode == 0)
                    {
                        Debug.Log("OLD :" + KPlatformConfig.SERVER_ADDRESS);
                        Debug.Log("OLD DOWNLOAD :" + KPlatformConfig.SERVER_DOWNLOAD_FILE);
                        try
                        {
                            if (_sysObj != null)
                            {
                                string rtvStr = (string)_sysObj;
                                rtvStr = rtvStr.Replace("\n", string.Empty);
                                rtvStr = rtvStr.Replace("\r\n", string.Empty);
                                string[] serverAddrs = rtvStr.Split(',');

                                if (serverAddrs.Length >= 2)
                                {
                                    bool isValidIP = serverAddrs[0].Contains("http://") && serverAddrs[1].Contains("xs_data");
                                    if (isValidIP)
                                    {
                                        Debug.Log("OLD :" + KPlatformConfig.SERVER_ADDRESS);
                                        Debug.Log("OLD DOWNLOAD :" + KPlatformConfig.SERVER_DOWNLOAD_FILE);

                                        KPlatformConfig.SERVER_ADDRESS = serverAddrs[0];
                                        KPlatformConfig.SERVER_DOWNLOAD_FILE = serverAddrs[1];
                                    }
                                }
                            }
                        }catch(System.Exception)
                        {
                            //do nothing
                        }
                        
                        state = State.CheckProgramVersion;
                    }
                    else
                    {
                        loginManager.connectPanel.messageDialog.Show(KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST, Retry_GetServerAddr);
                    }

                    Debug.Log("!--------- USED SERVER ADDR :" + KPlatformConfig.SERVER_ADDRESS);
                    Debug.Log("!--------- USED SERVER DOWNLOAD FILE ADDR:" + KPlatformConfig.SERVER_DOWNLOAD_FILE);
                    break;
                #endregion



                #region #2 CheckProgramVersion
                case State.CheckProgramVersion:
                    if (mConnectErrorCode == 0)
                    {
                        // Field 1 is the resource version, field 2 if present the update URL and
                        // field 3 if present the forum URL; field 0 is not read here.
                        string[] rtvStrs = ((string)_sysObj).Split(',');

                        mNet_res_version = rtvStrs[1];
                        if (rtvStrs.Length > 2)
                        {
                            KCoreManager.sUpdateWebUrl = rtvStrs[2];
                            Debug.Log("@@@@ ==== > UpdateURL:" + KCoreManager.sUpdateWebUrl);
                            if (rtvStrs.Length > 3)
                            {
                                KCoreManager.sForumWebUrl = rtvStrs[3];
                            }
                        }

                        state = State.DownloadNetVersionCtrl;
                    }
                    else
                    {
                        loginManager.connectPanel.messageDialog.Show(KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST, Retry_CheckProgramVersion);
                    }
                    break;
                #endregion



                #region #3 DownloadNetVersionCtrl
                case State.DownloadNetVersionCtrl:
                    if (mConnectErrorCode == 0)
                    {
                        string netCtrlStr = (string)_sysObj;
                        Debug.Log("netCtrlStr:" + netCtrlStr);
                        // Splits on commas and newlines and reads consecutive pairs as name and
                        // MD5, e.g. "a.ab,m1\nb.ab,m2" gives 4 parts and 2 files; an odd last part
                        // is ignored by the division by 2.
                        string[] netCtrlArray = netCtrlStr.Split(new char[] { ',', '\n' });
                        int versionCnt = netCtrlArray.Length / 2;
                        Debug.Log("Check Total File Num : " + versionCnt);
                        _netVersionFile = new string[versionCnt];
                        _netVersionMd5 = new string[versionCnt];
                        for (int i = 0; i < versionCnt * 2; i++)
                        {
                            int index = i / 2;
                            if ((i % 2) == 0)
                            {
                                _netVersionFile[index] = netCtrlArray[i];
                            }
                            else
                            {
                                _netVersionMd5[index] = netCtrlArray[i];
                            }
                        }


                        _checkFileID = 0;//reset
                        //Load Local Version File
                        string st_file_path = KUtil.GetPersistentFilePath("local_version_ctrl.bin");
                        // When the persistent local list cannot be loaded, an empty list is used,
                        // so every listed file fails the check and is downloaded.
                        _localVersionData = KUtil.LoadTextFileInLocalSys(st_file_path);

                        if (_localVersionData == null)
                        {
                            _localVersionData = new ArrayList();
                        }
                        Debug.Log("local File MD5 Count : " + _localVersionData.Count);


                        state = State.CheckFiles;

                        mSpriteLoadBarFill.fillAmount = 0.1f;
                        ResetLoadBar();
                    }
                    else
                    {
                        loginManager.connectPanel.messageDialog.Show(KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST, Retry_DownloadNetVersionCtrl);
                    }
                    break;

                #endregion


                #region #4 DownloadResFile
                // Writes the downloaded bytes under the file's listed name, hashes them and
                // compares with the listed MD5. On a match the file is recorded in the local list
                // and the check moves to the next file. A failed write, a different MD5 or a
                // failed list update goes back to CheckProgramVersion, which resets the bar and
                // starts over from the program version.
                case State.DownloadResFile:
                    if (mConnectErrorCode == 0)
                    {

                        bool isNeedGotoCPV = false; 
                        bool rtvCreateLocalFile = KUtil.CreateFileWithReplace(_netVersionFile[_checkFileID], (byte[])_sysObj);



                        if (rtvCreateLocalFile)
                        {
                            string wwwMD5 = _netVersionMd5[_checkFileID];

                            string downloadMD5 = KDataUtil.sCreateMD5((byte[])_sysObj);

                            bool rtvUpdateCtrlFile;
                            if (wwwMD5.CompareTo(downloadMD5) == 0)
                            {
                                //Update local version Ctrl
                                rtvUpdateCtrlFile = UpdateLocalVersionCtrl(_netVersionFile[_checkFileID], _netVersionMd5[_checkFileID]);
                                if (rtvUpdateCtrlFile)
                                {
                                    //Set Next file
                                    _checkFileID++;
                                    if (_checkFileID >= _netVersionMd5.Length)
                                    {
                                        state = State.Success;
                                    }
                                    else
                                    {
                                        state = State.CheckFiles;
                                    }
                                    isNeedGotoCPV = true;
                                }
                                else
                                {
                                    Debug.Log(" Update local version file err! ");
                                }
                            }
                            else
                            {
                                Debug.Log("Download MD5 Error:" + wwwMD5 + ", calced MD5:" + downloadMD5);
                            }
                        }

                        if (!isNeedGotoCPV)
                        {
                            state = State.CheckProgramVersion;
                        }
                    }
                    else
                    {
                        Debug.Log("Show Retry");
                        loginManager.connectPanel.messageDialog.Show(KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST, Retry_DownloadFile);
                    }
                    break;
                    #endregion
            }
        }
        #endregion
    }

    /// <summary>
    /// Rebuilds the local list, replacing every entry with this name by "name,md5,1" or appending
    /// one if none matched, then writes all entries joined by "\n" to local_version_ctrl.bin and
    /// returns the write result. E.g. entries "a,x,1" and "b,y,1" with ("b", "z") become
    /// "a,x,1\nb,z,1".
    /// </summary>
    bool UpdateLocalVersionCtrl(string fileName, string net_md5)
    {
        List<string> tempList = new List<string>();
        bool needAppendIntern = true;
        string insertStr = fileName + "," + net_md5 + ",1";
        for (int i = 0; i < _localVersionData.Count; i++)
        {
            string[] rtvStr = ((string)_localVersionData[i]).Split(',');
            if (rtvStr[0].CompareTo(fileName) == 0)
            {
                tempList.Add(insertStr);
                needAppendIntern = false; //ignore add new
            }
            else
            {
                tempList.Add((string)_localVersionData[i]);
            }

        }

        if (needAppendIntern)
        {
            tempList.Add(insertStr);
        }

        _localVersionData.Clear();
        StringBuilder filterStr = new StringBuilder();
        for (int i = 0; i < tempList.Count; i++)
        {
            _localVersionData.Add(tempList[i]);
            filterStr.Append(tempList[i] + "\n");
        }

        string createFilterString = filterStr.ToString();
        // The list holds at least one entry here, so the text ends in "\n" and the Substring drops
        // only that trailing newline.
        return KUtil.CreateFileWithReplace("local_version_ctrl.bin", createFilterString.Substring(0, createFilterString.Length - 1));
    }



    /// <summary>
    /// Reads _netVersionFile[_checkFileID], so it may only run after the control file is parsed and
    /// while the index is in range; the label is set to prefix.
    /// </summary>
    void SetLabelCurFile(string prefix)
    {
        string curDLFile = _netVersionFile[_checkFileID];
        int len = curDLFile.Length;
        int startIndex = curDLFile.LastIndexOf("/") + 1;
        string fileName = curDLFile.Substring(startIndex, len - startIndex);

        label_Hint.text = prefix;
    }

    /// <summary>
    /// Passes 320 × fillAmount and the current local scale to KUtil.sResetVectorX and assigns the
    /// result as the fill sprite's scale, e.g. a fill of 0.5 gives 160. Call it after each
    /// fillAmount change.
    /// </summary>
    void ResetLoadBar()
    {
        float length = 320 * mSpriteLoadBarFill.fillAmount;

        mSpriteLoadBarFill.transform.localScale = KUtil.sResetVectorX(mSpriteLoadBarFill.transform.localScale, length);
    }




    /// <summary>
    /// var
    /// </summary>
    object _sysObj;
    /// <summary>
    /// Seconds spent in the current state, reset by the state setter; -1 marks that the state's
    /// delayed action already ran.
    /// </summary>
    float _delayTime;
    /// <summary>
    /// Parallel arrays from the control file: file name and MD5 share an index.
    /// </summary>
    string[] _netVersionFile;
    string[] _netVersionMd5;
    /// <summary>
    /// Local entries as "name,md5,flag" strings; kept in step with local_version_ctrl.bin by
    /// UpdateLocalVersionCtrl.
    /// </summary>
    ArrayList _localVersionData;



    /// <summary>
    /// Index into _netVersionFile and _netVersionMd5 of the file being checked or downloaded.
    /// </summary>
    int _checkFileID;
    /// <summary>
    /// Static, so a new instance of this component does not upload the device data again.
    /// </summary>
    static bool sUploadedDevice = false;
}
