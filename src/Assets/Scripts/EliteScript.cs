/*
 * Builds and runs one pop-up window that previews a battle before the player starts it: the enemy
 * heroes, the possible drops, the stage name, the action-point cost and a battle-point value, plus
 * the close and fight buttons. Three entry points fill the same window from different data tables:
 * InitElite(stage, mission) for ordinary missions in normal or hard difficulty, InitElite(stage)
 * for elite dungeons, and InitACBattleWindow for the animal and chip battle kinds. Each entry
 * point calls ClearEnemys before adding anything, so the instances from the previous opening are
 * destroyed before new ones go into enemy_list and reward_list. All drop previews go through
 * GetRewardData(JsonData), which turns the drop fields of a JSON node into EliteReward rows. The
 * fields an entry point stores (stage_num, mission_num, _battle_type, _acbattle_challenge_num) are
 * what the later click handlers read to start the right battle, so a handler acts on whatever
 * window was opened last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;
using LitJson;

public class EliteScript : MonoBehaviour {


	/// <summary>
	/// One row of the drop preview: type picks the icon in the Init methods, name is the label
	/// text, and rare picks the background or icon variant for HERO, PET and FRAGMENT rows.
	/// </summary>
	public class EliteReward
	{
		public EliteRewardType type;
		public string name;
		/// <summary>
		/// For HERO and PET this is the parsed value from the drop field, used both as an index
		/// into the rarity name tables and to choose the background; for FRAGMENT 0 means hero
		/// fragment and 1 means set fragment; other types leave it at the default 0.
		/// </summary>
		public int rare;
		
		public EliteReward()
		{
		}
	}

	/// <summary>
	/// Values are consecutive from 0, and the Init methods cast the stored type back to this enum
	/// before switching on it.
	/// </summary>
	public enum EliteRewardType
	{
		EQUIP=0, SET, GEM, HERO, PET, CLIP, FRAGMENT, PETFOOD
	}
	
	/// <summary>
	/// Gold price ladder for paid elite attempts; GetVipCost indexes it by half the paid-attempt
	/// number and uses the last value once that index passes the end.
	/// </summary>
	public static int[] ELITE_VIP_COST={ 40,80,160,320,640 };
	
	/// <summary>
	/// Every child is located by name path under this object, so renaming a node in the hierarchy
	/// breaks the FindChild chains with a null reference.
	/// </summary>
	public GameObject EliteWindow;
	public KConnectPanel connectPanel;
	/// <summary>
	/// enemyUnit and rewardUnit are templates: they are set inactive on each opening and cloned per
	/// row, so they themselves never appear in the grids.
	/// </summary>
	public GameObject enemyUnit;
	public GameObject enemyGrid;
	public GameObject rewardUnit;
	public GameObject rewardGrid;

	/// <summary>
	/// Created lazily by whichever Init method runs first; ClearEnemys iterates both, so it must
	/// not run before one of the Init methods has executed.
	/// </summary>
	private List<GameObject> enemy_list;
	private List<GameObject> reward_list;
	
	/// <summary>
	/// Written by the Init methods and read by the click handlers; InitElite(int) and
	/// InitACBattleWindow leave mission_num as it was.
	/// </summary>
	private int stage_num;
	private int mission_num;
	private int _battle_type;
	private int _acbattle_challenge_num;
	
	/// <summary>
	/// Fills the window for an ordinary mission, reading enemies from the mission entry and the
	/// cost, table and button colors from MissionScript.stage_difficulty; DifOnClick calls it again
	/// to redraw after a difficulty change.
	/// </summary>
	public void InitElite(int _stage_num, int _mission_num)
	{
		stage_num = _stage_num;
		mission_num = _mission_num;
		
		EliteWindow.SetActive(true);

		enemyUnit.SetActive(false);
		rewardUnit.SetActive(false);
		
		//刷新难度
		JsonData data = KGameData.sJSData_MissionData;
		GameObject normal_btn = EliteWindow.transform.FindChild("NormalButton").gameObject;
		GameObject hard_btn = EliteWindow.transform.FindChild("HardButton").gameObject;
		// Assigning with = replaces any earlier handler, so reopening the window does not stack
		// duplicate DifOnClick calls.
		UIEventListener.Get (normal_btn).onClick = DifOnClick;
		UIEventListener.Get (hard_btn).onClick = DifOnClick;
		if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE) {
			data = KGameData.sJSData_MissionHardData;
			EliteWindow.transform.FindChild("ApValue").GetComponent<UILabel>().text = ""+KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_HARD_COST"].toInt();
			// The gray background marks the difficulty that is not selected.
			normal_btn.transform.FindChild("Background").GetComponent<UISprite>().color = Color.gray;
			hard_btn.transform.FindChild("Background").GetComponent<UISprite>().color = Color.white;
		}
		else {
			EliteWindow.transform.FindChild("ApValue").GetComponent<UILabel>().text = ""+KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_COST"].toInt();
			normal_btn.transform.FindChild("Background").GetComponent<UISprite>().color = Color.white;
			hard_btn.transform.FindChild("Background").GetComponent<UISprite>().color = Color.gray;
		}
		
		//add enemy by mission
		string s_enemy_id = data[_stage_num]["missions"][_mission_num]["enemy_id"].toString();
		string[] s_enemy_id_list = s_enemy_id.Split(',');
		int[] enemy_id_list = new int[s_enemy_id_list.Length];
		for(int i = 0; i < s_enemy_id_list.Length; i++)
		{
			enemy_id_list[i] = int.Parse(s_enemy_id_list[i]);
		}
		
		if (enemy_list == null)
		{
			enemy_list = new List<GameObject>();
		}
		if (reward_list == null)
		{
			reward_list = new List<GameObject>();
		}
		// Removes both the enemy and reward cards from the previous opening, so this must come
		// before either add loop.
		ClearEnemys();
		
		for(int i = 0; i < enemy_id_list.Length; i++)
		{
			// Each clone is named Unit1, Unit2 and so on, parented under the grid with unit scale
			// and z of -10; scale is set again after parenting because reparenting can change it.
			GameObject obj = (GameObject)Instantiate(enemyUnit);
			obj.SetActive(true);
			obj.name = "Unit" + (i + 1);
			obj.transform.localScale = Vector3.one;
			obj.transform.parent = enemyGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, 0f, -10f);
			enemy_list.Add(obj);
			
			// The enemy entry only supplies a hero_id, which drives the portrait; the displayed
			// name comes separately from the language table by enemy id.
			int hero_id = KGameData.sJSData_EnemyData[enemy_id_list[i]]["hero_id"].toInt();
			string enemy_name = KMulLanguage.sGetEnemyName(enemy_id_list[i]);
			
			obj.transform.FindChild("Hero").FindChild("HeroImg").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, hero_id);
			obj.transform.FindChild("HeroName").FindChild("Label").GetComponent<UILabel>().text = enemy_name;
		
		}

		// Called once after all cards are added so the grid lays them out together.
		enemyGrid.GetComponent<UIGrid>().Reposition();
		
		//add reward by stage
		List<EliteReward> reward_list_data = GetRewardData(_stage_num, _mission_num, MissionScript.stage_difficulty);
		for(int i = 0; i < reward_list_data.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(rewardUnit);
			obj.SetActive(true);
			obj.name = "Unit" + (i + 1);
			obj.transform.localScale = Vector3.one;
			obj.transform.parent = rewardGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, 0f, -10f);
			reward_list.Add(obj);
			
			obj.transform.FindChild("Name").FindChild("Label").GetComponent<UILabel>().text = reward_list_data[i].name;

			UISprite bg_spr = obj.transform.FindChild("BG").GetComponent<UISprite>();
			// Types with no case below keep this default set icon, and only SET, HERO and PET
			// change the background sprite; for the rest the template's background stays.
			string icon = "item_icon_set";
			switch((EliteRewardType)reward_list_data[i].type)
			{
			case EliteRewardType.SET:
				icon = "item_icon_set";
				bg_spr.spriteName = "rare_4";
				break;
			case EliteRewardType.EQUIP:
				icon = "item_icon_equip";
				break;
			case EliteRewardType.GEM:
				icon = "item_icon_gem";
				break;
			// Rarity maps to backgrounds as 0 to rare_0, 1 to rare_2, 2 to rare_3, 3 to rare_4;
			// for example a row with rare 2 gets rare_3, and values outside 0 to 3 keep the
			// template background.
			case EliteRewardType.HERO:													
				icon = "item_icon_hero";
				switch(reward_list_data[i].rare)
				{
				case 0:
					bg_spr.spriteName = "rare_0";
					break;
				case 1:
					bg_spr.spriteName = "rare_2";
					break;
				case 2:
					bg_spr.spriteName = "rare_3";
					break;
				case 3:
					bg_spr.spriteName = "rare_4";
					break;
				}
				break;
			case EliteRewardType.PET:								
				icon = "item_icon_pet";
				switch(reward_list_data[i].rare)
				{
				case 0:
					bg_spr.spriteName = "rare_0";
					break;
				case 1:
					bg_spr.spriteName = "rare_2";
					break;
				case 2:
					bg_spr.spriteName = "rare_3";
					break;
				}
				break;
			case EliteRewardType.CLIP:
				icon = "item_icon_clip";
				break;
			}

			obj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = icon;
		}
		
		rewardGrid.GetComponent<UIGrid>().Reposition();
		
		UILabel stage_name = EliteWindow.transform.FindChild("StageName").FindChild("NameLabel").GetComponent<UILabel>();
		stage_name.text = KMulLanguage.sGetStageName(_stage_num);
		
		// Closing this variant goes through MissionCloseOnClick, which also resets the difficulty
		// to normal.
		GameObject Close = EliteWindow.transform.FindChild("MissionPanel").FindChild("BGPanel").FindChild("CloseButton").gameObject;
		UIEventListener.Get(Close).onClick = MissionCloseOnClick;
		
		
		GameObject fight_button = EliteWindow.transform.FindChild("FightButton").gameObject;
		fight_button.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_FIGHT");
		UIEventListener.Get(fight_button).onClick = MissionFightOnClick;
		
		EliteWindow.transform.FindChild("MissionPanel").FindChild("LeftLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_MISSION_DROP_TITLE");
		
		// Tells the stage scene input that the mission window is open.
		StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
		
		
		// The battle-point value is computed from the mission's ratio and the raw comma-separated
		// enemy string, not the parsed ids.
		int ratio = data[_stage_num]["missions"][_mission_num]["ratio"].toInt();
		int battle_point = SKHeroData.sGetBattlePoint (ratio, s_enemy_id);
		
		EliteWindow.transform.FindChild("BattleValue").GetComponent<UILabel>().text = battle_point + "";
	}

	//副本难度
	private void DifOnClick (GameObject sender)
	{
		if (sender.name == "NormalButton") {
			MissionScript.stage_difficulty=MissionScript.Difficulty.NORMAL_STAGE;
		}else{
			int nowVipLevel=ValvaVio_Caches.sCharData.mLevel+1;
			int vipLevel=KGameData.sJsObjData_GameStaticValues["FB_HARD_LEVEL"].toInt();
			if(nowVipLevel < vipLevel){
				connectPanel.mSimpleMessageDialog.SimpleShow("开启困难难度\n需要等级达到"+vipLevel);
				return;
			}
			if(stage_num==MissionScript.nowMyMaxStage&&mission_num>=MissionScript.nowMyMaxMission){
				connectPanel.mSimpleMessageDialog.SimpleShow("完成简单难度才可以进入困难哦");
				return;
			}
			MissionScript.stage_difficulty=MissionScript.Difficulty.HARD_STAGE;
		}
		InitElite(this.stage_num,this.mission_num);
	}

	/// <summary>
	/// Fills the window for an elite dungeon stage from the dungeon table, shows the remaining free
	/// and paid attempts, and wires FightOnClick; mission_num is not changed here.
	/// </summary>
	public void InitElite(int elite_stage)
	{
		stage_num = elite_stage;
		
		EliteWindow.SetActive(true);
		
		enemyUnit.SetActive(false);
		rewardUnit.SetActive(false);
		
		//add enemy by mission
		string s_enemy_id = KGameData.sJSData_DungeonData[elite_stage]["enemy_id"].toString();
		string[] s_enemy_id_list = s_enemy_id.Split(',');
		int[] enemy_id_list = new int[s_enemy_id_list.Length];
			
		// Elite stages always show the STAGE_ELITE_COST value, with no difficulty choice.
		EliteWindow.transform.FindChild("ApValue").GetComponent<UILabel>().text = ""+KGameData.sJsObjData_GameStaticValues["STAGE_ELITE_COST"].toInt();
		
		for(int i = 0; i < s_enemy_id_list.Length; i++)
		{
			enemy_id_list[i] = int.Parse(s_enemy_id_list[i]);
		}
		
		if (enemy_list == null)
		{
			enemy_list = new List<GameObject>();
		}
		if (reward_list == null)
		{
			reward_list = new List<GameObject>();
		}
		ClearEnemys();
		
		for(int i = 0; i < enemy_id_list.Length; i++)
		{
			GameObject obj = (GameObject)Instantiate(enemyUnit);
			obj.SetActive(true);
			obj.name = "Unit" + (i + 1);
			obj.transform.localScale = Vector3.one;
			obj.transform.parent = enemyGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, 0f, -10f);
			enemy_list.Add(obj);
			
			int hero_id = KGameData.sJSData_EnemyData[enemy_id_list[i]]["hero_id"].toInt();
			string enemy_name = KMulLanguage.sGetEnemyName(enemy_id_list[i]);
			
			obj.transform.FindChild("Hero").FindChild("HeroImg").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, hero_id);
			obj.transform.FindChild("HeroName").FindChild("Label").GetComponent<UILabel>().text = enemy_name;
		
		}

		enemyGrid.GetComponent<UIGrid>().Reposition();
		
		//add reward by stage
		List<EliteReward> reward_list_data = GetRewardData(elite_stage);
		for(int i = 0; i < reward_list_data.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(rewardUnit);
			obj.SetActive(true);
			obj.name = "Unit" + (i + 1);
			obj.transform.localScale = Vector3.one;
			obj.transform.parent = rewardGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, 0f, -10f);
			reward_list.Add(obj);
			
			obj.transform.FindChild("Name").FindChild("Label").GetComponent<UILabel>().text = reward_list_data[i].name;

			UISprite bg_spr = obj.transform.FindChild("BG").GetComponent<UISprite>();
			string icon = "item_icon_set";
			switch((EliteRewardType)reward_list_data[i].type)
			{
			case EliteRewardType.SET:
				icon = "item_icon_set";
				bg_spr.spriteName = "rare_4";
				break;
			case EliteRewardType.EQUIP:
				icon = "item_icon_equip";
				break;
			case EliteRewardType.GEM:
				icon = "item_icon_gem";
				break;
			case EliteRewardType.HERO:													
				icon = "item_icon_hero";
				switch(reward_list_data[i].rare)
				{
				case 0:
					bg_spr.spriteName = "rare_0";
					break;
				case 1:
					bg_spr.spriteName = "rare_2";
					break;
				case 2:
					bg_spr.spriteName = "rare_3";
					break;
				case 3:
					bg_spr.spriteName = "rare_4";
					break;
				}
				break;
			case EliteRewardType.PET:								
				icon = "item_icon_pet";
				switch(reward_list_data[i].rare)
				{
				case 0:
					bg_spr.spriteName = "rare_0";
					break;
				case 1:
					bg_spr.spriteName = "rare_2";
					break;
				case 2:
					bg_spr.spriteName = "rare_3";
					break;
				}
				break;
			case EliteRewardType.CLIP:
				icon = "item_icon_clip";
				break;
			}

			obj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = icon;
		}
		
		rewardGrid.GetComponent<UIGrid>().Reposition();
		
		UILabel stage_name = EliteWindow.transform.FindChild("StageName").FindChild("NameLabel").GetComponent<UILabel>();
		stage_name.text = KMulLanguage.sGetStageName(elite_stage);
		
		// elite_challenge_num is the total remaining for today, free attempts counted first. With
		// elite_num 5 at the player's VIP level, 3 at level 0 and 4 remaining, free is 3 - (5 - 4)
		// = 2 and paid is 4 - 2 = 2; with 1 remaining, free is 3 - 4 = -1, clamped to 0, and paid
		// is 1.
		UILabel Challenge_Num = EliteWindow.transform.FindChild("Challenge").FindChild("NumLabel").GetComponent<UILabel>();
		int vip_base_num = KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["elite_num"].toInt();
		int normal_base_num = KGameData.sJSData_VipData[0]["elite_num"].toInt();
		int challenge_num = normal_base_num - (vip_base_num - MissionScript.starRewardData[elite_stage].elite_challenge_num);
		if (challenge_num < 0)
		{
			challenge_num = 0;
		}
		int vip_num = MissionScript.starRewardData[elite_stage].elite_challenge_num - challenge_num;
		// The bracketed hex tag and [-] are NGUI color markup that highlight just the numbers.
		Challenge_Num.text = "今日挑战次数:[f5ea28]"+challenge_num+"[-]\nvip挑战购买剩余[f5ea28]"+vip_num+"[-]次";
		
		
		GameObject Close = EliteWindow.transform.FindChild("MissionPanel").FindChild("BGPanel").FindChild("CloseButton").gameObject;
		// Elite and AC windows close through CloseOnClick, which returns the scene input to the
		// stage state.
		UIEventListener.Get(Close).onClick = CloseOnClick;
		
		EliteWindow.transform.FindChild("MissionPanel").FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ELITE_TITLE");
		
		GameObject fight_button = EliteWindow.transform.FindChild("FightButton").gameObject;
		fight_button.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_FIGHT");
		UIEventListener.Get(fight_button).onClick = FightOnClick;
		
		EliteWindow.transform.FindChild("MissionPanel").FindChild("LeftLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ELITE_DROP_TITLE");
		
		
		int ratio = KGameData.sJSData_DungeonData[elite_stage]["ratio"].toInt();
		int battle_point = SKHeroData.sGetBattlePoint (ratio, s_enemy_id);
		
		EliteWindow.transform.FindChild("BattleValue").GetComponent<UILabel>().text = battle_point + "";
		
		
		//新手教学->在elite界面点击
		connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_EliteClickStage);
		connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_EliteClickFight, fight_button);
	}
	
	/// <summary>
	/// Fills the window for an animal or chip battle: battle_type selects the table under "data",
	/// the remaining challenge count comes from the caller and is stored for ACFightOnClick, and
	/// the cost label is fixed at 0.
	/// </summary>
	public void InitACBattleWindow(int battle_type, int stage, int challenge_num)
	{
		stage_num = stage;
		_battle_type = battle_type;
		_acbattle_challenge_num = challenge_num;
		
		EliteWindow.SetActive(true);
		
		enemyUnit.SetActive(false);
		rewardUnit.SetActive(false);
		
		JsonData stage_data = null;
		if (battle_type == ACBattleScript.TYPE_ANIMAL)
		{
			stage_data = KGameData.sJSData_AnimalBattleData["data"][stage];
		}
		else
		{
			stage_data = KGameData.sJSData_ChipBattleData["data"][stage];
		}
		
		//add enemy by mission
		string s_enemy_id = stage_data["enemy_id"].toString();
		string[] s_enemy_id_list = s_enemy_id.Split(',');
		int[] enemy_id_list = new int[s_enemy_id_list.Length];
			
		EliteWindow.transform.FindChild("ApValue").GetComponent<UILabel>().text = "0";
		
		for(int i = 0; i < s_enemy_id_list.Length; i++)
		{
			enemy_id_list[i] = int.Parse(s_enemy_id_list[i]);
		}
		
		if (enemy_list == null)
		{
			enemy_list = new List<GameObject>();
		}
		if (reward_list == null)
		{
			reward_list = new List<GameObject>();
		}
		ClearEnemys();
		
		for(int i = 0; i < enemy_id_list.Length; i++)
		{
			GameObject obj = (GameObject)Instantiate(enemyUnit);
			obj.SetActive(true);
			obj.name = "Unit" + (i + 1);
			obj.transform.localScale = Vector3.one;
			obj.transform.parent = enemyGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, 0f, -10f);
			enemy_list.Add(obj);
			
			int hero_id = KGameData.sJSData_EnemyData[enemy_id_list[i]]["hero_id"].toInt();
			string enemy_name = KMulLanguage.sGetEnemyName(enemy_id_list[i]);
			
			obj.transform.FindChild("Hero").FindChild("HeroImg").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, hero_id);
			obj.transform.FindChild("HeroName").FindChild("Label").GetComponent<UILabel>().text = enemy_name;
		
		}

		enemyGrid.GetComponent<UIGrid>().Reposition();
		
		//add reward by stage
		List<EliteReward> reward_list_data = GetACRewardData(battle_type, stage);
		for(int i = 0; i < reward_list_data.Count; i++)
		{
			GameObject obj = (GameObject)Instantiate(rewardUnit);
			obj.SetActive(true);
			obj.name = "Unit" + (i + 1);
			obj.transform.localScale = Vector3.one;
			obj.transform.parent = rewardGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0f, 0f, -10f);
			reward_list.Add(obj);
			
			obj.transform.FindChild("Name").FindChild("Label").GetComponent<UILabel>().text = reward_list_data[i].name;

			UISprite bg_spr = obj.transform.FindChild("BG").GetComponent<UISprite>();
			string icon = "item_icon_set";
			switch((EliteRewardType)reward_list_data[i].type)
			{
			case EliteRewardType.SET:
				icon = "item_icon_set";
				bg_spr.spriteName = "rare_4";
				break;
			case EliteRewardType.EQUIP:
				icon = "item_icon_equip";
				break;
			case EliteRewardType.GEM:
				icon = "item_icon_gem";
				break;
			case EliteRewardType.HERO:													
				icon = "item_icon_hero";
				switch(reward_list_data[i].rare)
				{
				case 0:
					bg_spr.spriteName = "rare_0";
					break;
				case 1:
					bg_spr.spriteName = "rare_2";
					break;
				case 2:
					bg_spr.spriteName = "rare_3";
					break;
				case 3:
					bg_spr.spriteName = "rare_4";
					break;
				}
				break;
			case EliteRewardType.PET:								
				icon = "item_icon_pet";
				switch(reward_list_data[i].rare)
				{
				case 0:
					bg_spr.spriteName = "rare_0";
					break;
				case 1:
					bg_spr.spriteName = "rare_2";
					break;
				case 2:
					bg_spr.spriteName = "rare_3";
					break;
				}
				break;
			case EliteRewardType.CLIP:
				icon = "item_icon_clip";
				break;
			// Fragment rows use the hero icon for rare 0 and the set icon otherwise, and get an
			// extra fragment marker added at a fixed offset on top of the icon.
			case EliteRewardType.FRAGMENT:						//碎片
				if(reward_list_data[i].rare ==0)
				{
					icon = "item_icon_hero";
				}
				else
				{
					icon = "item_icon_set";
				}
				XSGameUtil.sAddFragmentIcon(obj.transform, new Vector3(-37,32,-10), "fragment",50);
				break;
			// Pet food rows use a fixed food sprite regardless of amount.
			case EliteRewardType.PETFOOD:						//宠物饱食度
				icon = "food_2";
				break;
			}
			obj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = icon;
		}
		
		rewardGrid.GetComponent<UIGrid>().Reposition();
		
		UILabel Challenge_Num = EliteWindow.transform.FindChild("Challenge").FindChild("NumLabel").GetComponent<UILabel>();
		// Only the count passed by the caller is shown; this mode has no paid-attempt line.
		Challenge_Num.text = "今日挑战次数:[f5ea28]"+challenge_num+"[-]";

		
		GameObject Close = EliteWindow.transform.FindChild("MissionPanel").FindChild("BGPanel").FindChild("CloseButton").gameObject;
		UIEventListener.Get(Close).onClick = CloseOnClick;
		
		UILabel title_name = EliteWindow.transform.FindChild("MissionPanel").FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>();
		UILabel stage_name = EliteWindow.transform.FindChild("StageName").FindChild("NameLabel").GetComponent<UILabel>();
		// Title and stage name are fixed texts chosen by battle type, not looked up by stage.
		if (battle_type == ACBattleScript.TYPE_ANIMAL)
		{
			title_name.text = "生肖大战";
			stage_name.text = "生肖大战";
		}
		else
		{
			title_name.text = "五行绝阵";
			stage_name.text = "五行绝阵";
		}
		
		GameObject fight_button = EliteWindow.transform.FindChild("FightButton").gameObject;
		fight_button.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_FIGHT");
		UIEventListener.Get(fight_button).onClick = ACFightOnClick;
		
		EliteWindow.transform.FindChild("MissionPanel").FindChild("LeftLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ELITE_DROP_TITLE");
		
		
		// The ratio from the selected stage node feeds the battle-point value, the same way as in
		// the other entry points.
		int ratio = stage_data["ratio"].toInt();
		int battle_point = SKHeroData.sGetBattlePoint (ratio, s_enemy_id);
		
		EliteWindow.transform.FindChild("BattleValue").GetComponent<UILabel>().text = battle_point + "";
	}

	/// <summary>
	/// Detaching before Destroy matters because Unity destroys objects only at the end of the
	/// frame; without it, a grid Reposition in the same frame would still lay out the dying cards
	/// next to the new ones. The reward panel's scroll position is reset as well, which requires
	/// rewardGrid's parent to carry a UIDraggablePanel.
	/// </summary>
	private void ClearEnemys()
	{
		for(int i = 0; i < enemy_list.Count; i++)
		{
			GameObject m_obj = enemy_list[i];
			m_obj.transform.parent = null;
			GameObject.Destroy(m_obj);
		}
		enemy_list.Clear();
		
		rewardGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		for(int i = 0; i < reward_list.Count; i++)
		{
			GameObject r_obj = reward_list[i];
			r_obj.transform.parent = null;
			GameObject.Destroy(r_obj);
		}
		reward_list.Clear();
	}

	/// <summary>
	/// Shared by the elite and AC windows: destroys the cards, hides the window and sets the scene
	/// input back to the stage state.
	/// </summary>
	private void CloseOnClick(GameObject sender)
	{
		ClearEnemys();
		EliteWindow.SetActive(false);
		StageInput.status = StageInput.StageSceneStatus.STATUS_STAGE;
	}
	//副本closebutton
	private void MissionCloseOnClick(GameObject sender)
	{
		ClearEnemys();
		EliteWindow.SetActive(false);
		MissionScript.stage_difficulty=MissionScript.Difficulty.NORMAL_STAGE;
	}
	
	/// <summary>
	/// Rejects the fight when mLevel is below level_limit; the message shows the limit plus one, so
	/// a level_limit of 29 blocks mLevel 28 and the message names 30. It then checks the stored
	/// challenge count and otherwise starts the battle, with ACCallback run afterwards.
	/// </summary>
	private void ACFightOnClick(GameObject sneder)
	{
		
		JsonData stage_data = null;
		if (_battle_type == ACBattleScript.TYPE_ANIMAL)
		{
			stage_data = KGameData.sJSData_AnimalBattleData["data"];
		}
		else
		{
			stage_data = KGameData.sJSData_ChipBattleData["data"];
		}
		
		if (ValvaVio_Caches.sCharData.mLevel < stage_data[stage_num]["level_limit"].toInt())
		{
			connectPanel.mSimpleMessageDialog.SimpleShow("挑战该副本,人物等级必须达到"+(stage_data[stage_num]["level_limit"].toInt()+1));
			return;
		}
		if (_acbattle_challenge_num <= 0)
		{
			connectPanel.mSimpleMessageDialog.SimpleShow("今日的挑战次数已经用完");
		}
		else
		{
			SKBattleDataManager.StartACBattle(connectPanel, _battle_type, stage_num, new ResultCallBackDelegate(SKBattleUIMenuResult.MissionResultCallBack), new CommCallbackWithObj(ACCallback));
		}
	}
	
	/// <summary>
	/// obj must be a boxed int: the cast throws for any other type, and the value selects the AC
	/// battle sub-panel after the main scene loads.
	/// </summary>
	private void ACCallback(System.Object obj)
	{
		KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
		KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.AC_Battle, (int)obj);
	}
	
	/// <summary>
	/// With attempts remaining, it recomputes free attempts as InitElite(int) does. At zero free it
	/// asks the player to confirm a gold price from GetVipCost, routing to GotoVipFight; with free
	/// attempts it starts the battle directly. With none remaining, players already at the last VIP
	/// row are told the attempts are used up, and the others get a prompt built from S_ELITE_VIP.
	/// </summary>
	private void FightOnClick(GameObject sender)
	{
		if (MissionScript.starRewardData[stage_num].elite_challenge_num > 0)
		{
			int challenge_num = KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["elite_num"].toInt();
			int base_num = KGameData.sJSData_VipData[0]["elite_num"].toInt();
			int challenge = base_num - (challenge_num - MissionScript.starRewardData[stage_num].elite_challenge_num);
			if (challenge <= 0)
			{
				if (challenge < 0)
				{
					challenge = 0;
				}
				int vip_num = MissionScript.starRewardData[stage_num].elite_challenge_num - challenge;
				int cost = GetVipCost(challenge_num, base_num, vip_num);
				connectPanel.messageDialog.Show("是否花费[ffd700]"+cost+"元宝[-]挑战?", GotoVipFight, CostCancel);
			}
			else
			{
				SKBattleDataManager.StartEliteBattle(connectPanel, stage_num, new ResultCallBackDelegate(SKBattleUIMenuResult.MissionResultCallBack), new CommCallbackWithObj(Callback));
			}
		}
		else
		{
			if (ValvaVio_Caches.sKCharInfo.mVipLevel >= KGameData.sJSData_VipData.Count - 1)
			{
				connectPanel.mSimpleMessageDialog.SimpleShow("本关精英副本今日挑战次数已经用完");
			}
			else
			{
				connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("S_ELITE_VIP"));
			}
		}
	}
	
	/// <summary>
	/// cost_index is the paid-attempt number, counting from 1. With elite_num 5, base 3 and 2 paid
	/// left, it is 5 - 3 - 2 + 1 = 1, index 0, cost 40; with 1 paid left it is 2, index 1, cost 80.
	/// Each price step therefore covers two attempts, and integer division truncates toward zero.
	/// </summary>
	private int GetVipCost(int daily_challenge_num, int daily_challenge_base, int vip_num)
	{
		int cost_index = daily_challenge_num - daily_challenge_base - vip_num + 1;
		if (cost_index/2 >= ELITE_VIP_COST.Length)
		{
			return ELITE_VIP_COST[ELITE_VIP_COST.Length - 1];
		}
		return ELITE_VIP_COST[cost_index/2];
	}
	
	/// <summary>
	/// Recomputes the same counts and price as FightOnClick at confirm time, shows the lack-gold
	/// dialog if the player's gold is below the price, and otherwise starts the elite battle with
	/// the same callbacks.
	/// </summary>
	private void GotoVipFight()
	{
		int challenge_num = KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["elite_num"].toInt();
		int base_num = KGameData.sJSData_VipData[0]["elite_num"].toInt();
		int challenge = base_num - (challenge_num - MissionScript.starRewardData[stage_num].elite_challenge_num);
		if (challenge < 0)
		{
			challenge = 0;
		}
		int vip_num = MissionScript.starRewardData[stage_num].elite_challenge_num - challenge;
		
		int need_gold = GetVipCost(challenge_num, base_num, vip_num);
		if (ValvaVio_Caches.sCharData.mGold < need_gold)
		{
			connectPanel.messageDialog.ShowLackGold();
			return;
		}
		else
		{
			SKBattleDataManager.StartEliteBattle(connectPanel, stage_num, new ResultCallBackDelegate(SKBattleUIMenuResult.MissionResultCallBack), new CommCallbackWithObj(Callback));
			return;
		}
	}
	
	/// <summary>
	/// The confirm dialog needs a cancel delegate; declining has nothing to undo.
	/// </summary>
	private void CostCancel()
	{
	}
	//副本战斗按钮
	private void MissionFightOnClick (GameObject sender)
	{
		if (MissionScript.stage_difficulty == MissionScript.Difficulty.NORMAL_STAGE) {
			SKBattleDataManager.StartMissionBattle (connectPanel, stage_num, mission_num, 0, new ResultCallBackDelegate(SKBattleUIMenuResult.MissionResultCallBack));
		} else {
			SKBattleDataManager.StartMissionBattle (connectPanel, stage_num, mission_num, 1, new ResultCallBackDelegate(SKBattleUIMenuResult.MissionResultCallBack));
		}
	}
	
	/// <summary>
	/// After an elite battle, control re-enters elite mode in normal difficulty.
	/// </summary>
	private void Callback(System.Object obj)
	{
		MissionScript.EnterMission(MissionScript.StageMode.ELITE, MissionScript.Difficulty.NORMAL_STAGE);
	}
	
	/// <summary>
	/// Picks the animal or chip stage node the same way InitACBattleWindow does, so the preview
	/// matches the enemies shown.
	/// </summary>
	private List<EliteReward> GetACRewardData(int battle_type, int stage)
	{
		JsonData jdata = null;
		if (battle_type == ACBattleScript.TYPE_ANIMAL)
		{
			jdata = KGameData.sJSData_AnimalBattleData["data"][stage];
		}
		else
		{
			jdata = KGameData.sJSData_ChipBattleData["data"][stage];
		}
		return GetRewardData(jdata);
	}
	
	private List<EliteReward> GetRewardData(int elite_stage)
	{
		JsonData jdata = KGameData.sJSData_DungeonData[elite_stage];
		return GetRewardData(jdata);
	}
	
	/// <summary>
	/// Drops are read from the stage-level node of the normal or hard table, not from the mission
	/// entry inside it.
	/// </summary>
	private List<EliteReward> GetRewardData(int _stage_num, int _mission_num, MissionScript.Difficulty diff)
	{
		JsonData jdata = KGameData.sJSData_MissionData[_stage_num];
		if(diff == MissionScript.Difficulty.HARD_STAGE){
			jdata = KGameData.sJSData_MissionHardData[_stage_num];
		}
		return GetRewardData(jdata);
	}

	/// <summary>
	/// Builds preview rows from the drop fields present in one JSON node, in a fixed order. Most
	/// fields are strings where "-1" means no drop; only the text before the first ';' is used,
	/// then it is split on ','. For example "3,5;9" yields the entries 3 and 5.
	/// </summary>
	private List<EliteReward> GetRewardData(JsonData jdata)
	{
		List<EliteReward> list = new List<EliteReward>();
		
		char[] split = {','};
		char[] split1 = {';'};
		
		// One row per listed equipment id, with the id inserted into the localized text.
		if (jdata.Contains("drop_equip"))
		{
			string equip_id = jdata["drop_equip"].toString();
			if (!equip_id.Equals("-1"))
			{
				string[] arr_equip = equip_id.Split(split1)[0].Split(split);
				for (int j = 0; j < arr_equip.Length; j++)
				{
					EliteReward reward = new EliteReward ();
					reward.type = EliteRewardType.EQUIP;
					int id = int.Parse (arr_equip [j]);
					reward.name = KMulLanguage.sGetText("M_ELITE_RANDOM_EQUIP", new object[]{id});
					list.Add (reward);
				}
			}
		}
		
		// Any value other than "-1" adds a single generic equipment row; the id itself is not
		// used.
		if (jdata.Contains("drop_equip_id"))
		{
			string equip_id = jdata["drop_equip_id"].toString();
			if (!equip_id.Equals("-1"))
			{
				EliteReward reward = new EliteReward ();
				reward.type = EliteRewardType.EQUIP;
				reward.name = "随机装备";
				list.Add (reward);
			}
		}
		
		// The set name is looked up at id/3, so ids 6, 7 and 8 all give index 2, and a row is
		// skipped when any earlier row already has the same name. Only one row is added in that
		// case.
		if (jdata.Contains("drop_set"))
		{
			string set_id = jdata["drop_set"].toString();
			if (!set_id.Equals("-1"))
			{
				string[] arr_set = set_id.Split(split1)[0].Split(split);
				for (int j = 0; j < arr_set.Length; j++)
				{
					EliteReward reward = new EliteReward ();
					reward.type = EliteRewardType.SET;
					int id = int.Parse(arr_set [j]);
					string set_name = KGameDefine.SetName[id/3];
					reward.name = KMulLanguage.sGetText("M_ELITE_RANDOM_SET", new object[]{set_name});
					bool is_exist = false;
					for (int k = 0; k < list.Count; k++)
					{
						if (list[k].name.Equals(reward.name))
						{
							is_exist = true;
							break;
						}
					}
					if (!is_exist)
					{
						list.Add (reward);
					}
				}
			}
		}
		
		// Adds one identical gem row per listed id, so three ids show three equal rows.
		if (jdata.Contains("drop_gem"))
		{
			string gem_id = jdata["drop_gem"].toString();
			if (!gem_id.Equals("-1"))
			{
				string[] arr_gem = gem_id.Split(split1)[0].Split(split);
				for (int j = 0; j < arr_gem.Length; j++)
				{
					EliteReward reward = new EliteReward ();
					reward.type = EliteRewardType.GEM;
					reward.name = KMulLanguage.sGetText("S_ELITE_RANDOM_GEM");
					list.Add(reward);
				}
			}
		}
		
		// Hero drops may hold several groups separated by '#', each cut at ';' and split on ','.
		// The values are rarity indexes into HeroRareCN, so "1,2;x#3" yields rare 1, 2 and 3.
		if (jdata.Contains("drop_hero"))
		{
			string hero_id = jdata["drop_hero"].toString();
			if (!hero_id.Equals("-1"))
			{
				string[] heros=hero_id.Split('#');
				for (int h = 0; h < heros.Length; h++) 
				{
					string[] arr_hero = heros [h].Split (split1) [0].Split (split);
					for (int j = 0; j < arr_hero.Length; j++) {
						EliteReward reward = new EliteReward ();
						reward.type = EliteRewardType.HERO;
						reward.rare = int.Parse (arr_hero [j]);
						reward.name = KMulLanguage.sGetText("S_ELITE_RANDOM") + KGameDefine.HeroRareCN [reward.rare];
						list.Add (reward);
					}
				}
			}
		}
		
		// Values are rarity indexes into PetRareCN, so an index past the end of that table throws.
		if (jdata.Contains("drop_pet"))
		{
			string pet_id = jdata["drop_pet"].toString();
			if (!pet_id.Equals("-1"))
			{
				string[] arr_pet = pet_id.Split(split1)[0].Split(split);
				for (int j = 0; j < arr_pet.Length; j++)
				{
					EliteReward reward = new EliteReward ();
					reward.type = EliteRewardType.PET;
					reward.rare = int.Parse(arr_pet [j]);
					reward.name = KMulLanguage.sGetText("S_ELITE_RANDOM") + KGameDefine.PetRareCN [reward.rare];
					list.Add (reward);
				}
			}
		}
		
		// Every fragment id is looked up only for its type; however many ids are listed, at most
		// two rows result, one for type 0 and one for type 1, and other types add nothing.
		if(jdata.Contains("drop_fragment"))
		{
			string fragment_id = jdata["drop_fragment"].toString();
			if (!fragment_id.Equals("-1"))
			{
				string[] arr_fragment = fragment_id.Split(split1)[0].Split(split);
				Boolean jiangTP=false,taoZTP=false;
				for (int j = 0; j < arr_fragment.Length; j++)
				{
					int id = int.Parse (arr_fragment [j]);
					if(KGameData.sJSData_FragmentData[id]["type"].toInt() == 0)
					{
						jiangTP = true;
					}
					else if(KGameData.sJSData_FragmentData[id]["type"].toInt() == 1)
					{
						taoZTP =true;
					}		
				}
				if(jiangTP)
				{
					EliteReward reward = new EliteReward ();
					reward.type = EliteRewardType.FRAGMENT;
					reward.rare =0;
					reward.name = "随机武将碎片";
					list.Add (reward);
				}
				if(taoZTP)
				{
					EliteReward reward = new EliteReward ();
					reward.type = EliteRewardType.FRAGMENT;
					reward.rare =1;
					reward.name = "随机套装碎片";
					list.Add (reward);
				}
			}
		}	
		
		// Only the field's presence matters; its value is not read.
		if (jdata.Contains("drop_trea_0"))
		{
			EliteReward reward = new EliteReward ();
			reward.type = EliteRewardType.CLIP;
			reward.name = "随机奥义碎片";
			list.Add (reward);
		}

		// This field has no "-1" check; each comma value is parsed as an amount and shown as that
		// number followed by the food text.
		if(jdata.Contains ("drop_petfood")){
			string[] pet_food = jdata["drop_petfood"].toString().Split(split1)[0].Split(split);

			for (int j = 0; j < pet_food.Length; j++)
			{
				EliteReward reward = new EliteReward ();
				reward.type = EliteRewardType.PETFOOD;
				reward.name = int.Parse(pet_food [j])+"饱食度";
				list.Add (reward);
			}
		}
		
		return list;
	}
}
