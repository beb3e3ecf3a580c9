/*
 * Lists the player's own battles. OpenPanel requests MATCH_GET_MYBATTLE, and the panel is shown
 * only if the reply has "replay_list". A row is built from the template for each entry, and
 * MyBattle is recorded in SKMatchManager.lastPanel. Closing destroys the rows, hides the panel and
 * clears lastPanel, so the next open starts from the manager's info request.
 */
using UnityEngine;

public class SKMatchMyBattle : MonoBehaviour {

	public const float battlePairPosY = -100;
	public UIButton btnClose;		 //关闭按钮
	public GameObject dragPanel;	 //排列该界面的回放信息
	public SKMatchBattleReplay _battleReplay; //预制体生成战斗回放个体
	[HideInInspector]
	public SKMatchBattleReplay[] battleReplayArr = null; //我的回放数组，通过_battleReplay预制体实例化
	public UILabel[] labelMulLanguageArr = null; //多语言设置界面
	
	//多语言界面
	public void InitMulLanguage()
	{
		//设置界面多语言文字
		KMulLanguage.sSetLabelText( labelMulLanguageArr , new string[]{ "S_MY_BATTLE" } );
	}
	public void Init()
	{
		//添加关闭响应
		UIEventListener.Get( btnClose.gameObject ).onClick = BtnEventClose;
		InitMulLanguage();
	}

	//回放比赛初始化
	public void ReplayInit( LitJson.JsonData json )
	{
		int battleCount = json.Count; //战斗数量
		// The array is replaced on every fill. The old rows must be destroyed by ReplayArrRelease
		// first, or they stay under dragPanel.
		battleReplayArr = new SKMatchBattleReplay[ battleCount ];
		for( int i = 0 ; i < battleCount ; i++ )
		{
			GameObject inst = Instantiate( _battleReplay.gameObject ) as GameObject;
			inst.transform.parent = dragPanel.gameObject.transform;
			inst.transform.localScale = Vector3.one;
			// Rows are stacked upward from the last entry. With 3 battles, i = 0 sits at y = -200,
			// i = 1 at -100 and i = 2 at 0.
			inst.transform.localPosition = new Vector3( 0 , battlePairPosY * ( battleCount - i - 1 ) , 0 );
			battleReplayArr[ i ] = inst.GetComponent<SKMatchBattleReplay>();
			battleReplayArr[ i ].Init( i , json[ i ] );

			inst.SetActive( true ); //显示UI
		}
	}

	//删除比赛回放
	public void ReplayArrRelease()
	{
		for( int i = 0 ; i < battleReplayArr.Length ; i++ )
		{
			// Each row object is destroyed, so reopening builds a fresh list instead of stacking
			// new rows on old ones.
			Destroy( battleReplayArr[ i ].gameObject );
		}
		battleReplayArr = null;
	}
	
	//打开界面
	public void OpenPanel()
	{
		KCoreManager.GetInst().mConnectPanel.Connect( NetAction.MATCH_GET_MYBATTLE , null , NetGetBattleCallback ); //获取我的战斗
	}
	//关闭界面
	public void BtnEventClose( GameObject gObj )
	{
		ReplayArrRelease();

		gameObject.SetActive(false);

		SKMatchManager.ResetLastPanel(); //退出巅峰之战最后界面
	}

	//返回获取我参战信息回调
	public void NetGetBattleCallback( LitJson.JsonData json )
	{
		if( json.Contains( "replay_list" ) )
		{
			//初始化界面，链接比赛数据，显示界面
			Init();
			ReplayInit( json["replay_list"] );
			gameObject.SetActive(true);
			
			// Recorded only after a successful fill, so a reply with no battles leaves the
			// remembered panel unchanged.
			SKMatchManager.SetLastPanel( SKMatchManager.SubPanel.MyBattle ); //设置巅峰之战最后界面
		}
		else
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("S_MATCH_NO_BATTLE") );
		}
	}
}
