/*
 * Fills one row of the "my bets" list. It finds the bet's battle in the cached round pairs and
 * picks the chosen side's player and rate. It shows a payout or a loss only for rounds that come
 * before the current round.
 */
using UnityEngine;

public class SKMatchBetLog : MonoBehaviour {
	
	public UILabel labelTitle; //那一轮比赛
	public UILabel labelBet; //现在已下注数
	public UILabel labelReward; //奖励
	
	public UILabel labelPlayerName; //选手名字
	public UILabel labelRate; //赔率
	public KIconTextureSprite iconSprite; //所选英雄头像
	
	//初始化，从传入的data读取相关数据
	public void Init( SKMatchBetLogData data )
	{
		// The round is derived from the battle id, and the pair's position is the offset from that
		// round's first battle id.
		SKMatchManager.Round round = MatchCache.sGetRound( data.battle_id );
		
		labelTitle.text = data.GetBattleName(); //显示下注战斗的文字
		
		labelBet.text = KMulLanguage.sGetText( "S_MATCH_BATTLE_BET" ) + ":" + 
			KMulLanguage.sGetText( "S_MONEY_NAME") + data.bet_num.ToString();
		
		//获取下注信息
		int battle_index = data.battle_id - MatchCache.sGetBattleStartId( round );
		// If the round's first id is 4, battle 5 gives index 1 in GetRoundPair's list.
		SKBattlePairData pair = Sky_Caches.match.GetRoundPair( round )[ battle_index ];
		
		float rate = 0;
		SKPlayerInfoData player = null;
		if( data.isLeft )
		{
			player = pair.player_left;
			rate = pair.betRate_left;
		}
		else
		{
			player = pair.player_right;
			rate = pair.betRate_right;
		}
		
		//设置下注信息
		labelPlayerName.text = player.char_name;
		iconSprite.Init( KGameDefine.InventoryType.HERO , player.hero_id );
		labelRate.text = KMulLanguage.sGetText("S_MATCH_BATTLE_BET_RATE") + rate.ToString("0.00");
		
		//是否已打，已打过才能显示奖励
		if( round >= Sky_Caches.match.currentRound )
		{
			labelReward.text = KMulLanguage.sGetText( "S_MATCH_BATTLE_NOT_END" );
		}
		else
		{
			//显示下注后获取的奖励
			//是否获胜
			if( player.IsWinInRound( round ) )
			{
				labelReward.text = KGameDefine.LABEL_COLOR_YELLOW + 
				                   KMulLanguage.sGetText("S_SUCCESS") + ":" + KMulLanguage.sGetText( "S_REWARD_WORLD" ) + 
					               KMulLanguage.sGetText( "S_MONEY_NAME" ) + 
					               System.Math.Floor(data.bet_num * rate);
			}
			else
			{
				labelReward.text = KGameDefine.RED_WORD + 
				                   KMulLanguage.sGetText( "S_MATCH_BATTLE_BET" ) + KMulLanguage.sGetText("S_FAIL");
			}
		}
	}
}
