/*
 * Shows up to five level-up gifts, each granting gold once the character reaches its level
 * requirement. Open shows the panel and requests the gift list; the callback builds a
 * LevelUpGiftData for each of the five fixed slots and passes it to that slot's component. The
 * first gift that can be taken but is not yet taken gets its button handed to the newbie guide.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 升级礼包：角色到达指定等级后可领取元宝。
/// ACTIVITY_LEVEL_UP_GET_DATA 返回 level_up_gift[i]{level_require, take_gold} 和 take_flag（按位表示已领取）。
/// </summary>
public class KActivity_SubPanel_LevelUp : MonoBehaviour
{
	/// <summary>
	/// Values for one slot: level needed, gold granted, whether already taken, and whether the
	/// current level allows taking it.
	/// </summary>
	public class LevelUpGiftData
	{
		public int mLevelRequire;
		public int mTakeGold;
		public bool mTaked;
		public bool mAllowTake;
	}

	#region U3D 补充
	public KActivity_MainPanel mMainPanel;
	public KAcitvity_LevelUp_Content_Comp mComp_0;
	public KAcitvity_LevelUp_Content_Comp mComp_1;
	public KAcitvity_LevelUp_Content_Comp mComp_2;
	public KAcitvity_LevelUp_Content_Comp mComp_3;
	public KAcitvity_LevelUp_Content_Comp mComp_4;
	#endregion

	#region 打开关闭
	public bool Open(JsonData jsonData)
	{
		this.gameObject.SetActive(true);
		// The panel is shown before any data arrives; the passed jsonData is not read here.
		KCoreManager.sGetConnectPanel().Connect(NetAction.ACTIVITY_LEVEL_UP_GET_DATA, null, this.NCDCallback_GetData);
		return true;
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 数据交互
	private void NCDCallback_GetData(JsonData jsonData)
	{
		KAcitvity_LevelUp_Content_Comp[] comps = new KAcitvity_LevelUp_Content_Comp[]{
			this.mComp_0,
			this.mComp_1,
			this.mComp_2,
			this.mComp_3,
			this.mComp_4
		};

		JsonData giftJson = jsonData["level_up_gift"];
		bool[] takeFlags = KDataUtil.sDecodeIntData(jsonData["take_flag"].toInt());
		int charLevel = ValvaVio_Caches.sCharData.mLevel;

		GameObject teachButton = null;
		for(int i = 0; i < comps.Length; i ++)
		{
			// Slots without a matching gift are hidden; gifts past the fifth have no slot.
			if(i >= giftJson.Count)
			{
				comps[i].gameObject.SetActive(false);
				continue;
			}

			LevelUpGiftData data = new LevelUpGiftData();
			data.mLevelRequire = giftJson[i]["level_require"].toInt();
			data.mTakeGold = giftJson[i]["take_gold"].toInt();
			data.mTaked = takeFlags[i];
			// Level 20 against level_require 20 allows taking; level 19 does not.
			data.mAllowTake = charLevel >= data.mLevelRequire;

			comps[i].gameObject.SetActive(true);
			comps[i].Init(i, data);

			if(teachButton == null && data.mAllowTake && !data.mTaked)
			{
				teachButton = comps[i].mButton_Take.gameObject;
			}
		}

		if(teachButton != null)
		{
			KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New2_ClickTakeActivityLevelUpGift, teachButton);
		}
	}
	#endregion
}
