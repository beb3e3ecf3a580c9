using UnityEngine;
using System;

public class  KConnectPanel: MonoBehaviour
{
	public KTempNoticePanel tempNoticePanel;		// 如果弹出窗口,先把现有的窗口隐藏,点确认后再显示出来
	
	public GameObject mTempPanelNode; 
	
	public KMessageDialog messageDialog; 	// 中间的消息框

	public KSimpleMessageDialog mSimpleMessageDialog;
	
	public KConnectDialog connectDialog;		// 链接提示
	
	public KRealTimeNoticeComp mRealTimeNoticeComp;		// 即时中奖通知
	public KRealTimeNoticeManager mRealTimeNoticeManager;		// 即时中奖通知
	
	public KBackgroundConnectManager mBackgroundConnectManager;// 让程序在后台自动向服务器发送连接请求.
	
	public KNewbieTeachManager mNewbieTeachManager;
	
	public GotInvenInfoScript mGotInvenInfo;
	
	public LevelUpFrameScript mLevelupFrame;
	
	public bool mForceDisableConnectAnim = false; 
	
	[HideInInspector]
	public KPayConfirmPanel payConfirmPanel;
	
	
	void Awake()
	{
		if( null == mGotInvenInfo)
			mGotInvenInfo = transform.FindChild("Evdevan_GotInvenInfo").FindChild("Anchor")
				.FindChild("GotInvenInfo").GetComponent<GotInvenInfoScript>() ;
		
		if(null == mLevelupFrame)
			mLevelupFrame = transform.FindChild("Evdevan_LevelUpFrame").
				FindChild("Anchor").FindChild("LevelupFrame").GetComponent<LevelUpFrameScript>() as LevelUpFrameScript;
		
		KCoreManager.GetInst().mConnectPanel = this;
	}
	
	public void Start ()
	{
		
	}
	
	public KPayConfirmPanel GetPayConfirmPanel()
	{
		if (payConfirmPanel  == null) 
		{
			GameObject payconfirmpanelPrefab = (GameObject) Resources.Load("Modules/PayConfirmPanel");
			GameObject  gobj= (GameObject)UnityEngine.Object.Instantiate(payconfirmpanelPrefab);
			payConfirmPanel = gobj.GetComponent<KPayConfirmPanel>();
			
			payConfirmPanel.transform.parent = this.gameObject.transform;
			payConfirmPanel.transform.localPosition = new Vector3(0,0,20);
			payConfirmPanel.transform.localScale = Vector3.one;
			gobj.SetActive(false);

			payconfirmpanelPrefab = null;
			gobj = null;
		}

		return	payConfirmPanel; 
	}

	/*
	 * 在用户没有进行任何操作的情况下，向服务器发送信息.并作出相应的处理.
	 * 1. 在收到正确的结果的情况下, 直接用成功回调函数来进行处理.
	 * 2. 在收到错误的结果的情况下，直接用成功回调函数来进行处理.
	 * 与Connect不同之处, 不会向用户提示错误之处, 只用开发人员作调试之用.
	 * */
	public void BackgroundConnect(NetAction netActionID, GetNetActionData netDateCreateFunc, NetConnectSuccesCallback successCallback) 
	{
		string netData = null;
		
		if( null != netDateCreateFunc)
		{
			netData = netDateCreateFunc();
		}
		
		mBackgroundConnectManager.Connect( netActionID, netData, successCallback, null);
	}
	
	public void BackgroundConnect(NetAction netActionID, GetNetActionData netDateCreateFunc, 
		NetConnectSuccesCallback successCallback, NetConnectSuccesCallback failedCallback )
	{
		string netData = null;
		
		if( null != netDateCreateFunc)
		{
			netData = netDateCreateFunc();
		}
		
		mBackgroundConnectManager.Connect( netActionID, netData, successCallback, failedCallback);
	}
	
	
	
	public void ConnectWithStr( NetAction netActionID, string netData, NetConnectSuccesCallback successCallback )
	{
		Connect( netActionID, netData, successCallback, null, true );
	}
	
	public void Connect( NetAction netActionID, GetNetActionData netDateCreateFunc, NetConnectSuccesCallback successCallback ) 
	{
		string netData = null; 
		
		if( null != netDateCreateFunc)
		{
			netData = netDateCreateFunc();
		}		
		
		Connect( netActionID, netData, successCallback, null, true );
	}

	public void ConnectWithoutAnimAndStr( NetAction netActionID, string netData, NetConnectSuccesCallback successCallback )
	{
		Connect( netActionID, netData, successCallback, null, false );
	}
	
	public void ConnectWithoutAnim( NetAction netActionID, GetNetActionData netDateCreateFunc, NetConnectSuccesCallback successCallback )
	{
		string netData = null; 
		
		if( null != netDateCreateFunc)
		{
			netData = netDateCreateFunc();
		}		
		
		Connect( netActionID, netData, successCallback, null, false );
	}
	
	public void Connect( NetAction netActionID, GetNetActionData netDateCreateFunc, NetConnectSuccesCallback successCallback, CommCallback failedCallback ) 
	{
		string netData = null; 
		
		if( null != netDateCreateFunc)
		{
			netData = netDateCreateFunc();
		}		

		Connect( netActionID, netData, successCallback, failedCallback, true );
	}
	
	public void ConnectWithStr( NetAction netActionID, string netDate, NetConnectSuccesCallback successCallback, CommCallback failedCallback  )
	{
		Connect( netActionID, netDate, successCallback, failedCallback, true );
	}
	
