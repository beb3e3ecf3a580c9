/*
 * Shows one achievement row and acts on its button. Init fills the name, a progress label for
 * multi-step goals, the button state and the award grid. While the goal is incomplete, the button
 * sends the player to the module that advances it, with a level check for some modules. Once
 * complete, it sends TAKE_ACHIEVEMENT_AWARD through the panel's connect panel. GNID_Take supplies
 * the JSON body, and NCDCallback_Take updates the row, the panel and the cached character data
 * from the reply.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KAchievementComp : MonoBehaviour
{
	public UILabel mLabel_Name;
	public UILabel mLabel_Prograss;
	public UIButton mButton_Take;
	public UILabel mLabel_TakeButton_Text;
	public KAchievementPanel mAchievementPanel;
	[HideInInspector]public KAchievementPanel.AchievementContent mContent;
	public KAwardGrid mAwardGrid;

	public void Init(KAchievementPanel.AchievementContent content)
	{
		// Binding here, not in Awake, means the handler is set again on every Init. Assignment
		// replaces it, so clicks do not fire twice.
		UIEventListener.Get(mButton_Take.gameObject).onClick = BtnCallback_Take;
		mContent = content;
		mLabel_Name.text = content.mName;
		
		int realCount = content.mCount;
		// Clamps the shown count. Example: count 7 with max 5 passes "5" and "5" to the progress
		// text.
		if (realCount > content.mMaxCount) {
			realCount = content.mMaxCount;
		}
		
		// Single-step goals (max 1 or less) hide the progress label.
		if (content.mMaxCount > 1) {
			mLabel_Prograss.gameObject.SetActive(true);
			mLabel_Prograss.text = KMulLanguage.sGetText("M_ACHIEVEMENT_PROGRASS", realCount+"", content.mMaxCount + "");
		} else {
			mLabel_Prograss.gameObject.SetActive(false);
		}
		
		UpdateButtonState();
		string awardDataStr = content.mAwardData;
		mAwardGrid.SetData(mAchievementPanel.mAwardBaseObj, false, awardDataStr);
	}
	
	//分不同的状态进行不同的反映，主要是控制按钮的显示
	public void UpdateButtonState()
	{
		//反映进度的数值没有达到预期
		if (mContent.mCount < mContent.mMaxCount) {
			mButton_Take.KSetIsEnable(true);
			mLabel_TakeButton_Text.text = KMulLanguage.sGetText("S_GOTO");
			mButton_Take.GetComponentInChildren<UISprite> ().spriteName = "22";
		} else {
			// Completed rows get sprite "16", whether taken or not. Only the enable state and the
			// text tell them apart.
			mButton_Take.GetComponentInChildren<UISprite>().spriteName = "16";
			//已经完成还未获取过
			if (!mContent.mTaked) {
				if (mContent.mCount >= mContent.mMaxCount) {
					mButton_Take.KSetIsEnable (true);
				} else {
					mButton_Take.KSetIsEnable (false);
				}
				mLabel_TakeButton_Text.text = KMulLanguage.sGetText("S_BUTTON_TAKE");
			} else {
				mButton_Take.KSetIsEnable(false);
				mLabel_TakeButton_Text.text = KMulLanguage.sGetText("S_BUTTON_TAKED");
			}	
		}
	}
	
	private bool CheckAllowTake ()
    {
        // True only when the award is not yet taken and the count has reached the maximum.
        bool result = !this.mContent.mTaked;
        if (result)
        {
            result = (this.mContent.mCount >= this.mContent.mMaxCount);
        }
        return result;
    }
	
	private void BtnCallback_ViewDetail(GameObject obj)
	{
		UnityEngine.Debug.Log("view type_id:"+mContent.mTypeID);
	}
	
	private void Take()
	{
		// Connect receives the action, GNID_Take to build the request body, and NCDCallback_Take
		// to handle the JsonData reply.
		mAchievementPanel.mConnectPanel.Connect(NetAction.TAKE_ACHIEVEMENT_AWARD, this.GNID_Take, this.NCDCallback_Take);
	}	
	
	private void BtnCallback_Take(GameObject obj)
	{
		// Same test as UpdateButtonState: below the maximum the click navigates, otherwise it
		// requests the award.
		if (mContent.mCount < mContent.mMaxCount) {
			GoToDest();
		} else {
			Take();
		}
	}
	
	private void GoToDest()
	{
		// mTypeID is cast directly to the enum. Unmatched values fall to the default case, which
		// does nothing and leaves the panel open.
		KAchievementPanel.USER_ACHIVEMENT tAchievementType = (KAchievementPanel.USER_ACHIVEMENT)this.mContent.mTypeID;
		KMainSceneManager tMainSceneManager = KCoreManager.inst.mMainSceneManager;
		KConnectPanel tConnectPanel = mAchievementPanel.mConnectPanel;
		string levelKey = "00";
		//定义在json文件中的模块开放的等级
		int levelValue = 1000;		//为了处理非法错误，给一个比较大的值
		switch (tAchievementType)
		{
		case KAchievementPanel.USER_ACHIVEMENT.TWO_HERO_EQUIPED_5_SKILL:
		case KAchievementPanel.USER_ACHIVEMENT.RESET_SKILL_TWICE:
			this.BtnCallback_Close(null);
			tMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.SKILL);
			break;
		case KAchievementPanel.USER_ACHIVEMENT.ONE_HERO_WEAR_8_PLUS_10_EQUIP:
		case KAchievementPanel.USER_ACHIVEMENT.TWO_HERO_WEAR_8_PLUS_10_EQUIP_20LV:
			levelKey = "STRENGTHEN_LEVEL";
			// The configured level minus 1 is compared with mLevel, which the info panel shows as
			// mLevel + 1. Example: a value of 10 gives 9, so mLevel 8 (shown as 9) gets the locked
			// message and mLevel 9 (shown as 10) goes on.
			levelValue = KGameData.sJsObjData_GameStaticValues ["STRENGTHEN_LEVEL"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				// The achievement panel is closed before the destination opens. On the locked path
				// the method returns with the panel still open.
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.FORGE, 0);
			}	
			break;
		case KAchievementPanel.USER_ACHIVEMENT.ONE_HERO_LEVEL_PLUS_TO_2:
			levelKey = "SYNTHESIS_LEVEL";
			levelValue = KGameData.sJsObjData_GameStaticValues ["SYNTHESIS_LEVEL"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.FORGE, 1);
			}
			break;
		case KAchievementPanel.USER_ACHIVEMENT.TWO_HERO_WEAR_8_PURPLE_EQUIP_20LV:
		case KAchievementPanel.USER_ACHIVEMENT.ONE_HERO_EQUIP_8_SETEQUIP:
			levelKey = "STAGE_ELITE_LV";
			levelValue = KGameData.sJsObjData_GameStaticValues ["STAGE_ELITE_LV"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				// This goal enters the elite stage mode directly instead of opening a sub-panel.
				MissionScript.EnterMission (MissionScript.StageMode.ELITE, MissionScript.Difficulty.NORMAL_STAGE);
			}
			break;
		case KAchievementPanel.USER_ACHIVEMENT.BUY_10_LV_WEAPON_IN_BLACKMARKET:
		case KAchievementPanel.USER_ACHIVEMENT.ONE_HERO_WEAR_8_PURPLE_EQUIP_10LV:
		case KAchievementPanel.USER_ACHIVEMENT.THREE_HERO_WEAR_8_PURPLE_EQUIP_30LV:
			levelKey = "BLACKMARKET_LEVEL";
			levelValue = KGameData.sJsObjData_GameStaticValues ["BLACKMARKET_LEVEL"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.BLACK_MARKET);
			}
			break;
		case KAchievementPanel.USER_ACHIVEMENT.ONE_HERO_WEAR_8_EQUIP_AND_HAVE_GEM:
 			levelKey = "MINE_LV_LIMIT";
			levelValue = KGameData.sJsObjData_GameStaticValues ["MINE_LV_LIMIT"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.MINEAREA);
			}
			break;
		case KAchievementPanel.USER_ACHIVEMENT.AOYI2_2:
		case KAchievementPanel.USER_ACHIVEMENT.AOYI3_2:
		case KAchievementPanel.USER_ACHIVEMENT.AOYI4_3:
		case KAchievementPanel.USER_ACHIVEMENT.AOYI5_4:
		case KAchievementPanel.USER_ACHIVEMENT.AOYI5_5:
		case KAchievementPanel.USER_ACHIVEMENT.TWO_HERO_WEAR_BLUE_OR_ABOVE_PET:
			// These goals and the skill and stage goals open their destination with no level
			// check.
			this.BtnCallback_Close(null);
			tMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.AC_Battle);
			break;
		case KAchievementPanel.USER_ACHIVEMENT.HAVE_PLUS_3_PET:
		case KAchievementPanel.USER_ACHIVEMENT.HAVE_PLUS_4_PET:
			levelKey = "TOWER_LV_LIMIT";
			levelValue = KGameData.sJsObjData_GameStaticValues ["TOWER_LV_LIMIT"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.Expedition);
				
			}		
			break;
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_1:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_2:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_3:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_4:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_5:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_6:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_7:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_8:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_9:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_10:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_11:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_1:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_2:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_3:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_4:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_5:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_6:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_7:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_8:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_9:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_10:
		case KAchievementPanel.USER_ACHIVEMENT.PASS_HARD_STAGE_11:
			this.BtnCallback_Close (null);
			tMainSceneManager.BtnCallback_ToBattle (null);
			break;
		case KAchievementPanel.USER_ACHIVEMENT.PET_HAVE_3_SKILL:
			levelKey = "PET_LEVEL_LIMIT";
			levelValue = KGameData.sJsObjData_GameStaticValues ["PET_LEVEL_LIMIT"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.PET);
			}			
			break;
		case KAchievementPanel.USER_ACHIVEMENT.RESET_EQUIP_10_30LV:
			levelKey = "FLASH_LEVEL";
			levelValue = KGameData.sJsObjData_GameStaticValues ["FLASH_LEVEL"].toInt () - 1;
			if (ValvaVio_Caches.sCharData.mLevel < levelValue) {
				tConnectPanel.mSimpleMessageDialog.SimpleShow (KDailyPanel.GetUnOpenModuleStr (levelValue));
				return;
			} else {
				this.BtnCallback_Close (null);
				tMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.FORGE, 2);			
			}
			break;
		default:
			break;
		}
	}

	private void BtnCallback_Close(GameObject go){
		// Closes the whole achievement panel, not only this row.
		this.mAchievementPanel.ClosePanel();
	}

	public void NCDCallback_Take(JsonData jsonData){
		// The achievement id is read from the reply and passed to the panel, so its record is
		// flagged as taken.
		int achivement_type = jsonData ["type_id"].toInt ();  

		mContent.mTaked = true;

		this.mAchievementPanel.ResetTakedFlag (achivement_type, true);

		this.UpdateButtonState ();

		// Inventory is flagged for reload because the award may add items.
		Summer_Cache.inventoryData.mReloadFlag = true;
		ValvaVio_Caches.sCharData.InitByJsonData (jsonData);
		// One fewer award is waiting, and the module hint count is refreshed to match.
		ValvaVio_Caches.sAchievementAllowTakeNum--;
		this.mAchievementPanel.mMainSceneManager.UpdateModuleNumberHint ();

		KAwardShowUnit.sShowAwardUnit (mContent.mAwardData);
		this.mAchievementPanel.PanelRefresh ();
		ValvaVio_Caches.sCharData.InitByJsonData (jsonData);
	}

	public string GNID_Take ()
	{
		JSONClass jsonClass = new JSONClass ();
		// The request body holds only the achievement id, written as a long under "type_id".
		jsonClass ["type_id"].AsLong = (long) mContent.mTypeID;

		return jsonClass.ToJsonString ();
	}
}
