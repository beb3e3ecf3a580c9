/*
 * Shows one expedition stage: the enemy's head, name and skills, the player's current hero and
 * skill setup, and buttons for attributes, hero choice, skills, enemy details and starting the
 * battle. OpenPanel stores the stage id and runs Init, which wires the buttons once, draws both
 * sides through UpdateCharComps and shows the battle button only for the stage expeditionMain
 * marks as current. All data comes from expeditionMain. The hero set, attribute and skill panels
 * are opened from here, and the hero panel calls UpdateSelfComps back after a change.
 * BattleResultCreater fills in the result menu after a fight.
 */
using System;
using System.Text;
using UnityEngine;
using LitJson;

public class KExpeditionLevelPanel : MonoBehaviour {
	public KExpeditionHeroSetPanel heroSetPanel;
	public KExpeditionPanel expeditionMain;
	public EXSkillScript skillSetPanel;
	
	UIButton attrButton;
	public UIButton skillButton;
	UIButton closeButton;
	
	public GameObject attrHintGO;
	
	public KExpeditionAttrPanel attrPanel;
	
	/// <summary>
	/// Stage index into expeditionMain.enemyData, set by OpenPanel before Init reads it.
	/// </summary>
	int id;
	
	bool initedBaseComps = false;
	
	public void OpenPanel(int id){
		gameObject.SetActive(true);
		this.id = id;
		Init();
	}
	
	void BtnCallback_Close(GameObject go){
		Close();
	}
	
	/// <summary>
	/// Also hides the skill setup panel, so it does not stay open after this panel closes.
	/// </summary>
	public void Close(){
		gameObject.SetActive(false);
		skillSetPanel.gameObject.SetActive(false);
	}
	
	void Init(){
		InitBaseComps();
		UnityEngine.Transform contentTrans = transform.FindChild("Offset");
		UnityEngine.Transform enemyTrans = contentTrans.FindChild("InnerComps").FindChild("EnemyComps");
		UpdateCharComps(enemyTrans, true);
		
		UpdateSelfComps();

		// Only the current stage can be fought. Other stages open for viewing without a battle
		// button.
		if(expeditionMain.nowLevel != id){
			contentTrans.FindChild("Button_StartBattle").gameObject.SetActive(false);
		}else{
			contentTrans.FindChild("Button_StartBattle").gameObject.SetActive(true);
		}
		
		
		UpdateSetAttrHint();
		GetComponent<UIPanel>().Refresh();
	}
	
	public void UpdateSetAttrHint(){
		attrPanel.UpdateAttrSetData();
		// The hint stays visible while unspent attribute points remain.
		if(attrPanel.GetRemainPoint()>0){
			attrHintGO.SetActive(true);
		}else{
			attrHintGO.SetActive(false);
		}
	}
	
	public void UpdateSelfComps(){
		UnityEngine.Transform contentTrans = transform.FindChild("Offset");
		UnityEngine.Transform enemyTrans = contentTrans.FindChild("InnerComps").FindChild("SelfComps");
		UpdateCharComps(enemyTrans, false);
	}
	
	/// <summary>
	/// Fills one side's head icon, name and up to seven skill grids named "0" to "6". Slots whose
	/// id stays -1 are hidden.
	/// </summary>
	void UpdateCharComps(UnityEngine.Transform parentTrans, bool isEnemy){
		int headId = 0;
		string nameStr = string.Empty;
		int skillCapacity = 7;
		int[,] mSkillIdLevel = new int[skillCapacity, 2];//Id, level;
		for(int i=0; i<skillCapacity; i++){
			mSkillIdLevel[i, 0] = -1;
		}
		if(isEnemy){
			// Enemy skills are "id,level" pairs joined by ';'. For example, "101,3;102,5" fills
			// grids 0 and 1 with levels 3 and 5, and a piece without a comma leaves its slot
			// empty.
			string[] skStr =  expeditionMain.enemyData[id]["skill_data"].GetString().Split(';');
			for(int i=0; i<skStr.Length; i++){
				string[] tmpSkLevelStr = skStr[i].Split(',');
				if(tmpSkLevelStr.Length>1){
					mSkillIdLevel[i, 0] = int.Parse(tmpSkLevelStr[0]);
					mSkillIdLevel[i, 1] = int.Parse(tmpSkLevelStr[1]);
				}
			}
			JsonData equips = expeditionMain.enemyData[id]["equips"];
			for(int i=0; i< equips.Count; i++){
				// The enemy portrait is the id of its first equip with type 4. If there is none,
				// headId stays 0.
				if(equips[i]["type"].toInt() == 4){
					headId = equips[i]["id"].toInt();
					break;
				}
			}
		}else{
			// Own skills are joined by '#'. Only the part before a comma is read as the id, and
			// every skill uses the shared expeditionMain.skillLevel.
			string[] skStr = expeditionMain.setSkillStr.Split('#');
			for(int i=0; i< skStr.Length; i++){
				string[] tmpSkLevelStr = skStr[i].Split(',');
				mSkillIdLevel[i, 0] = int.Parse(tmpSkLevelStr[0]);
				mSkillIdLevel[i, 1] = expeditionMain.skillLevel;
			}
			headId = expeditionMain.self_heros_data[expeditionMain.nowHeroPos]["hero_id"].toInt();
		}
		
		nameStr = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.HERO, headId);
		KIconTextureSprite ktsp = parentTrans.FindChild("HeadIcon").GetComponent<KIconTextureSprite>();
		ktsp.Init(KGameDefine.InventoryType.HERO, headId);
		
