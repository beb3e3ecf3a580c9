/*
 * Grow plan sub-panel. Open ignores the data passed in and requests the plan, and InitByJson
 * rebuilds one row per plan level. UpdateButtonState enables a row only if the plan is bought, its
 * taken bit is clear, and the character's level has reached the row's level. Buying first checks
 * the VIP level and gold locally, then asks for confirmation before sending the request. Taking a
 * reward sends the row index, and the response updates the taken flags, shows the gold and lowers
 * the activity hint count.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

/// <summary>
/// 成长计划：达到 VIP 等级后花元宝购买，之后角色每到一个等级返还元宝。
/// GAME_GROWPLAN_GET / GAME_GROWPLAN_BUY 返回 buy_flag、buy_gold、vip_require、grow_plan_data[i]{level_require, take_gold}、take_flag；
/// GAME_GROWPLAN_GET_REWARD {id} 返回 take_flag；买和领都带角色数据（gold）。
/// </summary>
public class KActivity_SubPanel_GrowPlan : MonoBehaviour
{
	#region U3D 补充
	public UILabel mLabel_BuyGold;
	public UILabel mLabel_VipRequire;
	public UIButton mButton_Buy;
	public GameObject mPlanOneBase;
	public UIDraggablePanel mDragPanel;
	public UIGrid mGrid;
	#endregion

	private bool mBought;
	private int mBuyGold;
	private int mVipRequire;
	/// <summary>
	/// Bit flags of the rows already taken, decoded by KDataUtil.sDecodeIntData and indexed by row.
	/// </summary>
	private int mTakeFlagData;
	private JsonData mJsonPlanData;
	/// <summary>
	/// Holds the clicked row index until NCDCallback_Take reads it to look up the gold shown.
	/// </summary>
	private int tmpIndex;
	private List<GameObject> mPlanList = new List<GameObject>();

	void Awake()
	{
		UIEventListener.Get(this.mButton_Buy.gameObject).onClick = this.BtnCallback_Buy;
	}

	#region 打开关闭
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);
		KCoreManager.sGetConnectPanel().Connect(NetAction.GAME_GROWPLAN_GET, null, this.NCDCallback_Get);
		return true;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 内部方法
	private void InitByJson(JsonData jsonData)
	{
		this.mBought = jsonData["buy_flag"].toInt() != 0;
		this.mBuyGold = jsonData["buy_gold"].toInt();
		this.mVipRequire = jsonData["vip_require"].toInt();
		this.mJsonPlanData = jsonData["grow_plan_data"];
		this.mTakeFlagData = jsonData["take_flag"].toInt();

		this.mLabel_BuyGold.text = "" + this.mBuyGold;
		this.mLabel_VipRequire.text = "VIP" + this.mVipRequire + "可购买";
		// Once bought, the buy button stays disabled and shows the bought text.
		this.mButton_Buy.KSetIsEnable(!this.mBought);
		this.mButton_Buy.KSetButtonLabel(this.mBought ? "已购买" : KMulLanguage.sGetText("S_BUY"));

		this.mPlanOneBase.SetActive(true);
		for(int i = 0; i < this.mPlanList.Count; i ++)
		{
			this.mPlanList[i].transform.parent = null;
			Destroy(this.mPlanList[i]);
		}
		this.mPlanList.Clear();

		for(int i = 0; i < this.mJsonPlanData.Count; i ++)
		{
			GameObject one = Instantiate(this.mPlanOneBase) as GameObject;
			one.transform.parent = this.mGrid.transform;
			one.transform.localScale = new Vector3(1, 1, 1);
			one.transform.localPosition = new Vector3(0, 0, -5);
			one.name = KUtil.GetFillZeroNumber(i, 3);

			int levelRequire = this.mJsonPlanData[i]["level_require"].toInt();
			// The label shows level_require + 1 (e.g. 9 shows as 10), while UpdateButtonState
			// compares mLevel with the raw level_require.
			one.transform.FindChild("Require").GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_ACT_LEVEL_UP_HINT_1", (levelRequire + 1) + "");
			one.transform.FindChild("Award").GetComponentInChildren<UILabel>().text = "[ffff00]" + this.mJsonPlanData[i]["take_gold"].toInt() + "[-]" + KGameDefine.GOLD_NAME;
			UIButton btn = one.GetComponentInChildren<UIButton>();
			btn.name = "" + i;
			UIEventListener.Get(btn.gameObject).onClick = this.BtnCallback_Take;

			this.mPlanList.Add(one);
		}

		this.mGrid.repositionNow = true;
		this.mDragPanel.ResetPosition();
		this.mPlanOneBase.SetActive(false);

		this.UpdateButtonState();
	}

	private void UpdateButtonState()
	{
		bool[] flags = KDataUtil.sDecodeIntData(this.mTakeFlagData);
		int charLevel = ValvaVio_Caches.sCharData.mLevel;
		for(int i = 0; i < this.mPlanList.Count; i ++)
		{
			UIButton btn = this.mPlanList[i].GetComponentInChildren<UIButton>();
			if(flags[i])
			{
				btn.KSetIsEnable(false);
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKED"));
			}
			else
			{
				// An untaken row needs both the purchase and mLevel >= level_require, e.g.
				// level_require 9 with mLevel 9 is enabled.
				bool allow = this.mBought && charLevel >= this.mJsonPlanData[i]["level_require"].toInt();
				btn.KSetIsEnable(allow);
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKE"));
			}
		}
	}
	#endregion

	#region 数据交互
	private void NCDCallback_Get(JsonData jsonData)
	{
		this.InitByJson(jsonData);
	}

	private void BtnCallback_Buy(GameObject go)
	{
		// Both checks use cached character data, and either failure shows its dialog without
		// sending anything.
		if(ValvaVio_Caches.sKCharInfo.mVipLevel < this.mVipRequire)
		{
			KCoreManager.sGetConnectPanel().messageDialog.ShowLackVip("VIP" + this.mVipRequire + "才能购买成长计划");
			return;
		}
		if(ValvaVio_Caches.sCharData.mGold < this.mBuyGold)
		{
			KCoreManager.sGetConnectPanel().messageDialog.ShowLackGold();
			return;
		}
		KCoreManager.sGetConnectPanel().messageDialog.Show("确定花费[ffd700]" + this.mBuyGold + KGameDefine.GOLD_NAME + "[-]购买成长计划吗?", this.Buy, null);
	}

	private void Buy()
	{
		KCoreManager.sGetConnectPanel().Connect(NetAction.GAME_GROWPLAN_BUY, null, this.NCDCallback_Buy);
	}

	private void NCDCallback_Buy(JsonData jsonData)
	{
		// The character data is refreshed before the panel rebuild, so the spent gold is already
		// applied when the rows are drawn again.
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		this.InitByJson(jsonData);
	}

	private void BtnCallback_Take(GameObject go)
	{
		this.tmpIndex = System.Int32.Parse(go.name);

		JSONClass data = new JSONClass();
		data["id"].AsInt = this.tmpIndex;
		// The body {"id": index} is built here and sent as a string through ConnectWithStr.
		KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.GAME_GROWPLAN_GET_REWARD, data.ToJsonString(), this.NCDCallback_Take);
	}

	private void NCDCallback_Take(JsonData jsonData)
	{
		this.mTakeFlagData = jsonData["take_flag"].toInt();
		this.UpdateButtonState();

		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		int gold = this.mJsonPlanData[this.tmpIndex]["take_gold"].toInt();
		KAwardShowUnit.sShowAwardUnitOne(new ChestContainScript.ChestContainData() { chest_type = KGameDefine.ChestType.GOLD, mName = KGameDefine.GOLD_NAME, mNum = gold });

		// Lowers the grow plan hint count by one and keeps it at 0 or above, e.g. 1 becomes 0 and
		// 0 stays 0.
		int hintNum = ValvaVio_Caches.sActivityHintJsonData[(int)KActivity_MainPanel.ActivityType.GrowPlan].toInt() - 1;
		if(hintNum < 0)
		{
			hintNum = 0;
		}
		ValvaVio_Caches.sActivityHintJsonData[(int)KActivity_MainPanel.ActivityType.GrowPlan].setNumber(hintNum);
		KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
	}
	#endregion
}
