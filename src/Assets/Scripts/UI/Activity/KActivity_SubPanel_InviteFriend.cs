/*
 * Shows the player's own invite code, sends a friend's code once for a gift, and lists rewards
 * that unlock by invited-friend count. Open fills the fields from the activity JSON, rebuilds one
 * row per reward from the hidden row template, then sets each row's button from the decoded
 * take_flag. Each take button is named with its row index, so BtnCallback_Take can tell which
 * reward to request and NCDCallback_Take can show that reward's items. mInvitedNum, mJsonAwardData
 * and mTakeFlagData are shared between Open, the button-state refresh and the take callback.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

/// <summary>
/// 邀请好友：显示自己的邀请码；输入好友的邀请码领取一次礼包；邀请人数达到要求后领取奖励。
/// GET_ACTIVITY_DATA 返回 invite_code、invited_num、code_confirmed、invite_award[i]{invite_num, award_data}、take_flag。
/// </summary>
public class KActivity_SubPanel_InviteFriend : MonoBehaviour
{
	#region U3D 补充
	public KConnectPanel mConnectPanel;
	public UILabel mLabel_MyCode;
	public UILabel mLabel_InvitedNum;
	public UIInput mInput_Code;
	public UIButton mButton_Confirm;
	public GameObject mAwardBase;
	public GameObject mAwardOneBase;
	public UIDraggablePanel mDragPanel;
	public UIGrid mGrid;
	#endregion

	/// <summary>
	/// Invited count from the last Open; compared against each reward's invite_num to decide
	/// whether its button is enabled.
	/// </summary>
	private int mInvitedNum;
	/// <summary>
	/// Raw take_flag integer, decoded by UpdateButtonState; replaced by each take response.
	/// </summary>
	private int mTakeFlagData;
	private JsonData mJsonAwardData;
	/// <summary>
	/// Reward index of the last take request, read back in NCDCallback_Take to pick the award_data
	/// to display.
	/// </summary>
	private int tmpIndex;
	private List<GameObject> mAwardsList = new List<GameObject>();

	void Awake()
	{
		UIEventListener.Get(this.mButton_Confirm.gameObject).onClick = this.BtnCallback_Confirm;
	}

	#region 打开关闭
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);

		this.mLabel_MyCode.text = jsonData["invite_code"].toString();
		this.mInvitedNum = jsonData["invited_num"].toInt();
		this.mLabel_InvitedNum.text = "" + this.mInvitedNum;
		this.mJsonAwardData = jsonData["invite_award"];
		this.mTakeFlagData = jsonData["take_flag"].toInt();
		// A nonzero code_confirmed means a code was already accepted, so the confirm button starts
		// disabled.
		this.UpdateConfirmState(jsonData["code_confirmed"].toInt() != 0);

		// Both templates are switched on before cloning so the clones come out active; they are
		// switched off again after the loop.
		this.mAwardBase.SetActive(true);
		this.mAwardOneBase.SetActive(true);

		// Rows from an earlier Open are detached and destroyed so reopening does not stack
		// duplicates in the grid.
		for(int i = 0; i < this.mAwardsList.Count; i ++)
		{
			this.mAwardsList[i].transform.parent = null;
			Destroy(this.mAwardsList[i]);
		}
		this.mAwardsList.Clear();

		for(int i = 0; i < this.mJsonAwardData.Count; i ++)
		{
			GameObject one = Instantiate(this.mAwardOneBase) as GameObject;
			one.transform.parent = this.mGrid.transform;
			one.transform.localScale = new Vector3(1, 1, 1);
			one.transform.localPosition = new Vector3(0, 0, -5);

			one.GetComponentInChildren<KAwardGrid>().SetData(this.mAwardBase, false, this.mJsonAwardData[i]["award_data"].toString());

			UILabel label = one.transform.FindChild("Require").GetComponentInChildren<UILabel>();
			label.text = "邀请好友 [ffff00]" + this.mJsonAwardData[i]["invite_num"].toInt() + "[-] 人";
			UIButton btn = one.GetComponentInChildren<UIButton>();
			// The button's name carries the row index; BtnCallback_Take parses it back with
			// Int32.Parse.
			btn.name = "" + i;
			UIEventListener.Get(btn.gameObject).onClick = this.BtnCallback_Take;

			this.mAwardsList.Add(one);
		}

		this.mGrid.repositionNow = true;
		this.mDragPanel.ResetPosition();

		this.mAwardBase.SetActive(false);
		this.mAwardOneBase.SetActive(false);

		// Runs after the rows exist, because it walks mAwardsList.
		this.UpdateButtonState();
		return true;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 内部方法
	private void UpdateConfirmState(bool confirmed)
	{
		this.mButton_Confirm.KSetIsEnable(!confirmed);
		if(confirmed)
		{
			this.mButton_Confirm.KSetButtonLabel("已确定");
		}
		else
		{
			this.mButton_Confirm.KSetButtonLabel(KMulLanguage.sGetText("S_CONFIRM"));
		}
	}

	private void UpdateButtonState()
	{
		// Per-index taken flags from take_flag; index i is matched with row i.
		bool[] flags = KDataUtil.sDecodeIntData(this.mTakeFlagData);
		for(int i = 0; i < this.mAwardsList.Count; i ++)
		{
			UIButton btn = this.mAwardsList[i].GetComponentInChildren<UIButton>();
			// A taken reward stays disabled; otherwise it is enabled only once enough friends are
			// invited, e.g. 3 invited against invite_num 5 leaves it disabled.
			if(flags[i])
			{
				btn.KSetIsEnable(false);
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKED"));
			}
			else
			{
				btn.KSetIsEnable(this.mInvitedNum >= this.mJsonAwardData[i]["invite_num"].toInt());
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKE"));
			}
		}
	}
	#endregion

	#region 数据交互
	private void BtnCallback_Confirm(GameObject go)
	{
		string code = this.mInput_Code.text.Trim();
		// A blank or whitespace-only entry shows a prompt and sends no request.
		if(code.Length == 0)
		{
			this.mConnectPanel.mSimpleMessageDialog.SimpleShow("请输入好友的邀请码");
			return;
		}

		JSONClass data = new JSONClass();
		data["code"] = code;
		this.mConnectPanel.ConnectWithStr(NetAction.ACTIVITY_INVITE_FRIEND_CONFIRM_CODE, data.ToJsonString(), this.NCDCallback_Confirm);
	}

	/// <summary>
	/// 返回 award_data：输入邀请码得到的礼包。
	/// </summary>
	private void NCDCallback_Confirm(JsonData jsonData)
	{
		// The server accepted the code, so the button is locked and the input cleared.
		this.UpdateConfirmState(true);
		this.mInput_Code.text = "";

		// Flags inventory data for reloading, since the gift added items.
		Summer_Cache.inventoryData.mReloadFlag = true;
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		KAwardShowUnit.sShowAwardUnit(jsonData["award_data"].toString());
	}

	private void BtnCallback_Take(GameObject go)
	{
		int take_id = System.Int32.Parse(go.name);
		this.tmpIndex = take_id;

		JSONClass data = new JSONClass();
		data["take_id"].AsInt = take_id;
		this.mConnectPanel.ConnectWithStr(NetAction.ACTIVITY_INVITE_FRIEND_TAKE, data.ToJsonString(), this.NCDCallback_Take);
	}

	/// <summary>
	/// 返回 take_flag。
	/// </summary>
	private void NCDCallback_Take(JsonData jsonData)
	{
		this.mTakeFlagData = jsonData["take_flag"].toInt();
		this.UpdateButtonState();

		Summer_Cache.inventoryData.mReloadFlag = true;
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		// The award shown comes from the locally stored list at tmpIndex, not from the response.
		KAwardShowUnit.sShowAwardUnit(this.mJsonAwardData[this.tmpIndex]["award_data"].toString());

		// Lowers the activity's hint counter by one, clamped at 0, then refreshes the main scene's
		// number hints.
		int hintNum = ValvaVio_Caches.sActivityHintJsonData[(int)KActivity_MainPanel.ActivityType.INVITE_FRIEND].toInt() - 1;
		if(hintNum < 0)
		{
			hintNum = 0;
		}
		ValvaVio_Caches.sActivityHintJsonData[(int)KActivity_MainPanel.ActivityType.INVITE_FRIEND].setNumber(hintNum);
		KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
	}
	#endregion
}
