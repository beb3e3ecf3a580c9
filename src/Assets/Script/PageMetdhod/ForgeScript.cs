/*
 * Runs the forge window. The left panel lists either the current hero's worn items or paged
 * inventory, and the right panel shows one of the six SubType operations for the item held in
 * _now_selected_slot. Clicks set that slot and _subType, then InitLeftPanel and InitRightContent
 * rebuild the visible parts from the shared inventory, hero and character caches. Each operation
 * builds a small JSON request from the selection and sends it through _connectPanel.Connect. Its
 * NCDCallback_ handler patches the local caches from the reply, redraws the panels and plays an
 * effect. InitForge must run before the rest, because it finds the child objects they use;
 * EnterForge decides whether the whole inventory has to be fetched first.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;


// 铁匠铺 主页面 


public class ForgeScript : ModuleWindowBase
{
	
	
	/// <summary>
	/// Root of the window; most FindChild paths in this class start here or at one of the
	/// right-hand panel roots below.
	/// </summary>
	public GameObject _forgeWindow;
	/// <summary>
	/// Left panel parts, found once in InitForge: the paged inventory view, the equipped view, and
	/// inside the equipped view the eight-slot hero layout and the avatar/pet layout that
	/// InitLeftPanel switches between.
	/// </summary>
	private GameObject _invenPanel; 
	private GameObject _equipedPanel; 
	private GameObject _equips;
	private GameObject _avatorpet;
	
	/// <summary>
	/// Which left view is shown. InvenEquipBtnOnClick flips it and InitLeftPanel reads it; the
	/// window starts on the equipped view.
	/// </summary>
	public enum LeftType{ INVENTORY,EQUIPED };
	private LeftType _leftType =LeftType.EQUIPED;
	/// <summary>
	/// Selects the right-hand panel. Clicking an item can override it: InvenOnClick and
	/// EquipedOnClick move heroes, pets and gems to FORGE_HERO_UP and equipment to FORGE_EQUIP_UP
	/// when the current type does not fit the item.
	/// </summary>
	public enum SubType{ FORGE_EQUIP_UP,FORGE_HERO_UP,FORGE_EQUIP_REFRESH,FORGE_GEM,FORGE_EQUIP_MAGIC,FORGE_GRADE_UP};
	/// <summary>
	/// Five tab buttons in the order EquipUp, GradeUp, HeroUp, EquipRefresh, Gem. InitForge fills
	/// the array once and uses its being null as the flag for all one-time setup; no tab in it
	/// selects FORGE_EQUIP_MAGIC.
	/// </summary>
	private GameObject[] _status_button;
	
	//equip up
	
	public GameObject _right_equip_up;
	/// <summary>
	/// Counter reset to 10 whenever the enhance panel is drawn; PlusButtonOnClick and
	/// MinusButtonOnClick keep it within 1 to 10 and echo it into MultiCostWord.
	/// </summary>
	private int _multi_up_num;
	
	//hero up
	
	public GameObject _right_hero_up;
	/// <summary>
	/// Hint on the level-up panel, shown only for a pet of rare 0 or 1 whose level equals the
	/// matching level cap.
	/// </summary>
	private GameObject _pet_rare_up_info;
	
	//equip refresh
	
	public GameObject _right_equip_refresh;
	
	//gem
	
	public GameObject _right_gem;
	/// <summary>
	/// Zero-based hole index (0 to 3) parsed from the "GemN" name of the clicked button's parent;
	/// -1 means no hole is active. The request builders send it as hole_at, and the reply handlers
	/// copy it before redrawing resets it.
	/// </summary>
	private int _gem_hole=-1;
	/// <summary>
	/// Position of the picked gem in _filteredInven, or -1; EquipGridOnClick turns it back into a
	/// page and grid to remove the old highlight.
	/// </summary>
	private int _selectedGemNum=-1;
	
	/// <summary>
	/// Inventory slot of the gem picked in the selector, sent as gem_slot_at; -1 means no gem is
	/// picked.
	/// </summary>
	private int _selectedGemSlotID=-1;
	/// <summary>
	/// Per-hole UI parts, four entries each, indexed by the same 0 to 3 hole number as _gem_hole.
	/// </summary>
	private GameObject[] _gem_module;
	private GameObject _gem_none_slot;
	private GameObject[] _gem_action_button;
	private GameObject[] _gem_select_button;
	private GameObject[] _gem_empty;
	private GameObject[] _gem_none;
	private InventoryGrid[] _gem_inven;
	private UILabel[] _gem_word;
	private GameObject _gem_select;
	/// <summary>
	/// Inactive template of one 12-cell page; clones of it fill both the left inventory and the gem
	/// selector.
	/// </summary>
	private GameObject _cObj;
	
	//gem select
	
	private ArrayList _select_grids;
	/// <summary>
	/// Gems shown in the selector, in page order; a cell maps back to it as page index times 12
	/// plus cell index.
	/// </summary>
	private ArrayList _filteredInven;
	
	
	//hero magic

	public GameObject _right_hero_magic;
	
	
	/// <summary>
	/// Money and item variants of the enhance cost; the item one is shown whenever at least one
	/// enhance item for the equipment's level band is owned.
	/// </summary>
	private GameObject _right_equip_up_money;
	private GameObject _right_equip_up_item;
	
	private GameObject _right_equip_refresh_money;
	private GameObject _right_equip_refresh_item;
	
	/// <summary>
	/// Item icons on the magic panel, re-initialised with the magic item of the current level band.
	/// </summary>
	private GameObject _right_hero_magic_item;
	
	
	
	/// <summary>
	/// Detail popup opened by EquipInfoOnClick and closed by CloseEquipInfo.
	/// </summary>
	public GameObject _equip_info;
	
	/// <summary>
	/// Page objects cloned for the left panel; InitLeftPanel destroys and rebuilds all of them on
	/// every call.
	/// </summary>
	private ArrayList _inventory_grids;
	/// <summary>
	/// Items behind the left pages in display order; InvenOnClick indexes it by page and cell.
	/// </summary>
	private ArrayList _filteredLeftInven;
	/// <summary>
	/// Starts on enhance; EnterForge overwrites it with the requested type.
	/// </summary>
	private SubType _subType =SubType.FORGE_EQUIP_UP;
	//selected
	private int _now_selected_slot=-99;
	
	//effect
	
	private SKFXParticle _equip_up_effect;
	/// <summary>
	/// Effects found by InitEffects, which also stops them; handlers play one after their last
	/// redraw.
	/// </summary>
	private SKFXParticle _hero_up_effect;
	private SKFXParticle _equip_refresh_effect;
	/// <summary>
	/// One effect per gem hole, indexed like _gem_hole.
	/// </summary>
	private SKFXParticle[] _gem_effect;
	private SKFXParticle _magic_effect;
	//no_enough
	
	public GameObject _matNotEnoughInfo;
	/// <summary>
	/// Button sets of the not-enough-material popup: the first for gems, the second for heroes and
	/// pets.
	/// </summary>
	public GameObject _gemBtnSet;
	public GameObject _heroPetBtnSet;
	
	/// <summary>
	/// Template cloned for each material cell; materialGrids parents the level-up row and
	/// gradeUpGrids the grade-up row.
	/// </summary>
	public GameObject materialObj;
	public GameObject materialGrids;
	public GameObject gradeUpGrids;
	/// <summary>
	/// Material cells currently on screen, shared by the level-up and grade-up panels. Whichever of
	/// InitMatList and InitGradeUpMatList ran last owns it, and EquipInfoOnClick maps cell names
	/// back through its count.
	/// </summary>
	private List<MaterialGrid> _material_list;
	
	//grade up
	
	public GameObject _right_grade_up;
	//graph
	
	public GameObject CostPanel;
	/// <summary>
	/// The "Item" child of CostPanel. It shows either an owned item count or the hero point
	/// balance, depending on which of its two icons has alpha 1.
	/// </summary>
	private GameObject ItemCostPanel;
	
	
	/// <summary>
	/// Result field of the last level-up or grade-up reply, kept so the delayed HeroUpEnd or
	/// HeroGradeUpEnd can decide whether to play the success effect.
	/// </summary>
	private int _heroup_result=0;
	
	//refresh result not yet saved
	private InventoryBase memCachedEquip;
	/// <summary>
	/// Found the first time the not-enough popup shows the hero/pet buttons, then reused.
	/// </summary>
	private Transform translateButtonObj;
	/// <summary>
	/// Shown by InitGradeUpMatList once the hero's grade is 5 or more, hidden otherwise.
	/// </summary>
	public GameObject max_label;
	
	// Use this for initialization
	
	public void InitForge()
	{
		// Each lookup is guarded by IsNull so a reopened window reuses the objects it already
		// found.
		if(IsNull(ItemCostPanel))
			ItemCostPanel = CostPanel.transform.FindChild("Item").gameObject;
		if(IsNull(_select_grids))
			_select_grids = new ArrayList();
		if(IsNull(_inventory_grids))
			_inventory_grids = new ArrayList();
		
		_forgeWindow.SetActive(true);
		if(IsNull(_cObj)) _cObj = _forgeWindow.transform.FindChild("EquipmentGrid").gameObject;
		// The page template stays hidden so only its clones appear on screen.
		_cObj.SetActive(false);
		if(IsNull(_invenPanel)) _invenPanel = _forgeWindow.transform.FindChild("Inventory").gameObject;
		if(IsNull(_equipedPanel)) _equipedPanel = _forgeWindow.transform.FindChild("Equiped").gameObject;
		if(IsNull(_equips)) _equips = _equipedPanel.transform.FindChild("Hero").gameObject;
		
		
		if(IsNull(_avatorpet)) _avatorpet = _equipedPanel.transform.FindChild("AvatorPet").gameObject;
		
		// Handlers are set with =, which replaces the UIEventListener delegate, so calling
		// InitForge again does not stack duplicate handlers.
		UIEventListener.Get(_forgeWindow.transform.FindChild("BG").FindChild("ChangeButton").gameObject).onClick = InvenEquipBtnOnClick;
		
		UIEventListener.Get(_forgeWindow.transform.FindChild("BG").FindChild("AttributeButton").gameObject).onClick = AttributeBtnOnClick;
		
		_matNotEnoughInfo.SetActive(false);
		_equip_info.SetActive(false);
		
		
		//status
		Transform right=_forgeWindow.transform.FindChild("RightContent");
		// Everything inside this block runs once per instance, because the array it fills is the
		// flag that skips it on later calls.
		if(IsNull(_status_button))//is null
		{
			_status_button = new GameObject[5];
			_status_button[0] = right.FindChild("SubStatus").FindChild("EquipUp").gameObject;
			_status_button[1] = right.FindChild("SubStatus").FindChild("GradeUp").gameObject;
			_status_button[2] = right.FindChild("SubStatus").FindChild("HeroUp").gameObject;
			_status_button[3] = right.FindChild("SubStatus").FindChild("EquipRefresh").gameObject;
			_status_button[4] = right.FindChild("SubStatus").FindChild("Gem").gameObject;
			
			foreach (GameObject status in _status_button) {
				UIEventListener.Get(status).onClick = StatusBtnOnClick;
			}

			// Each tab label starts with the eight-character tag "[346668]". InitRightContent
			// drops the first eight characters with Substring(8) and prepends the active or
			// inactive prefix, so any prefix put on these labels has to stay exactly eight
			// characters long.
			_status_button[0].transform.FindChild("Label").GetComponent<UILabel>().text = "[346668]" + KMulLanguage.sGetText("S_FORGE_EQUIPUP");
			_status_button[1].transform.FindChild("Label").GetComponent<UILabel>().text = "[346668]" + "升 星";
			_status_button[2].transform.FindChild("Label").GetComponent<UILabel>().text = "[346668]" + "升 级";
			_status_button[3].transform.FindChild("Label").GetComponent<UILabel>().text = "[346668]" + KMulLanguage.sGetText("S_FORGE_REFRESH");
			_status_button[4].transform.FindChild("Label").GetComponent<UILabel>().text = "[346668]" + "镶 嵌";
			
			_right_equip_up_money = _right_equip_up.transform.FindChild("MoneyImg").FindChild("Moneys").gameObject;
			_right_equip_up_item = _right_equip_up.transform.FindChild("MoneyImg").FindChild("Items").gameObject;
			
			// The pet hint starts hidden; InitRightContent shows it only for a pet at its rare
			// cap.
			_pet_rare_up_info = _right_hero_up.transform.FindChild("PetRareUpInfo").gameObject;
			_pet_rare_up_info.SetActive(false);
			_right_equip_refresh_money = _right_equip_refresh.transform.FindChild("MoneyImg").FindChild("Moneys").gameObject;
			_right_equip_refresh_item = _right_equip_refresh.transform.FindChild("MoneyImg").FindChild("Items").gameObject;
			
			// Gem UI is fixed at four holes; GemInit, InitRightContent and the effects all index 0
			// to 3 only.
			_gem_module = new GameObject[4];
			_gem_action_button = new GameObject[4];
			_gem_select_button = new GameObject[4];
			_gem_empty = new GameObject[4];
			_gem_none = new GameObject[4];
			_gem_inven = new InventoryGrid[4];
			_gem_word = new UILabel[4];
			
			Transform gem = _right_gem.transform.FindChild("GemInfo");
			if(IsNull(_gem_none_slot))
			{
				_gem_none_slot = _right_gem.transform.FindChild("NoneSlot").gameObject;
				_right_gem.transform.FindChild("NoneSlot").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_GEM_NO_SLOT");
			}
			// The holes are children Gem1 to Gem4; the gem click handlers parse that digit back
			// out and subtract one.
			for(int i=0; i<4; i++)
			{
				_gem_module[i] = gem.FindChild("Gem" + (i + 1)).gameObject;
				_gem_action_button[i] = _gem_module[i].transform.FindChild("ActionButton").gameObject;
				_gem_select_button[i] = _gem_module[i].transform.FindChild("SelectButton").gameObject;
				_gem_select_button[i].transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_SELECT_GEM");
				
				_gem_empty[i] = _gem_module[i].transform.FindChild("Empty").gameObject;
				_gem_none[i] = _gem_module[i].transform.FindChild("None").gameObject;
				_gem_inven[i] = _gem_module[i].transform.FindChild("GemGrid").GetComponent<InventoryGrid>();
				_gem_word[i] = _gem_module[i].transform.FindChild("WordValue").GetComponent<UILabel>();
			}
			
			_gem_select = _right_gem.transform.FindChild("GemSelect").gameObject;
			
			_gem_select.SetActive(false);
			
			_right_hero_magic_item = _right_hero_magic.transform.FindChild("MoneyImg").FindChild("Items").gameObject;
		}
		
		_equip_info.SetActive(false);
		// All right panels are switched on here; InitRightContent below leaves only the one
		// matching _subType active.
		_right_equip_up.SetActive(true);
		_right_hero_up.SetActive(true);
		_right_equip_refresh.SetActive(true);
		_right_gem.SetActive(true);
		_right_hero_magic.SetActive(true);
		
		// Effects are found and stopped first, then the left panel and the right content are built
		// from the current selection and _subType.
		InitEffects();
		InitLeftPanel();
		InitRightContent();
		
		UIEventListener.Get(_forgeWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = CloseBtnOnClick;
		
		
		_forgeWindow.transform.FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_FORGE");
		_forgeWindow.transform.FindChild("BG").FindChild("TalkComps").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_TALK");
		_forgeWindow.transform.FindChild("BG").FindChild("AttributeButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTRIBUTE");
		_forgeWindow.transform.FindChild("BG").FindChild("ChangeButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_INVENTORY");
		
		// Forces the NGUI panel to redraw after the many label and visibility changes above.
		_forgeWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Finds each effect once, then stops it. Many paths call this after rebuilding UI, so any
	/// effect meant to be seen has to be played after the last call, which is why handlers call
	/// Play at their very end.
	/// </summary>
	private void InitEffects()
	{
		if(IsNull(_equip_up_effect))
			_equip_up_effect = _right_equip_up.transform.FindChild("Effect").GetComponent<SKFXParticle>();
		_equip_up_effect.Stop();
		
		if(IsNull(_hero_up_effect))
			_hero_up_effect = _right_hero_up.transform.FindChild("UpEquip").FindChild("Effect").GetComponent<SKFXParticle>();
		_hero_up_effect.Stop();
		
		// Material cells exist only after InitMatList or InitGradeUpMatList has run; the list is
		// null while no valid item is selected.
		if(!IsNull(_material_list))
		{
			for(int i=0; i<_material_list.Count; i++)
			{
				_material_list[i].effect.Stop();
			}
		}
		
		if(IsNull(_equip_refresh_effect))
			_equip_refresh_effect = _right_equip_refresh.transform.FindChild("Effect").GetComponent<SKFXParticle>();
		_equip_refresh_effect.Stop();
		
		if(IsNull(_gem_effect))
		{
			// Children Effect1 to Effect4 line up with gem holes 0 to 3.
			_gem_effect = new SKFXParticle[4];
			for(int i=0; i<_gem_effect.Length; i++)
			{
				_gem_effect[i] = _right_gem.transform.FindChild("Effect" + (i + 1)).GetComponent<SKFXParticle>();
			}
				
		}
		for(int i=0; i<_gem_effect.Length; i++)
		{
			_gem_effect[i].Stop();
		}
		
		if(IsNull(_magic_effect))
			_magic_effect = _right_hero_magic.transform.FindChild("Effect").GetComponent<SKFXParticle>();
		_magic_effect.Stop();
	}
	
	/// <summary>
	/// Switches the right panel by the clicked tab's object name after a level gate. The gate
	/// passes when mLevel + 1 is at least the configured level: with a limit of 20, mLevel 19
	/// passes, while mLevel 18 shows the message and keeps the current tab.
	/// </summary>
	private void StatusBtnOnClick(GameObject sender)
	{
		if(sender.name == "EquipUp")
		{
            
            // The required level is read from the static game values on each click, so a config
            // change applies without reopening.
            int limitLevel = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel + 1 < limitLevel)
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_UP_LIMIT", limitLevel));
				return;
			}
			_subType = SubType.FORGE_EQUIP_UP;
		}
		else if(sender.name == "HeroUp")
		{
			int limitLevel = KGameData.sJsObjData_GameStaticValues["SYNTHESIS_LEVEL"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel + 1 < limitLevel)
			{
                // Fixed text followed by the hint colour and the required level.
                _connectPanel.mSimpleMessageDialog.SimpleShow("升级需要等级达到" + KGameDefine.COLOR_SET_HINT_NAME + limitLevel);
				return;
			}
			_subType = SubType.FORGE_HERO_UP;
		}
		else if(sender.name == "EquipRefresh")
		{
			int limitLevel = KGameData.sJsObjData_GameStaticValues["FLASH_LEVEL"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel + 1 < limitLevel)
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_REFRESH_LIMIT", limitLevel));
				return;
			}
			_subType = SubType.FORGE_EQUIP_REFRESH;
		}
		else if(sender.name == "Gem")
		{
			int limitLevel = KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_OPEN"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel + 1 < limitLevel)
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_GEM_LIMIT", limitLevel));
				return;
			}
			_subType = SubType.FORGE_GEM;
		}else if (sender.name == "GradeUp") 
		{
            int limitLevel = KGameData.sJsObjData_GameStaticValues["STAR_UP_LEVEL"].toInt();
            if (ValvaVio_Caches.sCharData.mLevel + 1 < limitLevel)
            {
                _connectPanel.mSimpleMessageDialog.SimpleShow("升星需要等级达到" + KGameDefine.COLOR_SET_HINT_NAME + limitLevel);
                return;
            }
			_subType = SubType.FORGE_GRADE_UP;
		}
		else //EquipMagic
		{
			// Any other sender name falls here and selects FORGE_EQUIP_MAGIC, gated by the same
			// FLASH_LEVEL key as refresh.
			int limitLevel = KGameData.sJsObjData_GameStaticValues["FLASH_LEVEL"].toInt();
			if(ValvaVio_Caches.sCharData.mLevel + 1 < limitLevel)
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_MAGIC_LIMIT", limitLevel));
				return;
			}
			_subType = SubType.FORGE_EQUIP_MAGIC;
		}
		// The left list depends on _subType (equipment or heroes, pets and gems), so it is rebuilt
		// before the right side.
		InitLeftPanel();
		
		InitRightContent();
        _forgeWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Shows only the panel for _subType and fills it from GetNowInvenData, owned item counts and
	/// the money totals; sname records which tab to highlight at the end. Every case hides the
	/// other five panels, so a new panel has to be hidden in each case too.
	/// </summary>
	private void InitRightContent()
	{
		string sname = string.Empty;
		switch(_subType)
		{
		case SubType.FORGE_EQUIP_UP:
			sname = "EquipUp";
			_right_equip_up.SetActive(true);
			_right_grade_up.SetActive(false);
			_right_hero_up.SetActive(false);
			_right_equip_refresh.SetActive(false);
			_right_gem.SetActive(false);
			
			_right_hero_magic.SetActive(false);
			
			_multi_up_num = 10;
			
			InventoryGrid eInvenUpGrid = _right_equip_up.transform.FindChild("UpEquipment").GetComponent<InventoryGrid>();
			UIEventListener.Get(eInvenUpGrid.gameObject).onClick = EquipInfoOnClick;
			
			// May be null when nothing is selected; each case checks the value and its type before
			// drawing the item.
			InventoryBase eInvenBaseData = GetNowInvenData();
			
			UILabel eBeforeLabel = _right_equip_up.transform.FindChild("BeforeValue").GetComponent<UILabel>();
			
			UILabel eLaterLabel = _right_equip_up.transform.FindChild("LaterValue").GetComponent<UILabel>();
			eLaterLabel.text = string.Empty;
			
			UIEventListener.Get(_right_equip_up.transform.FindChild("UpButton").gameObject).onClick = EquipUpButtonOnClick;
			_right_equip_up.transform.FindChild("UpButton").FindChild("Label").GetComponent<UILabel>().text  = KMulLanguage.sGetText("S_FORGE_EQUIPUP");
			
			UIEventListener.Get(_right_equip_up.transform.FindChild("MultiUpButton").gameObject).onClick = MultiUpButtonOnClick;
			_right_equip_up.transform.FindChild("CostHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PET_COST");
			
			// When the enhance item for this equipment's level band is owned, the cost shows as
			// one item plus the owned count; otherwise the money cost shows, clamped to 0 because
			// GetEquipUpCostMoney returns -1 when no equipment is selected.
			int itemID = GetEquipUpItemID();
			int haveNum = Summer_Cache.inventoryData.GetItemNum(itemID);
			if(haveNum > 0)
			{
				_right_equip_up_money.SetActive(false);
				_right_equip_up_item.SetActive(true);
				KIconTextureSprite[] itemTxs = _right_equip_up_item.GetComponentsInChildren<KIconTextureSprite>();
				for(int rtti = 0; rtti < itemTxs.Length; rtti++)
				{
					itemTxs[rtti].Init(KGameDefine.InventoryType.ITEM, itemID, 35);
				}
				_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "1";
				ItemCostPanel.SetActive(true);
				ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveNum;
				ItemCostPanel.transform.FindChild("HeroPoint").GetComponent<UISprite>().alpha = 0;
				ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().alpha = 1;
				ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.ITEM, itemID, 35);
			}
			else
			{
				_right_equip_up_money.SetActive(true);
				_right_equip_up_item.SetActive(false);
				int cost = GetEquipUpCostMoney();
				if(cost<0) cost = 0;
				_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "" + cost;
				ItemCostPanel.SetActive(false);
			}
			
			CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
			CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
			
			
			if(eInvenBaseData != null && eInvenBaseData.type == KGameDefine.InventoryType.EQUIP)
			{
				int eheroId = eInvenBaseData.id;
				eInvenUpGrid.SetInventoryData(_now_selected_slot);
				if(eInvenBaseData.level > 0)
				{
					eBeforeLabel.text = GetEquipUpDesc();
				}
				else
				{
					eBeforeLabel.text = KMulLanguage.sGetText("S_FORGE_UNUP");
				}
				
				// Levels left to the enhance cap, clamped at 0. Owned items cover the first levels
				// and money the rest: with 15 levels left and 4 items owned, 11 levels are paid in
				// money, so the label shows 11 times the unit cost and then 4 on a second line.
				int limit = KGameData.sJsObjData_GameStaticValues["EQUIP_STRENGTHEN_LIMIT"].toInt() - eInvenBaseData.level;
				if(limit < 0) limit = 0;
				int totalCost = 0;
				int multiUpCostContinval = Mathf.Max(limit - haveNum, 0);
				totalCost = multiUpCostContinval * GetEquipUpCostMoney();
				int leftContinual = limit - multiUpCostContinval;
				string pai = totalCost + "\n" + leftContinual;
				// leftContinual is 0 when no items are owned or no levels remain; then only the
				// money total shows, or "-" when that total is 0 as well.
				if(leftContinual <= 0)
				{
					pai = totalCost + "";
					if(totalCost<=0)
					{
						pai = "-";
					}
				}
				_right_equip_up.transform.FindChild("MultiCostWord").GetComponent<UILabel>().text = pai;
				// At or above the cap the single-enhance cost is replaced by "-".
				if(eInvenBaseData.level >= KGameData.sJsObjData_GameStaticValues["EQUIP_STRENGTHEN_LIMIT"].toInt())
				{
					_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "-";
				}
				
			}
			else
			{
				eBeforeLabel.text = "";
				eInvenUpGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				_right_equip_up.transform.FindChild("MultiCostWord").GetComponent<UILabel>().text = "";
			}
			// Tutorial step: closes New_ClickForge and, when the current hero wears something in
			// body slot -13 (the Weapon cell in EquipedOnClick), points the next step at that
			// cell.
			if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickForge))
			{
				_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickForge);
				Transform hero=_forgeWindow.transform.FindChild("Equiped").FindChild("Hero");
				int weaponID=CharInventoryData.GetBodySlot(-13, Sky_Caches.heroCache.now_hero_at);
				InventoryBase weapon = Summer_Cache.inventoryData.GetEquipedAt(weaponID);
				if(weapon!=null)
				{
					string[] tips=new string[]{KMulLanguage.sGetText("S_FORGE_TEACH1")};
					_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ForgeClickWeapon, tips, hero.FindChild("Weapon").gameObject);
				}
			}
			// Same pattern for the refresh tutorial, but the next step points at the refresh tab,
			// _status_button[3].
			if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickForge))
			{
				_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_RefreshClickForge);
				Transform hero=_forgeWindow.transform.FindChild("Equiped").FindChild("Hero");
				int weaponID=CharInventoryData.GetBodySlot(-13, Sky_Caches.heroCache.now_hero_at);
				InventoryBase weapon = Summer_Cache.inventoryData.GetEquipedAt(weaponID);
				if(weapon!=null)
				{
                    string[] tips=new string[]{"洗炼可以重置装备的词条，试试运气，说不定装备会得到大幅提升。" };
					_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickSubtitle, tips, _status_button[3]);
				}
			}
			break;
		case SubType.FORGE_HERO_UP:
			sname = "HeroUp";
			_right_equip_up.SetActive(false);
			_right_grade_up.SetActive(false);
			_right_hero_up.SetActive(true);
			_right_equip_refresh.SetActive(false);
			_right_gem.SetActive(false);
			_right_hero_magic.SetActive(false);
			
			InventoryGrid hInvenUpGrid = _right_hero_up.transform.FindChild("UpEquip").FindChild("UpEquipment").GetComponent<InventoryGrid>();
			UIEventListener.Get(hInvenUpGrid.gameObject).onClick = EquipInfoOnClick;
			
			InventoryBase hInvenBaseData = GetNowInvenData();
			InventoryBase[] material = GetMaterial();
			
			_pet_rare_up_info.SetActive(false);
			// Only heroes, pets and gems can be levelled here; equipment and empty selections fall
			// to the else branch.
			if(hInvenBaseData != null && (
						        hInvenBaseData.type == KGameDefine.InventoryType.HERO || 
						        hInvenBaseData.type == KGameDefine.InventoryType.PET || 
				                hInvenBaseData.type == KGameDefine.InventoryType.GEM) )
			{
				int hheroId = hInvenBaseData.id;
				if(hInvenBaseData.type == KGameDefine.InventoryType.PET)
				{
					InventoryPet data = new InventoryPet(hInvenBaseData);
					// For rare 0 the cap is PET_L_LEVEL_LIMIT and for rare 1 PET_N_LEVEL_LIMIT;
					// the hint appears only when the pet's level equals that cap exactly.
					if(data.rare < 2)
					{
						int lv = KGameData.sJsObjData_GameStaticValues["PET_L_LEVEL_LIMIT"].toInt();
						if(data.rare == 0)
						{
							lv = KGameData.sJsObjData_GameStaticValues["PET_L_LEVEL_LIMIT"].toInt();
						}
						else if(data.rare == 1)
						{
							lv = KGameData.sJsObjData_GameStaticValues["PET_N_LEVEL_LIMIT"].toInt();
						}
						if(data.level == lv)
						{
							_pet_rare_up_info.SetActive(true);
						}
					}
				}
				// Gems are drawn by type and id with a "+level" corner label instead of by slot,
				// since the level is shown separately from the item art.
				if(hInvenBaseData.type == KGameDefine.InventoryType.GEM)
				{
					hInvenUpGrid.SetInventoryData(hInvenBaseData.type, hInvenBaseData.id);
					if(hInvenBaseData.level > 0)
					{
						hInvenUpGrid.SetCornerLabel(InventoryGrid.Label_Position.TOP_LEFT, "+" + hInvenBaseData.level);
					}
				}
				else
				{
					hInvenUpGrid.SetInventoryData(_now_selected_slot);
				}
				// Rebuilds the material cells from GetMaterial's array; null entries become grey
				// placeholders.
				InitMatList(hInvenBaseData, material);
				_right_hero_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = "";
			}
			else
			{
				// With no valid item the material cells are destroyed and the list set to null;
				// InitMatList creates a fresh list on the next valid selection.
				hInvenUpGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				_right_hero_up.transform.FindChild("EquipMax").GetComponent<UILabel>().text = "";
				if(!IsNull(_material_list))
				{
					for(int i=0; i<_material_list.Count; i++)
					{
						_material_list[i].transform.parent = null;
						Destroy(_material_list[i].gameObject);
					}
					_material_list.Clear();
					_material_list = null;
				}
			}
			UIEventListener.Get(_right_hero_up.transform.FindChild("UpButton").gameObject).onClick = HeroUpButtonOnClick;
			_right_hero_up.transform.FindChild("UpButton").FindChild("Label").GetComponent<UILabel>().text = "升 级";
			UIEventListener.Get(_right_hero_up.transform.FindChild("ProtectUpButton").gameObject).onClick = HeroProtectUpButtonOnClick;
			_right_hero_up.transform.FindChild("ProtectUpButton").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_PROTECT_HEROUP");
			
			_right_hero_up.transform.FindChild("NeedLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORCE_NEED_LABEL");
			_right_hero_up.transform.FindChild("CostMoney").FindChild("CostHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PET_COST");
			// Clamped for display; the cost grows with each level-up through
			// forgeCountCache.up_num.
			int hcost = GetHeroUpCostMoney();
			if(hcost<0) hcost = 0;
			_right_hero_up.transform.FindChild("CostMoney").FindChild("CostWord").GetComponent<UILabel>().text = "" + hcost;
			CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
			CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
			// Here the item cost slot shows the hero point balance: the hero point sprite is made
			// visible and the item icon hidden through their alpha values.
			ItemCostPanel.SetActive(true);
			ItemCostPanel.transform.FindChild("HeroPoint").GetComponent<UISprite>().alpha = 1;
			ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().alpha = 0;
			ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mHeroPoint;
			// Gold price of a protected level-up, the same value HeroProtectUpButtonOnClick checks
			// against the player's gold.
			_right_hero_up.transform.FindChild("GoldPrice").GetComponent<UILabel>().text = "" + KGameData.sJsObjData_GameStaticValues["SYNTHESIS_PROTECT"].toInt();
			
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_GotoHeroUp);
			
			string[] tips1={"将魂升级可以大幅提升属性，将魂根据升级等级不同需求的魂晶的数量不同。"};
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickHeroUp, tips1, _right_hero_up.transform.FindChild("UpButton").gameObject);
			break;
			
		case SubType.FORGE_EQUIP_REFRESH:
			sname = "EquipRefresh";
			_right_equip_up.SetActive(false);
			_right_grade_up.SetActive(false);
			_right_hero_up.SetActive(false);
			_right_equip_refresh.SetActive(true);
			_right_gem.SetActive(false);
			_right_hero_magic.SetActive(false);
			
			
			// Tutorial: moving from the refresh tab step to the step that points at the Weapon
			// cell.
			if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickSubtitle))
			{
				Transform hero=_forgeWindow.transform.FindChild("Equiped").FindChild("Hero");
				_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_RefreshClickSubtitle);
				_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickWeapon, null, hero.FindChild("Weapon").gameObject);
			}
			
			
		InventoryGrid refreshInvenGrid = _right_equip_refresh.transform.FindChild("RefreshEquipment").GetComponent<InventoryGrid>();
			UIEventListener.Get(refreshInvenGrid.gameObject).onClick = EquipInfoOnClick;
			
			UILabel refreshBefore = _right_equip_refresh.transform.FindChild("BeforeValue").GetComponent<UILabel>();
			// While an unsaved refresh result sits in memCachedEquip, the after label keeps
			// showing it; otherwise the label is cleared.
			if(IsNull(memCachedEquip))
			{
				UILabel refreshLater = _right_equip_refresh.transform.FindChild("LaterValue").GetComponent<UILabel>();
				refreshLater.text = "";
			}
			
			
			InventoryBase refreshInvenData = GetNowInvenData();
			if(refreshInvenData != null && refreshInvenData.type == KGameDefine.InventoryType.EQUIP)
			{
				int refreshheroId = refreshInvenData.id;
				refreshInvenGrid.SetInventoryData(_now_selected_slot);
				
				// GetEquipDataDesc returns several description strings; only the
				// INVEN_DATA_DESC_INDEX_WORD entry is shown as the before value.
				refreshBefore.text = Summer_Cache.inventoryData.GetEquipDataDesc(_now_selected_slot, refreshInvenData.id)[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD];
			}
			else
			{
				refreshInvenGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				refreshBefore.text = "";
			}
				
			UIEventListener.Get(_right_equip_refresh.transform.FindChild("RefreshButton").gameObject).onClick = EquipRefreshButtonOnClick;
			UIEventListener.Get(_right_equip_refresh.transform.FindChild("AddButton").gameObject).onClick = AddButtonOnClick;
			_right_equip_refresh.transform.FindChild("RefreshButton").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_REFRESH");
			_right_equip_refresh.transform.FindChild("CostHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PET_COST");
			// Same item-or-money choice as enhance, with refresh items and costs for the
			// equipment's level band.
			int refreshItemId = GetEquipRefreshItemID();
			int haveItemNum = Summer_Cache.inventoryData.GetItemNum(refreshItemId);
			if(haveItemNum > 0)
			{
				_right_equip_refresh_money.SetActive(false);
				_right_equip_refresh_item.SetActive(true);
				KIconTextureSprite[] itemTxs = _right_equip_refresh_item.GetComponentsInChildren<KIconTextureSprite>();
				for(int rtti = 0; rtti < itemTxs.Length; rtti++)
				{
					itemTxs[rtti].Init(KGameDefine.InventoryType.ITEM, refreshItemId, 35);
				}
				_right_equip_refresh.transform.FindChild("CostWord").GetComponent<UILabel>().text = "1";
				
				ItemCostPanel.SetActive(true);
				ItemCostPanel.transform.FindChild("HeroPoint").GetComponent<UISprite>().alpha = 0;
				ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().alpha = 1;
				ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.ITEM, refreshItemId, 35);
				ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveItemNum;
			}
			else
			{
				_right_equip_refresh_money.SetActive(true);
				_right_equip_refresh_item.SetActive(false);
				int cost = GetEquipRefreshCostMoney();
				if(cost<0) cost = 0;
				_right_equip_refresh.transform.FindChild("CostWord").GetComponent<UILabel>().text = "" + cost;
				
				ItemCostPanel.SetActive(false);
			}
			
			break;
		case SubType.FORGE_GEM:
			sname = "Gem";
			_right_equip_up.SetActive(false);
			_right_grade_up.SetActive(false);
			_right_hero_up.SetActive(false);
			_right_equip_refresh.SetActive(false);
			_right_gem.SetActive(true);
			
			_right_hero_magic.SetActive(false);
			
			// Leaving or redrawing the gem panel drops any hole or gem picked earlier.
			_gem_hole = -1;
			_selectedGemSlotID = -1;
			
			InventoryGrid gInvenGrid = _right_gem.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
			UIEventListener.Get(gInvenGrid.gameObject).onClick = EquipInfoOnClick;
			InventoryBase gInvenBaseData = GetNowInvenData();
			if(gInvenBaseData != null && gInvenBaseData.type == KGameDefine.InventoryType.EQUIP)
			{
				// gems_id has one entry per hole of this equipment; holes past its length are
				// hidden, and GemInit draws the rest.
				InventoryEquip cacheInvenGemInfo = new InventoryEquip(gInvenBaseData);
				gInvenGrid.SetInventoryData(_now_selected_slot);
				
				for(int i=0; i<4; i++)
				{
					if(i < cacheInvenGemInfo.gems_id.Length)
					{
						_gem_module[i].SetActive(true);
						GemInit(cacheInvenGemInfo, i);
					}
					else
					{
						_gem_module[i].SetActive(false);
					}
				}
				
				// The "no slot" label shows only for equipment with zero holes.
				if(cacheInvenGemInfo.gems_id.Length > 0)
				{
					_gem_none_slot.SetActive(false);
				}
				else
				{
					_gem_none_slot.SetActive(true);
				}
			}
			else
			{
				gInvenGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				for(int i=0; i<4; i++)
				{
					_gem_module[i].SetActive(false);
					_gem_none_slot.SetActive(false);
				}
			}
			// Shows how many of the level band's gem item the player owns; GetEquipDigItemID
			// returns -1 with no selection, which hides the panel.
			int gemDigItemID = GetEquipDigItemID();
			if(gemDigItemID > 0)
			{
				int havaNum = Summer_Cache.inventoryData.GetItemNum(gemDigItemID);
				ItemCostPanel.SetActive(true);
				ItemCostPanel.transform.FindChild("HeroPoint").GetComponent<UISprite>().alpha = 0;
				ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().alpha = 1;
				ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.ITEM, gemDigItemID, 35);
				ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + havaNum;
			}
			else
			{
				ItemCostPanel.SetActive(false);	
			}
			CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
			CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
			break;
			
		case SubType.FORGE_EQUIP_MAGIC:
			sname = "EquipMagic";
			_right_equip_up.SetActive(false);
			_right_grade_up.SetActive(false);
			_right_hero_up.SetActive(false);
			_right_equip_refresh.SetActive(false);
			_right_gem.SetActive(false);
			_right_hero_magic.SetActive(true);
			
			InventoryGrid mInvenMagicGrid = _right_hero_magic.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
			UIEventListener.Get(mInvenMagicGrid.gameObject).onClick = EquipInfoOnClick;
			InventoryBase mInvenBaseData = GetNowInvenData();
			if(mInvenBaseData != null && mInvenBaseData.type == KGameDefine.InventoryType.EQUIP)
			{
				mInvenMagicGrid.SetInventoryData(_now_selected_slot);
				string[] descs = Summer_Cache.inventoryData.GetEquipDataDesc(_now_selected_slot, mInvenBaseData.id);
				UILabel mBeforeLabel = _right_hero_magic.transform.FindChild("BeforeValue").GetComponent<UILabel>();
				// Magic text is flattened to one line, then split once before the first '(' when
				// that is not the first character: "AB(C)" becomes "AB", newline, "(C)".
				mBeforeLabel.text = descs[CharInventoryData.INVEN_DATA_DESC_INDEX_MAGIC];
				mBeforeLabel.text = mBeforeLabel.text.Replace("\n", "");
				if(mBeforeLabel.text.IndexOf('(') > 0)
				{
					mBeforeLabel.text = mBeforeLabel.text.Insert(mBeforeLabel.text.IndexOf('('), "\n");
				}
				// A blank description means the equipment has no magic yet, shown with its own
				// text.
				if(mBeforeLabel.text.Trim() == string.Empty)
				{
					mBeforeLabel.text = KMulLanguage.sGetText("S_FORGE_UNMAGIC");
				}
				UILabel mAfterLabel = _right_hero_magic.transform.FindChild("AfterValue").GetComponent<UILabel>();
				mAfterLabel.text = "";
			}
			else
			{
				mInvenMagicGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				UILabel mBeforeLabel = _right_hero_magic.transform.FindChild("BeforeValue").GetComponent<UILabel>();
				mBeforeLabel.text = "";
			}
			UIEventListener.Get(_right_hero_magic.transform.FindChild("RefreshButton").gameObject).onClick = EquipMagicButtonOnClick;
			_right_hero_magic.transform.FindChild("RefreshButton").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_MAGIC");
			_right_hero_magic.transform.FindChild("CostWordHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PET_COST");
			
			// The magic cost always shows as one item; EquipMagicButtonOnClick falls back to gold
			// when none is owned.
			int magicItemId = GetEquipMagicItemID();
			int haveMagicItemNum = Summer_Cache.inventoryData.GetItemNum(magicItemId);
			KIconTextureSprite[] magicItemTxs = _right_hero_magic_item.GetComponentsInChildren<KIconTextureSprite>();
			for(int rtti = 0; rtti < magicItemTxs.Length; rtti++)
			{
				magicItemTxs[rtti].Init(KGameDefine.InventoryType.ITEM, magicItemId, 35);
			}
			_right_hero_magic.transform.FindChild("CostWord").GetComponent<UILabel>().text = "1";
			
			CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
			CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
			
			break;
		case SubType.FORGE_GRADE_UP:
			sname = "GradeUp";
			_right_grade_up.SetActive(true);
			_right_equip_up.SetActive(false);
			_right_hero_up.SetActive(false);
			_right_equip_refresh.SetActive(false);
			_right_gem.SetActive(false);
			_right_hero_magic.SetActive(false);
			max_label.SetActive(false);
			
			InventoryGrid gradeInvenGrid = _right_grade_up.transform.FindChild("UpEquip").FindChild("UpEquipment").GetComponent<InventoryGrid>();
			UIEventListener.Get(gradeInvenGrid.gameObject).onClick = EquipInfoOnClick;
			
			InventoryBase gradeInvenBaseData = GetNowInvenData();
			// Returns null for anything but a hero; the grade-up drawing below runs only for
			// heroes, where the array is never null.
			InventoryBase[] gradeMaterial = GetGradeUpMaterial();
			_pet_rare_up_info.SetActive(false);
			// Grade-up accepts heroes only, unlike level-up which also takes pets and gems.
			if(gradeInvenBaseData != null && gradeInvenBaseData.type == KGameDefine.InventoryType.HERO)
			{
				int gradeheroId = gradeInvenBaseData.id;
				gradeInvenGrid.SetInventoryData(_now_selected_slot);
				InitGradeUpMatList(gradeInvenBaseData, gradeMaterial);
				_right_grade_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = "";
			}
			else
			{
				gradeInvenGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				if(!IsNull(_material_list))
				{
					for(int i=0; i<_material_list.Count; i++)
					{
						_material_list[i].transform.parent = null;
						Destroy(_material_list[i].gameObject);
					}
					_material_list.Clear();
					_material_list = null;
				}
			}
			UIEventListener.Get(_right_grade_up.transform.FindChild("UpButton").gameObject).onClick = HeroGradeUpButtonOnClick;
			_right_grade_up.transform.FindChild("UpButton").FindChild("Label").GetComponent<UILabel>().text = "升 星";
			_right_grade_up.transform.FindChild("NeedLabel").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORCE_NEED_LABEL");
			CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
			CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
			ItemCostPanel.SetActive(false);
			break;
		}
		
		// The tab whose object name equals sname gets the active sprite and height; the others get
		// the inactive ones.
		for(int i=0; i<_status_button.Length; i++)
		{
			UISprite statusBG = _status_button[i].transform.FindChild("BG").GetComponent<UISprite>();
			if(_status_button[i].name == sname)
			{
				statusBG.spriteName = "63";
				statusBG.transform.localScale = KUtil.sResetVectorY(statusBG.transform.localScale, 50f);
				// Substring(8) drops the previous eight-character prefix before adding the new
				// one, which relies on each prefix written here also being eight characters.
				_status_button[i].transform.FindChild("Label").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_BUTTON_ENABLE + _status_button[i].transform.FindChild("Label").GetComponent<UILabel>().text.Substring(8);
			}
			else
			{
				statusBG.spriteName = "60";
				statusBG.transform.localScale = KUtil.sResetVectorY(statusBG.transform.localScale, 46f);
				_status_button[i].transform.FindChild("Label").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_BUTTON_UNENABLE + _status_button[i].transform.FindChild("Label").GetComponent<UILabel>().text.Substring(8);
			}
		}
		// Runs last so every effect is stopped; handlers that want one to show call Play after
		// this method returns.
		InitEffects();
	}
	
	
	/// <summary>
	/// Collects the copies a level-up would consume into an array sized by need: GetHeroUpMatNum
	/// for a hero, 1 for a gem, 2 otherwise. Entries fill from index 0 in inventory order and
	/// unfilled ones stay null, so a non-null last entry means enough were found. Returns null with
	/// no selection and an all-null array for types other than hero, pet and gem.
	/// </summary>
	private InventoryBase[] GetMaterial()
	{
		InventoryBase invenBase = GetNowInvenData();
		if(invenBase == null) return null;
		int num = 2;
		if(invenBase.type == KGameDefine.InventoryType.HERO)
		{
			InventoryHero invenInfo = new InventoryHero(invenBase);
			num = invenInfo.GetHeroUpMatNum();
		}
		else if(invenBase.type == KGameDefine.InventoryType.GEM)
		{
			num = 1;
		}
		InventoryBase[] arr = new InventoryBase[num];
		
		int id = invenBase.id;
		int j = 0;
		KGameDefine.InventoryType type = invenBase.type;
		if(type != KGameDefine.InventoryType.HERO && type != KGameDefine.InventoryType.PET && type != KGameDefine.InventoryType.GEM)
		{
			return arr;
		}
		for(int i=0; i<Summer_Cache.inventoryData.inventoryList.Length; i++)
		{
			if(Summer_Cache.inventoryData.inventoryList[i] != null)
			{
				if(Summer_Cache.inventoryData.inventoryList[i].type == type
				   && Summer_Cache.inventoryData.inventoryList[i].id == id)
				{
					// A gem matches on id and level. The selected stack counts only when it holds
					// more than one gem, because one of them is the item being upgraded; each
					// matching stack fills a single entry whatever its count.
					if(type == KGameDefine.InventoryType.GEM)
					{
						//宝石等级也要一样
						if(Summer_Cache.inventoryData.inventoryList[i].level == invenBase.level)
						{
							if(Summer_Cache.inventoryData.inventoryList[i].slot_id == _now_selected_slot)
							{
								if(Summer_Cache.inventoryData.inventoryList[i].num > 1)
								{
									arr[j] = Summer_Cache.inventoryData.inventoryList[i];
									j++;
								}
							}
							else
							{
								arr[j] = Summer_Cache.inventoryData.inventoryList[i];
								j++;
							}
						}
					}
					else
					{
						// Heroes and pets qualify only at level 0 and never from the selected slot
						// itself.
						if(Summer_Cache.inventoryData.inventoryList[i].level == 0
						   && Summer_Cache.inventoryData.inventoryList[i].slot_id != _now_selected_slot)
						{
							arr[j] = Summer_Cache.inventoryData.inventoryList[i];
							j++;
						}
					}
				}
				// Stops once the array is full; the check sits inside the non-null branch, so it
				// runs only for occupied slots.
				if(j >= num) break;
			}
		}
		return arr;
	}
	
	
	/// <summary>
	/// Like GetMaterial but for grade-up: collects grade + 1 copies of the same hero id that are at
	/// level 0, grade 0 and not the selected slot. A grade-2 hero needs three such copies; the
	/// array has three entries and missing ones stay null. Returns null for no selection or a
	/// non-hero.
	/// </summary>
	private InventoryBase[] GetGradeUpMaterial()
	{
		InventoryBase invenBase = GetNowInvenData();
		if(invenBase == null) return null;
		if(invenBase.type != KGameDefine.InventoryType.HERO)
		{
			return null;
		}
		InventoryHero invenInfo = new InventoryHero(invenBase);	
		
		int num = invenInfo.grade + 1;
		InventoryBase[] arr = new InventoryBase[num];
		
		int id = invenBase.id;
		int j = 0;
		KGameDefine.InventoryType type = invenBase.type;
		for(int i=0; i<Summer_Cache.inventoryData.inventoryList.Length; i++)
		{
			if(Summer_Cache.inventoryData.inventoryList[i] != null)
			{
				if(Summer_Cache.inventoryData.inventoryList[i].type == type
				   && Summer_Cache.inventoryData.inventoryList[i].id == id
				   && Summer_Cache.inventoryData.inventoryList[i].level == 0
				   && Summer_Cache.inventoryData.inventoryList[i].slot_id != _now_selected_slot)
				{
					InventoryHero filerData = new InventoryHero(Summer_Cache.inventoryData.inventoryList[i]);
					if(filerData.grade == 0)
					{
						arr[j] = Summer_Cache.inventoryData.inventoryList[i];
						j++;
					}
				}
				if(j >= num) break;
			}
		}
		
		return arr;
	}
	
	
	/// <summary>
	/// Closes by switching the attribute manager to no window, then advances any tutorial step
	/// waiting on the close button. When New_CloseHeroUp was the pending step, the main scene's
	/// battle button is highlighted next.
	/// </summary>
	void CloseBtnOnClick(GameObject sender)
	{
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
		if(_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_CloseHeroUp))
		{
			if(KCoreManager.inst.mMainSceneManager != null) 
				_connectPanel.mNewbieTeachManager.OnlyShowHightLgihtObj(
		                                      KCoreManager.inst.mMainSceneManager.mButton_ToBattle.gameObject);
		}
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ForgeClickClose);
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_RefreshClickClose);
	}
	private void AttributeBtnOnClick(GameObject sender)
	{
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
	}
	/// <summary>
	/// Toggles the left view. The label names the view a click switches to: S_INVENTORY while worn
	/// gear is shown, S_EQUIP while the inventory is shown.
	/// </summary>
	private void InvenEquipBtnOnClick(GameObject sender)
	{
		UILabel btnText = _forgeWindow.transform.FindChild("BG").FindChild("ChangeButton").FindChild("Word").GetComponent<UILabel>();
		if(_leftType == LeftType.INVENTORY)
		{
			btnText.text = KMulLanguage.sGetText("S_INVENTORY");
			_leftType =  LeftType.EQUIPED;
		}
		else
		{
			btnText.text = KMulLanguage.sGetText("S_EQUIP");
			_leftType =  LeftType.INVENTORY;
		}
		InitLeftPanel();
	}

	//UpButton


    private void EquipUpButtonOnClick(GameObject sender)
    {
        // Puts the current bonus into BeforeValue before sending, so the reply's LaterValue can be
        // read against it; no cost is checked on this side before the request goes out.
        InventoryBase invenNow = GetNowInvenData();
        if (invenNow != null && invenNow.type == KGameDefine.InventoryType.EQUIP)
        {
            UILabel equipBeforeLabel = _right_equip_up.transform.FindChild("BeforeValue").GetComponent<UILabel>();
            if (invenNow.level > 0)
            {
                equipBeforeLabel.text = GetEquipUpDesc();
            }
            else
            {
                equipBeforeLabel.text = KMulLanguage.sGetText("S_FORGE_UNUP");
            }

            // GNID_Forge sends only the selected slot; the reply goes to NCDCallback_EquipUp.
            _connectPanel.Connect(NetAction.GAME_EQUIP_UP, new GetNetActionData(GNID_Forge), NCDCallback_EquipUp);
        }
        else
        {
            _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_EQUIPUP_NO EUQIP"));
        }
    }
	
	//MultiUpButton
	private void MultiUpButtonOnClick(GameObject sender)
	{
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow != null && invenNow.type == KGameDefine.InventoryType.EQUIP)
		{
			UILabel equipBeforeLabel = _right_equip_up.transform.FindChild("BeforeValue").GetComponent<UILabel>();
			if(invenNow.level > 0)
			{
				equipBeforeLabel.text = GetEquipUpDesc();
			}
			else
			{
				equipBeforeLabel.text = KMulLanguage.sGetText("S_FORGE_UNUP");
			}
			
			// Same preparation as a single enhance, but the request asks for every level up to the
			// cap.
			ConnectMultiEquipUp();	
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_EQUIPUP_NO EUQIP"));
		}
	}
	
	
	private void ConnectMultiEquipUp()
	{
			_connectPanel.Connect(NetAction.GAME_MULTI_EQUIP_UP, new GetNetActionData(GNID_Multi_Forge), NCDCallback_Multi_EquipUp);
	}
	private void NullCallBack()
	{}
	
	
	/// <summary>
	/// Steps the counter up by one, stopping at 10, and writes it into MultiCostWord.
	/// </summary>
	private void PlusButtonOnClick(GameObject sender)
	{
		if(_multi_up_num < 10)
		{
			_multi_up_num +=1;
			
			_right_equip_up.transform.FindChild("MultiCostWord").GetComponent<UILabel>().text = _multi_up_num + "";
		}
	}
	
	/// <summary>
	/// Steps the counter down by one, stopping at 1, and writes it into MultiCostWord.
	/// </summary>
	private void MinusButtonOnClick(GameObject sender)
	{
		if(_multi_up_num > 1)
		{
			_multi_up_num -=1;
			
			_right_equip_up.transform.FindChild("MultiCostWord").GetComponent<UILabel>().text = _multi_up_num + "";
		}
	}
	
	// the levels that one key asks for: up to the strengthen limit
	private int GetMultiUpNum()
	{
		// Requires a selection, since equip.level is read without a null check. With a cap of 20
		// and level 17 it returns 3; at level 22 the negative 2 is clamped to 0.
		InventoryBase equip = GetNowInvenData();
		int limit = KGameData.sJsObjData_GameStaticValues["EQUIP_STRENGTHEN_LIMIT"].toInt() - equip.level;
		if(limit < 0) limit = 0;
		return limit;
	}
	
	/// <summary>
	/// Request body for the multi enhance: selected slot plus the level count from GetMultiUpNum.
	/// </summary>
	private string GNID_Multi_Forge()
	{
		SimpleJSON.JSONClass json=new SimpleJSON.JSONClass();
		json["slot_at"].AsInt = _now_selected_slot;
		json["up_num"].AsInt = GetMultiUpNum();
		return json.ToJsonString();
	}
	/// <summary>
	/// Shared request body for every action that only needs the selected slot: enhance, level-up,
	/// grade-up, protected level-up, refresh, save and magic.
	/// </summary>
	private string GNID_Forge()
	{
		SimpleJSON.JSONClass json=new SimpleJSON.JSONClass();
		json["slot_at"].AsInt = _now_selected_slot;
		return json.ToJsonString();
	}
	//EquipUpHandle
	private void NCDCallback_EquipUp(LitJson.JsonData jsonData)
	{
		// Money is reloaded only when the reply carries it. The if governs just that one line, so
		// the owned enhance item is reduced by one on every reply while equipment is selected.
		int upResult = jsonData["up_result"].toInt();
		if(jsonData.Contains("money"))
			ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

			int itemID = GetEquipUpItemID();
			if(itemID >= 0)
			{
				Summer_Cache.inventoryData.ReduceItem(itemID, 1);
			}
		
		UILabel equipLaterLabel = _right_equip_up.transform.FindChild("LaterValue").GetComponent<UILabel>();
		
		// On success the level rises by one locally, using the equipped slot for negative
		// selections and the inventory list otherwise, the same split GetNowInvenData makes.
		if(upResult > 0)
		{
			if(jsonData.Contains("update_hero"))
			{
				// now_hero_at is saved and restored around ChangeBattleData so the forge keeps
				// showing the same hero whatever the update does to it.
				int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
				Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
				Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
			}
			
			if(_now_selected_slot < 0)
			{
				Summer_Cache.inventoryData.GetEquipedAt(_now_selected_slot).level += 1;
			}
			else
			{
				Summer_Cache.inventoryData.inventoryList[_now_selected_slot].level += 1;
			}
			
			equipLaterLabel.text = GetEquipUpDesc();
		}
		else
		{
			equipLaterLabel.text = KGameDefine.RED_WORD + KMulLanguage.sGetText("S_FORGE_UP_FAILED") + "[-]";
		}
		// Redraws the item, the left panel and the cost with the new level and the reduced item
		// count.
		InventoryGrid invenGrid = _right_equip_up.transform.FindChild("UpEquipment").GetComponent<InventoryGrid>();
		invenGrid.SetInventoryData(_now_selected_slot);
		InitLeftPanel();
		
		int eatkcost = GetEquipUpItemID();
		int haveNum = Summer_Cache.inventoryData.GetItemNum(eatkcost);
		if(haveNum > 0)
		{
			_right_equip_up_money.SetActive(false);
			_right_equip_up_item.SetActive(true);
			KIconTextureSprite[] itemTxs = _right_equip_up_item.GetComponentsInChildren<KIconTextureSprite>();
			for(int rtti = 0; rtti < itemTxs.Length; rtti++)
			{
				itemTxs[rtti].Init(KGameDefine.InventoryType.ITEM, eatkcost, 35);
			}
			_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "1";
		
			ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveNum;
		}
		else
		{
			_right_equip_up_money.SetActive(true);
			_right_equip_up_item.SetActive(false);
			int cost = GetEquipUpCostMoney();
			if(cost<0) cost = 0;
			_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "" + cost;
		}
		CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
		CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
		
		// Played last, after every redraw, so nothing stops it.
		_equip_up_effect.Play();
	}
	
	
	/// <summary>
	/// ReceiveReturnData the multiple EquipUpHandle.
	/// </summary>
	/// 
	void NCDCallback_Multi_EquipUp(LitJson.JsonData jsonData)
	{
		// On success the level is set from new_level in the reply rather than incremented, since
		// several levels may have been gained.
		int upResult = jsonData["up_result"].toInt();
		
		if(jsonData.Contains("money"))
			ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

		// upNum comes from GetMultiUpNum before the level is overwritten below, so it is the count
		// that was requested. At most that many items are removed: with 4 owned and 11 requested
		// all 4 go; with 20 owned, 11 go.
		int costItem = GetEquipUpItemID();
		int haveItemNum = 0;
		if(costItem >= 0)
		{
			haveItemNum = Summer_Cache.inventoryData.GetItemNum(costItem);
			int upNum = GetMultiUpNum();
			if(haveItemNum > upNum)
			{
				Summer_Cache.inventoryData.ReduceItem(costItem, upNum);
			}
			else
			{
				Summer_Cache.inventoryData.ReduceItem(costItem, haveItemNum);
			}
		}
		
		
		UILabel equipLaterLabel = _right_equip_up.transform.FindChild("LaterValue").GetComponent<UILabel>();
		
		if(upResult > 0)
		{
			if(jsonData.Contains("update_hero"))
			{
				int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
				Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
				Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
			}
			if(_now_selected_slot < 0)
			{
				// Uses the same equipped-or-inventory split as GetNowInvenData to find the item to
				// update.
				Summer_Cache.inventoryData.GetEquipedAt(_now_selected_slot).level = jsonData["new_level"].toInt();
			}
			else
			{
				Summer_Cache.inventoryData.inventoryList[_now_selected_slot].level = jsonData["new_level"].toInt();
			}
			equipLaterLabel.text = GetEquipUpDesc();
		}
		else
		{
			equipLaterLabel.text = KGameDefine.RED_WORD + KMulLanguage.sGetText("S_FORGE_UP_FAILED") + "[-]";
		}
		
		InventoryGrid invenGrid = _right_equip_up.transform.FindChild("UpEquipment").GetComponent<InventoryGrid>();
		invenGrid.SetInventoryData(_now_selected_slot);
		InitLeftPanel();
		
		haveItemNum = Summer_Cache.inventoryData.GetItemNum(costItem);
		if(haveItemNum > 0)
		{
			_right_equip_up_money.SetActive(false);
			_right_equip_up_item.SetActive(true);
			KIconTextureSprite[] itemTxs = _right_equip_up_item.GetComponentsInChildren<KIconTextureSprite>();
			for(int rtti = 0; rtti < itemTxs.Length; rtti++)
			{
				itemTxs[rtti].Init(KGameDefine.InventoryType.ITEM, costItem, 35);
			}
			_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "1";
			ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveItemNum;
		}
		else
		{
			_right_equip_up_money.SetActive(true);
			_right_equip_up_item.SetActive(false);
			int cost = GetEquipUpCostMoney();
			if(cost<0) cost = 0;
			_right_equip_up.transform.FindChild("CostWord").GetComponent<UILabel>().text = "" + cost;
		}
		CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
		
		// Effects are stopped and then the enhance effect is played, so only it remains running.
		InitEffects();
		_equip_up_effect.Play();
		// Tutorial: after the multi enhance the next step points at the close button.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ForgeClickEquipUp);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ForgeClickClose, null, _forgeWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject);
	}
	
	
	
	/// <summary>
	/// Builds "name: +value" from the equipment's main stat. Both kind groups take the same path;
	/// the result is empty at level 0 or for a kind not listed. Requires a selection, since the
	/// kind is read without a null check.
	/// </summary>
	string GetEquipUpDesc()
	{
		StringBuilder sb=new StringBuilder();
		InventoryBase InvenBaseData=GetNowInvenData();
		
		InventoryEquip fInvenInfo = new InventoryEquip(InvenBaseData);
		switch(InvenBaseData.kind)
		{
		case KGameDefine.EquipKindEN.HEAVY:
		case KGameDefine.EquipKindEN.SPEAR:
		case KGameDefine.EquipKindEN.SWORD:
		case KGameDefine.EquipKindEN.DUAL_SWORD:
		case KGameDefine.EquipKindEN.FAN:
		case KGameDefine.EquipKindEN.FIST:
		case KGameDefine.EquipKindEN.BOW:
			if(InvenBaseData.level > 0)
			{
				sb.Append(fInvenInfo.GetEquipMainWordName()).Append(": +");
				int eHp = fInvenInfo.GetEquipMainWordValue();
				sb.Append(eHp);
			}
			break;
		case KGameDefine.EquipKindEN.HELMET:
		case KGameDefine.EquipKindEN.HAND:
		case KGameDefine.EquipKindEN.WAIST:
		case KGameDefine.EquipKindEN.ACCESSORY:
		case KGameDefine.EquipKindEN.ARMOR:
		case KGameDefine.EquipKindEN.RING:
		case KGameDefine.EquipKindEN.BOOT:
			if(InvenBaseData.level > 0)
			{
				sb.Append(fInvenInfo.GetEquipMainWordName()).Append(": +");
				int eDef = fInvenInfo.GetEquipMainWordValue();
				sb.Append(eDef);
			}
			break;
		}
		return sb.ToString();
	}
	
	//UpButton


    private void HeroUpButtonOnClick(GameObject sender)
    {
        // Checks before sending a level-up. For heroes, hero points come first, then the top level
        // (no hero points needed means no further level), then whether every copy was found. Pets
        // need two copies (material[1]); gems stop at GEM_LEVEL_LIMIT and need one copy. Any
        // shortage opens the not-enough popup instead of sending.
        if (GetNowInvenData() == null)
        {
            _connectPanel.mSimpleMessageDialog.SimpleShow("请先选择要升级的物品");
            return;
        }
        InventoryBase invenNow = GetNowInvenData();
        InventoryBase[] material = GetMaterial();
        if (invenNow.type == KGameDefine.InventoryType.HERO)
        {
            InventoryHero invenNowHero = new InventoryHero(invenNow);
            int heroPointNum = invenNowHero.GetHeroUpHeroPointNum();
            int matNum = invenNowHero.GetHeroUpMatNum();
            if (heroPointNum > 0 && ValvaVio_Caches.sCharData.mHeroPoint < heroPointNum)
            {
                _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_HEROUP_LACK_HP", KGameDefine.HERO_POINT_NAME, KGameDefine.HERO_POINT_NAME));
            }
            else if (invenNowHero.GetHeroUpHeroPointNum() <= 0)
            {
                _connectPanel.mSimpleMessageDialog.SimpleShow("已经到最高等级");
            }
            else if (matNum > 0)
            {
                // material[matNum - 1] is the last entry, filled only when all matNum copies were
                // found.
                if (material == null || material[matNum - 1] == null)
                {
                    InitMatNotEnoughInfo();
                    return;
                }
                _connectPanel.Connect(NetAction.GAME_HERO_UP, new GetNetActionData(GNID_Forge), NCDCallback_HeroUp);
            }
            else
            {
                _connectPanel.Connect(NetAction.GAME_HERO_UP, new GetNetActionData(GNID_Forge), NCDCallback_HeroUp);
            }
        }
        else if (invenNow.type == KGameDefine.InventoryType.PET)
        {
            if (material != null && material[1] != null)
            {
                _connectPanel.Connect(NetAction.GAME_HERO_UP, new GetNetActionData(GNID_Forge), NCDCallback_HeroUp);
            }
            else
            {
                InitMatNotEnoughInfo();
            }
        }
        else if (invenNow.type == KGameDefine.InventoryType.GEM)
        {
            if (invenNow.level >= KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_LIMIT"].toInt())
            {
                _connectPanel.mSimpleMessageDialog.SimpleShow("已经到最高等级");
            }
            else if (material != null && material[0] != null)
            {
                _connectPanel.Connect(NetAction.GAME_HERO_UP, new GetNetActionData(GNID_Forge), NCDCallback_HeroUp);
            }
            else
            {
                InitMatNotEnoughInfo();
            }
        }
    }

    /// <summary>
    /// Grade 5 is the ceiling: clicks at or above it do nothing, matching max_label in
    /// InitGradeUpMatList. Otherwise the request goes out only when the last entry of
    /// GetGradeUpMaterial is filled.
    /// </summary>
    private void HeroGradeUpButtonOnClick(GameObject sender)
    {
        if (GetNowInvenData() == null)
        {
            _connectPanel.mSimpleMessageDialog.SimpleShow("请先选择要升级的物品");
            return;
        }
        InventoryBase invenNow = GetNowInvenData();
        InventoryBase[] material = GetGradeUpMaterial();
        if (invenNow.type == KGameDefine.InventoryType.HERO)
        {
            InventoryHero invenNowHero = new InventoryHero(invenNow);

            if(invenNowHero.grade >= 5)
            {
                return;
            }

            if (material != null && material[material.Length - 1] != null)
            {
                _connectPanel.Connect(NetAction.GAME_HERO_GRADE_UP, new GetNetActionData(GNID_Forge), NCDCallback_HeroGradeUp);
            }
            else
            {
                InitMatNotEnoughInfo();
            }
        }
    }

    private void HeroProtectUpButtonOnClick(GameObject sender)
    {
        // Protected level-up: the gold price is checked first, before the selection, so a player
        // without enough gold sees the gold message even with nothing selected.
        if (ValvaVio_Caches.sCharData.mGold < KGameData.sJsObjData_GameStaticValues["SYNTHESIS_PROTECT"].toInt())
        {
            _connectPanel.messageDialog.ShowLackGold();
            return;
        }
        if (GetNowInvenData() == null)
        {
            _connectPanel.mSimpleMessageDialog.SimpleShow("请先选择要升级的物品");
            return;
        }
        InventoryBase invenNow = GetNowInvenData();
        InventoryBase[] material = GetMaterial();
        if (invenNow.type == KGameDefine.InventoryType.HERO)
        {
            InventoryHero invenNowHero = new InventoryHero(invenNow);
            int heroPointNum = invenNowHero.GetHeroUpHeroPointNum();
            int matNum = invenNowHero.GetHeroUpMatNum();
            if (heroPointNum > 0 && ValvaVio_Caches.sCharData.mHeroPoint < heroPointNum)
            {
                _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_HEROUP_LACK_HP", KGameDefine.HERO_POINT_NAME, KGameDefine.HERO_POINT_NAME));
            }
            else if (matNum > 0)
            {
                if (material == null || material[matNum - 1] == null)
                {
                    InitMatNotEnoughInfo();
                    return;
                }
                // Sending waits for the pay confirmation panel, keyed FORGE_HERO_UP; its callback
                // ProtectHeroUp makes the request.
                _connectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.FORGE_HERO_UP, "确定保护升级吗?",
                    new CommCallback(ProtectHeroUp));
            }
            else
            {
                _connectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.FORGE_HERO_UP, "确定保护升级吗?",
                    new CommCallback(ProtectHeroUp));
            }
        }
        else if (invenNow.type == KGameDefine.InventoryType.PET 
                 || invenNow.type == KGameDefine.InventoryType.GEM)
        {
            // Pets and gems need the last entry of GetMaterial filled: the second copy for a pet,
            // the only one for a gem.
            if (material != null && material[material.Length - 1] != null)
            {
                _connectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.FORGE_HERO_UP, "确定保护升级吗?",
                    new CommCallback(ProtectHeroUp));
            }
            else
            {
                InitMatNotEnoughInfo();
            }
        }
    }

    /// <summary>
    /// Sends with a failure callback so the confirmation panel closes on error; the success handler
    /// closes it as well.
    /// </summary>
    void ProtectHeroUp()
    {
        _connectPanel.Connect(NetAction.GAME_HERO_UP_PROTECTED, 
                              new GetNetActionData(GNID_Forge), 
                              new NetConnectSuccesCallback(NCDCallback_HeroProtectUp),
                              new CommCallback(FailedCallback));
    }

    void FailedCallback()
    {
        _connectPanel.GetPayConfirmPanel().Close();
    }
    
    private void NCDCallback_HeroUp(LitJson.JsonData jsonData)
    {
        // The result is stored in a field because HeroUpEnd reads it after a delay.
        _heroup_result = jsonData["result"].toInt();
        
        // up_num feeds GetHeroUpCostMoney, so each reply raises the next displayed cost by
        // SYNTHESIS_COST_INCRE before the activity ratio.
        Summer_Cache.forgeCountCache.up_num++;

		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		InventoryBase invenNow = GetNowInvenData();
		// Merging a gem takes two gems of its level. When the selected stack holds two or fewer it
		// can be used up, so the selection moves to the first slot in update_inven before two gems
		// of the old level are removed locally.
		if(invenNow.type == KGameDefine.InventoryType.GEM)
		{
			if(jsonData.Contains("update_inven") && invenNow.num <= 2)
			{
				_now_selected_slot = jsonData["update_inven"][0]["slot_num"].toInt();
			}
			Summer_Cache.inventoryData.ReduceGem(invenNow.id, invenNow.level, 2);
		}
		else
		{
			// Consumed hero or pet copies are listed by slot in cost_mat and removed from the
			// local list.
			if(jsonData.Contains("cost_mat"))
			{
				int costCount = jsonData["cost_mat"].Count;
				for(int i=0; i<costCount; i++)
				{
					int costSlot = jsonData["cost_mat"][i]["sid"].toInt();
					Summer_Cache.inventoryData.inventoryList[costSlot] = null;
				}
			}
		}
		
		int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}
		Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
		// Applied after the local removals so the reply's own slot data ends up in the cache.
		Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		
		if(_heroup_result > 0)
        {
            _right_hero_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = "升级成功";
        }
        else
        {
            _right_hero_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = KGameDefine.RED_WORD + "升级失败";
        }
		
		// The material effects start now; the cells are rebuilt only when HeroUpEnd runs.
		if(!IsNull(_material_list))
		{
			for(int i=0; i<_material_list.Count; i++)
			{
				_material_list[i].effect.Play();
			}
		}
		// HeroUpEnd runs 1.2 seconds later so the material effects can show before their cells are
		// destroyed and rebuilt.
		KDelayEventExecutor.sDelayExecute(HeroUpEnd, 1.2f);
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickHeroUp);
		
		string[] tips1={"宠物、宝石也都可以在这里合成的哦"};	
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_CloseHeroUp, tips1, _forgeWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject);
        // Closes the pay confirmation panel whether or not this reply came through it.
        _connectPanel.GetPayConfirmPanel().Close();
    }

    /// <summary>
    /// Grade-up reply: removes the copies listed in cost_mat, applies the hero and inventory
    /// updates, writes the result text and defers the redraw to HeroGradeUpEnd by 1.2 seconds.
    /// </summary>
    private void NCDCallback_HeroGradeUp(LitJson.JsonData jsonData)
    {
        _heroup_result = jsonData["result"].toInt();
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        if (jsonData.Contains("cost_mat"))
        {
            int costCount = jsonData["cost_mat"].Count;
            for (int i = 0; i < costCount; i++)
            {
                int costSlot = jsonData["cost_mat"][i]["sid"].toInt();
                Summer_Cache.inventoryData.inventoryList[costSlot] = null;
            }
        }
        int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
        if (jsonData.Contains("update_hero"))
        {
            Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
        }
        Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
        Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
        if (_heroup_result > 0)
        {
            _right_grade_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = "升级成功";
        }
        else
        {
            _right_grade_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = KGameDefine.RED_WORD + "升级失败";
        }

        if (!IsNull(_material_list))
        {
            for (int i = 0; i < _material_list.Count; i++)
            {
                _material_list[i].effect.Play();
            }
        }
        KDelayEventExecutor.sDelayExecute(HeroGradeUpEnd, 1.2f);
    }

    /// <summary>
    /// Protected level-up reply. The up_num counter and character data update on every reply, but
    /// materials and inventory change locally only on success.
    /// </summary>
    private void NCDCallback_HeroProtectUp(LitJson.JsonData jsonData)
    {
        _heroup_result = jsonData["result"].toInt();
        
        Summer_Cache.forgeCountCache.up_num++;

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		InventoryBase invenNow = GetNowInvenData();

		// On success the flow matches NCDCallback_HeroUp with a delayed redraw; on failure the
		// result text turns red and HeroUpEnd redraws at once.
		if(_heroup_result>0)
		{
			// For gems the selection always follows the first slot in update_inven when the reply
			// carries one, without the stack size check the plain path makes.
			if(invenNow.type == KGameDefine.InventoryType.GEM)
			{
				if(jsonData.Contains("update_inven"))
				{
					_now_selected_slot = jsonData["update_inven"][0]["slot_num"].toInt();
				}
				Summer_Cache.inventoryData.ReduceGem(invenNow.id, invenNow.level, 2);
			}
			else
			{
				if(jsonData.Contains("cost_mat"))
				{
					int costCount = jsonData["cost_mat"].Count;
					for(int i=0; i<costCount; i++)
					{
						int costSlot = jsonData["cost_mat"][i]["sid"].toInt();
						Summer_Cache.inventoryData.inventoryList[costSlot] = null;
					}
				}
			}
			
			if(jsonData.Contains("update_hero"))
			{
				int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
				Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
				Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
			}
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
			
			_right_hero_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = "升级成功";
			if(!IsNull(_material_list))
			{
				for(int i=0; i<_material_list.Count; i++)
				{
					_material_list[i].effect.Play();
				}
			}
			KDelayEventExecutor.sDelayExecute(HeroUpEnd, 1.2f);
		}
		else
		{
			_right_hero_up.transform.FindChild("ResultLabel").GetComponent<UILabel>().text = KGameDefine.RED_WORD + "升级失败";
			HeroUpEnd();
		}
		
		if(!IsNull(_material_list))
		{
			for(int i=0; i<_material_list.Count; i++)
			{
				_material_list[i].effect.Play();
			}
		}
		// Closes the confirmation panel that ProtectHeroUp was opened from.
		_connectPanel.GetPayConfirmPanel().Close();
    }


	/// <summary>
	/// Runs after the delay: rebuilds the left panel, plays the effect only on success, redraws the
	/// item (gems by type and id with a "+level" label, others by slot), rebuilds the material
	/// cells from a fresh GetMaterial and refreshes the cost and balances. Requires a selection.
	/// </summary>
	private void HeroUpEnd()
	{
		InitLeftPanel();
		
		if(_heroup_result > 0)
		{
			_hero_up_effect.Play();
		}
		InventoryGrid invenGrid = _right_hero_up.transform.FindChild("UpEquip").FindChild("UpEquipment").GetComponent<InventoryGrid>();
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow.type == KGameDefine.InventoryType.GEM)
		{
			invenGrid.SetInventoryData(invenNow.type, invenNow.id);
			if(invenNow.level > 0)
			{
				invenGrid.SetCornerLabel(InventoryGrid.Label_Position.TOP_LEFT, "+" + invenNow.level);
			}
		}
		else
		{
			invenGrid.SetInventoryData(invenNow.slot_id);
		}
		_pet_rare_up_info.SetActive(false);
		// Materials are gathered again because the reply changed the inventory.
		InventoryBase[] material = GetMaterial();
		InitMatList(invenNow, material);
		
		UIEventListener.Get(_right_hero_up.transform.FindChild("UpButton").gameObject).onClick = HeroUpButtonOnClick;
		int cost = GetHeroUpCostMoney();
		if(cost<0) cost = 0;
		_right_hero_up.transform.FindChild("CostMoney").FindChild("CostWord").GetComponent<UILabel>().text = "" + cost;
		CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
		
		CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
		// The item slot here shows the hero point balance, as the level-up panel does.
		CostPanel.transform.FindChild("Item").FindChild("ItemWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mHeroPoint;
	}

    /// <summary>
    /// Grade-up counterpart of HeroUpEnd: redraws the left panel, the material row from a fresh
    /// GetGradeUpMaterial and the hero cell; the shared hero-up effect plays only on success.
    /// </summary>
    private void HeroGradeUpEnd()
    {
        InitLeftPanel();

        if (_heroup_result > 0)
        {
            _hero_up_effect.Play();
        }
        InventoryGrid invenGrid = _right_grade_up.transform.FindChild("UpEquip").FindChild("UpEquipment").GetComponent<InventoryGrid>();
        InventoryBase invenNow = GetNowInvenData();

        InventoryBase[] material = GetGradeUpMaterial();
        InitGradeUpMatList(invenNow, material);

        invenGrid.SetInventoryData(invenNow.slot_id);
    }
	
	//gem
	
	private void GemInit(InventoryEquip invenEquip, int i)
	{
		// Ignores indexes outside 0 to 3. gems_id[i] encodes the hole: -99 for a hole not made
		// yet, any other negative for an empty hole, zero or more for the set gem's id.
		if(i < 0 || i >= 4) return;
		if(invenEquip.gems_id[i] == -99)
		{
			//hole not made yet
			_gem_empty[i].SetActive(true);
			_gem_none[i].SetActive(true);
			_gem_inven[i].gameObject.SetActive(false);
			_gem_word[i].gameObject.SetActive(true);
			_gem_action_button[i].SetActive(true);
			_gem_select_button[i].SetActive(false);
			_gem_word[i].text = KMulLanguage.sGetText("S_FORGE_UNGEM");
			_gem_action_button[i].transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_MAKE_HOLE");
			UIEventListener.Get(_gem_action_button[i]).onClick = GemMakeHoleOnClick;
		}
		else if(invenEquip.gems_id[i] < 0)
		{
			//empty hole
			_gem_empty[i].SetActive(true);
			_gem_none[i].SetActive(false);
			_gem_inven[i].gameObject.SetActive(false);
			_gem_word[i].gameObject.SetActive(false);
			_gem_action_button[i].SetActive(false);
			// For an empty hole only the select button shows; the action button gets its fill
			// label and GemSetOnClick but stays hidden.
			_gem_select_button[i].SetActive(true);
			_gem_action_button[i].transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FILL_GEM");
			UIEventListener.Get(_gem_select_button[i]).onClick = GemSelectOnClick;
			UIEventListener.Get(_gem_action_button[i]).onClick = GemSetOnClick;
		}
		else
		{
			_gem_empty[i].SetActive(false);
			_gem_none[i].SetActive(false);
			_gem_inven[i].gameObject.SetActive(true);
			_gem_word[i].gameObject.SetActive(true);
			_gem_action_button[i].SetActive(true);
			_gem_select_button[i].SetActive(false);
			// A set gem is drawn by type and id with its value text from gems_value, and the
			// action button becomes the unload button.
			_gem_inven[i].SetInventoryData(KGameDefine.InventoryType.GEM, invenEquip.gems_id[i]);
			_gem_word[i].text = invenEquip.gems_value[i];
			_gem_action_button[i].transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_UNLOAD_GEM");
			UIEventListener.Get(_gem_action_button[i]).onClick = GemDigOnClick;
		}
	}
	
	private void GemMakeHoleOnClick(GameObject sender)
	{
		InventoryBase invenNow = GetNowInvenData();
		string gemName = sender.transform.parent.name;
		// The button's parent is named "GemN", so "Gem3" gives hole 2.
		_gem_hole = int.Parse(gemName.Substring("Gem".Length)) - 1;
		// The make-hole item depends on the equipment's level band; -1 means no equipment is
		// selected and shows the no-equipment message.
		int itemID = GetGemMakeItemID();
		if(itemID >= 0)
		{
			string itemName = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.ITEM, itemID);
			// An owned item means a plain confirmation. Otherwise the item's gold price is checked
			// against the player's gold, and the confirmation states that price.
			if(Summer_Cache.inventoryData.GetItemNum(itemID) > 0)
			{
				_connectPanel.messageDialog.Show(KMulLanguage.sGetText("M_FORGE_NOTICE_MAKE_HOLE", itemName), new CommCallback(CommitMakeHole), new CommCallback(CancelShow));
			}
			else
			{
				int goldPrice = KGameData.sJSData_ItemData[itemID]["gold_price"].toInt();
				if(ValvaVio_Caches.sCharData.mGold < goldPrice)
				{
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_LACK", itemName));
				}
				else
				{
					_connectPanel.messageDialog.Show("确定使用" + KGameDefine.LABEL_COLOR_GOLD + goldPrice + KGameDefine.GOLD_NAME + "[-]开孔吗？", new CommCallback(CommitMakeHole), new CommCallback(CancelShow));
				}
			}
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_EQUIP"));
		}
	}
	
	/// <summary>
	/// Sent only from the confirmation dialog; GNID_MakeHole adds the hole picked in
	/// GemMakeHoleOnClick.
	/// </summary>
	private void CommitMakeHole()
	{
		_connectPanel.Connect(NetAction.GAME_GEM_MAKE, new GetNetActionData(GNID_MakeHole), NCDCallback_MakeHole);
	}
	
	private void CancelShow()
	{}
	
	/// <summary>
	/// Request body: selected equipment slot and the zero-based hole.
	/// </summary>
	private string GNID_MakeHole()
	{
		SimpleJSON.JSONClass json=new SimpleJSON.JSONClass();
		json["slot_at"].AsInt = _now_selected_slot;
		json["hole_at"].AsInt = _gem_hole;
		return json.ToJsonString();
	}
	
	private void NCDCallback_MakeHole(LitJson.JsonData jsonData)
	{
		// The item is reduced by one locally when the equipment maps to a make-hole item id, then
		// update_inven is applied if present.
		int itemID = GetGemMakeItemID();
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		if(itemID >= 0)
		{
			Summer_Cache.inventoryData.ReduceItem(itemID, 1);
		}
		if(jsonData.Contains("update_inven"))
		{
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		}
		// The hole is copied before InitRightContent, which resets _gem_hole to -1, and its effect
		// is played after InitEffects so it is not stopped again.
		int hole = _gem_hole;
		_gem_hole = -1;
		InitRightContent();
		InitEffects();
		_gem_effect[hole].Play();
	}
	
	/// <summary>
	/// Opens the gem selector for the clicked hole: clears any earlier pick and its detail view,
	/// then rebuilds the pages from the gems returned by the filter.
	/// </summary>
	private void GemSelectOnClick(GameObject sender)
	{
		InventoryBase invenNow = GetNowInvenData();
		string gemName = sender.transform.parent.name;
		_gem_hole = int.Parse(gemName.Substring("Gem".Length)) - 1;
		_gem_select.SetActive(true);
		_selectedGemNum = -1;
		_selectedGemSlotID = -1;
		
		Transform stretchPart = _gem_select.transform.FindChild("StretchPart");
		GameObject closeButton = stretchPart.FindChild("BG").FindChild("CloseButton").gameObject;
		UIEventListener.Get(closeButton).onClick = SelectCloseOnClick;
		GameObject okButton = stretchPart.FindChild("FilteredEquipment").FindChild("OperateBtns").FindChild("ShowBtn").gameObject;
		okButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FILL_GEM");
		UIEventListener.Get(okButton).onClick = GemSelectOKOnClick;
		stretchPart.FindChild("FilteredEquipment").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_FORGE_SELECT_GEM");
		
		GameObject infoLabel = _gem_select.transform.FindChild("SelectedDragInfo").FindChild("Content").FindChild("InfoLabel").gameObject;
		GameObject itemData = stretchPart.FindChild("SelectedData").FindChild("EquipedItemData").gameObject;
		UILabel nameLabel = itemData.transform.FindChild("NameLabel").GetComponent<UILabel>();
		nameLabel.text = "";
		InventoryGrid selectedGrid = itemData.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		selectedGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
		selectedGrid.SetSelected(false);
		infoLabel.GetComponent<UILabel>().text = "";
		
		// Gems are filtered with the GEM type and the ACCESSORY kind argument.
		_filteredInven = Summer_Cache.inventoryData.GetFilteredInventory(KGameDefine.InventoryType.GEM, KGameDefine.EquipKindEN.ACCESSORY);
		// Old pages are detached and destroyed before new ones are cloned, so the grid never holds
		// stale pages.
		for(int i=0; i<_select_grids.Count; i++)
		{
			GameObject oldGrid = (GameObject)_select_grids[i];
			oldGrid.transform.parent = null;
			Destroy(oldGrid);
		}
		_select_grids.Clear();
		
		// Ceiling division by 12 cells: 25 gems give (25 + 11) / 12 = 3 pages; with no gems the 0
		// is raised to 1 so an empty page still shows.
		int pageNum = (_filteredInven.Count + 12 - 1) / 12;
		if(pageNum <= 0) pageNum = 1;
		int count = 0;
		for(int i=0; i<pageNum; i++)
		{
			GameObject page = (GameObject)Instantiate(_cObj);
			page.SetActive(true);
			page.name = "EquipmentGrid" + (i + 1);
			page.transform.parent = _gem_select.transform.FindChild("EquipContent").FindChild("Grids");
			page.transform.localScale = Vector3.one;
			page.transform.localPosition = new Vector3(0, 0, -10);
			_select_grids.Add(page);
			InventoryGrid[] grids = page.GetComponentsInChildren<InventoryGrid>();
			for(int j=0; j<grids.Length; j++)
			{
				grids[j].SetSelected(false);
				UIEventListener.Get(grids[j].gameObject).onClick = EquipGridOnClick;
				if(count < _filteredInven.Count)
				{
					// The index i * grids.Length + j matches the click handler's page * 12 + cell
					// only while each page template holds exactly 12 cells.
					InventoryBase gemData = (InventoryBase)_filteredInven[i * grids.Length + j];
					grids[j].SetInventoryData(gemData.slot_id);
				}
				else
				{
					grids[j].SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				}
				count++;
			}
		}
		// Asks the grid to reposition its new pages and scrolls the panel back to the start.
		_gem_select.transform.FindChild("EquipContent").FindChild("Grids").GetComponent<UIGrid>().repositionNow = true;
		_gem_select.transform.FindChild("EquipContent").GetComponent<UIDraggablePanel>().ResetPosition();
		InitEffects();
	}
	
	private void GemSelectOKOnClick(GameObject sender)
	{
		// Proceeds only when the picked slot still holds a gem. Every hole is redrawn from the
		// equipment, then the picked gem is previewed in the active hole before the request goes
		// out; GemSetFailed redraws the holes if it fails.
		InventoryBase selectedGem = Summer_Cache.inventoryData.GetSlotAt(_selectedGemSlotID);
		if(selectedGem != null && selectedGem.type == KGameDefine.InventoryType.GEM)
		{
			InventoryEquip invenEquip = new InventoryEquip(GetNowInvenData());
			for(int i=0; i<invenEquip.gems_id.Length; i++)
			{
				GemInit(invenEquip, i);
			}
			_gem_empty[_gem_hole].SetActive(false);
			_gem_none[_gem_hole].SetActive(false);
			_gem_inven[_gem_hole].gameObject.SetActive(true);
			_gem_inven[_gem_hole].SetInventoryData(_selectedGemSlotID);
			_gem_select.SetActive(false);
			
			if(_selectedGemSlotID >= 0)
			{
				InventoryBase gemData = Summer_Cache.inventoryData.GetSlotAt(_selectedGemSlotID);
				if(gemData != null && gemData.type == KGameDefine.InventoryType.GEM)
				{
					_connectPanel.Connect(NetAction.GAME_GEM_SET, new GetNetActionData(GNID_GemSet), new NetConnectSuccesCallback(NCDCallback_GemSet), new CommCallback(GemSetFailed));
				}
				else
				{
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_GEM_ERROR"));
				}
			}
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_GEM"));
		}
	}
	
	private void EquipGridOnClick(GameObject sender)
	{
		// Cell "InventoryGrid5" on page "EquipmentGrid2" gives 1 * 12 + 4 = 16; an index past the
		// filtered list means an empty cell and the click is ignored.
		int gridIndex = int.Parse(sender.name.Substring("InventoryGrid".Length)) - 1;
		int pageIndex = int.Parse(sender.transform.parent.name.Substring("EquipmentGrid".Length)) - 1;
		int num = pageIndex * 12 + gridIndex;
		if(num >= _filteredInven.Count) return;
		
		InventoryBase gemData = (InventoryBase)_filteredInven[num];
		int slotID = gemData.slot_id;
		GameObject infoLabel = _gem_select.transform.FindChild("SelectedDragInfo").FindChild("Content").FindChild("InfoLabel").gameObject;
		GameObject itemData = _gem_select.transform.FindChild("StretchPart").FindChild("SelectedData").FindChild("EquipedItemData").gameObject;
		
		UILabel nameLabel = itemData.transform.FindChild("NameLabel").GetComponent<UILabel>();
		nameLabel.text = Summer_Cache.inventoryData.GetInvenName(slotID);
		InventoryGrid selectedGrid = itemData.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		selectedGrid.SetInventoryData(gemData.type, gemData.id);
		selectedGrid.SetSelected(true);
		infoLabel.GetComponent<UILabel>().text = Summer_Cache.inventoryData.GetInvenDesc(slotID);
		
		// Reverses the same arithmetic to unhighlight the previous pick: index 16 gives page 2 and
		// cell 5.
		if(_selectedGemNum != -1)
		{
			int oldPage = _selectedGemNum / 12 + 1;
			int oldGrid = _selectedGemNum % 12 + 1;
			GameObject oldObj = _gem_select.transform.FindChild("EquipContent").FindChild("Grids").FindChild("EquipmentGrid" + oldPage).FindChild("InventoryGrid" + oldGrid).gameObject;
			oldObj.GetComponent<InventoryGrid>().SetSelected(false);
		}
		_selectedGemNum = num;
		_selectedGemSlotID = slotID;
		sender.GetComponent<InventoryGrid>().SetSelected(true);
	}
	
	/// <summary>
	/// Closes the selector without setting anything: holes are redrawn from the equipment and the
	/// active hole and picked gem are cleared.
	/// </summary>
	private void SelectCloseOnClick(GameObject sender)
	{
		InventoryEquip invenEquip = new InventoryEquip(GetNowInvenData());
		for(int i=0; i<invenEquip.gems_id.Length; i++)
		{
			GemInit(invenEquip, i);
		}
		_gem_select.SetActive(false);
		_gem_hole = -1;
		_selectedGemSlotID = -1;
	}
	
	/// <summary>
	/// Failure callback of the gem-set request; restoring the holes undoes the preview drawn in
	/// GemSelectOKOnClick.
	/// </summary>
	private void GemSetFailed()
	{
		SelectCloseOnClick(null);
	}
	
	private void GemSetOnClick(GameObject sender)
	{
		string gemName = sender.transform.parent.name;
		int hole = int.Parse(gemName.Substring("Gem".Length)) - 1;
		// Setting works only on the hole the selector was opened for; any other hole shows the
		// no-gem message.
		if(hole != _gem_hole)
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_GEM"));
			return;
		}
		if(_selectedGemSlotID >= 0)
		{
			InventoryBase gemData = Summer_Cache.inventoryData.GetSlotAt(_selectedGemSlotID);
			if(gemData != null && gemData.type == KGameDefine.InventoryType.GEM)
			{
				_connectPanel.Connect(NetAction.GAME_GEM_SET, new GetNetActionData(GNID_GemSet), new NetConnectSuccesCallback(NCDCallback_GemSet), new CommCallback(GemSetFailed));
			}
			else
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_GEM_ERROR"));
			}
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_GEM"));
		}
	}
	
	/// <summary>
	/// Request body: equipment slot, target hole and the slot of the gem to set.
	/// </summary>
	private string GNID_GemSet()
	{
		SimpleJSON.JSONClass json=new SimpleJSON.JSONClass();
		json["slot_at"].AsInt = _now_selected_slot;
		json["hole_at"].AsInt = _gem_hole;
		json["gem_slot_at"].AsInt = _selectedGemSlotID;
		return json.ToJsonString();
	}
	
	private void NCDCallback_GemSet(LitJson.JsonData jsonData)
	{
		// Takes one gem from the picked stack locally, or empties the slot when it held the last
		// one, before update_inven is applied.
		if(Summer_Cache.inventoryData.inventoryList[_selectedGemSlotID].num > 1)
		{
			Summer_Cache.inventoryData.inventoryList[_selectedGemSlotID].num -= 1;
		}
		else
		{
			Summer_Cache.inventoryData.inventoryList[_selectedGemSlotID] = null;
		}
		if(jsonData.Contains("update_inven"))
		{
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		}
		int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}
		Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
		InventoryEquip invenEquip = new InventoryEquip(GetNowInvenData());
		// The hole is copied before the redraw resets _gem_hole, then its effect plays once
		// effects have been stopped.
		int hole = _gem_hole;
		_gem_hole = -1;
		_selectedGemSlotID = -1;
		InitRightContent();
		InitEffects();
		_gem_effect[hole].Play();
	}
	
	private void GemDigOnClick(GameObject sender)
	{
		InventoryBase invenNow = GetNowInvenData();
		string gemName = sender.transform.parent.name;
		_gem_hole = int.Parse(gemName.Substring("Gem".Length)) - 1;
		// The unload cost depends on the equipment's level band; the confirmation is offered only
		// when the player has at least that much money.
		int cost = GetGemDigCostMoney();
		if(ValvaVio_Caches.sCharData.mMoney >= cost)
		{
			_connectPanel.messageDialog.Show(KMulLanguage.sGetText("M_FORGE_GEM_UNLOAD", cost), new CommCallback(CommitDig), new CommCallback(CancelShow), UIWidget.Pivot.Center);
		}
		else
		{
			_connectPanel.messageDialog.ShowLackMoney();
		}
	}
	
	private void CommitDig()
	{
		_connectPanel.Connect(NetAction.GAME_GEM_DIG, new GetNetActionData(GNID_GemDig), NCDCallback_GemDig);
	}
	
	/// <summary>
	/// Request body: selected equipment slot and the zero-based hole to empty.
	/// </summary>
	private string GNID_GemDig()
	{
		SimpleJSON.JSONClass json=new SimpleJSON.JSONClass();
		json["slot_at"].AsInt = _now_selected_slot;
		json["hole_at"].AsInt = _gem_hole;
		return json.ToJsonString();
	}
	
	/// <summary>
	/// Applies the inventory and hero updates, then redraws the holes directly instead of calling
	/// InitRightContent, and refreshes the gem item count and the money balance.
	/// </summary>
	private void NCDCallback_GemDig(LitJson.JsonData jsonData)
	{
		if(jsonData.Contains("update_inven"))
		{
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		}
		int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}
		Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
		InventoryEquip invenEquip = new InventoryEquip(GetNowInvenData());
		for(int i=0; i<invenEquip.gems_id.Length; i++)
		{
			GemInit(invenEquip, i);
		}
		_gem_hole = -1;
		_selectedGemSlotID = -1;
		int digItemID = GetEquipDigItemID();
		int haveNum = Summer_Cache.inventoryData.GetItemNum(digItemID);
		ItemCostPanel.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.ITEM, digItemID, 35);
		ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveNum;
		// Character data is reloaded from the reply just before the money label is written.
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
	}
	
	//equip refresh
	
	private void EquipRefreshButtonOnClick(GameObject sender)
	{
		// Shows the current stats as the before value and sends the refresh; no cost is checked on
		// this side.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow != null && invenNow.type == KGameDefine.InventoryType.EQUIP)
		{
			UILabel refreshBefore = _right_equip_refresh.transform.FindChild("BeforeValue").GetComponent<UILabel>();
			refreshBefore.text = Summer_Cache.inventoryData.GetEquipDataDesc(_now_selected_slot, invenNow.id)[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD];
			_connectPanel.Connect(NetAction.GAME_EQUIP_REFRESH, new GetNetActionData(GNID_Forge), NCDCallback_EquipRefresh);
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_EQUIP"));
		}
	}
	
	/// <summary>
	/// Saving needs a refresh result waiting in memCachedEquip; without one the player is told to
	/// refresh first.
	/// </summary>
	private void AddButtonOnClick(GameObject sender)
	{
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow != null && invenNow.type == KGameDefine.InventoryType.EQUIP)
		{
			if(memCachedEquip != null)
			{
				_connectPanel.Connect(NetAction.GAME_FORGE_EQUIP_REFRESH_ADD, new GetNetActionData(GNID_Forge), NCDCallback_AddRefresh);
			}
			else
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow("请先洗练");
			}
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_EQUIP"));
		}
	}
	
	private void NCDCallback_EquipRefresh(LitJson.JsonData jsonData)
	{
		// Money is reloaded only when the reply carries it; the item reduction below is outside
		// that if and runs whenever a refresh item id exists.
		if(jsonData.Contains("money"))
			ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		int itemID = GetEquipRefreshItemID();
		if(itemID >= 0)
		{
			Summer_Cache.inventoryData.ReduceItem(itemID, 1);
		}
		// The new roll arrives as result and is wrapped in a display-only InventoryBase with the
		// equipment's id, so GetEquipDataDesc can describe it without changing the real equipment
		// until the player saves.
		string result = jsonData["result"].toString();
		memCachedEquip = new InventoryBase();
		memCachedEquip.type = KGameDefine.InventoryType.EQUIP;
		memCachedEquip.id = GetNowInvenData().id;
		memCachedEquip.data = result;
		UILabel refreshLater = _right_equip_refresh.transform.FindChild("LaterValue").GetComponent<UILabel>();
		refreshLater.text = Summer_Cache.inventoryData.GetEquipDataDesc(memCachedEquip)[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD];
		
		// When no refresh item is left, the cost switches to money and the item count shows 0.
		int haveNum = Summer_Cache.inventoryData.GetItemNum(itemID);
		if(haveNum > 0)
		{
			_right_equip_refresh_money.SetActive(false);
			_right_equip_refresh_item.SetActive(true);
			KIconTextureSprite[] itemTxs = _right_equip_refresh_item.GetComponentsInChildren<KIconTextureSprite>();
			for(int rtti = 0; rtti < itemTxs.Length; rtti++)
			{
				itemTxs[rtti].Init(KGameDefine.InventoryType.ITEM, itemID, 35);
			}
			_right_equip_refresh.transform.FindChild("CostWord").GetComponent<UILabel>().text = "1";
			ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveNum;
		}
		else
		{
			_right_equip_refresh_money.SetActive(true);
			_right_equip_refresh_item.SetActive(false);
			int cost = GetEquipRefreshCostMoney();
			if(cost<0) cost = 0;
			_right_equip_refresh.transform.FindChild("CostWord").GetComponent<UILabel>().text = "" + cost;
			ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "0";
		}
		CostPanel.transform.FindChild("Money").FindChild("MoneyWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mMoney;
		_equip_refresh_effect.Play();
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_RefreshClickEquipRefresh);
		string[] tips = new string[]{"洗炼的结果要记得保存哦"};
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickConfirm, tips, _right_equip_refresh.transform.FindChild("AddButton").gameObject);
	}
	
	/// <summary>
	/// Save reply: applies hero and inventory updates, drops the cached roll, advances the refresh
	/// tutorial to the close button and redraws both panels.
	/// </summary>
	private void NCDCallback_AddRefresh(LitJson.JsonData jsonData)
	{
		int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}
		Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
		if(jsonData.Contains("update_inven"))
		{
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		}
		memCachedEquip = null;
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_RefreshClickConfirm);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickClose, null, _forgeWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject);
		InitLeftPanel();
		InitRightContent();
	}
	
	//equip magic
	
	private void EquipMagicButtonOnClick(GameObject sender)
	{
		// Shows the current magic as the before value, then sends at once when a magic item is
		// owned, or offers to pay its gold price instead when the player has enough gold.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow != null && invenNow.type == KGameDefine.InventoryType.EQUIP)
		{
			string[] descs = Summer_Cache.inventoryData.GetEquipDataDesc(_now_selected_slot);
			UILabel beforeLabel = _right_hero_magic.transform.FindChild("BeforeValue").GetComponent<UILabel>();
			beforeLabel.text = descs[CharInventoryData.INVEN_DATA_DESC_INDEX_MAGIC];
			beforeLabel.text = beforeLabel.text.Replace("\n", "");
			if(beforeLabel.text.IndexOf('(') > 0)
			{
				beforeLabel.text = beforeLabel.text.Insert(beforeLabel.text.IndexOf('('), "\n");
			}
			if(beforeLabel.text.Trim() == string.Empty)
			{
				beforeLabel.text = KMulLanguage.sGetText("S_FORGE_UNMAGIC");
			}
			int itemID = GetEquipMagicItemID();
			if(Summer_Cache.inventoryData.GetItemNum(itemID) <= 0)
			{
				// The gold price comes from the item data table entry of the magic item.
				int goldPrice = KGameData.sJSData_ItemData[itemID]["gold_price"].toInt();
				if(ValvaVio_Caches.sCharData.mGold < goldPrice)
				{
					string itemName = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.ITEM, itemID);
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_LACK", itemName));
				}
				else
				{
					_connectPanel.messageDialog.Show(KMulLanguage.sGetText("M_FORGE_MAGIC", goldPrice), new CommCallback(CommitEquipMatic), new CommCallback(CancelShow));
				}
			}
			else
			{
				_connectPanel.Connect(NetAction.GAME_EQUIP_MAGIC, new GetNetActionData(GNID_Forge), NCDCallback_EquipMagic);
			}
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_FORGE_NO_EQUIP"));
		}
	}
	
	/// <summary>
	/// Confirmation callback for paying gold; sends the same request as the item path.
	/// </summary>
	private void CommitEquipMatic()
	{
		_connectPanel.Connect(NetAction.GAME_EQUIP_MAGIC, new GetNetActionData(GNID_Forge), NCDCallback_EquipMagic);
	}
	
	/// <summary>
	/// Magic reply: reloads character data, removes one magic item locally, applies the hero and
	/// inventory updates, then shows the new magic text as the after value.
	/// </summary>
	private void NCDCallback_EquipMagic(LitJson.JsonData jsonData)
	{
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		int itemID = GetEquipMagicItemID();
		if(itemID >= 0)
		{
			Summer_Cache.inventoryData.ReduceItem(itemID, 1);
		}
		int tmpHeroSlotAt = Sky_Caches.heroCache.now_hero_at;
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}
		Sky_Caches.heroCache.now_hero_at = tmpHeroSlotAt;
		if(jsonData.Contains("update_inven"))
		{
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		}
		// The left panel is rebuilt before the description is read, so the after value comes from
		// the updated inventory.
		InitLeftPanel();
		string[] descs = Summer_Cache.inventoryData.GetEquipDataDesc(_now_selected_slot);
		UILabel afterLabel = _right_hero_magic.transform.FindChild("AfterValue").GetComponent<UILabel>();
		afterLabel.text = descs[CharInventoryData.INVEN_DATA_DESC_INDEX_MAGIC];
		afterLabel.text = afterLabel.text.Replace("\n", "");
		if(afterLabel.text.IndexOf('(') > 0)
		{
			afterLabel.text = afterLabel.text.Insert(afterLabel.text.IndexOf('('), "\n");
		}
		int haveNum = Summer_Cache.inventoryData.GetItemNum(itemID);
		ItemCostPanel.transform.FindChild("ItemWord").GetComponent<UILabel>().text = "" + haveNum;
		CostPanel.transform.FindChild("Gold").FindChild("GoldWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mGold;
		_magic_effect.Play();
	}
	
	//cost
	
	private int GetEquipUpCostMoney()
	{
		// Money per enhance, or -1 for no selection or non-equipment. The equipment's
		// level_require picks a band of ten: 35 falls under 40 and uses STRENGTHEN_LV31_COST; 80
		// and above use STRENGTHEN_LV81_COST. The result then passes through the equip-up activity
		// ratio.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null || invenNow.type != KGameDefine.InventoryType.EQUIP) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV61_COST"].toInt();
		if(levelRequire < 10)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV1_COST"].toInt();
		else if(levelRequire < 20)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV11_COST"].toInt();
		else if(levelRequire < 30)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV21_COST"].toInt();
		else if(levelRequire < 40)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV31_COST"].toInt();
		else if(levelRequire < 50)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV41_COST"].toInt();
		else if(levelRequire < 60)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV51_COST"].toInt();
		else if(levelRequire < 70)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV61_COST"].toInt();
		else if(levelRequire < 80)
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV71_COST"].toInt();
		else
			cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV81_COST"].toInt();
		cost = ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.EquipUpMoneyRatio, cost);
		return cost;
	}
	
	private int GetEquipUpItemID()
	{
		// Picks the enhance item id from the level band: below 30 gives 0, below 60 gives 1,
		// otherwise 2; -1 for no selection or non-equipment.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null || invenNow.type != KGameDefine.InventoryType.EQUIP) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int itemID = 2;
		if(levelRequire < 30) itemID = 0;
		else if(levelRequire < 60) itemID = 1;
		else itemID = 2;
		return itemID;
	}
	
	private int GetHeroUpCostMoney()
	{
		// Starts at SYNTHESIS_INIT_COST and grows by SYNTHESIS_COST_INCRE per recorded level-up:
		// with 3 recorded, it is the base plus three increments, before the combine activity
		// ratio.
		int cost = KGameData.sJsObjData_GameStaticValues["SYNTHESIS_INIT_COST"].toInt()
			+ Summer_Cache.forgeCountCache.up_num * KGameData.sJsObjData_GameStaticValues["SYNTHESIS_COST_INCRE"].toInt();
		cost = ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.CombineRatio, cost);
		return cost;
	}
	
	private int GetGemMakeItemID()
	{
		// Make-hole item id by level band: 9 below 30, 10 below 60, otherwise 11; -1 for no
		// selection or non-equipment.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null || invenNow.type != KGameDefine.InventoryType.EQUIP) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int itemID = 11;
		if(levelRequire < 30) itemID = 9;
		else if(levelRequire < 60) itemID = 10;
		else itemID = 11;
		return itemID;
	}
	
	private int GetGemDigCostMoney()
	{
		// Unload cost by level band: LV1 below 30, LV31 below 60, LV61 otherwise; -1 with no
		// selection.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int cost = KGameData.sJsObjData_GameStaticValues["GEM_REMOVE_LV61_COST"].toInt();
		if(levelRequire < 30)
			cost = KGameData.sJsObjData_GameStaticValues["GEM_REMOVE_LV1_COST"].toInt();
		else if(levelRequire < 60)
			cost = KGameData.sJsObjData_GameStaticValues["GEM_REMOVE_LV31_COST"].toInt();
		else
			cost = KGameData.sJsObjData_GameStaticValues["GEM_REMOVE_LV61_COST"].toInt();
		return cost;
	}
	
	private int GetEquipRefreshCostMoney()
	{
		// Refresh money cost by the same three bands; -1 with no selection.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int cost = KGameData.sJsObjData_GameStaticValues["FLASH_LV61_COST"].toInt();
		if(levelRequire < 30)
			cost = KGameData.sJsObjData_GameStaticValues["FLASH_LV1_COST"].toInt();
		else if(levelRequire < 60)
			cost = KGameData.sJsObjData_GameStaticValues["FLASH_LV31_COST"].toInt();
		else
			cost = KGameData.sJsObjData_GameStaticValues["FLASH_LV61_COST"].toInt();
		return cost;
	}
	
	private int GetEquipRefreshItemID()
	{
		// Refresh item id by level band: 3, 4 or 5; -1 with no selection.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int itemID = 5;
		if(levelRequire < 30) itemID = 3;
		else if(levelRequire < 60) itemID = 4;
		else itemID = 5;
		return itemID;
	}
	
	private int GetEquipMagicItemID()
	{
		InventoryBase invenNow = GetNowInvenData();
		// Unlike the other lookups, no selection returns 6, the lowest band's magic item, so the
		// magic panel always has an icon to show; the bands give 6, 7 or 8.
		if(invenNow == null) return 6;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int itemID = 8;
		if(levelRequire < 30) itemID = 6;
		else if(levelRequire < 60) itemID = 7;
		else itemID = 8;
		return itemID;
	}
	
	private int GetEquipDigItemID()
	{
		// Returns the same ids as GetGemMakeItemID for each band, 9, 10 or 11, and -1 with no
		// selection.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow == null) return -1;
		int levelRequire = KGameData.sJSData_EquipInfo[invenNow.id]["level_require"].toInt();
		int itemID = 8;
		if(levelRequire < 30) itemID = 9;
		else if(levelRequire < 60) itemID = 10;
		else itemID = 11;
		return itemID;
	}
	
	//left panel
	
	private void InitLeftPanel()
	{
		// Inventory view: filters the cached inventory by what the current sub-type can work on,
		// then rebuilds 12-cell pages from the _cObj template.
		if(_leftType == LeftType.INVENTORY)
		{
			_invenPanel.SetActive(true);
			_equipedPanel.SetActive(false);
			_invenPanel.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_INVENTORY_EQUIP");
			switch(_subType)
			{
			case SubType.FORGE_EQUIP_UP:
			case SubType.FORGE_EQUIP_REFRESH:
			case SubType.FORGE_GEM:
			case SubType.FORGE_EQUIP_MAGIC:
				_filteredLeftInven = Summer_Cache.inventoryData.GetFilteredInventory(KGameDefine.InventoryType.EQUIP, KGameDefine.EquipKindEN.NONE, false);
				break;
			case SubType.FORGE_HERO_UP:
				KGameDefine.InventoryType[] types = new KGameDefine.InventoryType[]{KGameDefine.InventoryType.HERO, KGameDefine.InventoryType.PET, KGameDefine.InventoryType.GEM};
				_filteredLeftInven = Summer_Cache.inventoryData.GetFilteredInventory(types, KGameDefine.EquipKindEN.NONE, false);
				break;
			case SubType.FORGE_GRADE_UP:
				_filteredLeftInven = Summer_Cache.inventoryData.GetFilteredInventory(KGameDefine.InventoryType.HERO, KGameDefine.EquipKindEN.NONE, false);
				break;
			}
			
			// The drag panel is scrolled back to the start before the pages are replaced.
			GameObject invenSlot = _forgeWindow.transform.FindChild("Inventory").FindChild("Drag").FindChild("InvenSlot").gameObject;
			invenSlot.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
			// Every previous page is detached and destroyed, so this method can be called after
			// each change without building up pages.
			for(int i=0; i<_inventory_grids.Count; i++)
			{
				GameObject oldGrid = (GameObject)_inventory_grids[i];
				oldGrid.transform.parent = null;
				Destroy(oldGrid);
			}
			_inventory_grids.Clear();
			
			// Same ceiling division as the gem selector: a minimum of one page, 12 cells each.
			int pageNum = (_filteredLeftInven.Count + 12 - 1) / 12;
			if(pageNum <= 0) pageNum = 1;
			int count = 0;
			for(int i=0; i<pageNum; i++)
			{
				GameObject page = (GameObject)Instantiate(_cObj);
				page.SetActive(true);
				page.name = "EquipmentGrid" + (i + 1);
				page.transform.parent = invenSlot.transform;
				page.transform.localScale = Vector3.one;
				page.transform.localPosition = new Vector3(0, 0, -10);
				_inventory_grids.Add(page);
				InventoryGrid[] grids = page.GetComponentsInChildren<InventoryGrid>();
				for(int j=0; j<grids.Length; j++)
				{
					grids[j].SetSelected(false);
					UIEventListener.Get(grids[j].gameObject).onClick = InvenOnClick;
					if(count < _filteredLeftInven.Count)
					{
						// Cells are filled by slot id in filtered order; cells past the list end
						// are set to NONE but keep the click handler, which ignores them.
						InventoryBase invenData = (InventoryBase)_filteredLeftInven[i * grids.Length + j];
						grids[j].SetInventoryData(invenData.slot_id);
					}
					else
					{
						grids[j].SetInventoryData(KGameDefine.InventoryType.NONE, 0);
					}
					count++;
				}
			}
			invenSlot.GetComponent<UIGrid>().repositionNow = true;
		}
		else
		{
			_invenPanel.SetActive(false);
			_equipedPanel.SetActive(true);
			// Level-up and grade-up use the avatar and pet cells; every other sub-type uses the
			// eight gear cells.
			if(_subType == SubType.FORGE_HERO_UP || _subType == SubType.FORGE_GRADE_UP)
			{
				_equips.SetActive(false);
				_avatorpet.SetActive(true);
				Transform avatorPet = _forgeWindow.transform.FindChild("Equiped").FindChild("AvatorPet");
				
				// Body slot -10 is the avatar cell and -19 the pet cell of the current hero, the
				// same numbers EquipedOnClick uses.
				int bodySlot = CharInventoryData.GetBodySlot(-10, Sky_Caches.heroCache.now_hero_at);
				GameObject avatorObj = avatorPet.FindChild("Avator").gameObject;
				InventoryBase avator = Summer_Cache.inventoryData.GetEquipedAt(bodySlot);
				int avatorID = -1;
				if(avator != null) avatorID = avator.id;
				if(avatorID >= 0)
				{
					avatorObj.GetComponent<InventoryGrid>().SetInventoryData(bodySlot);
				}
				else
				{
					avatorObj.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				}
				UIEventListener.Get(avatorObj).onClick = EquipedOnClick;
				
				GameObject petObj = avatorPet.FindChild("Pet").gameObject;
				bodySlot = CharInventoryData.GetBodySlot(-19, Sky_Caches.heroCache.now_hero_at);
				InventoryBase pet = Summer_Cache.inventoryData.GetEquipedAt(bodySlot);
				if(pet != null)
				{
					petObj.GetComponent<InventoryGrid>().SetInventoryData(bodySlot);
				}
				else
				{
					petObj.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				}
				UIEventListener.Get(petObj).onClick = EquipedOnClick;
			}
			else
			{
				_equips.SetActive(true);
				_avatorpet.SetActive(false);
				Transform hero = _forgeWindow.transform.FindChild("Equiped").FindChild("Hero");
				//body slots -11 .. -18
				string[] slotNames = new string[]{"Helmet", "Accessory", "Weapon", "Armor", "Hand", "Ring", "Boot", "Waist"};
				for(int i=0; i<slotNames.Length; i++)
				{
					GameObject slotObj = hero.FindChild(slotNames[i]).gameObject;
					// Slot -11 - i ties the order of slotNames to the cases in EquipedOnClick,
					// Helmet -11 through Waist -18; changing one order means changing the other.
					int bodySlot = CharInventoryData.GetBodySlot(-11 - i, Sky_Caches.heroCache.now_hero_at);
					InventoryBase equip = Summer_Cache.inventoryData.GetEquipedAt(bodySlot);
					if(equip != null)
					{
						slotObj.GetComponent<InventoryGrid>().SetInventoryData(bodySlot);
					}
					else
					{
						slotObj.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
					}
					UIEventListener.Get(slotObj).onClick = EquipedOnClick;
				}
			}
			// The hero switch buttons exist only in the equipped view.
			InitHerosBtn();
		}
		// Effects are stopped again because rebuilding pages can follow a played effect.
		InitEffects();
	}
	
	private void InvenOnClick(GameObject sender)
	{
		// Cell "InventoryGrid5" on page "EquipmentGrid2" gives (2 - 1) * 12 + 5 - 1 = 16; indexes
		// past the list are empty cells and are ignored.
		int pageNum = int.Parse(sender.transform.parent.name.Substring("EquipmentGrid".Length));
		int gridNum = int.Parse(sender.name.Substring("InventoryGrid".Length));
		int num = (pageNum - 1) * 12 + gridNum - 1;
		if(num >= _filteredLeftInven.Count) return;
		
		InventoryBase invenData = (InventoryBase)_filteredLeftInven[num];
		// A different selection drops any unsaved refresh result, since it belongs to the previous
		// item.
		if(_now_selected_slot != invenData.slot_id)
		{
			memCachedEquip = null;
		}
		_now_selected_slot = invenData.slot_id;
		if(invenData != null)
		{
			// Moves to a sub-type that fits the item's type, then redraws the right side.
			KGameDefine.InventoryType type = invenData.type;
			if(type == KGameDefine.InventoryType.HERO || type == KGameDefine.InventoryType.PET || type == KGameDefine.InventoryType.GEM)
			{
				if(_subType != SubType.FORGE_HERO_UP && _subType != SubType.FORGE_GRADE_UP)
				{
					_subType = SubType.FORGE_HERO_UP;
				}
			}
			else if(type == KGameDefine.InventoryType.EQUIP
			        && _subType != SubType.FORGE_EQUIP_UP
			        && _subType != SubType.FORGE_EQUIP_REFRESH
			        && _subType != SubType.FORGE_EQUIP_MAGIC
			        && _subType != SubType.FORGE_GEM)
			{
				_subType = SubType.FORGE_EQUIP_UP;
			}
			InitRightContent();
		}
	}
	
	/// <summary>
	/// Negative slots are body slots of worn items, read through GetEquipedAt; zero and up index
	/// the inventory list directly. Either can return null for an empty slot.
	/// </summary>
	private InventoryBase GetNowInvenData()
	{
		if(_now_selected_slot < 0)
		{
			return Summer_Cache.inventoryData.GetEquipedAt(_now_selected_slot);
		}
		return Summer_Cache.inventoryData.inventoryList[_now_selected_slot];
	}
	
	private void EquipedOnClick(GameObject sender)
	{
		// Maps the clicked cell's name to a body slot of the current hero; an unknown name leaves
		// the selection unchanged.
		int oldSlot = _now_selected_slot;
		switch(sender.name)
		{
		case "Avator":
			_now_selected_slot = CharInventoryData.GetBodySlot(-10, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Helmet":
			_now_selected_slot = CharInventoryData.GetBodySlot(-11, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Accessory":
			_now_selected_slot = CharInventoryData.GetBodySlot(-12, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Weapon":
			_now_selected_slot = CharInventoryData.GetBodySlot(-13, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Armor":
			_now_selected_slot = CharInventoryData.GetBodySlot(-14, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Hand":
			_now_selected_slot = CharInventoryData.GetBodySlot(-15, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Ring":
			_now_selected_slot = CharInventoryData.GetBodySlot(-16, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Boot":
			_now_selected_slot = CharInventoryData.GetBodySlot(-17, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Waist":
			_now_selected_slot = CharInventoryData.GetBodySlot(-18, Sky_Caches.heroCache.now_hero_at);
			break;
		case "Pet":
			_now_selected_slot = CharInventoryData.GetBodySlot(-19, Sky_Caches.heroCache.now_hero_at);
			break;
		}
		// Changing the slot drops any unsaved refresh result.
		if(_now_selected_slot != oldSlot)
		{
			memCachedEquip = null;
		}
		// An empty cell leaves the right side as it was.
		InventoryBase invenData = GetNowInvenData();
		if(invenData != null)
		{
			KGameDefine.InventoryType type = invenData.type;
			if(type == KGameDefine.InventoryType.HERO || type == KGameDefine.InventoryType.PET || type == KGameDefine.InventoryType.GEM)
			{
				if(_subType != SubType.FORGE_HERO_UP && _subType != SubType.FORGE_GRADE_UP)
				{
					_subType = SubType.FORGE_HERO_UP;
				}
			}
			else if(type == KGameDefine.InventoryType.EQUIP
			        && _subType != SubType.FORGE_EQUIP_UP
			        && _subType != SubType.FORGE_EQUIP_REFRESH
			        && _subType != SubType.FORGE_EQUIP_MAGIC
			        && _subType != SubType.FORGE_GEM)
			{
				_subType = SubType.FORGE_EQUIP_UP;
			}
			InitRightContent();
			// Tutorial steps are advanced on every click; the manager itself decides whether a
			// given step is active.
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ForgeClickWeapon);
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ForgeClickEquipUp, _right_equip_up.transform.FindChild("MultiUpButton").gameObject);
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_RefreshClickWeapon);
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshClickEquipRefresh, _right_equip_refresh.transform.FindChild("RefreshButton").gameObject);
		}
	}
	
	/// <summary>
	/// Draws five hero buttons. Buttons up to GetHeroNum are clickable and show the hero icon, or
	/// the unknown mark when no data comes back; the rest show the lock. The button for now_hero_at
	/// is highlighted and the others greyed.
	/// </summary>
	public void InitHerosBtn()
	{
		Transform heros = _forgeWindow.transform.FindChild("Equiped").FindChild("Heros");
		GameObject[] heroBtns = new GameObject[5];
		for(int i=0; i<heroBtns.Length; i++)
		{
			heroBtns[i] = heros.FindChild("Hero" + (i + 1)).gameObject;
		}
		int heroNum = Sky_Caches.heroCache.GetHeroNum();
		for(int i=0; i<heroBtns.Length; i++)
		{
			KIconTextureSprite icon = heroBtns[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
			int heroAt = i;
			if(i < heroNum)
			{
				// mercinaryList is padded for missing entries with the negated list length: with 3
				// entries, -3 is added, which maps back to hero 3.
				if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
				{
					Summer_Cache.inventoryData.mercinaryList.Add(Summer_Cache.inventoryData.mercinaryList.Count * -1);
				}
				// Stored values are negated, so multiplying by -1 gives the hero position.
				heroAt = Summer_Cache.inventoryData.mercinaryList[i] * -1;
				SKHeroData heroData = Sky_Caches.heroCache.GetHeroData(heroAt);
				if(heroData != null)
				{
					icon.Init(KGameDefine.InventoryType.HERO, heroData.hero_id);
					heroBtns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
					heroBtns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
				}
				else
				{
					icon.Init(KGameDefine.InventoryType.NONE, 0);
					heroBtns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 1;
					heroBtns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
				}
				UIEventListener.Get(heroBtns[i]).onClick = ChangeHeroOnClick;
			}
			else
			{
				icon.Init(KGameDefine.InventoryType.NONE, 0);
				heroBtns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
				heroBtns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 1;
			}
			// Compared against heroAt, which stays i for locked buttons.
			if(Sky_Caches.heroCache.now_hero_at == heroAt)
			{
				heroBtns[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "42";
				heroBtns[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
			}
			else
			{
				heroBtns[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "29";
				heroBtns[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.gray;
			}
		}
	}
	
	/// <summary>
	/// The button name "Hero2" gives index 1. The hero position read from mercinaryList must also
	/// be below GetHeroNum before it becomes the current hero; only the left panel is redrawn.
	/// </summary>
	private void ChangeHeroOnClick(GameObject sender)
	{
		int index = int.Parse(sender.name.Substring("Hero".Length)) - 1;
		if(index < Sky_Caches.heroCache.GetHeroNum())
		{
			int heroAt = Summer_Cache.inventoryData.mercinaryList[index] * -1;
			if(heroAt < Sky_Caches.heroCache.GetHeroNum())
			{
				Sky_Caches.heroCache.now_hero_at = heroAt;
				InitLeftPanel();
			}
		}
	}
	
	/// <summary>
	/// A reload is needed when either cache is missing or has its reload flag set.
	/// </summary>
	private bool IsNeedConnect()
	{
		bool needConnect = false;
		if(Summer_Cache.inventoryData == null) return true;
		if(Sky_Caches.heroCache == null) return true;
		needConnect |= Summer_Cache.inventoryData.mReloadFlag;
		needConnect |= Sky_Caches.heroCache.mReloadFlag;
		return needConnect;
	}
	
	/// <summary>
	/// Stores the requested sub-type and slot and drops any unsaved refresh result. The window
	/// opens at once when the caches are current, or only after the whole inventory has been
	/// fetched.
	/// </summary>
	public void EnterForge(SubType stype, int equip_at)
	{
		_subType = stype;
		_now_selected_slot = equip_at;
		memCachedEquip = null;
		if(IsNeedConnect())
		{
			_connectPanel.Connect(NetAction.GAME_WHOLE_INVENTORY, new GetNetActionData(AttributeScript.GNID_Get), NCDCallback_Get_Attribute);
		}
		else
		{
			_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_FORGE);
		}
	}
	
	/// <summary>
	/// Default entry: enhance with slot -99, which no cell in this class maps to, so nothing starts
	/// selected.
	/// </summary>
	public void EnterForge()
	{
		EnterForge(SubType.FORGE_EQUIP_UP, -99);
	}
	
	/// <summary>
	/// Clears the inventory cache before filling it from the reply, loads the forge counter and
	/// battle list, then opens the forge window.
	/// </summary>
	public void NCDCallback_Get_Attribute(LitJson.JsonData jsonData)
	{
		Summer_Cache.inventoryData.ZeroData();
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		Summer_Cache.forgeCountCache.InitForgeCount(jsonData);
		Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_FORGE);
	}
	
	//equip info
	
	private void EquipInfoOnClick(GameObject sender)
	{
		// Picks the item to show for the clicked cell: on the equipment panels the current
		// selection if it is equipment; on level-up and grade-up either the upgraded item or the
		// material behind a "matN" cell.
		string senderName = sender.name;
		InventoryBase invenData = null;
		switch(_subType)
		{
		case SubType.FORGE_EQUIP_UP:
		case SubType.FORGE_EQUIP_REFRESH:
		case SubType.FORGE_GEM:
		case SubType.FORGE_EQUIP_MAGIC:
			invenData = GetNowInvenData();
			if(invenData != null && invenData.type != KGameDefine.InventoryType.EQUIP)
			{
				invenData = null;
			}
			break;
		case SubType.FORGE_HERO_UP:
		case SubType.FORGE_GRADE_UP:
			InventoryBase[] material = _subType == SubType.FORGE_GRADE_UP ? GetGradeUpMaterial() : GetMaterial();
			if(senderName == "UpEquipment")
			{
				invenData = GetNowInvenData();
				if(invenData != null
				   && invenData.type != KGameDefine.InventoryType.HERO
				   && invenData.type != KGameDefine.InventoryType.PET
				   && invenData.type != KGameDefine.InventoryType.GEM)
				{
					invenData = null;
				}
			}
			else
			{
				// Cell names count the hero point cell when one is shown, so the offset removes
				// it: "mat2" with 3 cells and 2 materials gives 2 - (3 - 2) = 1.
				int matIndex = int.Parse(senderName.Substring("mat".Length)) - (_material_list.Count - material.Length);
				invenData = material[matIndex];
			}
			break;
		}
		// Only a found item opens the detail popup.
		if(invenData != null)
		{
			_equip_info.SetActive(true);
			InitEquipInfo(invenData);
		}
		InitEffects();
	}
	
	/// <summary>
	/// Fills the detail popup by slot: icon, name and description from the inventory cache, and
	/// wires its close button.
	/// </summary>
	private void InitEquipInfo(InventoryBase inven)
	{
		GameObject closeButton = _equip_info.transform.FindChild("InnerFrame").FindChild("EquipInfoCloseButton").gameObject;
		UIEventListener.Get(closeButton).onClick = CloseEquipInfo;
		InventoryGrid grid = _equip_info.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		grid.SetInventoryData(inven.slot_id);
		UILabel nameLabel = _equip_info.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("NameLabel").GetComponent<UILabel>();
		nameLabel.text = Summer_Cache.inventoryData.GetInvenName(inven.slot_id);
		UILabel infoLabel = _equip_info.transform.FindChild("DragInfo").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>();
		infoLabel.text = Summer_Cache.inventoryData.GetInvenDesc(inven.slot_id);
	}
	
	private void CloseEquipInfo(GameObject sender)
	{
		_equip_info.SetActive(false);
	}
	
	//material not enough
	
	private void InitMatNotEnoughInfo()
	{
		// Explains the shortage for the selected item: draws it, names it with the missing count,
		// and shows the gem buttons or the hero/pet buttons.
		_matNotEnoughInfo.SetActive(true);
		UIEventListener.Get(_matNotEnoughInfo.transform.FindChild("CloseButton").gameObject).onClick = CloseMatNotEnoughInfo;
		InventoryBase invenNow = GetNowInvenData();
		bool isHero = false;
		string nameText = KGameDefine.BLUE_WORD + CharInventoryData.sGetInventoryItemName(invenNow.type, invenNow.id) + "[-]";
		InventoryGrid grid = _matNotEnoughInfo.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		// Heroes and pets are drawn with their rare value; other items show "+level" in the name
		// when levelled.
		if(invenNow.type == KGameDefine.InventoryType.HERO)
		{
			isHero = true;
			InventoryHero heroData = new InventoryHero(invenNow);
			grid.SetInventoryData(heroData.type, heroData.id, heroData.rare);
		}
		else if(invenNow.type == KGameDefine.InventoryType.PET)
		{
			InventoryPet petData = new InventoryPet(invenNow);
			grid.SetInventoryData(petData.type, petData.id, petData.rare);
		}
		else
		{
			grid.SetInventoryData(invenNow.type, invenNow.id);
			if(invenNow.level > 0)
			{
				nameText = KGameDefine.BLUE_WORD + CharInventoryData.sGetInventoryItemName(invenNow.type, invenNow.id) + "+" + invenNow.level + "[-]";
			}
		}
		
		InventoryBase[] material = GetMaterial();
		if(invenNow.type == KGameDefine.InventoryType.HERO)
		{
			InventoryHero heroData = new InventoryHero(invenNow);
			int matNum = heroData.GetHeroUpMatNum();
			// lackNum is the count from the first empty material entry on: with 3 needed and only
			// the first found, it is 3 - 1 = 2. It stays at the full count when nothing is null,
			// and a count at or below 0 becomes 1.
			int lackNum = matNum;
			if(material != null)
			{
				for(int i=0; i<matNum; i++)
				{
					if(material[i] == null)
					{
						lackNum = matNum - i;
						break;
					}
				}
			}
			if(lackNum <= 0) lackNum = 1;
			nameText = nameText + "×" + KGameDefine.YELLOW_WORD + lackNum + "[-]";
		}
		else if(invenNow.type == KGameDefine.InventoryType.GEM)
		{
			nameText = nameText + "×" + KGameDefine.YELLOW_WORD + "1[-]";
		}
		else if(material != null && material[0] != null)
		{
			nameText = nameText + "×" + KGameDefine.YELLOW_WORD + "1[-]";
		}
		else
		{
			nameText = nameText + "×" + KGameDefine.YELLOW_WORD + "2[-]";
		}
		_matNotEnoughInfo.transform.FindChild("Name").GetComponent<UILabel>().text = nameText;
		
		// Gems get the black market button; heroes and pets get the get and translate buttons.
		if(invenNow.type == KGameDefine.InventoryType.GEM)
		{
			_gemBtnSet.SetActive(true);
			_heroPetBtnSet.SetActive(false);
			UIEventListener.Get(_gemBtnSet.transform.FindChild("BlackButton").gameObject).onClick = GotoBlackOnClick;
		}
		else
		{
			_gemBtnSet.SetActive(false);
			_heroPetBtnSet.SetActive(true);
			Transform getButton = _heroPetBtnSet.transform.FindChild("GetButton");
			if(IsNull(translateButtonObj))
				translateButtonObj = _heroPetBtnSet.transform.FindChild("TranslateButton");
			if(invenNow.type == KGameDefine.InventoryType.HERO)
			{
				UIEventListener.Get(getButton.gameObject).onClick = GotoGetOnClick;
				// For heroes the get button moves over and the translate button hides; pets show
				// both side by side.
				if(isHero)
				{
					getButton.localPosition = new Vector3(96, 0, 0);
					translateButtonObj.gameObject.SetActive(false);
				}
			}
			else
			{
				translateButtonObj.gameObject.SetActive(true);
				getButton.localPosition = new Vector3(0, 0, 0);
				translateButtonObj.localPosition = new Vector3(200, 0, 0);
				UIEventListener.Get(getButton.gameObject).onClick = GotoGetOnClick;
				UIEventListener.Get(translateButtonObj.gameObject).onClick = GotoTranslateOnClick;
			}
		}
	}
	
	private void CloseMatNotEnoughInfo(GameObject sender)
	{
		_matNotEnoughInfo.SetActive(false);
	}
	
	private void GotoBlackOnClick(GameObject sender)
	{
		// Outside the main scene the scene is loaded with the black market set as its first
		// sub-panel; inside it the other sub-panels close and the black market opens.
		if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
		{
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.BLACK_MARKET);
		}
		else if(KCoreManager.GetInst().mMainSceneManager != null)
		{
			KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
			KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.BLACK_MARKET);
		}
	}
	
	private void GotoGetOnClick(GameObject sender)
	{
		// Same routing as GotoBlackOnClick, targeting the lottery sub-panel.
		if(KCoreManager.GetInst().mCurScene != XS_Scene.GAME_MAIN)
		{
			KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
			KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.LOTTERY);
		}
		else if(KCoreManager.GetInst().mMainSceneManager != null)
		{
			KCoreManager.GetInst().mMainSceneManager.CloseAllSubPanel();
			KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.LOTTERY);
		}
	}
	
	private void GotoTranslateOnClick(GameObject sender)
	{
		// Opens the translate window on the PET list for every item type, since both branches pass
		// the same value.
		InventoryBase invenNow = GetNowInvenData();
		if(invenNow.type == KGameDefine.InventoryType.HERO)
		{
			_attributeManager.EnterTranslateWindow(TranslateScript.LeftType.PET);
		}
		else
		{
			_attributeManager.EnterTranslateWindow(TranslateScript.LeftType.PET);
		}
	}
	
	//material list
	
	private void InitMatList(InventoryBase invenObj, InventoryBase[] invenMat)
	{
		// Rebuilds the level-up material row: old cells are destroyed, an optional hero point cell
		// comes first, then one cell per entry of invenMat.
		_right_hero_up.transform.FindChild("EquipMax").GetComponent<UILabel>().text = "";
		if(IsNull(_material_list))
			_material_list = new List<MaterialGrid>();
		for(int i=0; i<_material_list.Count; i++)
		{
			_material_list[i].transform.parent = null;
			Destroy(_material_list[i].gameObject);
		}
		_material_list.Clear();
		
		// Becomes 1 when the hero point cell takes "mat0", so material cell names start at "mat1";
		// EquipInfoOnClick relies on this offset.
		int heroPointOffset = 0;
		if(invenObj.type == KGameDefine.InventoryType.HERO)
		{
			InventoryHero heroData = new InventoryHero(invenObj);
			if(heroData.GetHeroUpHeroPointNum() > 0)
			{
				GameObject pointObj = (GameObject)Instantiate(materialObj);
				pointObj.name = "mat0";
				pointObj.transform.parent = materialGrids.transform;
				pointObj.transform.localScale = Vector3.one;
				pointObj.transform.localPosition = new Vector3(0, 0, -10);
				pointObj.SetActive(true);
				_material_list.Add(pointObj.GetComponent<MaterialGrid>());
				heroPointOffset = 1;
			}
			else
			{
				_right_hero_up.transform.FindChild("EquipMax").GetComponent<UILabel>().text = "MAX";
			}
		}
		else if(invenObj.type == KGameDefine.InventoryType.GEM)
		{
			// A gem at or above GEM_LEVEL_LIMIT shows "MAX" and returns with no material cells.
			int gemLimit = KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_LIMIT"].toInt();
			if(invenObj.level >= gemLimit)
			{
				_right_hero_up.transform.FindChild("EquipMax").GetComponent<UILabel>().text = "MAX";
				return;
			}
		}
		for(int i=0; i<invenMat.Length; i++)
		{
			GameObject matObj = (GameObject)Instantiate(materialObj);
			matObj.name = "mat" + (i + heroPointOffset);
			matObj.transform.parent = materialGrids.transform;
			matObj.transform.localScale = Vector3.one;
			matObj.transform.localPosition = new Vector3(0, 0, -10);
			matObj.SetActive(true);
			_material_list.Add(matObj.GetComponent<MaterialGrid>());
		}
		
		// Cells are centred 120 apart: four cells span 360, so they sit at -180, -60, 60 and 180;
		// a single cell sits at 0.
		int gap = 120;
		int totalWidth = gap * (_material_list.Count - 1);
		float startX = totalWidth / 2f * -1f;
		for(int i=0; i<_material_list.Count; i++)
		{
			_material_list[i].transform.localPosition = new Vector3(startX + i * gap, 0, -10);
		}
		
		// The hero point cell shows the required points and turns grey when the balance falls
		// short.
		int start = 0;
		if(invenObj.type == KGameDefine.InventoryType.HERO)
		{
			InventoryHero heroData = new InventoryHero(invenObj);
			int heroPointNum = heroData.GetHeroUpHeroPointNum();
			if(heroPointNum > 0)
			{
				InventoryGrid pointGrid = _material_list[0].inven;
				_material_list[0].HeroPointSprite.alpha = 1;
				_material_list[0].nameLabel.text = KGameDefine.COLOR_SET_HINT_NAME + KMulLanguage.sGetText("S_HERO_POINT_NAME") + "[-]" + KGameDefine.YELLOW_WORD + "×" + heroPointNum;
				pointGrid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				start = 1;
				if(ValvaVio_Caches.sCharData.mHeroPoint < heroPointNum)
				{
					pointGrid.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.gray;
				}
				else
				{
					pointGrid.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
				}
			}
		}
		// Material entries are indexed from the first cell after the hero point cell.
		for(int i=start; i<_material_list.Count; i++)
		{
			InventoryGrid matGrid = _material_list[i].inven;
			_material_list[i].HeroPointSprite.alpha = 0;
			// Found materials are drawn in white and open the detail popup when clicked; gems are
			// drawn by type and id with a level label, the rest by slot.
			if(invenMat != null && invenMat[i - start] != null)
			{
				if(invenObj.type == KGameDefine.InventoryType.GEM)
				{
					matGrid.SetInventoryData(invenMat[i - start].type, invenMat[i - start].id);
					if(invenMat[i - start].level > 0)
					{
						matGrid.SetCornerLabel(InventoryGrid.Label_Position.TOP_LEFT, "+" + invenMat[i - start].level);
					}
				}
				else
				{
					matGrid.SetInventoryData(invenMat[i - start].slot_id);
				}
				matGrid.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
				UIEventListener.Get(_material_list[i].gameObject).onClick = EquipInfoOnClick;
			}
			else
			{
				// Missing materials show the item's own art in grey as a placeholder, with no
				// click handler.
				matGrid.SetInventoryData(invenObj.type, invenObj.id);
				matGrid.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.gray;
			}
			// Every cell is labelled with the upgraded item's name, since materials are copies of
			// it.
			_material_list[i].nameLabel.text = CharInventoryData.sGetInventoryItemName(invenObj.type, invenObj.id);
		}
	}
	
	private void InitGradeUpMatList(InventoryBase invenObj, InventoryBase[] invenMat)
	{
		// Rebuilds the grade-up material row; at grade 5 or more it shows max_label and leaves no
		// cells.
		if(IsNull(_material_list))
			_material_list = new List<MaterialGrid>();
		for(int i=0; i<_material_list.Count; i++)
		{
			_material_list[i].transform.parent = null;
			Destroy(_material_list[i].gameObject);
		}
		_material_list.Clear();
		
		InventoryHero heroData = new InventoryHero(invenObj);
		if(heroData.grade >= 5)
		{
			max_label.SetActive(true);
			return;
		}
		max_label.SetActive(false);
		
		for(int i=0; i<invenMat.Length; i++)
		{
			GameObject matObj = (GameObject)Instantiate(materialObj);
			matObj.name = "mat" + i;
			matObj.transform.parent = gradeUpGrids.transform;
			matObj.transform.localScale = Vector3.one;
			matObj.transform.localPosition = new Vector3(0, 0, -10);
			matObj.SetActive(true);
			_material_list.Add(matObj.GetComponent<MaterialGrid>());
		}
		
		// Same centring as InitMatList with a 90 gap: three cells span 180 and sit at -90, 0 and
		// 90.
		int gap = 90;
		int totalWidth = gap * (_material_list.Count - 1);
		float startX = totalWidth / 2f * -1f;
		for(int i=0; i<_material_list.Count; i++)
		{
			_material_list[i].transform.localPosition = new Vector3(startX + i * gap, 0, -10);
		}
		
		// Cell i matches invenMat[i] directly, since the grade-up row has no hero point cell.
		for(int i=0; i<_material_list.Count; i++)
		{
			InventoryGrid matGrid = _material_list[i].inven;
			_material_list[i].HeroPointSprite.alpha = 0;
			if(invenMat != null && invenMat[i] != null)
			{
				matGrid.SetInventoryData(invenMat[i].slot_id);
				matGrid.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
				UIEventListener.Get(_material_list[i].gameObject).onClick = EquipInfoOnClick;
			}
			else
			{
				matGrid.SetInventoryData(invenObj.type, invenObj.id);
				matGrid.transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.gray;
			}
			_material_list[i].nameLabel.text = CharInventoryData.sGetInventoryItemName(invenObj.type, invenObj.id);
		}
	}
}
