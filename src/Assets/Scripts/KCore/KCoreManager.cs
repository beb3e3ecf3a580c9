/*
 * Central singleton for session and app-wide state: which scene is current, login results, local
 * saved settings, server-sent timing values, where each asset bundle is loaded from, and calls
 * into the third-party SDK. GetInst builds the one instance on first use, and its Init loads the
 * text pool, saved settings and SDK startup in that order. The login flow calls InitLoginJsonData
 * and then LoginDoneProc. Going back to the login scene calls ClearData, which drops only the
 * character's data. The static helpers reach instance state through GetInst, while the atlas cache
 * is shared static state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 全局核心管理: 场景/登录状态, 本地保存数据, 资源路径, 第三方SDK
/// </summary>
public class KCoreManager
{
    public enum NGUIAtlas
    {
        UI_Non_Battle_Comm_High,
    }

    public const string PERSIST_KEY_PREFIX = "XS_PERSIST_";
    public const string PLATFORM_STR = "android";
    public const string DEFAULT_SHUTDOWN_DESC = "服务器维护中，请稍后再登录！";

    // asset flags of local_version_ctrl: 0 in packet, 1 downloaded
    public const int ASSET_FLAG_NONE = -1;
    /// <summary>
    /// The flag values match what GetAssetBundleFlag returns and what GetAssetLoadPathForWWW
    /// switches on; ASSET_FLAG_NONE means the file is not in the table at all.
    /// </summary>
    public const int ASSET_FLAG_IN_PACKET = 0;
    public const int ASSET_FLAG_DOWNLOADED = 1;

    static KCoreManager _inst = null;

    public static KCoreManager inst { get { return GetInst(); } }

    public static KCoreManager GetInst()
    {
        // _inst is assigned before Init runs, so a GetInst call made from inside Init returns this
        // same instance instead of building a second one.
        if (_inst == null)
        {
            _inst = new KCoreManager();
            _inst.Init();
        }
        return _inst;
    }

    public static string sUpdateWebUrl = string.Empty;
    public static string sForumWebUrl = string.Empty;

    /// <summary>
    /// Static, so atlases loaded once stay cached across scenes until sClearNGUIAtlasCache empties
    /// the cache.
    /// </summary>
    static Dictionary<NGUIAtlas, UIAtlas> sAtlasCache = new Dictionary<NGUIAtlas, UIAtlas>();

    #region scene
    public XS_Scene mCurScene = XS_Scene.SPLASH;
    public KConnectPanel mConnectPanel;
    public KMainSceneManager mMainSceneManager;
    public KCharInfoPanelManager mCharInfoPanelManager;
    public MissionScript mMisstionScript;
    public MonthlyGoldScript mMonthlyGoldScript;
    public bool mLoginToMainScene = false;
    #endregion

    #region login
    public string mLogin_Acc = string.Empty;
    public string mLogin_Pass = string.Empty;
    public int mLoginToken = 0;
    public bool mIsLogined = false;
    public int mRandomAccFlag = 0;      // 1: quick registered acc, not bound yet
    public int mRandAccHintLevel = 0;
    public bool mShowComLogo = false;
    public string mShutdownDesc = DEFAULT_SHUTDOWN_DESC;
    bool mIsWhiteAcc = false;
    #endregion

    public IThirdSDK thridSDK = new KDefaultThirdSDK();

    public string mProgramVersion = XSDebug.DEBUG_PROGRAM_VERSION;
    public string mResVersion = "0.0.0";

    public int mMaxAP = 0;
    public bool mSoundSwitch = true;
    public bool mInPurchase = false;

    // seconds
    public int mBackgroundAutoConnectDelay = 10;
    /// <summary>
    /// Both auto-connect values and the two pause limits below are defaults that InitGameCommData
    /// can replace with server values.
    /// </summary>
    public int mBackgroundAutoConnectRate = 15;
    public int mPauseToMainScene = 600;
    public int pauseToLogin = 1800;

    /// <summary>
    /// Asset file name mapped to its ASSET_FLAG_* value; it is filled only by InitAssetLoadFlag.
    /// </summary>
    Dictionary<string, int> mAssetLoadFlag = new Dictionary<string, int>();

    /// <summary>
    /// 屏幕相对 960x640 的拉伸比例
    /// </summary>
    public Vector2 sV2StrechScale
    {
        get
        {
            // The screen size times the per-axis constant; a zero or negative product, such as
            // when a screen size is reported as zero, falls back to 1, so both components are
            // always positive.
            float x = Screen.width * KGameDefine.STRETCH_RELATIVE_SIZE_X;
            float y = Screen.height * KGameDefine.STRETCH_RELATIVE_SIZE_Y;
            if (x <= 0) x = 1;
            if (y <= 0) y = 1;
            return new Vector2(x, y);
        }
    }

    void Init()
    {
        KMulLanguageData.LoadTextPoolData();
        LoadPersistData();
        thridSDK.StartUpInit();
    }

    #region persist data
    public static string sGetPersistDataKey(Local_Persist_Key key)
    {
        // Builds the PlayerPrefs key from the enum name, e.g. GLOBAL_SOUND_SWITCH gives
        // "XS_PERSIST_GLOBAL_SOUND_SWITCH".
        return PERSIST_KEY_PREFIX + key.ToString();
    }

    void LoadPersistData()
    {
        // The default of 1 means sound is on when nothing has been saved yet; the switch drives
        // both Unity's listener volume and NGUI's UI sound volume.
        mSoundSwitch = PlayerPrefs.GetInt(sGetPersistDataKey(Local_Persist_Key.GLOBAL_SOUND_SWITCH), 1) == 1;
        AudioListener.volume = mSoundSwitch ? 1 : 0;
        NGUITools.soundVolume = mSoundSwitch ? 1 : 0;
    }

    public void SavePersistData()
    {
        PlayerPrefs.SetInt(sGetPersistDataKey(Local_Persist_Key.GLOBAL_SOUND_SWITCH), mSoundSwitch ? 1 : 0);
        // Flushes to disk everything set so far, including the server and character IDs that
        // LoginDoneProc writes just before calling here.
        PlayerPrefs.Save();
    }
    #endregion

    #region login
    /// <summary>
    /// 登录/注册/自动登录 返回的数据
    /// </summary>
    public void InitLoginJsonData(LitJson.JsonData jsonData)
    {
        // A missing login_token keeps the previous token, a missing white_acc resets the flag to
        // false, and shutdown_desc replaces the current text only when it is present and
        // non-empty.
        string key = "login_token";
        if (jsonData.Contains(key))
        {
            mLoginToken = jsonData[key].toInt();
        }

        key = "white_acc";
        mIsWhiteAcc = jsonData.Contains(key) && jsonData[key].toInt() == 1;

        key = "shutdown_desc";
        if (jsonData.Contains(key) && !string.IsNullOrEmpty(jsonData[key].toString()))
        {
            mShutdownDesc = jsonData[key].toString();
        }
    }

    /// <summary>
    /// 白名单帐号可进入维护中/爆满的服务器 (由服务器登录时告知)
    /// </summary>
    public bool CheckWhiteAcc()
    {
        return mIsWhiteAcc;
    }

    /// <summary>
    /// 从登录场景进入主场景
    /// </summary>
    public void LoginDoneProc()
    {
        mIsLogined = true;

        // Stores the server and character just entered so they can be read back on a later login.
        KLoginCharInfo charInfo = ValvaVio_Caches.sLoginCharInfo;
        PlayerPrefs.SetInt(sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), charInfo.serverID);
        PlayerPrefs.SetInt(sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_CHAR_ID), charInfo.charID);
        SavePersistData();
    }

    /// <summary>
    /// 回到登录场景时清掉上一个角色的数据 (帐号的登录数据保留, 换角色时还要用)
    /// </summary>
    public void ClearData()
    {
        // The account fields (mLogin_Acc, mLogin_Pass, mLoginToken) are left untouched, so another
        // character can be picked without logging in again.
        mInPurchase = false;
        mLoginToMainScene = false;

        Summer_Cache.ClearAllCache();
        Sky_Caches.ClearAll();
        KRealTimeNoticeManager.sClear();
        ValvaVio_Caches.sKCharInfo = new KCharInfo();
    }
    #endregion

    /// <summary>
    /// k_comm_data: 全局的通用设置 (json)
    /// </summary>
    public void InitGameCommData(string commData)
    {
        // Null, empty or unparsable text returns early and leaves every current value as it was; a
        // parse error is only logged.
        if (string.IsNullOrEmpty(commData))
        {
            return;
        }

        LitJson.JsonData jsonData = null;
        try
        {
            jsonData = LitJson.JsonMapper.ToObject(commData);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("k_comm_data err:" + e.Message);
        }
        if (jsonData == null)
        {
            return;
        }

        // Each timing key missing from the JSON keeps its current value through the defaultValue
        // argument of sGetCommInt.
        mPauseToMainScene = sGetCommInt(jsonData, "pause_to_main_scene", mPauseToMainScene);
        pauseToLogin = sGetCommInt(jsonData, "pause_to_login", pauseToLogin);
        mBackgroundAutoConnectDelay = sGetCommInt(jsonData, "background_auto_connect_delay", mBackgroundAutoConnectDelay);
        mBackgroundAutoConnectRate = sGetCommInt(jsonData, "background_auto_connect_rate", mBackgroundAutoConnectRate);

        string key = "shutdown_desc";
        if (jsonData.Contains(key))
        {
            // Unlike InitLoginJsonData, this path also takes an empty shutdown_desc as the new
            // text.
            mShutdownDesc = jsonData[key].toString();
        }
        KGameData.sCharLevelUpExp = sGetCommIntArray(jsonData, "char_level_up_exp");
        KGameData.sKillMonsterExp = sGetCommIntArray(jsonData, "kill_monster_exp");
    }

    static int[] sGetCommIntArray(LitJson.JsonData jsonData, string key)
    {
        // Reads the array at key with no presence check, unlike sGetCommInt, and converts each
        // element with toInt.
        int[] arr = new int[jsonData[key].Count];
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = jsonData[key][i].toInt();
        }
        return arr;
    }

    static int sGetCommInt(LitJson.JsonData jsonData, string key, int defaultValue)
    {
        if (jsonData.Contains(key))
        {
            return jsonData[key].toInt();
        }
        return defaultValue;
    }

    #region asset path
    public void InitAssetLoadFlag(string[] files, int[] flags)
    {
        mAssetLoadFlag.Clear();
        // Pairs the two arrays by index up to the shorter length; if a file name repeats, its last
        // flag wins.
        for (int i = 0; i < files.Length && i < flags.Length; i++)
        {
            mAssetLoadFlag[files[i]] = flags[i];
        }
    }

    /// <summary>
    /// -1 不在版本表中; 0 在程序包中; 1 已下载到本地
    /// </summary>
    public int GetAssetBundleFlag(string file)
    {
        int flag;
        if (mAssetLoadFlag.TryGetValue(file, out flag))
        {
            return flag;
        }
        return ASSET_FLAG_NONE;
    }

    /// <summary>
    /// WWW 读取资源的路径: 下载过的读本地, 包内的读包, 未检查过的直接从服务器读
    /// </summary>
    public string GetAssetLoadPathForWWW(string file)
    {
        // Downloaded files load from persistent storage and packaged files from the build's asset
        // path. ASSET_FLAG_NONE, or any other value, builds a server URL, e.g. "a.unity3d" becomes
        // SERVER_DOWNLOAD_FILE + "/android/assetbundles/a.unity3d".
        switch (GetAssetBundleFlag(file))
        {
            case ASSET_FLAG_DOWNLOADED:
                return KUtil.GetPersistentFilePathForWWW(file);
            case ASSET_FLAG_IN_PACKET:
                return SKUtils.GetAssetsPath(file);
        }
        return KPlatformConfig.SERVER_DOWNLOAD_FILE + "/android/assetbundles/" + file;
    }
    #endregion

    #region static helpers
    public static KConnectPanel sGetConnectPanel()
    {
        return GetInst().mConnectPanel;
    }

    public static bool sCheckInLoadingScene()
    {
        // True only when the loaded level's name matches the scene string stored at the LOADING
        // index of XS_SceneString.
        return Application.loadedLevelName.CompareTo(KGameDefine.XS_SceneString[(int)XS_Scene.LOADING]) == 0;
    }

    public static string sGetPlatformStr()
    {
        return PLATFORM_STR;
    }

    public static string sGetProgramVersion()
    {
        return GetInst().mProgramVersion;
    }

    public static UIAtlas sGetAtlas(NGUIAtlas atlasType)
    {
        UIAtlas atlas;
        // The != null test also catches a cached atlas that Unity has since destroyed, which is
        // then loaded again.
        if (sAtlasCache.TryGetValue(atlasType, out atlas) && atlas != null)
        {
            return atlas;
        }

        // Loads the prefab from Resources at "Atlas/" plus the enum name. A missing prefab is not
        // cached, so each later call tries the load again.
        GameObject prefab = Resources.Load("Atlas/" + atlasType.ToString()) as GameObject;
        if (prefab == null)
        {
            Debug.LogWarning("Atlas not found:" + atlasType);
            return null;
        }
        atlas = prefab.GetComponent<UIAtlas>();
        sAtlasCache[atlasType] = atlas;
        return atlas;
    }

    public static void sClearNGUIAtlasCache()
    {
        sAtlasCache.Clear();
    }

    /// <summary>
    /// 下一帧再换英雄模型 (按钮回调里不直接加载)
    /// </summary>
    public static void sDelayLoadSKHero(MonoBehaviour mono, SKHeroObjBase hero, int hero_id, int weapon_id)
    {
        if (mono == null || hero == null)
        {
            return;
        }
        // The coroutine runs on the caller's MonoBehaviour, so it stops if that object is disabled
        // or destroyed before the next frame.
        mono.StartCoroutine(sE_DelayLoadSKHero(hero, hero_id, weapon_id));
    }

    static IEnumerator sE_DelayLoadSKHero(SKHeroObjBase hero, int hero_id, int weapon_id)
    {
        // Waits one frame, then skips the swap if the hero was released in the meantime.
        yield return null;

        if (hero.isRelease)
        {
            yield break;
        }
        hero.SetActive(true);
        hero.SwapHeroAndWeapon(hero_id, weapon_id);
    }

    /// <summary>
    /// 上传一次设备和平台信息
    /// </summary>
    public static IEnumerator sDeviceAndPlatformUpload()
    {
        // Returns at once when there is no network or no server address, so nothing is sent.
        if (Application.internetReachability == NetworkReachability.NotReachable
            || string.IsNullOrEmpty(KPlatformConfig.SERVER_ADDRESS))
        {
            yield break;
        }

        string deviceID = SystemInfo.deviceUniqueIdentifier;
        if (string.IsNullOrEmpty(deviceID))
        {
            // An empty device identifier is sent as "0", so the field is never blank.
            deviceID = "0";
        }

        WWWForm form = new WWWForm();
        form.AddField("_device_id", deviceID);
        form.AddField("_device_model", SystemInfo.deviceModel);
        form.AddField("_os", SystemInfo.operatingSystem);
        form.AddField("_platform_", sGetPlatformStr());
        form.AddField("_pro_ver", GetInst().mProgramVersion);

        WWW www = new WWW(KPlatformConfig.SERVER_ADDRESS + "/device_upload.jsp", form);
        // The POST result is only checked for an error, which is logged; the response body is not
        // read.
        yield return www;

        if (www.error != null)
        {
            Debug.Log("Device upload err:" + www.error);
        }
    }

    /// <summary>
    /// 进入主场景后把角色信息提交给第三方平台
    /// </summary>
    public static void sSubmitThirdSDKNeedData()
    {
        // Only SDKs that report an account system get the role data.
        if (!GetInst().thridSDK.HaveAccountSys())
        {
            return;
        }

        JSONClass json = new JSONClass();
        json["role_id"] = ValvaVio_Caches.sLoginCharInfo.char_uid.ToString();
        json["role_name"] = ValvaVio_Caches.sKCharInfo.mNickName;
        json["role_level"].AsInt = ValvaVio_Caches.sCharData.mLevel;
        json["server_id"].AsInt = ValvaVio_Caches.sLoginCharInfo.serverID;

        // Passes the role JSON to the method SubmitExtendData on the current Android activity
        // through UnityPlayer; the JNI class handle is disposed when the using block ends.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("SubmitExtendData", json.ToJsonString());
        }
    }
    #endregion
}
