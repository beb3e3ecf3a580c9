/*
 * Lets the player bet on one side of one battle. OpenPanel stores the battle id and side, shows
 * the rate and player, and requests the player's existing bet. The dialog becomes visible only
 * when that reply arrives in NCD_GetBetCallback. Confirming validates the amount against the
 * minimum and the daily limit less what is already bet, then sends MATCH_BET. That reply refreshes
 * Sky_Caches.match and the round panel through the SKMatchManager instance, then closes the
 * dialog. OnSubmit cleans and clamps the typed value.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class SKMatchBetInfo : MonoBehaviour {

	public UIButton btnClose; //关闭按钮
	public UIButton btnOK;    //下注按钮
	public UILabel labelRate; //赔率说明
	public UILabel labelUserBet;
	public SKPlayerInfo betPlayerInfo; //显示下注选手信息
	public UIInput input; //自己设置的赌注数值
	public UILabel[] labelMulLanguageArr = null; //多语言设置
	/// <summary>
	/// Written in OpenPanel before ConnectToGetMyBet, which sends it, so the order of those steps
	/// matters.
	/// </summary>
	int battle_id;     //当前战斗ID
	int leftWin;       //如果为1表示当前战斗的左侧选手为获胜
	/// <summary>
	/// The amount already bet on this side. It is subtracted from the limit in both
	/// ConnectToBetBattle and OnSubmit, and it is only overwritten when a reply contains
	/// "bet_data".
	/// </summary>
	int selfBetNum;	   //如果该这一场参加过赌注，获取该赌注的数字
	
    /// <summary>
    /// 初始化多语言界面
    /// </summary>
    public void InitMulLanguage()
	{
		//设置确定按钮上的文字
		KMulLanguage.sSetLabelText( labelMulLanguageArr , new string[]{ "S_CONFIRM" , "S_MATCH_BATTLE_BET" } );
	}
	
	//打开界面
	public void OpenPanel( int battle_id , SKPlayerInfoData data , float betRate , int leftWin )
	{
		this.battle_id = battle_id;
		this.leftWin = leftWin;

		//设置本界面信息
		labelRate.text = KMulLanguage.sGetText("S_MATCH_BATTLE_BET_CUR_RATE") + ":" + betRate.ToString("0.00");
		betPlayerInfo.Init( data );
		
		// The listeners are reassigned on each open. Assignment replaces the handler, so clicks do
		// not fire twice.
		UIEventListener.Get( btnClose.gameObject ).onClick = BtnEventClose;
		UIEventListener.Get( btnOK.gameObject ).onClick = BtnEventOK;
		
		InitMulLanguage();
		
		ConnectToGetMyBet();
	}
	
	//点击关闭回调
	public void BtnEventClose( GameObject gObj )
	{
		gameObject.SetActive(false);
	}
	//点击确定回调
	public void BtnEventOK( GameObject gObj )
	{
		ConnectToBetBattle();
	}

	//发起获取自己赌注的请求
	public void ConnectToGetMyBet()
	{
		SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
		json["battle_id"].AsInt = battle_id;
		KCoreManager.GetInst().mConnectPanel.ConnectWithStr( NetAction.MATCH_GET_MYBET ,
			                                                 json.ToJsonString() ,
															 new NetConnectSuccesCallback( NCD_GetBetCallback ) );
	}
	
	//获取自己赌注回调
	public void NCD_GetBetCallback( LitJson.JsonData json )
	{
		//如果获取数据成功
		if( json.Contains( "bet_data" ) )
		{
			//如果已下注，表示修改下注信息
			if( leftWin == 1 )
			{
				selfBetNum = json["bet_data"]["left_win"].toInt();
			}
			else
			{
				selfBetNum = json["bet_data"]["right_win"].toInt();
			}
			labelUserBet.text = KMulLanguage.sGetText("S_MATCH_BATTLE_BET_MONEY") + ":" + selfBetNum;
		}
		//如果获取数据失败，表示第一次下注
		else
		{
			labelUserBet.text = string.Empty;
		}
		
		// The dialog is shown only here, so it stays hidden until the server answers.
		gameObject.SetActive(true);
	}

	//向服务器发送下注信息
	public void ConnectToBetBattle()
	{
		//填入的参数
		int bet_num;
		// Text that cannot be parsed leaves bet_num at 0, which then fails the minimum check.
		int.TryParse( input.text , out bet_num );

		//最大下注数值
		int MaxBetNum = KGameData.sJsObjData_GameStaticValues["WORLD_MATCH_BET_LIMIT"].toInt();

		//判断下注范围是否合法
		if( bet_num < SKMatchManager.MATCH_BET_MONEY_MIN )
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow( 
				KMulLanguage.sGetText("M_MATCH_BATTLE_BET_MIN" , SKMatchManager.MATCH_BET_MONEY_MIN ) );
			return;
		}
		// The check applies to the total bet. With a limit of 100000 and 60000 already bet, a new
		// bet of 50000 gives 110000 and is refused.
		if( bet_num + selfBetNum > MaxBetNum )
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow(
				KMulLanguage.sGetText("M_MATCH_BATTLE_BET_MAX" , MaxBetNum ) );
			return;
		}

        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json["battle_id"].AsInt = battle_id;
        json["left_win"].AsInt = leftWin;
        json["money"].AsInt = bet_num;
        KCoreManager.GetInst().mConnectPanel.ConnectWithStr(NetAction.MATCH_BET,
                                                            json.ToJsonString(),
                                                            new NetConnectSuccesCallback(NCD_BetCallback));
	}

	//下注回调
	public void NCD_BetCallback( LitJson.JsonData json )
	{
		// The cache and the round panel refresh only when the reply carries "match_bet". The
		// dialog closes either way.
		if( json.Contains( "match_bet" ) )
		{
			Sky_Caches.match.InitMatchBet( json[ "match_bet" ] );
			SKMatchManager.GetInst().matchRound.UpdateMatchBet();
		}

		BtnEventClose( null );
	}
	//input监听
	public void OnSubmit( string obj )
	{
		int toSetBetNum = 0;
		// Every non-digit is stripped, so "12,5a00" becomes "12500".
		obj = Regex.Replace( obj , @"\D" , string.Empty);

		if (obj.Length == 0)
		{
			toSetBetNum = 0;
		}
		else
		{
			toSetBetNum = int.Parse( obj );
		}
		
		//获取当日开放下注额度
		int MaxBetNum = KGameData.sJsObjData_GameStaticValues["WORLD_MATCH_BET_LIMIT"].toInt();
		//剩余下注额度
		MaxBetNum -= selfBetNum;
		
		// The value is capped at the remaining room first and then raised to the minimum, so the
		// minimum wins. With a limit of 50000 and 45000 already bet, an entry of 8000 is capped to
		// 5000 and then raised to 10000.
		toSetBetNum = System.Math.Min( toSetBetNum , MaxBetNum );
		toSetBetNum = System.Math.Max( toSetBetNum , SKMatchManager.MATCH_BET_MONEY_MIN );
		
		input.text = toSetBetNum.ToString();
	}
}
