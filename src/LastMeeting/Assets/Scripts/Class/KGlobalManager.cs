/*
 * Advances the cached server timestamp every frame and, on a period set in KCoreManager, sends a
 * background request while the stage or main scene is current. The request carries the last loaded
 * notice, zb and global chat timestamps. On success the reply is fed into the notice manager, the
 * real-time notice panel and the caches, and the main scene manager, if present, refreshes from
 * the cache.
 */
using UnityEngine;
using SimpleJSON;


public class KGlobalManager : MonoBehaviour 
{
	public KConnectPanel mConnectPanel;
	
	private void Awake()
	{
		// Forces the current scene to GAME_MAIN when the main scene opens before KDebug is
		// initialised, so the scene check in BackgroundUpdate still passes.
		if(false==KDebug.sIsInited && Application.loadedLevelName.CompareTo(KGameDefine.XS_SceneString[(int)XS_Scene.GAME_MAIN])==0)
		{
			Debug.LogWarning("[Debug]: Debug Set Game Main Scene!! ");
			KCoreManager.inst.mCurScene = XS_Scene.GAME_MAIN;
		}
	}
		
	void		BackgroundUpdate()
	{
		if( KCoreManager.inst.mCurScene == XS_Scene.STAGE ||
			KCoreManager.inst.mCurScene == XS_Scene.GAME_MAIN)
		{
			mConnectPanel.BackgroundConnect(
				NetAction.BACKGROUND_UPDATE_MAINSCENE,
				GNID_BACKGROUND_UPDATE_MAINSCENE,
				NCDCallback_BACKGROUND_UPDATE_MAINSCEN,
				NCDCallback_Fail_BACKGROUND_UPDATE_MAINSCEN
			);

			Debug.Log(" Background update! ");;
		}
	}
	
	string		GNID_BACKGROUND_UPDATE_MAINSCENE()
	{
		JSONClass	json				=	new JSONClass();
					json["_ntc_ts"].AsInt		=	KNoticeDataManager.inst.mNoticeLoadTS;
					json["_zb_ts"].AsInt		=	KNoticeDataManager.inst.mZhuangbiLoadTS;
					json["_lats_global_chat_ts"].AsInt		=	ValvaVio_Caches.sGlobalChatChannelCache.GetLastChatContentTS();
		return		json.ToJsonString();
	}


	void NCDCallback_BACKGROUND_UPDATE_MAINSCEN(LitJson.JsonData jsonData)
    {
		Debug.Log(" Background Update [ Success ] ~! ");

        KNoticeDataManager.inst.AddNotices(jsonData);
        mConnectPanel.mRealTimeNoticeManager.AddByNoticeItem(KNoticeDataManager.inst.GetZhuangbiMessages());

		ValvaVio_Caches.sCounterCache.InitByJson( jsonData );
		ValvaVio_Caches.sGlobalChatChannelCache.InitByJsonData( jsonData );

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        ValvaVio_Caches.sInitCacheData(jsonData);

        if (KCoreManager.GetInst().mMainSceneManager != null)
        {
            KCoreManager.GetInst().mMainSceneManager.UpdateComponentByCache();
        }
    }
	
	void NCDCallback_Fail_BACKGROUND_UPDATE_MAINSCEN(LitJson.JsonData jsonData)
    {
		Debug.Log("#Failed# Background Update  ~! ");
	}

	void Update ()
	{
		ValvaVio_Caches.sServerTS += Time.deltaTime;
		// A zero or negative delay or rate disables the periodic request; sServerTS still
		// advances.
		if(KCoreManager.GetInst().mBackgroundAutoConnectDelay > 0
			&& KCoreManager.GetInst().mBackgroundAutoConnectRate > 0)
		{
			mDelayTime += Time.deltaTime;
			if(mDelayTime >= KCoreManager.GetInst().mBackgroundAutoConnectRate)
			{
				// The timer resets to zero instead of subtracting the rate, so overshoot is
				// dropped: with a rate of 30, a tick at 30.4 s restarts the wait from 0.
				mDelayTime = 0;
				BackgroundUpdate();
			}
		}
	}
	
	private float mDelayTime;
}
