/*
 * Recharge ranking sub-panel of the activity window. Open reads the end time, hint text and this
 * character's recharge total from the activity data. It fetches the rank list only when the static
 * cache is empty, and otherwise redraws from the cache. UpdateRankList rebuilds one row per rank
 * entry with its awards. Update turns the end time into a countdown label each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 充值排行：活动期间按累计充值元宝排名，名次奖励随排行一起显示。
/// GET_ACTIVITY_DATA 返回 end_ts、hint_text、charge_gold；
/// ACTIVITY_GET_CHARGE_RANK_DATA 返回 rank_data[i]{rank, name, charge_gold, award_data} 和 self_rank（0 表示未上榜）。
/// </summary>
public class KActivity_SubPanel_GoldRank : MonoBehaviour
{
	#region U3D 补充
	public UILabel mLabel_RemainDate;
	public UILabel mLabel_HintText;
	public UILabel mLabel_ChargeValue;
	public UILabel mLabel_SelfRank;
	public GameObject mAwardBase;
	public GameObject mRankOneBase;
	public UIDraggablePanel mDragPanel;
	public UIGrid mGrid;
	#endregion

	//排行数据缓存：充值后排名会变，打开充值界面时清掉，下次打开重新获取。
	private static JsonData sRankJson = null;

	private int mEndTS;
	private List<GameObject> mRankList = new List<GameObject>();

	/// <summary>
	/// Clearing the cache makes the next Open fetch the ranks again.
	/// </summary>
	public static void sTryToClearRankJson()
	{
		sRankJson = null;
	}

	#region 打开关闭
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);

		this.mEndTS = jsonData["end_ts"].toInt();
		this.mLabel_HintText.text = jsonData["hint_text"].toString();
		this.mLabel_ChargeValue.text = "" + jsonData["charge_gold"].toInt();

		// The cached rank JSON is shared by every instance and kept across opens, so only the
		// first open after a clear goes to the server.
		if(sRankJson == null)
		{
			KCoreManager.sGetConnectPanel().Connect(NetAction.ACTIVITY_GET_CHARGE_RANK_DATA, null, this.NCDCallback_GetRankData);
		}
		else
		{
			this.UpdateRankList();
		}
		// Always returns true.
		return true;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 数据交互
	private void NCDCallback_GetRankData(JsonData jsonData)
	{
		sRankJson = jsonData;
		this.UpdateRankList();
	}

	private void UpdateRankList()
	{
		int selfRank = sRankJson["self_rank"].toInt();
		// Any rank of 0 or below shows the not-ranked text.
		if(selfRank > 0)
		{
			this.mLabel_SelfRank.text = "" + selfRank;
		}
		else
		{
			this.mLabel_SelfRank.text = "未上榜";
		}

		for(int i = 0; i < this.mRankList.Count; i ++)
		{
			// Old rows are detached before the deferred Destroy so the grid does not lay them out
			// again.
			this.mRankList[i].transform.parent = null;
			Destroy(this.mRankList[i]);
		}
		this.mRankList.Clear();

		this.mAwardBase.SetActive(true);
		this.mRankOneBase.SetActive(true);

		JsonData rankData = sRankJson["rank_data"];
		for(int i = 0; i < rankData.Count; i ++)
		{
			GameObject one = Instantiate(this.mRankOneBase) as GameObject;
			one.transform.parent = this.mGrid.transform;
			one.transform.localScale = new Vector3(1, 1, 1);
			one.transform.localPosition = new Vector3(0, 0, -5);
			one.name = KUtil.GetFillZeroNumber(i, 3);

			one.transform.FindChild("Rank").GetComponentInChildren<UILabel>().text = "第" + rankData[i]["rank"].toInt() + "名";
			one.transform.FindChild("Name").GetComponentInChildren<UILabel>().text = rankData[i]["name"].toString();
			one.transform.FindChild("Value").GetComponentInChildren<UILabel>().text = "[ffff00]" + rankData[i]["charge_gold"].toInt();
			one.GetComponentInChildren<KAwardGrid>().SetData(this.mAwardBase, false, rankData[i]["award_data"].toString());

			this.mRankList.Add(one);
		}

		// repositionNow asks NGUI to lay out the grid on its next update instead of at once.
		this.mGrid.repositionNow = true;
		this.mDragPanel.ResetPosition();

		this.mAwardBase.SetActive(false);
		this.mRankOneBase.SetActive(false);
	}
	#endregion

	void Update()
	{
		if(this.gameObject.activeSelf)
		{
			int remainSec = mEndTS - XSGameUtil.sGetNowTimestamp();
			// Once the end time has passed, the label shows the activity-over text instead of a
			// countdown.
			if(remainSec <= 0)
			{
				this.mLabel_RemainDate.text = KMulLanguage.sGetText("S_ACT_OVER");
			}
			else
			{
				this.mLabel_RemainDate.text = KUtil.sParseTimeSeconds(remainSec, KUtil.PaseTSFormat.DateText);
			}
		}
	}
}
