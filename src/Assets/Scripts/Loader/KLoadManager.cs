/*
 * Moves the game between scenes through an intermediate "LoadingScene". The static
 * GoSceneWithLoading methods record the target scene and optional data and network loaders in
 * static fields, fade the screen to black, then load the loading scene; those fields outlive the
 * scene load, unlike the component instance. In the loading scene, Start on this component
 * launches the loader coroutines and the network request and shows progress. Each frame, Update
 * checks whether every loader has finished, then starts the asynchronous load of the target scene.
 * KNetLoader_ToMainScene fetches user info for the main scene, and KGlobalDataLoader downloads
 * game tables, common data and icon atlases into static holders.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

using SmoothMoves;

/// <summary>
/// 負責場景的加載和管理
/// </summary>
public class KLoadManager : MonoBehaviour {

    /// <summary>
    /// Counted by _time, which only grows on frames where every loader reports finished, so this is
    /// the wait after loading ends; at 0.001 seconds it is in practice a single frame.
    /// </summary>
    public const float LOADING_MIN_TIME = 0.001f; // Loading 畫面至少要顯示的時間
    /// <summary>
    /// Used as the duration of sSetCameraFadeOut.
    /// </summary>
    public const float FADE_TIME = 2.0f; // Fade 時間

    #region "場景間轉換機制"

    /// <summary>
    /// Static so the loader survives Application.LoadLevel; GoSceneWithLoading sets it, Start runs
    /// it, and Update clears it just before the target scene loads.
    /// </summary>
    static KLoadingDataLoader _sDataLoader = null;
    /// <summary>
    /// One shared instance for the whole run; once its IsFinished returns true, later loading
    /// scenes skip starting it again.
    /// </summary>
    public static KLoadingDataLoader _s_GlobalDataLoader = new KGlobalDataLoader();
    /// <summary>
    /// Same lifetime as _sDataLoader: set before the loading scene, polled by Update, cleared
    /// before the target scene loads.
    /// </summary>
    static KLoadingNetLoader _sNetLoader = null;

    [HideInInspector]
    public static string sLoadSceneName = KGameDefine.XS_SceneString[ (int)XS_Scene.SPLASH ];

    [HideInInspector]
    public static XS_Scene sNextScene = XS_Scene.SPLASH;

    static void SetNextScene ( string nextSceneStr ) {
        sLoadSceneName = nextSceneStr;
    } // SetNextScene ()

    /// <summary>
    /// Convenience overloads that pass null for the loaders they omit; a null loader is skipped in
    /// Start and treated as finished in Update.
    /// </summary>
    public static void GoSceneWithLoading ( XS_Scene nextScene ) {
        GoSceneWithLoading( nextScene, null, null );
    } // GoSceneWithLoading ()

    public static void GoSceneWithLoading ( XS_Scene nextScene, KLoadingDataLoader loader ) {
        GoSceneWithLoading( nextScene, loader, null );
    } // GoSceneWithLoading ()


    // 中階段的 release callback
    static void LoadSceneCallback () {
        // The release callback runs at most once and is then cleared; when the target is BATTLE it
        // is left pending, so it runs on a later non-battle transition instead.
        if ( mReleaseCallback != null
            && sNextScene != XS_Scene.BATTLE ) {
            mReleaseCallback();
            mReleaseCallback = null;
        }

        // Must run before the loading scene starts: it stores the target scene name and overwrites
        // mCurScene with the target, which Start and CheckGlobalDataLoadFinished then read.
        sSetToNextScene( sNextScene );
        Application.LoadLevel( "LoadingScene" );
    } // LoadSceneCallback ()

    static CommCallback mReleaseCallback = null;

    /// <summary>
    /// Replaces any callback still pending; only one can be held at a time.
    /// </summary>
    public static void SetRelaeseCallback ( CommCallback commCallback ) {
        mReleaseCallback = commCallback;
    } // SetRelaeseCallback ()

    /// <summary>
    /// 轉到下一個巡景 ( 連同使用者資料更新 )
    /// </summary>
    /// <param name="nextScene">Next scene.</param>
    /// <param name="loader">Loader.</param>
    public static void GoSceneWithLoading ( XS_Scene nextScene, KLoadingDataLoader loader, KLoadingNetLoader netConnectData ) {
        // Stored first because LoadSceneCallback reads sNextScene, whether it runs right away
        // below or after the fade.
        sNextScene = nextScene;
        // Already in the loading scene, so there is no fade and the transition starts immediately.
        if ( Application.loadedLevelName.CompareTo( "LoadingScene" ) == 0 ) {
            LoadSceneCallback();
        } else {
            // Fades from transparent to black over 0.6 seconds; LoadSceneCallback is the
            // completion callback, so the loading scene is requested only after the screen is
            // fully black.
            CameraFade screenCamera_Fade = sCreateCameraFade();
            screenCamera_Fade.SetScreenOverlayColor( new Color( 0, 0, 0, 0 ) );
            screenCamera_Fade.StartFade( new Color( 0, 0, 0, 1 ), 0.6f, LoadSceneCallback );

            // Turns off mouse and touch on the GameUI-layer NGUI camera, so no UI can be pressed
            // during the fade.
            UICamera ngui_camera = UICamera.FindCameraForLayer( LayerMask.NameToLayer( "GameUI" ) );
            if ( ngui_camera != null ) {
                ngui_camera.useMouse = false;
                ngui_camera.useTouch = false;
            } // if ( NGUI camera != null )
        }
            
        // Stored after the fade is started; in the fade branch the callback that leads to Start in
        // the loading scene fires only once the fade has finished.
        _sDataLoader = loader;
        _sNetLoader = netConnectData;
    } // GoSceneWithLoading ()

    public static void GoSceneWithLoadingByStr ( string nextScene, KLoadingDataLoader loader ) {
        GoSceneWithLoadingByStr( nextScene, loader, null );
    } // GoSceneWithLoading ()

    /// <summary>
    /// 轉到下一個場景 ( 字串 )
    /// </summary>
    /// <param name="nextScene">Next scene.</param>
    /// <param name="loader">Loader.</param>
    public static void GoSceneWithLoadingByStr ( string nextScene, KLoadingDataLoader loader, KLoadingNetLoader netConnectData ) {

        // Compares against the previous sNextScene, because this string-based path never updates
        // sNextScene.
        if ( mReleaseCallback != null
            && sNextScene != XS_Scene.BATTLE ) {
            mReleaseCallback();
            mReleaseCallback = null;
        }

        // Unlike GoSceneWithLoading, this path has no fade and does not call sSetToNextScene.
        // mCurScene, persistence and the core manager references therefore stay as they were, and
        // the given string goes straight into sLoadSceneName.
        Application.LoadLevel( "LoadingScene" );
        SetNextScene( nextScene );
        _sDataLoader = loader;
        _sNetLoader = netConnectData;
    } // GoSceneWithLoading ()

    /// <summary>
    /// Order matters: mCurScene is read at the switch below while it still holds the scene being
    /// left, and it is overwritten with the target only at the end.
    /// </summary>
    static void sSetToNextScene ( XS_Scene nextScene ) {
        KCoreManager.GetInst().SavePersistData();
        
        // 清掉 core manager 一些 "標記" 場景管理器的指標 ( 因為將要進到下一個場景，所以這些標記理應遺棄 )
        {
            KCoreManager.GetInst().mMainSceneManager = null;
            KCoreManager.GetInst().mConnectPanel = null;
            KCoreManager.GetInst().mCharInfoPanelManager = null;
            KCoreManager.GetInst().mMisstionScript = null;
            KCoreManager.GetInst().mMonthlyGoldScript = null;
        }
        // Runs together with the reference clearing above, so nothing from the old scene stays
        // held by the core manager or the atlas cache.
        KCoreManager.sClearNGUIAtlasCache();

        #region "一些特殊的狀態判斷，用來 Solve 一些不能在全體轉換下進行的狀態"
        XS_Scene curScene = KCoreManager.GetInst().mCurScene;
        switch ( curScene ) {
        case XS_Scene.LOGIN: {
                // 如果目前的場景是登入，而下一個場景是 GameMain 時，要轉換下述登入完成時才用到的變數                
                if ( nextScene == XS_Scene.GAME_MAIN ) {
                    // Only the LOGIN to GAME_MAIN transition runs the login-done processing and
                    // marks that the main scene was reached from login.
                    KCoreManager.inst.LoginDoneProc();
                    KCoreManager.GetInst().mLoginToMainScene = true;
                }
            }
            break;

        } // switch
        #endregion "一些特殊的狀態判斷，用來 Solve 一些不能在全體轉換下進行的狀態"


        KCacheManager.GetInst().ClearAllCacheGameObject();

        // 進入到另個場景之前先清除目前場景的東西
        switch ( nextScene ) {
        case XS_Scene.GAME_MAIN:
            break;

        case XS_Scene.LOGIN:
            // Going back to LOGIN resets the logged-in flag.
            KCoreManager.GetInst().mIsLogined = false;
            break;
        }

        // Indexes XS_SceneString by the enum's integer value, so the array order must match the
        // XS_Scene enum order.
        SetNextScene( KGameDefine.XS_SceneString[ (int)nextScene ] );

        KCoreManager.inst.mCurScene = nextScene;
    }

    #endregion "場景間轉換機制"

    #region "Monobehaviour 函式"

    /// <summary>
    /// Handles the network request in Start when a net loader was supplied.
    /// </summary>
    public KConnectPanel mConnectPanel;
    /// <summary>
    /// Accumulates only while all loads are finished; compared with LOADING_MIN_TIME.
    /// </summary>
    float _time;
    /// <summary>
    /// Guards Update so ToNextScene and the cleanup run exactly once per loading scene.
    /// </summary>
    bool _mLoadedNextScene = false;
    /// <summary>
    /// Null until ToNextScene; Update then reads its progress.
    /// </summary>
    AsyncOperation _async;

    public UILabel mLabel_DynamicData;
    public UILabel mLabel_SceneData;
    public UILabel mLabel_TotalTime;
    public UILabel mLabel_Hint;

    public GameObject mAnimObjPos_Right;
    public GameObject mAnimObjPos_Left;

    /// <summary>
    /// Seeded from the current timestamp in Start; used to pick the pet, its animation sequence and
    /// the hint.
    /// </summary>
    KUtil.KRandom rand;
    SmoothMoves.BoneAnimation mAnimLeft;
    int mAnimLeft_StandMaxTime;
    SmoothMoves.BoneAnimation mAnimRight;

    float mLoadTime = 0;

    /// <summary>
    /// Number of data loaders Start actually launched (0, 1 or 2); Update divides the summed
    /// percent by it.
    /// </summary>
    int mTotalLoadCnt = 0;
    int mTotalPercent = 0;
    /// <summary>
    /// True only when Start launched the global loader, so only then is its percent added to the
    /// sum.
    /// </summary>
    bool mCheckGlobalLoadPercent = false;

    void Start () {

        // Loading 文字
        UnityEngine.GameObject.Find( "Label_Hint_RightBottom" ).GetComponent<UILabel>().text = KMulLanguage.sGetText( "S_LOADING_TEXT" );

        // A new seed on each visit, so the pet and the hint vary between loading screens.
        rand = new KUtil.KRandom( KDateUtil.sGetNowTimestamp() );

        // 載入speedGo動畫
        {
            string PetPath = "Prefabs/SM_Pet/";

            string petNamePrefix = "SM_Pet_";
            // The prefab path is built by appending the random number to the prefix.
            int allPetNum = 36;

            int spriteNumber = rand.GetRand( allPetNum );

            GameObject go = Instantiate( UnityEngine.Resources.Load( PetPath + petNamePrefix + spriteNumber ) ) as GameObject;
            go.transform.parent = mAnimObjPos_Right.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;

            // Only the root object is moved to GameUI; child layers are left unchanged.
            go.layer = LayerMask.NameToLayer( "GameUI" );


            mAnimRight = go.GetComponentInChildren<SmoothMoves.BoneAnimation>();
            // A roughly even split between two queued sequences: wait-run-wait, or
            // run-wait-run-wait.
            if ( rand.GetRand( 10 ) < 5 ) {
                mAnimRight.PlayQueued( KAnimConstants.WAIT );
                mAnimRight.PlayQueued( KAnimConstants.RUN );
                mAnimRight.PlayQueued( KAnimConstants.WAIT );
            } else {
                mAnimRight.PlayQueued( KAnimConstants.RUN );
                mAnimRight.PlayQueued( KAnimConstants.WAIT );
                mAnimRight.PlayQueued( KAnimConstants.RUN );
                mAnimRight.PlayQueued( KAnimConstants.WAIT );
            }

            // The pet's local offset depends on its number band: 24 and above, 12 to 23, or below
            // 12.
            if ( spriteNumber >= 24 ) {
                mAnimRight.transform.localPosition = new Vector3( 82, 18, -50 );
            } else if ( spriteNumber >= 12 ) {
                mAnimRight.transform.localPosition = new Vector3( 26, 4, -50 );
            } else {
                mAnimRight.transform.localPosition = new Vector3( 0, 0, -50 );
            } // else

        } // 載入speedGo動畫





        mTotalLoadCnt = 0;

        // Picks a random hint index within the count of loaded hints.
        int hint_random = rand.GetRand( KMulLanguageData.loadingHint.Count );
        mLabel_Hint.text = KMulLanguage.sGetLodingHint( hint_random );

        // 調整背景的大小和提示大小到恰當的尺寸
        {
            UISprite mPortraitFrame = UnityEngine.GameObject.Find( "FrameBG" ).GetComponent<UISprite>();

            Transform mHintTrans = mLabel_Hint.transform;
            Vector3 mlocalPos = mHintTrans.localPosition;
            Vector3 mScale = mHintTrans.localScale;
            Vector3 mSize = mLabel_Hint.relativeSize;
            // The frame size is the hint label's relative size times its scale, plus 20%; for
            // example, a 100x20 label at scale 2 gives 200x40, enlarged to 240x48.
            mSize.x *= mScale.x;
            mSize.y *= mScale.y;

            mSize.x *= 1.2f;
            mSize.y *= 1.2f;
            mSize.z = 1f;
            mPortraitFrame.transform.localScale = mSize;

        }


        #region "異步加載標準場景"
        // The coroutine runs on this component, so it stops when the loading scene is unloaded;
        // each launched loader adds one to the percent divisor.
        if ( _sDataLoader != null ) {
            StartCoroutine( _sDataLoader.StartLoad( this ) );
            mTotalLoadCnt++;
        }
        #endregion "異步加載標準場景"

        #region "大筆資料 loader"
        // mCurScene already holds the target scene here, because sSetToNextScene ran first; the
        // global data is loaded for every target except SPLASH and LOGIN.
        if ( !_s_GlobalDataLoader.IsFinished() ) {
            // "不在" Login, Splash 畫面讀入的情況        
            if ( KCoreManager.inst.mCurScene != XS_Scene.SPLASH
                && KCoreManager.inst.mCurScene != XS_Scene.LOGIN ) {
                StartCoroutine( _s_GlobalDataLoader.StartLoad( this ) );
                mTotalLoadCnt++;
                mCheckGlobalLoadPercent = true;

                Debug.LogWarning("=============>>Use Debug Load Global Data!!!!!!!!!!!!!");
            }
        }
        #endregion "大筆資料 loader"

        #region "網路資料連線"
        if ( _sNetLoader != null ) {
            // The net loader provides the action, the request-data function and both callbacks;
            // Update then waits for its IsNetProcFinish.
            mConnectPanel.Connect( _sNetLoader.GetNetActionID(),
                                  _sNetLoader.GetNetActionData(),
                                  _sNetLoader.GetConnectSuccessCallback(),
                                  _sNetLoader.GetConnectFailedCallback(),
                                  false );
        }
        #endregion "網路資料連線"

        #region "Percentage"
        // 取得載入進度 
        mLabel_DynamicData.text = "DynamicLoad:" + mTotalPercent + "%";
        // Both labels start at mTotalPercent, which is still 0 at this point; Update refreshes
        // them.
        mLabel_SceneData.text = "SceneLoad:" + mTotalPercent + "%";
        mLabel_Hint.panel.Refresh();
        #endregion "Percentage"
    } // Start ()


    /// <summary>
    /// 檢查是否完成讀取大量資料
    /// </summary>
    /// <returns>The global data load finished.</returns>
    bool CheckGlobalDataLoadFinished () {

        // For SPLASH and LOGIN targets the global load is not waited on, which matches Start
        // skipping it for those scenes.
        if ( KCoreManager.inst.mCurScene != XS_Scene.SPLASH
                && KCoreManager.inst.mCurScene != XS_Scene.LOGIN ) {
            return _s_GlobalDataLoader.IsFinished();
        } // if

        return true;
    } // CheckGlobalDataLoadFinished ()

    void ToNextScene () {
        // The returned operation is kept so Update can show its progress and start the fade.
        _async = Application.LoadLevelAsync( sLoadSceneName );
    } // ToNextScene ()

    /// <summary>
    /// 封裝 Camera Fade Out
    /// </summary>
    public static void sSetCameraFadeOut () {
        // Fades from black to transparent over FADE_TIME.
        CameraFade screenCamera_Fade = sCreateCameraFade();
        screenCamera_Fade.SetScreenOverlayColor( new Color( 0, 0, 0, 1 ) );
        screenCamera_Fade.StartFade( new Color( 0, 0, 0, 0 ), FADE_TIME );
    } // sSetCameraFadeOut ()

    /// <summary>
    /// 封裝 Camera Fade In
    /// </summary>
    public static void sSetCameraFadeIn ( float time ) {
        // Fades from transparent to black over the given time.
        CameraFade screenCamera_Fade = sCreateCameraFade();
        screenCamera_Fade.SetScreenOverlayColor( new Color( 0, 0, 0, 0 ) );
        screenCamera_Fade.StartFade( new Color( 0, 0, 0, 1 ), time );
    } // sSetCameraFadeIn ()

    static CameraFade sCreateCameraFade () {
        // A new GameObject with a CameraFade is created on every call; nothing here destroys it.
        GameObject go = new GameObject();
        go.name = "Camera Fade Obj";
        go.AddComponent<CameraFade>();

        return go.GetComponent<CameraFade>();
    } // sCreateCameraFade ()

    // Update is called once per frame
    void Update () {

        mLoadTime += Time.deltaTime;

        mLabel_TotalTime.text = "TotalTime:" + mLoadTime.ToString( "f1" ) + "s";

        if ( _async != null ) {
            // Progress 0 to 1 is shown as a percentage with one decimal place, for example 0.5
            // shows 50.0%.
            mLabel_SceneData.text = "SceneLoad:" + ( _async.progress * 100 ).ToString( "f1" ) + "%";

            // This check runs on every frame once progress reaches 0.8, and it starts a 1-second
            // fade to black.
            if ( _async.progress >= 0.8f ) {
                sSetCameraFadeIn( 1f );
            } // if
        } // if

        if ( !_mLoadedNextScene ) {
            // 取得載入進度 
            int totalPercent = 0;
            bool resFinish = false;

            if ( mCheckGlobalLoadPercent ) {
                // The global loader's percent is added only when this scene started it; otherwise
                // it would skew the average.
                totalPercent += _s_GlobalDataLoader.GetLoadPercent();
            }

            if ( _sDataLoader == null ) {
                // Without a data loader, the result depends only on the global check; the true
                // assigned first is overwritten on the next line.
                resFinish = true;
                resFinish = CheckGlobalDataLoadFinished();
            } else {
                // Both the data loader and the global load must be finished, and the data loader's
                // percent joins the sum.
                resFinish = _sDataLoader.IsFinished();
                resFinish &= CheckGlobalDataLoadFinished();
                totalPercent += _sDataLoader.GetLoadPercent();
            } // else

            if(mTotalLoadCnt != 0) {
                // Averages the launched loaders; for example, global at 42 and data at 100 give
                // 142 / 2 = 71. With nothing launched, progress shows 100.
                mTotalPercent = totalPercent / mTotalLoadCnt;

            }
            else if(mTotalLoadCnt == 0) {
                mTotalPercent = 100;
            }
            
            mLabel_DynamicData.text = "DynamicLoad:" + mTotalPercent + "%";

            // 等異步網路讀取資料
            if ( _sNetLoader != null ) {
                // A supplied net loader also has to finish; if its request fails and never marks
                // itself finished, this stays false.
                resFinish &= _sNetLoader.IsNetProcFinish();
            }    // if ( _sNetLoader != null )

            if ( resFinish ) {
                // _time grows only on frames where resFinish is true, so it measures the time
                // after everything has finished.
                _time += Time.deltaTime;
                if ( _time >= LOADING_MIN_TIME ) {
                    // 清除和強迫資源回收
                    _sDataLoader = null;
                    _sNetLoader = null;

                    // Set before the load starts, so this block and ToNextScene run only once.
                    _mLoadedNextScene = true;
                    Summer_Cache.inventoryData.mReloadFlag = true;

                    // Releases memory from the loaders before the target scene loads.
                    System.GC.Collect();
                    Resources.UnloadUnusedAssets();

                    ToNextScene();
                }
            } // if ( resFinish )
        } // if ( !_mLoadedNextScene )
    } // Update ()
    #endregion "Monobehaviour 函式"
} // class KLoadManager


#region "一些預製的 loader"

/// <summary>
/// 切換到 KMainSceneManager 這個 Scene 要使用到的 Net Loader
/// </summary>
public class KNetLoader_ToMainScene : KLoadingNetLoader {
    // 判定網路行情是否完成
    bool mIsFinished = false;
    /// <summary>
    /// When false, GNID sends an empty string instead of JSON.
    /// </summary>
    public bool mRecordLoginServer = false;

    public KNetLoader_ToMainScene () {
    }

    #region "實作虛擬函式"
    /// <summary>
    /// These getters are what KLoadManager.Start passes to mConnectPanel.Connect.
    /// </summary>
    public NetAction GetNetActionID () { return NetAction.GET_USER_INFO_FOR_MAINSCENE; }
    public NetConnectSuccesCallback GetConnectSuccessCallback () { return SuccessProc; }
    public CommCallback GetConnectFailedCallback () { return FailedProc; }
    public GetNetActionData GetNetActionData () { return GNID; }
    #endregion "實作虛擬函式"

    /// <summary>
    /// Builds the request body; with mRecordLoginServer set, the result looks like
    /// {"record_login_server":12}, taking the number from the cached login character's serverID.
    /// </summary>
    public string GNID () {
        JSONClass json = new JSONClass ();
        if (mRecordLoginServer) {
            json ["record_login_server"].AsInt = ValvaVio_Caches.sLoginCharInfo.serverID;
        } else {
            return string.Empty;
        }
        return json.ToJsonString ();
    }

    public bool IsNetProcFinish () {
        return mIsFinished;
    }

    /// <summary>
    /// Logs out to the login panel; mIsFinished stays false, so the loading screen does not
    /// continue through this loader.
    /// </summary>
    void FailedProc () {
        Debug.Log("Failed Proc");
        XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.LOGIN, false);
    }

    /// <summary>
    /// Fills the main-scene, character and battle-ratio caches from the response, then marks itself
    /// finished so Update can proceed.
    /// </summary>
    void SuccessProc ( LitJson.JsonData jsonData ) {
        KDebug.sIsInited = true;

        KMainSceneManager.sInitMainSceneCache(jsonData);

        ValvaVio_Caches.sKCharInfo.InitByJsonData( jsonData );
        ValvaVio_Caches.sCharData.InitByJsonData( jsonData );
        string battle_point_ratio_str = "battle_point_ratio";
        // Parses a comma-separated list, for example "3,5,2" into {3,5,2}; any parse error sets
        // the array to null. If the key is absent, the previous array is kept.
        if (jsonData.Contains(battle_point_ratio_str)) {
            string battle_point_ratio = jsonData[battle_point_ratio_str].toString();
            try {
                string[] battle_point_ratios = battle_point_ratio.Split(',');
                ValvaVio_Caches.sBattlePointCalcRatio = new int[battle_point_ratios.Length];
                for (var i = 0; i < battle_point_ratios.Length; i++) {
                    ValvaVio_Caches.sBattlePointCalcRatio[i] = int.Parse(battle_point_ratios[i]);
                }
            } catch (System.Exception e) {
                Debug.Log(e.ToString());
                ValvaVio_Caches.sBattlePointCalcRatio = null;
            }
        }
        // Set last, so Update sees finished only after every cache above is filled.
        mIsFinished = true;
    }
}

/// <summary>
/// 大量資料 loader
/// </summary>
public class KGlobalDataLoader : KLoadingDataLoader {
    bool mIsFinished = false;

    /// <summary>
    /// Shown as progress by KLoadManager.Update; it rises in steps of 14.
    /// </summary>
    public int mLoadPercent = 0;

    int mLoadCnt = 0;

    public KGlobalDataLoader () {

    } // KGlobalDataLoader ()

    public int GetLoadPercent () {
        return mLoadPercent;
    } // GetLoadPercent ()

    /// <summary>
    /// Each call adds 14, capped at 100; the seven calls in StartLoad give 14, 28, 42, 56, 70, 84
    /// and finally 98.
    /// </summary>
    private void UpdateLoadCnt () {
        mLoadCnt++;
        mLoadPercent = Mathf.RoundToInt( ( 14.0f * mLoadCnt ) );
        if ( mLoadPercent > 100 ) {
            mLoadPercent = 100;
        }
    }

    /// <summary>
    /// A coroutine that loads its stages one after another. Each yield on a WWW waits for that
    /// download, and LoadFromCacheOrDownload is given version 0 for every bundle.
    /// </summary>
    public IEnumerator StartLoad ( MonoBehaviour mono ) {
        int wwwResLoadVersion = 0;
        int fileVer = wwwResLoadVersion;
        WWW www = null;
        string path = string.Empty;
        JsonData jsonData = null;

        // data_all
        {
            // Records which item is currently being loaded; it is updated before many of the
            // stages.
            KResCheckManager.sDebugLoadCommStr = "data_all.ab";
            path = KCoreManager.GetInst().GetAssetLoadPathForWWW( "JsonData/data_all.ab" );
            www = WWW.LoadFromCacheOrDownload( path, wwwResLoadVersion );
            yield return www;
            // The data_all bundle holds one asset whose string form is the full JSON of all game
            // tables; each section below is stored as a JsonData subtree in KGameData.
            string jsData = www.assetBundle.Load( "data_all" ).ToString();
            jsonData = JsonMapper.ToObject(jsData);

            // d3 equip_data
            KResCheckManager.sDebugLoadCommStr = "d3 equip_data";
            KGameData.sJSData_EquipInfo = jsonData["equip_data"];

            // d3 word_volatility_data
            KResCheckManager.sDebugLoadCommStr = "d3 word_volatility_data";
            KGameData.sJSData_EquipWordVolatility = jsonData["word_volatility_data"];

            // d3 static_values
            KResCheckManager.sDebugLoadCommStr = "d3 static_values";
            KGameData.sJsObjData_GameStaticValues = jsonData["static_values"];
            
            // d3 pet_use_data
            KResCheckManager.sDebugLoadCommStr = "d3 pet_use_data";
            KGameData.sJsData_PetUseData = jsonData["pet_use_data"];
    
            // d3 pet_growth_data
            KGameData.sJsData_PetGrowthData = jsonData["pet_growth_data"];
            
            // d3 hero_use_data
            KResCheckManager.sDebugLoadCommStr = "d3 hero_use_data";
            KGameData.sJsData_HeroUseData = jsonData["hero_use_data"];

            KGameData.sJsData_PetLockData = jsonData["pet_lock_data"];
            
            //d3 help_data
            KGameData.sJsData_HelpData = jsonData["help_data"];

            // achievement_data
            KGameData.sJsData_AchievementData = jsonData["achievement_data"];

            // custom_gift_data
            KGameData.sJsObjData_CustomGiftData = jsonData["custom_gift_data"];

            // lottery_data
            KGameData.sJsObjData_Lottery_Data = jsonData["lottery_data"];
            
            // daily_quest_data
            KGameData.sJsData_DailyQuestData = jsonData["daily_quest_data"];

           
            //d3 heroX Data End ---------------------------------------  
            
            UpdateLoadCnt(); //14
            
            KGameData.sJSData_EnemyData = jsonData["enemy_data"];

            // loading_hint
            KGameData.sJsData_LoadingHintData = jsonData["loading_hint_data"];

            // hero_combo_skill_data
            KGameData.sJsData_HeroComboSkillData = jsonData["hero_combo_skill_data"];

            //30day_gift 
            KGameData.sJsData_30DayGiftData = jsonData["day_30_gift_data"];

            KGameData.sJsData_Treasure = jsonData["treasure_data"];
            KGameData.sJsData_Treasure_Clip = jsonData["treasure_clip_data"];
            KGameData.sJsData_Treasure_Level = jsonData["treasure_level"];
            KGameData.sJsData_Treasure_Grade = jsonData["treasure_grade"];
            KGameData.sJsData_Enchant_Low_Data = jsonData["enchant_low_data"];
            KGameData.sJsData_Enchant_Medium_Data = jsonData["enchant_medium_data"];
            KGameData.sJsData_Enchant_High_Data = jsonData["enchant_high_data"];
            KGameData.sjsData_MoneyTree_Data = jsonData["money_tree_data"];

            //npc
            KGameData.sJsData_NPCCalcHero = jsonData["npc_calc_hero"];
            
            //國家資料
            KGameData.sJsData_CountryArea = jsonData[ "country_area_data" ];
            KGameData.sJsData_CountryOfficial = jsonData[ "country_official_data" ];
            KGameData.sJsData_CountryFair = jsonData[ "country_fair_data" ];

            string[] tmpKeyID;

            // Each rarity index i reads the array under "rare_i" and splits it into parallel
            // hero-id and weight arrays. The number of rarities comes from HeroRareCN, and
            // tmpKeyID supplies four keys.
            JsonData heroConvertDataJObj = jsonData[ "hero_convert_data" ];
            int heroRareLen = KGameDefine.HeroRareCN.Length;
            KGameData.sHeroConvertID = new int[ heroRareLen ][];
            KGameData.sHeroConvertWeight = new int[ heroRareLen ][];
            tmpKeyID = new string[ 4 ] { "rare_0", "rare_1", "rare_2", "rare_3" };
            for ( int i = 0 ; i < heroRareLen ; i++ ) {
                JsonData tmpJArr = heroConvertDataJObj[ tmpKeyID[ i ] ];
                int jArrLen = tmpJArr.Count;
                
                KGameData.sHeroConvertID[ i ] = new int[ jArrLen ];
                KGameData.sHeroConvertWeight[ i ] = new int[ jArrLen ];
                for ( int j = 0 ; j < jArrLen ; j++ ) {
                    KGameData.sHeroConvertID[ i ][ j ] = tmpJArr[ j ][ "hero_id" ].toInt();
                    KGameData.sHeroConvertWeight[ i ][ j ] = tmpJArr[ j ][ "weight" ].toInt();
                }
            } // for i

            // The same split as for heroes, using pet_id and the count from PetRareCN.
            JsonData petConvertDataJObj = jsonData[ "pet_convert_data" ];
            int petRareLen = KGameDefine.PetRareCN.Length;
            KGameData.sPetConvertID = new int[ petRareLen ][];
            KGameData.sPetConvertWeight = new int[ petRareLen ][];
            tmpKeyID = new string[ 4 ] { "rare_0", "rare_1", "rare_2", "rare_3" };
            for ( int i = 0 ; i < petRareLen ; i++ ) {
                JsonData tmpJArr = petConvertDataJObj[ tmpKeyID[ i ] ];
                int jArrLen = tmpJArr.Count;
                
                KGameData.sPetConvertID[ i ] = new int[ jArrLen ];
                KGameData.sPetConvertWeight[ i ] = new int[ jArrLen ];
                for ( int j = 0 ; j < jArrLen ; j++ ) {
                    KGameData.sPetConvertID[ i ][ j ] = tmpJArr[ j ][ "pet_id" ].toInt();
                    KGameData.sPetConvertWeight[ i ][ j ] = tmpJArr[ j ][ "weight" ].toInt();
                }
            } // for i
            
            // Rebuilt from scratch on each load; each entry takes six word id/value pairs
            // (word_id_0 to word_id_5) and its list of equip ids.
            KGameData.sEquipSetData = new List<EquipSet>();

            JsonData equipSetData = jsonData[ "equip_set_data" ];
            int len = equipSetData.Count;
            for(int i = 0; i < len; i++) {
                EquipSet equipSetObj = new EquipSet();
                
                JsonData tmpJObj = equipSetData[i];
                int setID = tmpJObj["set_id"].toInt();

                equipSetObj.mSetID = setID;
              
                for(int j = 0; j < 6; j++) {
                    int word_id = tmpJObj[ "word_id_" + j ].toInt();
                    int word_value = tmpJObj[ "word_value_" + j ].toInt();
                    
                    equipSetObj.mWordID[j] = word_id;
                    equipSetObj.mWordValue[j] = word_value;
                }
                
                equipSetObj.equip_id_array = new int[ tmpJObj[ "equip_id" ].Count ];
                for ( int equipIDArrIdx = 0 ; equipIDArrIdx < equipSetObj.equip_id_array.Length ; equipIDArrIdx++ ) {
                    equipSetObj.equip_id_array[ equipIDArrIdx ] = tmpJObj[ "equip_id" ][ equipIDArrIdx ].toInt();
                }
                
                KGameData.sEquipSetData.Add( equipSetObj );
            }
            
            List<EquipWord> words = KGameData.sGetEquipSetWords( 0, 7 );
            
            // Each entry's "enemys" value is a comma-separated id list, for example "101,102"
            // becomes {101,102}; the exp array below uses the same indices.
            JsonData purgatoryData = jsonData[ "purgatory_data" ];
            int tmpLen = purgatoryData.Count;
            KGameData.sPurgatoryEnemys = new int[ tmpLen ][];
            for ( int i = 0 ; i < tmpLen ; i++ ) {
                string[] splitData = purgatoryData[ i ][ "enemys" ].toString().Split( ',' );
                int innerTmpLen = splitData.Length;
                KGameData.sPurgatoryEnemys[ i ] = new int[ innerTmpLen ];
                for ( int j = 0 ; j < innerTmpLen ; j++ ) {
                    KGameData.sPurgatoryEnemys[ i ][ j ] = int.Parse( splitData[ j ] );
                }
            }
            
            KGameData.sPurgatoryExp = new int[ tmpLen ];
            for ( int i = 0 ; i < tmpLen ; i++ ) {
                KGameData.sPurgatoryExp[ i ] = purgatoryData[ i ][ "exp" ].toInt();
            }

            Debug.Log( "hero convert 1 len : " + KGameData.sHeroConvertID[ 1 ].Length + ", id:" + KGameData.sHeroConvertID[ 1 ][ 3 ] );
            Debug.Log( "pet convert 0 len : " + KGameData.sPetConvertID[ 0 ].Length + ",id:" + KGameData.sPetConvertID[ 2 ][ 3 ] );

            UpdateLoadCnt(); //28
                        
            KGameData.sJSData_MissionData = jsonData["mission_data"];
            KGameData.sJSData_MissionHardData = jsonData["mission_hard_data"];

            KGameData.sJSData_DungeonData = jsonData["dungeon_data"];

            KGameData.sJSData_ArenaRewardData = jsonData["arena_reward_data"];

            KGameData.sJSData_AnimalBattleData = jsonData["animal_battle_data"];
            KGameData.sJSData_ChipBattleData = jsonData["chip_battle_data"];

            // skill_data
            KGameData.sJSData_SkillData = jsonData["skill_data"];

            KGameData.sJSData_HeroData = jsonData["hero_data"];

            KGameData.sJSData_HeroUpData_Low = jsonData["hero_up_data_low"];
            KGameData.sJSData_HeroUpData_Mid = jsonData["hero_up_data_mid"];
            KGameData.sJSData_HeroUpData_High = jsonData["hero_up_data_high"];
            KGameData.sJSData_HeroUpData_Legend = jsonData["hero_up_data_legend"];
            
            // 鑲嵌物資料檔
            KGameData.sJSData_GemData = jsonData["gem_data"];
            // 一般物品檔
            KGameData.sJSData_ItemData = jsonData["item_data"];
            //碎片資料檔
            KGameData.sJSData_FragmentData = jsonData["fragment_data"];
            KGameData.sJsData_ArenaChallengeData = jsonData["arena_challenge_data"];
            
            //星星獎勵
            KGameData.sJSData_StartReward = jsonData[ "star_reward" ];
            KGameData.sJSData_PetData = jsonData["pet_data"];
            KGameData.sJSData_PetSkillData = jsonData["pet_skill_data"];
            KGameData.sJsData_ChestData = jsonData[ "chest_data" ];
            KGameData.sJSData_VipData = jsonData["vip_data"];
            KGameData.sJsData_VipOptionDesc = jsonData[ "vip_option_desc" ];
            KGameData.sJsData_HeroExpertPlusData = jsonData[ "hero_expert_plus_data" ];
            KGameData.sJsData_WinWordData = jsonData[ "win_word" ];

            KMulLanguageData.LoadData( jsonData[ "language_data" ] );
            
            /// UPDATE HERO CONFIG
            /// 使用SKDataManager把Json data存起來
            SKDataManager.SetJosnData( "HeroData", KGameData.sJSData_HeroData );
        }
        // Unload(false) frees the bundle but keeps the objects already loaded from it.
        www.assetBundle.Unload( false );
        www = null;

        UpdateLoadCnt(); //42

        System.GC.Collect();

        // 共用的Data逐一load進來
        KResCheckManager.sDebugLoadCommStr = "k_comm_data.ab";
        path = KCoreManager.GetInst().GetAssetLoadPathForWWW( "MiscData/k_comm_data.ab" );
        www = WWW.LoadFromCacheOrDownload( path, wwwResLoadVersion );
        yield return www;
        // The common data is a text asset whose text is handed as-is to InitGameCommData.
        string commData = ( www.assetBundle.Load( "k_comm_data" ) as TextAsset ).text;
        KCoreManager.GetInst().InitGameCommData( commData );
        www.assetBundle.Unload( false );
        www = null;

        UpdateLoadCnt(); //56

        // icon_config_data
        KResCheckManager.sDebugLoadCommStr = "icon_config_data.ab";
        path = KCoreManager.GetInst().GetAssetLoadPathForWWW( "MiscData/icon_config_data.ab" );
        www = WWW.LoadFromCacheOrDownload( path, wwwResLoadVersion );
        yield return www;
        string iconConfigDataStr = ( www.assetBundle.Load( "icon_config_data" ) as TextAsset ).text;
        // Replaces jsonData with the icon configuration, which the atlas stages below read for
        // their counts.
        jsonData = JsonMapper.ToObject( iconConfigDataStr );
        www.assetBundle.Unload( false );
        www = null;

        UpdateLoadCnt(); //70

        // Hero資料
        KInvenroyTextureManager.sHeroSplitNum = jsonData[ "hero_split_num" ].toInt();
        int textureNum = jsonData[ "hero_atlas_num" ].toInt();
        string textureFileName = string.Empty;
        string texturePath = string.Empty;

        for(int i = 0;  i < textureNum; i++) {
            textureFileName = "NGUI_UI_Icon_Hero_" + i;
            KResCheckManager.sDebugLoadCommStr = textureFileName + ".ab";
            texturePath = KCoreManager.GetInst().GetAssetLoadPathForWWW( "Atlas/UI_Icons/Hero/" + textureFileName + ".ab" );

            www = WWW.LoadFromCacheOrDownload( texturePath, fileVer );
            yield return www;

            GameObject prefab = www.assetBundle.Load( textureFileName, typeof( GameObject ) ) as GameObject;

            KInvenroyTextureManager.sArrTexture_Hero.Add( prefab.GetComponent<UIAtlas>() );

            www.assetBundle.Unload( false );
        }
        UpdateLoadCnt(); //84

        // Icon資料
        KInvenroyTextureManager.sIconSplitNum = jsonData[ "icon_split_num" ].toInt();
        textureNum = jsonData[ "icon_atlas_num" ].toInt();
        for(int i = 0;  i < textureNum; i++) {
            textureFileName = "NGUI_UI_Icon_" + i;
            KResCheckManager.sDebugLoadCommStr = textureFileName + ".ab";
            texturePath = KCoreManager.GetInst().GetAssetLoadPathForWWW( "Atlas/UI_Icons/Icon/" + textureFileName + ".ab" );

            www = WWW.LoadFromCacheOrDownload( texturePath, fileVer );
            yield return www;

            GameObject prefab = www.assetBundle.Load( textureFileName, typeof( GameObject ) ) as GameObject;

            KInvenroyTextureManager.sArrTexture_Icon.Add( prefab.GetComponent<UIAtlas>() );

            www.assetBundle.Unload( false );
        }
        UpdateLoadCnt(); //98

        // Reads the action limit from the static_values table loaded in the first stage, so this
        // depends on that stage having run.
        KCoreManager.inst.mMaxAP = KGameData.sJsObjData_GameStaticValues[ "CHAR_ACTION_LIMIT" ].toInt();
        CharInventoryData.sCreateHeroPetRareDataArray();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();


        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>Load Comm Data Success!!!!");


        // Set only after the last stage, so Update waits for the whole sequence.
        mIsFinished = true;
    } // StartLoad

    public bool IsFinished () {
        return mIsFinished;
    }
} // KGlobalDataLoader

#endregion "一些預製的 loader"
