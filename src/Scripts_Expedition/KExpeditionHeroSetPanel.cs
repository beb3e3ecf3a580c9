/*
 * Shows the five expedition hero slots, lets the player pick one as the active fighter and sends
 * that choice to the server. OpenPanel activates the panel and runs Init, which reads the unlocked
 * slot count from the character level, draws each slot from expeditionMain.self_heros_data, then
 * highlights the current position through ClickHeroHead. Clicking a slot updates tmpSelectHeroPos
 * and the preview. The set button posts that position, and the reply reloads expeditionMain,
 * closes this panel and redraws levelPanel's own side.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KExpeditionHeroSetPanel : MonoBehaviour {
	
	public KExpeditionPanel expeditionMain;
	public KExpeditionLevelPanel levelPanel;	
	
	/// <summary>
	/// Number of unlocked slots. Slots at indexes below it are shown and the rest are locked; Init
	/// keeps it at least 1.
	/// </summary>
	int availableHeroNum = 1;
	
	UIButton setButton;
	UIButton closeButton;
	
	/// <summary>
	/// Set only at the end of Init, so the listener wiring in InitBaseComps and in the slot loops
	/// happens during the first Init only.
	/// </summary>
	bool initedBaseComps = false;
	
	/// <summary>
	/// Slot index (0 to 4) currently highlighted. This index, not a hero id, is what
	/// BtnCallback_Set sends.
	/// </summary>
	int tmpSelectHeroPos = 0;
	
	public void OpenPanel(){
		gameObject.SetActive(true);
		Init();//打开界面的时候重新读取数据
	}
	
	void BtnCallback_Close(GameObject go){
		gameObject.SetActive(false);
	}
	
	void InitBaseComps(){
		if(!initedBaseComps){
			UnityEngine.Transform contentTrans = transform.FindChild("Offset");
			closeButton = contentTrans.FindChild("Button_Close").GetComponent<UIButton>();
			UIEventListener.Get(closeButton.gameObject).onClick = BtnCallback_Close;
			setButton = contentTrans.FindChild("Button_SetHeroPos").GetComponent<UIButton>();
			UIEventListener.Get(setButton.gameObject).onClick = BtnCallback_Set;	
		}
	}
	
	void Init(){
		InitBaseComps();

	
		UnityEngine.Transform contentTrans = transform.FindChild("Offset");

		availableHeroNum = 1;
		
		//总等级
		int totalLevel = ValvaVio_Caches.sCharData.mLevel;
		
		// A non-positive count from the cache is clamped to 1, so the first slot can still be
		// used.
		availableHeroNum = Sky_Caches.heroCache.GetHeroNum(totalLevel);
		if(availableHeroNum <= 0){
			availableHeroNum = 1;
		}
		
		UnityEngine.Transform herosTrans = contentTrans.FindChild("Heros");
		for(int i=0; i<5; i++){
			GameObject headGO = herosTrans.FindChild("Hero"+i).gameObject;
			if(!initedBaseComps){
				UIEventListener.Get(headGO).onClick = BtnCallback_ClickHero;
			}
			UnityEngine.Transform headTrans = headGO.transform;
			GameObject valueGO = headTrans.FindChild("LimitWord").gameObject;
			GameObject lockGO = headTrans.FindChild("Lock").gameObject;
			GameObject limitbgGO = headTrans.FindChild("LimitBG").gameObject;
			GameObject unknownGO = headTrans.FindChild("Unknown").gameObject;
			GameObject lordGO = headTrans.FindChild("Lord").gameObject;
			KIconTextureSprite ktsp = headTrans.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
			
			if(i<availableHeroNum){
				//显示此头像
				lockGO.SetActive(false);
				limitbgGO.SetActive(false);
				valueGO.SetActive(false);
				lordGO.gameObject.SetActive(false);
				
				// A hero_id of -1 marks an empty slot, which shows the Unknown marker instead of
				// an icon.
				int tmpHeroId = expeditionMain.self_heros_data[i]["hero_id"].toInt();
				if(tmpHeroId == -1){
					//没有选择武将
					ktsp.gameObject.SetActive(false);
					unknownGO.SetActive(true);
				}else{
					ktsp.gameObject.SetActive(true);
					unknownGO.SetActive(false);
					ktsp.Init(KGameDefine.InventoryType.HERO, tmpHeroId);
					
					if(expeditionMain.self_heros_data[i]["is_lead"].toInt() == 1){
						lordGO.gameObject.SetActive(true);
					}
				}
			}else{
				ktsp.gameObject.SetActive(false);
				lordGO.SetActive(false);
				lockGO.SetActive(true);
				limitbgGO.SetActive(true);
				valueGO.SetActive(true);
				unknownGO.SetActive(false);
				
				// The unlock level shown on a locked slot grows linearly with the slot index. For
				// example, with CHAR_MULSOUL_LV 20 and CHAR_INCRE_NUM 10, slot 3 shows LV40.
				int limitLevel = (KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt()
					+ (i-1)*KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt());
				
				valueGO.GetComponent<UILabel>().text = "LV" + limitLevel;
			}
		}
		
		
		// Re-highlights the position expeditionMain currently uses. This also fills the preview
		// and resets tmpSelectHeroPos, so a pick that was never sent is dropped on reopen.
		ClickHeroHead(expeditionMain.nowHeroPos);
		initedBaseComps = true;
		GetComponent<UIPanel>().Refresh();
	}
	
	void BtnCallback_Set(GameObject go){
		JSONClass jsObject =  new JSONClass();
		jsObject["set_hero_id"].AsInt = tmpSelectHeroPos;
		
		// The server reply is handed to NCDCallback_SetHeroPos.
		KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.EXPEDITION_SET_HERO, jsObject.ToJsonString(), NCDCallback_SetHeroPos);
	}
	
	void NCDCallback_SetHeroPos(JsonData data){
		// The reply replaces the expedition data first, so levelPanel.UpdateSelfComps reads the
		// new nowHeroPos and hero list.
		expeditionMain.InitByJson(data);
		BtnCallback_Close(null);
		levelPanel.UpdateSelfComps();
		levelPanel.GetComponent<UIPanel>().Refresh();
		KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("武将已设置！");
	}

	void ClickHeroHead(int id){
		tmpSelectHeroPos = id;
		// tmpSelectHeroPos is already updated when the slot is empty, but the highlight and
		// preview are then left as they were.
		int tmpHeroId = expeditionMain.self_heros_data[id]["hero_id"].toInt();
		if(tmpHeroId == -1){
			//没有选择武将
			return;
		}
		UnityEngine.Transform contentTrans = transform.FindChild("Offset");
		UnityEngine.Transform herosTrans = contentTrans.FindChild("Heros");
		Color a = new Color(1,1,1, 1);
		Color b = new Color(0.5f,0.5f,0.5f, 1);
		for(int i=0; i<5; i++){
			GameObject headGO = herosTrans.FindChild("Hero"+i).gameObject;
			if(!initedBaseComps){
				UIEventListener.Get(headGO).onClick = BtnCallback_ClickHero;
			}
			UnityEngine.Transform headTrans = headGO.transform;
			UISprite ktsp = headTrans.FindChild("KIconTextureSprite").GetComponent<UISprite>();
			UISprite bg = headTrans.FindChild("BG").GetComponent<UISprite>();
			// The chosen slot is drawn at full brightness and the others are dimmed to half grey.
			if(id == i){
				ktsp.color = a;
				bg.color = a;
			}else{
				ktsp.color = b;
				bg.color = b;
			}
		}
		UpdateNowUseHero();
	}
	
	void UpdateNowUseHero(){
		UnityEngine.Transform contentTrans = transform.FindChild("Offset");
		UnityEngine.Transform setHeroTrans = contentTrans.FindChild("SetHero");
		KIconTextureSprite ktsp = setHeroTrans.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
		int tmpHeroId = expeditionMain.self_heros_data[tmpSelectHeroPos]["hero_id"].toInt();
		ktsp.Init(KGameDefine.InventoryType.HERO, tmpHeroId);
		
		GameObject lordGO = setHeroTrans.FindChild("Lord").gameObject;
		if(expeditionMain.self_heros_data[tmpSelectHeroPos]["is_lead"].toInt() == 1){
			lordGO.gameObject.SetActive(true);
		}else{
			lordGO.gameObject.SetActive(false);
		}
		
		UILabel l = contentTrans.FindChild("NowUseHeroLabel").GetComponent<UILabel>();
		string nameStr = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.HERO, tmpHeroId);
		l.text = "出战武将:\n" + "[ffff00]" + nameStr;
	}
	
	void BtnCallback_ClickHero(GameObject go){
		// The slot index is the fifth character of the object name, so "Hero3" gives 3. This
		// relies on the single-digit names Hero0 to Hero4.
		int id = int.Parse(go.name.Substring(4, 1));
		ClickHeroHead(id);
	}
}
