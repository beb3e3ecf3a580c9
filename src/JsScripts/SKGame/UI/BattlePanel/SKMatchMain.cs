/*
 * Main tournament screen. SKMatchManager calls Init to do one-time setup: it wires the buttons to
 * the manager's delegates and either builds the champion model or shows a no-champion label. After
 * that, each Init call only plays the champion's idle animation. OpenPanel shows the panel and
 * sets the sign-up button. That button either sends MATCH_SIGN_UP or opens the update panel,
 * depending on Sky_Caches.match.isSignUp, and a successful sign-up switches it over.
 */
using UnityEngine;

/// <summary>
/// 世界赛程界面
/// </summary>
public class SKMatchMain : MonoBehaviour, KSubPanelBase {

	bool isInit = false;
	public UIButton btnClose; //关闭按钮
	public UIButton btnSignUp; //报名或修改报名按钮
	public UIButton btnMyBattle; //我的战场
	public UIButton btnMyBet; 
	public UIButton btnLastMatch; //上届巅峰之战
	public UIButton btnReward; //奖励
	public UILabel[] labelArr; //多语言标签
	public UILabel labelExplain; //报名时间说明
    public GameObject championObj; //冠军人物
	public GameObject heroPos; //冠军英雄展示位置
	public UILabel labelName; //冠军英雄名
	private SKHeroObjBase championHero; //冠军英雄人物

	/// <summary>
	/// Stored so that InitBtnSignUp can bind it later. Init must run before OpenPanel, as
	/// SKMatchManager does, or the button gets a null handler.
	/// </summary>
	private UIEventListener.VoidDelegate _BtnEventUpdateData;
	
	//初始化
	public void Init( UIEventListener.VoidDelegate BtnEventUpdateData , 
          UIEventListener.VoidDelegate BtnEventMyBattle , 
          UIEventListener.VoidDelegate BtnEventMyBet , 
          UIEventListener.VoidDelegate BtnEventLastMatch ,
          UIEventListener.VoidDelegate BtnEventRewardExplain )
	{
		// Because of isInit, the delegates and champion from the first call remain. Later calls do
		// not rebind them, and the champion does not change even if the cache does.
		if( !isInit )
		{
			_BtnEventUpdateData = BtnEventUpdateData;

			//关闭按钮监听
			UIEventListener.Get( btnClose.gameObject ).onClick = BtnEventClose;
			//奖励说明监听
			UIEventListener.Get( btnReward.gameObject ).onClick = BtnEventRewardExplain;
		
			//设置参数监听
			//我的战场监听
			UIEventListener.Get( btnMyBattle.gameObject ).onClick = BtnEventMyBattle;
			//我的赌注监听
			UIEventListener.Get( btnMyBet.gameObject ).onClick = BtnEventMyBet;
			//上届巅峰之战监听
			UIEventListener.Get( btnLastMatch.gameObject ).onClick = BtnEventLastMatch;

			SKPlayerInfoData data = Sky_Caches.match.GetTop1();
			if( data == null )
			{
				labelName.text = KMulLanguage.sGetText( "S_MATCH_MAIN_NO_CHAMPION" );
			}
			else
			{
				championHero = new SKHeroObjBase( this , data.hero_id , -1 , true , true );
				championHero.SetParent( heroPos.transform );
				championHero.SetTransform( new Vector3( 0 , 0 , - 50 ) , Vector3.one );
				championHero.SetLayer( "GameUI" );

				labelName.text = data.char_name;
			}

			isInit = true;
		}
		// This runs on every Init, so the champion replays its idle animation each time the screen
		// is shown.
		if( championHero != null )
		{
			championHero.PlayIdle();
		}
	}
	
    /// <summary>
    /// 初始化多语言界面
    /// </summary>
	public void InitMulLanguage()
	{
		//设置当前界面的文字
		KMulLanguage.sSetLabelText( labelArr , 
		                            new string[]{ "S_MATCH_MAIN_TITLE"               , 
			                                      "S_MATCH_MAIN_CHAMPION_TITLE"      ,
			                                      "S_MATCH_MAIN_BTN_MY_BATTLE"       ,
			                                      "S_MATCH_MAIN_BTN_MY_BET"          ,
			                                      "S_MATCH_MAIN_BTN_LAST_MATCH" } );
	}

	//初始化文字说明
	public void InitExplain( string explain )
	{
		labelExplain.text = explain;
	}

	//根据报名情况，如果已报名则为修改，否则为报名
	public void InitBtnSignUp()
	{
		// This is rerun after a successful sign-up, so the same button changes from signing up to
		// editing without reopening the panel.
		if( Sky_Caches.match.isSignUp )
		{
			//已报名修改按钮监听
			btnSignUp.KSetButtonLabel( KMulLanguage.sGetText("S_MATCH_MAIN_BTN_UPDATE") );
			UIEventListener.Get( btnSignUp.gameObject ).onClick = _BtnEventUpdateData;
		}
		else
		{
			//未报名则不注册修改按钮监听，一旦申请成功，则进入修改注册监听
			btnSignUp.KSetButtonLabel( KMulLanguage.sGetText("S_MATCH_MAIN_BTN_SIGN_UP") );
			UIEventListener.Get( btnSignUp.gameObject ).onClick = BtnEventSign;
		}
	}
	
	public void BtnEventClose( GameObject gObj )
	{
		gameObject.SetActive(false);
	}

	//点击报名监听
	public void BtnEventSign( GameObject gObj )
	{
		KCoreManager.GetInst().mConnectPanel.Connect( NetAction.MATCH_SIGN_UP , null , NetCallback_SignUp );
	}
	
	public void OpenPanel( CommCallback closeCallback )
	{
		gameObject.SetActive(true);
		
		InitMulLanguage();
		InitBtnSignUp();
	}
	
	public void ClosePanel()
	{
	}

	//报名成功监听
	public void NetCallback_SignUp( LitJson.JsonData json )
	{
		// Any reply that reaches this callback marks the player as signed up, and the reply body
		// is not read.
		Sky_Caches.match.isSignUp = true; //报名成功
		InitBtnSignUp();
	}
}
