/*
 * Runs the global chat window. It validates and sends messages as SEND_GLOBAL_MESSAGE requests,
 * with a level gate, a length limit and a cooldown. Each reply goes to the global chat cache,
 * which hands new entries back through AddNewMessageContent. That method keeps at most
 * MAX_CHAT_CONTENT modules, stacks them vertically with the newest on top, and puts the newest
 * text on the character bar through KCharInfoPanelManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class KChatRoomManager : MonoBehaviour
{
	/// <summary>
	/// 当前台词超过50字,就只显示前50字,超过50字的地方显示省略号
	/// </summary>

	public const int MAX_TEXT_NUM = 50;
	/// <summary>
	/// 最大存储的聊天记录,超过条数之后,就删除之前的一部分.
	/// </summary>
	public const int MAX_CHAT_CONTENT = 30;

	/// <summary>
	/// Not read by any method shown here.
	/// </summary>
	public const int LINE_SIZE = 30;
	public KSendEmailToGM_Panel sendEmailToGMPanel;

	public UIInput mInput_ChatMessage;
	public UIButton mButton_SendMessage;
	public UIButton mButton_CloseWindow;
	/// <summary>
	/// A send is blocked until the cooldown counter started at 1 reaches this value, which takes
	/// about 4 seconds.
	/// </summary>
	public static float SEND_MESSAGE_DELAY = 5f;

	public KCharInfoPanelManager mChatInfoPanelManager;
	public EquipViewScript mEquipViewScript;
	public KChatContentModule mChatContentModuleBase;
	public UIDraggablePanel draggedPanel_ChatContents;
	[HideInInspector]
	public List<KChatContentModule> mChatContentModules = new List<KChatContentModule>();
	public GameObject mChatContentModuleParent;
	public GameObject mPanelObj;

	private void Awake()
	{
		ValvaVio_Caches.sGlobalChatChannelCache.mChatRoomManager = this;
	}

	private bool opendPanel;
	/// <summary>
	/// 0 means a message may be sent. A successful send sets it to 1, and Update adds frame time
	/// until it reaches SEND_MESSAGE_DELAY, then resets it to 0.
	/// </summary>
	private float mSendMessageDelay = 0f;

	void Start()
	{
		UIEventListener.Get(mButton_SendMessage.gameObject).onClick = BtnCallback_SendMessage;
		UIEventListener.Get(mButton_CloseWindow.gameObject).onClick = BtnCallback_CloseWindow;

		Vector3 localPos = mChatContentModuleParent.transform.localPosition;
		// The parent's position is multiplied by its own scale once at start; with x 100 and scale
		// 0.5, x becomes 50.
		localPos.x *= mChatContentModuleParent.transform.localScale.x;
		localPos.y *= mChatContentModuleParent.transform.localScale.y;
		mChatContentModuleParent.transform.localPosition = localPos;
		mInput_ChatMessage.defaultText = KMulLanguage.sGetText("S_INPUT_CHAT_HINT");
	}

	private void BtnCallback_CloseWindow(GameObject go)
	{
		Debug.Log("CloseWindow");
		CloseChatRoomPanel();
	}

	public void OpenChatRoomPanel()
	{
		draggedPanel_ChatContents.gameObject.SetActive(true);
		mPanelObj.SetActive(true);
		opendPanel = true;

		Transform parentTrans = transform;
		UILabel[] labels = {
			parentTrans.FindChild("Title").GetComponentInChildren<UILabel>(),
			parentTrans.FindChild("Button_Send").GetComponentInChildren<UILabel>()
		};

		string[] strs = 
		{
			"S_CHAT_ROOM_TITLE",
			"S_SEND_MESSAGE"
		};
		KMulLanguage.sSetLabelText(labels, strs);


		// Opening the window clears any running cooldown.
		mSendMessageDelay = 0f;
		StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
	}

	public void CloseChatRoomPanel()
	{

		draggedPanel_ChatContents.gameObject.SetActive(false);
		mPanelObj.SetActive(false);
		StageInput.status = StageInput.StageSceneStatus.STATUS_STAGE;
	}

	private void Update()
	{
		if (mSendMessageDelay > 0)
		{
			mSendMessageDelay += Time.deltaTime;
			if (mSendMessageDelay >= SEND_MESSAGE_DELAY)
			{
				mSendMessageDelay = 0f;
			}
		}
	}

	private void BtnCallback_SendMessage(GameObject go)
	{
		// The level gate matches the chat-bar threshold in KCharInfoPanelManager, but the hint
		// shows the configured level itself (minLevel + 1).
		int minLevel = KGameData.sJsObjData_GameStaticValues["CHAT_TALK_LEVEL"].toInt() - 1;
		if (ValvaVio_Caches.sCharData.mLevel < minLevel)
		{ 
			KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_SEND_GLOBAL_MESSAGE_LIMIT", "" + (minLevel + 1)));
			return;
		}

		if (mSendMessageDelay != 0)
		{
			KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_CHAT_TOO_QUICKLY"));
			return;
		}

		string message = mInput_ChatMessage.text;
		// An empty message, or one over 50 characters, gets an error dialog instead of a request.
		if (message.Length >= 1 && message.Length <= MAX_TEXT_NUM)
		{ 
			KCoreManager.sGetConnectPanel().Connect(NetAction.SEND_GLOBAL_MESSAGE, GNID_SendGobalMessage, NCDCallback_SendGobalMessage);
		}
		else
		{ 
			KCoreManager.sGetConnectPanel().messageDialog.Show(KMulLanguage.sGetText("S_INVALID_TEXT_FORMAT"));
		}
	}

	/// <summary>
	/// Timestamp of the newest stored message, or 0 when none is stored; the server uses it as
	/// last_ts.
	/// </summary>
	public int GetLastChatContentDataTS()
	{
		int last_ts = 0;
		if (mChatContentModules.Count > 0)
		{ 
			last_ts = this.mChatContentModules[this.mChatContentModules.Count - 1]._mChatContent.dateTS;
		}
		return last_ts;
	}

	private string GNID_SendGobalMessage()
	{ 
		SimpleJSON.JSONClass jo = new SimpleJSON.JSONClass();
		jo["msg"] = mInput_ChatMessage.text;

		int last_ts = GetLastChatContentDataTS();
		jo["last_ts"].AsInt = last_ts;
		int top = 0;
		jo["top"].AsInt = top;
		// Request body: the input text, the newest timestamp and a top field that is always 0.
		return jo.ToJsonString();
	}

	public void ShareBattleReplay(int replayID, string plusStr)
	{
		SimpleJSON.JSONClass jo = new SimpleJSON.JSONClass();
		plusStr = string.Empty + plusStr + string.Empty;
		jo["msg"] = plusStr;

		int last_ts = GetLastChatContentDataTS();
		jo["last_ts"].AsInt = last_ts;
		int top = 0;
		jo["top"].AsInt = top;
		// Sent with the given text instead of the input field, plus the replay id, and it shares
		// the same reply callback.
		jo["replay_id"].AsInt = replayID;
		KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.SEND_GLOBAL_MESSAGE, jo.ToJsonString(), NCDCallback_SendGobalMessage);
	}

	private void NCDCallback_SendGobalMessage(JsonData jsonData)
	{
		// Starts the cooldown, hands the reply to the chat cache and clears the input.
		mSendMessageDelay = 1f;
		ValvaVio_Caches.sGlobalChatChannelCache.InitByJsonData(jsonData);
		if (opendPanel)
		{
			this.draggedPanel_ChatContents.ResetPosition();
		}
		mInput_ChatMessage.text = string.Empty;
	}

	public void UpdateChatBarText()
	{
		int contentCount = mChatContentModules.Count;
		if (contentCount > 0)
		{
			KChatContentModule chatDataModule = mChatContentModules[contentCount - 1];
			// The bar preview is limited by XSGameUtil using 24 per line and a "......" tail.
			int perLineSize = 24;
			string tempStr = chatDataModule.GetFullMessage();
			tempStr = XSGameUtil.sGetLimitedLabelText(tempStr, perLineSize, "......");
			mChatInfoPanelManager.mChatInputText.text = tempStr;
		}
		else
		{
			mChatInfoPanelManager.mChatInputText.text = string.Empty;
		}
	}

	public void ResetDragPanel()
	{
	}

	public void AddNewMessageContent(List<KChatContent> newChatContents)
	{
		if (newChatContents == null || newChatContents.Count == 0)
		{ 
			return;
		}

		int newContentSize = this.mChatContentModules.Count + newChatContents.Count;
		// Oldest modules are removed first; 28 stored plus 5 new gives 33, so min(3, 28) = 3 are
		// destroyed. With 28 stored and 40 new, all 28 are removed and the list ends holding 40.
		int serverChatNum = Math.Min(newContentSize - MAX_CHAT_CONTENT, this.mChatContentModules.Count);
		if (newContentSize > MAX_CHAT_CONTENT)
		{
			for (int i = 0; i < serverChatNum; i++)
			{ 
				UnityEngine.Object.Destroy(mChatContentModules[i].gameObject);
			}
			mChatContentModules.RemoveRange(0, serverChatNum);
		}

		for (int i = 0; i < newChatContents.Count; i++)
		{ 
			AddChatContentModule(newChatContents[i]);
		}
		UpdateChatBarText();
	}
	
	private void AddChatContentModule(KChatContent content)
	{
		int oldChatNum = mChatContentModules.Count;
		GameObject newContentObj = (GameObject)Instantiate(mChatContentModuleBase.gameObject);
		newContentObj.transform.parent = mChatContentModuleParent.transform;
		float localY = 0f;
		float chatMargin = 10f;
		// Every new module starts at x 0 and y -10 under the shared parent.
		newContentObj.transform.localPosition = new Vector3(localY, -chatMargin);
		newContentObj.transform.localScale = new Vector3(1, 1,1 );

		KChatContentModule newChatModule = newContentObj.GetComponent<KChatContentModule>();

		int defaultLabelWidth = 640;
		int perCharFix = 6;
		int size = newChatModule.label_ChatMessage.font.size;

		// Short nicknames widen the message line; "Bob" gives 6 - 4 = 2, so with a font size of 20
		// the width becomes 640 + 40 = 680. Nicknames of 5 or more characters keep the prefab
		// width.
		int diffNickLength = perCharFix - (content.nickName.Length + 1);
		if (diffNickLength > 0)
		{
			newChatModule.label_ChatMessage.lineWidth = defaultLabelWidth + diffNickLength * size;
		}
		newChatModule.Init(content);
		newChatModule.mChatRoomManager = this;
		// Walks from the newest stored module to the oldest, placing each 6 units below the one
		// after it. With a new message 40 high, the previous newest moves to -10 - 40 - 6 = -56.
		for (int i = oldChatNum - 1; i >= 0; i--)
		{
			KChatContentModule oldChatModule = mChatContentModules[i];
			Vector3 locPos = oldChatModule.transform.localPosition;
			float oldY = locPos.y;
			int chatMessageMargin = 6;
			if (i == oldChatNum - 1)
			{ 
				locPos.y = newChatModule.transform.localPosition.y - newChatModule.label_ChatMessage.Height - chatMessageMargin;
			}
			else
			{ 
				locPos.y =  mChatContentModules[i + 1].transform.localPosition.y - mChatContentModules[i + 1].label_ChatMessage.Height - chatMessageMargin;
			}
			oldChatModule.transform.localPosition = locPos;
		}

		mChatContentModules.Add(newChatModule);
		
	}

	public void OnSubmit(string obj)
	{
		// Input longer than 50 characters is cut to its first 50.
		if (obj.Length > MAX_TEXT_NUM)
		{
			obj = obj.Substring(0, MAX_TEXT_NUM);
		}
		mInput_ChatMessage.text = obj;
	}
}