	public void Connect( NetAction netActionID, GetNetActionData netDateCreateFunc, 
		NetConnectSuccesCallback successCallback, CommCallback failedCallback,  bool playConnectAnim) 
	{
		string netData = null; 
		
		if( null != netDateCreateFunc)
		{
			netData = netDateCreateFunc();
		}		
		Connect( netActionID, netData, successCallback, failedCallback, playConnectAnim );
	}
	
	
	public void Connect( NetAction netActionID, string netData, NetConnectSuccesCallback successCallback, CommCallback failedCallback, bool playConnectAnim) 
	{
		KCoreManager.GetInst().mConnectPanel = this;
		
		long char_uid = 0; 
		
		// 在获取登陆信息失败的情况下, 使用默认的char_uid
		if( null != ValvaVio_Caches.sLoginCharInfo )
		{
			char_uid = ValvaVio_Caches.sLoginCharInfo.char_uid; 
			
			if( 0 == char_uid)
			{
				Debug.LogWarning("Update Connect char_uid Is 0" );
			}
		}
		else
		{
			Debug.LogError("Not Set char info uid!!!!" );
		}
		
		//Add the  action shut offf the Animation.
		if (mForceDisableConnectAnim) 
		{
			playConnectAnim= false;
			mForceDisableConnectAnim = false;
		}
		
		//	网络通讯对象
		KNetActionSender action = new KNetActionSender( char_uid , netActionID, netData );
		
		connectDialog.ConnectServer( action, successCallback, failedCallback , playConnectAnim);
	}
	
	
	public bool IsConnecting()
	{
		return connectDialog.mIsConnecting; 
	}

	public void OnApplicationQuit()
	{
		Debug.Log ( "!!!!!!!!!!!!!!!!!!!!!!!!!!!!!   Quit APP!!!!!!!!!!!!!!!!-------------------- " );
		KCoreManager.inst.SavePersistData();
	}
	
	
	// 按下系统的退出键
#if UNITY_ANDROID
	void Update()
	{
		switch( KCoreManager.inst.mCurScene )
		{
		case XS_Scene.LOGIN:
		case XS_Scene.GAME_MAIN:
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				if( KCoreManager.GetInst().thridSDK.UseDefaultEscProc() )
					messageDialog.Show( KMulLanguage.sGetText("S_QUIT_APP"), 
					                   PressEscapeProc, NullFunc	 ) ; 
				else
					KCoreManager.GetInst().thridSDK.PressEscDo(); 

			}
			break;
		}
	}
#endif
	void PressEscapeProc()
	{
		KCoreManager.inst.SavePersistData();
		Application.Quit();
	}	
	
	void NullFunc()
	{
	}

	public void OnApplicationPause( bool pauseStatus)
	{
		if( KCoreManager.inst.mPauseToMainScene <= 0)
			return; 
		
		if( pauseStatus) 
		{
			serverTS_On_Pause = KDateUtil.sGetNowTimestamp();
		}
		else	//自上一次暂停恢复  间隔给定设置的时长 , 跳到主界面
		{
			if( serverTS_On_Pause != -1)
			{
				int nowTimestamp = KDateUtil.sGetNowTimestamp(); 
				
				int deltaPauseTime = nowTimestamp - serverTS_On_Pause;
				
				//先检查是否需要退出到登陆界面，在else里判断回到主界面 2013-08-07
				if( KCoreManager.inst.pauseToLogin > 0
					&& deltaPauseTime > KCoreManager.inst.pauseToLogin
					&& KCoreManager.GetInst().thridSDK.HalfHourBackToLogin())
				{
					//回到登陆画面
					if( KCoreManager.inst.mCurScene != XS_Scene.LOGIN)
					{
						KLoadManager.GoSceneWithLoading( XS_Scene.LOGIN );
					}
					
					return; 
				}
				else
				{
					if( deltaPauseTime < KCoreManager.inst.mPauseToMainScene)
						return;
				}
				
			}
			
			if( false == KNewbieTeachManager.sCheckNewbieFinish() || KCoreManager.GetInst().mInPurchase)
				return; 
			
			// 检查是否在Loading场景
			if( KCoreManager.sCheckInLoadingScene() )
			{
				Debug.Log("In Loading Scene");
				// 从Loading场景
				if( KCoreManager.inst.mIsLogined)
				{
					switch( KCoreManager.inst.mCurScene )
					{
					case XS_Scene.BATTLE:
						Debug.Log("To Battle Resume");
					KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN ,
					                                null, new KNetLoader_ToMainScene() );
					break ; 
					default:
						Debug.Log("To Other Resume");
						KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN ,
						                                null, new KNetLoader_ToMainScene() );
					break; 
					}
				}
				else //到了登陆界面
				{
					KLoadManager.GoSceneWithLoading( XS_Scene.LOGIN   );
				}
				
				
			}
			else 
			{
				// 从正常场景
				Debug.Log("In Scene Resume!!");
				switch( KCoreManager.inst.mCurScene)
				{
				case XS_Scene.GAME_MAIN:
					KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN
					                                , null, new KNetLoader_ToMainScene() );
					break;
				case XS_Scene.LOGIN:
					
					break;
				case XS_Scene.STAGE:
					KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN
					                                , null, new KNetLoader_ToMainScene() );
					break;
					
				case XS_Scene.BATTLE:
					// 向主界面跳转
					SKBattleDataManager.sReleaseAll();
				KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN
				                                , null, new KNetLoader_ToMainScene() );	
				Debug.Log("Battle Resume!!!!!!");
				break; 
				}
			}
			
		}
		
		
	}
	private static int serverTS_On_Pause = -1; 
}
