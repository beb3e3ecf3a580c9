/*
 * Runs the top-level flow of the tournament UI: it creates the panel, keeps a static instance, and
 * decides which sub-panel to open first. `_inst` is set both in Awake and by CreateAndInit, and
 * other panels reach this object through GetInst, for example SKMatchBetInfo refreshing
 * `matchRound`. OpenPanel reopens the sub-panel recorded in the static `lastPanel`. Otherwise it
 * requests MATCH_GET_INFO, and NetCallback_GetMatchInfo fills Sky_Caches.match and then opens
 * either the main panel or the round panel. The BtnEvent* methods are handed to those panels' Init
 * calls, so their buttons route back here to open the other sub-panels.
 */
using UnityEngine;

public class SKMatchManager : MonoBehaviour , KSubPanelBase {

	/// <summary>
	/// 巅峰之战的战斗枚举
	/// </summary>
	public const int BATTLE_TOP_8_0 = 0;
	public const int BATTLE_TOP_8_1 = 1;
	public const int BATTLE_TOP_8_2 = 2;
	public const int BATTLE_TOP_8_3 = 3;
	public const int BATTLE_TOP_4_0 = 4;
	public const int BATTLE_TOP_4_1 = 5;
	public const int BATTLE_TOP_2_0 = 6;
	public const int BATTLE_COUNT   = 7;

	/// <summary>
	/// 巅峰之战赔率系数
	/// </summary>
	public const float MATCH_BET_MAX_RATE = 99f; //赔率系数
	/// <summary>
	/// Smallest accepted bet. SKMatchBetInfo rejects anything below it and uses it as the floor
	/// when clamping typed input.
	/// </summary>
	public const int MATCH_BET_MONEY_MIN = 10000; //最低赌数
	public const float MATCH_BET_BACK_RATE = 0.9f; //冠军赔付的系数

	/// <summary>
	/// The values rise with bracket progress, so callers can compare rounds with `&lt;` and
	/// `&gt;=`. SKMatchBetLog does this to decide whether a round has been played yet.
	/// </summary>
	public enum Round{
		None = 0,  //没人参加，默认值
		Top8 = 1,  //8强赛
		Top4 = 2,  //4强赛
		Top2 = 3,  //2强赛
		Top1 = 4,  //1强赛，也就是最高
	}
	public enum SubPanel {
		None = 0,
		Match_Process,
		MyBattle,
	}
	private static SKMatchManager _inst = null;
	/// <summary>
	/// Static, so it keeps its value when the main scene is reloaded after a replay.
	/// SKMatchProcess.OpenPanel and SKMatchMyBattle set it, and their close buttons clear it back
	/// to None.
	/// </summary>
	public static SKMatchManager.SubPanel lastPanel = SKMatchManager.SubPanel.None;

	//设置上一场巅峰之战阶段数，总是选择最近的
	public static void SetLastPanel( SKMatchManager.SubPanel panel )
	{
		lastPanel = panel;
	}

	//在我的战斗和我的赌注界面完就清除当前阶段数，强迫进入赛制界面
	public static void ResetLastPanel()
	{
		lastPanel = SKMatchManager.SubPanel.None;
	}
	
	//初始化单例
	public static void SetInst( SKMatchManager match )
	{
		_inst = match;
	}
	//返回单例
	public static SKMatchManager GetInst()
	{
		return _inst;
	}

	//嵌套界面实例化赛制界面
	public static SKMatchManager CreateAndInit( Transform parent )
	{
		// The prefab is parented to `parent` with unit scale and zero local position, so it fills
		// the host panel. Awake runs during Instantiate, and SetInst then assigns the same
		// component again.
		GameObject inst = Instantiate( Resources.Load( "SKY/MatchManager" ) ) as GameObject;
		inst.transform.parent = parent;
		inst.transform.localScale = Vector3.one;
		inst.transform.localPosition = Vector3.zero;

		SKMatchManager mm = inst.GetComponent<SKMatchManager>();
		SetInst( mm );
		return mm;
	}

