/*
 * Shows the fixed tournament prize table. Awake runs once, when the panel is first activated, and
 * fills each award grid from the custom gift data. OpenPanel and the close button then only toggle
 * visibility.
 */
using UnityEngine;

public class SKMatchReward : MonoBehaviour {

	public UIButton btnClose; //关闭按钮
	public GameObject AwardBaseObj;
	public KAwardGrid[] rewardArr;
	public UILabel[] labelMulLanguageArr;

	private void Awake()
	{
		//关闭界面监听
		UIEventListener.Get( btnClose.gameObject ).onClick = BtnEventClose;
		
		for( int i = 0 ; i < rewardArr.Length ; i++ )
		{
			// The key is 1-based: i = 0 reads "FIGHT_1_GIFT" and i = 3 reads "FIGHT_4_GIFT". Every
			// key up to rewardArr.Length must exist in the gift data.
			string key = "FIGHT_" + ( i + 1 ) + "_GIFT";
			rewardArr[i].SetData( AwardBaseObj , false , KGameData.sJsObjData_CustomGiftData[ key ][ "award" ].toString() );
		}
		// labelMulLanguageArr needs at least four entries.
		labelMulLanguageArr[0].text = KMulLanguage.sGetText( "S_CHAMPION_NAME" );
		labelMulLanguageArr[1].text = KMulLanguage.sGetText( "S_RUNNER_UP_NAME" );
		labelMulLanguageArr[2].text = KMulLanguage.sGetText( "S_TOP4_NAME" );
		labelMulLanguageArr[3].text = KMulLanguage.sGetText( "S_TOP8_NAME" );
	}

	//界面打开
	public void OpenPanel()
	{
		gameObject.SetActive(true);
	}

	//关闭界面
	public void BtnEventClose( GameObject gObj )
	{
		gameObject.SetActive(false);
	}
}
