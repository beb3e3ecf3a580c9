/*
 * Holds a character's bag and worn items, built from server JSON, and turns those records into
 * coloured, multi-line tooltip text for the UI. IniteInventoryData rebuilds everything from a full
 * snapshot, and UpdateInventoryData patches single slots. Both store a record either in
 * inventoryList, at the index given by its non-negative slot number, or in equipedList when the
 * slot number is negative. Lookup, deletion, filtering and count/reduce helpers read those two
 * shared collections. The description builders (GetInvenName, GetInvenDesc and the per-type
 * Get*Desc methods) dispatch on the record's type and read static tables from KGameData, localised
 * text from KMulLanguage, and the current hero and player level from other caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Worn slots are negative numbers. Each hero owns a block of ten, found by shifting a base SLOT_*
/// constant down by ten per hero index (see GetBodySlot). Bag slots are non-negative and double as
/// array indexes into inventoryList.
/// </summary>
public class CharInventoryData : KCacheBase {
	/// <summary>
	/// Bag contents indexed by slot number; a null cell is an empty slot. The array is sized to
	/// PACKAGE_PAGE_NUM times PACKAGE_PAGE_TOTAL from the static values table and is replaced by a
	/// fresh array on every ZeroData or ZeroInventory call.
	/// </summary>
	public InventoryBase[] inventoryList = null;

	// 已裝載的裝備列表（傳回InventoryBase物件）
	public ArrayList equipedList = null;

	/// <summary>
	/// Integer ids read from the snapshot's mercenary array. UpdateMercenary rebuilds it from
	/// scratch, so it stays null until the first snapshot that contains invenArray arrives.
	/// </summary>
	public List<int> mercinaryList;
	
	/// <summary>
	/// Guards the one-time creation of inventoryList and equipedList. ZeroData, IniteInventoryData
	/// and UpdateInventoryData each check it first, so equipedList is not null when they use it.
	/// </summary>
	private bool mIsInited = false;

	/// <summary>
	/// Separator appended between tooltip sections; the leading tag sets the text colour of the
	/// rule.
	/// </summary>
	public string LINE = "[ffffff]——————————\n";
	
	/// <summary>
	/// Base worn-slot numbers for hero index 0. GetBodySlot shifts them by ten per hero, so
	/// SLOT_WEAPON for hero 2 becomes -13 - 20 = -33.
	/// </summary>
	public const int SLOT_AVATOR = -10;
	public const int SLOT_HELMET = -11;
	public const int SLOT_ACCESSORY = -12;
	public const int SLOT_WEAPON = -13;
	public const int SLOT_ARMOR = -14;
	public const int SLOT_HAND = -15;
	public const int SLOT_RING = -16;
	public const int SLOT_BOOT = -17;
	public const int SLOT_WAIST = -18;
	public const int SLOT_PET = -19;
	
	
	
	/// <summary>
	/// Positions of the word, gem and magic sections, both in an equipment record's '#'-separated
	/// data string and in the three-element array returned by GetEquipDataDesc.
	/// </summary>
	public static int INVEN_DATA_DESC_INDEX_WORD  = 0;
	public static int INVEN_DATA_DESC_INDEX_GEM   = 1;
	public static int INVEN_DATA_DESC_INDEX_MAGIC = 2;

	// 武器類型與英雄類型不符時的底色
	public static Color BG_RED = new Color(0x82/255.0f, 0x82/255.0f, 0x82/255.0f);
	/// <summary>
	/// BG_RED and ICON_RED are the tints SetInvenGridData applies to a grid's background and icon
	/// when the current hero or player cannot use the item.
	/// </summary>
	public static Color ICON_RED = new Color(1.0f, 0x20/255.0f, 0x20/255.0f);

	/// <summary>
	/// Maps a base SLOT_* value to a specific hero's worn slot by subtracting ten per hero index;
	/// for example, SLOT_PET -19 at hero 1 gives -29. GetNowEquipedEquip relies on the same
	/// ten-wide blocks.
	/// </summary>
	public static int GetBodySlot(int slot_num, int hero_at) {
		return (slot_num - (hero_at * 10));
	}
	
	/// <summary>
	/// Overrides the KCacheBase hook with an empty body; this cache has nothing to refresh here.
	/// </summary>
	public override void UpdateComponets() {
		
	}

	/// <summary>
	/// Empties the cache. After the one-time setup it allocates a new, all-null bag array of the
	/// configured size, clears the worn list and raises the inherited reload flag.
	/// IniteInventoryData calls it before refilling.
	/// </summary>
	public void ZeroData() {
		if (!this.mIsInited) {
			this.mIsInited = true;
			// Bag capacity is the product of the two static values; for example, 5 and 20 give 100
			// cells.
			int invenObjNum = KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_NUM"].toInt() * KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_TOTAL"].toInt();
			this.inventoryList = new InventoryBase[invenObjNum];
			this.equipedList = new ArrayList();
		}
		// The array is reallocated on every call, so the current page settings apply on each
		// reset, not only on the first one.
		int size = KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_NUM"].toInt() * KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_TOTAL"].toInt();
		this.inventoryList = new InventoryBase[size];
		for (int i=0; i<this.inventoryList.Length; i++) {
			this.inventoryList[i] = null;
		}
		// Clear keeps the same ArrayList object, so any holder of equipedList sees it emptied
		// rather than replaced.
		this.equipedList.Clear();
		
		// mReloadFlag is inherited from KCacheBase; IniteInventoryData lowers it again once a
		// snapshot has been loaded.
		this.mReloadFlag = true;
	}
	
	/// <summary>
	/// Resets only the bag array to the configured size. The worn list, the mercenaries and the
	/// reload flag are left untouched.
	/// </summary>
	public void ZeroInventory() {
		int size = KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_NUM"].toInt() * KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_TOTAL"].toInt();
		this.inventoryList = new InventoryBase[size];
		for (int i=0; i<this.inventoryList.Length; i++) {
			this.inventoryList[i] = null;
		}
	}
	
	/// <summary>
	/// Loads a full snapshot. When invenArray is present, the cache is wiped and each entry is
	/// routed by slot_num: negative numbers go to equipedList, others are stored at that index of
	/// inventoryList, so a slot_num at or past the array length throws. Forge counters are copied
	/// when forgeCount is present. The reload flag is lowered even if neither key appeared.
	/// </summary>
	public void IniteInventoryData(LitJson.JsonData jsonData) {
		if (!this.mIsInited) {
			this.mIsInited = true;
			int invenObjNum = KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_NUM"].toInt() * KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_TOTAL"].toInt();
			this.inventoryList = new InventoryBase[invenObjNum];
			this.equipedList = new ArrayList();
		}
		
		if (jsonData.Contains("invenArray")) {
			// Wiping first means items absent from this snapshot disappear from the cache.
			this.ZeroData();
			
			int count;
			count = jsonData["invenArray"]["inven"].Count;
			for (int i=0; i<count; i++) {
				// A negative slot_num marks a worn item; its hero block is encoded in the number
				// itself.
				if (jsonData["invenArray"]["inven"][i]["slot_num"].toInt() < 0) {	// 已穿戴
					this.equipedList.Add(new InventoryBase(jsonData["invenArray"]["inven"][i]));
				} else {																	// 一般道具欄位
					// The slot number is used as the array index, so bag cells sit in ascending
					// slot order; GetSlotAt and DeleteSlotAt stop scanning on that assumption.
					this.inventoryList[jsonData["invenArray"]["inven"][i]["slot_num"].toInt()] = new InventoryBase(jsonData["invenArray"]["inven"][i]);
				}
			}
			
			// The mercenary array sits beside inven inside invenArray and is read only as part of
			// a full snapshot.
			UpdateMercenary(jsonData["invenArray"]["mercenary"]);
		}
		
		if (jsonData.Contains("forgeCount")) 
		{
			// Forge counters live in the separate Summer_Cache.forgeCountCache, not on this
			// object.
			Summer_Cache.forgeCountCache.translate_num = jsonData["forgeCount"]["translate_num"].toInt();
			Summer_Cache.forgeCountCache.up_num = jsonData["forgeCount"]["up_num"].toInt();		
		}
			
		this.mReloadFlag = false;
	}
	
	/// <summary>
	/// Replaces mercinaryList with a new list holding each element of the JSON array as an int; an
	/// empty array yields an empty list.
	/// </summary>
	public void UpdateMercenary(LitJson.JsonData jsonData) {
		int count = jsonData.Count;
		mercinaryList = new List<int> ();
		for (int i = 0; i < count; i ++) {
			mercinaryList.Add(jsonData[i].toInt());
		}
	}
	
	/// <summary>
	/// Applies a partial update in which each entry in update_inven replaces whatever occupies its
	/// slot. Unlike IniteInventoryData, it does not wipe the cache or change the reload flag, and
	/// entries here only add or overwrite; DeleteSlotAt handles removals.
	/// </summary>
	public void UpdateInventoryData(LitJson.JsonData jsonData) {
		if (!this.mIsInited) {
			this.mIsInited = true;
			int invenObjNum = KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_NUM"].toInt() * KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_TOTAL"].toInt();
			this.inventoryList = new InventoryBase[invenObjNum];
			this.equipedList = new ArrayList();
		}
		
		if (jsonData.Contains("update_inven")) {
			int count = jsonData["update_inven"].Count;
			for (int i=0; i<count; i++) {
				int slot_num = jsonData["update_inven"][i]["slot_num"].toInt();
				if (slot_num < 0) {	// 已穿戴
					// A worn entry is replaced by removing the old object and appending the new
					// one, so the updated item moves to the end of equipedList. The worn list's
					// order therefore follows update history, not slot number.
					InventoryBase beUpdateInven = this.GetEquipedAt(slot_num);
					if (beUpdateInven == null) {
						this.equipedList.Add(new InventoryBase(jsonData["update_inven"][i]));
					} else {
						this.equipedList.Remove(beUpdateInven);
						this.equipedList.Add(new InventoryBase(jsonData["update_inven"][i]));
					}
				} else	this.inventoryList[slot_num] = new InventoryBase(jsonData["update_inven"][i]);	// 一般道具欄位
			}
		}
	}
	
	/// <summary>
	/// Linear search of the worn list for the first item with exactly this slot_id; returns null
	/// when the slot is empty. Callers pass hero-specific slot numbers, for example from
	/// ConvertEquipedSlotID.
	/// </summary>
	public InventoryBase GetEquipedAt(int slot_id) {			// 取背包欄已穿物件
		for (int i=0; i<this.equipedList.Count; i++) {
			InventoryBase item = (InventoryBase)this.equipedList[i];
			if (item.slot_id == slot_id) {
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Negative slots are resolved through the worn list. Non-negative ones are found by scanning
	/// the bag array, skipping empty cells and giving up at the first item whose slot_id is larger
	/// than the one wanted, which relies on cells being stored in slot order.
	/// </summary>
	public InventoryBase GetSlotAt(int slot_id) {				// 以哪種方式取道具
		if (slot_id < 0) {	// 已穿戴
			return this.GetEquipedAt(slot_id);
		}
		for (int i=0; i<this.inventoryList.Length; i++) {
			InventoryBase invenItem = this.inventoryList[i];
			if (invenItem == null)	continue;
			if (invenItem.slot_id == slot_id) {
				return invenItem;
			} else if (invenItem.slot_id > slot_id) {
				break;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Removes the item at a slot: a worn item is taken out of the list, and a bag item leaves a
	/// null cell. The bag branch uses the same early stop as GetSlotAt.
	/// </summary>
	public void DeleteSlotAt(int slot_id) {
		if (slot_id < 0) {	// 已穿戴
			for (int i=0; i<this.equipedList.Count; i++) {
				InventoryBase item = (InventoryBase)this.equipedList[i];
				if (item.slot_id == slot_id) {
					this.equipedList.RemoveAt(i);
				}
			}
		} else {	// 一般道具欄位
			for (int i=0; i<this.inventoryList.Length; i++) {
				InventoryBase invenItem = this.inventoryList[i];
				if (invenItem == null)	continue;
				if (invenItem.slot_id == slot_id) {
					this.inventoryList[i] = null;
				} else if (invenItem.slot_id > slot_id) {
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Resolves the slot through the shared Summer_Cache.inventoryData instance rather than through
	/// this object, then formats the name.
	/// </summary>
	public string GetInvenName(int slot_id) {
		InventoryBase invObj = Summer_Cache.inventoryData.GetSlotAt(slot_id);
		return this.GetInvenName(invObj);
	}
	
	/// <summary>
	/// Picks the localised name source by item type; a null item, or a type without a case, gives
	/// an empty string.
	/// </summary>
	public string GetInvenName(InventoryBase invenObj) {
		if (invenObj != null) {
			switch (invenObj.type) {
			case KGameDefine.InventoryType.NONE:
				return string.Empty;
			case KGameDefine.InventoryType.EQUIP:
				return KMulLanguage.sGetEquipName(invenObj.id);
			case KGameDefine.InventoryType.ITEM:
				return KMulLanguage.sGetItemName(invenObj.id);
			case KGameDefine.InventoryType.GEM:
				return KMulLanguage.sGetGemName(invenObj.id);
			case KGameDefine.InventoryType.HERO:
				return KMulLanguage.sGetHeroName(invenObj.id);
			case KGameDefine.InventoryType.PET:
				return KMulLanguage.sGetPetName(invenObj.id);
			case KGameDefine.InventoryType.CHEST:
				// Chests reuse the kind field. A SPEAR kind carries its own name in data before
				// the first '#', a SWORD kind shows a fixed special-chest text, and every other
				// kind uses the chest name looked up by id.
				if (invenObj.kind == KGameDefine.EquipKindEN.SPEAR) {
					int colon = invenObj.data.IndexOf("#");
					string chestName = invenObj.data.Substring(0, colon);
					return chestName;
				} else if (invenObj.kind == KGameDefine.EquipKindEN.SWORD) {
					return KMulLanguage.sGetText("S_INVEN_DATA_SP_CHEST");
				}
				return KMulLanguage.sGetChestName(invenObj.id);
			case KGameDefine.InventoryType.CLIP:
				return InventoryClip.sGetName(invenObj.id);
			case KGameDefine.InventoryType.TREASURE:
				return Treasure.sGetName(invenObj.id);
			case KGameDefine.InventoryType.FRAGMENT:
				// Fragment names come straight from the fragment table rather than from the
				// language lookup.
				return KGameData.sJSData_FragmentData[invenObj.id]["name"].toString();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Lists the words whose stored values are hundredths of a percent. Display code divides them
	/// by 100 and adds '%', so a stored 250 shows as 2.5%.
	/// </summary>
	public static bool IsPercentWord(int word_id) {
		if (word_id == (int)KGameDefine.EquipWordEN.DOUBLE_STRIKE		||
			word_id == (int)KGameDefine.EquipWordEN.THREE_STRIKE		||
			word_id == (int)KGameDefine.EquipWordEN.BONUS_GET_MONEY		||
			word_id == (int)KGameDefine.EquipWordEN.BONUS_GET_EXP)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Shortcut that formats without the fit and level checks against the current hero and player.
	/// </summary>
	public string GetInvenDesc(int slot_id) {
		return this.GetInvenDesc(slot_id, false);
	}
	
	/// <summary>
	/// Resolves the slot through the shared Summer_Cache.inventoryData, like GetInvenName(int).
	/// </summary>
	public string GetInvenDesc(int slot_id, bool need_equipable) {
		InventoryBase invObj = Summer_Cache.inventoryData.GetSlotAt(slot_id);
		return this.GetInvenDesc(invObj, need_equipable);
	}
	
	/// <summary>
	/// Dispatches by item type to the specific formatter. Items return their localised description
	/// directly. need_equipable reaches only the equipment, hero and pet formatters, which then add
	/// red warnings when the current hero or player cannot use the item.
	/// </summary>
	public string GetInvenDesc(InventoryBase invenObj, bool need_equipable) {
		if (invenObj == null)	return string.Empty;
		System.Text.StringBuilder invenDesc = new System.Text.StringBuilder(string.Empty);
		switch (invenObj.type) {
		case KGameDefine.InventoryType.NONE:
			return invenDesc.ToString();
		case KGameDefine.InventoryType.EQUIP:
			invenDesc.Append(this.GetEquipDesc(invenObj, need_equipable));
			break;
		case KGameDefine.InventoryType.ITEM:
			return KMulLanguage.sGetItemDesc(invenObj.id);
		case KGameDefine.InventoryType.GEM:
			invenDesc.Append(CharInventoryData.GetGemDesc(invenObj));
			break;
		case KGameDefine.InventoryType.HERO:
			invenDesc.Append(this.GetHeroDesc(invenObj, need_equipable));
			break;
		case KGameDefine.InventoryType.PET:
			invenDesc.Append(this.GetPetDesc(invenObj, need_equipable));
			break;
		case KGameDefine.InventoryType.CHEST:
			// Chest kind 0 shows the chest table's desc text. Any other kind lists contents via
			// sGetChestContent, which handles kinds 1 to 3 itself and otherwise falls back to the
			// table's data string.
			int kind = (int)invenObj.kind;
			switch (kind) {
			case 0:
				invenDesc.Append(KGameData.sJsData_ChestData[invenObj.id]["desc"].toString());
				break;
			default:
				string data = invenObj.data;
				invenDesc.Append(CharInventoryData.sGetChestContent(kind, invenObj.id, data));
				break;
			}
			break;
		case KGameDefine.InventoryType.CLIP:
			invenDesc.Append(InventoryClip.sGetDesc(invenObj.id));
			break;
		case KGameDefine.InventoryType.TREASURE:
			invenDesc.Append(Treasure.sGetDesc(invenObj.id));
			break;
		case KGameDefine.InventoryType.FRAGMENT:
			invenDesc.Append(InventoryFragment.sGetDesc(invenObj.id));
			break;
		}
		return invenDesc.ToString();
	}
	
	/// <summary>
	/// Builds the equipment tooltip in fixed sections: kind and fit warning, level and sell price,
	/// base attack or defence, random words, upgrade level with its bonus, gem holes and gem words,
	/// then the set block. Section text comes from GetEquipDataDesc, and base values are scaled by
	/// the rarity effect and raised by the main word value.
	/// </summary>
	public string GetEquipDesc(InventoryBase invenObj, bool need_equipable) {
		InventoryEquip equipObj = new InventoryEquip(invenObj);
		System.Text.StringBuilder invenDesc = new System.Text.StringBuilder(string.Empty);
		// The kind shown is read from the equipment table by id, while the fit check below
		// compares the record's own kind field.
		int kind = KGameData.sJSData_EquipInfo[invenObj.id]["equip_kind"].toInt();
		KGameDefine.EquipKindEN equip_kind = (KGameDefine.EquipKindEN)kind;
		invenDesc.Append(KGameDefine.EquipKindCN[kind]);
		bool equip_type_fail = false;
		// Weapons only: compare with the weapon type of the currently selected hero. When no hero
		// data is found, no warning is shown.
		if (need_equipable) {
			if (invenObj.kind == KGameDefine.EquipKindEN.BOW ||
				invenObj.kind == KGameDefine.EquipKindEN.DUAL_SWORD ||
				invenObj.kind == KGameDefine.EquipKindEN.FAN ||
				invenObj.kind == KGameDefine.EquipKindEN.FIST ||
				invenObj.kind == KGameDefine.EquipKindEN.HEAVY ||
				invenObj.kind == KGameDefine.EquipKindEN.SPEAR ||
				invenObj.kind == KGameDefine.EquipKindEN.SWORD) {
				int now_hero_at = Sky_Caches.heroCache.now_hero_at;
				SKHeroData skHeroData = Sky_Caches.heroCache.GetHeroData(now_hero_at);
				if (skHeroData != null) {
					KGameDefine.EquipKindEN weaponTypeFirst1 = (KGameDefine.EquipKindEN)skHeroData.weapon_type;
					if (invenObj.kind != weaponTypeFirst1) {
						invenDesc.Append(KGameDefine.RED_WORD).Append(KMulLanguage.sGetText("S_INVEN_DATA_HERO_NOT_FIT")+"[-]");
						// A failed fit suppresses the level warning below, so at most one red note
						// follows the header.
						equip_type_fail = true;
					}
				}
			}
		}
		invenDesc.Append("\n");
		invenDesc.Append(LINE);
		// The displayed level is one more than the table's level_require. The warning below
		// compares the player's level with the raw value from GetEquipLevelLimit.
		int level_require = KGameData.sJSData_EquipInfo[invenObj.id]["level_require"].toInt() + 1;
		invenDesc.Append(KMulLanguage.sGetText("S_INVEN_DATA_EQUIP_LEVEL")).Append(KGameDefine.BLUE_WORD).Append(level_require);
		if (need_equipable && !equip_type_fail && ValvaVio_Caches.sCharData.mLevel < GetEquipLevelLimit(invenObj)) {
			invenDesc.Append(KGameDefine.RED_WORD).Append(KMulLanguage.sGetText("S_INVEN_DATA_NOT")+"[-]");
		}
		
		invenDesc.Append("\n");
		
		// Sell price grows with upgrade level: base sell_price plus level times the strengthen
		// cost for the equipment's level band. For example, level_require 25 selects
		// STRENGTHEN_LV21_COST; with a sell_price of 100, upgrade level 3 and a cost of 50 after
		// the activity ratio, the tooltip shows 100 + 3 * 50 = 250.
		int base_sell_price = KGameData.sJSData_EquipInfo[invenObj.id]["sell_price"].toInt();
		
		int equip_level = KGameData.sJSData_EquipInfo[invenObj.id]["level_require"].toInt();
		
		// The initial LV61 value is overwritten by whichever branch below applies. Bands are ten
		// levels wide (under 10, under 20, up to under 80), and 80 and above use LV81.
		int upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV61_COST"].toInt();
		if (equip_level < 10) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV1_COST"].toInt();
		} else if (equip_level < 20) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV11_COST"].toInt();
		} else if (equip_level < 30) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV21_COST"].toInt();
		} else if (equip_level < 40) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV31_COST"].toInt();
		} else if (equip_level < 50) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV41_COST"].toInt();	
		} else if (equip_level < 60) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV51_COST"].toInt();
		} else if (equip_level < 70) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV61_COST"].toInt();
		} else if (equip_level < 80) {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV71_COST"].toInt();
		} else {
			upgrade_cost = KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LV81_COST"].toInt();
		} 
		// The band cost passes through the ratio activity manager for EquipUpMoneyRatio before it
		// is multiplied, so an active ratio changes the price shown.
		upgrade_cost = ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.EquipUpMoneyRatio, upgrade_cost);
		// 增求裝備出售價格
		base_sell_price += invenObj.level * upgrade_cost;
		invenDesc.Append(KGameDefine.WHITE_WORD).Append(KMulLanguage.sGetText("S_INVEN_DATA_SELL")).Append(base_sell_price).Append(KGameDefine.MONEY_NAME).Append("\n");
		invenDesc.Append(LINE);
		// Parsed once here and reused by the weapon and armour branches and by the gem section
		// below.
		string[] equip_data_desc = this.GetEquipDataDesc(invenObj);
		// base word
		switch (equip_kind) {
		case KGameDefine.EquipKindEN.HEAVY:
		case KGameDefine.EquipKindEN.SPEAR:     
		case KGameDefine.EquipKindEN.SWORD:     
		case KGameDefine.EquipKindEN.DUAL_SWORD:
		case KGameDefine.EquipKindEN.FAN:       
		case KGameDefine.EquipKindEN.FIST:      
		case KGameDefine.EquipKindEN.BOW:

			// base 物攻
			
			int min_atk = KGameData.sJSData_EquipInfo[invenObj.id]["first_value"].toInt();
			// Both ends of the attack range are scaled by the rarity effect, truncated to int,
			// then raised by the same main word value. For example, first_value 40 and
			// second_value 60 with effect 1.5 and main word 5 show 65~95.
			min_atk = (int)(min_atk * InventoryEquip.sGetRareEffect(invenObj)) + equipObj.GetEquipMainWordValue();
			int max_atk = KGameData.sJSData_EquipInfo[invenObj.id]["second_value"].toInt();
			max_atk = (int)(max_atk * InventoryEquip.sGetRareEffect(invenObj)) + equipObj.GetEquipMainWordValue();
			invenDesc.Append(KGameDefine.BLUE_WORD).Append(KMulLanguage.sGetText("S_ATTR_ATK")).Append(":").Append(min_atk);
			invenDesc.Append("~").Append(max_atk).Append("\n");
			invenDesc.Append(LINE);
			
			// 隨機屬性顯示
			if (equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD] != null && equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD].Trim().Length > 0) {
				invenDesc.Append(equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD]);
				invenDesc.Append(LINE);
			}
			
			// 一般武器顯示
			invenDesc.Append(KGameDefine.WHITE_WORD).Append("("+KMulLanguage.sGetText("S_INVEN_DATA_UP_LEVEL")+" ")
						.Append(KGameDefine.LABEL_COLOR_YELLOW + invenObj.level + "/10"+"[-])\n");
			// The bonus line appears only once the item has been upgraded; the upgrade level is
			// displayed out of ten.
			if (invenObj.level > 0) {
				invenDesc.Append(KGameDefine.LABEL_COLOR_BLUE);
				invenDesc.Append(equipObj.GetEquipMainWordName()).Append(": +");
				int main_word_value = equipObj.GetEquipMainWordValue();
				invenDesc.Append(main_word_value).Append("[-]\n");
			}
			invenDesc.Append(LINE);
			break;
			
		// Armour kinds show a single value named after the main word, computed from first_value in
		// the same way as the attack ends.
		case KGameDefine.EquipKindEN.HELMET:
		case KGameDefine.EquipKindEN.HAND:  
		case KGameDefine.EquipKindEN.WAIST: 
		case KGameDefine.EquipKindEN.ACCESSORY:
		case KGameDefine.EquipKindEN.ARMOR: 
		case KGameDefine.EquipKindEN.RING:  
		case KGameDefine.EquipKindEN.BOOT:  
			// 物防、魔防
			int equip_value = KGameData.sJSData_EquipInfo[invenObj.id]["first_value"].toInt();
			equip_value = (int)(equip_value * InventoryEquip.sGetRareEffect(invenObj)) + equipObj.GetEquipMainWordValue();
			invenDesc.Append(KGameDefine.BLUE_WORD).Append(equipObj.GetEquipMainWordName()).Append(":").Append(equip_value).Append("\n");
			invenDesc.Append(LINE);
			
			// 隨機屬性顯示
			if (equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD] != null && equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD].Trim().Length > 0) {
				invenDesc.Append(equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD]);
				invenDesc.Append(LINE);
			}
			
			invenDesc.Append(KGameDefine.WHITE_WORD).Append("("+KMulLanguage.sGetText("S_INVEN_DATA_UP_LEVEL")+" ")
						.Append(KGameDefine.LABEL_COLOR_YELLOW + invenObj.level + "/10"+"[-])\n");
			if (invenObj.level > 0) {
				invenDesc.Append(KGameDefine.LABEL_COLOR_BLUE);
				invenDesc.Append(equipObj.GetEquipMainWordName()).Append(": +");
				int main_word_value = equipObj.GetEquipMainWordValue();
				invenDesc.Append(main_word_value).Append("[-]\n");
			}
			invenDesc.Append(LINE);
			break;
		}
		// magic word
		invenDesc.Append(KGameDefine.WHITE_WORD).Append(CharInventoryData.sGetGemHoleNumStr(equipObj)).Append("\n");
		invenDesc.Append(KGameDefine.LABEL_COLOR_BLUE);
		if (equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_GEM] != null && equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_GEM].Trim().Length > 0) {
			invenDesc.Append(equip_data_desc[CharInventoryData.INVEN_DATA_DESC_INDEX_GEM]);
		}
		invenDesc.Append("[-]");
		invenDesc.Append(LINE);
		
		// suit word
		int set_id = KGameData.sJSData_EquipInfo[invenObj.id]["set_id"].toInt();
		if (set_id >= 0) {
			invenDesc.Append(LINE);
			int count = 0;
			System.Text.StringBuilder equipNameColor = new System.Text.StringBuilder(string.Empty);
			// With need_equipable, count how many items of this set the current hero wears, and
			// list every set member in white when worn and gray when not. Otherwise only the set
			// heading is shown and no colour prefixes are added.
			if (need_equipable) {
				List<InventoryBase> nowEquipedList = GetNowEquipedEquip(invenObj.slot_id);
				for (int i=0; i<nowEquipedList.Count; i++) {
					int set_id2 = KGameData.sJSData_EquipInfo[nowEquipedList[i].id]["set_id"].toInt();
					if (set_id2 == set_id) {
						count++;
					}
				}
				for (int i=0; i<KGameData.sEquipSetData[set_id].equip_id_array.Length; i++) {
					int inven_id = KGameData.sEquipSetData[set_id].equip_id_array[i];
					if (this.IsSetEquipOnBody(nowEquipedList, inven_id)) {
						equipNameColor.Append(KGameDefine.WHITE_WORD);
					} else {
						equipNameColor.Append(KGameDefine.GRAY_WORD);
					}
					equipNameColor.Append(KMulLanguage.sGetEquipName(inven_id)).Append("\n");
				}
				invenDesc.Append("("+KMulLanguage.sGetText("S_INVEN_DATA_SET_ADD")+" ").Append(count).Append("/").Append(KGameData.sEquipSetData[set_id].equip_id_array.Length).Append(")\n");
			} else {
				invenDesc.Append("("+KMulLanguage.sGetText("S_INVEN_DATA_SET_ADD")+")\n");
			}
			// Set bonus i needs i + 2 pieces. With three pieces worn, entries 0 and 1 (the two-
			// and three-piece bonuses) are white and entry 2 is gray. Null entries are skipped but
			// still advance the threshold.
			List<EquipWord> equip_word_list = KGameData.sGetEquipSetWords(set_id, 7);
			for (int i=0; i<equip_word_list.Count; i++) {
				if (need_equipable) {
					if ((i+2) <= count)	invenDesc.Append(KGameDefine.WHITE_WORD);
					else				invenDesc.Append(KGameDefine.GRAY_WORD);
				}
				if (equip_word_list[i] != null) {
					int word_id = equip_word_list[i].mWordID;
					string word_cn = KGameDefine.EquipWordCN[word_id];
					invenDesc.Append(KMulLanguage.sGetText("M_INVEN_DATA_SET_NUM",i+2)).Append(word_cn).Append("+");
					if (CharInventoryData.IsPercentWord(word_id)) {
						float word_value2 = equip_word_list[i].mWordValue / 100.0f;
						invenDesc.Append(word_value2).Append("%");
					} else {
						invenDesc.Append(equip_word_list[i].mWordValue);
					}
					invenDesc.Append("\n");
				}
			}
			invenDesc.Append("\n").Append(equipNameColor);
			invenDesc.Append(LINE);
		}
		return invenDesc.ToString();
	}
	
	/// <summary>
	/// A gem tooltip is entirely the gem's own level data text.
	/// </summary>
	public static string GetGemDesc(InventoryBase inventObj) {
		InventoryGem gemObj = new InventoryGem(inventObj);
		System.Text.StringBuilder invenDesc = new System.Text.StringBuilder(string.Empty);
		
		invenDesc.Append(gemObj.ShowLevelData());
		return invenDesc.ToString();
	}
	
	/// <summary>
	/// Formats a hero card from a temporary SKHeroData built from id, level and grade. It shows
	/// rarity in its colour and hero type, weapon type, use level with a warning, grade and
	/// expertise, level progress, the three base stats with growth and their conversion notes,
	/// combo skills with partner heroes, and the hero description.
	/// </summary>
	public string GetHeroDesc(InventoryBase invenObj, bool need_equipable) {
		System.Text.StringBuilder desc = new System.Text.StringBuilder();
		
		InventoryHero heroObj = new InventoryHero(invenObj);
		SKHeroData tempHeroData = new SKHeroData(invenObj.id, invenObj.level, heroObj.grade);
		int rare = KGameData.sJSData_HeroData[invenObj.id]["rare"].toInt();
		string rarestr = KGameDefine.HeroRareCN[rare];
		// Rarity colours are white for normal, blue for rare, purple for elite and orange for
		// super; any other value adds no colour prefix before the rarity name.
		if (rare == (int)KGameDefine.HeroRareEN.NORMAL) {
			desc.Append(KGameDefine.WHITE_WORD);
		} else if (rare == (int)KGameDefine.HeroRareEN.RARE) {
			desc.Append(KGameDefine.BLUE_WORD);
		} else if (rare == (int)KGameDefine.HeroRareEN.ELITE) {
			desc.Append(KGameDefine.PURPLE_WORD);
		} else if (rare == (int)KGameDefine.HeroRareEN.SUPER) {
			desc.Append(KGameDefine.ORANGE_WORD);
		}
		desc.Append(rarestr).Append("[-][").Append(SKHeroData.sGetHeroType(tempHeroData.desc));
		desc.Append("]\n");
		int weapon_type = KGameData.sJSData_HeroData[invenObj.id]["weapon_type"].toInt();
		string weaponstr = KGameDefine.EquipKindCN[weapon_type];
		desc.Append(KMulLanguage.sGetText("S_WEAPON")+":").Append(weaponstr).Append("\n");
		desc.Append(LINE);
		// The shown use level is the limit plus one, while the red warning compares the player's
		// level with the raw limit.
		int use_level = this.GetEquipLevelLimit(invenObj)+1;
		desc.Append(KMulLanguage.sGetText("S_INVEN_DATA_EQUIP_LEVEL")).Append(KGameDefine.BLUE_WORD).Append(use_level).Append("[-]");
		if (need_equipable && ValvaVio_Caches.sCharData.mLevel < GetEquipLevelLimit(invenObj)) {
			desc.Append(KGameDefine.RED_WORD).Append(KMulLanguage.sGetText("S_INVEN_DATA_NOT")+"[-]");
		}
		desc.Append("\n");
		desc.Append(LINE);
		desc.Append(tempHeroData.ShowGradeData());
		
		desc.Append(tempHeroData.ShowHeroExpertPlus());

		desc.Append(LINE);
		
		desc.Append("升级等级 (").Append(KGameDefine.LABEL_COLOR_YELLOW + invenObj.level + "/" + tempHeroData.hero_level_max + "[-])\n");
		desc.Append(tempHeroData.ShowLevelData());
		desc.Append(LINE);
		
		desc.Append(KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.STR] + ":").Append(KGameDefine.YELLOW_WORD).Append(tempHeroData.str).Append("[-]")
			.Append(KGameDefine.RED_WORD).Append("(").Append(KMulLanguage.sGetText("S_INVEN_DATA_GROWTH")).Append(tempHeroData.GetGrowStr()).Append(")[-]\n");
		desc.Append(KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.AGI] + ":").Append(KGameDefine.YELLOW_WORD).Append(tempHeroData.agi).Append("[-]")
			.Append(KGameDefine.RED_WORD).Append("(").Append(KMulLanguage.sGetText("S_INVEN_DATA_GROWTH")).Append(tempHeroData.GetGrowAgi()).Append(")[-]\n");
		desc.Append(KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.STA] + ":").Append(KGameDefine.YELLOW_WORD).Append(tempHeroData.sta).Append("[-]")
			.Append(KGameDefine.RED_WORD).Append("(").Append(KMulLanguage.sGetText("S_INVEN_DATA_GROWTH")).Append(tempHeroData.GetGrowSta()).Append(")[-]\n");
		desc.Append(LINE);
		
		desc.Append(KGameDefine.YELLOW_WORD).Append(tempHeroData.convert_str).Append("[-]" + KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.STR] + ":1%" + KMulLanguage.sGetText("S_ATTR_ATK") + ",1"+ KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.PROB_EVD] + string.Empty).Append("\n");
		desc.Append(KGameDefine.YELLOW_WORD).Append(tempHeroData.convert_agi).Append("[-]" + KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.AGI] + ":1%" + KMulLanguage.sGetText("S_ATTR_SPD") + ",1"+ KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.CRIT] + string.Empty).Append("\n");
		desc.Append(KGameDefine.YELLOW_WORD).Append(tempHeroData.convert_sta).Append("[-]" + KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.STA] + ":1%" + KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.MP_REMAIN] + ",1%" + KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.PROB_PARRY] + ",1"+ KGameDefine.EquipWordCN[(int)KGameDefine.EquipWordEN.PARRY_RATE]).Append("\n");
		
		desc.Append(LINE);
			desc.Append(KMulLanguage.sGetText("S_INVEN_DATA_TEAM_SKILL")+"\n");
			// Each combo skill shows its name, its word bonus via GetWordStr and the partner
			// heroes joined by '+'. A blank line separates skills but none follows the last one; a
			// hero with no combo skills gets the null text.
			int combo_skill_count = KGameData.sJSData_HeroData[invenObj.id]["combo_skill_id"].Count;
			if (combo_skill_count <= 0) {
				desc.Append(KMulLanguage.sGetText("S_INVEN_DATA_NULL")+"\n");
			}
			for (int i=0; i<combo_skill_count; i++) {
				int combo_skill_id = KGameData.sJSData_HeroData[invenObj.id]["combo_skill_id"][i].toInt();
				string combo_skill_name = KMulLanguage.sGetHeroComboSkillName(combo_skill_id);
				desc.Append(KGameDefine.LABEL_COLOR_RARE_ORANGE).Append(combo_skill_name).Append(":[-]");
				int word_id = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["word_id"].toInt();
				int word_value = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["word_value"].toInt();
				desc.Append(KGameDefine.BLUE_WORD).Append(CharInventoryData.GetWordStr(word_id, word_value)).Append("[-]\n");
				int heros_count = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["heros"].Count;
				for (int j=0; j<heros_count; j++) {
					int hero_id = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["heros"][j].toInt();
					desc.Append(KMulLanguage.sGetHeroName(hero_id));
					if (j != (heros_count - 1))	{desc.Append("+");}
				}
				desc.Append("\n");
				if (i != (combo_skill_count - 1))	desc.Append("\n");
			}
			desc.Append(LINE);
		
		desc.Append(KMulLanguage.sGetText("S_INVEN_DATA_DESC")+"\n")
			.Append(KMulLanguage.sGetHeroDesc(invenObj.id));
		
		return desc.ToString();
	}
	
	/// <summary>
	/// Pet tooltip: rarity 0 is white, 1 is blue and any other value is purple with name index 2.
	/// Then come the use level with its warning, and the level and skill text from GetPetDataDesc.
	/// </summary>
	public string GetPetDesc(InventoryBase invenObj, bool need_equipable) {
		System.Text.StringBuilder petDesc = new System.Text.StringBuilder(string.Empty);
		petDesc.Append(KMulLanguage.sGetText("S_INVEN_DATA_PET_LEVEL"));
		int rare = KGameData.sJSData_PetData[invenObj.id]["rare"].toInt();
		string rarestr = string.Empty;
		if (rare == 0) {
			rarestr = KGameDefine.WHITE_WORD + KGameDefine.PetRareCN[0];
		} else if (rare == 1) {
			rarestr = KGameDefine.BLUE_WORD + KGameDefine.PetRareCN[1];
		} else {
			rarestr = KGameDefine.PURPLE_WORD + KGameDefine.PetRareCN[2];
		}
		petDesc.Append(rarestr).Append("[-]\n");
		int use_level = this.GetEquipLevelLimit(invenObj)+1;
		petDesc.Append(KMulLanguage.sGetText("S_INVEN_DATA_EQUIP_LEVEL")).Append(KGameDefine.BLUE_WORD).Append(use_level).Append("[-]");
		if (need_equipable && ValvaVio_Caches.sCharData.mLevel < GetEquipLevelLimit(invenObj)) {
			petDesc.Append(KGameDefine.RED_WORD).Append(KMulLanguage.sGetText("S_INVEN_DATA_NOT")+"[-]");
		}
		petDesc.Append("\n");
		petDesc.Append(this.GetPetDataDesc(invenObj));
			
		return petDesc.ToString();
	}
	
	/// <summary>
	/// Shows opened gem holes over the length of the gem id array, for example 2/3.
	/// </summary>
	public static string sGetGemHoleNumStr(InventoryEquip equip) {
		return "(" + KMulLanguage.sGetText("S_INVEN_DATA_GEM") + KGameDefine.LABEL_COLOR_YELLOW + equip.gem_open_hole_num + "/" + equip.gems_id.Length + "[-])";
	}
	
	/// <summary>
	/// Chooses the content string by chest kind. Kind 1 takes everything after the first '#' in the
	/// item's data (the whole string when there is no '#'). Kinds 2 and 3 return fixed texts
	/// without parsing, and any other kind reads the chest table's data entry. The chosen content
	/// is then expanded reward by reward.
	/// </summary>
	public static string sGetChestContent(int kind, int id, string data) {
		string content = string.Empty;
		switch (kind) {
		case 1:
			content = data.Substring(data.IndexOf("#") + 1);
			break;
		case 2:
			return KMulLanguage.sGetText("S_INVEN_DATA_CHEST_SP");
		case 3:
			return KGameData.sJsData_ChestData[id]["desc"].toString();
		default:
			content = KGameData.sJsData_ChestData[id]["data"].toString();
			break;
		}
		return CharInventoryData.sGetChestContent(content);
	}
	
	/// <summary>
	/// Content is a '#'-separated list of rewards. Each one becomes a line through GetObtain, and
	/// entries that yield empty text are left out, so unknown or zero rewards produce no blank
	/// lines.
	/// </summary>
	public static string sGetChestContent(string data) {
		System.Text.StringBuilder chestContent = new System.Text.StringBuilder(string.Empty);
		string[] chest_staff = data.Split(new char[] { '#' });
		for (int i = 0; i < chest_staff.Length; i++) {
			if (chest_staff.Length > 0) {
				string obtainwords = GetObtain(chest_staff[i]);
				if (obtainwords.Length > 0) {
					chestContent.Append(obtainwords).Append("\n");
				}
			}
		}
		return chestContent.ToString();
	}
	
	// 取背包欄英雄裝備上的物品列表(inventoryBase)
	public List<InventoryBase> GetNowEquipedEquip(int slot_id) {
		// Collects equipment worn by the current hero. The hero's ten-slot block comes from
		// now_hero_at: for hero 2, headIndex is -3, so the range is -39 to -30, matching
		// GetBodySlot for hero 2 (SLOT_AVATOR gives -30, SLOT_PET gives -39). Worn heroes and pets
		// are excluded by the type check.
		List<InventoryBase> list = new List<InventoryBase>();
		int heroAt = Sky_Caches.heroCache.now_hero_at;
		int headIndex = (heroAt * -1) - 1;
		int maxSlot = headIndex * 10;
		int minSlot = maxSlot - 9;
		for (int i=0; i<this.equipedList.Count; i++) {
			InventoryBase equipedObj = (InventoryBase)this.equipedList[i];
			if (equipedObj.type == KGameDefine.InventoryType.EQUIP && equipedObj.slot_id >= minSlot && equipedObj.slot_id <= maxSlot) {
				list.Add(equipedObj);
			}
		}
		return list;
	}
	
	/// <summary>
	/// Gift chests use the kind-1 path, so the reward list is whatever follows the first '#' of
	/// data.
	/// </summary>
	public static string sGetKGiftChestContent(string data) {
		return CharInventoryData.sGetChestContent(1, 0, data);
	}
	
	/// <summary>
	/// Parses one reward entry of ';'-separated fields. Field 0 is the ChestType, usually followed
	/// by id and count, or by a single amount for money, gold, stamina, exp and fame. For example,
	/// a GEM entry with count 2 and grade 3 renders as the gem name, then '+3', then '×2'. A field
	/// that is missing or not a number makes the call throw; a negative or unhandled type returns
	/// empty text.
	/// </summary>
	private static string GetObtain(string splited_chest_data) {
		string[] stat = splited_chest_data.Split(new char[] { ';' });
		if (stat.Length <= 0) return string.Empty;
		int intChestType = int.Parse(stat[0]);
		if (intChestType < 0) return string.Empty;
		KGameDefine.ChestType chestType = (KGameDefine.ChestType)intChestType;
		switch (chestType) {
		case KGameDefine.ChestType.MONEY:
			int money = int.Parse(stat[1]);
			// Non-positive money, gold or stamina amounts yield empty text, which sGetChestContent
			// drops.
			if (money <= 0)	return string.Empty;
			return KGameDefine.MONEY_NAME + string.Empty + money;
		case KGameDefine.ChestType.GOLD:
			int gold = int.Parse(stat[1]);
			if (gold <= 0)	return string.Empty;
			return KGameDefine.GOLD_NAME + string.Empty + gold;
		case KGameDefine.ChestType.STAMINA:
			int sp = int.Parse(stat[1]);
			if (sp <= 0)	return string.Empty;
			return KGameDefine.AP_NAME + "+" + sp;
		case KGameDefine.ChestType.EQUIP:
			int num3 = int.Parse(stat[2]);
			int id3 = int.Parse(stat[1]);
			string chestName3 = KMulLanguage.sGetEquipName(id3);
			return chestName3 + "×" + num3;
		case KGameDefine.ChestType.EQUIP_ASSIGN_WORD_NUM:
			// This type always shows a count of one, whatever follows the id.
			int num8 = 1;
			int id8 = int.Parse(stat[1]);
			string chestName8 = KMulLanguage.sGetEquipName(id8);
			return chestName8+ "×" + num8;
		case KGameDefine.ChestType.ITEM:
			int id = int.Parse(stat[1]);
			int num = int.Parse(stat[2]);
			string chestName = KMulLanguage.sGetItemName(id);
			return chestName + "×" + num;
		case KGameDefine.ChestType.GEM:
			int num2 = int.Parse(stat[2]);
			int id2 = int.Parse(stat[1]);
			string chestName2 = KMulLanguage.sGetGemName(id2);
			if (stat.Length >= 4) {
				int grade = int.Parse(stat[3]);
				if (grade > 0) {
					chestName2 = chestName2 + "+" + grade;
				}
			}
			return chestName2 + "×" + num2;
		case KGameDefine.ChestType.HERO:
			int num4 = int.Parse(stat[2]);
			int id4 = int.Parse(stat[1]);
			string chestName4 = KMulLanguage.sGetHeroName(id4);
			return chestName4 + "×" + num4;
		case KGameDefine.ChestType.PET:
			int num5 = int.Parse(stat[2]);
			int id5 = int.Parse(stat[1]);
			string chestName5 = KMulLanguage.sGetPetName(id5);
			return chestName5 + "×" + num5;
		case KGameDefine.ChestType.CHEST:
			int num6 = int.Parse(stat[2]);
			int id6 = int.Parse(stat[1]);
			string chestName6 = KMulLanguage.sGetChestName(id6);
			return chestName6 + "×" + num6;

		// Random rewards either show their label with '???' or are hidden entirely, except random
		// gems, heroes and pets, which show a count.
		case KGameDefine.ChestType.MONEY_RANDOM:
			return KGameDefine.MONEY_NAME + "???";
		case KGameDefine.ChestType.STAMINA_RANDOM:
			return KGameDefine.AP_NAME + "???";
		case KGameDefine.ChestType.EQUIP_RANDOM:
			return string.Empty;
		case KGameDefine.ChestType.ITEM_RANDOM:
			return string.Empty;
		case KGameDefine.ChestType.GEM_RANDOM:
			// Random gems read their count from field 1, while random heroes and pets read theirs
			// from field 2.
			int num10 = int.Parse(stat[1]);
			return KMulLanguage.sGetText("S_ELITE_RANDOM_GEM") + "*" + num10;
		case KGameDefine.ChestType.HERO_RANDOM:
			int num11 = int.Parse(stat[2]);
			return KMulLanguage.sGetText("S_INVEN_DATA_RANDOM_HERO")+"*" + num11;
		case KGameDefine.ChestType.PET_RANDOM:
			int num12 = int.Parse(stat[2]);
			return KMulLanguage.sGetText("S_INVEN_DATA_RANDOM_PET")+"*" + num12;
		case KGameDefine.ChestType.CHEST_RANDOM:
			return string.Empty;
		case KGameDefine.ChestType.CUSTOM:
			return string.Empty;
		case KGameDefine.ChestType.EXP:
			int exp = int.Parse(stat[1]);
			return KMulLanguage.sGetText("S_EXP_NAME")+"+" + exp;
		case KGameDefine.ChestType.EXP_RANDOM:
			return KMulLanguage.sGetText("S_EXP_NAME")+"+???";
		case KGameDefine.ChestType.FAME:
			int fame = int.Parse(stat[1]);
			return KGameDefine.FAME_NAME + "+" + fame;
		case KGameDefine.ChestType.FAME_RANDOM:
			return KGameDefine.FAME_NAME + "+???";
		case KGameDefine.ChestType.FRAGMENT:
			int frag_id	= int.Parse(stat[1]);
			int num17	= int.Parse(stat[2]);
			string frag_name = KGameData.sJSData_FragmentData[frag_id]["name"].toString();
			return frag_name + "×" + num17;
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// These overloads resolve the slot through the shared Summer_Cache.inventoryData, then parse
	/// that record.
	/// </summary>
	public string[] GetEquipDataDesc(int slot_id) {
		return this.GetEquipDataDesc(slot_id, 0);
	}
	
	public string[] GetEquipDataDesc(int slot_id, int equip_id) {
		InventoryBase invObj = Summer_Cache.inventoryData.GetSlotAt(slot_id);
		return this.GetEquipDataDesc(invObj);
	}
	
	/// <summary>
	/// Returns word, gem and magic texts at the INVEN_DATA_DESC_INDEX_* positions, each starting
	/// empty. The data string is split on '#'. Section 0 lists random words as 'id,value' pairs
	/// joined by ';'. The presence of section 1 enables the gem text built from the record's
	/// gems_value strings. Section 2 holds one 'id,value' magic word.
	/// </summary>
	public string[] GetEquipDataDesc(InventoryBase invenObj) {
		string[] description_array = new string[]{string.Empty, string.Empty, string.Empty};
		KGameDefine.InventoryType type_ = KGameDefine.InventoryType.NONE;
		string data_ = string.Empty;
		int equip_id = invenObj.id;
		InventoryEquip equipObj = new InventoryEquip(invenObj);
		
		if (equipObj == null) {
			return description_array;
		}
		
		string[] data_array = equipObj.data.Split(new char[]{'#'});
		
		if (data_array.Length > 0) {
			System.Text.StringBuilder description = new System.Text.StringBuilder(string.Empty);
			// The position i is passed to sGetWordDescription, which highlights the fourth word (i
			// == 3). Entries without a comma are skipped but still use up a position.
			string[] word_array = data_array[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD].Split(new char[]{';'});
			for (int i=0; i<word_array.Length; i++) {
				string[] word = word_array[i].Split(new char[]{','});
				if (word.Length > 1) {
					int word_id = int.Parse(word[0]);
					int word_value = int.Parse(word[1]);
					string word_description = CharInventoryData.sGetWordDescription(equip_id, word_id, word_value, i);
					description.Append(word_description);
					description.Append("\n");
				}
			}
			description_array[CharInventoryData.INVEN_DATA_DESC_INDEX_WORD] = description.ToString();
		}
		
		if (data_array.Length > 1) {
			System.Text.StringBuilder description = new System.Text.StringBuilder(string.Empty);
			for (int i=0; i<equipObj.gems_value.Length; i++) {
				// Only non-empty gem value strings are listed, one per line.
				if (equipObj.gems_value[i].Length > 0) {
					description.Append(equipObj.gems_value[i]).Append("\n");
				}
			}
			description_array[CharInventoryData.INVEN_DATA_DESC_INDEX_GEM] = description.ToString();
		}
		
		if (data_array.Length > 2) {
			System.Text.StringBuilder description = new System.Text.StringBuilder(string.Empty);
			string[] word = data_array[CharInventoryData.INVEN_DATA_DESC_INDEX_MAGIC].Split(new char[]{','});
			if (word.Length > 1) {
				int word_id = int.Parse(word[0]);
				string word_string = KGameDefine.EquipWordCN[word_id];

				// The enchant maximum comes from one of three tables chosen by level_require
				// (under 30 low, under 60 medium, otherwise high) and indexed by word id.
				int level_require	= KGameData.sJSData_EquipInfo[invenObj.id]["level_require"].toInt();
				string wordEnchant_max_string	= System.Enum.GetName(typeof(KGameDefine.EquipWordEN), word_id).ToLower()+"_max";
				int wordEnchant_max = 0;
				if (level_require < 30) {
					wordEnchant_max = KGameData.sJsData_Enchant_Low_Data[word_id]["max"].toInt();
				} else if (level_require < 60) {
					wordEnchant_max = KGameData.sJsData_Enchant_Medium_Data[word_id]["max"].toInt();
				} else {
					wordEnchant_max = KGameData.sJsData_Enchant_High_Data[word_id]["max"].toInt();
				}

				description.Append(word_string).Append(": +");
				// Percent words show the value and the maximum divided by 100. Other words show
				// the raw text after the comma and the integer maximum.
				if (CharInventoryData.IsPercentWord(word_id)) {
					float word_value = float.Parse(word[1]) / 100.0f;
					description.Append(word_value).Append("%");
					
					float wordValue_max = wordEnchant_max / 100.0f;
					description.Append("("+KMulLanguage.sGetText("S_INVEN_DATA_MAX")+"+").Append(wordValue_max).Append("%)");
				} else {
					description.Append(word[1]);
				
					description.Append("("+KMulLanguage.sGetText("S_INVEN_DATA_MAX")+"+").Append(wordEnchant_max).Append(")");
				}
				description.Append("\n");
			}
			description_array[CharInventoryData.INVEN_DATA_DESC_INDEX_MAGIC] = description.ToString();
		}
		return description_array;
	}
	
	/// <summary>
	/// The pet data's second '#' section lists skills as ';'-separated entries whose first
	/// ','-field is the skill id. Blank or negative ids are skipped, and when nothing remains the
	/// null text is shown instead.
	/// </summary>
	private string GetPetDataDesc(InventoryBase invenObj) {
		InventoryPet petObj = new InventoryPet(invenObj);
		System.Text.StringBuilder invenDesc = new System.Text.StringBuilder(string.Empty);
		string[] data_array = petObj.data.Split(new char[]{'#'});
		invenDesc.Append(LINE);
		invenDesc.Append(petObj.ShowLevelData());
		invenDesc.Append(LINE);
		invenDesc.Append(KMulLanguage.sGetText("S_PET_SKILL")+":\n");
		if (data_array.Length > 1 && data_array[1].Length > 0) {
			System.Text.StringBuilder skill_string = new System.Text.StringBuilder(string.Empty);
			string[] sp = data_array[1].Split(new char[]{';'});
			for (int i=0; i<sp.Length; i++) {
				string[] skill_data = sp[i].Split(new char[]{','});
				if (skill_data[0].Trim().Length > 0) {
					int skill_id = int.Parse(skill_data[0]);
					if (skill_id >= 0) {
						// Each skill is instantiated to read its name and info text.
						SKSkillPet petSkill = SKSkillPet.CreateSkill(skill_id);
						skill_string.Append(petSkill.name).Append(":");
						skill_string.Append(KGameDefine.LABEL_COLOR_BLUE).Append(petSkill.GetSkillInfo()).Append("[-]\n");
					}
				}
			}
			if (skill_string.Length > 0) {
				invenDesc.Append(skill_string.ToString());
			} else {
				invenDesc.Append(KMulLanguage.sGetText("S_INVEN_DATA_NULL")+"\n");
			}
		} else {
			invenDesc.Append(KMulLanguage.sGetText("S_INVEN_DATA_NULL")+"\n");
		}
		return invenDesc.ToString();
	}
	
	/// <summary>
	/// Paints a bag grid cell. Colours are reset to white first, so a red tint from an earlier call
	/// does not persist. An empty slot, or a current hero index beyond battleDataArr, shows an
	/// empty cell. Weapons turn red when their kind differs from the current hero's weapon type or
	/// the player is below the level limit; other equipment, heroes and pets turn red only on the
	/// level check.
	/// </summary>
	public void SetInvenGridData(int slot_id, InventoryGrid grid) {
		grid.BGImg.color = Color.white;
		grid.texutreSprite.GetComponent<UISprite>().color = Color.white;
		InventoryBase invenObj = this.GetSlotAt(slot_id);
		int now_hero_at = Sky_Caches.heroCache.now_hero_at;
		if (invenObj == null || now_hero_at > Sky_Caches.heroCache.battleDataArr.Length) {
			grid.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
		} else {
			grid.SetInventoryData(slot_id);
			if (invenObj.type == KGameDefine.InventoryType.EQUIP && 
				(invenObj.kind == KGameDefine.EquipKindEN.BOW 			||
				invenObj.kind == KGameDefine.EquipKindEN.DUAL_SWORD ||
				invenObj.kind == KGameDefine.EquipKindEN.FAN 			||
				invenObj.kind == KGameDefine.EquipKindEN.FIST 			||
				invenObj.kind == KGameDefine.EquipKindEN.HEAVY 		||
				invenObj.kind == KGameDefine.EquipKindEN.SPEAR 		||
				invenObj.kind == KGameDefine.EquipKindEN.SWORD)) {
				// When the current hero's data is missing, a weapon stays untinted even if the
				// player's level is too low.
				SKHeroData skHeroData = Sky_Caches.heroCache.GetHeroData(now_hero_at);
				if (skHeroData != null) {
					KGameDefine.EquipKindEN weaponTypeFirst1 = (KGameDefine.EquipKindEN)skHeroData.weapon_type;
					if (invenObj.kind != weaponTypeFirst1 || ValvaVio_Caches.sCharData.mLevel < GetEquipLevelLimit(invenObj)) {
						grid.BGImg.color = CharInventoryData.BG_RED;
						grid.texutreSprite.GetComponent<UISprite>().color = CharInventoryData.ICON_RED;
					}
				}
			} else if (invenObj.type == KGameDefine.InventoryType.EQUIP || invenObj.type == KGameDefine.InventoryType.HERO || invenObj.type == KGameDefine.InventoryType.PET) {
				if (ValvaVio_Caches.sCharData.mLevel < GetEquipLevelLimit(invenObj)) {
						grid.BGImg.color = CharInventoryData.BG_RED;
						grid.texutreSprite.GetComponent<UISprite>().color = CharInventoryData.ICON_RED;
				}
			}
		}
	}
	
	/// <summary>
	/// Maps an item's type and kind to the worn slot it occupies for hero_at. Heroes go to the
	/// avatar slot, pets to the pet slot, all seven weapon kinds share the weapon slot, and each
	/// armour kind has its own. A combination without a match keeps its starting value of -1 before
	/// the hero shift.
	/// </summary>
	public static int ConvertEquipedSlotID(KGameDefine.InventoryType type, KGameDefine.EquipKindEN kind, int hero_at) {
		int equipedSlotId = -1;
		if (type == KGameDefine.InventoryType.HERO) {
			equipedSlotId = CharInventoryData.SLOT_AVATOR;
		} else if (type == KGameDefine.InventoryType.PET) {
			equipedSlotId = CharInventoryData.SLOT_PET;
		} else if (type == KGameDefine.InventoryType.EQUIP) {
			switch (kind) {
			case KGameDefine.EquipKindEN.HEAVY:	
			case KGameDefine.EquipKindEN.SPEAR:	
			case KGameDefine.EquipKindEN.SWORD:	
			case KGameDefine.EquipKindEN.DUAL_SWORD:
			case KGameDefine.EquipKindEN.FAN:		
			case KGameDefine.EquipKindEN.FIST:		
			case KGameDefine.EquipKindEN.BOW:		
				equipedSlotId = CharInventoryData.SLOT_WEAPON;	
				break;
			case KGameDefine.EquipKindEN.HELMET:
				equipedSlotId = CharInventoryData.SLOT_HELMET;
				break;
			case KGameDefine.EquipKindEN.ACCESSORY:
				equipedSlotId = CharInventoryData.SLOT_ACCESSORY;
				break;
			case KGameDefine.EquipKindEN.ARMOR:
				equipedSlotId = CharInventoryData.SLOT_ARMOR;
				break;
			case KGameDefine.EquipKindEN.HAND:
				equipedSlotId = CharInventoryData.SLOT_HAND;
				break;
			case KGameDefine.EquipKindEN.RING:
				equipedSlotId = CharInventoryData.SLOT_RING;
				break;
			case KGameDefine.EquipKindEN.BOOT:
				equipedSlotId = CharInventoryData.SLOT_BOOT;
				break;
			case KGameDefine.EquipKindEN.WAIST:
				equipedSlotId = CharInventoryData.SLOT_WAIST;
				break;
			}
		}
		equipedSlotId = CharInventoryData.GetBodySlot(equipedSlotId, hero_at);
		return equipedSlotId;
	}
	
	/*
	 * 是否有道具裝在指定位置
	 */
	public bool IsEquipInPart(int slot_id, int hero_at) {
		// Tells whether hero_at already has something in the worn slot this item would occupy. A
		// negative slot_id looks up the worn item; a bag slot indexes inventoryList directly, so
		// that cell must not be null. Only equipment, heroes and pets can match.
		if (slot_id < 0) {	// 已穿戴
			InventoryBase invenObj = this.GetEquipedAt(slot_id);
			if (invenObj != null) {
				KGameDefine.InventoryType invenType = invenObj.type;
				KGameDefine.EquipKindEN equipKind = invenObj.kind;
				if (invenType == KGameDefine.InventoryType.EQUIP || invenType == KGameDefine.InventoryType.HERO || invenType == KGameDefine.InventoryType.PET) {
					int equipedSlotNum = CharInventoryData.ConvertEquipedSlotID(invenType, equipKind, hero_at);
					if (this.GetEquipedAt(equipedSlotNum) != null) {
						return true;
					}
				}
			}
			return false;
		}
		KGameDefine.InventoryType type1 = this.inventoryList[slot_id].type;
		KGameDefine.EquipKindEN kind1 = this.inventoryList[slot_id].kind;
		if (type1 == KGameDefine.InventoryType.EQUIP || type1 == KGameDefine.InventoryType.HERO || type1 == KGameDefine.InventoryType.PET) {
			int equipedSlotNum = CharInventoryData.ConvertEquipedSlotID(type1, kind1, hero_at);
			if (this.GetEquipedAt(equipedSlotNum) != null) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Linear membership test used by GetFilteredInventory.
	/// </summary>
	public bool IsTypeInArray(KGameDefine.InventoryType[] _type_arr, KGameDefine.InventoryType _type) {
		for (int i=0; i<_type_arr.Length; i++) {
			if (_type_arr[i] == _type)	return true;
		}
		return false;
	}
	
	/// <summary>
	/// True when any listed item has the given table id; GetEquipDesc uses it to grey out set
	/// members that are not worn.
	/// </summary>
	public bool IsSetEquipOnBody(List<InventoryBase> equip_list, int inven_id) {
		for (int i=0; i<equip_list.Count; i++) {
			if (equip_list[i].id == inven_id)	return true;
		}
		return false;
	}
	
	/// <summary>
	/// Collects matching items: worn ones first when needEquiped, then bag cells in slot order.
	/// Heroes, pets and gems match on type alone; other types must also match _kind. Null cells and
	/// items with a negative num are skipped.
	/// </summary>
	public ArrayList GetFilteredInventory(KGameDefine.InventoryType[] _type_arr, KGameDefine.EquipKindEN _kind, bool needEquiped) {
		ArrayList retArray = new ArrayList();
		if (needEquiped) {
			for (int i=0; i<this.equipedList.Count; i++) {
				InventoryBase invenObject = (InventoryBase)this.equipedList[i];
				if (invenObject == null) continue;
				KGameDefine.InventoryType invenType = invenObject.type;
				KGameDefine.EquipKindEN equipKind = invenObject.kind;
				if (invenObject.num < 0) continue;
				if (invenType == KGameDefine.InventoryType.HERO || invenType == KGameDefine.InventoryType.PET || invenType == KGameDefine.InventoryType.GEM) {
					if (this.IsTypeInArray(_type_arr, invenType)) {
						retArray.Add(invenObject);
					}
				} else if (this.IsTypeInArray(_type_arr, invenType)) {
					// A kind of -1 cast to the enum acts as the wildcard that accepts any kind.
					if (_kind == (KGameDefine.EquipKindEN)(-1)) {
						retArray.Add(invenObject);
					} else if(equipKind == _kind) {
						retArray.Add(invenObject);
					}
				}
			}
		}
		// The bag is scanned whether or not needEquiped is set.
		for (int i=0; i<this.inventoryList.Length; i++) {
			InventoryBase invenObject = this.inventoryList[i];
			if (invenObject == null) continue;
			KGameDefine.InventoryType invenType = invenObject.type;
			KGameDefine.EquipKindEN equipKind = invenObject.kind;
			if (invenObject.num < 0) continue;
			if (invenType == KGameDefine.InventoryType.HERO || invenType == KGameDefine.InventoryType.PET || invenType == KGameDefine.InventoryType.GEM) {
				if (this.IsTypeInArray(_type_arr, invenType)) {
					retArray.Add(invenObject);
				}
			} else if (this.IsTypeInArray(_type_arr, invenType)) {
				if (_kind == (KGameDefine.EquipKindEN)(-1)) {
					retArray.Add(invenObject);
				} else if(equipKind == _kind) {
					retArray.Add(invenObject);
				}
			}
		}
		return retArray;
	}
	
	public ArrayList GetFilteredInventory(KGameDefine.InventoryType _type, KGameDefine.EquipKindEN _kind, bool needEquiped) {
		// Wraps a single type in a one-element array for the array overload.
		KGameDefine.InventoryType[] temp = new KGameDefine.InventoryType[1]{_type};
		return this.GetFilteredInventory(temp, _kind, needEquiped);
	}
	
	/// <summary>
	/// Bag only; worn items are excluded.
	/// </summary>
	public ArrayList GetFilteredInventory(KGameDefine.InventoryType _type, KGameDefine.EquipKindEN _kind) {
		return this.GetFilteredInventory(_type, _kind, false);
	}

    // 取出道具的總數量（不分格子）
    public int GetItemNum(int item_id) {
        // Sums num over every bag stack with the given item id. Worn items are not counted, and
        // the total is 0 when there are none.
        int sum = 0;
        for (int i = 0; i < inventoryList.Length; i++) {
            if (inventoryList[i] != null && inventoryList[i].type == KGameDefine.InventoryType.ITEM && inventoryList[i].id == item_id) {
                sum += inventoryList[i].num;
            }
        }
        return sum;
    }

    /// <summary>
    /// Takes reduce_num units of an item from bag stacks in slot order. A stack larger than the
    /// remainder is decremented and the loop ends; otherwise the whole stack is cleared and its
    /// count subtracted. With stacks of 3 and 5 and a request for 4, the first cell is cleared
    /// leaving 1, then the second drops to 4. A stack equal to the remainder is cleared and the
    /// loop stops on the next pass.
    /// </summary>
    public void ReduceItem(int item_id, int reduce_num) {
       for (int i = 0; i < inventoryList.Length; i++) {
            if (reduce_num <= 0) { break; }

            if (inventoryList[i] != null && inventoryList[i].type == KGameDefine.InventoryType.ITEM && inventoryList[i].id == item_id) {
                if ((inventoryList[i].num - reduce_num) > 0) {
                    inventoryList[i].num -= reduce_num;
                    break;
                }
                reduce_num -= inventoryList[i].num;
                inventoryList[i] = null;
            }
        }
    }

    /// <summary>
    /// Same consumption rule as ReduceItem, except that a gem stack must match both id and level.
    /// </summary>
    public void ReduceGem(int gem_id, int gem_level, int reduce_num) {
        for (int i = 0; i < inventoryList.Length; i++) {
            if (reduce_num <= 0) { break; }
            if (inventoryList[i] != null && inventoryList[i].type == KGameDefine.InventoryType.GEM && inventoryList[i].level == gem_level && inventoryList[i].id == gem_id) {
                if ((inventoryList[i].num - reduce_num) > 0) {
                    inventoryList[i].num -= reduce_num;
                    break;
                }
                reduce_num -= inventoryList[i].num;
                inventoryList[i] = null;
            }
        }
    }

    /* inventory item properties */
	public static string sGetInventoryItemName(KGameDefine.InventoryType type, int id) {
		// Name and desc shortcuts over sGetInventoryItemStringData.
		return CharInventoryData.sGetInventoryItemStringData(type, id, "name");
	}
	
	public static string sGetInventoryItemDesc(KGameDefine.InventoryType type, int id) {
		return CharInventoryData.sGetInventoryItemStringData(type, id, "desc");
	}
	
	/// <summary>
	/// Looks up a string property of a table entry by type and id. Name and desc keys use localised
	/// text where a lookup exists, and other keys read the raw JSON field. Any exception is
	/// swallowed, so a failed lookup yields 'Unknow Name' or whatever was assigned before the
	/// failure. Equipment and fragments ignore the key and return the name.
	/// </summary>
	public static string sGetInventoryItemStringData(KGameDefine.InventoryType type, int id, string key) {
		string json_key = key;
		string ret_string = "Unknow Name";
		try {
			switch (type) {
			case KGameDefine.InventoryType.EQUIP:
				ret_string = KMulLanguage.sGetEquipName(id);
				break;
			case KGameDefine.InventoryType.ITEM:
				if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetItemName(id);
				} else if (key.CompareTo("desc") == 0) {
					ret_string = KMulLanguage.sGetItemDesc(id);
				} else {
					ret_string = KGameData.sJSData_ItemData[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.GEM:
				if (key.CompareTo("desc") == 0) {
					// A gem description shows the gem's word with the bonus of a level 0 gem, via
					// GetPlus(0).
					InventoryGem inventoryGem = new InventoryGem();
					inventoryGem.type = KGameDefine.InventoryType.GEM;
					inventoryGem.id = id;
					inventoryGem.level = 0;
					int word_id = KGameData.sJSData_GemData[id]["word_id"].toInt();
					string word_cn = KGameDefine.EquipWordCN[word_id];
					int gemLEVEL_LIMIT = KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_LIMIT"].toInt();
					ret_string = KGameDefine.LABEL_COLOR_BLUE + word_cn + " +" + inventoryGem.GetPlus(0);
				} else if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetGemName(id);
				} else {
					ret_string = KGameData.sJSData_GemData[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.HERO:
				if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetHeroName(id);
				} else {
					ret_string = KGameData.sJSData_HeroData[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.PET:
				if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetPetName(id);
				} else {
					ret_string = KGameData.sJSData_PetData[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.CHEST:
				string chest_data = KGameData.sJsData_ChestData[id]["data"].toString();
				string[] chest_staff = chest_data.Split(new char[] { ';' });
				// A chest whose data string has 5 as its first ';' field gets a description that
				// appends the word bonus of the gem id in field 1. Other chests use the localised
				// name and desc.
				if (int.Parse(chest_staff[0]) == 5) {
					if (key.CompareTo("desc") == 0) {
						int gem_id = int.Parse(chest_staff[1]);
						InventoryGem inventoryGem = new InventoryGem();
						inventoryGem.type = KGameDefine.InventoryType.GEM;
						inventoryGem.id = gem_id;
						inventoryGem.level = 0;
						int word_id = KGameData.sJSData_GemData[gem_id]["word_id"].toInt();
						string word_cn = KGameDefine.EquipWordCN[word_id];
						string gemName = KMulLanguage.sGetGemName(gem_id);
						int gemLEVEL_LIMIT = KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_LIMIT"].toInt();
						string chestDesc = KMulLanguage.sGetChestDesc(id);
						ret_string = chestDesc + "\n" + KGameDefine.LABEL_COLOR_BLUE + word_cn + " +" + inventoryGem.GetPlus(0);
					} else if (key.CompareTo("name") == 0) {
						ret_string = KMulLanguage.sGetChestName(id);
					} else {
						ret_string = KGameData.sJsData_ChestData[id][json_key].toString();
					}
				} else if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetChestName(id);
				} else if (key.CompareTo("desc") == 0) {
					ret_string = KMulLanguage.sGetChestDesc(id);
				} else {
					ret_string = KGameData.sJsData_ChestData[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.CLIP:
				if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetTreasureClipName(id);
				} else {
					ret_string = KGameData.sJsData_Treasure_Clip[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.TREASURE:
				if (key.CompareTo("name") == 0) {
					ret_string = KMulLanguage.sGetTreasureAoYiName(id);
				} else if (key.CompareTo("desc") == 0) {
					ret_string = KMulLanguage.sGetTreasureAoYiDesc(id);
				} else {
					ret_string = KGameData.sJsData_Treasure[id][json_key].toString();
				}
				break;
			case KGameDefine.InventoryType.FRAGMENT:
				ret_string = KGameData.sJSData_FragmentData[id]["name"].toString();
				break;
				
			}	// end switch
		} catch (Exception) {
			
		}
		return ret_string;
	}
	
	// 顯示在屬性面板裡的描述
	public static string sGetWordDescription(int equip_id, int word_id, int word_value, int id_num) {
		// Formats one random word with its ceiling. The ceiling comes from the volatility table
		// row level_require / 10 (level 37 uses row 3), under the word's lowercase enum name plus
		// '_max'. The fourth word (id_num 3) is yellow, and its ceiling is raised by
		// EQUIP_4ATTRIBUTE_RATE percent with integer division, so ceiling 200 and rate 50 give
		// 300. Other words are blue.
		System.Text.StringBuilder description = new System.Text.StringBuilder();
		string word_cn = KGameDefine.EquipWordCN[word_id];
		int level_require = KGameData.sJSData_EquipInfo[equip_id]["level_require"].toInt();
		int level = level_require / 10;
		string word_name = System.Enum.GetName(typeof(KGameDefine.EquipWordEN), word_id).ToLower()+"_max";
		int word_max = KGameData.sJSData_EquipWordVolatility[level][word_name].toInt();
		
		if (id_num == 3) {
			description.Append(KGameDefine.YELLOW_WORD);
			word_max = word_max * (KGameData.sJsObjData_GameStaticValues["EQUIP_4ATTRIBUTE_RATE"].toInt()+100) / 100;
		} else {
			description.Append(KGameDefine.BLUE_WORD);
		}
		
		if (CharInventoryData.IsPercentWord(word_id)) {
			description.Append(word_cn).Append(": +");
			float word_value1 = word_value / 100.0f;
			float word_max1 = word_max / 100.0f;
			description.Append(word_value1).Append("%");
			description.Append("("+KMulLanguage.sGetText("S_INVEN_DATA_MAX")+"+").Append(word_max1).Append("%)");

		} else {
			description.Append(word_cn).Append(": +");
			description.Append(word_value);
			description.Append("("+KMulLanguage.sGetText("S_INVEN_DATA_MAX")+"+").Append(word_max).Append(")");
		}
		
		description.Append("[-]");
		return description.ToString();
	}
	
	/// <summary>
	/// Formats a word and value without a ceiling, as used for combo skill bonuses; percent words
	/// are divided by 100.
	/// </summary>
	public static string GetWordStr(int word_id, int word_value) {
		System.Text.StringBuilder description = new System.Text.StringBuilder();
		string word_cn = KGameDefine.EquipWordCN[word_id];
		if (CharInventoryData.IsPercentWord(word_id)) {
			description.Append(word_cn).Append(": +");
			float word_value1 = word_value / 100.0f;
			description.Append(word_value1).Append("%");
		} else {
			description.Append(word_cn).Append(": +");
			description.Append(word_value);
		}
		return description.ToString();
	}
	
	// 取物品ＩＤ的基本資訊
	public static string sGetEquipBaseInfo(int equipID) {
		// Two-line summary from the equipment table: the required level, shown one higher than
		// stored, and the kind name.
		int kind = KGameData.sJSData_EquipInfo[equipID]["equip_kind"].toInt();
		string equipKind = KGameDefine.EquipKindCN[kind];
		int level_require = KGameData.sJSData_EquipInfo[equipID]["level_require"].toInt();
		System.Text.StringBuilder showInfo = new System.Text.StringBuilder ();		
		showInfo.Append (KMulLanguage.sGetText("S_ATTR_LEVEL")+KGameDefine.LABEL_COLOR_LEVEL + (level_require + 1) + "[-]");
		showInfo.Append ("\n");
		showInfo.Append (KMulLanguage.sGetText("S_INVEN_DATA_TYPE")+KGameDefine.LABEL_COLOR_EQUIP_KIND + equipKind + "[-]");
		return showInfo.ToString ();
	}
	
	// 取出名稱
	public static string sGetCustomChestName(string chestData) {
		// Returns the text before the first '#'; a string without '#' makes Substring throw.
		string chestName = chestData.Substring(0, chestData.IndexOf("#"));
		return chestName;
	}
	
	// 紀錄稀有度分類表
	public static void sCreateHeroPetRareDataArray() {
		/* 取得稀有度與英雄編號的對應關係 */
		KGameData.sAllRareHerosID = new int[KGameDefine.HeroRareCN.Length][];
		// Fills KGameData.sAllRareHerosID and sAllRarePetsID with one array per rarity name, each
		// listing in table order the table indexes whose rare value equals that rarity. The table
		// is rescanned for every rarity, and entries whose rarity has no name slot appear in no
		// bucket.
		for (int i=0; i<KGameData.sAllRareHerosID.Length; i++) {
			int count = KGameData.sJSData_HeroData.Count;
			ArrayList tempRareID = new ArrayList();
			for (int j=0; j<count; j++) {
				int rare = KGameData.sJSData_HeroData[j]["rare"].toInt();
				if (rare == i) {
						tempRareID.Add(j);
				}
			}
			KGameData.sAllRareHerosID[i] = new int[tempRareID.Count];
			for (int j=0; j<tempRareID.Count; j++) {
				KGameData.sAllRareHerosID[i][j] = (int)tempRareID[j];
			}
		}
		
		/* 取得稀有度與寵物編號的對應關係 */
		KGameData.sAllRarePetsID = new int[KGameDefine.PetRareCN.Length][];
		for (int i=0; i<KGameData.sAllRarePetsID.Length; i++) {
			int count = KGameData.sJSData_PetData.Count;
			ArrayList tempRareID = new ArrayList();
			for (int j=0; j<count; j++) {
				int rare = KGameData.sJSData_PetData[j]["rare"].toInt();
				if (rare == i) {
							tempRareID.Add(j);
				}
			}
			KGameData.sAllRarePetsID[i] = new int[tempRareID.Count];
			for (int j=0; j<tempRareID.Count; j++) {
				KGameData.sAllRarePetsID[i][j] = (int)tempRareID[j];
			}
		}
	}
	
	// 取使用最低等級
	public int GetEquipLevelLimit(InventoryBase inven) {
		// Minimum player level for an item. Heroes and pets look it up by their own level in the
		// use tables, and equipment by id in the equipment table; other types return -1.
		if (inven.type == KGameDefine.InventoryType.HERO) {
			return KGameData.sJsData_HeroUseData[inven.level]["use_level"].toInt();
		} else if (inven.type == KGameDefine.InventoryType.PET) {
			return KGameData.sJsData_PetGrowthData["use_data"][inven.level].toInt();
		} else if (inven.type == KGameDefine.InventoryType.EQUIP) {
			return KGameData.sJSData_EquipInfo[inven.id]["level_require"].toInt();
		}
		return -1;
	}
	
	// 包包欄是否已滿
	public bool IsInventoryFull() {
		// The bag is full when the count of occupied cells reaches mPackageNum from the character
		// info, which is compared instead of the array length.
		int itemCount = 0;
		for (int i=0; i<this.inventoryList.Length; i++) {
			if (this.inventoryList[i] != null) {
				itemCount++;
			}
		}
		return itemCount >= ValvaVio_Caches.sKCharInfo.mPackageNum;
	}
	
	// 取出碎片的總數量（不分格子）
    public int getFragmentNum(int frag_id) {
        // Same summing rule as GetItemNum, applied to fragments.
        int sum = 0;
        for (int i = 0; i < inventoryList.Length; i++) {
            if (inventoryList[i] != null && inventoryList[i].type == KGameDefine.InventoryType.FRAGMENT && inventoryList[i].id == frag_id) {
                sum += inventoryList[i].num;
            }
        }
        return sum;
    }
	
    public void ReduceFragment(int frag_id, int reduce_num) {
       // Same consumption rule as ReduceItem, applied to fragments with the given id.
       for (int i = 0; i < inventoryList.Length; i++) {
            if (reduce_num <= 0) { break; }

            if (inventoryList[i] != null && inventoryList[i].type == KGameDefine.InventoryType.FRAGMENT && inventoryList[i].id == frag_id) {
                if ((inventoryList[i].num - reduce_num) > 0) {
                    inventoryList[i].num -= reduce_num;
                    break;
                }
                reduce_num -= inventoryList[i].num;
                inventoryList[i] = null;
            }
        }
    }
	
}
