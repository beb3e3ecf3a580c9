/*
 * Shows the bracket from the cached match info. OpenPanel does nothing unless `match_info` is
 * cached. Otherwise it shows the panel, runs the first-time fill of player slots, bracket lines,
 * champion and replay buttons, and records Match_Process in SKMatchManager.lastPanel. A replay
 * button's GameObject name is parsed as the battle index, looked up in the cache, and played. When
 * the replay ends, the main scene is reloaded with WorldMatch recorded as its sub-panel.
 */
using UnityEngine;

/// <summary>
/// 巅峰之战赛程UI类
/// </summary>
public class SKMatchProcess : MonoBehaviour , KSubPanelBase {

	private bool isInit = false;
	public SKPlayerInfo[] playerArr; //8人显示选手信息
	public UISprite[] lineArr; //赛程线条
	public UIEventListener[] btnReplayArr; //重放按钮
	public UIButton btnClose; //关闭界面
	public UILabel championName; //冠军名称
	public KIconTextureSprite championHero; //冠军英雄头像
	public UILabel[] labelMulLanguageArr; //多语言设置

    /// <summary>
    /// 初始化多语言界面
    /// </summary>
	public void InitMulLanguage()
	{
		//设置标题
		KMulLanguage.sSetLabelText( labelMulLanguageArr , 
		                            new string[]{ "S_MATCH_MAIN_TITLE" } );
	}

	public void Init()
	{
		InitMulLanguage();
		gameObject.SetActive(true);
		
		// The fill runs once per instance, so later opens show the bracket as it was first drawn.
		if( !isInit )
		{
			//关闭界面按钮监听
			UIEventListener.Get( btnClose.gameObject ).onClick = BtnEventClose;

			//初始化界面上选手 , 通过服务器发送的信息选手信息
			int index = 0;
			// Slots are filled in playerDict's enumeration order, so playerArr needs at least as
			// many entries as the dictionary.
			foreach( var kv in Sky_Caches.match.playerDict )
			{
				playerArr[ index ].Init( kv.Value.char_name , kv.Value.hero_id , kv.Value.fight );
				index++;
			}

			//获取当前轮次战斗的胜利结果
			System.Collections.Generic.List<bool> lineResult = Sky_Caches.match.GetWinLineList();
			int i = 0;
			UnityEngine.Color blackColor = new UnityEngine.Color( 0.2f , 0.2f , 0.2f );
			// The entries of lineResult map one-to-one onto the first lines. A line whose battle
			// was lost is greyed and drawn one depth lower, so the winning line covers it where
			// they overlap.
			for( ; i < lineResult.Count ; i++ )
			{
				//如果战斗没有胜利
				if( !lineResult[ i ] )
				{
					lineArr[ i ].color = blackColor;
					lineArr[ i ].depth = lineArr[ i ].depth - 1;
				}
			}
			for( ; i < lineArr.Length ; i++ )
			{
				lineArr[ i ].color = blackColor;
			}

			//初始化冠军
			SKPlayerInfoData data = Sky_Caches.match.GetTop1();
			if( data == null )
			{
				championName.text = string.Empty;
			}
			else
			{
				championName.text = data.char_name;
				championHero.Init( KGameDefine.InventoryType.HERO , data.hero_id );
			}
			for( int n = 0 ; n < btnReplayArr.Length ; n++ )
			{
				// Every replay button shares one handler. It identifies the battle only by the
				// button's GameObject name.
				btnReplayArr[n].onClick = BtnEventReplay;
			}

			isInit = true;
		}
	}

	//关闭界面
	public void BtnEventClose( GameObject gObj )
	{
		gameObject.SetActive(false);

		SKMatchManager.ResetLastPanel();
	}

	//打开界面
	public void OpenPanel( CommCallback closeCallback )
	{
		if( Sky_Caches.match.match_info != null )
		{
			Init();
			
			// This is recorded only when there is cached data, so a failed open leaves the
			// remembered panel unchanged.
			SKMatchManager.SetLastPanel( SKMatchManager.SubPanel.Match_Process );
		}
	}
	
	public void ClosePanel()
	{
	}

	//点击回放回调
	public void BtnEventReplay( GameObject gObj )
	{
		// int.Parse throws unless the button's name is a plain integer.
		int battle_index = int.Parse( gObj.name );
		int match_id = Sky_Caches.match.GetReplayID( battle_index ); //获取回放ID
        //如果回放数据无效
		if( match_id == -1 )
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow( 
				KMulLanguage.sGetText( "S_MATCH_NO_REPLAY" ) );
		}
		else
		{
			SKBattleDataManager.StartReplay( KCoreManager.GetInst().mConnectPanel , 
				                             BattleReplayType.MATCH , match_id , 
				                             new CommCallbackWithObj( ReplayEndCallback ) , null );
		}
	}

    //播放完比赛回放后
	void ReplayEndCallback( System.Object sysObj )
	{
		KMainSceneManager.sSetInitSubPanel( KMainSceneManager.SubPanel.WorldMatch );
		KLoadManager.GoSceneWithLoading( XS_Scene.GAME_MAIN , null , new KNetLoader_ToMainScene() );
	}
}
