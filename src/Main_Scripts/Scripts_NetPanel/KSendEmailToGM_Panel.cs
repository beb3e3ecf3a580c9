/*
 * Panel for writing a short message to the GM whose id is passed to OpenPanel. Send refuses empty
 * text, the untouched placeholder, or more than 50 characters; otherwise it posts gm_id and msg.
 * Success and failure both reset the input to its placeholder and hide the panel, and success also
 * shows a confirmation.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KSendEmailToGM_Panel : MonoBehaviour {
	
	public UIButton			closeButton;
	public UIInput			input;
	public UIButton			sendButton;
	private int 			gmID;
	
	void Awake()
	{
		UIEventListener.Get(closeButton.gameObject).onClick			= BtnCallback_Close;
		UIEventListener.Get(sendButton.gameObject).onClick			= BtnCallback_Send;
	}
	
	public void OpenPanel(int gmID)
	{
		gameObject.SetActive(true);
		this.gmID					= gmID;

		input.text					= input.defaultText;
	}	
	
	void BtnCallback_Send(GameObject go)
	{
		if(string.IsNullOrEmpty(input.text) || input.text.CompareTo(input.defaultText) == 0)
		{
			KCoreManager.sGetConnectPanel().messageDialog.Show(KMulLanguage.sGetText("S_BUG_REPORT_HINT_1"));			
			return;				// 没有输入错误报告
		}

		// The length check uses the string's character count: exactly 50 passes and 51 is refused.
		int max = 50;
		if(input.text.Length > max)
		{
			KCoreManager.sGetConnectPanel().messageDialog.Show("输入无效！");			
			return;				// 输入的字数过多
		}

		KCoreManager.sGetConnectPanel().Connect(NetAction.SEND_EMAIL_TO_GM, GNID_Send, NCDCallback_Send, SendFailed);
	}
	
	string GNID_Send()
	{
		JSONClass		jsonClass 					= new JSONClass();
		jsonClass["gm_id"].AsInt					= this.gmID;
		jsonClass["msg"]							= input.text;
		return jsonClass.ToJsonString();
	}
	
	void NCDCallback_Send(JsonData jsonData)
	{
		input.text									= input.defaultText;
		KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("信息已发送!");
		gameObject.SetActive(false);
	}

	void	SendFailed()
	{
		input.text									= input.defaultText;
		gameObject.SetActive(false);
	}

	void 	BtnCallback_Close(GameObject go)
	{
		Close();
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}

}
