/*
 * Shows the daily action-point recovery panel, which has two claim windows around noon and 18:00.
 * UpdateComp reads the server hour and the shared static flags in
 * KMainSceneManager.sActive_DailyRecoverFlags to decide which window is open and whether the
 * recover button is enabled. A claim request refreshes those flags and the character data, shows
 * the award, and redraws this panel and the main activity hint counts.
 */
using UnityEngine;
using LitJson;


public class KActivity_SubPanel_RecoverAP : MonoBehaviour {
	
	public KMainSceneManager mMainSceneManager;
	
	public UIButton mButton_Recover;
	
	public UISprite mSprite12;
	public UISprite mSprite18;
	public KActivity_MainPanel mActivityMainPanel;
	
	void Awake () {
		// Wired once in Awake, so Open can be called repeatedly without stacking handlers.
		UIEventListener.Get(this.mButton_Recover.gameObject ).onClick = this.BtnCallback_Recover;
	}

	public bool Open(  ){
		
		this.gameObject.SetActive( true );
		
		Transform tranform = this.transform;
		
		tranform.FindChild("TalkComps").FindChild( "Label_Hint" ).GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ACT_RECOVER_AP_HINT_1");
		tranform.FindChild("Hint_12").FindChild("Label_text").GetComponent<UILabel>().text    = KMulLanguage.sGetText("S_ACT_RECOVER_AP_HINT_2");
		tranform.FindChild("Hint_18").FindChild("Label_text").GetComponent<UILabel>().text    = KMulLanguage.sGetText("S_ACT_RECOVER_AP_HINT_3");
		this.mButton_Recover.KSetButtonLabel( KMulLanguage.sGetText("S_ACT_RECOVER_AP_HINT_4") );
		
		this.UpdateComp ();
		return true;
	}

	public void Close(){
		this.gameObject.SetActive( false );
	}
	
	private void BtnCallback_Recover( GameObject go ){
		Debug.Log ("re cover");
		// No request body is sent; the server decides which window is being claimed.
		this.mMainSceneManager.connectPanel.Connect ( NetAction.ACTIVITY_TAKE_DAILY_AP_RECOVER , null, this.NCDCallback_TAKE_DAILY_AP_RECOVER );
	}

	private void NCDCallback_TAKE_DAILY_AP_RECOVER( JsonData jsonData ){

		// Stored in a static field so that other panels, and later UpdateComp calls, see the
		// updated claim state.
		KMainSceneManager.sActive_DailyRecoverFlags = KDataUtil.sDecodeIntData( jsonData["daily_ap_rec_data"].toInt() );
		
		ValvaVio_Caches.sCharData.InitByJsonData ( jsonData );

		KAwardShowUnit.sShowAwardUnitOne( new ChestContainScript.ChestContainData(){
			chest_type = KGameDefine.ChestType.STAMINA,
			mName = KGameDefine.AP_NAME,
			mNum = KGameData.sJsObjData_GameStaticValues["ACTIVITIES_ACTION_HARVEST"].toInt()
		} );
		
		this.UpdateComp ();

		this.mActivityMainPanel.UpdateAllActivityHintNum();
		
	}

	
	public void UpdateComp(){
		
		int hour = KDateUtil.sGetNowHourByTS( ValvaVio_Caches.sGetServerTS() );
		
		// Flag index 0 is the noon window and 1 is the 18:00 window.
		int idxFlag = 0;
		
		this.mSprite12.color = new UnityEngine.Color (1, 1, 1, 1);
		this.mSprite18.color = new UnityEngine.Color (1, 1, 1, 1);
		// The reset to white and disabled comes first, so outside any window both sprites stay
		// white and the button stays off.
		this.mButton_Recover.KSetIsEnable(false);
		
		
		int neditHour_12 = 12;
		int neditHour_18 = 18;
		
		
		// Each window spans the whole starting hour and the next one. For example, hour 13 gives
		// index 0, hour 19 gives index 1, and hour 14 matches neither.
		if( hour >= neditHour_12 && hour <= neditHour_12 + 1 || hour >= neditHour_18 && hour <= neditHour_18 + 1 ){
			
			if( hour >= neditHour_18 && hour <= neditHour_18 + 1  ){
				idxFlag = 1;
			}
			
			UISprite mShowSprite = this.mSprite12;
			if( idxFlag == 1 )
				mShowSprite = this.mSprite18;
			
			// An unclaimed window turns its sprite green and enables the button; a claimed one
			// stays white and disabled.
			if( !KMainSceneManager.sActive_DailyRecoverFlags[idxFlag] ){
				mShowSprite.color = new UnityEngine.Color ( 0, 1 , 0 , 1 );
				this.mButton_Recover.KSetIsEnable(true);
			}else{
				mShowSprite.color = new UnityEngine.Color ( 1, 1 , 1 , 1 );
				this.mButton_Recover.KSetIsEnable(false);
			}
		}
	}
}
