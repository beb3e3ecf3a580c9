/*
 * Shows a queue of level-up entries from a server response, one popup at a time. addMessageList or
 * SetMessageList turn each up_data element into a LevelUpMessageData, push side effects into the
 * character, skill and hero caches, and sort the entries by level. SetFrame renders the entry at
 * now_list_at, and ConfirmOnClick advances that index and calls SetFrame again until the list runs
 * out. When the shown level matches a feature-unlock threshold in the static game values, a guide
 * panel appears whose button (GoOnClick) jumps to the matching scene or sub panel. Button
 * listeners are wired on the first SetFrame call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using XS;
using LitJson;
public class LevelUpFrameScript : MonoBehaviour {
	
	/// <summary>
	/// Root of the popup. Its child Window/Button is the confirm button, looked up by path in
	/// several methods, and its parent must carry the UIPanel refreshed at the end of SetFrame.
	/// </summary>
	public GameObject 	Frame;
	public UILabel  	LevelInfo;
	public UILabel		LevelWord;
	public SkillGrid	SkillBox;
	public GameObject	ExpertInfo;
	
	public GameObject 	SkillInfo;
	public GameObject 	GuideInfo;
	public GameObject	SkillBtn;
	
	public GameObject	Effect1;
	/// <summary>
	/// Tweeners found on Effect1 and Effect2. Both lists are fetched together the first time
	/// SetFrame runs and are restarted for each entry.
	/// </summary>
	private UITweener[] eff_list1;
	
	public GameObject	Effect2;
	private UITweener[] eff_list2;
	
	/// <summary>
	/// Window scale tween. SetFrame sets its scale to zero and replays it, and its finish hook
	/// NewbieCallBack re-enables the buttons.
	/// </summary>
	public UITweener 	WindowEffect;
	
	/// <summary>
	/// Entries kept sorted by to_level; addMessageList appends and sorts, zeroList empties.
	/// </summary>
	[HideInInspector]
	public List<LevelUpMessageData> messageList;
	/// <summary>
	/// Index of the entry on screen; once it equals messageList.Count, SetFrame shows nothing more.
	/// </summary>
	[HideInInspector]
	public int now_list_at=0;
	[HideInInspector]
	public bool mDontFlash=false;				//不要框闪的开关
	
	[HideInInspector]
	public CommCallback BtnOKCallBack;			//确定的回调
	
	/// <summary>
	/// Guards the one-time wiring of the confirm and skill button listeners and captions in
	/// SetFrame.
	/// </summary>
	bool mInitedButtonCallback=false;
	void Awake () {
		now_list_at = 0;
	}
	
	/// <summary>
	/// One level-up step. to_level is displayed as to_level+1. skill_level 0 means a newly learned
	/// skill, otherwise the skill is shown reaching skill_level+1. expert_id -1 means no expert
	/// line, and gain_ap 0 means no stamina line.
	/// </summary>
	public class LevelUpMessageData{
		public int to_level;
		public int skill_id;
		public int skill_level;
		public int expert_id=-1;
		public int expert_level=-1;
		public int gain_ap = 0;
	}
	
	/// <summary>
	/// Appends to the queue rather than replacing it; SetMessageList calls zeroList first to get a
	/// fresh list. Each up_data element also updates shared caches as it is read.
	/// </summary>
	public void addMessageList(JsonData jsonData)
	{
		if(messageList==null) messageList = new List<LevelUpMessageData>();
		JsonData levelUpData = jsonData["up_data"];
		
		for(int i=0;i<levelUpData.Count;i++)
		{
			LevelUpMessageData newData = new LevelUpMessageData();
			
			newData.to_level = levelUpData[i]["to_level"].toInt();
			// Overwritten for each element, so the character level ends at the last element's
			// to_level in response order, which need not be the highest.
			ValvaVio_Caches.sCharData.mLevel = newData.to_level;
			Summer_Cache.skillCache.mReloadFlag = true;
			newData.skill_id = levelUpData[i]["skill_id"].toInt();
			newData.skill_level = levelUpData[i]["new_level"].toInt();
			// Without expert_id both expert fields keep -1, which SetFrame reads as no expert
			// change.
			if(levelUpData[i].Contains("expert_id"))
			{
				newData.expert_id = levelUpData[i]["expert_id"].toInt();
				newData.expert_level = levelUpData[i]["expert_level"].toInt();
			}
			if (levelUpData [i].Contains ("get_ap")) {
				newData.gain_ap = levelUpData[i]["get_ap"].toInt();
			}
			
			messageList.Add(newData);
			
			string key_ap = "ap";
			// Elements carrying an ap key are also fed whole into the character data.
			if (levelUpData [i].Contains (key_ap)) {
				ValvaVio_Caches.sCharData.InitByJsonData (levelUpData [i]);
			}
			// Only the last element's level goes to the user-level tracking call.
			if(i == levelUpData.Count-1)
			{
				int level = newData.to_level;
				Umeng.GA.SetUserLevel(""+level);
			}
			if(levelUpData [i].Contains ("battle_list"))
			{
				Sky_Caches.heroCache.InitBattleDataArr(levelUpData [i]["battle_list"]);
			}
		}
		
		// Skill data is loaded once per response, after all elements, from the top-level
		// skill_data key.
		Summer_Cache.skillCache.GetSkillDataFromNet(jsonData["skill_data"]);
		
		// Sorts ascending by to_level, so entries show from lowest to highest level whatever order
		// the server sent. List.Sort is unstable, so entries with equal levels may swap.
		messageList.Sort(delegate(LevelUpMessageData left, LevelUpMessageData right) {
            if (left.to_level > right.to_level) return 1;
            else if (left.to_level == right.to_level) return 0;
            return -1;
        });
	}
	
	/// <summary>
	/// Empties the queue and rewinds the index, creating the list on first use.
	/// </summary>
	public void zeroList()
	{
		now_list_at = 0;
		if(messageList==null)
			messageList = new List<LevelUpMessageData>();
		else messageList.Clear();
	}
	
	public void SetMessageList(JsonData jsonData)
	{
		SetMessageList(jsonData,null);
	}
	
	/// <summary>
	/// Replaces the queue with the response's entries and shows the first one if there is any. The
	/// callback is stored after SetFrame and overwrites any earlier one; the one-argument overload
	/// clears it with null.
	/// </summary>
	public void SetMessageList(JsonData jsonData,CommCallback callBack)
	{
		zeroList();
		addMessageList(jsonData);
		if(messageList.Count>0)
			SetFrame();
		
		BtnOKCallBack = callBack;
	}
	
	/// <summary>
	/// Finish hook of WindowEffect. It moves the newbie teach from the battle guide step to the
	/// click-skill step pointing at SkillBtn, then enables both buttons. The confirm button is
	/// disabled at first wiring, so it stays unclickable until the window animation ends.
	/// </summary>
	void NewbieCallBack(UITweener tweener)
	{
		KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager
				.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Battle_Guide);
		KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager
				.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickSkill,SkillBtn);
	
		SkillBtn.GetComponent<UIButton>().enabled = true;
		Frame.transform.FindChild("Window").FindChild("Button").GetComponent<UIButton>().enabled = true;
	}
	
	public void SetFrame()
	{
		GuideInfo.SetActive(false);
		// Past the last entry this method only hides the guide, and that is how the queue ends.
		if(now_list_at<messageList.Count)
		{
			LevelUpMessageData dataAtNow = messageList[now_list_at];
			
			Frame.SetActive(true);
			
			// Starting from zero scale lets WindowEffect grow the window in again each time an
			// entry is shown.
			WindowEffect.transform.localScale = new Vector3(0f, 0f, 1);
			
			// Both tweener lists are cached together, keyed only on the first one being null.
			if(eff_list1==null)
			{
				eff_list1 = Effect1.GetComponents<UITweener>();
				eff_list2 = Effect2.GetComponents<UITweener>();
			}
			
			for(int t = 0;t < eff_list1.Length;t++)
			{
				eff_list1[t].Reset();
				eff_list1[t].Play(true);
			}
			
			for(int t = 0;t < eff_list2.Length;t++)
			{
				eff_list2[t].Reset();
				eff_list2[t].Play(true);
			}
			
			WindowEffect.Reset();
			WindowEffect.Play(true);
			WindowEffect.onFinished = this.NewbieCallBack;
			
			if(!mInitedButtonCallback)
			{
				mInitedButtonCallback = true;
				
				UIEventListener.Get(Frame.transform.FindChild("Window").FindChild("Button").gameObject).onClick = ConfirmOnClick;
				Frame.transform.FindChild("Window").FindChild("Button").GetComponent<UIButton>().enabled = false;
				Frame.transform.FindChild("Window").FindChild("Button").FindChild("Word").GetComponent<UILabel>().text
					= KMulLanguage.sGetText("S_CONFIRM");
				
				UIEventListener.Get(SkillBtn).onClick = SkillBtnOnClick;
				SkillBtn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_LEVELUP_SET");
			}
			// Branches on to_level. A value of 1 disables the confirm button. Values 2 to 5 hide
			// the skill button, matching the auto-equip note added below. Anything else, including
			// 0, shows the skill button and enables confirm. Example: to_level 5 is displayed as
			// level 6 and takes the middle branch.
			if(dataAtNow.to_level==1)
			{
				Frame.transform.FindChild("Window").FindChild("Button")
					.GetComponent<UIButton>().KSetIsEnable(false);
			}
			else if(dataAtNow.to_level>1 &&  dataAtNow.to_level < 6)
			{
				SkillBtn.SetActive(false);
			}
			else
			{
				SkillBtn.SetActive(true);
				Frame.transform.FindChild("Window").FindChild("Button").GetComponent<UIButton>().KSetIsEnable(true);
			}
			
			LevelWord.text = KMulLanguage.sGetText("S_ATTR_LEVEL") + (dataAtNow.to_level+1);
				
			SkillBox.SetGrid(dataAtNow.skill_id,dataAtNow.skill_level);
			UIEventListener.Get(SkillBox.gameObject).onClick = SkillOnClick;
			// Both branches assign LevelInfo.text before the += lines below, so text from the
			// previous entry never carries over.
			if(dataAtNow.expert_id>=0)
			{
				LevelInfo.text = "\n" + KMulLanguage.sGetText("M_LEVELUP_EXPERTUP",
					new object[]{KGameDefine.SkillTypeCN[dataAtNow.expert_id],dataAtNow.expert_level+1}) + "\n";
				// Skill box and expert icon sit side by side, 40 units either side of centre.
				SkillBox.transform.localPosition = new Vector3(40,0,0);
				ExpertInfo.transform.localPosition = new Vector3(-40,0,0);
				ExpertInfo.SetActive(true);
				ExpertInfo.transform.FindChild("Word").GetComponent<UISprite>().spriteName = "expert_"+dataAtNow.expert_id;
				// Fill grows by 0.2 per displayed expert level. Example: expert_level 2 shows
				// level 3 at 0.6, and from expert_level 4 upward the fill is capped at 1.
				float per = (dataAtNow.expert_level+1)*0.2f;
				if(per>1)
					per = 1;
				ExpertInfo.transform.FindChild("Expert_content").GetComponent<UISprite>().fillAmount = per;
			}
			else
			{
				LevelInfo.text = string.Empty;
				SkillBox.transform.localPosition = new Vector3(0,0,0);
				ExpertInfo.SetActive(false);
			}
			// skill_level 0 means the skill was just learned, which also refreshes the new-skill
			// hint when the character panel manager exists.
			if(dataAtNow.skill_level == 0) 
			{
				LevelInfo.text += KMulLanguage.sGetText("M_LEVELUP_SKILL_LEARN",
					new object[]{KGameDefine.LABEL_COLOR_SKILL + KMulLanguage.sGetHeroSkillName(dataAtNow.skill_id) + "[-]"});
				
				if(KCoreManager.GetInst().mCharInfoPanelManager!=null)
				{
					KCoreManager.GetInst().mCharInfoPanelManager.UpdateNewSkillHintLabel();
				}
			}
			else
				LevelInfo.text += KMulLanguage.sGetText("M_LEVELUP_SKILLUP",
					new object[]{KMulLanguage.sGetHeroSkillName(dataAtNow.skill_id),dataAtNow.skill_level+1});
			
			// Adds the extra line at level CHAR_MULSOUL_LV-1 and every CHAR_INCRE_NUM levels after
			// it, while add_time stays below CHAR_MULSOUL_LIMIT. With values 20, 5 and 3: to_level
			// 19 gives plus_lv 0 and add_time 0, so the line is shown; 24 gives add_time 1, shown;
			// 26 gives plus_lv 7, not a multiple, skipped; 34 gives add_time 3, not below 3,
			// skipped.
			if(dataAtNow.to_level>=KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt()-1)
			{
				int plus_lv = dataAtNow.to_level-(KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt()-1);
				int add_time = plus_lv/KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt();
					
				if(plus_lv%KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt()==0 &&
					add_time<KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LIMIT"].toInt())
				{
				
					LevelInfo.text += "\n"+KMulLanguage.sGetText("S_LEVELUP_CHAR_UP");
				}
			}
			if(dataAtNow.to_level>1 && dataAtNow.to_level < 6)
			{
				LevelInfo.text += "\n技能已自动装备！";
			}
			// Stamina line only for a positive gain_ap.
			if (dataAtNow.gain_ap > 0) {
				LevelInfo.text += "\n\n升级获得体力:"+dataAtNow.gain_ap;
			}
			// The guide panel was hidden at the top, so only unlock levels show it and an earlier
			// entry's guide does not linger.
			if(IsGuideOpen())
			{
				InitGuide();
			}
			Frame.transform.parent.GetComponent<UIPanel>().Refresh();
		}
	}
	
	/// <summary>
	/// Advances the queue. While the current entry has a guide, confirm is ignored unless the shown
	/// level equals CHANGE_LV_LIMIT, which leaves the guide's own button as the way on for the
	/// other unlock levels.
	/// </summary>
	void ConfirmOnClick(GameObject sender)
	{
		if(IsGuideOpen ())
		{
			LevelUpMessageData dataAtNow = messageList[now_list_at];
			int level = dataAtNow.to_level+1;
			if(level != KGameData.sJsObjData_GameStaticValues["CHANGE_LV_LIMIT"].toInt())
				return ;
		}
		
		// With mDontFlash the frame stays active between entries and is hidden only when
		// confirming the last one. Otherwise it is hidden, and SetFrame reactivates it if another
		// entry remains.
		if(mDontFlash)
		{
			if(now_list_at+1>=this.messageList.Count)
			{
				Frame.SetActive(false);
			}
		}else 
		{
			Frame.SetActive(false);		
		}
		now_list_at++;
		SetFrame();
		// The callback runs on the first confirm that passes the guide check, even if more entries
		// remain. It is then cleared, so it fires once.
		if(this.BtnOKCallBack!=null)
		{
			this.BtnOKCallBack();
			BtnOKCallBack = null;
		}
	}

	/// <summary>
	/// True when the response's up_data array has at least one element.
	/// </summary>
	public static bool sIsLevelUp(JsonData jsonData)
	{

		if (jsonData["up_data"].Count > 0)
		{
			return true;
		}else
		{
			return false;
		}

	}
	
	//引导要开启的内容
	
	bool IsGuideOpen()
	{
		// True when the index is in range and the displayed level (to_level+1) equals any unlock
		// threshold from the static values, or 11. InitGuide and GoOnClick test the same keys, so
		// a key added here needs adding there too.
		if(now_list_at<this.messageList.Count 
			&& now_list_at >= 0)
		{
			LevelUpMessageData dataAtNow = messageList[now_list_at];
			int level = dataAtNow.to_level+1;
			if(level == KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["REWARD_SOUL_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["BLACKMARKET_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["FLASH_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_OPEN"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["ARENA_LV_LIMIT"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["SYNTHESIS_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["MINE_LV_LIMIT"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["CHANGE_LV_LIMIT"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["TOWER_LV_LIMIT"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["MERCENARY_LV_LIMIT"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["TREASURE_USE_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["REWARD_PET_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["FB_HARD_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["SKILL_REMOVE_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["ROLL_OPEN_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["ACT_LEVEL_UP"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["STAGE_ELITE_LV"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["PET_LEVEL_LIMIT"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["TREASURE_ROB_LEVEL"].toInt()
				|| level == KGameData.sJsObjData_GameStaticValues["AC_BATTLE_OPEN"].toInt()
				|| level == 11
			)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Shows the guide for the current entry and wires its button to GoOnClick. The text comes from
	/// the first threshold that the displayed level matches, tested in IsGuideOpen's order.
	/// SetFrame calls this only when IsGuideOpen is true, so one branch always sets the label.
	/// </summary>
	void InitGuide()
	{
		GuideInfo.SetActive(true);
		UIEventListener.Get(GuideInfo.transform.FindChild("Button").gameObject).onClick = GoOnClick;
		GuideInfo.transform.FindChild("Button").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_LEVELUP_GO");
		
		LevelUpMessageData dataAtNow = messageList[now_list_at];
		int level = dataAtNow.to_level+1;
		
		UILabel label = GuideInfo.transform.FindChild("Info").GetComponent<UILabel>();
		
		if(level == KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_EQUIPUP");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["REWARD_SOUL_LEVEL"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_GAMBLE");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["BLACKMARKET_LEVEL"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_BLACK");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["FLASH_LEVEL"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_REFRESH");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_OPEN"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_GEM");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["ARENA_LV_LIMIT"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_ARENA");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["SYNTHESIS_LEVEL"].toInt())
		{
			label.text = "武将升级功能开启，快去锻造屋看一下吧";
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["MINE_LV_LIMIT"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_MINE");
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["CHANGE_LV_LIMIT"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_TRANSLATE");
			// Only this guide overrides the button caption set above. For this level, GoOnClick
			// just hides the guide and ConfirmOnClick still accepts the click.
			GuideInfo.transform.FindChild("Button").FindChild("Word").GetComponent<UILabel>().text = "知道了";
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["TOWER_LV_LIMIT"].toInt())
		{
			label.text = "千里走单骑已开启，快去看一下吧";
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["MERCENARY_LV_LIMIT"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_MULTIHERO");
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["TREASURE_USE_LEVEL"].toInt())
		{
			label.text = "奥义功能开启，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["REWARD_PET_LEVEL"].toInt())
		{
			label.text = KMulLanguage.sGetText("S_LEVELUP_PET");
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["FB_HARD_LEVEL"].toInt())
		{
			label.text = "有关卡奖励宝箱可以开启了，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["SKILL_REMOVE_LEVEL"].toInt())
		{
			label.text = "技能重置功能开启，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["ROLL_OPEN_LEVEL"].toInt())
		{
			label.text = "摇钱树功能开启，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["ACT_LEVEL_UP"].toInt())
		{
			label.text = "活动升级礼包可领取，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["STAGE_ELITE_LV"].toInt())
		{
			label.text = "精英副本功能开启，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["PET_LEVEL_LIMIT"].toInt())
		{
			label.text = "宠物领悟功能开启，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt())
		{
			label.text = "每日任务功能开启，快去看一下吧";
		}else 
		if(level == KGameData.sJsObjData_GameStaticValues["TREASURE_ROB_LEVEL"].toInt())
		{
			label.text = "奥义夺宝开启，快去看一下吧";
		}else
		if(level == KGameData.sJsObjData_GameStaticValues["AC_BATTLE_OPEN"].toInt())
		{
			label.text = "英雄试炼开启，快去看一下吧";
		}
		else if(level == 11)
		{
			label.text = "您现在的技能很多，能搭配出更多的技能组合，请自由组合！";
		}
	}
	
	void GuideClose(GameObject sender)
	{
		GuideInfo.SetActive(false);
	}
	
	/// <summary>
	/// Outside battle the popup is closed first. Outside the main scene, the skill window is
	/// requested by entering the mission at the current difficulty; in the main scene, the skill
	/// sub panel is opened directly.
	/// </summary>
	void SkillBtnOnClick(GameObject sender)
	{
		if(KCoreManager.GetInst().mCurScene != XS_Scene.BATTLE)
			Frame.SetActive(false);
		
		if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
		{
			MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_SKILL;
			MissionScript.EnterMission(MissionScript.stage_difficulty);
		}else
		{
			if(KCoreManager.GetInst().mMainSceneManager!=null)
			{
				KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
				KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.SKILL);
			}
		}
	}
	
	/// <summary>
	/// In battle the panels stay open while any scene load starts.
	/// </summary>
	void GoOnClick(GameObject sender)
	{
		if(KCoreManager.GetInst().mCurScene != XS_Scene.BATTLE)
        {
			GuideInfo.SetActive(false);
			Frame.SetActive(false);
		}
		
		LevelUpMessageData dataAtNow = messageList[now_list_at];
		int level = dataAtNow.to_level+1;
		// The loop below runs to panelType.Length but indexes skillkey, so both arrays must keep
		// the same length.
		string[] skillkey = {"STRENGTHEN_LEVEL","REWARD_SOUL_LEVEL","BLACKMARKET_LEVEL",
			"FLASH_LEVEL","GEM_LEVEL_OPEN","ARENA_LV_LIMIT","SYNTHESIS_LEVEL","MINE_LV_LIMIT","CHANGE_LV_LIMIT","TOWER_LV_LIMIT",
			"MERCENARY_LV_LIMIT","TREASURE_ROB_LEVEL","REWARD_PET_LEVEL","FB_HARD_LEVEL","SKILL_REMOVE_LEVEL",
			"ROLL_OPEN_LEVEL","ACT_LEVEL_UP","STAGE_ELITE_LV","PET_LEVEL_LIMIT","DAY_MISSION_OPEN",
			"TREASURE_USE_LEVEL","AC_BATTLE_OPEN"
		};
		
		KMainSceneManager.SubPanel[] panelType = {
			KMainSceneManager.SubPanel.FORGE,
			KMainSceneManager.SubPanel.LOTTERY,
			KMainSceneManager.SubPanel.BLACK_MARKET,
			KMainSceneManager.SubPanel.FORGE, 
			KMainSceneManager.SubPanel.FORGE, 
			KMainSceneManager.SubPanel.ARENA, 
			KMainSceneManager.SubPanel.FORGE, 
			KMainSceneManager.SubPanel.MINEAREA,
			KMainSceneManager.SubPanel.TRANLSATE,
			KMainSceneManager.SubPanel.PURGATORY,
			KMainSceneManager.SubPanel.INVENTORY,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.PET,
			KMainSceneManager.SubPanel.DAILY_QUEST,
			KMainSceneManager.SubPanel.NONE,
			KMainSceneManager.SubPanel.AC_Battle
		};
		
		// Only the first key whose value equals the displayed level is handled; each handled path
		// ends the loop.
		for(int i=0;i<panelType.Length;i++)
		{
			if(level == KGameData.sJsObjData_GameStaticValues[skillkey[i]].toInt())
			{
				// The CHANGE_LV_LIMIT guide only dismisses itself.
				if(level == KGameData.sJsObjData_GameStaticValues["CHANGE_LV_LIMIT"].toInt()) {
					GuideInfo.SetActive(false);
					break;
				}
				// These three unlocks load the stage scene instead of the main scene.
				if(level == KGameData.sJsObjData_GameStaticValues["FB_HARD_LEVEL"].toInt() || 
					level == KGameData.sJsObjData_GameStaticValues["SKILL_REMOVE_LEVEL"].toInt() ||
					level == KGameData.sJsObjData_GameStaticValues["STAGE_ELITE_LV"].toInt())
				{
					KLoadManager.GoSceneWithLoading(XS_Scene.STAGE,
						null,new SNetLoader_MainScene2Stage());
						break;
				}
					
				// Away from the main scene, the main scene is loaded and the daily quest or AC
				// battle sub panel is preset to open on arrival. In the main scene, sub panels are
				// closed, the scene teach is tried and those two panels open at once.
				if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
				{
					KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN,
						null,new KNetLoader_ToMainScene());
						
					if(level == KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt())
					{
						KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.DAILY_QUEST);
					}else if (level == KGameData.sJsObjData_GameStaticValues["AC_BATTLE_OPEN"].toInt())
					{
						KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.AC_Battle, -1);
					}
				}else
				{
					if(KCoreManager.GetInst().mMainSceneManager!=null)
					{
						KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
						KCoreManager.GetInst().mMainSceneManager.TryToOpenMainSceneTeach();
						if(level == KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt())
						{
							KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.DAILY_QUEST);
						}else if (level == KGameData.sJsObjData_GameStaticValues["AC_BATTLE_OPEN"].toInt())
						{
							KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.AC_Battle, -1);
						}
					}
				}
				break;
			}
		}
		
		// Level 11 is handled after the loop. It loads the main scene with the skill sub panel
		// preset, whatever the current scene.
		if(level == 11)
		{
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN,
					null,new KNetLoader_ToMainScene());
					
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.SKILL);
		}
	}
	
	/// <summary>
	/// Opens the skill detail popup, but not while the entry has a guide. The description comes
	/// from a skill built from the cached skill table entry for skill_id and the cached expert
	/// data.
	/// </summary>
	void SkillOnClick(GameObject sender)
	{
		if(IsGuideOpen())return ;
		LevelUpMessageData dataAtNow = messageList[now_list_at];
		SkillInfo.SetActive(true);
		SkillInfo.transform.FindChild("SkillBox").GetComponent<SkillGrid>().SetGrid(dataAtNow.skill_id,dataAtNow.skill_level);
		
		UIEventListener.Get(SkillInfo.transform.FindChild("CloseButton").gameObject).onClick = InfoCloseOnClick;
		SkillInfo.transform.FindChild("NameLabel").GetComponent<UILabel>().text
			= KGameDefine.LABEL_COLOR_SKILL+KMulLanguage.sGetHeroSkillName(dataAtNow.skill_id);
		
		SKSkill skill = SKSkill.CreateSkill(dataAtNow.skill_id, 
			Summer_Cache.skillCache.skillTable[dataAtNow.skill_id],Summer_Cache.skillCache.skillExpert);
		
		SkillInfo.transform.FindChild("Draggable").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>().text
			= skill.GetSkillDesc();
		
	}
	
	void InfoCloseOnClick(GameObject sender)
	{
		SkillInfo.SetActive(false);
	}
}
