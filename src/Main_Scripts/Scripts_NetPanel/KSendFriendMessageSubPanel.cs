/*
 * Panel for sending a text message to a friend. OpenPanel localizes its labels, resets the input
 * to the placeholder, and stores the friend uid and display name. Send checks the input and posts
 * f_char_uid and the message, and on success a dialog is shown whose callback closes the panel.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KSendFriendMessageSubPanel : MonoBehaviour
{
	public UIButton		mButton_CLose;
	public UIButton		mButton_Send;

	public UILabel		mLabel_SendWho;			// 发送给谁，显示为：“发送给 ***”

	public UIInput		mInput_MessgeContent;

	private long		mFriendCharUID			= 0;

	void	Awake()
	{
		UIEventListener.Get(mButton_CLose.gameObject).onClick = BtnCallback_Close;
		UIEventListener.Get(mButton_Send.gameObject).onClick = BtnCallback_Send;
	}

	public void	OpenPanel(long f_char_uid, string name)
	{
		gameObject.SetActive(true);

		Transform right							= transform.FindChild("Anchor");
		Transform label							= right.FindChild("Button_Send");
		// labels and strs are paired by index, so the send button's label gets S_SEND_MESSAGE and
		// Label_HintSend gets S_SEND_WHO. The lookups rely on child objects named Anchor,
		// Button_Send and Label_HintSend.
		UILabel[] labels	= { label.GetComponentInChildren<UILabel>(), right.FindChild("Label_HintSend").GetComponent<UILabel>() };
		string[] strs		= { "S_SEND_MESSAGE", "S_SEND_WHO" };
		KMulLanguage.sSetLabelText(labels, strs);

		mInput_MessgeContent.text				= mInput_MessgeContent.defaultText;
		mFriendCharUID							= f_char_uid;
		mLabel_SendWho.text						= name;
	}

	void BtnCallback_Close(GameObject obj)
	{
		gameObject.SetActive(false);
	}

	void BtnCallback_Send(GameObject obj)
	{
		string message							= mInput_MessgeContent.text;

		// 验证是否为空
		if(string.IsNullOrEmpty(message) || message == mInput_MessgeContent.defaultText)
		{
			KCoreManager.sGetConnectPanel().messageDialog.Show(KMulLanguage.sGetText("S_PLZ_INPUT_VALID_DATA"));
			return;
		}

		KCoreManager.sGetConnectPanel().Connect(NetAction.SEND_FRIEND_MESSAGE, GNID_SendFriendMessage, NCDCallback_SendFriendMessage);
	}

	string GNID_SendFriendMessage()
	{
		JSONClass jsonClass						= new JSONClass();
		jsonClass["f_char_uid"].AsLong			= mFriendCharUID;
		// Newlines are removed before sending, so "a\nb" goes out as "ab".
		jsonClass["message"]					= mInput_MessgeContent.text.Replace("\n", string.Empty);
		return jsonClass.ToJsonString();
	}

	void NCDCallback_SendFriendMessage(JsonData jsonData) // 发送成功后，弹出确定窗口，确定之后关闭本子面板。
	{
		KCoreManager.sGetConnectPanel().messageDialog.Show(KMulLanguage.sGetText("S_MESSAGE_SENDED"), SuccessEndProc);
		// The input resets at once, before the dialog's callback closes the panel.
		mInput_MessgeContent.text = mInput_MessgeContent.defaultText;
	}

	void SuccessEndProc()
	{
		BtnCallback_Close(null);
	}
}
