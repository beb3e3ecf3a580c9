/*
 * Lists the player's bets. OpenPanel requests MATCH_GET_MYBET, and the panel is shown only when
 * the reply has "bet_list". Each entry is split into one SKMatchBetLogData per side with a
 * positive amount, and a row is built for each from the template. Closing drops the data and
 * destroys the rows.
 */
using UnityEngine;
using System.Collections.Generic;

//我的下注界面
public class SKMatchMyBet : MonoBehaviour {

	public const float battlePairPosY = -100;
	public UIButton btnClose; //关闭回调
	public GameObject dragPanel; //排列该界面的下注信息
	public SKMatchBetLog _betLog; //预制体生成下注信息个体
	[HideInInspector]
	public List<SKMatchBetLogData> betLogDataList = null; //我的下注数据
	[HideInInspector]
	public SKMatchBetLog[] betLogArr = null; //我的下注数组，通过_betLog预制体实例化
	public UILabel[] labelMulLanguageArr = null; //多语言设置
	
	//多语言界面
	public void InitMulLanguage()
	{
		//设置界面多语言文字
		KMulLanguage.sSetLabelText( labelMulLanguageArr , new string[]{ "S_MY_BET" } );
	}
	public void Init()
	{
		//关闭界面
		UIEventListener.Get( btnClose.gameObject ).onClick = BtnEventClose;
		InitMulLanguage();
	}	
	public void BetLogArrInit( LitJson.JsonData json )
	{
		int BetLogCount = json.Count;
		// The list is rebuilt from the reply on each open.
		betLogDataList = new List<SKMatchBetLogData>(); //我的下注数据
		for( int i = 0 ; i < BetLogCount ; i++ )
		{
			int battle_id = json[i]["battle_id"].toInt();
			int left_win = json[i]["left_win"].toInt();
			int right_win = json[i]["right_win"].toInt();
			
			// One server entry can give up to two rows. With left_win 20000 and right_win 0 there
			// is only a left row, and when both amounts are positive there are two rows for the
			// same battle.
			if( left_win > 0 )
			{
				betLogDataList.Add( new SKMatchBetLogData( battle_id , left_win , true ) );
			}
			if( right_win > 0 )
			{
				betLogDataList.Add( new SKMatchBetLogData( battle_id , right_win , false ) );
			}
		}
		
		betLogArr = new SKMatchBetLog[ betLogDataList.Count ];
		int BatteleArrCount = betLogArr.Length;
		for( int i = 0 ; i < betLogArr.Length ; i++ )
		{
			GameObject inst = Instantiate( _betLog.gameObject ) as GameObject;
			inst.transform.parent = dragPanel.gameObject.transform;
			inst.transform.localScale = Vector3.one;
			// Rows are stacked the same way as in SKMatchMyBattle: the first row sits lowest and
			// the last at y = 0.
			inst.transform.localPosition = new Vector3( 0 , battlePairPosY * ( BatteleArrCount - i - 1 ) , 0 );
			betLogArr[ i ] = inst.GetComponent<SKMatchBetLog>();
			betLogArr[ i ].Init( betLogDataList[ i ] );

			inst.SetActive( true ); //显示界面
		}
	}

	//删除下注回放，清除下注信息
	public void BetLogArrRelease()
	{
		betLogDataList = null;
		// Rows must be destroyed before the next fill, because BetLogArrInit replaces the array
		// without touching the old objects.
		for( int i = 0 ; i < betLogArr.Length ; i++ )
		{
			Destroy( betLogArr[ i ].gameObject );
		}
		betLogArr = null;
	}
	
	//打开界面
	public void OpenPanel()
	{
		KCoreManager.GetInst().mConnectPanel.Connect( NetAction.MATCH_GET_MYBET , null , NetGetBetCallback ); //获取我所押下的注
	}
	//关闭界面callback
	public void BtnEventClose( GameObject gObj )
	{
		BetLogArrRelease();
		gameObject.SetActive(false);
	}
	//获取我的赌注回调
	public void NetGetBetCallback( LitJson.JsonData json )
	{
		if( json.Contains( "bet_list" ) )
		{
			//连接下注回放数据，初始化界面，显示界面
			Init();
			BetLogArrInit( json["bet_list"] );
			gameObject.SetActive(true);
		}
		else
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("S_MATCH_NO_BET") );
		}
	}
}
