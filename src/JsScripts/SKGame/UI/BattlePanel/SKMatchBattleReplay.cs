/*
 * Fills one row of the "my battles" list from a replay_list entry and starts that battle's replay.
 * Init sets the names and the 1-based round title, swaps the win/lose labels when the right side
 * won, and shows a reward only when the local character is on the winning side. When the replay
 * ends, the main scene is loaded with WorldMatch recorded as its sub-panel.
 */
using UnityEngine;

/// <summary>
/// 巅峰之战比赛的一场对战
/// </summary>
public class SKMatchBattleReplay : MonoBehaviour {

	public const float WORDL_LEFT_POSX = -300;
	public const float WORDL_RIGHT_POSX = 180;

	[HideInInspector]
	public int replay_id; //战斗回放ID

	public UILabel labelPlayer_left; //左侧参战者名字
	public UILabel labelPlayer_right; //右侧参战者名字
	public UILabel labelTitle; //标题
	public UILabel labelReward; //如果获胜，显示获胜奖励，如果失败显示失败
	public UILabel labelWin; //描述胜利的哪边
	public UILabel labelLose; //描述失败的哪边
	public UIButton btnReplay; //重放按钮
	public UILabel[] labelMulLanguageArr = null;
	
    /// <summary>
    /// 初始化多语言界面
    /// </summary>
    public void InitMulLanguage()
	{
		//设置按钮上的文字
		KMulLanguage.sSetLabelText(labelMulLanguageArr , new string[]{"S_BTN_REPLAY"});
	}

	public void Init(int id , LitJson.JsonData json)
	{
		long self_uid = ValvaVio_Caches.sLoginCharInfo.char_uid;

		// `id` is the row index from SKMatchMyBattle, so row 0 is titled round 1.
		labelTitle.text = KMulLanguage.sGetText( "M_MATCH_ROUND_NUM" , id + 1 );

		replay_id = json["id"].toInt(); //获取战斗回放ID

		labelPlayer_left.text = json["left_name"].toString(); //设置左侧玩家名字
		labelPlayer_right.text = json["right_name"].toString(); //设置右侧玩家名字

		// Only the value 1 counts as a left win. Any other value is treated as a right win here
		// and in the reward check below.
		int leftWin = json["left_win"].toInt(); //是否是左侧玩家获胜

		//根据赢的是哪方，如果是右侧玩家获胜，调换WIN和LOSE的位置
		if( leftWin == 0 )
		{
			// Swapping the positions changes this instance only. Each row is a fresh copy of the
			// prefab, so it starts from the prefab layout.
			Vector3 temp = labelWin.transform.localPosition;
			labelWin.transform.localPosition = labelLose.transform.localPosition;
			labelLose.transform.localPosition = temp;
		}
		
		//如果是获胜玩家那一方，奖励按胜场分
		//赢是LEFT，自己的UID是LEFT的UID || 赢的是right，自己的UID是right的UID
		if ( (leftWin == 1 && self_uid == json["left_uid"].toLong() )     ||
			 (leftWin != 1 && self_uid == json["right_uid"].toLong() )  )
		{
			// The reward grows with the row: for id = 2 it is 3 × WORLD_MATCH_REWARD_ONE.
			labelReward.text = KMulLanguage.sGetText( "S_REWARD_WORLD" ) + ":" + 
		                       KMulLanguage.sGetText( "S_MONEY_NAME") + 
			                   (id+1) * KGameData.sJsObjData_GameStaticValues["WORLD_MATCH_REWARD_ONE"].toInt();
		}
		else
		{
			labelReward.text = KGameDefine.RED_WORD + KMulLanguage.sGetText( "S_BATTLE_LOSE" );
		}
		// Assigning onClick replaces any earlier handler rather than adding one.
		UIEventListener.Get(btnReplay.gameObject).onClick = BtnEventReplay;

		InitMulLanguage();
	}

	public void BtnEventReplay( GameObject gObj )
	{
		//如果战斗回放ID有效
		if( replay_id != -1 )
		{
			SKBattleDataManager.StartReplay( KCoreManager.GetInst().mConnectPanel ,
				                             BattleReplayType.MATCH , replay_id ,
				                             new CommCallbackWithObj( ReplayEndCallback ) , null );
		}
	}

	//播放完比赛回放后
	void ReplayEndCallback( System.Object sysObj )
	{
		// This must be set before GoSceneWithLoading, because loading the scene leaves this panel.
		KMainSceneManager.sSetInitSubPanel( KMainSceneManager.SubPanel.WorldMatch );
		KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN , null , new KNetLoader_ToMainScene() );
	}
}
