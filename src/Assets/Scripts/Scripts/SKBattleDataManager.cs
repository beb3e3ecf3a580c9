/*
 * Starts, loads and ends battles through shared static state. Each Start* method first calls
 * InitStart, then sets battle_type and its own request fields in netSendJson, and hands off to
 * StartBattleComm, which stores the callbacks and connects with GAME_BATTLE_START using
 * NetSendStart's JSON. NetGetStartCallBack stores the reply's battle data, rebuilds the single
 * instance and loads the battle scene with that instance as loader. The instance's StartLoad then
 * builds battleMain and loads background and effect resources. After play, SendBattleResult posts
 * NetSendEnd's seed and action data, and EndBattle either runs the stored end callback or picks a
 * scene from battle_type.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class SKBattleDataManager : KLoadingDataLoader {
	public static NetActionBattle battle_type;

	/// <summary>
	/// InitStart replaces this with a new object, so starters must write their fields after calling
	/// it. NetSendStart later adds battle_type, and NetSendEnd adds seed and action_data, to this
	/// same object.
	/// </summary>
	public static JSONClass netSendJson;
	
	/// <summary>
	/// NextBattle reads this for MISSION as [stage, m_id, diff]. sReleaseInst clears it, and
	/// NetGetStartCallBack calls sReleaseInst, so it only reaches NextBattle if it is set after the
	/// start reply.
	/// </summary>
	private static LitJson.JsonData nextBattleData = null;
	
	/// <summary>
	/// Comes from the start reply's battle_data. StartLoad passes it to battleMain, and LoadGameBG
	/// takes the background id from it.
	/// </summary>
	public static LitJson.JsonData battleData = null;
	public static LitJson.JsonData resultData = null;

	/// <summary>
	/// Set only when the start reply contains battle_script; otherwise scriptType stays at
	/// InitStart's -1.
	/// </summary>
	public static LitJson.JsonData battleScript = null;
	public static int scriptType;
	
	private static bool isReplay = false;
	private static bool isPause = false;
	
	/// <summary>
	/// StartBattleComm sets these three on every start. EndBattle runs battleEndCallback, and
	/// RunResultCallBack runs resultCallBack.
	/// </summary>
	public static CommCallbackWithObj battleEndCallback = null;
	public static object battleEndProcObj = null;
	public static ResultCallBackDelegate resultCallBack = null;
	/// <summary>
	/// Built by StartLoad. NetSendEnd reads its seed and actionData, so it must exist before
	/// SendBattleResult runs.
	/// </summary>
	public SKBattleMainEX battleMain = null;
	
	/// <summary>
	/// Becomes true only at the end of StartLoad, after all resources have been requested.
	/// </summary>
	public bool isLoadFinished = false;
	
	public int bg_id;
	public UnityEngine.Object backGroundObj = null;
	
	/// <summary>
	/// Stepped by UpdateLoadCnt and read through GetLoadPercent.
	/// </summary>
	public int mLoadPercent = 0;
	private int mLoadCnt = 0;
	
	/// <summary>
	/// Resets per-battle static state, except battle_type, nextBattleData and the random generator.
	/// Every starter calls it first.
	/// </summary>
	public static void InitStart() {
		isReplay = false;
		isPause = false;
		netSendJson = new JSONClass();
		battleData = null;
		battleScript = null;
		scriptType = -1;
		resultData = null;
		battleEndCallback = null;
		
		battleEndProcObj = null;
		
		resultCallBack = null;
	}
	
	private static SKBattleDataManager _inst = null;
	/// <summary>
	/// Creates the instance on first use. After sReleaseInst, the next call builds a new instance
	/// with its load counters at zero.
	/// </summary>
	public static SKBattleDataManager sGetInst() {
		if (_inst == null) {
			_inst = new SKBattleDataManager();
		}
		return (_inst);
	}
	
	/// <summary>
	/// Releases battleMain and the battle managers, drops the instance, clears nextBattleData and
	/// asks Unity to unload unused assets.
	/// </summary>
	public static void sReleaseInst() {
		if (_inst != null) {
			_inst.Release();
			_inst = null;
		}
		nextBattleData = null;
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Clears the same state as InitStart, but leaves netSendJson null instead of empty and also
	/// clears nextBattleData.
	/// </summary>
	public static void sRelease() {
		isReplay = false;
		isPause = false;
		netSendJson = null;
		nextBattleData = null;
		battleData = null;
		battleScript = null;
		scriptType = -1;
		resultData = null;
		battleEndCallback = null;
		battleEndProcObj = null;
		resultCallBack = null;
	}
	
	public static void sReleaseAll() {
		sRelease();
		sReleaseInst();
	}
	
	/**********************************************************************/
	//Random
	private static KUtil.KRandom _random = null;
	/// <summary>
	/// Replaces the generator. If this was never called, RandRange creates one with a fixed seed on
	/// its first use.
	/// </summary>
	public static void InitRandom(long seed) {
		_random = new KUtil.KRandom(seed);
	}
	public static int RandRange(int start, int max) {
		if (_random == null) {
			_random = new KUtil.KRandom(1234567890);
		}
		int rand = _random.GetRand(start, max);
		return (rand);
	}
	
	public static bool sIsVIPBattleJump() {
		// Finds the row for the player's VIP level in the VIP table; true when that row's
		// skip_battle value is above 0.
		return KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["skip_battle"].toInt() > 0;
	}

	public static void sSetReplay(bool replay) {
		isReplay = replay;
	}
	public static bool sIsReplay() {
		return (isReplay);
	}
	
	
	/**************************************************/
	public static void sSetPause(bool pause) {
		isPause = pause;
	}
	public static bool sIsPause() {
		return (isPause);
	}
	
	public static bool IsNotShowRecommend() {
		return (battle_type == NetActionBattle.REPLAY || battle_type == NetActionBattle.OPEN || battle_type == NetActionBattle.EXPEDITION);
	}
	
	/// <summary>
	/// Covers mission, purgatory, elite and expedition battles. CanScreenAction also requires that
	/// the battle is not a replay.
	/// </summary>
	public static bool IsBattleWithQTE() {
		return (battle_type == NetActionBattle.MISSION 
		        || battle_type == NetActionBattle.PURGATORY
		        || battle_type == NetActionBattle.ELITE
		        || battle_type == NetActionBattle.EXPEDITION
		       );
	}

	public static bool IsBattleBigBoss() {
		return (battle_type == NetActionBattle.MISSION || battle_type == NetActionBattle.ELITE);
	}
	
	public static bool CanScreenAction() {
		return (! sIsReplay() && IsBattleWithQTE());
	}
	
	public static bool IsBattleJumpResult() {
		return (battle_type == NetActionBattle.OPEN);
	}

	/// <summary>
	/// Call this after the start reply arrives, because NetGetStartCallBack clears nextBattleData
	/// through sReleaseInst.
	/// </summary>
	public static void sSetNextBattleData(LitJson.JsonData json) {
		nextBattleData = json;
	}

	public static bool sIsStoryBattle() {
		if (battle_type == NetActionBattle.OPEN) {
			return (true);
		}
		return (false);
	}

	/**********************************************************************/
	//***********EndCallback
	public static void SetEndCallBack(CommCallbackWithObj endCallback, object sysObj) {
		battleEndCallback = endCallback;
		battleEndProcObj = sysObj;
	}
	/// <summary>
	/// EndBattle only calls this when battleEndCallback is set.
	/// </summary>
	public static void RunEndCallBack() {
		battleEndCallback(battleEndProcObj);
	}

	/// <summary>
	/// Does nothing unless a callback is stored and the passed resultData is non-null. The
	/// parameter hides the static resultData of the same name.
	/// </summary>
	public static void RunResultCallBack(SKBattleUIMenuResult menu , LitJson.JsonData resultData) {
		if (resultCallBack == null || resultData == null) {
			return ;
		}
		resultCallBack(menu, resultData);
	}
	
	
	/**********************************************************************/
	public static void StartReplay(KConnectPanel connectPanel, int replayID, CommCallbackWithObj endCallback) {
		// Uses the COM replay type and no extra object for the end callback.
		StartReplay (connectPanel, BattleReplayType.COM, replayID, endCallback, null);
	}
	public static void sStartReplayCustom(KConnectPanel connectPanel, BattleReplayType replayType, CommCallbackWithObj endCallback) {
		StartReplay(connectPanel, replayType, 0, endCallback, null);
	}
	public static void sStartReplayCustom(KConnectPanel connectPanel, BattleReplayType replayType, int replayID, CommCallbackWithObj endCallback) {
		StartReplay(connectPanel, replayType, replayID, endCallback, null);
	}
	/// <summary>
	/// Sends rp_id and type, and marks the battle as a replay, so CanScreenAction returns false for
	/// it.
	/// </summary>
	public static void StartReplay(KConnectPanel connectPanel, BattleReplayType replayType, int replayID, CommCallbackWithObj endCallback, object sysObj) {
		InitStart();
		battle_type = NetActionBattle.REPLAY;
		netSendJson["rp_id"].AsInt = replayID;
		netSendJson["type"].AsInt = (int)replayType;
		sSetReplay(true);
		
		StartBattleComm(connectPanel, null, endCallback , sysObj);
	}
	
	/// <summary>
	/// Sends no request fields beyond the battle_type that NetSendStart adds.
	/// </summary>
	public static void sStartOpenBattle(KConnectPanel connectPanel, CommCallbackWithObj endCallback) {
		InitStart();
		battle_type = NetActionBattle.OPEN;
		StartBattleComm(connectPanel, null, endCallback , null);
	}
	
	public static void StartTest(KConnectPanel connectPanel, long op_id) {
		InitStart();
		battle_type = NetActionBattle.TEST;
		netSendJson["op_uid"].AsLong = op_id;
		StartBattleComm(connectPanel);
	}
	/// <summary>
	/// Uses the caller's object as the request body, so NetSendStart writes battle_type into that
	/// object.
	/// </summary>
	public static void StartTest(KConnectPanel connectPanel, JSONClass sendJson) {
		InitStart();
		battle_type = NetActionBattle.TEST;
		netSendJson = sendJson;
		StartBattleComm(connectPanel);
	}
	
	public static void StartFriend(KConnectPanel connectPanel, long op_id) {
		InitStart();
		battle_type = NetActionBattle.FRIEND;
		netSendJson["op_uid"].AsLong = op_id;
		StartBattleComm(connectPanel);
	}
	
	public static void StartMineRob(KConnectPanel connectPanel, long op_id , ResultCallBackDelegate rsCallBack) {
		InitStart();
		battle_type = NetActionBattle.MINE_ROB;
		netSendJson["op_uid"].AsLong = op_id;
		StartBattleComm(connectPanel , rsCallBack , null , null);
	}
	
	/// <summary>
	/// Sends is_npc as the integer 1 or 0, and mine_index as a long.
	/// </summary>
	public static void StartNewMineRob(KConnectPanel connectPanel, int mine_index, bool is_npc, long seed, long op_id , ResultCallBackDelegate rsCallBack) {
		InitStart();
		battle_type = NetActionBattle.NEW_MINE_ROB;
		netSendJson["op_uid"].AsLong = op_id;
		netSendJson["seed"].AsLong = seed;
		netSendJson["mine_index"].AsLong = mine_index;
		netSendJson["is_npc"].AsInt = is_npc ? 1 : 0;
		StartBattleComm(connectPanel , rsCallBack , null , null);
	}
	
	public static void StartPurgatory(KConnectPanel connectPanel, ResultCallBackDelegate rsCallBack) {
		InitStart();
		battle_type = NetActionBattle.PURGATORY;
		StartBattleComm(connectPanel , rsCallBack , null , null);
	}
	
	
	public static void StartMissionBattle(KConnectPanel connectPanel, int stage, int m_id, int diff, ResultCallBackDelegate rsCallBack) {
		InitStart();
		battle_type = NetActionBattle.MISSION;
		netSendJson["stage"].AsInt = stage;
		netSendJson["m_id"].AsInt = m_id;
		netSendJson["diff"].AsInt = diff;
		StartBattleComm(connectPanel , rsCallBack , null , null);
	}
	
	public static void StartArenaBattle(KConnectPanel connectPanel, int rank, ResultCallBackDelegate rsCallBack) {
		InitStart();
		battle_type = NetActionBattle.ARENA;
		netSendJson["rank"].AsInt = rank;
		StartBattleComm(connectPanel , rsCallBack , null , null);
	}
	
	public static void StartArenaRevengeBattle(KConnectPanel connectPanel ,long enemy_uid) {
		InitStart();
		battle_type = NetActionBattle.ARENA_REVENGE;
		netSendJson["enemy_uid"].AsLong = enemy_uid;
		StartBattleComm(connectPanel);
	}
	
	public static void StartTrainingBattle(KConnectPanel connectPanel ,int spot_id) {
		InitStart();
		battle_type = NetActionBattle.TRAINING;
		netSendJson["spot_id"].AsInt = spot_id;
		StartBattleComm(connectPanel);
	}
	
	
	
	public static void StartEliteBattle(KConnectPanel connectPanel, int stage, ResultCallBackDelegate rsCallBack, CommCallbackWithObj endCallback) {
		InitStart();
		battle_type = NetActionBattle.ELITE;
		netSendJson["stage"].AsInt = stage;
		StartBattleComm(connectPanel , rsCallBack , endCallback , null);
	}
	
	/// <summary>
	/// Also passes type as the end-callback object, so that callback receives it as a boxed int.
	/// </summary>
	public static void StartACBattle(KConnectPanel connectPanel, int type, int stage, ResultCallBackDelegate rsCallBack, CommCallbackWithObj endCallback) {
		InitStart();
		battle_type = NetActionBattle.ACBATTLE;
		netSendJson["type"].AsInt = type;
		netSendJson["stage"].AsInt = stage;
		StartBattleComm(connectPanel , rsCallBack , endCallback , type);
	}
	
	
	/// <summary>
	/// Unlike StartNewMineRob, sends is_npc as a JSON bool.
	/// </summary>
	public static void StartTreasureClipRobBattle(KConnectPanel connectPanel, int clip_id, bool is_npc, long seed, long op_id , ResultCallBackDelegate rsCallBack , CommCallbackWithObj endCallback) {
		InitStart();
		battle_type = NetActionBattle.TREASURE_CLIP_ROB;
		netSendJson["clip_id"].AsInt = clip_id;
		netSendJson["is_npc"].AsBool = is_npc;
		netSendJson["seed"].AsLong = seed;
		netSendJson["op_uid"].AsLong = op_id;
		
		StartBattleComm(connectPanel , rsCallBack , endCallback , null);
	}
	
	public static void StartExpeditionBattle(KConnectPanel connectPanel, ResultCallBackDelegate rsCallBack) {
		InitStart();
		battle_type = NetActionBattle.EXPEDITION;
		StartBattleComm(connectPanel , rsCallBack , null , null);
	}
	
	public static void StartCountryTownBattle(KConnectPanel connectPanel, int area_id, int town_id, long seed, bool isRepulseOnly, ResultCallBackDelegate rsCallBack, CommCallbackWithObj endCallback) {
		InitStart();
		battle_type = NetActionBattle.COUNTRY_TOWN;
		netSendJson["area_id"].AsInt = area_id;
		netSendJson["town_id"].AsInt = town_id;
		netSendJson["seed"].AsLong = seed;
		netSendJson["is_repulse"].AsBool = isRepulseOnly;
		StartBattleComm(connectPanel , rsCallBack , endCallback , null);
	}
	
	private static void StartBattleComm(KConnectPanel connectPanel) {
		StartBattleComm(connectPanel, null, null, null);
	}
	
	/// <summary>
	/// Stores the callbacks before connecting, so they are in place when the reply arrives. The
	/// connection builds its body with NetSendStart and calls NetGetStartCallBack on success.
	/// </summary>
	private static void StartBattleComm(KConnectPanel connectPanel, ResultCallBackDelegate rsCallBack, CommCallbackWithObj endCallback, object sysObj) {
		SetEndCallBack(endCallback , sysObj);
		
		resultCallBack = rsCallBack;
		connectPanel.Connect(NetAction.GAME_BATTLE_START, new GetNetActionData(NetSendStart), new NetConnectSuccesCallback(NetGetStartCallBack));
	}
	
	//***********All End Call Back
	public static void BattleRetry(KConnectPanel connectPanel) {
		// Saves the type, request body and callbacks, because InitStart is about to wipe them.
		NetActionBattle battleType = battle_type;
		JSONClass sendJson = netSendJson;
		CommCallbackWithObj endCallback = battleEndCallback;
		object sysObj = battleEndProcObj;
		ResultCallBackDelegate rb = resultCallBack;
		
		// This also resets isReplay and clears battleData, resultData and battleScript; none of
		// these are restored below.
		InitStart();
		
		battle_type = battleType;
		// Reuses the same request object, so keys written earlier, such as battle_type and any
		// seed or action_data from NetSendEnd, are still in it when it is resent.
		netSendJson = sendJson;
		
		StartBattleComm(connectPanel, rb, endCallback, sysObj);
	}
	
	public static void NextBattle(KConnectPanel connectPanel) {
		// Only MISSION and PURGATORY start another battle. MISSION also needs nextBattleData;
		// every other type does nothing here.
		switch (battle_type) {
		case NetActionBattle.MISSION:
			if (nextBattleData != null) {
				int stage = nextBattleData[0].toInt();
				int m_id = nextBattleData[1].toInt();
				int diff = nextBattleData[2].toInt();
				StartMissionBattle(connectPanel, stage, m_id, diff ,SKBattleUIMenuResult.MissionResultCallBack);
			}
			break;
		case NetActionBattle.PURGATORY:
			StartPurgatory(connectPanel ,KPurgatoryMainPanel.BattleResultCreater);
			break;
		}
	}
	
	
	public static void SendBattleResult(KConnectPanel connectPanel, NetConnectSuccesCallback successCallback, CommCallback failedCallback) {
		// The body comes from the current instance's NetSendEnd, so this must run while that
		// instance still holds the battle's battleMain.
		connectPanel.Connect(NetAction.GAME_BATTLE_RESULT, new GetNetActionData(sGetInst().NetSendEnd), successCallback, failedCallback);
	}
	
	public static void EndBattle() {
		// A stored end callback takes precedence over every type-specific scene change below.
		// Types with no branch, such as OPEN or ELITE, do nothing when no callback is set.
		if (battleEndCallback != null) {
			RunEndCallBack();
		}
		else if (battle_type == NetActionBattle.REPLAY) {
		}
		else if (battle_type == NetActionBattle.TEST) {
			KLoadManager.GoSceneWithLoadingByStr("_SKTestScene", new SKTestLoad());
			// The test route releases all static state and the instance, which no other branch
			// does.
			sReleaseAll();
		}
		else if (battle_type == NetActionBattle.MINE_ROB) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.MINEAREA);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
		
		else if (battle_type == NetActionBattle.NEW_MINE_ROB) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.MINEAREA);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
		else if (battle_type == NetActionBattle.FRIEND) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.FRIEND);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
		
		else if (battle_type == NetActionBattle.MISSION) {
			// Re-enters the mission screen at the difficulty stored on MissionScript.
			MissionScript.EnterMission(MissionScript.stage_difficulty);
		}
		else if (battle_type == NetActionBattle.ARENA || battle_type == NetActionBattle.ARENA_REVENGE) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.ARENA);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
		else if (battle_type == NetActionBattle.TRAINING) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.TRAINING_ROOM);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
		else if (battle_type == NetActionBattle.PURGATORY) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.PURGATORY);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
		else if (battle_type == NetActionBattle.EXPEDITION) {
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.Expedition);
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		}
	}
	
	public static string NetSendStart() {
		if (netSendJson == null) {
			// Only logs the problem; execution continues to the lines below either way.
			Debug.LogError("NetSendStart Error!!!");
		}
		// Writes the current battle_type into the body just before it is serialized, so every
		// start request carries it.
		netSendJson["battle_type"].AsInt = (int)battle_type;
		return (netSendJson.ToJsonString());
	}
	
	public static void NetGetStartCallBack(LitJson.JsonData jsonData) {
		// The reply must contain battle_data; result_data and battle_script are optional, and a
		// missing one leaves its field at InitStart's null.
		battleData = jsonData["battle_data"];
		if (jsonData.Contains("result_data")) {
			resultData = jsonData["result_data"];
		}
		if (jsonData.Contains("battle_script")) {
			battleScript = jsonData["battle_script"];
			scriptType = jsonData["script_type"].toInt();
		}
		
		// Releasing first makes sGetInst return a new instance, which then loads the battle scene
		// with fresh load counters.
		sReleaseInst();
		KLoadManager.GoSceneWithLoading(XS_Scene.BATTLE, sGetInst());
	}

	public static void SetResultData(LitJson.JsonData json) {
		resultData = json;
	}
	
	/*************************************************/
	public void Release() {
		if (battleMain != null) {
			battleMain.Release();
			battleMain = null;
		}
		SKScreenShake.Release();
		SKFXManager.sReleaseAll();
		SKBattleNumberManager.sRelease();
		SKBattleScreenAction.sRelease();
		SKSoundManager.sRelease();
		backGroundObj = null;
	}
	
	public void InitBGID(LitJson.JsonData json) {
		if (json.Contains("bg_id")) {
			// Either source is reduced modulo 11, so a non-negative value gives an id from 0 to
			// 10. For example, a seed of 25 gives bg_id 3.
			bg_id = json["bg_id"].toInt() % 11;
		}
		else {
			bg_id = (int)(json["seed"].toLong() % 11);
		}
	}
	
	public string NetSendEnd() {
		// Adds the battle's seed, and adds action_data only when DataToString returns a string,
		// that is, when at least one frame was recorded.
		netSendJson["seed"].AsLong = battleMain.seed;
		string data = battleMain.actionData.DataToString();
		if (data != null) {
			netSendJson["action_data"] = data;
		}
		return (netSendJson.ToJsonString());
	}
	
	public int GetLoadPercent() {
		return (mLoadPercent);
	}
	
	private void UpdateLoadCnt() {
		// Each call adds 100 / 3 = 33 in integer steps, giving 33, then 66, then 100 from the
		// third call on. StartLoad calls this twice, so it leaves mLoadPercent at 66.
		int totalCnt = 3;
		mLoadCnt ++;
		if (mLoadCnt >= totalCnt) {
			mLoadPercent = 100;
		}
		else {
			mLoadPercent = 100 / totalCnt * mLoadCnt;
			if (mLoadPercent > 100) {
				mLoadPercent = 100;
			}
		}
	}
	
	public void LoadGameBG() {
		InitBGID(battleData);
		
		string path = "GameBG/";
		string objName = string.Empty;
		
		// For example, bg_id 3 loads the resource Prefabs/GameBG/TK2D_BG_3.
		objName = "TK2D_BG_" + (bg_id);
		backGroundObj = Resources.Load("Prefabs/" + path + objName);
	}
	
	public IEnumerator StartLoad(MonoBehaviour mono) {
		// Needs battleData, scriptType and battleScript from NetGetStartCallBack, so this
		// coroutine runs only after the start reply.
		battleMain = new SKBattleMainEX(battle_type, battleData, scriptType, battleScript);
		
		if (resultData != null) {
			battleMain.SetResultData(resultData);
		}
		
		SKFXManager.sInstance();
		LoadGameBG();
		
		// Registers the effect resources of every hero on both sides, then of both AY lists,
		// before LoadAllFXRes loads them all.
		for (int i = 0 ; i < battleMain.selfHeroList.Length ; i++) {
			SKFXManager.sGetInst().AddResDictFromHero(battleMain.selfHeroList[i]);
		}
		for (int i = 0 ; i < battleMain.opHeroList.Length ; i++) {
			SKFXManager.sGetInst().AddResDictFromHero(battleMain.opHeroList[i]);
		}
		
		SKFXManager.sGetInst().AddResDictFromArray(battleMain.selfAYList);
		SKFXManager.sGetInst().AddResDictFromArray(battleMain.opAYList);
		
		UpdateLoadCnt();
		SKFXManager.sGetInst().LoadAllFXRes();
		
		UpdateLoadCnt();
		isLoadFinished = true;
		Resources.UnloadUnusedAssets();
		// Yields once after all loading work is done, so IsFinished already returns true at this
		// point.
		yield return 1;
	}
	
	public bool IsFinished() {
		return (isLoadFinished);
	}
}
