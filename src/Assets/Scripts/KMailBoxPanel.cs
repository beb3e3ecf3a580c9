/*
 * Shows the player's mailbox. OpenPanel asks the server for mailbox data through mConnectPanel,
 * and the reply handler turns each JSON entry into a MailBoxRecord, sorts the list newest first
 * and builds the System tab. InitPanel rebuilds the scrolling grid from mMailBoxRecords for one
 * tab, cloning the row template once per matching record, and decides which action buttons show
 * from mNowBoxRecord. Delete requests remove the matching records locally only in their success
 * callbacks, then rebuild the current tab. Closing clears the cached records and the mailbox hint
 * counter before running the caller's close callback.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using SimpleJSON;

public class KMailBoxPanel : MonoBehaviour, KSubPanelBase
{
	/// <summary>
	/// One mail entry as parsed from the server's msg_data array; rows in the grid are built from
	/// these.
	/// </summary>
	public class MailBoxRecord
	{
		public long mSend_CharUID;

		public string mSenderName;

		public string mMessage;

		/// <summary>
		/// Timestamp from date_ts; it is the only sort key, with larger values listed first.
		/// </summary>
		public int mDateTS;

		public KMailBoxPanel.MailType mType;

		public KMailBoxPanel.MailKind mKind;

		public long mMailID;

		/// <summary>
		/// Extra payload from plus_data; for Battle_Replay mail it must hold an integer battle data
		/// id, since BtnCallback_PlayReplay parses it with int.Parse.
		/// </summary>
		public string mPlustData;
	}

	/// <summary>
	/// Tabs share the numeric order of MailType (System 0, Friend 1), and InitPanel relies on this
	/// by casting a tag straight to a type.
	/// </summary>
	public enum MailBoxTag
	{
		System,
		Friend
	}

	public enum MailType
	{
		System,
		Friend
	}

	/// <summary>
	/// Kind only changes behaviour for System mail: GM enables Reply and Battle_Replay enables the
	/// replay button.
	/// </summary>
	public enum MailKind
	{
		Normal,
		Battle_Replay,
		GM
	}

	public UIButton mButton_Tag_System;

	public UIButton mButton_Tag_Friend;

	public UIButton mButton_Close;

	public KSendFriendMessageSubPanel mSendFriendMessageSubPanel;

	public UIButton mButton_Reply;

	public UIButton mButton_ToFriendPanel;

	public UIButton mButton_DeleteRecord;

	public UIButton mButton_DeleteAllRecord;

	public UIButton mButton_PlayReplay;

	public UILabel mLabel_MessageContent;

	public UILabel mLabel_MessageDate;

	public UILabel mLabel_MessageTitle;

	public KConnectPanel mConnectPanel;

	public KMailBoxRecordSender mMailBoxRecordSenderBase;

	public KMainSceneManager mMainSceenManager;

	private KMailBoxPanel.MailBoxTag mNowTag;

	public UIGrid mGrid;

	public UIDraggablePanel mDraggedPanel;

	/// <summary>
	/// Record whose details the panel acts on; Reply, Delete and PlayReplay all do nothing while it
	/// is null.
	/// </summary>
	[HideInInspector]
	public KMailBoxPanel.MailBoxRecord mNowBoxRecord;

	[HideInInspector]
	public List<KMailBoxRecordSender> mListMailBoxSender = new List<KMailBoxRecordSender>();

	/// <summary>
	/// Full list for both tabs; InitPanel filters it by type each time it rebuilds.
	/// </summary>
	public List<KMailBoxPanel.MailBoxRecord> mMailBoxRecords = new List<KMailBoxPanel.MailBoxRecord>();

	private CommCallback mCloseCallback;

	private void Awake()
	{
		UIEventListener.Get(this.mButton_Close.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_Close);
		UIEventListener.Get(this.mButton_Tag_System.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_Tag_System);
		UIEventListener.Get(this.mButton_Tag_Friend.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_Tag_Friend);
		UIEventListener.Get(this.mButton_ToFriendPanel.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_ToFriendPanel);
		UIEventListener.Get(this.mButton_DeleteRecord.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_DeleteRecord);
		UIEventListener.Get(this.mButton_DeleteAllRecord.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_DeleteAllRecord);
		UIEventListener.Get(this.mButton_Reply.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_Reply);
		UIEventListener.Get(this.mButton_PlayReplay.gameObject).onClick = new UIEventListener.VoidDelegate(this.BtnCallback_PlayReplay);
	}

	/// <summary>
	/// Hides the row template so only its clones appear, stores the close callback, and defers
	/// showing the panel until the mailbox data request succeeds.
	/// </summary>
	public void OpenPanel(CommCallback closeCallback)
	{
		this.mMailBoxRecordSenderBase.gameObject.SetActive(false);
		this.mCloseCallback = closeCallback;
		this.mConnectPanel.Connect(NetAction.GET_MAILBOX_DATA, null, new NetConnectSuccesCallback(this.NCDCallback_GET_MAILBOX_DATA));
	}

	public void ClosePanel()
	{
		this.BtnCallback_Close(null);
	}

	/// <summary>
	/// Destroys the existing rows, then clones the template for every record whose type matches the
	/// tab, selecting the first clone. The tag buttons and localized labels are refreshed at the
	/// end.
	/// </summary>
	private void InitPanel(KMailBoxPanel.MailBoxTag tag)
	{
		this.mNowTag = tag;
		// The sender list is rebuilt alongside the grid so UnSelectAllBoxSender only touches live
		// rows.
		this.mListMailBoxSender.Clear();
		KMailBoxRecordSender[] componentsInChildren = this.mGrid.GetComponentsInChildren<KMailBoxRecordSender>();
		// Resets the scroll position so a shorter new list does not open scrolled past its end.
		this.mDraggedPanel.ResetPosition();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			// Destroy takes effect at the end of the frame, so the row is detached first to keep
			// it out of the grid's Reposition below.
			componentsInChildren[i].transform.parent = null;
			UnityEngine.Object.Destroy(componentsInChildren[i].gameObject);
		}
		// Example: MailBoxTag.Friend (1) becomes MailType.Friend (1).
		KMailBoxPanel.MailType mailType = (KMailBoxPanel.MailType)tag;
		int num = 0;
		for (int j = 0; j < this.mMailBoxRecords.Count; j++)
		{
			if (this.mMailBoxRecords[j].mType == mailType)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(this.mMailBoxRecordSenderBase.gameObject) as GameObject;
				gameObject.SetActive(true);
				Transform transform = gameObject.transform;
				transform.parent = this.mGrid.transform;
				transform.localScale = new Vector3(1f, 1f, 1f);
				transform.localPosition = Vector3.zero;
				KMailBoxRecordSender component = gameObject.GetComponent<KMailBoxRecordSender>();
				component.Init(this.mMailBoxRecords[j], this);
				this.mListMailBoxSender.Add(component);
				// Only the first matching record is selected, which is the newest one given the
				// descending sort.
				if (num == 0)
				{
					component.SetSelect(true);
				}
				num++;
			}
		}
		// With no rows for this tab, the detail labels are blanked and every action button is
		// hidden.
		if (num == 0)
		{
			this.mLabel_MessageContent.text = string.Empty;
			this.mLabel_MessageDate.text = string.Empty;
			this.mLabel_MessageTitle.text = string.Empty;
			this.mButton_DeleteRecord.gameObject.SetActive(false);
			this.mButton_Reply.gameObject.SetActive(false);
			this.mButton_DeleteAllRecord.gameObject.SetActive(false);
			this.mButton_PlayReplay.gameObject.SetActive(false);
		}
		else if (this.mNowBoxRecord != null)
		{
			// This method never assigns mNowBoxRecord itself, so the buttons follow whatever
			// record it holds at this point. Friend mail can be replied to; System mail can be
			// replied to only when it is GM mail and replayed only when it is Battle_Replay.
			if (this.mNowBoxRecord.mType == KMailBoxPanel.MailType.Friend)
			{
				this.mButton_Reply.gameObject.SetActive(true);
			}
			else if (this.mNowBoxRecord.mType == KMailBoxPanel.MailType.System)
			{
				this.mButton_Reply.gameObject.SetActive(false);
				this.mButton_PlayReplay.gameObject.SetActive(false);
				KMailBoxPanel.MailKind mKind = this.mNowBoxRecord.mKind;
				if (mKind != KMailBoxPanel.MailKind.GM)
				{
					if (mKind == KMailBoxPanel.MailKind.Battle_Replay)
					{
						this.mButton_PlayReplay.gameObject.SetActive(true);
					}
				}
				else
				{
					this.mButton_Reply.gameObject.SetActive(true);
				}
			}
			// Delete buttons show whenever there are rows and a current record.
			this.mButton_DeleteRecord.gameObject.SetActive(true);
			this.mButton_DeleteAllRecord.gameObject.SetActive(true);
		}
		else
		{
			this.mButton_DeleteRecord.gameObject.SetActive(false);
			this.mButton_DeleteAllRecord.gameObject.SetActive(false);
			this.mButton_PlayReplay.gameObject.SetActive(false);
		}
		// The Reposition call and the repositionNow flag both ask the grid to lay out the new
		// children.
		this.mGrid.Reposition();
		this.mGrid.repositionNow = true;
		switch (tag)
		{
		case KMailBoxPanel.MailBoxTag.System:
			this.mButton_Tag_Friend.GetComponent<KTagButton>().SetSelect(false);
			this.mButton_Tag_System.GetComponent<KTagButton>().SetSelect(true);
			break;
		case KMailBoxPanel.MailBoxTag.Friend:
			this.mButton_Tag_Friend.GetComponent<KTagButton>().SetSelect(true);
			this.mButton_Tag_System.GetComponent<KTagButton>().SetSelect(false);
			break;
		}
		// Button captions are looked up by child path, so renaming these scene objects breaks
		// localization here.
		Transform transform2 = base.transform.FindChild("Anchor").FindChild("Main");
		UILabel[] array = new UILabel[]
		{
			transform2.FindChild("Button_DeleteMessage").GetComponentInChildren<UILabel>(),
			transform2.FindChild("Button_PlayReplay").GetComponentInChildren<UILabel>(),
			transform2.FindChild("Button_ReplyMessage").GetComponentInChildren<UILabel>()
		};
		string[] labelTextArray = new string[]
		{
			"S_DELETE",
			"S_REPLAY",
			"S_REPLY"
		};
		KMulLanguage.sSetLabelText(array, labelTextArray);
		this.mButton_Close.GetComponentInChildren<UISprite>().panel.Refresh();
	}

	/// <summary>
	/// Also used by ClosePanel and ToFriendPanel. It drops every cached record and subtracts the
	/// mailbox counter from the main scene's hint count before zeroing it, so the hint is not
	/// reduced twice.
	/// </summary>
	public void BtnCallback_Close(GameObject obj)
	{
		base.gameObject.SetActive(false);
		this.mListMailBoxSender.Clear();
		this.mMailBoxRecords.Clear();
		this.mNowBoxRecord = null;
		this.mMainSceenManager.ReduceRollButtonHintNum(ValvaVio_Caches.sCounterCache.mMailBox);
		ValvaVio_Caches.sCounterCache.mMailBox = 0;
		if (this.mCloseCallback != null)
		{
			this.mCloseCallback();
		}
	}

	/// <summary>
	/// Builds a request body with type 0.
	/// </summary>
	private string GNID_RESET_COUNTER_TO_ZERO()
	{
		JSONClass jsonClass = new JSONClass();
		jsonClass["type"].AsInt = 0;
		return jsonClass.ToJsonString();
	}

	private void NCDCallback_RESET_COUNTER_TO_ZERO(JsonData jsonData)
	{
		ValvaVio_Caches.sCounterCache.mMailBox = 0;
	}

	/// <summary>
	/// Skips the rebuild when the tab is already showing, so re-clicking keeps the current
	/// selection and scroll position.
	/// </summary>
	public void BtnCallback_Tag_System(GameObject obj)
	{
		if (this.mNowTag == KMailBoxPanel.MailBoxTag.System)
		{
			return;
		}
		this.InitPanel(KMailBoxPanel.MailBoxTag.System);
	}

	public void BtnCallback_Tag_Friend(GameObject obj)
	{
		if (this.mNowTag == KMailBoxPanel.MailBoxTag.Friend)
		{
			return;
		}
		this.InitPanel(KMailBoxPanel.MailBoxTag.Friend);
	}

	public void BtnCallback_ToFriendPanel(GameObject obj)
	{
		this.BtnCallback_Close(null);
		this.mMainSceenManager.OpenSubPanel(KMainSceneManager.SubPanel.FRIEND);
	}

	/// <summary>
	/// Sends the current record's mail_id; the local list changes only after the server confirms.
	/// </summary>
	public void BtnCallback_DeleteRecord(GameObject obj)
	{
		if (this.mNowBoxRecord != null)
		{
			this.mConnectPanel.Connect(NetAction.DELETE_MAIL_RECORD, new GetNetActionData(this.GNID_DELETE_MAIL_RECORD), new NetConnectSuccesCallback(this.NCDCallback_DELETE_MAIL_RECORD));
		}
	}

	/// <summary>
	/// Deletes every mail of the current tab's type on the server, not just the selected one; a
	/// current record is still required before the request is sent.
	/// </summary>
	public void BtnCallback_DeleteAllRecord(GameObject obj)
	{
		if (this.mNowBoxRecord != null)
		{
			this.mConnectPanel.Connect(NetAction.DELETE_ALL_MAIL_BY_TYPE, new GetNetActionData(this.GNID_DELETE_ALL_RECORD), new NetConnectSuccesCallback(this.NCDCallback_DELETE_ALL_RECORD));
		}
	}

	public void BtnCallback_Reply(GameObject obj)
	{
		if (this.mNowBoxRecord != null)
		{
			switch (this.mNowBoxRecord.mType)
			{
			case KMailBoxPanel.MailType.Friend:
				this.mSendFriendMessageSubPanel.OpenPanel(this.mNowBoxRecord.mSend_CharUID, this.mNowBoxRecord.mSenderName);
				break;
			case KMailBoxPanel.MailType.System:
			{
				KMailBoxPanel.MailKind mKind = this.mNowBoxRecord.mKind;
				if (mKind == KMailBoxPanel.MailKind.GM)
				{
					// Opens the GM message panel with the sender id cast to int.
					KCoreManager.GetInst().mCharInfoPanelManager.sendEmailToGMPanel.OpenPanel((int)this.mNowBoxRecord.mSend_CharUID);
				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Replay runs only for Battle_Replay mail. Its end callback reloads the main scene and reopens
	/// this panel.
	/// </summary>
	public void BtnCallback_PlayReplay(GameObject go)
	{
		if (this.mNowBoxRecord != null && this.mNowBoxRecord.mKind == KMailBoxPanel.MailKind.Battle_Replay)
		{
			int battleDataId = int.Parse(this.mNowBoxRecord.mPlustData);
			SKBattleDataManager.StartReplay(this.mConnectPanel, battleDataId, new CommCallbackWithObj(this.BattleEndProc));
			Debug.Log("record ID:" + battleDataId);
		}
	}

	/// <summary>
	/// Marks the mailbox as the sub panel to open, then loads the main scene through the loading
	/// screen.
	/// </summary>
	public void BattleEndProc(object obj)
	{
		KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.MAILBOX);
		KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
	}

	/// <summary>
	/// Success handler for the mailbox request: it shows the panel, replaces all records with the
	/// reply's entries and opens the System tab. With no msg_data, the list is left empty.
	/// </summary>
	private void NCDCallback_GET_MAILBOX_DATA(JsonData jsonData)
	{
		base.gameObject.SetActive(true);
		this.mMailBoxRecords.Clear();
		if (jsonData.Contains("msg_data"))
		{
			JsonData jsonData2 = jsonData["msg_data"];
			for (int count = jsonData2.Count, i = 0; i < count; i++)
			{
				KMailBoxPanel.MailBoxRecord mailBoxRecord = new KMailBoxPanel.MailBoxRecord();
				// The type and kind integers are cast directly, so server values must follow the
				// MailType and MailKind numbering.
				KMailBoxPanel.MailType mailType = (KMailBoxPanel.MailType)jsonData2[i]["type"].toInt();
				mailBoxRecord.mDateTS = jsonData2[i]["date_ts"].toInt();
				mailBoxRecord.mMessage = jsonData2[i]["message"].toString();
				mailBoxRecord.mSend_CharUID = jsonData2[i]["send_char_uid"].toLong();
				mailBoxRecord.mType = mailType;
				mailBoxRecord.mKind = (KMailBoxPanel.MailKind)jsonData2[i]["kind"].toInt();
				mailBoxRecord.mMailID = jsonData2[i]["mail_id"].toLong();
				mailBoxRecord.mPlustData = jsonData2[i]["plus_data"].toString();
				// Friend mail uses the sender's name from the reply. System mail shows a localized
				// system label, and GM mail instead shows a fixed label wrapped in the configured
				// colour prefix.
				if (mailType == KMailBoxPanel.MailType.Friend)
				{
					mailBoxRecord.mSenderName = jsonData2[i]["sender_name"].toString();
				}
				else
				{
					mailBoxRecord.mSenderName = KMulLanguage.sGetText("S_SYSTEM_INFO");
					if (mailBoxRecord.mKind == KMailBoxPanel.MailKind.GM)
					{
						mailBoxRecord.mSenderName = ValvaVio_Caches.gmNickNameColor + "[GM来信][-]";
					}
				}
				this.mMailBoxRecords.Add(mailBoxRecord);
			}
			// Sorts in descending order. Example: date_ts values 100 and 200 compare as 1, so the
			// mail with 200 is placed first.
			this.mMailBoxRecords.Sort((KMailBoxPanel.MailBoxRecord left, KMailBoxPanel.MailBoxRecord right) => (left.mDateTS < right.mDateTS) ? 1 : ((left.mDateTS == right.mDateTS) ? 0 : -1));
		}
		// The System tab always opens first after loading, whatever tab was shown before.
		this.InitPanel(KMailBoxPanel.MailBoxTag.System);
		Transform transform = base.transform.FindChild("Anchor").FindChild("Main");
		UILabel[] array = new UILabel[]
		{
			transform.FindChild("Title").GetComponentInChildren<UILabel>(),
			transform.FindChild("Button_Tag_System").GetComponentInChildren<UILabel>(),
			transform.FindChild("Button_Tag_Friend").GetComponentInChildren<UILabel>(),
			transform.FindChild("Button_DeleteAllMessage").GetComponentInChildren<UILabel>(),
			transform.FindChild("Button_ToFriendPanel").GetComponentInChildren<UILabel>()
		};
		string[] labelTextArray = new string[]
		{
			"S_MAILBOX_TITLE",
			"S_SYSTEM",
			"S_EMAIL",
			"S_ALL_DELETE",
			"S_FRIENDS"
		};
		KMulLanguage.sSetLabelText(array, labelTextArray);
	}

	/// <summary>
	/// Clears the highlight on every row in the current tab, for example before another row is
	/// selected.
	/// </summary>
	public void UnSelectAllBoxSender()
	{
		foreach (KMailBoxRecordSender current in this.mListMailBoxSender)
		{
			current.SetSelect(false);
		}
	}

	private string GNID_DELETE_MAIL_RECORD()
	{
		JSONClass jsonClass = new JSONClass();
		jsonClass["mail_id"].AsLong = this.mNowBoxRecord.mMailID;
		return jsonClass.ToJsonString();
	}

	/// <summary>
	/// Removes at most one record, the first whose id matches the id echoed by the server, then
	/// rebuilds the same tab.
	/// </summary>
	private void NCDCallback_DELETE_MAIL_RECORD(JsonData jsonData)
	{
		long num = jsonData["mail_id"].toLong();
		for (int i = 0; i < this.mMailBoxRecords.Count; i++)
		{
			if (this.mMailBoxRecords[i].mMailID == num)
			{
				this.mMailBoxRecords.RemoveAt(i);
				break;
			}
		}
		this.InitPanel(this.mNowTag);
	}

	/// <summary>
	/// The tab's enum value is sent as the mail type, relying on the shared numbering of tags and
	/// types.
	/// </summary>
	private string GNID_DELETE_ALL_RECORD()
	{
		JSONClass jsonClass = new JSONClass();
		jsonClass["type"].AsInt = (int)this.mNowTag;
		return jsonClass.ToJsonString();
	}

	/// <summary>
	/// Removes records whose type matches the type echoed by the server. Matches are collected
	/// first, because removing inside the index loop would skip the entry after each removal.
	/// </summary>
	private void NCDCallback_DELETE_ALL_RECORD(JsonData jsonData)
	{
		KMailBoxPanel.MailType mailType = (KMailBoxPanel.MailType)jsonData["type"].toInt();
		List<KMailBoxPanel.MailBoxRecord> list = new List<KMailBoxPanel.MailBoxRecord>();
		for (int i = 0; i < this.mMailBoxRecords.Count; i++)
		{
			if (this.mMailBoxRecords[i].mType == mailType)
			{
				list.Add(this.mMailBoxRecords[i]);
			}
		}
		for (int j = 0; j < list.Count; j++)
		{
			this.mMailBoxRecords.Remove(list[j]);
		}
		this.InitPanel(this.mNowTag);
	}
}
