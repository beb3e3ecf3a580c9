/*
 * Holds one bet: the battle id, the amount and whether the left player was backed. GetBattleName
 * turns the id into a round label and the battle's 1-based number within that round, using the
 * SKMatchManager id ranges.
 */
using UnityEngine;

public class SKMatchBetLogData  {

	public int battle_id;
	public int bet_num;
	public bool isLeft;
	
	//下注的局ID，下注数，下注的是否是左侧
	public SKMatchBetLogData( int battle_id , int bet_num , bool isLeft )
	{
		this.battle_id = battle_id;
		this.bet_num = bet_num;
		this.isLeft = isLeft;
	}
	public string GetBattleName()
	{
		//通过下注ID设置文字信息
		if( battle_id <= SKMatchManager.BATTLE_TOP_8_3 )
		{
			return KMulLanguage.sGetText( "S_MATCH_ROUND_TOP4" ) + "\n" + 
			       KMulLanguage.sGetText( "M_MATCH_BATTLE_NUM" , battle_id + 1 );
		}
		else if( battle_id <= SKMatchManager.BATTLE_TOP_4_1 )
		{
			return KMulLanguage.sGetText( "S_MATCH_ROUND_TOP2" ) + "\n" + 
				   KMulLanguage.sGetText( "M_MATCH_BATTLE_NUM" , battle_id - SKMatchManager.BATTLE_TOP_4_0 + 1 );
		}
		else
		{
			return KMulLanguage.sGetText( "S_MATCH_ROUND_TOP1" ) + "\n" + 
				   KMulLanguage.sGetText( "M_MATCH_BATTLE_NUM" , battle_id - SKMatchManager.BATTLE_TOP_2_0 + 1 );
		}
	}
}
