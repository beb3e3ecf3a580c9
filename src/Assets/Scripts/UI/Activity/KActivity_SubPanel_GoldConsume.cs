/*
 * Shows the gold-consume activity, with spending in place of charging. Open rebuilds one reward
 * row per gold_consume_award entry. UpdateButtonState enables a row's take button only when
 * cost_gold reaches its cost_value and take_flag does not mark it taken. Update counts down to
 * end_ts. A click sends the row index as take_id, and the reply updates the flags and buttons,
 * flags the inventory for reload, shows the row's rewards, reloads character data from the reply
 * and clears the global gold-consume allow-take flag.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using LitJson;

public class KActivity_SubPanel_GoldConsume : MonoBehaviour
{
	#region U3D 原生
	public GameObject mAwardBase;
	public GameObject mAwardOneBase;
	public UIDraggablePanel mDragPanel;
	public UIGrid mGrid;
	public UILabel mLabel_RemainDate; 
	public UILabel mLabel_CostValue; 
	public UILabel mLabel_HintText; 
	#endregion

	private int mEndTS;
	private int mTakeFlagData;
	private int mCostGold;
	private JsonData mJsonAwardData;
	/// <summary>
	/// Row index of the last take request; the reply uses it to pick which rewards to show.
	/// </summary>
	private int tmpIndex;

	private List<GameObject> mAwardsList = new List<GameObject>();
	#region 打开关闭

	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);

		Transform t = this.transform.FindChild("Main");
		t.FindChild("Labels").FindChild("Label_CostValue_Hint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ACT_CONSUME_GOLD_HINT_1");
		t.FindChild("Labels").FindChild("Label_RemainDate_Hint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ACT_REST_TIME_TEXT");

		this.mJsonAwardData = jsonData["gold_consume_award"];
		this.mEndTS = jsonData["end_ts"].toInt();
		this.mLabel_HintText.text = jsonData["hint_text"].toString();
		this.mCostGold = jsonData["cost_gold"].toInt();
		this.mLabel_CostValue.text = "" + this.mCostGold;
		this.mTakeFlagData = jsonData["take_flag"].toInt();

		int awardNum = this.mJsonAwardData.Count;
		// Templates are active while cloning so each row starts active, then hidden again below.
		this.mAwardBase.gameObject.SetActive(true);
		this.mAwardOneBase.gameObject.SetActive(true);

		// Previous rows are detached and destroyed before rebuilding so rows do not accumulate
		// across opens.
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
			label.text = "累计消费元宝 [ffff00]" + this.mJsonAwardData[i]["cost_value"].toInt();
			UIButton btn = one.GetComponentInChildren<UIButton>();
			// The row index stored in the button's name is parsed back by Btncallback_Take.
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

	public void Btncallback_Take(GameObject go)
	{
		//构建JSON在客户端程序中经常使用.
		int take_id = System.Int32.Parse(go.name);
		
		JSONClass data = new JSONClass();
		// This request sends the index under take_id.
		data["take_id"].AsInt = take_id;
		
		tmpIndex = take_id;
		
		KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.ACTIVITY_GOLD_CONSUME_TAKE,
		                         data.ToJsonString(), NCDCallback_Take);
	}

	private void UpdateButtonState()
	{
		int awardNum = this.mAwardsList.Count;
		bool[] flags = KDataUtil.sDecodeIntData(this.mTakeFlagData);
		for (int i = 0; i < awardNum; i++) 
		{
			UIButton btn = this.mAwardsList[i].GetComponentInChildren<UIButton>();

			if(flags[i])
			{
				btn.KSetIsEnable(false);
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKED"));
			}
			else
			{
				btn.KSetIsEnable(false);
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKE"));

				//检测是否允许被领取，如果允许则打开.
				if(this.CheckAllowTake(i, flags))
				{
					btn.KSetIsEnable(true);
				}

			}
		}
	}

	public bool CheckAllowTake(int index, bool[] flags)
	{
		// For example, with cost_gold 1200 a row whose cost_value is 1000 is claimable unless its
		// flag is set.
		bool isAllow = this.mCostGold >= this.mJsonAwardData[index]["cost_value"].toInt();
		bool isTake = flags[index];
		
		if(isTake || !isAllow)
			return false;
		else
			return true;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion


	#region 数据交互
	/// <summary>
	/// Overload taking a boxed int row index that decodes the take flags itself instead of
	/// receiving them; obj must hold an int or the cast throws.
	/// </summary>
	public bool CheckAllowTake(object obj)
	{
		int i = (int)obj;
			
		bool[] takeFlag = KDataUtil.sDecodeIntData(mTakeFlagData);
		bool isAllow = this.mCostGold >= this.mJsonAwardData[i]["cost_value"].toInt();
		bool isTake = takeFlag[i];
		
		if(isTake || !isAllow)
			return false;
		else
			return true;
	}

	private void NCDCallback_Take(JsonData jsonData)
	{
		//刷新界面.
		
		this.mTakeFlagData = jsonData["take_flag"].toInt();
		
		this.UpdateButtonState();
		
		Summer_Cache.inventoryData.mReloadFlag = true;

		string awards = this.mJsonAwardData[tmpIndex]["award_data"].toString();
		KAwardShowUnit.sShowAwardUnit(awards);

		// The reply also carries character data, which refreshes the cached character state.
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

		// Clearing this flag removes Gold_Consume's 300 bonus from GetModulePriority before the
		// main scene hint is refreshed.
		ValvaVio_Caches.sACT_GoldConsumeAllowTake = false;
		KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
	}
	#endregion


	void Update()
	{
		if(this.gameObject.activeSelf)
		{
			// At zero or fewer remaining seconds the label switches to the activity-over text.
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
