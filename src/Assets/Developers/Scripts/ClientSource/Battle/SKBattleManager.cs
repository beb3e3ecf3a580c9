/*
 * Sets up and drives the battle scene. On Start it fills the stat labels with localized words and
 * registers the screen-action and sound singletons. It then takes the shared battleMain from
 * SKBattleDataManager and passes itself to InitBattle, and letterboxes the UI camera on narrow
 * screens. From then on each Update forwards to battleMain.UpdateFrame. The guide handlers close
 * newbie-teach steps, and the click handler also lifts the battle pause.
 */
using UnityEngine;

public class SKBattleManager : MonoBehaviour
{

#region Variable

	public	SKBattleMainEX	battleMain;
	public	KFX_NumberAnimManager	numberAnim;
	public	KConnectPanel		connectPanel;
	public	SKBattleScreenAction	screenAction;
	public	SKSoundManager			soundManager;

	public GameObject		battleScreen;
	public SKHeroUI			heroUILeft;
	public SKHeroUI			heroUIRight;
	public SKBattleUIConsole	mUIConsole;
	public SKBattleUIMenuResult	menuResult;

	public GameObject		panelGuide;
	public UIEventListener	onClickObj;
	public UISprite			spriteTime;

	public UILabel[]	labelInfo1;
	public UILabel[]	labelInfo2;

	public UILabel[]	labelMulLanguageArr;
	public Camera		uiCamera;

	public SmoothMoves.BoneAnimation smFinghtKO;
	public SKFXBase[] ayFXArr;

#endregion

	public void InitMulLanguage()
	{
		// Both label arrays need at least two entries: index 0 gets the six attack-side stat names
		// and index 1 the four defence-side names, each name on its own line.
		UILabel label1 = labelInfo1[0];
		string	sText1 = SKGameDefine.GetWordName(KGameDefine.EquipWordEN.ATT)
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.SPEED) 
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.HIT) 
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.BRK) 
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.PIERCE) 
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.CRIT);
		
		labelInfo2[0].text = sText1;
		label1.text = sText1;
		
		UILabel label2 = labelInfo1[1];
		string	sText2 = SKGameDefine.GetWordName(KGameDefine.EquipWordEN.EVADE)
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.DEFENCE) 
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.BLOCK) 
			+ "\n" + SKGameDefine.GetWordName(KGameDefine.EquipWordEN.TOUGH);
		
		labelInfo2[1].text = sText2;
		label2.text = sText2;

		// The four guide keys fill the first four labels of labelMulLanguageArr in order.
		KMulLanguage.sSetLabelText(labelMulLanguageArr, new string[]{"S_BATTLE_GUIDE_0", "S_BATTLE_GUIDE_1", "S_BATTLE_GUIDE_2", "S_BATTLE_GUIDE_3"});
	}

	public void InitCamera()
	{
		float screenRatio = (float)Screen.width/(float)Screen.height;
		// Below a 1.4 aspect ratio, for example 1024x768 = 1.33, the camera draws in 88.9% of the
		// height starting 5.6% from the bottom, which leaves bars above and below; 16:9 (1.78)
		// keeps the full rect.
		if(screenRatio < 1.4f)
		{
			uiCamera.rect = new Rect(0, 0.056f, 1, 0.889f);
		}	
	}

	void	Start ()
	{
		InitMulLanguage();
		// Registers the singletons and starts the battle before the camera is adjusted and the
		// notice panel is opened.
		InitAndStart();
		InitCamera();
		if(KCoreManager.sGetConnectPanel() != null)
		{
			KCoreManager.sGetConnectPanel().tempNoticePanel.OpenPanel(ValvaVio_Caches.sTempNoticeContent);
		}
	}

	public void InitAndStart()
	{
		KLoadManager.sSetCameraFadeOut();
		SKBattleScreenAction.sInitInstance(screenAction);
		SKSoundManager.sInitInstance(soundManager);

		// Replaces any battleMain set in the inspector with the instance held by the data manager;
		// InitBattle then receives this manager.
		battleMain = SKBattleDataManager.sGetInst().battleMain;

		battleMain.InitBattle(this);
	}

	void Update ()
	{
		// Update does nothing until battleMain is set, so frames only advance after InitAndStart
		// has found one.
		if(battleMain != null)
		{
			battleMain.UpdateFrame();
		}
	}

	public void BattleGuide()
	{
		connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickMission);
		// The battle-guide step is closed only when that teach step is currently due.
		if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_Battle_Guide))
		{
			connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_Guide);
		}	
	}

	public void BtnOnClickEvent(GameObject gObj)
	{
		// Dismisses the guide overlay and resumes the battle that was paused while the guide was
		// shown.
		connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_Guide);
		panelGuide.SetActive(false);
		SKBattleDataManager.sSetPause(false);
		
	}

}
