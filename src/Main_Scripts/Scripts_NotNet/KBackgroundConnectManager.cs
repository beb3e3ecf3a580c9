/*
 * Sends network requests in the background, without the foreground connect dialog. Connect
 * silently drops a request while a purchase, another background request or a foreground request is
 * running. Otherwise it stores both callbacks and runs KConnectManager.StartConnect as a
 * coroutine, and BackgroundConnectCallback then calls at most one of them according to err_code.
 */
using System;
using UnityEngine;
using LitJson;



public class KBackgroundConnectManager : MonoBehaviour
{
	public KConnectPanel 		mConnectPanel;

	public NetConnectSuccesCallback	mBackgroundSuccessCallback;			// 流程1：成功返回时调用的回调，两个回调只会执行一个
	public NetConnectSuccesCallback	mBackgroundFailedCallback;			// 流程2：失败返回

	private bool 				mIsConnecting				= false;
	public KConnectDialog mConnectDialog;
	public void					Connect(NetAction netActionID, string netData, NetConnectSuccesCallback successCallback, NetConnectSuccesCallback failedCallback)
	{
		if(KCoreManager.GetInst().mInPurchase)
		{
			return;			// 在购买过程中，禁止操作
		}
		
		
		//如果后台正在发送消息，阻止新的后台请求
		if (mIsConnecting)
		{
			return ;
		}
		
		//如果前台正在请求网络，后台阻止
		if (mConnectDialog.mIsConnecting)
		{
			return ;
		}
		
		mBackgroundSuccessCallback			= successCallback;
		mBackgroundFailedCallback			= failedCallback;
		// When no login character is cached, char_uid stays 0; the request is still sent and only
		// a log entry records it.
		long char_uid						= 0;

		if (ValvaVio_Caches.sLoginCharInfo != null)
		{
			char_uid = ValvaVio_Caches.sLoginCharInfo.char_uid;
			if (0 == char_uid)
			{
				Debug.LogWarning("Update Connect char_uid Is 0");
			}
		}
		else
		{
			Debug.LogError("Not Set char info uid!!!!");
		}

		KNetActionSender newActionSender				= new KNetActionSender(char_uid, netActionID, netData);
		mIsConnecting									= true;
		StartCoroutine(KConnectManager.StartConnect(newActionSender, BackgroundConnectCallback));
	}
	
	private void BackgroundConnectCallback(JsonData jsonData)
	{	
		// The flag is cleared before the callbacks run, so a callback can start another background
		// request.
		mIsConnecting									= false;
		NetErrResult result								= (NetErrResult)jsonData["err_code"].toInt();
		if(result == NetErrResult.ERR_CODE_NONE)
		{
			if(mBackgroundSuccessCallback != null)
			{
				try
				{
					mBackgroundSuccessCallback(jsonData);
					// The success callback is cleared only when it returns normally; the failure
					// callback is never cleared here.
					mBackgroundSuccessCallback		= null;
				}
				catch(Exception e)
				{
					// Exceptions from either handler are logged and not rethrown.
					Debug.LogError("BackGround Callback Exception !:" + e.ToString());
				}
			}
		}
		else
		{
			if(mBackgroundFailedCallback != null)
			{
				try
				{
					mBackgroundFailedCallback(jsonData);
				}
				catch(Exception e)
				{
					Debug.LogError("BackGround Callback Failed Exception !:" + e.ToString());
				}
			}
		}
	}
	
}
