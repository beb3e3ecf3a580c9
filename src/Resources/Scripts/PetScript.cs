/*
 * Runs the pet window: it loads pet and inventory data from the server when needed, draws the food
 * bowls, the chosen pet's stats and twelve skill slots, and drives four pop-ups for picking a pet,
 * skill details, bowl details and learned-skill results. EnterPet either connects first or
 * switches straight to the pet window status, and InitPet finds the child objects, wires the click
 * handlers, then paints through InitPetProfile and InitFoodGrids from Summer_Cache. Each server
 * action goes through _connectPanel.Connect with a GNID_* method that builds the JSON request and
 * an NCDCallback_* method that writes the reply into the caches and repaints. The request builders
 * read _now_selected_slot, _now_selected_skill and _now_food_id, so these must be set by the
 * matching click handler before Connect is called. Newbie tutorial steps are closed and opened
 * along the way to walk through feed, select and learn.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Derives from ModuleWindowBase, which supplies the _connectPanel and _attributeManager members
/// used throughout but not declared here.
/// </summary>
public class PetScript : ModuleWindowBase {
	/// <summary>
	/// Root of the pet window; every FindChild path in this class starts from it, so renaming a
	/// child in the scene breaks those lookups.
	/// </summary>
	public GameObject _petWindow;
	/// <summary>
	/// Result pop-up filled by InitNewSkillWindow; _newSkillBefore, _newSkillAfter and
	/// _newSkillArrow are its parts, and the before and arrow parts are hidden when a skill fills
	/// an empty slot.
	/// </summary>
	public GameObject _newSkillWindow;
	public GameObject _newSkillBefore;
	public GameObject _newSkillAfter;
	public GameObject _newSkillArrow;

	/// <summary>
	/// Parallel per-bowl arrays sized by PET_FOOD_NUM in InitPet and indexed the same way as
	/// Summer_Cache.petCache.petFood.
	/// </summary>
	GameObject[] _food_grid;
	UISprite[] _food_img;
	GameObject[] _lock_img;
	UILabel[] _food_time;
	/// <summary>
	/// Always twelve entries, bound to the children Skill1 to Skill12 of SkillGrid.
	/// </summary>
	GameObject[] _skill_grid;
	GameObject _pet_select;
	GameObject _skill_info;
	GameObject _food_info;

	GameObject[] _equipGrid;
	/// <summary>
	/// Pets offered in the selection pop-up; a cell's position in it is page index times 12 plus
	/// the cell index on that page.
	/// </summary>
	ArrayList _filteredInven;
	GameObject _cObj;
	/// <summary>
	/// Pages of the selection list cloned from _cObj; InitSelect destroys and rebuilds them each
	/// time the pop-up opens.
	/// </summary>
	ArrayList _select_grids;

	/// <summary>
	/// Feed progress bar whose x scale InitPetProfile sets, with 200 meaning full.
	/// </summary>
	GameObject _pet_feed_bar;

	/// <summary>
	/// Index into _filteredInven of the cell highlighted in the selection pop-up, or -99 when none
	/// is; it is used to un-highlight the previous cell.
	/// </summary>
	int _selectedPetNum = -99;
	/// <summary>
	/// Inventory slot of the highlighted pet, held back until PetSelectOKOnClick copies it into
	/// _now_selected_slot.
	/// </summary>
	int _selectedPetSlotID = -99;
	/// <summary>
	/// Inventory slot of the confirmed pet, sent as pet_at; -99 means no pet is chosen and keeps
	/// red_cross visible.
	/// </summary>
	int _now_selected_slot = -99;
	/// <summary>
	/// Zero-based skill slot from the last skill click, sent as skill_at by GNID_Lock.
	/// </summary>
	int _now_selected_skill = -99;
	/// <summary>
	/// Zero-based index of the bowl whose pop-up is open, or -1 once it is closed.
	/// </summary>
	int _now_food_id = -1;

	/// <summary>
	/// Marker shown over the pet slot while no pet is chosen.
	/// </summary>
	public GameObject red_cross;


	/// <summary>
	/// Opens the pet window, first fetching data when a cache is missing or flagged for reload; on
	/// the network path the window switch happens in NCDCallback_Pet_Get once the reply has
	/// arrived.
	/// </summary>
	public void EnterPet()
	{
		if( IsNeedConnect() )
		{
			_connectPanel.Connect( NetAction.GAME_PET , GNID_Pet_Get , NCDCallback_Pet_Get );
		}
		else
		{
			_attributeManager.ChangeWindowStatus( AttributeManager.WindowStatus.WINDOW_PET );
		}
	}

	/// <summary>
	/// True when either cache is null or has mReloadFlag set; the two null checks come first so the
	/// flag reads below never touch a null cache.
	/// </summary>
	bool IsNeedConnect() {
		bool mResult = false;
		if( Summer_Cache.inventoryData  == null ){
			return true;
		}
		if( Summer_Cache.petCache  == null ){
			return true;
		}
		
		mResult |= Summer_Cache.inventoryData.mReloadFlag;
		mResult |= Summer_Cache.petCache.mReloadFlag;
		
		return mResult;
	}


	/// <summary>
	/// Builds the fetch request with one flag per cache, 1 asking for that data and 0 skipping it;
	/// with inventory cached and the pet cache flagged for reload it sends inven 0 and pet 1.
	/// FeedAll and CdAll reuse this body.
	/// </summary>
	string GNID_Pet_Get() {
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		
		if( Summer_Cache.inventoryData == null || Summer_Cache.inventoryData.mReloadFlag ){
			jsonClass["inven"].AsInt = 1;
		}else{
			jsonClass["inven"].AsInt = 0;
		}
		
		if( Summer_Cache.petCache == null || Summer_Cache.petCache.mReloadFlag ){
			jsonClass["pet"].AsInt = 1;
		}else{
			jsonClass["pet"].AsInt = 0;
		}
		
		return jsonClass.ToJsonString ();
	}

	/// <summary>
	/// Loads the reply into both caches before switching windows, so the pet window paints from
	/// fresh data.
	/// </summary>
	void NCDCallback_Pet_Get(LitJson.JsonData jsonData)
	{
		Summer_Cache.inventoryData.IniteInventoryData( jsonData );
		Summer_Cache.petCache.InitPet( jsonData );
		_attributeManager.ChangeWindowStatus( AttributeManager.WindowStatus.WINDOW_PET );
	}

	/// <summary>
	/// Reply handler for the feed-all and reset-all actions: it reloads the caches and repaints the
	/// bowls and profile in place, without a window change.
	/// </summary>
	void NCDCallback_Pet_Max(LitJson.JsonData jsonData)
	{
		Summer_Cache.inventoryData.IniteInventoryData( jsonData );
		Summer_Cache.petCache.InitPet( jsonData );
		InitFoodGrids ();
		InitPetProfile ();
	}

	/// <summary>
	/// Sets up the pet window each time it opens: it finds child objects, resets the selection,
	/// binds click handlers, then paints. Handlers are assigned with =, so calling this again
	/// replaces them rather than adding duplicates.
	/// </summary>
	public void InitPet()
	{
		((UILabel)_petWindow.transform.FindChild("Others").FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_TEXT_TITLE_PET");
		// The page list and the grid template are created or found only once and kept across
		// openings.
		if( _select_grids == null )
		{
			_select_grids = new ArrayList();
		}
		_petWindow.SetActive( true );
		if( _cObj == null )
		{
			// EquipmentGrid is the template for selection pages; it is hidden so only its clones
			// show.
			_cObj = _petWindow.transform.FindChild("EquipmentGrid").gameObject;
		}
		_cObj.SetActive( false );
		// Each opening starts with no pet chosen, so the profile shows its empty state.
		_now_selected_slot = -99;
		red_cross.SetActive( true );

		_now_food_id = -1;
		// The bowl count comes from game static values, and the four bowl arrays are reallocated
		// to that length each time.
		int food_num = KGameData.sJsObjData_GameStaticValues["PET_FOOD_NUM"].toInt ();
		_food_grid = new GameObject[food_num];
		_food_img = new UISprite[food_num];
		_lock_img = new GameObject[food_num];
		_food_time = new UILabel[food_num];
		
		_skill_grid = new GameObject[12];
		
		GameObject _food_content = _petWindow.transform.FindChild ("Others").FindChild ("RightContent").FindChild ("FoodGrid").gameObject;
		GameObject _skill_content = _petWindow.transform.Find ("Others").FindChild ("SkillContent").FindChild ("SkillGrid").gameObject;
		
		// One pass fills all twelve skill slots and the first food_num bowls; the names Skill1 and
		// Food1 onward matter because the click handlers later parse the number back out of them.
		for (int i=0; i<_skill_grid.Length; ++i) {
			_skill_grid [i] = _skill_content.transform.FindChild ("Skill" + (i + 1)).gameObject;
			if( i < food_num )
			{
				_food_grid[i] = _food_content.transform.FindChild ("Food" + (i + 1)).gameObject;
				_food_img [i] = _food_grid [i].transform.FindChild ("Bowl").GetComponent<UISprite> ();
				_lock_img [i] = _food_grid [i].transform.FindChild ("Lock").gameObject;
				_food_time [i] = _food_grid [i].transform.FindChild ("Label").GetComponent<UILabel> ();
			}
		}
		
		UIEventListener.Get (_petWindow.transform.FindChild ("Others").FindChild ("BG").FindChild ("CloseButton").gameObject).onClick = CloseBtnOnClick;
		UIEventListener.Get (_petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("PetGrid").gameObject).onClick = SelectBtnOnClick;
		UIEventListener.Get (_petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("SelectButton").gameObject).onClick = GotoEquipedHeroUpOnClick;
		_petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("SelectButton").FindChild ("Word").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_COMBINE");
		UIEventListener.Get (_petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("SkillButton").gameObject).onClick = SkillBtnOnClick;
		_petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("SkillButton").FindChild ("Word").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_LEARN");
		
		_petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("FoodInfo").FindChild ("FoodTitle").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_FEED"); 
		_petWindow.transform.FindChild ("Others").FindChild ("SkillContent").FindChild ("HintComps").FindChild ("Label").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_PET_SKILL"); 
		_petWindow.transform.FindChild ("Others").FindChild ("RightContent").FindChild ("HintComps").FindChild ("Label").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_PET_FOOD_SLOT");
		_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("_TalkComps").FindChild("_Talk").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_PET_DIALOG");
		
		
		// The three sub-panels start hidden and are shown only by their click handlers.
		_pet_select = _petWindow.transform.FindChild ("PetSelect").gameObject;
		_pet_select.SetActive (false);
		
		_skill_info = _petWindow.transform.FindChild ("SkillInfo").gameObject;
		_skill_info.SetActive (false);
		
		_food_info = _petWindow.transform.FindChild ("FoodInfo").gameObject;
		_food_info.SetActive (false);
		
		UIEventListener.Get (_newSkillWindow.transform.FindChild ("CloseButton").gameObject).onClick = NewSkillCloseBtnOnClick;
		_newSkillWindow.SetActive (false);
		
		// The bar is looked up once and reused on later openings.
		if (_pet_feed_bar == null) {
			_pet_feed_bar = _petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("FoodInfo").FindChild ("Value").gameObject;
		}
		
		UIEventListener.Get (_petWindow.transform.FindChild ("Others").FindChild ("RightContent").FindChild ("MaxFeedButton").gameObject).onClick = MaxFeedClick;
		UIEventListener.Get (_petWindow.transform.FindChild ("Others").FindChild ("RightContent").FindChild ("MaxCDButton").gameObject).onClick = MaxCDClick;
		
		// Both paint methods read only from Summer_Cache, so the caches must be loaded before
		// InitPet runs.
		InitPetProfile ();
		InitFoodGrids ();
		
		_petWindow.GetComponent<UIPanel> ().Refresh ();
		// Closes the pet-house tutorial step and opens the bowl step anchored on the first bowl,
		// so at least one bowl must exist.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep( KNewbieTeachManager.KNewbieTeach.New_ClickPetHouse );

		string[] content = new string[] {"宠物需要喂养才可以领悟技能，宠物升级等级越高可以领悟的技能个数就越多。",
			"最大喂食可以一键喂食当前空置食盆的最大饱食度，消费的元宝数与当前空置的食盆数相关。"};
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_ClickFood ,content , _food_grid[0] );
	}

	/// <summary>
	/// Paints each bowl from petCache.petFood; it loops over petFood rather than the arrays, so
	/// petFood must not hold more entries than PET_FOOD_NUM. The bowl sprite is chosen by VIP
	/// level: a pet_feed value of 3 gives "bowl_2".
	/// </summary>
	void InitFoodGrids()
	{
		int nowVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int bowl_level = KGameData.sJSData_VipData[nowVipLv]["pet_feed"].toInt() - 1;
		for (int i=0; i<Summer_Cache.petCache.petFood.Length; ++i) {
			// An enabled bowl shows its sprite and hides the lock; a countdown shows only while
			// its cooldown is above zero.
			if( Summer_Cache.petCache.petFood[i].enable ) {
				_food_img[i].gameObject.SetActive( true );
				_food_img [i].spriteName = "bowl_" + bowl_level;
				_lock_img[i].SetActive( false );
				
				if( Summer_Cache.petCache.GetFeedCDTime(i) > 0 )
				{
					_food_time[i].gameObject.SetActive( true );
					PetCountDownScript pcd = _food_time[i].GetComponent<PetCountDownScript>();
					// The countdown target is the bowl's get_time plus its cd_time.
					pcd.Reset( Summer_Cache.petCache.petFood[i].get_time + Summer_Cache.petCache.petFood[i].cd_time );
				}
				else
				{
					_food_time[i].gameObject.SetActive( false );
				}
			} else {
				// A locked bowl shows only the lock image.
				_food_img[i].gameObject.SetActive( false );
				_lock_img[i].SetActive( true );
				_food_time[i].gameObject.SetActive( false );
			}
			
			// Every bowl, locked or not, gets the same handler; FoodIDOnClick tells the cases
			// apart.
			UIEventListener.Get( _food_grid[i] ).onClick = FoodIDOnClick;
		}
	}
	
	/// <summary>
	/// Leaves the pet window and advances the close-pet tutorial step.
	/// </summary>
	void CloseBtnOnClick( GameObject sender )
	{
		_attributeManager.EnterWindow( AttributeManager.WindowStatus.WINDOW_NONE );
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep( KNewbieTeachManager.KNewbieTeach.New_PetClosePet );
	}
	
	/// <summary>
	/// Hides the learned-skill pop-up and moves the tutorial on to pointing at the window's close
	/// button.
	/// </summary>
	void NewSkillCloseBtnOnClick( GameObject sender )
	{
		_newSkillWindow.SetActive( false );
		
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_PetCloseSkillInfo);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_PetClosePet, _petWindow.transform.FindChild ("Others").FindChild ("BG").FindChild ("CloseButton").gameObject);
	}
	
	/// <summary>
	/// Shows the selection pop-up and rebuilds its list from the current inventory.
	/// </summary>
	void SelectBtnOnClick( GameObject sender )
	{
		_pet_select.SetActive( true );
		InitSelect();
	}
	
	/// <summary>
	/// Sends the current pet's slot to the forge hero-up screen; nothing happens when
	/// GetNowInvenData finds no entry.
	/// </summary>
	void GotoEquipedHeroUpOnClick( GameObject sender )
	{
		InventoryBase anInvenData = GetNowInvenData();
		if( anInvenData != null )
		{
			_attributeManager.EnterForgeWindow( ForgeScript.SubType.FORGE_HERO_UP , anInvenData.slot_id );
		}
	}

	/// <summary>
	/// Fills every empty bowl at once, gated by VIP. When the current level's max_feed is below 1,
	/// it scans VIP levels from 0 for the first with max_feed above 0 and offers a top-up;
	/// perfectLv stays 0 if none has it. Otherwise it counts enabled bowls off cooldown and asks
	/// for confirmation: with 3 such bowls and a MAX_FEED_COST of 20, the dialog quotes 60. With no
	/// empty bowl it shows nothing.
	/// </summary>
	void MaxFeedClick( GameObject sender )
	{
		int nowVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int unlock = KGameData.sJSData_VipData[nowVipLv]["max_feed"].toInt ();
		if (unlock < 1) {
			int perfectLv = 0;
			for( int i = 0 ; i < KGameData.sJSData_VipData.Count ; ++ i ){
				if( KGameData.sJSData_VipData[i]["max_feed"].toInt() > 0 ){
					perfectLv = i;
					break;
				}
			}

			_connectPanel.messageDialog.ShowLackVip( KGameDefine.LABEL_COLOR_GOLD + "VIP" + perfectLv + "[-]才可以使用此功能，是否前往充值?" );
		} else {
			int emptyNum = 0;
			for( int i = 0 ; i < Summer_Cache.petCache.petFood.Length ; ++ i ){
				if( Summer_Cache.petCache.petFood[i].enable && Summer_Cache.petCache.GetFeedCDTime(i) <= 0 ){
					emptyNum ++;
				}
			}

			if( emptyNum > 0 )
			{
				// Each filled bowl is counted at the top food level, PET_FOOD_LV5.
				int totalFood = emptyNum * KGameData.sJsObjData_GameStaticValues["PET_FOOD_LV5"].toInt();
				int cost = emptyNum * KGameData.sJsObjData_GameStaticValues["MAX_FEED_COST"].toInt();
			
				_connectPanel.messageDialog.Show( "一次性喂食" + emptyNum + "个食槽(获得" + totalFood + "饱食度)将花费"+KGameDefine.LABEL_COLOR_GOLD + cost + KGameDefine.GOLD_NAME + "[-]是否使用?",FeedAll,CloseAll);
			}
		}
	}
	
	/// <summary>
	/// Confirm action of the feed-all dialog; the request reuses GNID_Pet_Get's body so the reply
	/// can refresh the caches.
	/// </summary>
	void FeedAll()
	{
		_connectPanel.Connect( NetAction.GAME_PET_FEED_ALL , GNID_Pet_Get , NCDCallback_Pet_Max );
	}
	
	/// <summary>
	/// Cancel action shared by both bulk dialogs; it does nothing.
	/// </summary>
	void CloseAll()
	{
		
	}

	/// <summary>
	/// Mirror of MaxFeedClick for clearing cooldowns: it uses the max_cd VIP column and counts
	/// enabled bowls whose cooldown is still above zero, pricing each at MAX_CD_COST.
	/// </summary>
	void MaxCDClick( GameObject sender )
	{
		int nowVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int unlock = KGameData.sJSData_VipData[nowVipLv]["max_cd"].toInt ();
		if (unlock < 1) {
			int perfectLv = 0;
			for( int i = 0 ; i < KGameData.sJSData_VipData.Count ; ++ i ){
				if( KGameData.sJSData_VipData[i]["max_cd"].toInt() > 0 ){
					perfectLv = i;
					break;
				}
			}
			
			_connectPanel.messageDialog.ShowLackVip( KGameDefine.LABEL_COLOR_GOLD + "VIP" + perfectLv + "[-]才可以使用此功能，是否前往充值?" );
		} else {
			int totalCdNum = 0;
			for( int i = 0 ; i < Summer_Cache.petCache.petFood.Length ; ++ i ){
				if( Summer_Cache.petCache.petFood[i].enable && Summer_Cache.petCache.GetFeedCDTime(i) > 0 ){
					totalCdNum ++;
				}
			}
			
			if( totalCdNum > 0 )
			{								
				int cost = totalCdNum * KGameData.sJsObjData_GameStaticValues["MAX_CD_COST"].toInt();
				
				_connectPanel.messageDialog.Show( "一次性重置" + totalCdNum + "个食槽,将花费"+KGameDefine.LABEL_COLOR_GOLD + cost + KGameDefine.GOLD_NAME + "[-]是否使用?",CdAll,CloseAll);
			}
		}
	}
	
	/// <summary>
	/// Confirm action of the reset-all dialog; it goes through the same fetch body and reply
	/// handler as FeedAll.
	/// </summary>
	void CdAll()
	{
		_connectPanel.Connect( NetAction.GAME_PET_CD_ALL , GNID_Pet_Get , NCDCallback_Pet_Max );
	}
	
	/// <summary>
	/// Asks the server to roll a new skill for the chosen pet. A pet must be chosen and the stored
	/// food experience must reach the pet's learn degree; otherwise a notice is shown and no
	/// request is sent.
	/// </summary>
	void SkillBtnOnClick( GameObject sender )
	{
		InventoryBase anInvenData = GetNowInvenData();
		if ((anInvenData == null) || (anInvenData.type != KGameDefine.InventoryType.PET)) {
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText( "S_PET_NO_SELECT") );
			return;
		}
		InventoryPet pet = new InventoryPet (anInvenData);
		if (Summer_Cache.petCache.foodExp < pet.GetLearnDegree ()) {
			_connectPanel.mSimpleMessageDialog.SimpleShow (KMulLanguage.sGetText ("S_PET_NO_FEED"));
			return;
		}

		_connectPanel.Connect (NetAction.GAME_PET_SKILL_REFRESH, GNID_Pet_Skill_Refresh, NCDCallback_Pet_Skill_Refresh);
	}

	/// <summary>
	/// The request carries only the chosen pet's inventory slot.
	/// </summary>
	string GNID_Pet_Skill_Refresh ()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass["pet_at"].AsInt = _now_selected_slot;

		return jsonClass.ToJsonString();
	}
	
	/// <summary>
	/// Applies the unlock reply to inventory and, when update_hero is present, to hero battle data,
	/// then closes the skill pop-up and repaints.
	/// </summary>
	void NCDCallback_Pet_Skill_Unlock( LitJson.JsonData jsonData )
	{
		int now_slot = jsonData["update_inven"][0]["slot_num"].toInt();
		Summer_Cache.inventoryData.UpdateInventoryData( jsonData );
		if( jsonData.Contains( "update_hero" ) )
		{
			Sky_Caches.heroCache.ChangeBattleData( jsonData["update_hero"] );
		}
		
		_skill_info.SetActive( false );
		InitPetProfile();
	}
	
	/// <summary>
	/// Handles a skill roll. The slot's old data is read before UpdateInventoryData overwrites it;
	/// reversing these steps would make InitNewSkillWindow compare the new data with itself and
	/// show nothing.
	/// </summary>
	void NCDCallback_Pet_Skill_Refresh( LitJson.JsonData jsonData )
	{
		int now_slot = jsonData["update_inven"][0]["slot_num"].toInt();
		string new_skill_data = jsonData["update_inven"][0]["data"].toString();
		
		string old_skill_data = Summer_Cache.inventoryData.GetSlotAt( now_slot ).data ;
		
		InitNewSkillWindow( old_skill_data , new_skill_data );
		
		Summer_Cache.inventoryData.UpdateInventoryData( jsonData );
		if( jsonData.Contains( "update_hero" ) )
		{
			Sky_Caches.heroCache.ChangeBattleData( jsonData["update_hero"] );
		}
		// reduce_num is taken off item 17, the same item whose count InitPetProfile shows as the
		// lock stock.
		if(jsonData.Contains("reduce_num"))
		{
			int num = jsonData["reduce_num"].toInt();
			Summer_Cache.inventoryData.ReduceItem( 17 , num );
		}
		// foodExp replaces the cached value only when the reply has it, and the repaint below
		// shows the new value.
		if(jsonData.Contains("foodExp"))
		{
			Summer_Cache.petCache.foodExp = jsonData["foodExp"].toInt();
		}
		
		_skill_info.SetActive( false );
		InitPetProfile();	

		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_PetClickLearn);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_PetCloseSkillInfo, _newSkillWindow.transform.FindChild ("CloseButton").gameObject);
	}

	/// <summary>
	/// Rebuilds the selection pop-up: it clears the previous pick and preview, fetches pet entries,
	/// destroys the old pages and clones ceil(count / 12) new ones, with at least one.
	/// </summary>
	void InitSelect()
	{
		_selectedPetNum = -99;
		_selectedPetSlotID = -99;
		
		GameObject closeBtn = _pet_select.transform.FindChild("StretchPart").FindChild("BG").FindChild("CloseButton").gameObject ;
		UIEventListener.Get( closeBtn ).onClick = SelectCloseOnClick ;
		
		GameObject showBtn = _pet_select.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("OperateBtns").FindChild("ShowBtn").gameObject;
		(showBtn.transform.FindChild("Word").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_CONFIRM");
		UIEventListener.Get(showBtn).onClick = PetSelectOKOnClick;
		
		(_pet_select.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("Label").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_PET_SELECT");
		
		GameObject infoLabel = _pet_select.transform.FindChild("SelectedDragInfo").FindChild("Content").FindChild("InfoLabel").gameObject;
		
		GameObject selectedData = _pet_select.transform.FindChild("StretchPart").FindChild("SelectedData").FindChild("EquipedItemData").gameObject;
		
		// nameLabel ;
		UILabel nameLabel = selectedData.transform.FindChild("NameLabel").GetComponent<UILabel>();
		nameLabel.text = string.Empty ;

		// InventoryGrid;
		InventoryGrid inventoryGrid = selectedData.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		inventoryGrid.SetInventoryData( KGameDefine.InventoryType.NONE , 0 );
		inventoryGrid.SetSelected( false );
		
		
		infoLabel.GetComponent<UILabel>().text = string.Empty ;
		
		// The filtered pet list is fetched each time the pop-up opens, so it reflects the latest
		// inventory.
		_filteredInven = Summer_Cache.inventoryData.GetFilteredInventory( KGameDefine.InventoryType.PET
		                                                                 ,  KGameDefine.EquipKindEN.ACCESSORY
		                                                                 ,  true
		                                                                 );	

		for( int i = 0 ; i < _select_grids.Count ; ++i )
		{
			GameObject obj = (GameObject)_select_grids[i] ;
			// Unparenting before Destroy matters because Unity destroys objects only at the end of
			// the frame, and the UIGrid reposition below would otherwise still lay out the old
			// pages.
			obj.transform.parent = null ;
			UnityEngine.Object.Destroy( obj );
		}
		_select_grids.Clear( );


		// Rounds up to whole pages of 12: 13 pets give (13 + 11) / 12 = 2 pages, and 0 pets give
		// 0, raised to 1 empty page.
		int Grid_Num = (_filteredInven.Count + 12 - 1) / 12 ;
		if( Grid_Num <= 0 )
			Grid_Num = 1 ;

		int idx = 0 ;
		for( int i = 0 ; i < Grid_Num ; i++)
		{
			GameObject Grids ;
			Grids = (GameObject)UnityEngine.Object.Instantiate( _cObj );
			Grids.SetActive( true );
			Grids.name = "EquipmentGrid" + (i+1) ;
			Grids.transform.parent = _pet_select.transform.FindChild("EquipContent").FindChild("Grids");
			Grids.transform.localScale = Vector3.one;
			// The negative z places cloned pages in front within the list.
			Grids.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
			
			_select_grids.Add( Grids );
			
			// idx counts cells across all pages; cells at or beyond the list length are set to an
			// empty NONE entry. The list index i * ig.Length + j equals idx when every page has
			// the same number of cells, so the first cell of page 2 reads entry 12.
			InventoryGrid[] ig = Grids.GetComponentsInChildren<InventoryGrid>();
			for( int j = 0 ; j < ig.Length ; ++j )
			{
				ig[j].SetSelected( false );
				UIEventListener.Get( ig[j].gameObject ).onClick = EquipGridOnClick ;
				if( idx < _filteredInven.Count )
				{
					InventoryBase temp = (InventoryBase)_filteredInven[ i * ig.Length + j ];
					ig[j].SetInventoryDataWithEquip( temp.slot_id );
				}
				else
				{
					ig[j].SetInventoryData( KGameDefine.InventoryType.NONE , 0 );
				}
				idx ++ ;
			}
		}
		// Lays out the new pages and scrolls the list back to its start.
		_pet_select.transform.FindChild("EquipContent").FindChild("Grids").GetComponent<UIGrid>().repositionNow = true ;
		_pet_select.transform.FindChild("EquipContent").GetComponent<UIDraggablePanel>().ResetPosition();

		// During the select tutorial, highlights the first page's cell for list entry 0 when that
		// entry is a pet. Each path through the loop breaks on its first pass, so only entry 0 is
		// tested and idx1 can only be 1.
		if (KNewbieTeachManager.sCheckForTeach (KNewbieTeachManager.KNewbieTeach.New_PetClickSelect)) {
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep( KNewbieTeachManager.KNewbieTeach.New_PetClickSelect );
			int idx1 = -1;
			bool hasFound = false;
			
			for( int i = 0 ; i < _filteredInven.Count ; ++i )
			{
				InventoryBase temp = (InventoryBase)_filteredInven[i];
				InventoryPet pet = new InventoryPet (temp);
				
				if( temp.type != KGameDefine.InventoryType.PET ){
					break;
				}
				
				if( i >= 9 ){
					break;
				}
				
				hasFound = true;
				idx1 = i + 1;
				break;
			}
			
			if (hasFound) {
				_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_PetSelectPet, ((GameObject)_select_grids [0]).transform.FindChild ("InventoryGrid" + idx1).gameObject);
			}
		}
	}
	
	void SelectCloseOnClick( GameObject sender )
	{
		_pet_select.SetActive( false );
	}

	/// <summary>
	/// Previews a clicked pet and highlights it without confirming. Outside the tutorial the index
	/// comes from the object names: InventoryGrid5 under EquipmentGrid2 gives cell 4 on page 1, so
	/// idx = 1 * 12 + 4 = 16. During the tutorial it is entry 0. Clicks on empty cells beyond the
	/// list are ignored.
	/// </summary>
	void EquipGridOnClick( GameObject sender )
	{
		int idx = -1;
		if (KNewbieTeachManager.sCheckForTeach (KNewbieTeachManager.KNewbieTeach.New_PetSelectPet)) {
			for( int i = 0 ; i < _filteredInven.Count ; ++i )
			{
				InventoryBase temp = (InventoryBase)_filteredInven[i];
				InventoryPet pet = new InventoryPet (temp);
				
				if( temp.type != KGameDefine.InventoryType.PET ){
					break;
				}
				
				if( i >= 9 ){
					break;
				}

				idx = i;
				break;
			}
		} else {
			int grid_id = int.Parse (sender.name.Substring ("InventoryGrid".Length)) - 1;
			int grid_grid_id = int.Parse (sender.transform.parent.name.Substring ("EquipmentGrid".Length)) - 1;
			
			idx = grid_grid_id * 12 + grid_id;
		}

		if (idx >= _filteredInven.Count) {
			return;
		}

		InventoryBase invenData = (InventoryBase)_filteredInven [idx];
		int slot_id = invenData.slot_id;

		GameObject infoLabel = _pet_select.transform.Find ("SelectedDragInfo").Find ("Content").Find ("InfoLabel").gameObject;

		GameObject selectedData = _pet_select.transform.Find ("StretchPart").FindChild ("SelectedData").Find ("EquipedItemData").gameObject;

		// nameLabel ;
		string name = Summer_Cache.inventoryData.GetInvenName (slot_id);
		UILabel nameLabel = selectedData.transform.Find ("NameLabel").GetComponent<UILabel> ();
		nameLabel.text = name;
		
		// InventoryGrid;
		KGameDefine.InventoryType invenType = invenData.type;
		int invenID = invenData.id;
		InventoryGrid inventoryGrid = selectedData.transform.Find ("InventoryGrid").GetComponent<InventoryGrid> ();
		inventoryGrid.SetInventoryData (invenType, invenID);
		inventoryGrid.SetSelected (true);

		string desc = Summer_Cache.inventoryData.GetInvenDesc (slot_id);
		infoLabel.GetComponent<UILabel> ().text = desc;

		// Reverses the index math to find the previous cell: 16 maps to EquipmentGrid2 and
		// InventoryGrid5, which is un-highlighted.
		if (_selectedPetNum != -99) {
			int old_grid_grid_id = _selectedPetNum / 12 + 1;
			int old_id = _selectedPetNum % 12 + 1;
			GameObject tempObj = _pet_select.transform.Find ("EquipContent").Find ("Grids").Find ("EquipmentGrid" + old_grid_grid_id).Find ("InventoryGrid" + old_id).gameObject;
			tempObj.GetComponent<InventoryGrid> ().SetSelected (false);
		}

		// Nothing is sent here; the choice takes effect only when PetSelectOKOnClick copies the
		// slot.
		_selectedPetNum = idx;
		_selectedPetSlotID = slot_id;

		sender.GetComponent<InventoryGrid> ().SetSelected (true);

		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep (KNewbieTeachManager.KNewbieTeach.New_PetSelectPet);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach( KNewbieTeachManager.KNewbieTeach.New_PetConfirmPet, _pet_select.transform.FindChild ("StretchPart").FindChild ("FilteredEquipment").FindChild ("OperateBtns").FindChild ("ShowBtn").gameObject );
	}
	
	/// <summary>
	/// Commits the previewed slot as the chosen pet; confirming with nothing previewed sets it to
	/// -99, which paints the empty state.
	/// </summary>
	void PetSelectOKOnClick( GameObject sender )
	{
		_now_selected_slot = _selectedPetSlotID ;
		_pet_select.SetActive( false );
		InitPetProfile();
		
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep( KNewbieTeachManager.KNewbieTeach.New_PetConfirmPet );
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_PetClickLearn, _petWindow.transform.FindChild ("Others").FindChild ("PetInfo").FindChild ("SkillButton").gameObject);
	}
	
	/// <summary>
	/// Repaints the pet panel from the caches: the food experience total, then either the chosen
	/// pet's data, skill slots and feed bar, or an empty state when no pet entry is found. The
	/// count of item 17 is drawn in both cases.
	/// </summary>
	void InitPetProfile()
	{
		UILabel foodExpNum = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("FoodInfo").FindChild("Word").GetComponent<UILabel>();
		foodExpNum.text = "" + Summer_Cache.petCache.foodExp ;
		
		// Both branches depend on GetNowInvenData and on the entry's type being PET.
		InventoryBase invenData = GetNowInvenData();
		if( invenData != null && invenData.type == KGameDefine.InventoryType.PET)
		{
			InventoryPet currentPet = new InventoryPet( invenData );			

			InventoryGrid invenGrid = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetGrid").GetComponent<InventoryGrid>();
			
			invenGrid.SetInventoryData( _now_selected_slot );

			if( _now_selected_slot == -99 ){
				red_cross.SetActive( true );
			}else{
				red_cross.SetActive( false );
			}
			
			UILabel needFeed = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("FoodInfo").FindChild("CostWord").GetComponent<UILabel>();
			needFeed.text = "" + currentPet.GetLearnDegree () ;
			
			UILabel needFeedTitle = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("FoodInfo").FindChild("CostTitle").GetComponent<UILabel>();
			needFeedTitle.text = KMulLanguage.sGetText("S_NEED_EXP");
			
			string fullLevelString = currentPet.GetLevelData();
			string[] arrLevelString = fullLevelString.Split('\n');
			if( arrLevelString.Length > 5 ){
				string levelNow = string.Empty;
				string levelAdd = KGameDefine.BLUE_WORD + string.Empty;
				for (int i=0; i<arrLevelString.Length; ++i) {
					if( i > 4 ){
						levelAdd += arrLevelString[i];
						if( i != 4 ){
							levelAdd += "\n";
						}
					}else{
						levelNow += arrLevelString[i];
						if( i != arrLevelString.Length - 1 ){
							levelNow += "\n";
						}
					}
				}

				_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetData").FindChild("PetValue").GetComponent<UILabel>().text = levelNow ;
				_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetData").FindChild("PetValueAdd").GetComponent<UILabel>().text = levelAdd ;
			}else{
				_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetData").FindChild("PetValue").GetComponent<UILabel>().text = currentPet.GetLevelData() ;
				_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetData").FindChild("PetValueAdd").GetComponent<UILabel>().text = string.Empty;
			}


			// Each of the 12 slots falls into one of three states: learned (within skill_data),
			// not yet open but reachable (below getMaxSkillSlot), or hidden. In skill_data, entry
			// [i][0] is the skill id with a negative value meaning empty, and [i][1] above 0 marks
			// the skill locked.
			for( int i = 0; i<_skill_grid.Length; ++i )
			{
				_skill_grid[i].transform.FindChild("SkillLock").GetComponent<UISprite>().alpha = 0 ;
				
				if( i < currentPet.skill_data.Length )
				{
					_skill_grid[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0 ;
					
					_skill_grid[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 0 ;
					_skill_grid[i].transform.FindChild("LimitLevel").GetComponent<UILabel>().text = string.Empty;
					
					UISprite skillImg = _skill_grid[i].transform.FindChild("SkillImg").GetComponent<UISprite>() ;
					int pet_skill = currentPet.skill_data[i][0] ;
					if( pet_skill >= 0 )
					{
						_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().alpha = 1 ;
						skillImg.alpha = 1 ;
						int animal_id = KGameData.sJSData_PetSkillData[pet_skill]["animal_id"].toInt();
						int rare_id = KGameData.sJSData_PetSkillData[ pet_skill ]["rare"].toInt() ;
						
						int term_type_id = KGameData.sJSData_PetSkillData[ pet_skill ]["skill_type"].toInt() ;
						// Icon choice: a non-negative animal_id gives "pet_skill_" plus that id, a
						// skill_type of -100 gives "FIGHT", and any other type is named after its
						// EquipWordEN enum value.
						if( animal_id >= 0 )
						{
							skillImg.spriteName = "pet_skill_" + animal_id ;
						}
						
						else if( term_type_id == -100 )
						{
							skillImg.spriteName = "FIGHT" ;
						}
						
						else
						{
							skillImg.spriteName = ((KGameDefine.EquipWordEN)term_type_id).ToString();
						}
						
						// Rarity 0 and 1 get their own backgrounds, and any other value gets
						// def_bg.
						if( rare_id == 0 )
						{
							_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "asst_bg" ;
						}
						else if( rare_id == 1 )
						{
							_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "spc_bg" ;
						}
						else
						{
							_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "def_bg" ;
						}
						
						
						if( currentPet.skill_data[i][1] > 0 )
						{
							_skill_grid[i].transform.FindChild("SkillLock").GetComponent<UISprite>().alpha = 1 ;
						}
					}
					else
					{
						skillImg.alpha = 0 ;
						_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().alpha = 1;
						_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "asst_bg" ;
					}
				}
				else if( i < currentPet.getMaxSkillSlot() )
				{
					_skill_grid[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 1 ;
					_skill_grid[i].transform.FindChild("SkillImg").GetComponent<UISprite>().alpha = 0 ;
					_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().alpha = 1 ;
					_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "asst_bg" ;
					_skill_grid[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 0.7f;

					// Finds the level at which this slot opens, using the growth table for the
					// pet's rarity; a rarity outside 0 to 2 keeps the low_skill table. For slot
					// index 3 at level 10, if skill_num first exceeds 3 at level 15 the label
					// reads LV15; if no level up to the maximum does, it reads LV0.
					int limit_level = 0;
					LitJson.JsonData skill_limit_data = KGameData.sJsData_PetGrowthData["low_skill"];
					switch( currentPet.rare ){
					case 0:
						skill_limit_data = KGameData.sJsData_PetGrowthData["low_skill"] ;
						break;
					case 1:
						skill_limit_data = KGameData.sJsData_PetGrowthData["mid_skill"] ;
						break;
					case 2:
						skill_limit_data = KGameData.sJsData_PetGrowthData["high_skill"] ;
						break;		
					}

					for( int j = currentPet.level ; j <= currentPet.getMaxLevel() ; ++j ){
						if( skill_limit_data[j]["skill_num"].toInt() > i ){
							limit_level = j;
							break;
						}
					}

					_skill_grid[i].transform.FindChild("LimitLevel").GetComponent<UILabel>().text = "LV" + limit_level;
				}
				else
				{
					_skill_grid[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0 ;
					_skill_grid[i].transform.FindChild("SkillImg").GetComponent<UISprite>().alpha = 0 ;
					_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().alpha = 0 ;
					_skill_grid[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 0 ;
					_skill_grid[i].transform.FindChild("LimitLevel").GetComponent<UILabel>().text = string.Empty;
				}

				// All twelve slots get the handler; SkillContentOnClick ignores slots with no
				// learned skill.
				UIEventListener.Get( _skill_grid[i] ).onClick = SkillContentOnClick;
			}

			// Bar width is feed degree over learn degree scaled to 200 and capped there: a feed of
			// 30 against a learn degree of 60 gives 100, half the bar.
			_pet_feed_bar.GetComponent<UISprite>().alpha = 1;
			float p = currentPet.getFeedDegree () * 200.0f / currentPet.GetLearnDegree () ;
			if( p > 200.0f ){
				p = 200.0f;
			}

			Vector3 scale = new Vector3( p , _pet_feed_bar.transform.localScale.y , _pet_feed_bar.transform.localScale.z );
			_pet_feed_bar.transform.localScale = scale ;
			_petWindow.transform.FindChild("Others").FindChild("SkillContent").FindChild("LockCost").FindChild("LockNum").GetComponent<UILabel>().text = KMulLanguage.sGetText("M_COST_LOCK" , new object[]{ currentPet.getTotalLockNum() } );
		}
		else
		{
			// No pet entry: the pet slot, cost labels, skill slots, bar and stat texts are
			// cleared, and the lock cost shows 0.
			InventoryGrid invenGrid = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetGrid").GetComponent<InventoryGrid>();
			red_cross.SetActive( true );
			invenGrid.SetInventoryData( KGameDefine.InventoryType.NONE , 0 );
			
			UILabel needFeed = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("FoodInfo").FindChild("CostWord").GetComponent<UILabel>();
			needFeed.text = string.Empty;		
			UILabel needFeedTitle = _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("FoodInfo").FindChild("CostTitle").GetComponent<UILabel>();
			needFeedTitle.text = string.Empty;
			
			for (int i=0; i<_skill_grid.Length; ++i) {
				_skill_grid[i].transform.FindChild("SkillLock").GetComponent<UISprite>().alpha = 0 ;
				_skill_grid[i].transform.FindChild("BG").GetComponent<UISprite>().alpha = 0;
				_skill_grid[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
				_skill_grid[i].transform.FindChild("SkillImg").GetComponent<UISprite>().alpha = 0;
				_skill_grid[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 0 ;
				_skill_grid[i].transform.FindChild("LimitLevel").GetComponent<UILabel>().text = string.Empty;
			}

			_pet_feed_bar.GetComponent<UISprite>().alpha = 0;
			_petWindow.transform.FindChild("Others").FindChild("SkillContent").FindChild("LockCost").FindChild("LockNum").GetComponent<UILabel>().text = KMulLanguage.sGetText("M_COST_LOCK" , new object[]{ 0 } );
			
			_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetData").FindChild("PetValue").GetComponent<UILabel>().text = string.Empty ;
			_petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetData").FindChild("PetValueAdd").GetComponent<UILabel>().text = string.Empty;
		}
		
		// Item 17's stock is shown whether or not a pet is chosen.
		int lock_num = Summer_Cache.inventoryData.GetItemNum(17);
		
		_petWindow.transform.FindChild("Others").FindChild("SkillContent").FindChild("LockNum").GetComponent<UILabel>().text = string.Empty + lock_num;
		
		_petWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// "Skill3" gives slot 2; the info pop-up opens only for a chosen pet whose slot holds a skill
	/// id of 0 or more.
	/// </summary>
	void SkillContentOnClick( GameObject sender )
	{
		int grid_id = int.Parse (sender.name.Substring ("Skill".Length)) - 1;
		_now_selected_skill = grid_id ;
		
		InventoryBase invenData = GetNowInvenData();
		if( invenData != null && invenData.type == KGameDefine.InventoryType.PET)
		{
			InventoryPet pet = new InventoryPet( invenData );
			if( pet.skill_data.Length > grid_id && pet.skill_data[grid_id][0] >= 0 )
			{
				_skill_info.SetActive( true );
				InitSkillInfo( pet , grid_id );
			}
		}
	}
	
	/// <summary>
	/// Fills the skill pop-up; the lock button switches between unlock and lock depending on
	/// skill_data[grid_id][1], and only the lock side shows the item cost from getLockItemNum.
	/// </summary>
	void InitSkillInfo( InventoryPet pet , int grid_id )
	{
		string pet_skill_name = KMulLanguage.sGetPetSkillName( pet.skill_data[grid_id][0] );
		_skill_info.transform.FindChild("NameLabel").GetComponent<UILabel>().text = pet_skill_name ;
		int pet_skill = pet.skill_data[grid_id][0] ;
		
		SkillGrid skillGrid = _skill_info.transform.FindChild("SkillBox").GetComponent<SkillGrid>() ;
		skillGrid.SetPetSkill( pet_skill );
		
		
		UILabel skillInfo = _skill_info.transform.FindChild("InfoLabel").GetComponent<UILabel>() ;
		SKSkillPet lSkill = SKSkillPet.CreateSkill (pet_skill);
		
		skillInfo.text = lSkill.GetSkillDesc ();
		UIEventListener.Get (_skill_info.transform.FindChild ("CloseButton").gameObject).onClick = SkillInfoCloseOnClick;
		
		GameObject lockBtnTemp = _skill_info.transform.FindChild("LockButton").gameObject;
		
		if( pet.skill_data[grid_id][1] > 0 )
		{
			(lockBtnTemp.transform.FindChild("Word").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_UNLOCK") ;
			UIEventListener.Get(lockBtnTemp).onClick = SkillUnlockOnClick ;
			_skill_info.transform.FindChild("LockImg").GetComponent<UISprite>().alpha = 0 ;
			_skill_info.transform.FindChild("LockBG").GetComponent<UISprite>().alpha = 0 ;
			_skill_info.transform.FindChild("LockNum").GetComponent<UILabel>().text = string.Empty;
			_skill_info.transform.FindChild("LockLabel").GetComponent<UILabel>().text = string.Empty;
		}
		else
		{
			(lockBtnTemp.transform.FindChild("Word").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_LOCK") ;
			UIEventListener.Get(lockBtnTemp).onClick = SkillLockOnClick ;
			_skill_info.transform.FindChild("LockImg").GetComponent<UISprite>().alpha = 1 ;
			_skill_info.transform.FindChild("LockBG").GetComponent<UISprite>().alpha = 1 ;
			UILabel lockNum = _skill_info.transform.FindChild("LockNum").GetComponent<UILabel>();
			lockNum.text = pet.getLockItemNum() + string.Empty;
			_skill_info.transform.FindChild("LockLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PET_COST");
		}
	}
	
	void SkillInfoCloseOnClick( GameObject sender )
	{
		_skill_info.SetActive( false );
	}
	
	/// <summary>
	/// Lock reply handler: it applies the inventory update, closes the skill pop-up and repaints.
	/// </summary>
	void NCDCallback_Pet_Skill_Lock( LitJson.JsonData jsonData )
	{
		Summer_Cache.inventoryData.UpdateInventoryData( jsonData );
		
		_skill_info.SetActive( false );
		InitPetProfile();
	}
	
	/// <summary>
	/// Lock and unlock both send GNID_Lock's body, so _now_selected_slot and _now_selected_skill
	/// must already be set by the pet confirm and the skill click.
	/// </summary>
	void SkillLockOnClick( GameObject sender )
	{
		_connectPanel.Connect( NetAction.GAME_PET_SKILL_LOCK , GNID_Lock , NCDCallback_Pet_Skill_Lock );
	}
	
	void SkillUnlockOnClick( GameObject sender )
	{
		_connectPanel.Connect( NetAction.GAME_PET_SKILL_UNLOCK , GNID_Lock , NCDCallback_Pet_Skill_Unlock );
	}
	
	string GNID_Lock()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass["pet_at"].AsInt = _now_selected_slot;
		jsonClass["skill_at"].AsInt = _now_selected_skill;
		
		return jsonClass.ToJsonString ();
	}
	
	/// <summary>
	/// A negative slot is passed to GetEquipedAt, including the -99 no-selection value; a slot of 0
	/// or more indexes inventoryList directly.
	/// </summary>
	InventoryBase GetNowInvenData()
	{
		if (_now_selected_slot < 0) {
			return Summer_Cache.inventoryData.GetEquipedAt(_now_selected_slot);
		} else {	
			return Summer_Cache.inventoryData.inventoryList[_now_selected_slot];
		}
	}

	/// <summary>
	/// Routes a bowl click. "Food3" gives bowl 2. An enabled bowl off cooldown opens the bowl
	/// pop-up; one still cooling down offers a paid reset at PET_FOOD_CDCOST; a locked bowl is
	/// either VIP-gated or offered for purchase.
	/// </summary>
	void FoodIDOnClick( GameObject sender )
	{
		_now_food_id = int.Parse (sender.name.Substring ("Food".Length)) - 1;
		if (Summer_Cache.petCache.petFood [_now_food_id].enable) {
			if( Summer_Cache.petCache.GetFeedCDTime( _now_food_id ) <= 0 )
			{
				_food_info.SetActive (true);
				FoodInfoInit ();
			}
			else
			{
				_connectPanel.messageDialog.Show( KMulLanguage.sGetText("M_RESET_CD" , new object[]{ KGameData.sJsObjData_GameStaticValues["PET_FOOD_CDCOST"].toInt() }) , ResetCDProc , NullProc );
			}
		} else {
			int nowVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
			// food_num is how many bowls the current VIP level allows. If it is 4, clicking Food5
			// (index 4) asks for a higher VIP, found by scanning upward from the current level for
			// the first one allowing more bowls; perfectLv stays 0 if none does.
			int foodUnlockBarrier = KGameData.sJSData_VipData [nowVipLv] ["food_num"].toInt ();
			if( _now_food_id >= foodUnlockBarrier )
			{
				int perfectLv = 0;
				for( int i = nowVipLv ; i < KGameData.sJSData_VipData.Count ; ++ i ){
					if( KGameData.sJSData_VipData[i]["food_num"].toInt() > foodUnlockBarrier ){
						perfectLv = i;
						break;
					}
				}
				_connectPanel.messageDialog.ShowLackVip( "新开启喂食槽必须达到" + KGameDefine.LABEL_COLOR_GOLD +"VIP"+perfectLv + ",是否前往充值?");
				return;
			}
			
			_connectPanel.messageDialog.Show( KMulLanguage.sGetText("M_PET_BUY_SLOT" , new object[]{ GetFoodSlotAddCost() })
			                                 ,  AddOkProc 
			                                 ,  NullProc 
			                                 );
		}
	}
	
	/// <summary>
	/// Checks gold on the client before sending the buy request; its body comes from
	/// AttributeScript.GNID_Get.
	/// </summary>
	void AddOkProc()
	{
		if( ValvaVio_Caches.sCharData.mGold >= GetFoodSlotAddCost() )
		{
			_connectPanel.Connect( NetAction.GAME_PET_FOOD_ADD, AttributeScript.GNID_Get , NCDCallback_Food_Add );
		}
		else
		{
			_connectPanel.messageDialog.ShowLackGold() ;
		}
	}
	
	/// <summary>
	/// Same client-side gold check for a cooldown reset; the request sends only the bowl index via
	/// GNID_Food_Refresh.
	/// </summary>
	void ResetCDProc()
	{
		if( ValvaVio_Caches.sCharData.mGold >= KGameData.sJsObjData_GameStaticValues["PET_FOOD_CDCOST"].toInt() )
		{
			_connectPanel.Connect( NetAction.GAME_PET_RESET_CD , GNID_Food_Refresh , NCDCallback_Food_CD );
		}
		else
		{
			_connectPanel.messageDialog.ShowLackGold();
		}
	}
	
	/// <summary>
	/// Updates character data and the pet cache from the reply, repaints the bowls and records the
	/// purchase with Umeng analytics.
	/// </summary>
	void NCDCallback_Food_Add( LitJson.JsonData jsonData )
	{
		ValvaVio_Caches.sCharData.InitByJsonData( jsonData );
		Summer_Cache.petCache.InitPet( jsonData );
		InitFoodGrids();
		
		Umeng.GA.Buy( KGameDefine.UM_BUY_PET_FOOD_ADD , 1 , GetFoodSlotAddCost() );
	}
	
	void NCDCallback_Food_CD( LitJson.JsonData jsonData )
	{
		ValvaVio_Caches.sCharData.InitByJsonData( jsonData );
		Summer_Cache.petCache.InitPet( jsonData );
		InitFoodGrids();
		
		Umeng.GA.Buy( KGameDefine.UM_BUY_PET_FOOD_ADD , 1 , KGameData.sJsObjData_GameStaticValues["PET_FOOD_CDCOST"].toInt() );
	}
	
	void NullProc(){}
	
	/// <summary>
	/// Price of opening another bowl, tiered by how many are already enabled: under 3 is free, 3 to
	/// 5 costs FOOD_OPEN_COST_1, and 6 or more costs FOOD_OPEN_COST_2.
	/// </summary>
	public int GetFoodSlotAddCost() {
		if (Summer_Cache.petCache.GetEnableSlotsNum () < 3) {
			return 0;
		}
		else if (Summer_Cache.petCache.GetEnableSlotsNum () < 6) 
		{
			return KGameData.sJsObjData_GameStaticValues["FOOD_OPEN_COST_1"].toInt();
		} 
		else 
		{
			return KGameData.sJsObjData_GameStaticValues["FOOD_OPEN_COST_2"].toInt();
		}
	}
	
	/// <summary>
	/// Fills the bowl pop-up for _now_food_id, so that index must be valid before this is called.
	/// The five food levels show their amounts from PET_FOOD_LV1 to PET_FOOD_LV5, and the bowl's
	/// zero-based selected_food gets the highlighted background.
	/// </summary>
	void FoodInfoInit()
	{
		UIEventListener.Get( _food_info.transform.FindChild( "CloseButton" ).gameObject ).onClick = FoodInfoCloseOnClick ;
		
		for( int i = 0 ; i < 5 ; ++i )
		{
			GameObject prefabFood = _food_info.transform.FindChild("FoodGrid").FindChild( "Food" + (i + 1) ).FindChild("BG").gameObject ;
			_food_info.transform.FindChild("FoodGrid").FindChild( "Food" + (i + 1) ).FindChild("Label").GetComponent<UILabel>().text = KGameData.sJsObjData_GameStaticValues["PET_FOOD_LV" + ( i + 1 )].toInt() + string.Empty;
			
			prefabFood.GetComponent<UISprite>().spriteName = "asst_bg";
			
			if( i == Summer_Cache.petCache.petFood[_now_food_id].selected_food )
			{
				prefabFood.GetComponent<UISprite>().spriteName = "atk_bg";
			}
		}
		
		GameObject refreshBtn = _food_info.transform.FindChild("RefreshButton").gameObject;
		(refreshBtn.transform.FindChild("Word").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_REFRESH") ;
		UIEventListener.Get(refreshBtn).onClick = FoodRefreshOnClick ;

		GameObject maxBtn = _food_info.transform.FindChild("MaxButton").gameObject;
		(maxBtn.transform.FindChild("Word").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_BUTTON_PET_MAX") ;
		UIEventListener.Get( maxBtn ).onClick = FoodMaxRefreshOnClick ;

		_food_info.transform.FindChild("MaxGold").FindChild("GoldNum").GetComponent<UILabel>().text = "" + KGameData.sJsObjData_GameStaticValues["PET_ONEKEY_COST"].toInt() ;

		_food_info.transform.FindChild("Gold").FindChild("GoldNum").GetComponent<UILabel>().text = "" + KGameData.sJsObjData_GameStaticValues["PET_FOOD_FLASHCOST"].toInt() ;
		
		GameObject feedBtn = _food_info.transform.FindChild("FeedButton").gameObject;
		(feedBtn.transform.FindChild("Word").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_FEED_BTN") ;
		UIEventListener.Get(feedBtn).onClick = FeedOnClick ;
		
		// The bonus line multiplies the selected food's amount by the VIP pet_feed value:
		// selected_food 2 with PET_FOOD_LV3 at 50 and pet_feed 2 shows 100.
		int nowVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int vipMultiple = KGameData.sJSData_VipData [nowVipLv] ["pet_feed"].toInt ();
		
		UILabel foodBuff = _food_info.transform.FindChild("VipPlus").GetComponent<UILabel>();
		int amountPlus = ((int)KGameData.sJsObjData_GameStaticValues["PET_FOOD_LV" + (Summer_Cache.petCache.petFood [_now_food_id].selected_food + 1) ].toInt ()) * vipMultiple;
		foodBuff.text = "喂食经验:" + amountPlus;
		
		// Advances the tutorial from the bowl step to the max-refresh step anchored on the max
		// button.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep( KNewbieTeachManager.KNewbieTeach.New_ClickFood );

		string[] content = new string[] {  "既然是第一次，那这回最大刷新就免费送给你吧。" };
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_ClickMaxRefresh , content , maxBtn );
	}
	
	void FoodInfoCloseOnClick( GameObject sender )
	{
		_food_info.SetActive (false);
		_now_food_id = -1;
	}
	
	/// <summary>
	/// Pays to reroll the bowl's food level. It stops once selected_food reaches PET_FOOD_LEVEL -
	/// 1, the top index: with 5 levels, index 4 is the top.
	/// </summary>
	void FoodRefreshOnClick( GameObject sender )
	{
		int cost = KGameData.sJsObjData_GameStaticValues["PET_FOOD_FLASHCOST"].toInt ();
		
		if (Summer_Cache.petCache.petFood [_now_food_id].selected_food >= KGameData.sJsObjData_GameStaticValues ["PET_FOOD_LEVEL"].toInt () - 1) {
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_MAX_LEVEL"));
			return;
		}
		
		if( ValvaVio_Caches.sCharData.mGold >= cost )
		{
			_connectPanel.Connect( NetAction.GAME_PET_FOOD_REFRESH , GNID_Food_Refresh , NCDCallback_Food_Refresh );
		}
		else
		{
			_connectPanel.messageDialog.ShowLackGold() ;
		}
	}
	
	/// <summary>
	/// Same as FoodRefreshOnClick but sends max = 1 and charges PET_ONEKEY_COST; during the
	/// max-refresh tutorial step the client-side gold check uses 0.
	/// </summary>
	void FoodMaxRefreshOnClick( GameObject sender )
	{
		int cost = KGameData.sJsObjData_GameStaticValues["PET_ONEKEY_COST"].toInt ();
		
		if (KNewbieTeachManager.sCheckForTeach (KNewbieTeachManager.KNewbieTeach.New_ClickMaxRefresh)) {
			cost = 0;
		}
		
		if (Summer_Cache.petCache.petFood [_now_food_id].selected_food >= KGameData.sJsObjData_GameStaticValues ["PET_FOOD_LEVEL"].toInt () - 1) {
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_MAX_LEVEL"));
			return;
		}
		
		if( ValvaVio_Caches.sCharData.mGold >= cost )
		{
			_connectPanel.Connect( NetAction.GAME_PET_FOOD_REFRESH , GNID_Food_Max_Refresh , NCDCallback_Food_Refresh );
		}
		else
		{
			_connectPanel.messageDialog.ShowLackGold() ;
		}
	}
	
	string GNID_Food_Refresh()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass["food_at"].AsInt = _now_food_id ;
		return jsonClass.ToJsonString();
	}
	
	string GNID_Food_Max_Refresh()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass["food_at"].AsInt = _now_food_id ;
		jsonClass["max"].AsInt = 1;
		return jsonClass.ToJsonString();
	}
	
	/// <summary>
	/// Closes the tutorial step, applies character data, stores the new food level from the reply,
	/// then reopens the pop-up so FoodInfoInit repaints with that level.
	/// </summary>
	void NCDCallback_Food_Refresh( LitJson.JsonData jsonData )
	{
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickMaxRefresh);
		ValvaVio_Caches.sCharData.InitByJsonData( jsonData );
		Summer_Cache.petCache.petFood [_now_food_id].selected_food = jsonData ["selected_food"].toInt ();
		
		_food_info.SetActive (true);
		FoodInfoInit ();
		
		Umeng.GA.Buy( KGameDefine.UM_BUY_PET_FOOD_REFRESH , 1 , KGameData.sJsObjData_GameStaticValues["PET_FOOD_FLASHCOST"].toInt() );

		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_ClickFeed, null ,_food_info.transform.FindChild ("FeedButton").gameObject);
	}
	
	/// <summary>
	/// Checks the bowl's cooldown again, since it may have started after the pop-up opened.
	/// </summary>
	void FeedOnClick( GameObject sender )
	{
		if( Summer_Cache.petCache.GetFeedCDTime( _now_food_id ) > 0 )
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("S_NOTICE_CD") );
			return;
		}
		_connectPanel.Connect( NetAction.GAME_PET_FEED , GNID_Feed , NCDCallback_Feed );	
	}
	
	/// <summary>
	/// Sends both the bowl index and the chosen pet's slot; -99 is sent when no pet is chosen.
	/// </summary>
	string GNID_Feed()
	{
		SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
		jsonClass["food_at"].AsInt = _now_food_id;
		jsonClass["pet_at"].AsInt = _now_selected_slot;
		
		return jsonClass.ToJsonString();
	}
	
	/// <summary>
	/// Only the pet cache is refreshed from the reply; then the pop-up closes, bowls and profile
	/// repaint, and the tutorial moves on to selecting a pet.
	/// </summary>
	void NCDCallback_Feed( LitJson.JsonData jsonData )
	{
		Summer_Cache.petCache.InitPet( jsonData );
		_food_info.SetActive( false );
		
		InitFoodGrids ();
		InitPetProfile ();
		
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickFeed);
		
		string[] content = new string[] { "现在的饱食度已经足够了，现在选择一只宠物领悟吧"};
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach (KNewbieTeachManager.KNewbieTeach.New_PetClickSelect , content , _petWindow.transform.FindChild("Others").FindChild("PetInfo").FindChild("PetGrid").gameObject);

	}
	
	/// <summary>
	/// Shows what a skill roll changed. Each data string's part after the first '#' is split on ';'
	/// into per-slot entries whose first ',' field is the skill id. The first slot that was empty
	/// or exactly "-1" before shows the new skill alone, centred at x 0; otherwise the first slot
	/// whose id changed shows old and new at x -120 and x 120. With old "a#5,0;-1" and new
	/// "a#5,0;8,0", slot 1 shows skill 8 alone. If no slot differs, the window stays hidden. The
	/// old data must have at least as many entries as the new.
	/// </summary>
	void InitNewSkillWindow( string old_skill_data , string new_skill_data )
	{
		string old_skill_partion = old_skill_data.Split('#')[1] ;
		string new_skill_partion = new_skill_data.Split('#')[1] ;
		string[] old_parts = old_skill_partion.Split(';');
		string[] new_parts = new_skill_partion.Split(';');

		for( int i = 0 ; i < new_parts.Length ; ++i )
		{
			if( old_parts[i].Length <= 0 || old_parts[i] == "-1" )
			{
				_newSkillWindow.SetActive( true );
				_newSkillArrow.SetActive( false );
				_newSkillBefore.SetActive( false );
				int new_skill = int.Parse( new_parts[i].Split(',')[0] ) ;
				_newSkillAfter.transform.FindChild("SkillBox").GetComponent<SkillGrid>().SetPetSkill( new_skill );
				string pet_skill_name = KMulLanguage.sGetPetSkillName( new_skill );
				_newSkillAfter.transform.FindChild("SkillName").GetComponent<UILabel>().text = pet_skill_name ;

				// The pet's name comes from the chosen slot's inventory id and fills the
				// S_PET_LEARN1 message.
				int pet_id = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot ).id ;
				string pet_name = KMulLanguage.sGetPetName( pet_id );
				_newSkillWindow.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText( "S_PET_LEARN1" , new object[]{ pet_name , pet_skill_name } );

				_newSkillAfter.transform.localPosition = new Vector3( 0 , _newSkillAfter.transform.localPosition.y , _newSkillAfter.transform.localPosition.z );
				return;
			}

			int old_skill = int.Parse( old_parts[i].Split(',')[0] ) ;
			int new_skill1 = int.Parse( new_parts[i].Split(',')[0] ) ;
			if( old_skill != new_skill1 )
			{
				_newSkillWindow.SetActive( true );
				_newSkillArrow.SetActive( true );
				_newSkillBefore.SetActive( true );
				int old_skill1 = int.Parse( old_parts[i].Split(',')[0] );
				int new_skill2 = int.Parse( new_parts[i].Split(',')[0] );
				_newSkillBefore.transform.FindChild("SkillBox").GetComponent<SkillGrid>().SetPetSkill( old_skill1 );
				_newSkillAfter.transform.FindChild("SkillBox").GetComponent<SkillGrid>().SetPetSkill( new_skill2 );

				string pet_skill_name1 = KMulLanguage.sGetPetSkillName( old_skill1 );
				string pet_skill_name2 = KMulLanguage.sGetPetSkillName( new_skill2 );
				_newSkillBefore.transform.FindChild("SkillName").GetComponent<UILabel>().text = pet_skill_name1 ;
				_newSkillAfter.transform.FindChild("SkillName").GetComponent<UILabel>().text = pet_skill_name2 ;

				// Same name lookup for the two-skill S_PET_LEARN2 message.
				int pet_id = Summer_Cache.inventoryData.GetSlotAt(_now_selected_slot ).id ;
				string pet_name = KMulLanguage.sGetPetName( pet_id );
				_newSkillWindow.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText( "S_PET_LEARN2" , new object[]{ pet_name , pet_skill_name1 , pet_skill_name2 } );

				_newSkillBefore.transform.localPosition = new Vector3( -120 , _newSkillBefore.transform.localPosition.y , _newSkillBefore.transform.localPosition.z );
				_newSkillAfter.transform.localPosition = new Vector3( 120 , _newSkillAfter.transform.localPosition.y , _newSkillAfter.transform.localPosition.z );
				return;
			}
		}
	}
}
