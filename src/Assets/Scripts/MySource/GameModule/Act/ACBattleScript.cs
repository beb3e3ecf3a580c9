/*
 * Drives a trial-activity window with two tabs, animal and chip, each backed by static stage data
 * and server progress. EnterACBattle sends an enter request, and its callback records which tabs
 * are open before switching the window status. InitACBattle reads those flags to colour the tab
 * buttons, so the enter callback must run first. Picking an open tab sends a second request whose
 * payload carries now_battle_type; the reply fills in progress, and InitBattleInfo then builds one
 * clickable stage per data row. A closed tab instead shows a notice listing its open weekdays and
 * rewards, which GetRewardData parses from reward strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;

/// <summary>
/// Uses _connectPanel and _attributeManager without declaring them, so they come from
/// ModuleWindowBase.
/// </summary>
public class ACBattleScript : ModuleWindowBase {
	
	public GameObject _acBattleWindow;
	public GameObject _battleInfo;
	public GameObject _battleWindow;
	public GameObject _battleNotice;
	/// <summary>
	/// Template cloned once per stage in InitBattleInfo; each clone is explicitly activated after
	/// cloning.
	/// </summary>
	public GameObject _missionSprite;
	/// <summary>
	/// Template cloned once per reward entry in InitBattleNotice.
	/// </summary>
	public GameObject _rewardUnit;
	
	//活动是否开启
	private bool _animal_open;
	private bool _chip_open;
	
	/// <summary>
	/// These values are compared against param and sent as the "type" field in the battle-info
	/// request.
	/// </summary>
	public static int TYPE_ANIMAL = 0;
	public static int TYPE_CHIP = 1;
	
	/// <summary>
	/// Selected tab; GNID_AC_BattleInfo reads it when the request is built, so it must be set
	/// before each Connect call.
	/// </summary>
	private int now_battle_type = TYPE_ANIMAL;
	/// <summary>
	/// Only 0 or 1 makes InitACBattle request a tab automatically; any other value opens the window
	/// with no tab loaded.
	/// </summary>
	private int param;						//参数
	
	/// <summary>
	/// Compared against each stage index: stages at or below it are playable, and the one equal to
	/// it is the current stage.
	/// </summary>
	private int my_mission_level;			//我最新的关卡level
	private int my_challenge_num;			//我今天剩余的挑战次数
	
	/// <summary>
	/// Null only before the first build, which lets InitBattleInfo choose how to reposition the
	/// grid.
	/// </summary>
	private List<GameObject> _missionSprites;
	/// <summary>
	/// Reward clones in the notice, destroyed and cleared on every rebuild.
	/// </summary>
	private List<GameObject> notice_reward_list;
	
	
	
	/// <summary>
	/// Stores the requested tab for InitACBattle and sends the enter request, whose reply is
	/// handled by NCDCallback_AC_Enter.
	/// </summary>
	public void EnterACBattle(int type){
		
		param = type;
		
		_connectPanel.Connect(NetAction.GAME_ENTER_AC_BATTLE, new GetNetActionData(GNID_AC_Null), new NetConnectSuccesCallback(NCDCallback_AC_Enter));
	}
	
	/// <summary>
	/// Supplies the data for the enter request, which has no payload of its own.
	/// </summary>
	private string GNID_AC_Null()
	{
		return null;
	}
	
	/// <summary>
	/// Only a value of 1 marks an activity open; any other number closes it.
	/// </summary>
	private void NCDCallback_AC_Enter(JsonData jsonData)
	{
		if(jsonData["animal"].toInt() == 1){
			_animal_open = true;
		}else{
			_animal_open = false;
		}

		if(jsonData["chip"].toInt() == 1){
			_chip_open = true;
		}else{
			_chip_open = false;
		}
		
		_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_AC_BATTLE);
		
	}
	
	
	
	public void InitACBattle()
	{
		// The elite battle window gets the connection panel here and is left hidden until a stage
		// is clicked.
		_battleWindow.SetActive(true);
		_battleWindow.transform.GetComponent<EliteScript>().connectPanel = _connectPanel;
		_battleWindow.SetActive(false);
		
		_acBattleWindow.SetActive(true);
		_acBattleWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = "试 炼";

		
		//选择菜单的button
		GameObject menuObj1 = _acBattleWindow.transform.FindChild("BattleBtns").FindChild("AnimalButton").gameObject;
		UISprite menu1Sprite = menuObj1.transform.FindChild("Background").GetComponent<UISprite>();
		
		GameObject menuObj2 = _acBattleWindow.transform.FindChild("BattleBtns").FindChild("ChipButton").gameObject;
		UISprite menu2Sprite = menuObj2.transform.FindChild("Background").GetComponent<UISprite>();
		
		// Closed tabs are greyed but still get the click handler, which routes them to the notice
		// instead of the stage list.
		if(_animal_open)
		{
			menu1Sprite.color = Color.white;
		}else{
			menu1Sprite.color = Color.gray;
		}
		
		if(_chip_open)
		{
			menu2Sprite.color = Color.white;
		}else{
			menu2Sprite.color = Color.gray;
		}
		
		UIEventListener.Get(menuObj1).onClick = BattleInfoOnClick;
		UIEventListener.Get(menuObj2).onClick = BattleInfoOnClick;
		
		//关闭
		UIEventListener.Get(_acBattleWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = CloseBtnOnClick;
		
		// Sets now_battle_type before Connect so the request payload names the tab passed to
		// EnterACBattle.
		if(param == TYPE_ANIMAL  || param == TYPE_CHIP )
		{
			now_battle_type = param;
			
			_connectPanel.Connect(NetAction.GAME_ENTER_ACTIVITY_BATTLE, new GetNetActionData(GNID_AC_BattleInfo), new NetConnectSuccesCallback(NCDCallback_AC_BattleInfo));	
			
		}
		
	}
	
	private void CloseBtnOnClick(GameObject sender)
	{
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
		
	}
	
	/// <summary>
	/// Any sender not named AnimalButton is treated as the chip tab, and now_battle_type is updated
	/// even when the tab is closed so the notice shows the right activity.
	/// </summary>
	private void BattleInfoOnClick(GameObject sender)
	{
		
		bool open = false;
		
		if(sender.name.Equals("AnimalButton"))
		{
			open = _animal_open;
			now_battle_type = TYPE_ANIMAL;
		}else{
			open = _chip_open;
			now_battle_type = TYPE_CHIP;
		}
		
		if(open)
		{
			
			//请求系统具体信息
			_connectPanel.Connect(NetAction.GAME_ENTER_ACTIVITY_BATTLE, new GetNetActionData(GNID_AC_BattleInfo), new NetConnectSuccesCallback(NCDCallback_AC_BattleInfo));	
		}else{
			
			InitBattleNotice();
		}
		
		
	}
	
	
	/// <summary>
	/// Builds a payload like {"type":1} for the chip tab.
	/// </summary>
	private string GNID_AC_BattleInfo()
	{
		JSONClass jdata = new JSONClass();
		
		jdata["type"].AsInt = now_battle_type; 
		
		return jdata.ToJsonString();		
	}
	
	/// <summary>
	/// Stores progress from the reply and then builds the stage list, which reads both values.
	/// </summary>
	private void NCDCallback_AC_BattleInfo(JsonData jsonData)
	{
		
		my_mission_level = jsonData["battle_level"].toInt();
		my_challenge_num = jsonData["challenge_num"].toInt();
		
		InitBattleInfo();
	}
	
	
	/// <summary>
	/// Chooses the stage table by tab; an unknown type returns before the panel is shown.
	/// </summary>
	public void InitBattleInfo()
	{
		JsonData jdata = null;
		if(now_battle_type == TYPE_ANIMAL)
		{
			jdata = KGameData.sJSData_AnimalBattleData["data"];
		}else if(now_battle_type == TYPE_CHIP){
			jdata = KGameData.sJSData_ChipBattleData["data"];
		}else{
			return;
		}

		
		_battleInfo.SetActive(true);
		
		//关闭button
		UIEventListener.Get(_battleInfo.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject).onClick = BattleInfoCloseOnClick;
		
		Transform missionParent = _battleInfo.transform.FindChild("Stages");
		
		//今日剩余挑战次数
		_battleInfo.transform.FindChild("RestNum").FindChild("ChallengeNum").GetComponent<UILabel>().text = "今日挑战次数:" + my_challenge_num;
		
		// Old stages are found through their UIDragPanelContents component. GameObject.Destroy
		// only removes objects at the end of the frame, so they stay children while the new stages
		// are added.
		UIDragPanelContents[] missionObjs = missionParent.GetComponentsInChildren<UIDragPanelContents>();
		if(missionObjs.Length > 0){
			for(int i = 0; i < missionObjs.Length; i++)
			{
				GameObject.Destroy(missionObjs[i].gameObject);
			}
		}
		
		// A null list means the stage list has never been built.
		bool firstShowMission = false;
		if(_missionSprites == null){
			firstShowMission = true;
		}
		
		_missionSprites = new List<GameObject>();
		for(int i = 0; i < jdata.Count; i++){
			GameObject mission = (GameObject)GameObject.Instantiate(_missionSprite);
			mission.SetActive(true);
			
			mission.name = "MissionSprite" + i;
			mission.transform.parent = missionParent;
			mission.transform.localScale = Vector3.one;
			mission.transform.localPosition = new Vector3(0,0,-30);
			
			KIconTextureSprite heroIcon = mission.transform.FindChild("Hero").FindChild("HeroImg").GetComponent<KIconTextureSprite>();
			MissionSpriteBase bbb = mission.GetComponent<MissionSpriteBase>();
			//隐藏
			bbb.BossSymbol.SetActive(false);
			bbb.NowMission.SetActive(false);
			
			GameObject heroNameObj = mission.transform.FindChild("HeroName").gameObject;
			UILabel heroNameLabel = heroNameObj.transform.FindChild("Label").GetComponent<UILabel>();
			heroNameObj.SetActive(false);
			
			UIButton rewardButton = mission.transform.FindChild("RewardButton").GetComponent<UIButton>();
			rewardButton.gameObject.SetActive(false);
			
			//根据hero_id获得对应头像和名字
			string enemy_id_str = jdata[i]["enemy_id"].toString();
			// enemy_id holds a comma list, and only the last id picks the icon and name, e.g.
			// "101,102,105" gives 105. int.Parse throws if that last part is not a number.
			string[] enemy_ids = enemy_id_str.Split(',');
			int enemyId = int.Parse(enemy_ids[enemy_ids.Length - 1]);
			
			int heroId = KGameData.sJSData_EnemyData[enemyId]["hero_id"].toInt();
			string enemyName = KMulLanguage.sGetEnemyName(enemyId);
			
			//已开启的
			if(i <= my_mission_level)
			{
				// Only unlocked stages get a click handler, so locked ones cannot start a fight.
				UIEventListener.Get(mission).onClick = MissionFightBtnOnClick;
				if(i == my_mission_level)
				{
					mission.transform.FindChild("BG2").gameObject.SetActive(false);
				}	
				
				//设置icon
				heroIcon.Init(KGameDefine.InventoryType.HERO, heroId);
				if(i == my_mission_level)
				{
					bbb.NowMission.SetActive(true);
				}
				
				heroNameObj.gameObject.SetActive(true);
				// Shows level_limit plus one, so a limit of 29 reads "Lv30".
				heroNameLabel.text = "Lv" + (jdata[i]["level_limit"].toInt() + 1);
			}
			else{
				//未开启的关卡
				mission.transform.FindChild("BG").GetComponent<UISprite>().spriteName = "5";
				mission.transform.FindChild("BG2").gameObject.SetActive(false);
				
				heroNameObj.gameObject.SetActive(true);
				heroNameLabel.text = "Lv" + (jdata[i]["level_limit"].toInt() + 1);
				
				// A locked stage gets the boss symbol when the enemy name lacks the character 兵.
				if(!enemyName.Contains("兵")){
					bbb.BossSymbol.SetActive(true);
				}			
			}
			
			_missionSprites.Add(mission);
			
			
		}
		
		// The first build uses LazyReposition, and later rebuilds set repositionNow on the same
		// grid.
		if(firstShowMission){
			missionParent.GetComponent<UIGrid>().LazyReposition();			
		}else{
			missionParent.GetComponent<UIGrid>().repositionNow = true;			
		}
		
		
		
	}

	
	/// <summary>
	/// Recovers the stage index from the name given in InitBattleInfo, so "MissionSprite3" gives 3.
	/// That index, the tab and the challenge count go to EliteScript.
	/// </summary>
	private void MissionFightBtnOnClick(GameObject sender)
	{
		//开始战斗
		int index = int.Parse(sender.name.Substring("MissionSprite".Length));
		
		_battleWindow.transform.GetComponent<EliteScript>().InitACBattleWindow(now_battle_type, index, my_challenge_num);
		
	}
	
	
	
	private void BattleInfoCloseOnClick(GameObject sender)
	{
		_battleInfo.SetActive(false);
	}
	
	
	
	//初始化活动未开启时的弹头
	private void InitBattleNotice()
	{
		// The open-time label is built as "每周", a yellow colour tag, the weekdays and "[-]开启".
		// Open days [1,3,7] read 每周 followed by 一、三、日 in yellow.
		_battleNotice.SetActive(true);
		
		//更新显示名字和开启时间
		UILabel battleNameLabel = _battleNotice.transform.FindChild("BattleName").GetComponent<UILabel>();
		UILabel battleOpenTimeLabel = _battleNotice.transform.FindChild("OpenTime").GetComponent<UILabel>();
		battleOpenTimeLabel.text = "每周";
		JsonData jdata_week = null;
		JsonData jdata_reward = null;
		
		if(now_battle_type == TYPE_ANIMAL)
		{
			battleNameLabel.text = "十二生肖大战";
			jdata_week = KGameData.sJSData_AnimalBattleData["open_weekday"];
			jdata_reward = KGameData.sJSData_AnimalBattleData["title_reward"];
		}else{
			battleNameLabel.text = "五行绝阵";
			jdata_week = KGameData.sJSData_ChipBattleData["open_weekday"];
			jdata_reward = KGameData.sJSData_ChipBattleData["title_reward"];
		}
		
		battleOpenTimeLabel.text +=	KGameDefine.YELLOW_WORD;	//黄色
		
		for(int i = 0;i <jdata_week.Count;i++)
		{
			battleOpenTimeLabel.text +=	 WeekArabicNum2ChineseNum(jdata_week[i].toInt());
			// The separator goes between days only, never after the last one.
			if(i != jdata_week.Count - 1)
			{
				battleOpenTimeLabel.text += "、";
			}
			
		}
		battleOpenTimeLabel.text +=	"[-]开启";				//白色
		
		GameObject contentPanel = _battleNotice.transform.FindChild("Reward").gameObject;
		// Old reward clones are detached before Destroy so they leave contentPanel at once rather
		// than at the end of the frame.
		if(notice_reward_list == null)
		{
			notice_reward_list = new List<GameObject>();
		}else{
			for(int i = 0;i < notice_reward_list.Count;i++)
			{
				if(notice_reward_list[i] != null)
				{
					notice_reward_list[i].transform.parent = null;
					GameObject.Destroy(notice_reward_list[i].gameObject);
				}
			}
			notice_reward_list.Clear();
		}
		
		List<EliteScript.EliteReward> rewardList = GetRewardData(jdata_reward);
		for(int i = 0;i < rewardList.Count;i++)
		{
			GameObject tempObj = (GameObject)GameObject.Instantiate(_rewardUnit);
			tempObj.SetActive(true);
			
			// Clone names are 1-based, e.g. Unit1, Unit2.
			tempObj.name = "Unit" + (i + 1);
			tempObj.transform.localScale = Vector3.one;
			tempObj.transform.parent = contentPanel.transform;
			tempObj.transform.localScale = Vector3.one;
			tempObj.transform.localPosition = new Vector3(0,0,-10);
			
			notice_reward_list.Add(tempObj);
			
			tempObj.transform.FindChild("Name").FindChild("Label").GetComponent<UILabel>().text = rewardList[i].name;
			
			string icon = "item_icon_set";
			UISprite imgSprite = tempObj.transform.FindChild("BG").GetComponent<UISprite>();
			
			// Types that match no case keep the default "item_icon_set" icon and the prefab's
			// background.
			switch(rewardList[i].type)
			{
				case EliteScript.EliteRewardType.SET:
				icon = "item_icon_set";
				imgSprite.spriteName = "rare_4";
				break;
				
				case EliteScript.EliteRewardType.EQUIP:
				icon = "item_icon_equip";
				break;
				
				case EliteScript.EliteRewardType.GEM:
				icon = "item_icon_gem";
				break;
				
				case EliteScript.EliteRewardType.HERO:
				icon = "item_icon_hero";
				// Hero rarity 0 to 3 maps to rare_0, rare_2, rare_3 and rare_4; other rarities
				// keep the prefab's background.
				switch (rewardList[i].rare){
					case 0:
						imgSprite.spriteName = "rare_0";
						break;
						
					case 1:
						imgSprite.spriteName = "rare_2";
						break;
						
					case 2:
						imgSprite.spriteName = "rare_3";
						break;
						
					case 3:
						imgSprite.spriteName = "rare_4";
						break;						
				}
				break;
				
				case EliteScript.EliteRewardType.PET:
				icon = "item_icon_pet";
				// Pet rarity covers only 0 to 2, and the mapping skips rare_1 as the hero one
				// does.
				switch (rewardList[i].rare){
					case 0:
						imgSprite.spriteName = "rare_0";
						break;
						
					case 1:
						imgSprite.spriteName = "rare_2";
						break;
						
					case 2:
						imgSprite.spriteName = "rare_3";
						break;						
				}
				break;

				case EliteScript.EliteRewardType.CLIP:
				icon = "item_icon_clip";
				break;
				
				case EliteScript.EliteRewardType.FRAGMENT:
				if(rewardList[i].rare == 0){
					icon = "item_icon_hero";
				}else{
					icon = "item_icon_set";
				}
				// Fragment rewards get an extra marker overlaid on the clone at a fixed local
				// offset.
				XSGameUtil.sAddFragmentIcon(tempObj.transform, new Vector3(-37, 32, -10), "fragment", 50);
				break;
				case EliteScript.EliteRewardType.PETFOOD:
				icon = "food_2";
				break;
			}
			
			tempObj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = icon;
		}
		
		SummerGrid.PlaceRowOnCenter(notice_reward_list, 0, 120);
		
		UIEventListener.Get(_battleNotice.transform.FindChild("CloseButton").gameObject).onClick = NoticeOnClick;
	}
	
	
	//数字转汉字
	public string WeekArabicNum2ChineseNum(int a_num)
	{
		string result = "";
		switch(a_num)
		{
		case 1:	result = "一";		break;
		case 2:	result = "二";		break;
		case 3:	result = "三";		break;
		case 4:	result = "四";		break;
		case 5:	result = "五";		break;
		case 6:	result = "六";		break;
		case 7:	result = "日";		break;
		default:
			result = string.Empty;
			break;
		}
		
		return result;
	}
	
	
	private void NoticeOnClick(GameObject sender)
	{
		_battleNotice.SetActive(false);
	}
	
	
	/// <summary>
	/// Each entry has a type and a data string. Data "-1" is skipped, and otherwise only the part
	/// before the first ';' is split on ',': "3,5;8" gives ids 3 and 5. Types are matched by
	/// substring in order, so "petfood" must be tested before "pet", which it contains.
	/// </summary>
	private List<EliteScript.EliteReward> GetRewardData(JsonData jdata)
	{
		List<EliteScript.EliteReward> rewards = new List<EliteScript.EliteReward>();
		
		char[] chs = new char[]{','};
		char[] chs2 = new char[]{';'};
		
		for(int i = 0;i < jdata.Count;i++)
		{
			string valueStr = jdata[i]["data"].toString();
			
			if(valueStr.Equals("-1")){
				continue;
			}
			
			string typeStr = jdata[i]["type"].toString();
			
			//装备将，特殊处理
			if(typeStr.Contains("equip")){
				// One generic equipment entry per id, with the id put into the localized text.
				string[] equips = valueStr.Split(chs2)[0].Split(chs);
				
				for(int j = 0; j < equips.Length;j++)
				{
					EliteScript.EliteReward ee = new EliteScript.EliteReward();
					int eId = int.Parse(equips[j]);
					ee.name = KMulLanguage.sGetText("M_ELITE_RANDOM_EQUIP",new object[]{eId}); 
					rewards.Add(ee);
				}
			}
			else if(typeStr.Contains("set")){
				//套装奖励，不重名
				string[] sets = valueStr.Split(chs2)[0].Split(chs);
				
				for(int j = 0;j <sets.Length;j++)
				{
					EliteScript.EliteReward ss = new EliteScript.EliteReward();
					ss.type = EliteScript.EliteRewardType.SET;
					
					int sId = int.Parse(sets[j]);
					// Set id divided by 3 indexes SetName, so ids 6, 7 and 8 all give the set at
					// index 2. The check below drops a set whose name is already in the list.
					string setName = KGameDefine.SetName[sId / 3];
					ss.name = KMulLanguage.sGetText("M_ELITE_RANDOM_SET",new object[]{setName}); 
						
					bool isInList = true;
						
					for(int ki=0;ki < rewards.Count;ki++)
					{
						if(rewards[ki].name.Equals(ss.name))
						{
							isInList = false;
							break;
						}
					}
						
					//套装名字没在列表里
					if(isInList){
						rewards.Add(ss);
					}
				}
				
			}else if(typeStr.Contains("gem")){
				//宝石奖励 无需详细列表，写死就好
				string[] gems = valueStr.Split(chs2)[0].Split(chs);
				
				for(int j = 0;j < gems.Length;j++)
				{
					EliteScript.EliteReward ee = new EliteScript.EliteReward();
					ee.type = EliteScript.EliteRewardType.GEM;
					ee.name = KMulLanguage.sGetText("S_ELITE_RANDOM_GEM");
					rewards.Add(ee);
				}
			}else if(typeStr.Contains("hero")){
				//武将，同品质不重复
				string[] hroets = valueStr.Split(new char[]{'#'});
				for(int hi = 0;hi < hroets.Length;hi++)
				{
					string[] hros = hroets[hi].Split(chs2)[0].Split(chs);
					for(int j = 0;j < hros.Length;j++)
					{
						EliteScript.EliteReward ee = new EliteScript.EliteReward();
						ee.type = EliteScript.EliteRewardType.HERO;
						ee.rare = int.Parse(hros[j]);
						ee.name = KMulLanguage.sGetText("S_ELITE_RANDOM") + KGameDefine.HeroRareCN[ee.rare];

						rewards.Add(ee);							
					}					
				}
			}else if(typeStr.Contains("petfood")){
				string[] pfs = valueStr.Split(chs2)[0].Split(chs);
				
				for(int j = 0;j < pfs.Length;j++)
				{
					EliteScript.EliteReward ee = new EliteScript.EliteReward();
					ee.type = EliteScript.EliteRewardType.PETFOOD;
					
					int foodVal = int.Parse(pfs[j]);
					// Positive values prefix the amount, so 30 reads "30饱食度"; zero or less shows
					// just the word.
					if(foodVal > 0){
						ee.name = foodVal+"饱食度";
					}else{
						ee.name = "饱食度";
					}
					
					rewards.Add(ee);	
				}
			}
			else if(typeStr.Contains("pet"))
			{
				//宠物，同品质不重复
				string[] pets = valueStr.Split(chs2)[0].Split(chs);
				
				for(int j = 0;j < pets.Length;j++)
				{
					EliteScript.EliteReward ee = new EliteScript.EliteReward();
					ee.type = EliteScript.EliteRewardType.PET;
					ee.rare = int.Parse(pets[j]);
					ee.name = KMulLanguage.sGetText("S_ELITE_RANDOM") + KGameDefine.PetRareCN[ee.rare];

					rewards.Add(ee);	
				}
				
			}else if(typeStr.Contains("fragment"))
			{
				//装备碎片
				string[] frgmets = valueStr.Split(chs2)[0].Split(chs);
				
				// Looks up each fragment id's type and adds at most one hero-fragment entry (type
				// 0) and one set-fragment entry (type 1), however many ids there are.
				bool havaHS = false;//有没有随机武将碎片
				bool haveS = false; //有没有随机装备碎片
				
				
				for(int j = 0;j < frgmets.Length;j++)
				{
					int id = int.Parse(frgmets[j]);
					if(KGameData.sJSData_FragmentData[id]["type"].toInt() == 0)
					{//装备碎片随机武将碎片
						havaHS = true;
					}else if(KGameData.sJSData_FragmentData[id]["type"].toInt() == 1){
						haveS = true;
					}
				}	
				
				if(havaHS){
					EliteScript.EliteReward hs = new EliteScript.EliteReward();
					hs.type = EliteScript.EliteRewardType.FRAGMENT;
					hs.name = "随机武将碎片";	
					rewards.Add(hs);
				}
				if(haveS){
					EliteScript.EliteReward tiaos = new EliteScript.EliteReward();
					tiaos.type = EliteScript.EliteRewardType.FRAGMENT;
					tiaos.name = "随机套装碎片";	
					rewards.Add(tiaos);
				}
			}else if(typeStr.Contains("trea_")){
				
				EliteScript.EliteReward ee = new EliteScript.EliteReward();
				ee.type = EliteScript.EliteRewardType.CLIP;
				ee.name = "随机奥义碎片";
				
				rewards.Add(ee);	
				
			}
		}
		
		return rewards;		
	}
	
}
