/*
 * Shows one rob target as a row (level, name, fight strength, rob rate and up to heroGrid.Length
 * heroes) built from a JSON record by Init. Clicking the rob button first checks two protection
 * timers, the target's own safe_time and the local safe time kept in Sky_Caches.treasureCache. If
 * neither blocks the click, it hands clip_id, the NPC flag, seed and char_uid to the delegate
 * supplied to Init. NPC targets skip both timer checks.
 */
using UnityEngine;
using LitJson;
// 抢劫别人的 battle item
public class SKTreasureBattlePlayer : MonoBehaviour {
	
	int clip_id;
	bool is_npc;
	long char_uid;
	long seed;
	int safe_time;
	
	public UILabel labelLevel;
	public UILabel labelName;
	public UILabel labelFight;
	public UILabel labelRate;
	public UIButton btnRob;
	
	public InventoryGrid[] heroGrid;
	private StartBattleRobClipDelegate _callBackBattle;
	
	void Awake(){
		btnRob.KSetButtonLabel(KMulLanguage.sGetText("S_TREASURE_ROB_CLIP"));
	}
	
	public void Init(int clip_id,JsonData data,StartBattleRobClipDelegate  callBackBattle){
		this.clip_id = clip_id;
		_callBackBattle = callBackBattle;
		
		// NPC records supply a seed and player records a char_uid; whichever is not set stays 0
		// when passed to the delegate.
		if (data.Contains("is_npc") && data["is_npc"].toBool() ) {
			is_npc = true;	
			seed = data["seed"].toLong();
		} else 
		if (data.Contains("char_uid") ) {
			char_uid = data["char_uid"].toLong();
		} 
		if(data.Contains("safe_time")){
			safe_time = data["safe_time"].toInt();
		}
		
		// The level is shown one above the stored value, e.g. char_level 4 displays "Lv5".
		labelLevel.text = KGameDefine.LABEL_COLOR_YELLOW + "Lv" + (data["char_level"].toInt()+1);
		labelName.text = data["char_name"].toString();
		labelFight.text = KGameDefine.LABEL_COLOR_YELLOW + data["battle_strength"].toInt();
		labelRate.text = InventoryClip.sGetRobRate(clip_id,is_npc);
		
		int i = 0;
		// Heroes fill grids in list order, so hero_list must not hold more entries than heroGrid
		// has cells; the loop below clears the remaining cells.
		for (; i < data["hero_list"].Count; i++) {
			JsonData hero = data["hero_list"][i];
			InventoryHero inventHero = new InventoryHero(hero["hero_id"].toInt(), hero["hero_level"].toInt(), hero["hero_grade"].toInt());
			heroGrid[i].SetInventoryData(inventHero);
		}
		for (; i < heroGrid.Length; i++) {
			heroGrid[i].SetInventoryData(KGameDefine.InventoryType.NONE, 0);
		}
		
		UIEventListener.Get(btnRob.gameObject).onClick = OnClikBtnRob;
	}
	
	public void OnClikBtnRob(GameObject gObj){
		// Blocks the click while the target player is still protected; the dialog's only callback
		// closes it, so no battle starts.
		if(!is_npc && safe_time > XSGameUtil.sGetNowTimestamp()){
			//被抢劫玩家处在保护时间
			KCoreManager.GetInst().mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_TREASURE_ROB_WARN_0"),CallBackClose,null);
			return;
		}
		
		// The local player's own safe time is still running; the dialog lets them start the battle
		// anyway or close it.
		if(!is_npc && Sky_Caches.treasureCache.saftTime > XSGameUtil.sGetNowTimestamp()){
			KCoreManager.GetInst().mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_TREASURE_ROB_WARN_1"),CallBackBattle,CallBackClose);
			return;
		}
		
		CallBackBattle();
    }
	
	public void CallBackBattle(){
		// With no delegate given, the click does nothing.
		if (_callBackBattle != null ){
			_callBackBattle.Invoke(clip_id,is_npc,seed,char_uid);
		}
	}
	public void CallBackClose(){
		
	}
}
