/*
 * Runs a window for choosing what goes into one equipment slot of the focused hero. It shows the
 * item now in that slot and lists every matching inventory item across grid pages of twelve cells.
 * From there the player can equip a chosen item, unload the current one, or jump to the forge.
 * EquipInit is the entry point: it calls EquipDataInit, which calls GetParams to fill _type,
 * _kind, _slot_num, _part_str and _filteredInven, and then it rebuilds the grid pages from
 * _filteredInven. EquipGridOnClick stores the picked list index in _selectedEquipNum, which
 * EquipOnClick and GNID_Equip read later, so they only work after EquipInit has run. Server
 * callbacks update the caches and then either return to the attribute window or call EquipInit
 * again to redraw.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using SimpleJSON;

public class EquipScript : ModuleWindowBase
{	
	#region Member Variable
	#region KsKit Variable
	#region Input Variable
	#endregion
	#region Output Variable
	#endregion
	#endregion
	#region Public Variable
	/// <summary>
	/// Root of the window; every FindChild path in this class starts here, so renaming a child
	/// object in the hierarchy breaks those lookups.
	/// </summary>
	public GameObject _equipWindow;
	#endregion
	#region Private Variable
	private GameObject equip_btn;
	/// <summary>
	/// Equipped-slot id for the focused hero and current part, as computed by ConvertEquipedSlotID
	/// in GetParams.
	/// </summary>
	private int _slot_num;
	private string _part_str;
	private KGameDefine.InventoryType _type;
	private KGameDefine.EquipKindEN _kind;
	/// <summary>
	/// Items allowed in this slot, in grid order: list index n sits on page n / 12 + 1, cell n % 12
	/// + 1 (index 16 is on EquipmentGrid2, InventoryGrid5).
	/// </summary>
	private ArrayList _filteredInven;
	//--------------- Equip ----------------
	private GameObject _cObj;
	/// <summary>
	/// Cloned grid pages, kept so the next EquipInit can destroy them before building new ones.
	/// </summary>
	private ArrayList _select_grids;
	/// <summary>
	/// Index into _filteredInven of the highlighted item, or -1 when nothing is selected.
	/// </summary>
	private int _selectedEquipNum;
	//---------------------------------------
	[HideInInspector]
	public int now_hero_at;
	
	private GameObject _equiped_forge_btn;
	private GameObject _now_forge_btn;
	
	/// <summary>
	/// Inventory slot id of the item currently equipped, used by the equipped-item forge buttons.
	/// </summary>
	private int _equiped_sid;
	/// <summary>
	/// Inventory slot id of the item last clicked in the list, used by the selected-item forge
	/// buttons.
	/// </summary>
	private int _selected_sid;
	#endregion
	#endregion
	
	#region Member Function
	#region Basic Behaviour Function
	#region Init
	//初始化
	public void EquipInit()
	{	
		//标题(装备列表)
		_equipWindow.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_LIST");
		
		//---------------- Equip -------------------------
		if(_select_grids == null)
		{
			// Created once and reused, because its contents are destroyed and cleared on every
			// init.
			_select_grids = new ArrayList();
		}
		//---------------------------------------------------
		
		if(_equiped_forge_btn == null)
		{
			_equiped_forge_btn = _equipWindow.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("OperateBtns").FindChild("EquipedForgeButton").gameObject;
		}
		
		if(_now_forge_btn == null)
		{
			_now_forge_btn = _equipWindow.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("OperateBtns").FindChild("NowForgeButton").gameObject;
		}
		
		// Copied once per init; all slot conversions in this class use this copy.
		now_hero_at = Sky_Caches.heroCache.now_hero_at;
		
		// Resetting here makes the first click after opening skip the step that clears the
		// previous highlight.
		_selectedEquipNum = -1;
		
		//侦知 : 欺 DRAW冷 穿窗
		_equipWindow.SetActive(true);

		//---------------- Equip -------------------------
		if(_cObj == null)
		{
			_cObj = _equipWindow.transform.FindChild("EquipmentGrid").gameObject;
		}
		// The template page stays hidden; only its clones are shown.
		_cObj.SetActive(false);
		//---------------------------------------------------
		
		//荤侩痹 技何 乞窍
		EquipDataInit();

		//---------------- Equip -------------------------
		//胶农费篮
		_equipWindow.transform.FindChild("EquipContent").GetComponent<UIDraggablePanel>().ResetPosition();
		
		// Old pages are detached before Destroy because Unity destroys at the end of the frame,
		// and until then they would still be found by FindChild("EquipmentGrid1") and laid out by
		// the UIGrid in this same call.
		for(int idx = 0; idx < _select_grids.Count; ++idx)
		{
			GameObject tempObj = (GameObject)_select_grids[idx];
			tempObj.transform.parent = null;
			GameObject.Destroy(tempObj);
		}
		_select_grids.Clear();
		
		// Ceiling division into pages of twelve: 25 items gives (25 + 11) / 12 = 3 pages, 24 gives
		// 2, and 0 gives 0.
		int grid_num = (_filteredInven.Count + 12 - 1) / 12;
		
		// An empty list still shows one page of blank cells.
		if(grid_num <= 0)
		{
			grid_num = 1;
		}
		
		// Left holding the last page's cells after the loop; the check before the auto-select
		// reads it.
		InventoryGrid[] inven_grid_arr = null;
		// Counts cells across all pages, so cells past the end of the list are blanked; with 13
		// items, page 2 fills cell 1 and clears cells 2 to 12.
		int idx2 = 0;
		//努眉费伏
		for (int i = 0; i < grid_num; ++i)
		{	
			GameObject equip_grid = (GameObject)MonoBehaviour.Instantiate(_cObj);
			equip_grid.SetActive(true);
			// The number suffix is parsed back in EquipGridOnClick, so this name format and the
			// cell names must stay in step with that parsing.
			equip_grid.name = "EquipmentGrid" + ( i + 1 );
			equip_grid.transform.parent = _equipWindow.transform.FindChild("EquipContent").FindChild("Grids");
			equip_grid.transform.localScale = Vector3.one;
			equip_grid.transform.localPosition = new Vector3(0,0,-10);
			
			// Recorded so the next init can remove this page.
			_select_grids.Add(equip_grid);
			
			inven_grid_arr = equip_grid.GetComponentsInChildren<InventoryGrid>();
			for(int j = 0; j < inven_grid_arr.Length; ++j)
			{
				//鞍篮 瘤 加己
				inven_grid_arr[j].SetSelected(false);
				
				//鞍篮 磊钦伏 逞加场府胶逞绰 促弗 惑利
				UIEventListener.Get(inven_grid_arr[j].gameObject).onClick = EquipGridOnClick;
		
				//付国快 捞固瘤 技泼
				if(idx2 < _filteredInven.Count)
				{
					InventoryBase invenbase = (InventoryBase)_filteredInven[(i * inven_grid_arr.Length + j)];
					Summer_Cache.inventoryData.SetInvenGridData(invenbase.slot_id, inven_grid_arr[j]);
				}
				else//厚规扁
				{
					inven_grid_arr[j].SetInventoryData(KGameDefine.InventoryType.NONE,0);
				}
				
				++idx2;
			}
		}
		
		//呈啊 乐栏搁
		if(_filteredInven.Count > 0 && inven_grid_arr.Length > 0 && _filteredInven[0] != null && inven_grid_arr[0] != null)
		{
			EquipGridOnClick(_equipWindow.transform.FindChild("EquipContent").FindChild("Grids").FindChild("EquipmentGrid1").FindChild("InventoryGrid1").gameObject);
		}
		
		// Asks the UIGrid to lay out the new pages on its next update.
		_equipWindow.transform.FindChild("EquipContent").FindChild("Grids").GetComponent<UIGrid>().repositionNow = true;
		//---------------------------------------------------
		
		//瓷家府 俺贸府府 按眉 殿废
		UIEventListener.Get(_equipWindow.transform.FindChild("StretchPart").FindChild("BG").FindChild("CloseButton").gameObject).onClick = EquipCloseBtnOnClick;

		if(equip_btn == null)
		{
			equip_btn = _equipWindow.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("OperateBtns").FindChild("EquipBtn").gameObject;	
			equip_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP");
		}

		// Rebound on every init, even when the button was already found earlier.
		UIEventListener.Get(equip_btn).onClick = EquipOnClick;
		
		//沥焊 备己 饶府厚啊笼 悼扁拳(fixed on 10.31) 提填 输恶
		_equipWindow.GetComponent<UIPanel>().Refresh();
		//付胶磐 剧贸府府 距档 吧扁
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickHero2HeroUp);
		//付胶磐 剧贸府府 队绰芭 泅 跪歹牢洒 綴累剧 榜丰版
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_GotoHeroUp, _equiped_forge_btn);
		
		//付胶磐 剧贸府府 傍样 夸没 吧扁
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeHeroClickHero);
		//付胶磐 剧贸府府 距档 巩扁
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeHeroClickEquip, equip_btn);
		
		// Weapon teaching step: searches the first ten entries (i from 0 to 9) for an equip whose
		// equip_kind matches the hero's weapon_type and whose level_require is at most the
		// player's level. The search stops at the first non-EQUIP entry. temp_idx is i + 1 because
		// cell names start at 1: a match at i = 3 points the hint at InventoryGrid4 on page one.
		if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickWeapon))
		{	
			//付胶磐: 漂沥巩扁
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickWeapon);
			
			int temp_idx = -1;
			
			int weaponType = KGameData.sJSData_HeroData[ValvaVio_Caches.sCharData.mHeroID]["weapon_type"].toInt();
			
			bool isFindTemp = false;

			for(int i = 0; i < _filteredInven.Count; ++i)
			{
				InventoryBase invenbase = (InventoryBase)_filteredInven[i];
				
				if(invenbase.type != KGameDefine.InventoryType.EQUIP)
				{
					break;
				}
				
				if(KGameData.sJSData_EquipInfo[invenbase.id]["equip_kind"].toInt() == weaponType 
					&& KGameData.sJSData_EquipInfo[invenbase.id]["level_require"].toInt() <= ValvaVio_Caches.sCharData.mLevel)
				{
					isFindTemp = true;
					temp_idx = i + 1;
					break;
				}
				
				if(i >= 9)
				{
					break;
				}
			}
			
			if(isFindTemp)
			{
				_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickOtherWeapon, ((GameObject)_select_grids[0]).transform.FindChild("InventoryGrid" + temp_idx).gameObject);
			}
		}
		
		// Pet teaching step: the loop below can only ever look at entry 0, so the hint points at
		// InventoryGrid1 whenever the first entry is a PET.
		if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_PetClickPet))
		{
			//付胶磐: 漂沥巩扁
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_PetClickPet);
			
			int temp_idx = 1;
			
			bool isFindTemp = false;
			
			for(int i = 0; i < _filteredInven.Count; ++i)
			{
				InventoryBase invenbase = (InventoryBase)_filteredInven[i];
				InventoryPet invenPet = new InventoryPet(invenbase);

				if(invenbase.type != KGameDefine.InventoryType.PET)
				{
					break;
				}
				
				if(i >= 9)
				{
					break;
				}
				
				isFindTemp = true;
				break;
			}
			
			if(isFindTemp)
			{
				_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_PetEquipPet, ((GameObject)_select_grids[0]).transform.FindChild("InventoryGrid" + temp_idx).gameObject);
			}
		}
		
		//关闭第二个角色教学提示框
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_SecondHeroClickAvator);
	}
	
	//荤侩 傣捞磐 技泼
	private void EquipDataInit()
	{
		//楷桐 钙变 饭骇
		GameObject old_label = _equipWindow.transform.FindChild("OldDragInfo").FindChild("Content").FindChild("InfoLabel").gameObject;
		GameObject selected_label = _equipWindow.transform.FindChild("SelectedDragInfo").FindChild("Content").FindChild("InfoLabel").gameObject;
		
		//碍绝阑锭
		GameObject old_equiped_obj = _equipWindow.transform.FindChild("StretchPart").FindChild("OldData").FindChild("EquipedItemData").gameObject;
		//乐阑锭
		GameObject nowCard = _equipWindow.transform.FindChild("StretchPart").FindChild("SelectedData").FindChild("EquipedItemData").gameObject;

		GameObject unload_btn = _equipWindow.transform.FindChild("StretchPart").FindChild("FilteredEquipment").FindChild("OperateBtns").FindChild("UnloadBtn").gameObject;
		unload_btn.transform.FindChild("Lable").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_UNLOAD");

		// Must run before _slot_num is read below, since GetParams sets it.
		GetParams();
		
		int slot_num = _slot_num;
		// A null result means the slot is empty, which selects the first branch below.
		InventoryBase curItem = Summer_Cache.inventoryData.GetEquipedAt(slot_num);
		
		// 艾技 家鞠 檬扁拳
		_equipWindow.transform.FindChild("OldDragInfo").GetComponent<UIDraggablePanel>().ResetPosition();
		_equipWindow.transform.FindChild("SelectedDragInfo").GetComponent<UIDraggablePanel>().ResetPosition();
		
		//捞固 厘馒窍绊乐雀, 厚绢乐雀(扁夯掺己)
		if(curItem == null)
		{
			// Empty slot: the equipped-item card, the unload button and the equipped forge button
			// are all hidden.
			old_equiped_obj.SetActive(false);
		
			old_label.GetComponent<UILabel>().text = KMulLanguage.sGetText("M_EQUIP_EMPTY", _part_str);
			
			//窍瘤冠扁, 厚加靛扁 滚瓢
			unload_btn.SetActive(false);

			//雀胶飘 滚瓢 府畔
			_equiped_forge_btn.SetActive(false);
		}
		else
		{
			//厘馒乐带 加己惑怕 沥焊
			old_equiped_obj.SetActive(true);
			
			//窍瘤冠扁, 厚加靛扁 滚瓢 劝己拳
			unload_btn.SetActive(true);
			
			//桨鸥 俺眉 包访
			UIEventListener.Get(unload_btn).onClick = UnloadOnClick;
			//---------------------------
			
			//雀胶飘 滚瓢
			_equiped_forge_btn.SetActive(true);
			
			//捞抚
			string name = Summer_Cache.inventoryData.GetInvenName(slot_num);
			
			UILabel nameLabel = old_equiped_obj.transform.FindChild("NameLabel").GetComponent<UILabel>();
			nameLabel.text = name;

			//捞固瘤
			KGameDefine.InventoryType type = curItem.type;
			int id = curItem.id;
			
			InventoryGrid grid = old_equiped_obj.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
			Summer_Cache.inventoryData.SetInvenGridData(curItem.slot_id, grid);
			// Stored for GotoEquipedEquipUpOnClick and GotoEquipedHeroUpOnClick.
			_equiped_sid = curItem.slot_id;
			//乔疙
			UILabel descLabel = old_label.GetComponent<UILabel>();
			string desc = Summer_Cache.inventoryData.GetInvenDesc(slot_num, true);
			descLabel.text = desc;
			
			//桨鸥 绑扁
			if(curItem.type == KGameDefine.InventoryType.HERO || curItem.type == KGameDefine.InventoryType.PET)
			{
				// Heroes and pets cannot be unloaded from this window, so the button is hidden
				// again right after being shown and bound above.
				unload_btn.SetActive(false);
				
				UIEventListener.Get(_equiped_forge_btn).onClick = GotoEquipedHeroUpOnClick;
				// This label is a fixed string rather than a KMulLanguage lookup; the
				// selected-item button uses the same text.
				_equiped_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = "升 级";
			}
			else if(curItem.type == KGameDefine.InventoryType.EQUIP)
			{
				UIEventListener.Get(_equiped_forge_btn).onClick = GotoEquipedEquipUpOnClick;
				_equiped_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_UP");
			}
		}
		
		//急琶登绢 乐阑锭( 扁夯 掺己 ) //急琶阑 茄 惑怕父澜
		nowCard.SetActive(false);
		// The selected-item panel always starts empty here; EquipInit's automatic click on the
		// first cell fills it when the list has items.
		selected_label.GetComponent<UILabel>().text = KMulLanguage.sGetText("M_EQUIP_NO_SELECT", _part_str);
		
		//雀胶飘 滚瓢
		_now_forge_btn.SetActive(false);
	}
	
	/// <summary>
	/// Maps the attribute window's status to the slot label, the inventory type and the equip kind;
	/// the HERO and PET cases set only _part_str and _type.
	/// </summary>
	private void GetParams(){
		switch(_attributeManager.nowWindowStatus){
		case AttributeManager.WindowStatus.WINDOW_EQUIP_AVATOR:
			_part_str = KMulLanguage.sGetText("S_HERO");
			_type = KGameDefine.InventoryType.HERO;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_HELMET:
			// Index into the kind-name table for helmets; the other armor cases use indices 8 to
			// 13 in the same way.
			_part_str = KGameDefine.EquipKindCN[7];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.HELMET;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_WEAPON:
			_part_str = KMulLanguage.sGetText("S_WEAPON");
			_type = KGameDefine.InventoryType.EQUIP;
			_slot_num = CharInventoryData.ConvertEquipedSlotID(_type, KGameDefine.EquipKindEN.HEAVY, now_hero_at);
			int hero_id = Sky_Caches.heroCache.battleDataArr[Sky_Caches.heroCache.now_hero_at].hero_id;
			// The weapon kind is not fixed: it comes from the focused hero's weapon_type in the
			// hero data table.
			_kind = (KGameDefine.EquipKindEN)KGameData.sJSData_HeroData[hero_id]["weapon_type"].toInt();
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_HAND:
			_part_str = KGameDefine.EquipKindCN[8];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.HAND;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_WAIST:
			_part_str = KGameDefine.EquipKindCN[9];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.WAIST;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_ACCESSORY:
			_part_str = KGameDefine.EquipKindCN[10];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.ACCESSORY;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_ARMOR:
			_part_str = KGameDefine.EquipKindCN[11];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.ARMOR;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_RING:
			_part_str = KGameDefine.EquipKindCN[12];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.RING;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_BOOT:
			_part_str = KGameDefine.EquipKindCN[13];
			_type = KGameDefine.InventoryType.EQUIP;
			_kind = KGameDefine.EquipKindEN.BOOT;
			break;
		case AttributeManager.WindowStatus.WINDOW_EQUIP_PET:
			_part_str = KMulLanguage.sGetText("S_PET");
			_type = KGameDefine.InventoryType.PET;
			break;
		}
		
		// The final slot id and the filtered list are both derived from whatever _type and _kind
		// hold after the switch.
		_slot_num = CharInventoryData.ConvertEquipedSlotID(_type, _kind, now_hero_at);
		_filteredInven = Summer_Cache.inventoryData.GetFilteredInventory(_type, _kind);
	}

	private void EquipCloseBtnOnClick(GameObject sender)
	{
		// Closing the window just switches the attribute manager back to its main window.
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
	}
	
	#region Equip
	/// <summary>
	/// Turns a clicked cell into an index into _filteredInven, fills the selected-item panel, binds
	/// the selected forge button and moves the highlight. During the two teaching steps the clicked
	/// sender is ignored and the index comes from the same search EquipInit used for the hint.
	/// </summary>
	private void EquipGridOnClick(GameObject sender)
	{
		int idx = -1;

		//伙戚栏搁
		if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickOtherWeapon))
		{
			int weaponType = KGameData.sJSData_HeroData[ValvaVio_Caches.sCharData.mHeroID]["weapon_type"].toInt();
			
			for(int i = 0; i < _filteredInven.Count; ++i)
			{
				InventoryBase invenbase = (InventoryBase)_filteredInven[i];
				
				if(invenbase.type != KGameDefine.InventoryType.EQUIP)
				{
					break;
				}
				
				if(KGameData.sJSData_EquipInfo[invenbase.id]["equip_kind"].toInt() == weaponType 
					&& KGameData.sJSData_EquipInfo[invenbase.id]["level_require"].toInt() <= ValvaVio_Caches.sCharData.mLevel)
				{
					idx = i;
					break;
				}
				
				if(i >= 9)
				{
					break;
				}
			}
		}
		else if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_PetEquipPet))
		{
			for(int i = 0; i < _filteredInven.Count; ++i)
			{
				InventoryBase invenbase = (InventoryBase)_filteredInven[i];
				InventoryPet invenPet = new InventoryPet(invenbase);

				if(invenbase.type != KGameDefine.InventoryType.PET)
				{
					break;
				}

				if(i >= 9)
				{
					break;
				}
				
				idx = i;
				break;
			}
		}
		else
		{
            //付国快 呼胶惑栏肺 裙 拱扁
            int grid_idx = int.Parse(sender.name.Substring("InventoryGrid".Length)) - 1;
            int equip_idx = int.Parse(sender.transform.parent.name.Substring("EquipmentGrid".Length)) - 1;

            idx = (equip_idx * 12) + grid_idx;
		}
		
		// Catches blank cells past the end of the list and teaching searches that found nothing
		// (idx still -1).
		if(idx < 0 || idx >= _filteredInven.Count)
		{
			return;
		}
		
		InventoryBase invenBase = (InventoryBase)_filteredInven[idx];
		int slot_num = invenBase.slot_id;
		
		GameObject selected_label = _equipWindow.transform.FindChild("SelectedDragInfo").FindChild("Content").FindChild("InfoLabel").gameObject;
		GameObject selectedCard = _equipWindow.transform.FindChild("StretchPart").FindChild("SelectedData").FindChild("EquipedItemData").gameObject;

		//捞固瘤 汲沥
		selectedCard.SetActive(true);

		string name = Summer_Cache.inventoryData.GetInvenName(slot_num);
		UILabel nameLabel = selectedCard.transform.FindChild("NameLabel").GetComponent<UILabel>();
		nameLabel.text = name;

		InventoryGrid grid = selectedCard.transform.FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		Summer_Cache.inventoryData.SetInvenGridData(slot_num, grid);
		// Highlights the cell in the selected-item card, which is separate from the cell in the
		// list.
		grid.SetSelected(true);
		
		// Stored for GotoEquipUpOnClick and GotoHeroUpOnClick.
		_selected_sid = slot_num;
		
		//雀胶飘 滚瓢
		_now_forge_btn.SetActive(true);
		
		if(invenBase.type == KGameDefine.InventoryType.HERO || invenBase.type == KGameDefine.InventoryType.PET)
		{
			// Heroes and pets open the hero-upgrade forge; equips open the equip-upgrade forge.
			UIEventListener.Get(_now_forge_btn).onClick = GotoHeroUpOnClick;
			_now_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = "升 级";
		}
		else if(invenBase.type == KGameDefine.InventoryType.EQUIP)
		{
			UIEventListener.Get(_now_forge_btn).onClick = GotoEquipUpOnClick;
			_now_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_UP");
		}
		
		//乔疙
		string desc = Summer_Cache.inventoryData.GetInvenDesc(slot_num, true);
		selected_label.GetComponent<UILabel>().text = desc;
		
		//捞傈 急琶
		if(_selectedEquipNum != -1 &&
            !KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickOtherWeapon) &&
           !KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_PetEquipPet))
		{
			// Reverses the page mapping: a previous index of 16 gives EquipmentGrid2 and
			// InventoryGrid5. This is skipped during teaching steps.
			int prev_equip_idx = (_selectedEquipNum / 12) + 1;
			int prev_grid_idx = (_selectedEquipNum % 12) + 1;
			GameObject prev_InvenGrid = _equipWindow.transform.FindChild("EquipContent").FindChild("Grids").FindChild("EquipmentGrid" + prev_equip_idx).FindChild("InventoryGrid" + prev_grid_idx).gameObject;
			prev_InvenGrid.GetComponent<InventoryGrid>().SetSelected(false);
		}
		
		// Saved for EquipOnClick and GNID_Equip, and used to clear this highlight on the next
		// click.
		_selectedEquipNum = idx;
		
		//洒 急琶
		sender.GetComponent<InventoryGrid>().SetSelected(true);
		
		// Closes any teaching step that pointed at a cell and opens the next one, which points at
		// the equip button.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickOtherWeapon);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickEquip, equip_btn);
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_PetEquipPet);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_PetConfirmEquipPet, equip_btn);
	}
	
	/// <summary>
	/// Checks the selection, then sends the equip request; nothing is sent when there is no
	/// selection or the entry is null.
	/// </summary>
	private void EquipOnClick(GameObject sender)
	{
		if(_selectedEquipNum >= 0)
		{
            InventoryBase invenBase = (InventoryBase)_filteredInven[_selectedEquipNum];

            if (invenBase != null)
            {
                //罐篮 厘馒啊 啊瓷窍绢具 窍唱
                if (Summer_Cache.inventoryData.GetEquipLevelLimit(invenBase) > ValvaVio_Caches.sCharData.mLevel)
                {
                    _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_LEVEL"));
                    return;
                }
                else if (invenBase.type == KGameDefine.InventoryType.HERO
                    && AttributeScript.CheckSameHero(invenBase.id, now_hero_at))
                {
                    // A hero that CheckSameHero reports as matching (given the focused hero index)
                    // is refused with this fixed message.
                    _connectPanel.mSimpleMessageDialog.SimpleShow("相同武将不可以同时上场哦");
                    return;
                }

                // The request body comes from GNID_Equip; success goes to NCDCallback_Equip and
                // failure goes to NCDCallback_Equip_Failed.
                _connectPanel.Connect(NetAction.GAME_EQUIPMENT,
				                      new GetNetActionData(GNID_Equip),
				                      new NetConnectSuccesCallback(NCDCallback_Equip),
				                      new CommCallback(NCDCallback_Equip_Failed));
			}
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_EQUIP_NO_SELECT"));
		}
	}

	/// <summary>
	/// Rebuilds inventory and hero battle data from the server response, then returns to the
	/// attribute window.
	/// </summary>
	public void NCDCallback_Equip(JsonData jsonData)
	{
		// The focused hero index is saved and put back after the reload, so the same hero stays
		// focused whatever the reload does to it.
		int prev_focuse_hero = Sky_Caches.heroCache.now_hero_at;

		// The reload flags are set before the inventory is rebuilt from the response.
		Summer_Cache.inventoryData.mReloadFlag = true;
		Sky_Caches.heroCache.mReloadFlag = true;
		
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);

		Sky_Caches.heroCache.now_hero_at = prev_focuse_hero;
		
		//要当前选择的英雄的头像要跟随带教英雄的更换头像（在当前选择的英雄是带教英雄的情况下）
		int nowLeadId = Sky_Caches.heroCache.battleDataArr[Sky_Caches.heroCache.lead_id].hero_id;
		
		// If the focused hero is the lead and the lead's hero id changed, the character data and
		// portrait are updated to match.
		if(Sky_Caches.heroCache.lead_id == Sky_Caches.heroCache.now_hero_at && ValvaVio_Caches.sCharData.mHeroID != nowLeadId)
		{
			ValvaVio_Caches.sCharData.mHeroID = nowLeadId;
			_charInfoPanelManager.InitCharInfoPanelByCache();	//角色头像
		}

		//霸烙抗 : 艾己雀沥阑 剥歹茄 贸府阑 窍绊 唱皋瘤
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
	}

	/// <summary>
	/// Builds the equip request: the source inventory slot and the equipped-slot id for that item's
	/// own type and kind on the focused hero.
	/// </summary>
	public string GNID_Equip()
	{
		JSONClass jsonData = new JSONClass();

        InventoryBase invenBase = (InventoryBase)_filteredInven[_selectedEquipNum];

		int src_slot = invenBase.slot_id;
		jsonData["equip_slot_at"].AsInt = src_slot;
		
		// Type and kind are read from inventoryList at the source slot, not from _type and _kind.
		KGameDefine.InventoryType equip_type = Summer_Cache.inventoryData.inventoryList[src_slot].type;
		KGameDefine.EquipKindEN equip_kind = Summer_Cache.inventoryData.inventoryList[src_slot].kind;

		jsonData["to_slot"].AsInt = CharInventoryData.ConvertEquipedSlotID(equip_type, equip_kind, now_hero_at);

		return jsonData.ToJsonString();
	}

	/// <summary>
	/// On failure the window closes to the attribute view, the same as on success.
	/// </summary>
	public void NCDCallback_Equip_Failed()
	{
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
	}
	#endregion

	#region UnLoad
	/// <summary>
	/// The unload request has no failure callback.
	/// </summary>
	private void UnloadOnClick(GameObject sender)
	{
		_connectPanel.Connect(NetAction.GAME_UNLOAD,
		                      new GetNetActionData(GNID_Unload),
		                      new NetConnectSuccesCallback(NCDCallback_Unload));
	}

	public string GNID_Unload()
	{
		JSONClass jsonData = new JSONClass();

		// Computed from _type and _kind as set by the last GetParams call.
		int slot_at = CharInventoryData.ConvertEquipedSlotID(_type, _kind, now_hero_at);
		jsonData["slot_at"].AsInt = slot_at;

		return jsonData.ToJsonString();
	}

	/// <summary>
	/// Updates the cache locally instead of reloading: the unloaded item moves to the inventory
	/// slot the server returned and leaves the equipped list, then the window is rebuilt.
	/// </summary>
	public void NCDCallback_Unload(JsonData jsonData)
	{
		int prev_focuse_hero = Sky_Caches.heroCache.now_hero_at;

		//厘馒惑 厘馒秦力捞澄
		int slot_at = CharInventoryData.ConvertEquipedSlotID(_type, _kind, now_hero_at);
		
		//InventoryList, EquipedList 甸 促 璃技
		InventoryBase unloadedItem = Summer_Cache.inventoryData.GetSlotAt(slot_at);
		
		// unloadedItem -> inven_sid 容加 疙矾啊具瞪巴 collect
		int inven_sid = jsonData["inven_sid"].toInt();
		// GetSlotAt above must run before this assignment, because this line overwrites the list
		// entry at inven_sid.
		Summer_Cache.inventoryData.inventoryList[inven_sid] = unloadedItem;
		// The item's own slot_id must match its new key, since later clicks read slot_id as the
		// inventory slot.
		Summer_Cache.inventoryData.inventoryList[inven_sid].slot_id = inven_sid;//厘馒 臂 key 逞敬
		
		//InventoryList 
		Summer_Cache.inventoryData.equipedList.Remove(unloadedItem);
		
		//Hero Battle Data 雀盔
		Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);

		// Restores the focused hero after ChangeBattleData, as in NCDCallback_Equip.
		Sky_Caches.heroCache.now_hero_at = prev_focuse_hero;

		//UI_Forge 厚快 蜡瘤窃
		EquipInit();
	}
	#endregion
	
	#region Enter Forge
	//店厚霸捞己 (厘馒父)
	private void GotoEquipUpOnClick(GameObject sender)
	{
		// Opens the forge on the item selected in the list.
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_EQUIP_UP, _selected_sid);
	}
	
	//捣公厘馒疙录 (厘馒窍瘤惑怕)
	private void GotoEquipedEquipUpOnClick(GameObject sender)
	{
		// Opens the forge on the item currently equipped.
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_EQUIP_UP, _equiped_sid);
	}
	
	//店厚霸捞己 (厘馒惑怕)
	private void GotoHeroUpOnClick(GameObject sender)
	{
		// Opens the hero-upgrade forge on the hero or pet selected in the list.
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_HERO_UP, _selected_sid);
	}
	
	//捣公厘馒疙录 (厘馒窍瘤惑怕)
	private void GotoEquipedHeroUpOnClick(GameObject sender)
	{
		// Opens the hero-upgrade forge on the hero or pet currently equipped.
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_HERO_UP, _equiped_sid);
	}
	#endregion
	#endregion
	#endregion
	#endregion
}
