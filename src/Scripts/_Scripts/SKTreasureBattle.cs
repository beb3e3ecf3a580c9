/*
 * Runs the treasure-rob opponent panel. It shows the cached battle list or fetches it, fills the
 * player entries, and checks AP and the VIP rob limit before starting a battle. When the battle
 * report returns, it fills the result menu. The rob count lives in the shared treasure cache and
 * is taken from a server reply only while it is negative.
 */
using System;
using UnityEngine;
using SimpleJSON;
using LitJson;

public class SKTreasureBattle : MonoBehaviour, KSubPanelBase
{
	public KConnectPanel					mConnectPanel;
	private CommCallback 					mCloseCallback;

	private int 							battle_clip_id;

	public UILabel 							labelActionNum;
	public UILabel							labelApCost;
	public UIButton 						btnClose;
	public UIButton 						btnRefresh;

	//battlePlayer
	public UIDraggablePanel					battlePanel;
	public SKTreasureBattlePlayer[]			battlePlayer;



	public void Init(KConnectPanel connectPanel, int clip_id)
	{
		battle_clip_id = clip_id;
		// Listeners and the cost label are set up only on the first call; later calls only update
		// the clip id.
		if (mConnectPanel == null)
		{
			mConnectPanel 	= connectPanel;
			UIEventListener.Get(btnClose.gameObject).onClick 	= BtnCloseEvent;
			UIEventListener.Get(btnRefresh.gameObject).onClick 	= BtnRefreshEvent;

			labelApCost.text = KMulLanguage.sGetText("S_TREASURE_AP_COST") + ": " + KGameData.sJsObjData_GameStaticValues["TREASURE_BATTLE_COST"].toInt();
		}
	}

	private void BtnCloseEvent(GameObject gObj)
	{
		ClosePanel();
	}

	private void BtnRefreshEvent(GameObject gObj)
	{
		ConnectToGetBattleList();
	}

	public void OpenPanel(CommCallback closeCallback)
	{
		mCloseCallback = closeCallback;
		JsonData battleList = Sky_Caches.treasureCache.battleClipJson;
		if (battleList != null)
		{
			NetCallback_GetBattleList(battleList);
		}else{
			ConnectToGetBattleList();
		}
	}

	public void ClosePanel()
	{
		gameObject.SetActive(false);
		Sky_Caches.treasureCache.ClearBattleClipID();
	}
	
	/// <summary>
	/// 获取抢夺列表.
	/// </summary>
	public void ConnectToGetBattleList()
	{
		Sky_Caches.treasureCache.ResetRobCount();
		mConnectPanel.Connect(NetAction.GET_TREASURE_CLIP_BATTLE_LIST, NetSendBattle, NetCallback_GetBattleList);
	}

	public string NetSendBattle()
	{
		JSONClass jsonSend = new JSONClass();
		jsonSend["clip_id"].AsInt = battle_clip_id;
		return jsonSend.ToJsonString();
	}

	private void NetCallback_GetBattleList(JsonData data)
	{
		// The reply is cached whether or not it has a list, and the panel is shown only when it
		// has one.
		Sky_Caches.treasureCache.battleClipJson = data;
		if (data.Contains("list"))
		{
			gameObject.SetActive(true);
			InitBattleList(data["list"]);
			StartNewGuide(KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Rob_Npc);
		}

		// A negative cached count means not yet known; once set, later local increments win over
		// the server value.
		if (Sky_Caches.treasureCache.robCount < 0 && data.Contains("rob_count"))
		{
			Sky_Caches.treasureCache.robCount = data["rob_count"].toInt();
		}
		InitActionNum();
	}

	public void InitBattleList(JsonData data)
	{
		battlePanel.ResetPosition();

		// Entries are filled by index, so the list must not have more items than there are
		// battlePlayer slots; unused slots keep their earlier data.
		for (int length = data.Count, i = 0; i < length; ++i)
		{
			battlePlayer[i].Init(battle_clip_id, data[i], StartBattle);
		}
	}

	public void InitActionNum()
	{
		int maxRobCount			= KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["trea_rob_num"].toInt();
		// Shows the remaining attempts: a limit of 5 with 2 used gives 3/5.
		labelActionNum.text 	= KGameDefine.LABEL_COLOR_AP + (maxRobCount - Sky_Caches.treasureCache.robCount) + "/" + maxRobCount;
	}

	public void StartBattle(int clip_id, bool is_npc, long seed, long op_uid)
	{
		// AP is checked first, so a player short of AP is sent to buy it even when no attempts
		// remain.
		if (ValvaVio_Caches.sCharData.mAP < KGameData.sJsObjData_GameStaticValues["TREASURE_BATTLE_COST"].toInt())
		{
			KCharInfoPanelManager.sNeedBuyAp();
			return;
		}
		
		if (Sky_Caches.treasureCache.robCount >= KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["trea_rob_num"].toInt())
		{
			mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TREASURE_ROB_WARN_2"));
		}else{
			Sky_Caches.treasureCache.robCount ++;
			
			SKBattleDataManager.StartTreasureClipRobBattle(mConnectPanel, clip_id, is_npc, seed, op_uid, BattleResult, BattleEndCallback);
		}
	}

	/// <summary>
	/// 战斗结果，打开结算界面 ，战报返回后调用
	/// </summary>
	/// <param name="json">JSO.</param>
	public void BattleResult(SKBattleUIMenuResult menu, JsonData json)
	{
		string resultStr = string.Empty;
		// A win clears the clip id; a loss sets a failure message and offers a retry labelled
		// rob-again.
		if (json["success"].toBool())
		{
			Sky_Caches.treasureCache.ClearBattleClipID();
		}else{
			resultStr = KMulLanguage.sGetText("S_TREASURE_ROB_FAIL");
			menu.SetRetry(true);
			menu.SetLabelNext(KMulLanguage.sGetText("S_TREASURE_ROB_AGAIN"));
		}
		if (json.Contains("add_exp"))
		{
			// Money is read whenever add_exp exists, so the reply must carry both.
			menu.AddResultData(ResultDataObj.TYPE.Exp, KGameDefine.LABEL_COLOR_EXP  + "+" + json["add_exp"].toInt() + "[-]");
			menu.AddResultData(ResultDataObj.TYPE.Money, KGameDefine.LABEL_COLOR_MONEY + "+" + json["money"].toInt() + "[-]");
		}
		if (json.Contains("ap"))
		{
			int befor = json["ap"].toInt();
			int cost = json["cost_ap"].toInt();
			// Shows AP before and after, for example 50 -> 44 when cost_ap is 6.
			menu.AddResultData(ResultDataObj.TYPE.AP, KGameDefine.LABEL_COLOR_AP+befor+" -> "+(befor-cost));
		}
		menu.AddResultDataText(resultStr);
	}

	private void BattleEndCallback(object obj)
	{
		KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.Rob_AoYi_Clip);
		KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
	}

	public void StartNewGuide(KNewbieTeachManager.KNewbieTeach step)
	{
		// Closes the previous guide step (step - 1) before opening this one. Only the NPC rob step
		// points at a button: the first entry's rob button.
		mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(step - 1);

		GameObject clickObj = null;
		string[] activeAniArr = null;
		bool needClose = true;
		switch (step)
		{
			case KNewbieTeachManager.KNewbieTeach.New_TreasureClip_Rob_Npc:
				clickObj = battlePlayer[0].btnRob.gameObject;
				break;
		}
		mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(step, activeAniArr, clickObj, needClose);
	}
}