		UILabel nameLable = parentTrans.FindChild("Name").GetComponentInChildren<UILabel>();
		nameLable.text = nameStr;
		
		
		UnityEngine.Transform skillGridsTrans = parentTrans.FindChild("SkillComps").FindChild("SkillGrids");
		//skill
		for (int i=0; i<skillCapacity; i++){
			int tmpSkId = mSkillIdLevel[i, 0];
			SkillGrid sg = skillGridsTrans.FindChild(""+i).GetComponent<SkillGrid>();
			if(tmpSkId >= 0){
				sg.gameObject.SetActive(true);
				sg.SetGrid(tmpSkId, mSkillIdLevel[i, 1]);
			}else{
				sg.gameObject.SetActive(false);
			}
		}
	}
	
	void InitBaseComps(){
		if(!initedBaseComps){
			// The flag is set before wiring, so the listeners are added once per panel instance.
			initedBaseComps = true;
			
			UnityEngine.Transform contentTrans = transform.FindChild("Offset");
			attrButton = contentTrans.FindChild("Button_SetAttr").GetComponent<UIButton>();
			closeButton = contentTrans.FindChild("Button_Close").GetComponent<UIButton>();
			UIEventListener.Get(attrButton.gameObject).onClick = BtnCallback_Attr;
			UIEventListener.Get(closeButton.gameObject).onClick = BtnCallback_Close;
			UIEventListener.Get(contentTrans.FindChild("Button_SetHero").gameObject).onClick = BtnCallback_SetMainHero;
			UIEventListener.Get(contentTrans.FindChild("Button_StartBattle").gameObject).onClick = BtnCallback_StartBattle;
			UIEventListener.Get(contentTrans.FindChild("Button_EnemyDetail").gameObject).onClick = BtnCallback_ShowEnemyDetail;
			
			UIEventListener.Get(skillButton.gameObject).onClick = BtnCallback_SetSkill;
		}
	}
	
	void BtnCallback_Attr(GameObject go){
		attrPanel.OpenPanel();
	}
	
	void BtnCallback_SetMainHero(GameObject go){
		heroSetPanel.OpenPanel();
	}
	
	void BtnCallback_StartBattle(GameObject go){
		//检查是否完全设置
		attrPanel.UpdateAttrSetData();
		int remainPoint = attrPanel.GetRemainPoint();
		
		// With points left, the player must confirm first. ForceBattle runs on confirm and the
		// empty NONE runs on cancel.
		if(remainPoint > 0){
			KCoreManager.sGetConnectPanel().messageDialog.Show("属性点未使用完，确定开始战斗吗?", ForceBattle, NONE);
			return;
		}
		ForceBattle();
	}
	
	void BtnCallback_ShowEnemyDetail(GameObject go){
		if(KCoreManager.inst.mCharInfoPanelManager != null){
			
			
			JsonData formationData = expeditionMain.enemyData[id];
			KCoreManager.inst.mCharInfoPanelManager.equipView.InitEquipViewByJsonData(
			formationData["char_uid"].toLong(), 
			EquipViewScript.ButtonType.NONE,
			formationData);
		}
	}
	
	void ForceBattle(){
		SKBattleDataManager.StartExpeditionBattle(KCoreManager.sGetConnectPanel(), BattleResultCreater);
	}
	
	void NONE(){
	}
	
	//技能配置面板
	public void BtnCallback_SetSkill(GameObject go){
		skillSetPanel.InitSkill(GetSkillPanelExpertSkillData(), GetSkillPanelSkillData(), GetSkillPanelSetSkillStr());
	}
	
	public string GetSkillPanelExpertSkillData(){
		return expeditionMain.skillExpertData;
	}

	
	public string GetSkillPanelSkillData(){
		return expeditionMain.skillData;
	}
	
	public string GetSkillPanelSetSkillStr(){
		// Converts setSkillStr into the skill panel's format: '#' becomes ';' and each entry gets
		// ",level" appended. For example, "5#7#9" with slotNum 2 and skillLevel 3 gives
		// "5,3;7,3;-99,3".
		string[] setInfoStr = expeditionMain.setSkillStr.Split('#');
		StringBuilder sb = new StringBuilder();
		for (int i=0; i<setInfoStr.Length; i++){
			if(i>0){
				sb.Append(";");
			}
			string ss = setInfoStr[i];
			// Entries at or beyond the unlocked slot count are replaced whatever they held.
			if(i>= Summer_Cache.skillCache.slotNum){
				ss = "-99";//空节点用-99表示
			}
			sb.Append(ss).Append(",").Append(expeditionMain.skillLevel);
		}
		
		return sb.ToString();
	}
	
	public void BattleResultCreater(SKBattleUIMenuResult menu, JsonData json){
		// A win on stage index 9 or above shows a clear message. Any other win reports one
		// attribute point gained, and a loss offers a retry.
		if(json["is_win"].toBool()){
			if(expeditionMain.nowLevel >= 9){
				menu.AddResultDataText("恭喜通关！");
			}else{
				menu.AddResultDataNormal("[ffff00]属性点[-]", "+1");
			}
		}else{
			menu.SetRetry(true);
		}
	}
	
}   