	private void Awake()
	{
		//单例直接赋值，因为是嵌套界面实例化
		_inst = this;
	}

	//绑定子界面
	public SKMatchMain matchMain;
	public SKMatchUpdate matchUpdate;
	public SKMatchProcess matchProcess;
	public SKMatchRound matchRound;
	public SKMatchBetInfo matchBetInfo;
	public SKMatchMyBattle matchMyBattle;
	public SKMatchMyBet matchMyBet;
	public SKMatchReward matchReward;

	//打开界面
	public void OpenPanel( CommCallback closeCallback )
	{
		// A remembered sub-panel skips the info request entirely. Match_Process reopens from the
		// cached bracket, while MyBattle issues its own MATCH_GET_MYBATTLE request.
		if( lastPanel == SKMatchManager.SubPanel.Match_Process )
		{
			matchProcess.OpenPanel(null);
		}
		else if( lastPanel == SKMatchManager.SubPanel.MyBattle )
		{
			matchMyBattle.OpenPanel();
		}
		else
		{
            //请求巅峰之战信息
			KCoreManager.GetInst().mConnectPanel.Connect( NetAction.MATCH_GET_INFO , null , NetCallback_GetMatchInfo );
		}
	}
	
	public void ClosePanel()
	{
	}

	//返回获取巅峰之战信息监听
	public void NetCallback_GetMatchInfo( LitJson.JsonData json )
	{
		//是否已报名
		if( json.Contains( "self_info" ) )
		{
			// Only the presence of the "self_info" key is checked, and its contents are not read.
			Sky_Caches.match.isSignUp = true;
		}
		else
		{
			Sky_Caches.match.isSignUp = false;
		}
		
		//如果有当前阶段信息
		if( json.Contains( "match_info" ) )
		{
			//初始化巅峰之战信息
			Sky_Caches.match.InitMatchInfo( json[ "match_info" ] );

			//巅峰之战下注信息
			if( json.Contains( "match_bet" ) )
			{
				// Bet data is read only when "match_info" is present, so the bets always belong to
				// the match info that was just loaded.
				Sky_Caches.match.InitMatchBet( json[ "match_bet" ] );
			}
		}
		else
		{
			// Without "match_info" the cache is cleared, and the following `currentRound` read
			// comes from that cleared cache.
			Sky_Caches.match.ClearAll(); //清除所有对战信息
		}
		
		//根据当前巅峰之战阶段数打开UI界面
		Round round = Sky_Caches.match.currentRound;
		// None or Top1 leads to the main screen, and every other round shows the running bracket.
		// Only this branch reads "match_explain", so a reply must include that key whenever the
		// round is None or Top1.
		if( round == SKMatchManager.Round.None ||
		    round == SKMatchManager.Round.Top1 ) //如果当前阶段数为0或者最高
		{
			//主界面初始化
			matchMain.Init( BtnEventUpdateData , BtnEventMyBattle , BtnEventMyBet , BtnEventLastMatch , BtnEventRewardExplain );
			matchMain.InitExplain( json[ "match_explain" ].toString() );
			matchMain.OpenPanel(null);
		}
		else
		{
			matchRound.Init( BtnEventUpdateData , BtnEventMyBattle , BtnEventMyBet , BtnEventLastMatch );
			matchRound.OpenPanel(null);
		}
	}

	//更新对战的回调UI
	public void BtnEventUpdateData( GameObject gObj )
	{
		matchUpdate.OpenPanel(null);
	}

	//我的战斗的UI回调
	public void BtnEventMyBattle( GameObject gObj )
	{
		matchMyBattle.OpenPanel();
	}

	//我的赌注的UI回调
	public void BtnEventMyBet( GameObject gObj )
	{
		matchMyBet.OpenPanel();
	}

	//上届巅峰之战的UI回调
	public void BtnEventLastMatch( GameObject gObj )
	{
		matchProcess.OpenPanel(null);
	}

	//比赛奖励界面
	public void BtnEventRewardExplain( GameObject gObj )
	{
		matchReward.OpenPanel();
	}
}
