/*
 * Does the setup a login would do when a scene is opened without one. The one-argument overload
 * starts the global data load if it has not finished. The two-argument one first sets the login
 * character from a uid, then runs a coroutine that waits for that data, requests main-scene data
 * through the connect panel, waits for the reply and initialises a KMainSceneManager. Both return
 * at once when sOnDebug is off or sIsInited is set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 调试开关; 直接打开主场景/关卡场景时补做登录后的初始化
/// </summary>
public class KDebug
{
    public static bool sOnDebug = true;         // 从闪屏启动时关掉
    public static bool sIsInited = false;       // 已取得主场景数据
    public static bool USE_ZIP_COMPRESS = false; // true: 上传/下载的数据用 7zip + base64

    /// <summary>
    /// 没有经过登录时开始读取全局数据
    /// </summary>
    public static void InitKCoreManagerAssetLoader(MonoBehaviour mono)
    {
        if (!sOnDebug || sIsInited)
        {
            return;
        }

        KCoreManager.GetInst();
        if (!KLoadManager._s_GlobalDataLoader.IsFinished())
        {
            mono.StartCoroutine(KLoadManager._s_GlobalDataLoader.StartLoad(mono));
        }
    }

    /// <summary>
    /// 用调试角色取得主场景数据后初始化主场景
    /// </summary>
    public static void InitKCoreManagerAssetLoader(long char_uid, MonoBehaviour mono)
    {
        if (!sOnDebug || sIsInited)
        {
            return;
        }

        ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(char_uid);
        InitKCoreManagerAssetLoader(mono);
        mono.StartCoroutine(sE_DebugInitMainScene(mono));
    }

    static IEnumerator sE_DebugInitMainScene(MonoBehaviour mono)
    {
        while (!KLoadManager._s_GlobalDataLoader.IsFinished())
        {
            yield return null;
        }

        KConnectPanel connectPanel = KCoreManager.sGetConnectPanel();
        // With no connect panel the coroutine ends here, and the main scene is never initialised.
        if (connectPanel == null)
        {
            yield break;
        }

        KNetLoader_ToMainScene netLoader = new KNetLoader_ToMainScene();
        connectPanel.Connect(netLoader.GetNetActionID(), netLoader.GetNetActionData(),
            netLoader.GetConnectSuccessCallback(), netLoader.GetConnectFailedCallback(), false);

        while (!netLoader.IsNetProcFinish())
        {
            yield return null;
        }

        // Only a KMainSceneManager caller gets initialised; for any other MonoBehaviour the data
        // is fetched and nothing more happens.
        KMainSceneManager mainSceneManager = mono as KMainSceneManager;
        if (mainSceneManager != null)
        {
            mainSceneManager.CallInitMainScene();
        }
    }
}
