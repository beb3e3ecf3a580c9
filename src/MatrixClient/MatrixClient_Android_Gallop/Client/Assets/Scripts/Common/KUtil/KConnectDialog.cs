using UnityEngine;
using LitJson;

/// <summary>
/// ConnectDialog normal web connect.
/// </summary>
public class KConnectDialog : KDialogBase
{
	public const float CONNECT_DELAY = 0f;

	/// <summary>
	/// Success callback.
	/// </summary>
	[HideInInspector]
	public NetConnectSuccesCallback successCallback;
	
	/// <summary>
	/// The failed callback.
	/// </summary>
	[HideInInspector]
	public CommCallback failedCallback;

	/// <summary>
	/// The message dialog 提示Dialog. 包含数据连接错误提示.
	/// </summary>
	public KMessageDialog messageDialog;
	
	/// <summary>
	/// The m realtime notice manager 实时广播条, 动态数据更新 机制参数.
	/// </summary>
	public KRealTimeNoticeManager mRealtimeNoticeManager;
	/// <summary>
	/// The animation spr.
	/// </summary>
	public UISprite animSpr;
	/// <summary>
	/// The frame spr.
	/// </summary>
	public UISprite frameSpr;
	
	/// <summary>
	/// A pending request: Update starts it on the next frame and then clears it.
	/// </summary>
	private KNetActionSender mNetActionSender;
	
	private NetAction mNetActionID;
	
	private bool mPlayAnim;
	
	private float mConnectTime;
	
	/// <summary>
	/// The m is connecting. 是否正在Http Request Respnone.
	/// </summary>
	[HideInInspector]
	public bool mIsConnecting;
	
	private float mConnectDelay = -1;
	
	/// <summary>
	/// Connects the server.
	/// </summary>
	/// <param name='netSender'>
	/// Net sender.
	/// </param>
	/// <param name='successCallback'>
	/// Success callback.
	/// </param>
	public void ConnectServer(KNetActionSender netSender, NetConnectSuccesCallback successCallback)
	{
		ConnectServer(netSender, successCallback, null, true);
	}
	
	/// <summary>
	/// 自动检测进度的连接实现
	/// </summary>
	/// <param name='netSender'>
	/// Net sender.
	/// </param>
	/// <param name='successCallback'>
	/// Success callback.
	/// </param>
	/// <param name='failedCallBack'>
	/// Failed call back.
	/// </param>
	/// <param name='mPlayAnim'>
	/// m play animate.
	/// </param>
	public void ConnectServer(KNetActionSender netSender, NetConnectSuccesCallback successCallback, CommCallback failedCallBack, bool mPlayAnim)
	{
		// A second request while one is in flight is refused with a message; the first one
		// continues.
		if (mIsConnecting)
		{   
			messageDialog.Show(KMulLanguage.sGetText("S_CONNECT_QUICKLY"));
			return;
		}
		// Update runs only while this object is active, so opening the dialog is what lets the
		// stored request start.
		OpenDialog();
		mConnectDelay = 0;
		this.successCallback = successCallback;
		this.failedCallback = failedCallBack;
		mNetActionSender = netSender;
		mNetActionID = netSender.netActionID;
		
		if (mPlayAnim)
		{
			
			animSpr.gameObject.SetActive(true);
			frameSpr.gameObject.SetActive(true);
		}
		else
		{
			animSpr.gameObject.SetActive(false);
			frameSpr.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// 网络请求服务器 Json data数据回调
	/// </summary>
	/// <param name='jsonData'>
	/// Json data.
	/// </param>
	public void ConnectCallBack(JsonData jsonData)
	{
		// State is reset and the dialog closed before any callback runs, so a callback may start a
		// new ConnectServer.
		mIsConnecting = false;
		mConnectTime = 0f;
		CloseDialog();

		NetErrResult NetErrResult = (NetErrResult)jsonData["err_code"].toInt();
		if (NetErrResult != NetErrResult.ERR_CODE_NONE)
		{
			string err_message = jsonData["err_message"].toString();
			if (failedCallback == null)
			{
				// An empty handler stands in, so the message dialog always has something to call
				// on close.
				failedCallback = NullCloseProc;
			}
			switch (NetErrResult)
			{
				case NetErrResult.ERR_CODE_CANNOT_CONNECT_TO_HOST:
					messageDialog.Show(null, err_message, failedCallback, null);
				break;
				case NetErrResult.ERR_CODE_TO_UPDATE_PROGRAM:
					messageDialog.Show(err_message, ToUpdateProgram);
				break;
				case NetErrResult.ERR_CODE_TO_UPDATE_RES:
					messageDialog.Show(err_message, ToLoginCheckFile);
				break;
				case NetErrResult.ERR_CODE_RE_LOGIN:
					messageDialog.Show(err_message, ToLoginForRelog);
				break;
				case NetErrResult.ERR_CODE_FORBIDE:
					messageDialog.Show(err_message, ToLoginCheckFile);
					break;
				case NetErrResult.ERR_CODE_SERVER_IS_STOP:
					messageDialog.Show(err_message, ToLoginCheckFile);
					break;
				// No message dialog here; the out-of-AP case goes straight to the AP purchase
				// flow.
				case NetErrResult.ERR_CODE_NO_AP:
					KCharInfoPanelManager.sNeedBuyAp();
					break;
				default:
					if (null != messageDialog)
					{
						messageDialog.Show(null, err_message, failedCallback, null);
					}
					break;
			}
			// Cleared after each failure so the handler is tied to one request.
			failedCallback = null;
		}
		else if (successCallback != null)
		{
			// Exceptions from the success callback are logged and swallowed, keeping this dialog's
			// state as reset above.
			try
			{
				successCallback(jsonData);
			}
			catch (System.Exception e)
			{
				Debug.LogError("Callback Exception !:" + e.ToString());
			}
		}
		else
		{
			Debug.LogWarning("!!!!Not Assign Success callback method!!!");
		}
	}
	
	public void NullCloseProc()
	{
	
	}
	
	public void ToUpdateProgram()
	{
		KCoreManager.GetInst().thridSDK.UpdateProgramDo();
		Application.Quit();
	}
	
	public static void ToLoginCheckFile()
	{
		XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.CHECK_RES, false);
	}
	
	public void ToLoginForRelog()
	{
		XSPlatform_SDK_Manager.sLogOut("null", KLoginManager.InitPanel.LOGIN, false);
	}
	
	
	private void Update()
	{
		// The spinner turns 220 degrees per second, independent of frame rate.
		animSpr.transform.Rotate(0, 0, -220 * Time.deltaTime);
		
		if (mNetActionSender != null)
		{
			
			mIsConnecting = true;
			mConnectTime = 0;
			// The timeout counter restarts when the coroutine starts, not when ConnectServer is
			// called.
			StartCoroutine(KConnectManager.StartConnect(mNetActionSender, ConnectCallBack));
			mNetActionSender = null;
		}
		else if (mIsConnecting)
		{
			mConnectTime += Time.deltaTime;
			// After 20 s with the download unfinished, StopAllCoroutines cancels the request so
			// its callback cannot run after the made-up host error.
			if (mConnectTime >= 20f)
			{
				if (!KConnectManager.sIsWWWLoadOver)
				{ 
					StopAllCoroutines();
					JsonData json = KConnectManager.GetConnectErrorData(KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST);
					ConnectCallBack(json);
					Debug.LogError(" [  Connect time out ~~~~~~~~] ");
				}
			}
		}
	}
}
