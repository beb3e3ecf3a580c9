/*
 * Shows the gold-charge activity: Open rebuilds one reward row per gold_charge_award entry, each
 * with its reward grid, required charge amount and a take button. take_flag is an int of taken
 * markers decoded per row. A row's button is enabled only while charge_gold reaches the row's
 * threshold and the row is not yet taken. A click sends the row index to the server, and the reply
 * updates the flags, shows the reward, refreshes the buttons and clears the global gold-charge
 * allow-take flag that GetModulePriority reads.
 */
using UnityEngine;
using SimpleJSON;
using LitJson;
using System.Collections.Generic;
public class KActivity_SubPanel_GoldCharge : MonoBehaviour
{
	private int mChargeGold;
	#region U3D补充
	public UILabel mLabel_ChargeValue;
	public UILabel mLabel_HintText;
	public UILabel mLabel_RemainDate;
	public GameObject mAwardBase;
	public GameObject mAwardOneBase;
	public UIDraggablePanel mDragPanel;
	/// <summary>
	/// Found lazily under mDragPanel on the first Open.
	/// </summary>
	private UIGrid mGrid;
	#endregion

	private int mEndTS;
	private int mTakeFlagData;
	private JsonData mJsonAwardData;
	/// <summary>
	/// Row index of the last take request, read when the reply arrives to show that row's rewards.
	/// </summary>
	private int tmpIndx;

	#region 打开关闭
	private List<GameObject> mAwardsList = new List<GameObject>();

	
	/// <summary>
	/// 初始化.
	/// </summary>
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);

		Transform t = this.transform.FindChild("Main");
		t.FindChild("Labels").FindChild("Label_RemainDate_Hint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ACT_REST_TIME_TEXT");
		t.FindChild("Labels").FindChild("Label_ChargeGoldHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ACT_CHARGE_GOLD_HINT_2");

		mJsonAwardData = jsonData["gold_charge_award"];
		this.mEndTS = jsonData["end_ts"].toInt();
		this.mLabel_HintText.text = jsonData["hint_text"].toString();
		this.mChargeGold = jsonData["charge_gold"].toInt();
		this.mLabel_ChargeValue.text = "" + this.mChargeGold;
		this.mTakeFlagData = jsonData["take_flag"].toInt();


        int awardNum = this.mJsonAwardData.Count;

		//每次打开都刷新gridui panel 还是 最好每次打开先清空列表吧。

		if(this.mGrid == null)
		{
			this.mGrid = this.mDragPanel.GetComponentInChildren<UIGrid>();
		}
		// Both templates are switched on so clones start active, and switched off again after the
		// rows are built.
		this.mAwardBase.gameObject.SetActive(true);
		this.mAwardOneBase.gameObject.SetActive(true);

		// Rows from the previous Open are detached and destroyed so repeated opens do not stack
		// rows.
		for (int i = 0; i < this.mAwardsList.Count; i++) 
		{
			this.mAwardsList[i].transform.parent = null;
			Destroy(this.mAwardsList[i].gameObject);
		}

		this.mAwardsList.Clear();

		for(int i = 0; i < awardNum; i ++)
		{
			GameObject one = Instantiate(this.mAwardOneBase) as GameObject;
			one.transform.parent = this.mGrid.transform;
			one.transform.localScale = new Vector3(1,1,1);
			one.transform.localPosition = new Vector3(0, 0, -5);

			string awards = this.mJsonAwardData[i]["award_data"].toString();
			one.GetComponentInChildren<KAwardGrid>().SetData(this.mAwardBase, false, awards);

			UILabel label = one.transform.FindChild("Require").GetComponentInChildren<UILabel>();
			label.text = "累计充值元宝 [ffff00]" + this.mJsonAwardData[i]["charge_value"].toInt();
			UIButton btn = one.GetComponentInChildren<UIButton>();
			// The button's name carries the row index, which Btncallback_Take parses back.
			btn.name = "" + i;
            UIEventListener.Get(btn.gameObject).onClick = this.Btncallback_Take;
			
			this.mAwardsList.Add(one);
		}

		this.mGrid.repositionNow = true;
		this.mDragPanel.ResetPosition();
		
		this.mAwardBase.gameObject.SetActive(false);
		this.mAwardOneBase.gameObject.SetActive(false);
		
		this.UpdateButtonState();
		return true;
	}
	

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 内部方法
	public bool CheckAllowTake(int index, bool[] flags)
	{
		// For example, charge_gold 500 against a row needing 300 is allowed unless flags[index] is
		// set; flags must have an entry for every row.
		bool isAllow = mChargeGold >= mJsonAwardData[index]["charge_value"].toInt();
		bool isTake = flags[index];

		
		if(isTake || !isAllow)
			return false;
		else
			return true;
	}
	#endregion

	public void Btncallback_Take(GameObject go)
	{
		//构建JSON在客户端程序中经常使用.
		int take_id = System.Int32.Parse(go.name);
		
		JSONClass data = new JSONClass();
		data["id"].AsInt = take_id;
		
		tmpIndx = take_id;
		
		// The request body carries the row index under the key id.
		KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.ACTIVITY_GOLD_CHARGE_TAKE,data.ToJsonString(), NCDCallback_Take);
	} 
	
	private void NCDCallback_Take(JsonData jsonData)
	{
		this.mTakeFlagData = jsonData["take_flag"].toInt();
		
		Summer_Cache.inventoryData.mReloadFlag = true;

		string awards = this.mJsonAwardData[tmpIndx]["award_data"].toString();
		KAwardShowUnit.sShowAwardUnit(awards);
		
		this.UpdateButtonState();

		// Clearing the cached allow-take flag drops Gold_Charge's 300 bonus in GetModulePriority
		// before the main scene hint refresh.
		ValvaVio_Caches.sACT_GoldChargeAllowTake = false;
		KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
	}


	private void UpdateButtonState()
	{
		// All buttons start disabled; only untaken rows that pass CheckAllowTake are enabled, and
		// taken rows show the taken label.
		bool[] takeFlags = KDataUtil.sDecodeIntData(this.mTakeFlagData);
		int childNum = this.mAwardsList.Count;
		for (int i = 0; i < childNum; i++) 
		{
			UIButton comp = this.mAwardsList[i].GetComponentInChildren<UIButton>();

			//已经被领取了，就显示领取该行为的的文本。
			if(takeFlags[i])
			{
				comp.KSetIsEnable(false);
				comp.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKED"));
			}
			else
			{
				comp.KSetIsEnable(false);
				comp.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKE"));
				//检测是否允许被领取，如果允许则打开.
				if(this.CheckAllowTake(i, takeFlags))
				{
					comp.KSetIsEnable(true);
				}
			}
		}
	}
	/// <summary>
	/// At zero or fewer remaining seconds the label shows the activity-over text instead of the
	/// countdown.
	/// </summary>
	void Update()
	{
		if(this.gameObject.activeSelf)
		{
			int remainSec = mEndTS - XSGameUtil.sGetNowTimestamp();
			string remainStr = KUtil.sParseTimeSeconds(remainSec, KUtil.PaseTSFormat.DateText);
			
			if(remainSec <= 0)
			{
				this.mLabel_RemainDate.text = KMulLanguage.sGetText("S_ACT_OVER");
			}
			else
			{
				this.mLabel_RemainDate.text = remainStr;
			}
		}
	}

}
