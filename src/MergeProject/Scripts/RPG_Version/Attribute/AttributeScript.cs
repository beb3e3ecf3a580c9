/*
 * Runs the hero attribute and inventory screen: for the hero at battle index now_hero_at it shows
 * ten body slots, a 3D model, and either that hero's stats or the paged bag grid, plus five
 * battle-order buttons. EnterAttribute and EnterInventory request the whole inventory only when
 * IsNeedGetNetData reports stale caches, and AttributeInit rebuilds the view from Summer_Cache,
 * Sky_Caches and ValvaVio_Caches. A bag click stores the selection in _selectedSlot, _selectedType
 * and _selectedID and opens a detail popup whose buttons send equip, open, exchange, sell or
 * unload requests. The GNID_ methods build each request body from that stored selection, and the
 * NCDCallback_ methods apply the reply to the caches and usually call AttributeInit again.
 * Newbie-teach steps are closed and opened at fixed points along these paths.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Text;

using LitJson;
using SimpleJSON;

/// <summary>
/// The GNID_ builders and the reply handlers read _selectedSlot and _selectedType as fields rather
/// than receiving them as arguments. A new bag click between sending a request and handling its
/// reply therefore changes which slot both sides use.
/// </summary>
public class AttributeScript : ModuleWindowBase
{
	/// <summary>
	/// Returns true when either cache object has not been created yet, or when either one has its
	/// mReloadFlag raised. Callers then fetch GAME_WHOLE_INVENTORY instead of drawing from the
	/// caches. The null checks come first, so the flags are read only on objects that exist.
	/// </summary>
	public static bool IsNeedGetNetData()
	{
		if(Sky_Caches.heroCache == null
		||Summer_Cache.inventoryData == null)
			return true;
		
		return (Summer_Cache.inventoryData.mReloadFlag || Sky_Caches.heroCache.mReloadFlag);
	}
	
	//==================================================================
	public GameObject _attributeWindow;
	GameObject invtBtn;

	/// <summary>
	/// Buttons of the unequipped-item popup. NudeBodyInfoInit looks them up once and keeps them,
	/// but rewrites their labels, visibility and click handlers every time the popup opens.
	/// </summary>
	GameObject nude_equip_btn;
	GameObject nude_forge_btn;

	/// <summary>
	/// Buttons of the chest popup, looked up lazily in AttributeInit. The go-on button is hidden on
	/// every rebuild.
	/// </summary>
	GameObject chest_close_btn;
	GameObject chest_go_on_btn;
	
	/// <summary>
	/// Cached by AttributeInit and used both to close the window and as the highlight target of
	/// several teach steps, including the one opened in NCDCallback_EquipAll.
	/// </summary>
	GameObject _attributeCloseBtn;
	
	// Inventory Data
	InventoryGrid[] inventoryBox;
	
	// right content
	GameObject _attributePanel;
	GameObject _inventoryPanel;
	/// <summary>
	/// Parent of the three detail popups (unequipped, equipped and chest). Deactivating it hides
	/// whichever popup is showing, and the reply handlers use it that way to close the popup.
	/// </summary>
	public GameObject _attributeEquipInfo;
	
	LevelUpFrameScript _levelupFrame;
	
	/// <summary>
	/// Popup children of _attributeEquipInfo, found again by name on every AttributeInit.
	/// NudeBodyInfoInit and EquipedBodyInfoInit each show one of the first two and hide the other.
	/// </summary>
	GameObject _nudeInfoWindow;
	GameObject _equipInfoWindow;
	GameObject _chestInfoWindow;
	
	/// <summary>
	/// Selection from the last click on an occupied bag box. EquipOnClick, SellOnClick and the
	/// GNID_ builders that send a slot all read these. -1 means no box has been chosen yet.
	/// </summary>
	KGameDefine.InventoryType _selectedType;
	int _selectedSlot = -1;
	int _selectedID = -1;
	
	/// <summary>
	/// 3D model of the viewed hero. CreateSKHeroObj creates it on the first build; later builds
	/// reload the same object with a new hero id and weapon instead of creating another one.
	/// </summary>
	SKHeroObjBase _hero;

	/// <summary>
	/// Battle index of the hero whose slots and stats are drawn. AttributeInit sets it, and the
	/// CharInventoryData slot conversions take it as input, so the same item kind maps to a
	/// different body slot for each hero.
	/// </summary>
	[HideInInspector]
	public int now_hero_at = 0;
	/// <summary>
	/// Bag slot and body slot of the open popup, kept for the forge buttons. They stay -99 until a
	/// popup has been opened.
	/// </summary>
	int _now_select_inven = -99;
	int _now_equiped_inven = -99;
	
	// 属性页左边的武将数据
	GameObject _info_hero_data;
	/// <summary>
	/// Shown in place of _info_hero_data when the viewed battle index holds no hero.
	/// </summary>
	GameObject _info_empty;

	/// <summary>
	/// Unload button of the equipped popup. It is hidden for HERO items and wired to UnloadOnClick
	/// for every other type.
	/// </summary>
	GameObject _unload_button;
	
	//PageLock
	public GameObject page_lock1;
	public GameObject page_lock2;
	public GameObject page_lock3;
	public GameObject page_lock4;
	public GameObject page_lock5;
	public GameObject page_lock6;
	public GameObject page_lock7;
	public GameObject page_lock8;

	// EmptyInfo
	public GameObject empty_avator;
	public GameObject empty_pet;
	public GameObject empty_armor;
	public GameObject empty_helmet;
	public GameObject empty_accessory;
	public GameObject empty_hand;
	public GameObject empty_waist;
	public GameObject empty_boot;
	public GameObject empty_weapon;
	public GameObject empty_ring;

	/// <summary>
	/// Built once in AttributeInit from page_lock1 to page_lock8. InitRightContent indexes it with
	/// box/12, so box 30 uses element 2, which is page_lock3.
	/// </summary>
	GameObject[] page_lock_arr;

	// 属性加点框
	public HeroPointWindow hpwindow;

	// 组队技界面
	public GameObject teamSkillWindow;
	
	// 可变数值
	public GameObject SellAllWindow;	// 出售框

	/// <summary>
	/// Bag slot that GoOnOpenOnClick copies into _selectedSlot before sending another open-chest
	/// request.
	/// </summary>
	int next_chest_sid;
	//==================================================================
	
	#region DataRequireCallback
	
	public void EnterAttribute()
	{
		// When the caches are stale, the window switch is left to NCDCallback_Get_Attribute, which
		// runs after the reply has refilled the inventory. Otherwise the switch happens at once
		// from cached data.
		if( IsNeedGetNetData() )
		{
			_connectPanel.Connect(NetAction.GAME_WHOLE_INVENTORY, new GetNetActionData(GNID_Get), NCDCallback_Get_Attribute);
		}
		else
		{			
			_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
		}
	}
	
	public void EnterInventory()
	{
		if( IsNeedGetNetData() )
		{
			_connectPanel.Connect(NetAction.GAME_WHOLE_INVENTORY, new GetNetActionData(GNID_Get), NCDCallback_Get_Inventory);
		}
		else
		{
			_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_INVENTORY);
		}
	}
	
	/// <summary>
	/// Reply handler for the whole-inventory fetch, and also for GAME_MERCENARY_SET. The inventory
	/// is rebuilt before ChangeWindowStatus so the redrawn window reads fresh data. battle_list is
	/// optional and replaces the roster only when present.
	/// </summary>
	public void NCDCallback_Get_Attribute(JsonData jsonData)
	{
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		
		_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
		if(jsonData.Contains("battle_list"))
		{
			Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		}
	}
	
	/// <summary>
	/// Same as the attribute handler, except that it lands on the inventory page and also applies
	/// an optional update_hero block. The panel is then refreshed so the changed widgets redraw.
	/// </summary>
	public void NCDCallback_Get_Inventory(JsonData jsonData)
	{
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);

		_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_INVENTORY);
		if(jsonData.Contains("battle_list"))
		{
			Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		}
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}
		
		_attributeWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Reply to the equip-all request. The teach step that pointed at the equip-all button is
	/// closed and the next step, pointing at the close button, is opened before any data is
	/// applied.
	/// </summary>
	public void NCDCallback_EquipAll(JsonData jsonData)
	{
		// 引导判断
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickWearWeapon);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_CloseWearWeaponInventory, _attributeCloseBtn);
		
		// now_hero_at is saved before the cache updates and written back after them. Whatever
		// index those updates leave behind, the view stays on the hero that was shown when the
		// request was sent.
		int last_hero_at = Sky_Caches.heroCache.now_hero_at;
		
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		if(jsonData.Contains("battle_list"))
		{
			Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		}
		if(jsonData.Contains("update_hero"))
		{
			Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		}

		Sky_Caches.heroCache.now_hero_at  = last_hero_at;
		
		AttributeInit(Sky_Caches.heroCache.now_hero_at);
		
		_attributeWindow.GetComponent<UIPanel>().Refresh();
	}

	/// <summary>
	/// Every local slot is cleared before the sorted reply is applied, so a slot missing from the
	/// reply ends up empty instead of keeping its pre-sort item. Only the right-hand content is
	/// redrawn; the body slots and hero buttons are not.
	/// </summary>
	public void NCDCallback_Sort(JsonData jsonData)
	{
		Summer_Cache.inventoryData.ZeroInventory();
		Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
        InitRightContent();
	}
	
	#endregion
	
	#region DataGather
	
	/// <summary>
	/// Returns null. It serves as the data supplier for the requests in this class that send no
	/// JSON body of their own: the inventory fetch and the sort.
	/// </summary>
	public static string GNID_Get()
	{
		return null;
	}
	
	#endregion
	
	/// <summary>
	/// Rebuilds the view for the hero index currently stored in Sky_Caches.heroCache.now_hero_at.
	/// </summary>
	public void AttributeInit()
	{
		AttributeInit(Sky_Caches.heroCache.now_hero_at);
	}
	
	/// <summary>
	/// Rebuilds the whole window for battle index now_hero. It finds or reuses child objects, wires
	/// every click handler, fills the body slots, the right-hand page and the hero buttons, and
	/// then runs the teach steps that belong to the current page. Each reply handler that changes
	/// inventory or heroes calls this again, so it must be safe to run many times.
	/// </summary>
	public void AttributeInit(int now_hero)
	{
		// The eight page-lock fields are gathered into an array only on the first call.
		// InitRightContent can then pick a lock by page number.
		if(page_lock_arr == null)
			page_lock_arr = new GameObject[]{
				page_lock1, page_lock2, page_lock3, page_lock4, page_lock5, page_lock6, page_lock7, page_lock8
			};

		
		_attributeWindow.SetActive(true);
		
		now_hero_at = now_hero;
				
		// The three popups are looked up again by name on every call. Later code in this class
		// reads these fields without checking them for null.
		_nudeInfoWindow = _attributeEquipInfo.transform.FindChild("NudeBody").gameObject;
		_equipInfoWindow = _attributeEquipInfo.transform.FindChild("EquipedBody").gameObject;
		_chestInfoWindow = _attributeEquipInfo.transform.FindChild("ChestInfo").gameObject;
			
		_levelupFrame = _connectPanel.mLevelupFrame;

		// Lazily cached buttons are looked up only once. Their onClick is assigned with =, so
		// wiring them again on each call replaces the previous handler instead of adding a second
		// one.
		if(chest_close_btn == null)
			chest_close_btn = _chestInfoWindow.transform.FindChild("InnerFrame").FindChild("ChestInfoCloseButton").gameObject;
		if(chest_go_on_btn == null)
			chest_go_on_btn = _chestInfoWindow.transform.FindChild("GoOnButton").gameObject;
		
		UIEventListener.Get(chest_close_btn).onClick = ChestInfoOnClick;
		// The chest popup starts hidden with its go-on button off, and the whole detail layer is
		// closed, so a rebuild never leaves an earlier popup open.
		chest_go_on_btn.SetActive(false);
		
		_chestInfoWindow.SetActive(false);
		
		_attributeEquipInfo.SetActive(false);
		
		_attributePanel = _attributeWindow.transform.FindChild("AtrributeData").gameObject;
		
		_inventoryPanel = _attributeWindow.transform.FindChild("Inventory").gameObject;
		_inventoryPanel.transform.FindChild("Scroll Bar").GetComponent<UIScrollBar>().SetDoNotScaleFG(true);
		
		if(invtBtn == null)
			invtBtn = _attributeWindow.transform.FindChild("HeroBtn").FindChild("InvOrAttrButton").gameObject;
		
		// The toggle's label names the page it switches to: the S_INVENTORY text while the
		// attribute page is showing, and the S_ATTRIBUTE text otherwise.
		invtBtn.transform.FindChild("Word").GetComponent<UILabel>().text = ChangeInvOrAttrBtnText();
		UIEventListener.Get(invtBtn).onClick = InvOrAttrBtnOnClick;
		
		GameObject _skillBtn = _attributeWindow.transform.FindChild("HeroAltBtn").FindChild("SkillButton").gameObject;
		UIEventListener.Get(_skillBtn).onClick = SkillBtnOnClick;
		GameObject _lordBtn = _attributeWindow.transform.FindChild("HeroAltBtn").FindChild("LordButton").gameObject;
		UIEventListener.Get(_lordBtn).onClick = LordBtnOnClick;
		GameObject _teamSkill = _attributeWindow.transform.FindChild("HeroAltBtn").FindChild("MercenaryButton").gameObject;
		UIEventListener.Get(_teamSkill).onClick = MercenaryBtnOnClick;
		
		GameObject _sellAllBtn = _attributeWindow.transform.FindChild("HeroBtn").FindChild("SellAllButton").gameObject;
		UIEventListener.Get(_sellAllBtn).onClick = SellAllBtnOnClick;
		
		// Order matters. Body slots are filled first, then the right-hand content, which fills
		// inventoryBox on the inventory page, then the hero buttons, which fill btns. The teach
		// code in the inventory branch below indexes both arrays.
		EquipmentOnBodyOnClickInit();
		InitRightContent();
		InitHerosBtn();
		
		if(_attributeCloseBtn == null)
			_attributeCloseBtn = _attributeWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject;
		UIEventListener.Get(_attributeCloseBtn).onClick = AttributeCloseBtnOnClick;
		
		// On the attribute page, the teach steps that led the player here (changing hero
		// equipment, changing a weapon, equipping a pet) are advanced, and their next step points
		// at the close button.
		if(_attributeManager.nowWindowStatus == AttributeManager.WindowStatus.WINDOW_ATTRIBUTE)
		{
			_attributeWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTRIBUTE");
			
			//引导判断
			//主角武将换装
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeHeroClickEquip);
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeHeroCloseAttr, _attributeCloseBtn);
			
			//更换副手武器
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickEquip);					
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipCloseAttr, _attributeCloseBtn);
			
			//佩戴主角宠物
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_PetConfirmEquipPet);
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_PetCloseAttr, _attributeCloseBtn);
		}
		else
		{
			//副手武将上阵
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_SecondHeroClickHero);
			
			//副手武将引导佩戴武器
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopForSecondHero);
			// On the inventory page, the second-hero step is reopened with two lines of text and
			// highlights btns[1], the second battle-order button, which InitHerosBtn has just
			// filled.
			string[] newbie_words = {KMulLanguage.sGetText("S_TEACH_MULTIHERO1"), KMulLanguage.sGetText("S_TEACH_MULTIHERO2")};
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SecondHeroClickHero, newbie_words, btns[1]);
			
			//点击主角头像
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickInvtoryIcon);
			
			//更换主角武器
			Transform heroTran = _attributeWindow.transform.FindChild("Hero");
			GameObject avator = heroTran.FindChild("Avator").gameObject;
			// Each of these close-then-open pairs advances a teach step that arrived from another
			// screen and highlights a body slot of the Hero transform: the avatar, the weapon or
			// the pet.
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopHead);			
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeHeroClickHero, avator);
			
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopHead_FromBlackMarket);
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipClickWeapon, heroTran.FindChild("Weapon").gameObject);

			// 点头像佩戴宠物
			_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopHead_FromLotteryFreePet);
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_PetClickPet, heroTran.FindChild("Pet").gameObject);
			
			//主角武将一键装备
			_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickWearWeapon, 
																  _inventoryPanel.transform.FindChild("AllEquipButton").gameObject, true);
			
			//主角武将点击背包页卖装备
			if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickInvtoryIconForHeroUp))
			{
				_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickInvtoryIconForHeroUp);
				
				// Scans the bag for the first HERO item with rare 1 or lower and stops at the
				// first match. With such heroes in slots 5 and 9, the step points at slot 5. If no
				// slot qualifies, sellHeroSlotSid stays -1 and no step opens.
				int sellHeroSlotSid = -1;
				for(int i=0; i<Summer_Cache.inventoryData.inventoryList.Length; i++)
				{
					if(Summer_Cache.inventoryData.inventoryList[i] != null && Summer_Cache.inventoryData.inventoryList[i].type == KGameDefine.InventoryType.HERO)
					{
						InventoryHero _inventoryHero = new InventoryHero(Summer_Cache.inventoryData.inventoryList[i]);
						if( _inventoryHero.rare <= 1 )
						{
							sellHeroSlotSid = i;
							break;
						}
					}
				}
				
				if( sellHeroSlotSid >= 0 )
				{
					GameObject heroBox = inventoryBox[sellHeroSlotSid].gameObject;
					
					// Boxes from 12 upward sit on later pages, so the grid's grandparent is moved
					// to x = 15 - 350 * page to bring the target into view. Slot 13 gives page 1
					// and x = -335; slot 25 gives page 2 and x = -685. Slots below 12 leave the
					// scroll position as it is.
					if(sellHeroSlotSid >= 12)
					{
						Vector3 v = heroBox.transform.parent.parent.localPosition;
						float value = 15 - 350*(sellHeroSlotSid/12);
						heroBox.transform.parent.parent.localPosition = new Vector3(value, v.y, v.z);
					}
					
					string[] sell_words = { "将魂升级需要[ffff00]魂晶[-]作为材料，魂晶可以分解[ffff00]将魂[-]获得" };
					_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickHero2Sell, sell_words, heroBox);
				}
			}
			else
			{
				// Outside the sell teach, the chest popup and the detail layer are closed by
				// calling the chest close handler directly with a null sender. That handler does
				// not read its sender.
				ChestInfoOnClick(null);
			}

			_attributeWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_INVENTORY");
		}
		
		// The panel is refreshed once at the end, so every label and sprite change made above is
		// redrawn together.
		_attributeWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Shows one of the two right-hand pages, based on the window status. The attribute page fills
	/// the hero stats. The inventory page binds every bag box to its slot data, applies the page
	/// locks, and wires the sort and equip-all buttons. Other statuses leave both pages as they
	/// are.
	/// </summary>
	public void InitRightContent()
	{
		switch(_attributeManager.nowWindowStatus)
		{
		case AttributeManager.WindowStatus.WINDOW_ATTRIBUTE:
			
			_attributePanel.SetActive(true);
			_inventoryPanel.SetActive(false);
		
			getNowHeroInfo();
		
			break;
		case AttributeManager.WindowStatus.WINDOW_INVENTORY:
			
			_attributePanel.SetActive(false);
			_inventoryPanel.SetActive(true);
		
			GameObject packageInfo = _attributeWindow.transform.FindChild("Inventory").FindChild("Drag").FindChild("InvenSlot").gameObject;
			// The boxes are collected once with GetComponentsInChildren. The index of a box in
			// this array is its slot index, both in SetInvenGridData and in the teach scroll math.
			if( inventoryBox == null )
				inventoryBox = packageInfo.GetComponentsInChildren<InventoryGrid>();
		
			// mPackageNum is the number of purchased slots. Boxes at or above it are treated as
			// locked, even if they still hold data.
			int packageNum = ValvaVio_Caches.sKCharInfo.mPackageNum;
			for(int i=0; i<inventoryBox.Length; i++)
			{
				Summer_Cache.inventoryData.SetInvenGridData(i, inventoryBox[i]);
				UIEventListener.Get(inventoryBox[i].gameObject).onClick = InventoryBoxOnClick;

				int ci_pg = i/12;

				// Boxes past the purchased count are cleared, and their page lock is shown and
				// made clickable to buy more space. Boxes run in ascending order, so a partly
				// bought page ends with its lock shown. With mPackageNum 30, boxes 24 to 29 hide
				// page_lock3, then boxes 30 to 35 show it again.
				if(i >= packageNum)
				{
					inventoryBox[i].SetInventoryData(KGameDefine.InventoryType.NONE, 0);

					if( !page_lock_arr[ci_pg].activeSelf )
						page_lock_arr[ci_pg].SetActive(true);

					if( page_lock_arr[ci_pg].activeSelf )
						UIEventListener.Get(page_lock_arr[ci_pg]).onClick = BuyPackageOnClick;
				}
				else
				{
					if( page_lock_arr[ci_pg].activeSelf )
						page_lock_arr[ci_pg].SetActive(false);
				}
			}
			
			// Both buttons are wired and labelled on every inventory-page rebuild, whether or not
			// they were wired before.
			UIEventListener.Get(_inventoryPanel.transform.FindChild("SortButton").gameObject).onClick = SortBtnOnClick;
			_inventoryPanel.transform.FindChild("SortButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SORT");
			
			UIEventListener.Get(_inventoryPanel.transform.FindChild("AllEquipButton").gameObject).onClick = EquipAllBtnOnClick;
			_inventoryPanel.transform.FindChild("AllEquipButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_ALL");
		
			break;
		}
	}
	
	/// <summary>
	/// Fills the ten body slots of the hero at now_hero_at, then loads or hides that hero's 3D
	/// model. The handler of each slot opens the matching equip window through
	/// EquipmentOnBodyOnClick.
	/// </summary>
	public void EquipmentOnBodyOnClickInit()
	{
		Transform heroTran = _attributeWindow.transform.FindChild("Hero");
		
		// avator
		GameObject avator = heroTran.FindChild("Avator").gameObject;
		// Body slots use fixed codes -10 to -19 (avatar, helmet, accessory, weapon, armor, hand,
		// ring, boot, waist, pet), which GetBodySlot combines with the hero index. An occupied
		// slot binds its grid and hides its empty_ placeholder; an empty slot clears the grid and
		// shows the placeholder. Only the avatar tests for an id of 0 or more instead of testing
		// for null.
		int slo = CharInventoryData.GetBodySlot( -10, now_hero_at );
		
		InventoryBase itemBase = Summer_Cache.inventoryData.GetEquipedAt(slo);
		int item_id = -1;
		if( itemBase != null )
			item_id = itemBase.id;
		
		if(item_id >= 0)
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, avator.GetComponent<InventoryGrid>());
			empty_avator.SetActive(false);
		}
		else
		{
			avator.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_avator.SetActive(true);
		}
		UIEventListener.Get(avator).onClick = EquipmentOnBodyOnClick;
		
		// helmet		
		GameObject helmet = heroTran.FindChild("Helmet").gameObject;
		slo = CharInventoryData.GetBodySlot( -11, now_hero_at );
		
		InventoryBase equipBase = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( equipBase != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, helmet.GetComponent<InventoryGrid>());
			empty_helmet.SetActive(false);
		}
		else
		{
			helmet.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_helmet.SetActive(true);
		}
		UIEventListener.Get(helmet).onClick = EquipmentOnBodyOnClick;
		
		// accessory		
		GameObject accessory = heroTran.FindChild("Accessory").gameObject;
		slo = CharInventoryData.GetBodySlot( -12, now_hero_at );
		
		InventoryBase _equipBase = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, accessory.GetComponent<InventoryGrid>());
			empty_accessory.SetActive(false);
		}
		else
		{
			accessory.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_accessory.SetActive(true);
		}
		UIEventListener.Get(accessory).onClick = EquipmentOnBodyOnClick;
		
		// weapon
		GameObject weapon = heroTran.FindChild("Weapon").gameObject;
		slo = CharInventoryData.GetBodySlot( -13, now_hero_at );
		
		InventoryBase weaponBase = Summer_Cache.inventoryData.GetEquipedAt(slo);
		// weapon_id stays -1 when no weapon is worn. It is passed to the hero model below, so the
		// model shows the current weapon.
		int weapon_id = -1;
		if( weaponBase != null )
			weapon_id = weaponBase.id;
		
		if(weaponBase != null)
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, weapon.GetComponent<InventoryGrid>());
			empty_weapon.SetActive(false);
		}
		else
		{
			weapon.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_weapon.SetActive(true);
		}
		UIEventListener.Get(weapon).onClick = EquipmentOnBodyOnClick;
		
		// Armor
		GameObject armor = heroTran.FindChild("Armor").gameObject;
		slo = CharInventoryData.GetBodySlot( -14, now_hero_at );
		
		InventoryBase _equipBase1 = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase1 != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, armor.GetComponent<InventoryGrid>());
			empty_armor.SetActive(false);
		}
		else
		{
			armor.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_armor.SetActive(true);
		}
		UIEventListener.Get(armor).onClick = EquipmentOnBodyOnClick;
		
		// hand
		GameObject hand = heroTran.FindChild("Hand").gameObject;
		slo = CharInventoryData.GetBodySlot( -15, now_hero_at );
		
		InventoryBase _equipBase2 = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase2 != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, hand.GetComponent<InventoryGrid>());
			empty_hand.SetActive(false);
		}
		else
		{
			hand.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_hand.SetActive(true);
		}
		UIEventListener.Get(hand).onClick = EquipmentOnBodyOnClick;

		// ring
		GameObject ring = heroTran.FindChild("Ring").gameObject;
		slo = CharInventoryData.GetBodySlot(-16, now_hero_at);

		InventoryBase _equipBase3 = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase3 != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, ring.GetComponent<InventoryGrid>());
			empty_ring.SetActive(false);
		}
		else
		{
			ring.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_ring.SetActive(true);
		}
		UIEventListener.Get(ring).onClick = EquipmentOnBodyOnClick;

		// boot
		GameObject boot = heroTran.FindChild("Boot").gameObject;
		slo = CharInventoryData.GetBodySlot(-17, now_hero_at);

		InventoryBase _equipBase4 = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase4 != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, boot.GetComponent<InventoryGrid>());
			empty_boot.SetActive(false);
		}
		else
		{
			boot.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_boot.SetActive(true);
		}
		UIEventListener.Get(boot).onClick = EquipmentOnBodyOnClick;

		// waist
		GameObject waist = heroTran.FindChild("Waist").gameObject;
		slo = CharInventoryData.GetBodySlot(-18, now_hero_at);

		InventoryBase _equipBase5 = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase5 != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, waist.GetComponent<InventoryGrid>());
			empty_waist.SetActive(false);
		}
		else
		{
			waist.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_waist.SetActive(true);
		}
		UIEventListener.Get(waist).onClick = EquipmentOnBodyOnClick;
		
		// Pet
		GameObject pet = heroTran.FindChild("Pet").gameObject;
		slo = CharInventoryData.GetBodySlot( -19, now_hero_at );
		
		InventoryBase _equipBase7 = Summer_Cache.inventoryData.GetEquipedAt(slo);
		if( _equipBase7 != null )
		{
			Summer_Cache.inventoryData.SetInvenGridData(slo, pet.GetComponent<InventoryGrid>());
			empty_pet.SetActive(false);
		}
		else
		{
			pet.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
			empty_pet.SetActive(true);
		}
		UIEventListener.Get(pet).onClick = EquipmentOnBodyOnClick;
		
		// A missing hero hides any existing model. The first time a hero exists, the model is
		// built in a coroutine started on _attributeManager. After that, the existing model is
		// reloaded with the new hero id and weapon.
		SKHeroData hero_info = Sky_Caches.heroCache.GetHeroData(now_hero_at);
		if(hero_info != null)
		{
			if(_hero == null)
				_attributeManager.StartCoroutine(CreateSKHeroObj(weapon_id, heroTran));		
			else
				KCoreManager.sDelayLoadSKHero(_attributeManager, _hero, hero_info.hero_id, weapon_id);
		}
		else if(_hero != null)
		{
			_hero.SetActive(false);
		}
	}
	
	/// <summary>
	/// Waits 0.1 seconds, then looks up the hero at now_hero_at again instead of using the caller's
	/// data, so a hero switch during the wait builds the newer hero, still with the weapon id
	/// passed in. The model is parented under the Hero transform, placed with the fixed vectors
	/// (10, -121, 1) and (1, 1, 0), and put on the GameUI layer.
	/// </summary>
	IEnumerator CreateSKHeroObj(int weapon_id, Transform transform)
	{
		yield return new WaitForSeconds(0.1f);
		
		SKHeroData now_hero_data = Sky_Caches.heroCache.GetHeroData(now_hero_at);
		if(now_hero_data != null)
		{
			_hero = new SKHeroObjBase(_attributeManager, now_hero_data.hero_id, weapon_id);
			_hero.SetParent(transform);
			_hero.SetTransform(new Vector3(10f, -121f, 1), new Vector3(1f, 1f, 0));
			_hero.SetLayer("GameUI");
		}
	}
	
	/// <summary>
	/// Closes the chest popup and the detail layer behind it. AttributeInit also calls it directly
	/// with a null sender.
	/// </summary>
	void ChestInfoOnClick(GameObject sender)
	{
		_chestInfoWindow.SetActive(false);
		_attributeEquipInfo.SetActive(false);
	}
	
	/// <summary>
	/// Maps the clicked body-slot object's name to the matching equip window status. The names must
	/// match the child names looked up in EquipmentOnBodyOnClickInit. An unknown name changes no
	/// status but still hides this window.
	/// </summary>
	void EquipmentOnBodyOnClick(GameObject sender)
	{
		switch(sender.name)
		{
			case "Avator":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_AVATOR);
				break;
			case "Helmet":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_HELMET);
				break;
			case "Accessory":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_ACCESSORY);
				break;
			case "Weapon":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_WEAPON);
				break;
			case "Armor":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_ARMOR);
				break;
			case "Hand":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_HAND);
				break;
			case "Ring":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_RING);
				break;
			case "Boot":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_BOOT);
				break;
			case "Waist":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_WAIST);
				break;
			case "Pet":
				_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_EQUIP_PET);
				break;
		}
		
		// Hidden after the status change, so the equip window replaces this one rather than
		// opening on top of it.
		_attributeWindow.SetActive(false);
	}
	
	/// <summary>
	/// Flips nowWindowStatus directly between the attribute and inventory pages instead of going
	/// through ChangeWindowStatus, then rebuilds the whole window for the same hero.
	/// </summary>
	void InvOrAttrBtnOnClick(GameObject sender)
	{
		if(_attributeManager.nowWindowStatus == AttributeManager.WindowStatus.WINDOW_ATTRIBUTE)
		{
			_attributeManager.nowWindowStatus = AttributeManager.WindowStatus.WINDOW_INVENTORY;
			AttributeInit(now_hero_at);	
		}
		else
		{
			_attributeManager.nowWindowStatus = AttributeManager.WindowStatus.WINDOW_ATTRIBUTE;
			AttributeInit(now_hero_at);
		}
	}
	
	string ChangeInvOrAttrBtnText()
	{
		if(_attributeManager.nowWindowStatus == AttributeManager.WindowStatus.WINDOW_ATTRIBUTE)
			return KMulLanguage.sGetText("S_INVENTORY");
		else
			return KMulLanguage.sGetText("S_ATTRIBUTE");
	}
	
	/// <summary>
	/// Before leaving, the viewed hero index is reset to the lead hero, so other screens start from
	/// the lead.
	/// </summary>
	void AttributeCloseBtnOnClick(GameObject sender)
	{
		Sky_Caches.heroCache.now_hero_at  = Sky_Caches.heroCache.lead_id;
		
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_CloseWearWeaponInventory);
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeHeroCloseAttr);
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_PetCloseAttr);
		// The battle button on the main scene is highlighted only when the ChangeEquipCloseAttr
		// step was actually closed and a main scene manager exists.
		bool isClose = _connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ChangeEquipCloseAttr);
		if(isClose && KCoreManager.inst.mMainSceneManager != null)
			_connectPanel.mNewbieTeachManager.OnlyShowHightLgihtObj(KCoreManager.inst.mMainSceneManager.mButton_ToBattle.gameObject, null);

		// Leaves the attribute screen by entering WINDOW_NONE; the main scene may then open its
		// own teach step.
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
		if(KCoreManager.GetInst().mMainSceneManager != null)
		{
			KCoreManager.inst.mMainSceneManager.TryToOpenMainSceneTeach();
		}
	}
	
	void SkillBtnOnClick(GameObject sender)
	{
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_SKILL);
	}
	
	void SortBtnOnClick(GameObject sender)
	{
		_connectPanel.Connect(NetAction.GAME_INVENTORY_SORT, new GetNetActionData(GNID_Get), NCDCallback_Sort);
	}
	
	/// <summary>
	/// Reuses GNID_Lord as its body builder, so the equip-all request carries hero_at set to the
	/// cached now_hero_at.
	/// </summary>
	void EquipAllBtnOnClick(GameObject sender)
	{
		_connectPanel.Connect(NetAction.GAME_EQUIP_ALL, new GetNetActionData(GNID_Lord), NCDCallback_EquipAll);
	}

	/// <summary>
	/// Sends the make-leader request only for an existing hero that is not already the lead; any
	/// other click does nothing.
	/// </summary>
	void LordBtnOnClick(GameObject sender)
	{
		SKHeroData hero_info = Sky_Caches.heroCache.GetHeroData(now_hero_at);
		if(hero_info != null && !hero_info.is_lead)
			_connectPanel.Connect(NetAction.GAME_LORD, new GetNetActionData(GNID_Lord), NCDCallback_Lord);
	}
	
	void MercenaryBtnOnClick(GameObject sender)
	{
		TeamSkillInit();
	}
	
	/// <summary>
	/// Applies the server's new lead index, then copies that hero's id into the character data and
	/// redraws the character panel, so the team image follows the new lead. If no hero is found at
	/// the new lead index, none of this runs.
	/// </summary>
	public void NCDCallback_Lord(JsonData jsonData)
	{
		Sky_Caches.heroCache.SetLead(jsonData["new_lead"].toInt());
		
		// 更新组队形象
		SKHeroData hero_info = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.lead_id);
		if(hero_info != null)
		{
			ValvaVio_Caches.sCharData.mHeroID = hero_info.hero_id;
			_charInfoPanelManager.InitByCharData();

			AttributeInit(Sky_Caches.heroCache.now_hero_at);
		}
	}
	
	/// <summary>
	/// Builds the body {"hero_at": n} from the cached now_hero_at; with index 2 the body is
	/// {"hero_at":2}.
	/// </summary>
	string GNID_Lord()
	{
		JSONClass id_init_obj = new JSONClass();
		
		id_init_obj["hero_at"].AsInt = Sky_Caches.heroCache.now_hero_at;
		
		return id_init_obj.ToJsonString();
	}
	
	/// <summary>
	/// Icon that follows the finger while a hero button is dragged; _cursorIndex remembers which
	/// button the drag started from.
	/// </summary>
	public GameObject _cursorSprite;
	int _cursorIndex;
	
	/// <summary>
	/// Turns a bag-box click into a slot index. Inside the purchased range, an occupied slot
	/// becomes the selection and opens a popup, while an empty slot does nothing. A slot beyond the
	/// purchased range starts the buy-more-space prompt.
	/// </summary>
	void InventoryBoxOnClick(GameObject sender)
	{
		// 引导专用
		int slot_id = -1;
		// While the sell-hero teach step is active, the click is redirected to the first slot
		// holding any HERO item, whichever box was actually touched, so the step always works on a
		// hero.
		if( KNewbieTeachManager.sCheckForTeach( KNewbieTeachManager.KNewbieTeach.New_ClickHero2Sell ) )
		{
			slot_id = -1;
			for(int i=0; i<Summer_Cache.inventoryData.inventoryList.Length; i++)
			{
				if(Summer_Cache.inventoryData.inventoryList[i] != null && Summer_Cache.inventoryData.inventoryList[i].type == KGameDefine.InventoryType.HERO)
				{
					InventoryHero _inventoryHero = new InventoryHero(Summer_Cache.inventoryData.inventoryList[i]);
					slot_id = i;
					break;
				}
			}
		}
		else
		{
			// normal operation
			int ci_p = int.Parse(sender.transform.parent.name.Substring("InventoryGrid".Length));
			// Page and box numbers come from the 1-based digits after "InventoryGrid" in the
			// parent's name and after "InventoryBox" in the box's name. InventoryGrid2 with
			// InventoryBox5 gives (2-1)*12 + 5-1 = 16.
			int ci_s = int.Parse(sender.name.Substring("InventoryBox".Length));
			slot_id = (ci_p-1)*12 + ci_s-1;
		}

		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(slot_id);

		// Compared with slot_id below; any slot at or past this count belongs to a page that has
		// not been bought.
		int packageNum = ValvaVio_Caches.sKCharInfo.mPackageNum;
		
		if(slot_id < packageNum)
		{
			if(itemBase != null)
			{
				_selectedSlot = slot_id;
				_selectedType = itemBase.type;
				_selectedID = itemBase.id;
			
				_attributeEquipInfo.SetActive(true);
			
				// When IsEquipInPart reports true for this slot and the viewed hero, the compare
				// popup opens; otherwise the single-item popup opens.
				if(Summer_Cache.inventoryData.IsEquipInPart(slot_id, now_hero_at))
			 		EquipedBodyInfoInit(slot_id, _selectedType, _selectedID);
				else
					NudeBodyInfoInit(slot_id, _selectedType, _selectedID);
			}
		}
		else
		{
			BuyPackageOnClick(sender);
		}
	}
	
	/// <summary>
	/// Before offering a purchase, checks the page limit of the current VIP level. When the next
	/// page exceeds that limit, it names the page and the lowest VIP level whose limit covers it
	/// instead of selling.
	/// </summary>
	void BuyPackageOnClick(GameObject sender)
	{
		int v_level = ValvaVio_Caches.sKCharInfo.mVipLevel;
		// next_pg is the page that would be bought. With 24 slots it is 24/12 + 1 = 3.
		int next_pg = ValvaVio_Caches.sKCharInfo.mPackageNum / 12 + 1;

		if(next_pg > KGameData.sJSData_VipData[v_level]["inventory_page"].toInt())
		{
			// goto next level
			int next_lv = 0;
			// Scans VIP levels upward from the current one for the first whose inventory_page is
			// at least next_pg. If none qualifies, next_lv stays 0 in the message.
			for(int i=v_level; i<KGameData.sJSData_VipData.Count; i++)
			{
				if(KGameData.sJSData_VipData[i]["inventory_page"].toInt() >= next_pg)
				{
					next_lv = i;
					break;
				}
			}
			_connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("M_NOTICE_INVEN_VIP_LIMIT", new object[]{next_pg, next_lv}));
			return;
		}
		
		// The price shown here is recomputed in BuyInventoryConfirm when the player accepts.
		int targetCost = GetExpandInventoryCost();
		_connectPanel.messageDialog.Show(KMulLanguage.sGetText("M_NOTICE_APPEND_INVEN", new object[]{targetCost}), BuyInventoryConfirm, FuncNull);
	}
	
	/// <summary>
	/// Picks the price tier from how many pages have been bought beyond the starting size. With
	/// PACKAGE_INIT_NUM 24 and PACKAGE_PAGE_NUM 12, 36 slots give com 1 and the second price. Any
	/// com of 4 or more uses PACKAGE_FIVE_COST.
	/// </summary>
	int GetExpandInventoryCost()
	{
		int _npn = ValvaVio_Caches.sKCharInfo.mPackageNum;
		int com = (_npn - KGameData.sJsObjData_GameStaticValues["PACKAGE_INIT_NUM"].toInt()) / KGameData.sJsObjData_GameStaticValues["PACKAGE_PAGE_NUM"].toInt();
		int targetCost = 0;
		
		if(com == 0)
			targetCost = KGameData.sJsObjData_GameStaticValues["PACKAGE_FIRST_COST"].toInt();
		else if(com == 1)
			targetCost = KGameData.sJsObjData_GameStaticValues["PACKAGE_SECONED_COST"].toInt();
		else if(com == 2)
			targetCost = KGameData.sJsObjData_GameStaticValues["PACKAGE_THREE_COST"].toInt();
		else if(com == 3)
			targetCost = KGameData.sJsObjData_GameStaticValues["PACKAGE_FOUR_COST"].toInt();
		else
			targetCost = KGameData.sJsObjData_GameStaticValues["PACKAGE_FIVE_COST"].toInt();
			
		return targetCost;
	}
	
	/// <summary>
	/// Checks gold against the current price. A shortfall shows the lack-of-gold dialog without
	/// sending anything.
	/// </summary>
	void BuyInventoryConfirm()
	{
		int targetCost = GetExpandInventoryCost();
		
		if(ValvaVio_Caches.sCharData.mGold - targetCost < 0 )
		{
			_connectPanel.messageDialog.ShowLackGold();
		}
		else
		{
			_connectPanel.Connect(NetAction.GAME_INVENTORY_EXPAND, new GetNetActionData(GNID_Expand), NCDCallback_Expand);
		}
	}
	
	string GNID_Expand()
	{
		return null;
	}
	
	/// <summary>
	/// The reply carries the new character info, including the slot count, so the rebuild unlocks
	/// the new page. The purchase is then reported to Umeng analytics.
	/// </summary>
	public void NCDCallback_Expand(JsonData jsonData)
	{
		ValvaVio_Caches.sKCharInfo.InitByJsonData(jsonData);
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		AttributeInit(Sky_Caches.heroCache.now_hero_at);
		
		Umeng.GA.Buy(KGameDefine.UM_BUY_INVEN_ADD, 1, GetExpandInventoryCost());
	}
	
	/// <summary>
	/// Fills the popup for an item not worn by the viewed hero. The equip, forge and sell buttons
	/// are shown, labelled and positioned by item type, and then the name and either a description
	/// or a chest-contents list are filled from the slot.
	/// </summary>
	void NudeBodyInfoInit(int slog_id, KGameDefine.InventoryType invenType, int id)
	{
		_nudeInfoWindow.SetActive(true);
		
		// The scale tween is reset before playing, so it runs from its start each time the popup
		// opens, even when the popup was already open.
		TweenScale _nudeInfoTween = _nudeInfoWindow.transform.GetComponent<TweenScale>();
		_nudeInfoTween.Reset();
		_nudeInfoTween.Play(true);
		
		_equipInfoWindow.SetActive(false);
		
		InventoryGrid _nudeGrid = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		_nudeGrid.SetSelected(true);
		
		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(slog_id);
		_now_select_inven = slog_id;
		Summer_Cache.inventoryData.SetInvenGridData(slog_id, _nudeGrid);

		UIEventListener.Get(_nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipInfoCloseButton").gameObject).onClick = EquipInfoCloseOnClick;

		// EquipButton
		if(nude_equip_btn == null)
			nude_equip_btn = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipButton").gameObject;
		
		// ForgeButton
		if(nude_forge_btn == null)
			nude_forge_btn = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("ForgeButton").gameObject;

		GameObject SellButton = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("SellButton").gameObject;

		// Chests get an equip button labelled as opening (or eating) and a sell button labelled
		// abandon; they have no forge button.
		if(itemBase.type == KGameDefine.InventoryType.CHEST)
		{
			nude_equip_btn.SetActive(true);
			nude_forge_btn.SetActive(false);
			
			// Chest ids 10 and 11 get the S_CHEST_EAT label and every other chest gets
			// S_CHEST_OPEN. Both go to EquipOnClick, which sends the same open-chest request.
			if(itemBase.id == 10 || itemBase.id == 11)
				nude_equip_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_CHEST_EAT");
			else
				nude_equip_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_CHEST_OPEN");
			
			// 否则宝箱会被左移
			Vector3 v = new Vector3(-110f, SellButton.transform.localPosition.y, SellButton.transform.localPosition.z);
			SellButton.transform.localPosition = v;
			SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ABANDON");			
		}
		else if(itemBase.type == KGameDefine.InventoryType.EQUIP
	   		 || itemBase.type == KGameDefine.InventoryType.PET
	   		 || itemBase.type == KGameDefine.InventoryType.HERO)
		{
			nude_equip_btn.SetActive(true);
			nude_forge_btn.SetActive(true);
			
			nude_equip_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP");

			// x = -110 moves the sell button aside when it shares the row with other buttons. The
			// last branch, where the equip button is hidden, centres it at x = 0.
			Vector3 v = new Vector3(-110f, SellButton.transform.localPosition.y, SellButton.transform.localPosition.z);
			SellButton.transform.localPosition = v;
			
			// 所有武将 如果未佩戴 升级按钮设为升级武将
			if(itemBase.type == KGameDefine.InventoryType.EQUIP)
			{
				SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SELL");
				
				nude_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_UP");
				UIEventListener.Get(nude_forge_btn).onClick = GotoEquipUpOnClick;
			}
			else if(itemBase.type == KGameDefine.InventoryType.HERO)
			{
				nude_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = "升 级";
				SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_RESOLVE");
				UIEventListener.Get(nude_forge_btn).onClick = GotoHeroUpOnClick;
			}
			else // pet
			{
				nude_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = "升 级";
				SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_RESOLVE");
				UIEventListener.Get(nude_forge_btn).onClick = GotoHeroUpOnClick;
			}
		}
		else if(itemBase.type == KGameDefine.InventoryType.FRAGMENT)
		{
			nude_equip_btn.SetActive(true);
			nude_forge_btn.SetActive(false);
			
			nude_equip_btn.transform.FindChild("Word").GetComponent<UILabel>().text = "兑 换";

			Vector3 v = new Vector3(-110f, SellButton.transform.localPosition.y, SellButton.transform.localPosition.z);
			SellButton.transform.localPosition = v;
			
			SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ABANDON");
		}
		else
		{
			nude_equip_btn.SetActive(false);
			nude_forge_btn.SetActive(false);

			// Gems are the one type in this branch that gets a forge button; it goes to the
			// hero-upgrade forge page.
			if(itemBase.type == KGameDefine.InventoryType.GEM) // 宝石类
			{
				nude_forge_btn.SetActive(true);
				nude_forge_btn.transform.FindChild("Word").GetComponent<UILabel>().text = "升 级";
				UIEventListener.Get(nude_forge_btn).onClick = GotoHeroUpOnClick;
			}

			// Here the sell button reads sell only for ITEM entries whose sell_money_price is
			// above 0, and abandon otherwise.
			Vector3 v = new Vector3(0f, SellButton.transform.localPosition.y, SellButton.transform.localPosition.z);
			SellButton.transform.localPosition = v;
			
			// 物品不显示穿戴 不显示强化 只有状态显示
			if(itemBase.type == KGameDefine.InventoryType.ITEM
				&& KGameData.sJSData_ItemData[itemBase.id]["sell_money_price"].toInt() > 0)
				SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SELL");
			else
				SellButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ABANDON");
		}
		
		UIEventListener.Get(nude_equip_btn).onClick = EquipOnClick;
		UIEventListener.Get(SellButton).onClick = SellOnClick;
		
		UILabel nudeNameLabel = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("NameLabel").GetComponent<UILabel>();
		nudeNameLabel.text = Summer_Cache.inventoryData.GetInvenName(slog_id);
		
		UILabel infoLabel = _nudeInfoWindow.transform.FindChild("DragInfo").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>();

		ChestContainScript _ccs = _nudeInfoWindow.transform.FindChild("DragInfo").FindChild("ChestContain").GetComponent<ChestContainScript>();
		// Chests of kind SWORD or DUAL_SWORD show only a text description with the contents list
		// cleared. Other chest kinds clear the text and fill the contents list from the chest's
		// kind, id and data.
		if(itemBase.type == KGameDefine.InventoryType.CHEST)
		{
			// 神秘宝箱无法查看宝箱内容
			if(itemBase.kind == KGameDefine.EquipKindEN.SWORD)
			{
				_ccs.Clear();
				infoLabel.text = Summer_Cache.inventoryData.GetInvenDesc(slog_id,true);	
			}
			// 双武器暂时无法查看内容
			else if(itemBase.kind == KGameDefine.EquipKindEN.DUAL_SWORD)
			{
				_ccs.Clear();
				infoLabel.text = Summer_Cache.inventoryData.GetInvenDesc(slog_id,true);	
			}
			else
			{
				infoLabel.text = string.Empty;
				_nudeInfoWindow.transform.FindChild("DragInfo").GetComponent<UIDraggablePanel>().ResetPosition();
				_ccs.SetContains((int)itemBase.kind, itemBase.id, itemBase.data);
			}
		}
		else
		{
			_ccs.Clear();
			
			infoLabel.text = Summer_Cache.inventoryData.GetInvenDesc(slog_id,true);
		}
		
		UIDraggablePanel _dragable = _nudeInfoWindow.transform.FindChild("DragInfo").GetComponent<UIDraggablePanel>();
		_dragable.ResetPosition();	
		
		_attributeEquipInfo.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Fills the compare popup: the left side shows the chosen bag item, and the right side shows
	/// the item in the body slot that the chosen item's type and kind map to for the viewed hero.
	/// Forge buttons on both sides go to the matching forge page, and the unload button acts on the
	/// right-side item.
	/// </summary>
	void EquipedBodyInfoInit(int slog_id, KGameDefine.InventoryType invenType, int id)
	{
		_nudeInfoWindow.SetActive(false);
		
		_equipInfoWindow.SetActive(true);
		
		// Same tween reset as the single-item popup, so the opening animation plays from the start
		// every time.
		TweenScale _equipedInfoTween = _equipInfoWindow.transform.GetComponent<TweenScale>();
		_equipedInfoTween.Reset();
		_equipedInfoTween.Play(true);
		
		// 背包物品栏
		_now_select_inven = slog_id;
		
		InventoryGrid _equipedGrid = _equipInfoWindow.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		_equipedGrid.SetSelected(true);		
		
		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(slog_id);
		
		Summer_Cache.inventoryData.SetInvenGridData(slog_id, _equipedGrid);
		
		UIEventListener.Get(_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipInfoCloseButton").gameObject).onClick = EquipInfoCloseOnClick;
		
		GameObject SellButton = _equipInfoWindow.transform.FindChild("InnerFrame").FindChild("SellButton").gameObject;
		GameObject EquipButton = _equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipButton").gameObject;
		
		if(itemBase.type == KGameDefine.InventoryType.CHEST)
		{
			EquipButton.SetActive(true);
			EquipButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_CHEST_OPEN");
			SellButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ABANDON");
		}
		else if(itemBase.type == KGameDefine.InventoryType.EQUIP
	   		 || itemBase.type == KGameDefine.InventoryType.PET
	   		 || itemBase.type == KGameDefine.InventoryType.HERO)
		{
			EquipButton.SetActive(true);
			
			// all hero type use '装备' button type
			EquipButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP");

			if(itemBase.type == KGameDefine.InventoryType.EQUIP)
				SellButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SELL");
			else if(itemBase.type == KGameDefine.InventoryType.HERO)
				SellButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_RESOLVE");
			else
				SellButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_RESOLVE");
		}
		else
		{
			EquipButton.SetActive(false);
			SellButton.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ABANDON");
		}

		UIEventListener.Get(EquipButton).onClick = EquipOnClick;
		UIEventListener.Get(SellButton).onClick = SellOnClick;
		
		if( _unload_button == null )
			_unload_button = _equipInfoWindow.transform.FindChild("OutterFrame").FindChild("UnloadButton").gameObject;

		// Heroes cannot be unloaded from this popup; every other type gets an unload button.
		if(itemBase.type == KGameDefine.InventoryType.HERO)
		{
			_unload_button.SetActive(false);
		}
		else
		{
			_unload_button.SetActive(true);
			UIEventListener.Get(_unload_button).onClick = UnloadOnClick;

		}
		
		
		UILabel equipedNameLabel = _equipInfoWindow.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("NameLabel").GetComponent<UILabel>();
		equipedNameLabel.text = Summer_Cache.inventoryData.GetInvenName(slog_id);
		
		UILabel equipedInfoLabel = _equipInfoWindow.transform.FindChild("DragInfo").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>();
		equipedInfoLabel.text = Summer_Cache.inventoryData.GetInvenDesc(slog_id,true);
		
		UIDraggablePanel _equipedDragable = _equipInfoWindow.transform.FindChild("DragInfo").GetComponent<UIDraggablePanel>();
		_equipedDragable.ResetPosition();
		
		
		// eqp_slog_id is the body slot the chosen item would go to. It is kept in
		// _now_equiped_inven so the right-hand forge button works on the worn item.
		KGameDefine.EquipKindEN eqKind = Summer_Cache.inventoryData.inventoryList[slog_id].kind;
		
		int eqp_slog_id = CharInventoryData.ConvertEquipedSlotID(invenType, eqKind, now_hero_at);
		_now_equiped_inven = eqp_slog_id;
		
		// HERO and PET go to the hero-upgrade forge page and EQUIP to the equipment-upgrade page.
		// Other types keep whatever handlers these buttons already had.
		if(invenType == KGameDefine.InventoryType.HERO
		|| invenType == KGameDefine.InventoryType.PET)
		{
			_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipedForgeButton").FindChild("Word").GetComponent<UILabel>().text = "升 级";
			UIEventListener.Get(_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipedForgeButton").gameObject).onClick = GotoEquipedHeroUpOnClick;
			
			_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("NowForgeButton").FindChild("Word").GetComponent<UILabel>().text = "升 级";
			UIEventListener.Get(_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("NowForgeButton").gameObject).onClick = GotoHeroUpOnClick;
		}
		else if(invenType == KGameDefine.InventoryType.EQUIP)
		{
			_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipedForgeButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_UP");
			UIEventListener.Get(_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipedForgeButton").gameObject).onClick = GotoEquipedEquipUpOnClick;
			
			_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("NowForgeButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EQUIP_UP");
			UIEventListener.Get(_equipInfoWindow.transform.FindChild("InnerFrame").FindChild("NowForgeButton").gameObject).onClick = GotoEquipUpOnClick;
		}
		
		// The right-hand grid, name and description come from the body slot, not the bag slot, so
		// both items can be compared side by side.
		InventoryGrid _equipedBodyGrid = _equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipedItemData").FindChild("InventoryGrid").GetComponent<InventoryGrid>();
		_equipedBodyGrid.SetSelected(true);		
		
		Summer_Cache.inventoryData.SetInvenGridData(eqp_slog_id, _equipedBodyGrid);
		
		UILabel equipedBodyNameLabel = _equipInfoWindow.transform.FindChild("InnerFrame").FindChild("EquipedItemData").FindChild("NameLabel").GetComponent<UILabel>();
		equipedBodyNameLabel.text = Summer_Cache.inventoryData.GetInvenName(eqp_slog_id);
		
		UILabel equipedBodyInfoLabel = _equipInfoWindow.transform.FindChild("EquipedDragInfo").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>();
		equipedBodyInfoLabel.text = Summer_Cache.inventoryData.GetInvenDesc(eqp_slog_id,true);
		
		UIDraggablePanel _equipedBodyDragable = _equipInfoWindow.transform.FindChild("EquipedDragInfo").GetComponent<UIDraggablePanel>();
		_equipedBodyDragable.ResetPosition();
		
		_attributeEquipInfo.GetComponent<UIPanel>().Refresh();
		
		
		// Moves the sell-hero teach step forward and points it at this popup's sell button.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickHero2Sell);
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickSellHero, SellButton, false);
	}
	
	void EquipInfoCloseOnClick(GameObject sender)
	{
		_attributeEquipInfo.SetActive(false);
	}
	
	/// <summary>
	/// Validates the selected item and then sends one of three requests. A chest sends open-chest,
	/// a fragment sends exchange, and everything else sends equip to the body slot matching the
	/// item's type and kind. Each failed check shows a message and returns without sending
	/// anything.
	/// </summary>
	void EquipOnClick(GameObject sender)
	{
		int slot_id = _selectedSlot;
		KGameDefine.EquipKindEN eqKind = Summer_Cache.inventoryData.inventoryList[_selectedSlot].kind;
		
		SKHeroData heroInfo = Sky_Caches.heroCache.GetHeroData(now_hero_at);
		// Every type except HERO needs a hero at the viewed index. Without one, the player is told
		// to place a hero first.
		if(_selectedType != KGameDefine.InventoryType.HERO)
		{
			int eqp_slog_id = CharInventoryData.ConvertEquipedSlotID(_selectedType, eqKind, now_hero_at);
			if(heroInfo == null)
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_HERO"));
				return;
			}	
		}
		
		// A SWORD-kind chest needs at least one of item id 18 in the bag; otherwise the shop
		// prompt names that item.
		if( _selectedType == KGameDefine.InventoryType.CHEST )
		{
			InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(slot_id);
			if( itemBase.kind == KGameDefine.EquipKindEN.SWORD
			 && Summer_Cache.inventoryData.GetItemNum(18) <= 0 )
			{
				// 神秘宝箱,但没有神秘钥匙
				_connectPanel.messageDialog.ShowGotoShop( CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.ITEM, 18) );
				return;
			}
			
			_connectPanel.Connect(NetAction.GAME_CHEST_OPEN, new GetNetActionData(GNID_Open_Chest), NCDCallback_Open_Chest, NCDCallback_Equip_Failed);
		}
		else if( _selectedType == KGameDefine.InventoryType.FRAGMENT )
		{
			// Exchange needs the fragment count to reach the table's exchange_need. With a need of
			// 10 and 7 held, the message shows the need and nothing is sent.
			InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(slot_id);
			int fg_need = KGameData.sJSData_FragmentData[itemBase.id]["exchange_need"].toInt();
			int cf_fg_num = Summer_Cache.inventoryData.getFragmentNum(itemBase.id);
			if( fg_need > cf_fg_num )
			{
				_connectPanel.mSimpleMessageDialog.SimpleShow( "碎片数量需要达到" + KGameDefine.RED_WORD + fg_need);
				return;
			}
			
			_connectPanel.Connect(NetAction.GAME_FRAGMENT_EXCHANGE, new GetNetActionData(GNID_Exchange_Frag), NCDCallback_Exchange_Frag, NCDCallback_Equip_Failed);
		}
		else
		{
			if(_selectedType == KGameDefine.InventoryType.EQUIP)
			{
				int iv_id = Summer_Cache.inventoryData.inventoryList[slot_id].id;
				KGameDefine.EquipKindEN heroWeaponType = (KGameDefine.EquipKindEN)heroInfo.weapon_type;
				int wp_type = KGameData.sJSData_EquipInfo[iv_id]["equip_type"].toInt();
				// Items whose equip_type is 0 must have the kind that matches the hero's
				// weapon_type. Other equip types skip this check and go straight to the level
				// check.
				if( wp_type == 0 && eqKind != heroWeaponType )
				{
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_WEAPON"));
					return;
				}
				
				// The character level must reach the item's level_require; otherwise a level
				// notice is shown.
				int lv_require = KGameData.sJSData_EquipInfo[iv_id]["level_require"].toInt();
				if( ValvaVio_Caches.sCharData.mLevel < lv_require )
				{
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_LEVEL"));
					return;
				}
			}
			else if(_selectedType == KGameDefine.InventoryType.HERO
				|| _selectedType == KGameDefine.InventoryType.PET)
			{				
				// Heroes and pets use a level limit computed by the inventory data instead of a
				// table field.
				InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(slot_id);
				int lv_equip = Summer_Cache.inventoryData.GetEquipLevelLimit(itemBase);
				
				if( ValvaVio_Caches.sCharData.mLevel < lv_equip )
				{
					_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_LEVEL"));
					return;
				}

				if( _selectedType == KGameDefine.InventoryType.HERO )
				{
					// A hero already placed at another battle index cannot be placed again; the
					// message says the same hero cannot be on the field twice.
					if(CheckSameHero(itemBase.id, now_hero_at))
					{
						_connectPanel.mSimpleMessageDialog.SimpleShow("相同武将不可以同时上场哦");
						return;
					}
				}
				
			}
			// All three requests share NCDCallback_Equip_Failed, which marks the inventory for
			// reload and returns to the inventory window.
			_connectPanel.Connect(NetAction.GAME_EQUIPMENT, new GetNetActionData(GNID_Equip), NCDCallback_Equip, NCDCallback_Equip_Failed);
		}
	}

	/// <summary>
	/// Returns true when any battle index other than hero_at already holds hero_id. The viewed
	/// index is excluded, so re-placing a hero where it already stands is allowed. With hero 7 at
	/// index 1, CheckSameHero(7, 0) is true and CheckSameHero(7, 1) is false.
	/// </summary>
	public static bool CheckSameHero(int hero_id, int hero_at) 
	{
		int heroNum = Sky_Caches.heroCache.GetHeroNum();
		for (int i = 0; i < heroNum; ++i) 
		{
			SKHeroData  hero = Sky_Caches.heroCache.GetHeroData(i);
			if (hero == null) 
			{
				continue;
			}
			if (hero.hero_id == hero_id && i != hero_at) 
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Body {"slot_at": _selectedSlot}. GoOnOpenOnClick changes _selectedSlot first, so this sends
	/// whichever slot is selected at send time.
	/// </summary>
	public string GNID_Open_Chest()
	{
		JSONClass chest_init_obj = new JSONClass();
		
		chest_init_obj["slot_at"].AsInt = _selectedSlot;
		
		return chest_init_obj.ToJsonString();
	}
	
	/// <summary>
	/// Sends the fragment's item id rather than its slot, as {"frag_id": id}.
	/// </summary>
	public string GNID_Exchange_Frag()
	{
		JSONClass chest_init_obj = new JSONClass();
		
		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(_selectedSlot);
		chest_init_obj["frag_id"].AsInt = itemBase.id;
		
		return chest_init_obj.ToJsonString();
	}
	
	/// <summary>
	/// Applies an opened chest. Each reward kind in contains (money, gold, ap, exp, fame,
	/// hero_point, and items under inven) becomes an entry in the award list. The chest count is
	/// reduced locally, the server's inventory changes are applied, and the award popup is shown.
	/// The detail popup stays open only if a chest with the same id is still in the bag.
	/// </summary>
	public void NCDCallback_Open_Chest(JsonData jsonData)
	{
		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(_selectedSlot);
		int chestId = itemBase.id;
		
		// The chest's id is read before the slot can be deleted below, because the later search
		// for remaining chests needs it.
		if( itemBase.kind == KGameDefine.EquipKindEN.SWORD )
		{
			// 神秘宝箱要扣除一个钥匙
			Summer_Cache.inventoryData.ReduceItem(18, 1);
		}
		
		// Entries are added in the fixed order money, gold, ap, exp, fame, hero_point, then items,
		// and the award popup shows them in that order.
		List<ChestContainScript.ChestContainData> chestConData = new List<ChestContainScript.ChestContainData>();

		// money
		if(jsonData["contains"].Contains("money"))
		{
			int getMoney = jsonData["contains"]["money"].toInt();
			
			ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
			_ccd.chest_type = KGameDefine.ChestType.MONEY;
			_ccd.mNum = getMoney;
			_ccd.mName = KGameDefine.MONEY_NAME;
			
			chestConData.Add(_ccd);
		}
		
		// gold
		if(jsonData["contains"].Contains("gold"))
		{
			int getGold = jsonData["contains"]["gold"].toInt();

			ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
			_ccd.chest_type = KGameDefine.ChestType.GOLD;
			_ccd.mNum = getGold;
			_ccd.mName = KGameDefine.GOLD_NAME;
			
			chestConData.Add(_ccd);
			
			// Gold from chests is also reported to Umeng as a bonus from Source5.
			Umeng.GA.Bonus(getGold, Umeng.GA.BonusSource.Source5);
		}

		// ap
		if(jsonData["contains"].Contains("ap"))
		{
			int getAp = jsonData["contains"]["ap"].toInt();

			ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
			_ccd.chest_type = KGameDefine.ChestType.STAMINA;
			_ccd.mNum = getAp;
			_ccd.mName = KGameDefine.AP_NAME;
			
			chestConData.Add(_ccd);
		}
		
		// exp
		if(jsonData["contains"].Contains("exp"))
		{
			int getExp = jsonData["contains"]["exp"].toInt();

			ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
			_ccd.chest_type = KGameDefine.ChestType.EXP;
			_ccd.mName = KGameDefine.EXP_NAME;
			_ccd.mNum = getExp;
			
			// Experience can level up skills, so the skill_update list goes to the level-up frame
			// and the hero buttons are redrawn.
			_levelupFrame.SetMessageList(jsonData["contains"]["skill_update"]);
			InitHerosBtn();
			
			chestConData.Add(_ccd);
		}
		
		// fame
		if(jsonData["contains"].Contains("fame"))
		{
			int getFame = jsonData["contains"]["fame"].toInt();
			// Fame and hero points are added to the local caches here, because InitByJsonData
			// below is not relied on to carry them.
			Summer_Cache.arenaCache.fame += getFame;
			
			ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
			_ccd.chest_type = KGameDefine.ChestType.FAME;
			_ccd.mNum = getFame;
			_ccd.mName = KGameDefine.FAME_NAME;
			
			chestConData.Add(_ccd);
		}

		// hero_point
		if(jsonData["contains"].Contains("hero_point"))
		{
			int getHeroPoint = jsonData["contains"]["hero_point"].toInt();
			ValvaVio_Caches.sCharData.mHeroPoint += getHeroPoint;
			
			ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
			_ccd.chest_type = KGameDefine.ChestType.HERO_POINT;
			_ccd.mNum = getHeroPoint;
			_ccd.mName = KGameDefine.HERO_POINT_NAME;
			
			chestConData.Add(_ccd);
		}
		
		// Character data is refreshed from the reply before any slot changes.
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

		// A stack of 3 chests becomes 2 in the same slot; a single chest frees the slot. This
		// happens before UpdateInventoryData, so items the server places in the reply are applied
		// on top of the reduced bag.
		if( itemBase.num > 1 )
			itemBase.num--;
		else
			Summer_Cache.inventoryData.DeleteSlotAt(_selectedSlot);

		// Applies the server's inventory changes on top of the local reduction.
		Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		
		if(jsonData["contains"].Contains("inven"))
		{
			int itemLength = jsonData["contains"]["inven"].Count;
			for(int i=0; i<itemLength; i++)
			{
				int itemId = jsonData["contains"]["inven"][i]["id"].toInt();
				KGameDefine.InventoryType itemType = (KGameDefine.InventoryType)jsonData["contains"]["inven"][i]["type"].toInt();

				ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
				_ccd.mNum = jsonData["contains"]["inven"][i]["num"].toInt();
				
				// Inventory types are mapped one-to-one to award types. A type outside these cases
				// leaves chest_type at its default value.
				switch(itemType)
				{
				case KGameDefine.InventoryType.EQUIP:
					_ccd.chest_type = KGameDefine.ChestType.EQUIP;
					break;
				case KGameDefine.InventoryType.ITEM:
					_ccd.chest_type = KGameDefine.ChestType.ITEM;
					break;
				case KGameDefine.InventoryType.HERO:
					_ccd.chest_type = KGameDefine.ChestType.HERO;
					break;
				case KGameDefine.InventoryType.PET:
					_ccd.chest_type = KGameDefine.ChestType.PET;
					break;
				case KGameDefine.InventoryType.GEM:
					_ccd.chest_type = KGameDefine.ChestType.GEM;
					break;
				case KGameDefine.InventoryType.CHEST:
					_ccd.chest_type = KGameDefine.ChestType.CHEST;
					break;
				case KGameDefine.InventoryType.CLIP:
					_ccd.chest_type = KGameDefine.ChestType.TREASURE_CLIP;
					break;
				case KGameDefine.InventoryType.TREASURE:
					_ccd.chest_type = KGameDefine.ChestType.TREASURE;
					break;
				case KGameDefine.InventoryType.FRAGMENT:
					_ccd.chest_type = KGameDefine.ChestType.FRAGMENT;
					break;
				}
				
				_ccd.inven_id = itemId;
				_ccd.mName = CharInventoryData.sGetInventoryItemName(itemType, itemId);

				chestConData.Add(_ccd);
			}
		}
		
		// The award popup is shown before the bag is searched and redrawn.
		KAwardShowUnit.sShowAwardUnit(chestConData);

		// Looks for any remaining chest with the same id, in any slot. This decides whether the
		// popup stays open for another opening.
		bool hasChest = false;
		for(int i=0; i<Summer_Cache.inventoryData.inventoryList.Length; i++)
		{
			InventoryBase itemBase1 = Summer_Cache.inventoryData.inventoryList[i];
			if(itemBase1 != null && itemBase1.type == KGameDefine.InventoryType.CHEST && itemBase1.id == chestId)
			{
				hasChest = true;
				break;
			}
		}
		
		if(!hasChest)
			_attributeEquipInfo.SetActive(false);
		else
		{
			// The popup is redrawn only when the selected slot still holds something; a slot freed
			// by the deletion closes it.
			if( Summer_Cache.inventoryData.GetSlotAt(_selectedSlot) != null )
			{
				InventoryGrid _nudeGrid = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("InventoryGrid").GetComponent<InventoryGrid>();
				_nudeGrid.SetSelected(true);
				
				Summer_Cache.inventoryData.SetInvenGridData(_selectedSlot, _nudeGrid);
			}
			else
				_attributeEquipInfo.SetActive(false);
		}
		
		InitRightContent();
		
		InitHerosBtn();
	}
	
	/// <summary>
	/// Applies a fragment exchange. Fragments are reduced locally by exchange_need, the one new
	/// item in update_inven[0] is shown as an award, and the popup stays open only while enough
	/// fragments remain for another exchange.
	/// </summary>
	public void NCDCallback_Exchange_Frag(JsonData jsonData)
	{
		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(_selectedSlot);
		int fragId = itemBase.id;
		
		// The local reduction uses the same table value that EquipOnClick checked, so the local
		// count falls by exactly the amount that was required.
		Summer_Cache.inventoryData.ReduceFragment(fragId, KGameData.sJSData_FragmentData[fragId]["exchange_need"].toInt());
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		
		List<ChestContainScript.ChestContainData> chestConData = new List<ChestContainScript.ChestContainData>();
		
		ChestContainScript.ChestContainData _ccd = new ChestContainScript.ChestContainData();
		// Only the first entry of update_inven is shown as the award; the whole list is applied to
		// the bag by UpdateInventoryData below.
		InventoryBase _ibase = new InventoryBase(jsonData["update_inven"][0]);

		switch(_ibase.type)
		{
		case KGameDefine.InventoryType.EQUIP:
			_ccd.chest_type = KGameDefine.ChestType.EQUIP;
			break;
		case KGameDefine.InventoryType.ITEM:
			_ccd.chest_type = KGameDefine.ChestType.ITEM;
			break;
		case KGameDefine.InventoryType.HERO:
			_ccd.chest_type = KGameDefine.ChestType.HERO;
			break;
		case KGameDefine.InventoryType.PET:
			_ccd.chest_type = KGameDefine.ChestType.PET;
			break;
		case KGameDefine.InventoryType.GEM:
			_ccd.chest_type = KGameDefine.ChestType.GEM;
			break;
		case KGameDefine.InventoryType.CHEST:
			_ccd.chest_type = KGameDefine.ChestType.CHEST;
			break;
		case KGameDefine.InventoryType.CLIP:
			_ccd.chest_type = KGameDefine.ChestType.TREASURE_CLIP;
			break;
		case KGameDefine.InventoryType.TREASURE:
			_ccd.chest_type = KGameDefine.ChestType.TREASURE;
			break;
		case KGameDefine.InventoryType.FRAGMENT:
			_ccd.chest_type = KGameDefine.ChestType.FRAGMENT;
			break;
		}
		
		_ccd.inven_id = _ibase.id;
		_ccd.mName = CharInventoryData.sGetInventoryItemName(_ibase.type, _ibase.id);
		_ccd.mNum = _ibase.num;
		
		chestConData.Add(_ccd);
		
		KAwardShowUnit.sShowAwardUnit(chestConData);
		
		Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
		
		// With a need of 10 and 12 fragments left after the exchange, the popup stays open for
		// another exchange. With 5 left, it closes.
		if(Summer_Cache.inventoryData.getFragmentNum(fragId) < KGameData.sJSData_FragmentData[fragId]["exchange_need"].toInt())
			_attributeEquipInfo.SetActive(false);
		else
		{
			if( Summer_Cache.inventoryData.GetSlotAt(_selectedSlot) != null )
			{
				InventoryGrid _nudeGrid = _nudeInfoWindow.transform.FindChild("InnerFrame").FindChild("ItemData").FindChild("InventoryGrid").GetComponent<InventoryGrid>();
				_nudeGrid.SetSelected(true);
				
				Summer_Cache.inventoryData.SetInvenGridData(_selectedSlot, _nudeGrid);
			}
			else
				_attributeEquipInfo.SetActive(false);
		}
		
		InitRightContent();
	}
	
	/// <summary>
	/// Selects next_chest_sid and sends the same open-chest request as the popup's open button.
	/// </summary>
	void GoOnOpenOnClick(GameObject sender)
	{
		_selectedSlot = next_chest_sid;
		_connectPanel.Connect(NetAction.GAME_CHEST_OPEN, new GetNetActionData(GNID_Open_Chest), NCDCallback_Open_Chest, NCDCallback_Equip_Failed);
	}
	
	/// <summary>
	/// Applies an equip reply. The reload flag is raised, the hero and inventory data are updated,
	/// the character's hero id is synced when the lead was changed, and the window is rebuilt on
	/// the hero that was being viewed.
	/// </summary>
	public void NCDCallback_Equip(JsonData jsonData)
	{
		int last_hero_at = Sky_Caches.heroCache.now_hero_at;
		
		Summer_Cache.inventoryData.mReloadFlag = true;
		Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		
		// The lead hero's id is read from the battle roster that ChangeBattleData has just
		// updated.
		int LeadHeroId = Sky_Caches.heroCache.battleDataArr[Sky_Caches.heroCache.lead_id].hero_id;
				
		// When the viewed hero is the lead and a different hero now stands there, the character's
		// hero id follows, so the character panel shows the new lead.
		if(Sky_Caches.heroCache.lead_id == Sky_Caches.heroCache.now_hero_at
		&& ValvaVio_Caches.sCharData.mHeroID != LeadHeroId)
		{
			ValvaVio_Caches.sCharData.mHeroID = LeadHeroId;
			_charInfoPanelManager.InitCharInfoPanelByCache();
		}

		// Restoring the saved index keeps the view on the same battle position after the cache
		// updates.
		Sky_Caches.heroCache.now_hero_at  = last_hero_at;
		AttributeInit(Sky_Caches.heroCache.now_hero_at);
	}
	
	/// <summary>
	/// Body {"equip_slot_at": bag slot, "to_slot": body slot}. The body slot comes from the item's
	/// type and kind for the viewed hero, the same conversion EquipedBodyInfoInit uses.
	/// </summary>
	public string GNID_Equip()
	{
		JSONClass equip_init_obj = new JSONClass();
		
		equip_init_obj["equip_slot_at"].AsInt = _selectedSlot;
		
		KGameDefine.EquipKindEN eqKind = Summer_Cache.inventoryData.inventoryList[_selectedSlot].kind;
		equip_init_obj["to_slot"].AsInt = CharInventoryData.ConvertEquipedSlotID(_selectedType, eqKind, now_hero_at);
		
		return equip_init_obj.ToJsonString();
	}
	
	/// <summary>
	/// Shared failure handler for the equip, chest, fragment, sell and sell-all requests. Raising
	/// mReloadFlag makes the next EnterAttribute or EnterInventory fetch the whole inventory before
	/// drawing.
	/// </summary>
	public void NCDCallback_Equip_Failed()
	{
		Summer_Cache.inventoryData.mReloadFlag = true;

		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_INVENTORY);
	}
	
	/// <summary>
	/// Looks up a sale price by type only to choose the dialog flow. A price of 0 or less asks to
	/// abandon. Valuable heroes, pets and equipment ask for confirmation, equipment with gems set
	/// is refused, and everything else sells at once.
	/// </summary>
	void SellOnClick(GameObject sender)
	{
		InventoryBase itemBase = Summer_Cache.inventoryData.inventoryList[_selectedSlot];
		int itemId = itemBase.id;
		KGameDefine.InventoryType itemType = itemBase.type;
		
		int getMoney = 0;
		
		switch (itemType)
		{
			case KGameDefine.InventoryType.EQUIP:
				getMoney = KGameData.sJSData_EquipInfo[itemId]["sell_price"].toInt();
				break;
			case KGameDefine.InventoryType.ITEM:
				getMoney = KGameData.sJSData_ItemData[itemId]["sell_money_price"].toInt();
				break;
			case KGameDefine.InventoryType.GEM:
				getMoney = KGameData.sJSData_GemData[itemId]["sell_money_price"].toInt();
				break;
			case KGameDefine.InventoryType.HERO:
				getMoney = KGameData.sJsObjData_GameStaticValues["SOUL_RESOLVE_LOW"].toInt();
				break;
			case KGameDefine.InventoryType.PET:
				// A pet gets a placeholder price of 1 so it takes the rarity-checked path below
				// instead of the abandon prompt.
				getMoney = 1;	// not 0
				break;
			case KGameDefine.InventoryType.CHEST:
				getMoney = KGameData.sJsData_ChestData[itemId]["sell_money_price"].toInt();
				break;
		}
		
		// Types that match no case, such as fragments, keep getMoney at 0 and also take the
		// abandon prompt.
		if(getMoney <= 0)
		{
			_connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_NOTICE_ABANDON"), SellConnect, FuncNull);
		}
		else
		{
			if(itemType == KGameDefine.InventoryType.HERO)
			{
				InventoryHero _ihero = new InventoryHero(itemBase);
				// Heroes and pets of rare 2 or more ask before being broken down; lower ones go
				// straight to the request.
				if(_ihero.rare >= 2)
					_connectPanel.messageDialog.Show("确定要分解吗?", SellConnect, FuncNull);
				else
					SellConnect();
			}
			else if(itemType == KGameDefine.InventoryType.PET)
			{
				InventoryPet _ipet = new InventoryPet(itemBase);
				if(_ipet.rare >= 2)
					_connectPanel.messageDialog.Show("确定要分解吗?", SellConnect, FuncNull);
				else
					SellConnect();
			}
			else if(itemType == KGameDefine.InventoryType.EQUIP)
			{
				InventoryEquip _iequip = new InventoryEquip(itemBase);
				// Equipment asks for confirmation only above rare 2, so rare 3 asks and rare 2
				// does not. Lower-rarity equipment is checked for set gems instead.
				if(_iequip.rare > 2)
					_connectPanel.messageDialog.Show("确定要出售吗?", SellConnect, FuncNull);
				else
				{
					bool hasGem = false;
					// Any gem id of 0 or more counts as a set gem and blocks the sale with a
					// message. Negative entries are skipped, and a null or empty array counts as
					// no gems.
					if(_iequip.gems_id != null && _iequip.gems_id.Length > 0)
					{
						for(int i=0; i<_iequip.gems_id.Length; i++)
						{
							if(_iequip.gems_id[i] >=0 )
							{
								hasGem = true;
								break;
							}
						}
					}
					
					if(hasGem)
						_connectPanel.mSimpleMessageDialog.SimpleShow("装备中还镶嵌有宝石哦");
					else
						SellConnect();
				}
			}
			else
				SellConnect();
		}
		
		// The sell-hero teach step is advanced as soon as the button is pressed, whichever dialog
		// path was taken.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickSellHero);
	}

	public void SellConnect()
	{
		_connectPanel.Connect(NetAction.GAME_INVENTORY_SELL, new GetNetActionData(GNID_Sell), NCDCallback_Sell, NCDCallback_Equip_Failed);
	}
	
	/// <summary>
	/// Empty handler used as the cancel action of the confirmation dialogs.
	/// </summary>
	void FuncNull() {}
	
	/// <summary>
	/// Applies a single sale. The inventory is rebuilt and the popup closed, then gold, hero points
	/// and pet food gained are each shown in a separate dialog when above zero. An absent key
	/// counts as 0.
	/// </summary>
	public void NCDCallback_Sell(JsonData jsonData)
	{
		Summer_Cache.inventoryData.mReloadFlag = true;
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		AttributeInit(Sky_Caches.heroCache.now_hero_at);
		
		_attributeEquipInfo.SetActive(false);
		
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		
		int getMoney = 0;
		if(jsonData.Contains("get_money"))
			getMoney = jsonData["get_money"].toInt();

		int getHeroPoint = 0;
		if(jsonData.Contains("get_hero_point"))
			getHeroPoint = jsonData["get_hero_point"].toInt();

		int getPetFood = 0;
		if(jsonData.Contains("get_pet_feed"))
			getPetFood = jsonData["get_pet_feed"].toInt();

		// Unlike the sell-all reply, each gain here opens its own dialog, so a sale that yields
		// both money and hero points shows two.
		if(getMoney > 0)
			_connectPanel.mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("M_NOTICE_GOT_MONEY", new object[]{getMoney}) );
		
		if(getHeroPoint > 0)
			_connectPanel.mSimpleMessageDialog.SimpleShow( KMulLanguage.sGetText("M_NOTICE_GOT_HEROPOINT", new object[]{getHeroPoint}) );
		
		if(getPetFood > 0)
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow("获得饱食度:"+getPetFood);
		}

		// pet_feed, when present, replaces the cached food value rather than adding to it.
		if(jsonData.Contains("pet_feed"))
			Summer_Cache.petCache.foodExp = jsonData["pet_feed"].toInt();
		
		Transform heroTran = _attributeWindow.transform.FindChild("Hero");
		GameObject avator = heroTran.FindChild("Avator").gameObject;
		// 主角武将出卖装备成功
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickHero2HeroUp, avator);
	}
	
	public string GNID_Sell()
	{
		JSONClass equip_init_obj = new JSONClass();
		
		equip_init_obj["slot_at"].AsInt = _selectedSlot;
		
		return equip_init_obj.ToJsonString();
	}
	
	/// <summary>
	/// Opens the sell-all dialog once the character level plus one reaches SALE_ALL_LEVEL. With
	/// that value at 10, level 9 gives 10, which is not below 10, so the dialog opens; level 8
	/// gives 9 and is refused.
	/// </summary>
	void SellAllBtnOnClick(GameObject sender)
	{
		int needlv = ValvaVio_Caches.sCharData.mLevel + 1;
		int sellLv = KGameData.sJsObjData_GameStaticValues["SALE_ALL_LEVEL"].toInt();
		if(needlv < sellLv)
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow("开启一键出售\n需要等级达到" + sellLv);
			return;
		}
		
		SellAllWindow.SetActive(true);
		UIEventListener.Get(SellAllWindow.transform.FindChild("CloseButton").gameObject).onClick = SellAllClose;
		UIEventListener.Get(SellAllWindow.transform.FindChild("GreenButton").gameObject).onClick = SellAll;
		UIEventListener.Get(SellAllWindow.transform.FindChild("BlueButton").gameObject).onClick = SellAll;
	}
	
	/// <summary>
	/// Both colour buttons share this handler and are told apart by name. GreenButton sends
	/// sell_rare 0, and any other sender sends sell_rare 1.
	/// </summary>
	void SellAll(GameObject sender)
	{
		if(sender.name == "GreenButton")
			_connectPanel.Connect(NetAction.GAME_SELL_ALL, new GetNetActionData(GNID_Sell_All_Low), NCDCallback_Sell_All, NCDCallback_Equip_Failed);
		else
			_connectPanel.Connect(NetAction.GAME_SELL_ALL, new GetNetActionData(GNID_Sell_All_High), NCDCallback_Sell_All, NCDCallback_Equip_Failed);
	}
	
	/// <summary>
	/// Applies a sell-all reply like a single sale, but gathers money, hero points and pet food
	/// into one message, one line each, and shows it only when something was gained.
	/// </summary>
	public void NCDCallback_Sell_All(JsonData jsonData)
	{
		Summer_Cache.inventoryData.mReloadFlag = true;
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		AttributeInit(Sky_Caches.heroCache.now_hero_at);
		
		_attributeEquipInfo.SetActive(false);
		
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		
		int getMoney = 0;
		if(jsonData.Contains("get_money"))
			getMoney = jsonData["get_money"].toInt();

		int getHeroPoint = 0;
		if(jsonData.Contains("get_hero_point"))
			getHeroPoint = jsonData["get_hero_point"].toInt();

		int getPetFood = 0;
		if(jsonData.Contains("get_pet_feed"))
			getPetFood = jsonData["get_pet_feed"].toInt();

		// Lines are joined with newlines only between parts. Money and pet food, with no hero
		// points, give two lines and no trailing newline.
		string showStr = string.Empty;

		if(getMoney > 0)
			showStr += KMulLanguage.sGetText("M_NOTICE_GOT_MONEY", new object[]{getMoney});
		
		if(getHeroPoint > 0)
		{
			if(showStr.Length > 0)
				showStr += "\n";

			showStr += KMulLanguage.sGetText("M_NOTICE_GOT_HEROPOINT", new object[]{getHeroPoint});
		}
		
		if(getPetFood > 0)
		{
			if(showStr.Length > 0)
				showStr += "\n";
			
			showStr += "获得饱食度:"+getPetFood;
		}
		
		if(showStr.Length > 0)
			_connectPanel.mSimpleMessageDialog.SimpleShow(showStr);

		if(jsonData.Contains("pet_feed"))
			Summer_Cache.petCache.foodExp = jsonData["pet_feed"].toInt();
		
		SellAllWindow.SetActive(false);
	}
	
	/// <summary>
	/// The two builders differ only in the sell_rare value, 0 here and 1 in GNID_Sell_All_High.
	/// </summary>
	public string GNID_Sell_All_Low()
	{
		JSONClass initObj = new JSONClass();
		initObj["sell_rare"].AsInt = 0;
		return initObj.ToJsonString();
	}

	public string GNID_Sell_All_High()
	{
		JSONClass initObj = new JSONClass();
		initObj["sell_rare"].AsInt = 1;
		return initObj.ToJsonString();
	}
	
	void SellAllClose(GameObject sender)
	{
		SellAllWindow.SetActive(false);
	}
	
	/// <summary>
	/// Sends the unload request. The reply is handled by NCDCallback_Unload, with no failure
	/// handler.
	/// </summary>
	void UnloadOnClick(GameObject sender)
	{
		_connectPanel.Connect(NetAction.GAME_UNLOAD, new GetNetActionData(GNID_Unload), NCDCallback_Unload);
	}

	/// <summary>
	/// Unload names the body slot that the selected bag item's type and kind map to for the viewed
	/// hero, not the selected item itself.
	/// </summary>
	public string GNID_Unload()
	{
		JSONClass chest_init_obj = new JSONClass();
		
		KGameDefine.EquipKindEN eqKind = Summer_Cache.inventoryData.inventoryList[_selectedSlot].kind;
		
		chest_init_obj["slot_at"].AsInt = CharInventoryData.ConvertEquipedSlotID(_selectedType, eqKind, now_hero_at);
		
		return chest_init_obj.ToJsonString();
	}
	
	/// <summary>
	/// Applies an unload locally instead of reloading the inventory. The worn item moves into the
	/// bag slot given by inven_sid, its slot_id is updated to that slot, and it leaves equipedList.
	/// The hero's stats are then updated from update_hero.
	/// </summary>
	public void NCDCallback_Unload(JsonData jsonData)
	{
		int last_hero_at = Sky_Caches.heroCache.now_hero_at;
		
		// The body slot is worked out again from the same selection used by GNID_Unload, so it
		// names the same slot the request did.
		KGameDefine.EquipKindEN eqKind = Summer_Cache.inventoryData.inventoryList[_selectedSlot].kind;
		int eqp_slog_id = CharInventoryData.ConvertEquipedSlotID(_selectedType, eqKind, now_hero_at);
		
		InventoryBase itemBase = Summer_Cache.inventoryData.GetSlotAt(eqp_slog_id);
		
		// After this line the same item object is held by the bag list, and it is then removed
		// from equipedList.
		int sid = jsonData["inven_sid"].toInt();
		Summer_Cache.inventoryData.inventoryList[sid] = itemBase;
		Summer_Cache.inventoryData.inventoryList[sid].slot_id = sid;
		
		Summer_Cache.inventoryData.equipedList.Remove(itemBase);
		
		Sky_Caches.heroCache.ChangeBattleData(jsonData["update_hero"]);
		
		Sky_Caches.heroCache.now_hero_at  = last_hero_at;

		AttributeInit(Sky_Caches.heroCache.now_hero_at);
		
		_attributeEquipInfo.SetActive(false);
	}
	
	/// <summary>
	/// Fills the attribute page for the hero at now_hero_at: name, lead mark, country, weapon kind,
	/// description, base and growth stats, derived stats and combo skills. With no hero, it shows
	/// the empty label instead. The labels are found by child name each time.
	/// </summary>
	public void getNowHeroInfo()
	{
		if(_info_hero_data == null)
			_info_hero_data = _attributePanel.transform.FindChild("Info").gameObject;
		if(_info_empty == null)
		{
			_info_empty = _attributePanel.transform.FindChild("Empty").gameObject;
			_info_empty.GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_EMPTY");
		}
		
	    SKHeroData cur_hero_info = Sky_Caches.heroCache.GetHeroData(now_hero_at);
		if(cur_hero_info != null)
		{
			_info_hero_data.SetActive(true);
			_info_empty.SetActive(false);
			
		    string hero_name = cur_hero_info.hero_name;
			_info_hero_data.transform.FindChild("Hero").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HERO")+":"+hero_name;
			if(cur_hero_info.is_lead)
				_info_hero_data.transform.FindChild("Hero").GetComponent<UILabel>().text += KGameDefine.RED_WORD + "(" + KMulLanguage.sGetText("S_LORD")+")";
			
		    // The country index from the hero table selects a name from KGameDefine.COUNTRY_NAME,
		    // and weapon_type selects one from EquipKindCN.
		    string hero_country = KGameDefine.COUNTRY_NAME[KGameData.sJSData_HeroData[cur_hero_info.hero_id]["country"].toInt()];
			string hero_weapon = KGameDefine.EquipKindCN[cur_hero_info.weapon_type];
			
		    _info_hero_data.transform.FindChild("CountryValue").GetComponent<UILabel>().text = hero_country;
			_info_hero_data.transform.FindChild("Weapon").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_WEAPON")+":"+hero_weapon;

			_info_hero_data.transform.FindChild("Desc").GetComponent<UILabel>().text = KGameData.sJSData_HeroData[cur_hero_info.hero_id]["desc_detail"].toString();
			
			// 标题 && 内容说明
			_info_hero_data.transform.FindChild("DescTitle").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_DESC_TITLE");
			_info_hero_data.transform.FindChild("AttrTitle").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_ATTR_TITLE");
			_info_hero_data.transform.FindChild("First").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_FIRST");
			_info_hero_data.transform.FindChild("FirstGrow").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_FIRST_GROW");
			_info_hero_data.transform.FindChild("TranslateFirst").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_TRANSLATE_FIRST");
			_info_hero_data.transform.FindChild("Second").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_SECOND");
			_info_hero_data.transform.FindChild("Second2").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ATTR_SECOND2");
			
			_info_hero_data.transform.FindChild("Country").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_COUNTRY");
			_info_hero_data.transform.FindChild("TeamSkill").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_INVEN_DATA_TEAM_SKILL");
			
			// init value shows
			int str = cur_hero_info.str;
			float grow_str = cur_hero_info.GetGrowStr();
			int att_max = cur_hero_info.att_max;
			int att_min = cur_hero_info.att_min;
			int agi = cur_hero_info.agi;
			float grow_agi = cur_hero_info.GetGrowAgi();
			int speed = cur_hero_info.speed;
			int sta = cur_hero_info.sta;
			float grow_sta = cur_hero_info.GetGrowSta();
			// Each value label holds one number per line, in the same order as its title label:
			// strength, agility and stamina here, and the same three growth rates next.
			_info_hero_data.transform.FindChild("FirstValue").GetComponent<UILabel>().text = str + "\n" + agi + "\n" + sta;
			_info_hero_data.transform.FindChild("FirstGrowValue").GetComponent<UILabel>().text = grow_str + "\n" + grow_agi + "\n" + grow_sta;
			_info_hero_data.transform.FindChild("TranslateFirstValue").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + att_min + "  -  " + att_max + "\n" + speed;
			
			// second value the same, 颜色不同
			int hp = cur_hero_info.hp;
			int sp = cur_hero_info.sp;
			int pierce = cur_hero_info.pierce;
			int hit = cur_hero_info.hit;
			int block = cur_hero_info.block;
			int brk = cur_hero_info.brk;
			int defence = cur_hero_info.defence;
			int evade = cur_hero_info.evade;
			int crit = cur_hero_info.crit;
			int tough = cur_hero_info.tough;
			// The two derived columns are hp, hit, break, pierce and crit, then sp, evade,
			// defence, block and tough, each prefixed by the yellow colour code.
			_info_hero_data.transform.FindChild("SecondValue").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + hp + "\n"
				+ hit + "\n" + brk + "\n" + pierce + "\n" + crit;
			_info_hero_data.transform.FindChild("SecondValue2").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_YELLOW + sp + "\n"
				+ evade + "\n" + defence + "\n" + block + "\n" + tough;
			
			// 组队技能
			StringBuilder str_comboSkill = new StringBuilder(string.Empty);
			// A hero with no combo skills in the table shows the S_INVEN_DATA_NULL text instead of
			// a list.
			int comboSkillLength = KGameData.sJSData_HeroData[cur_hero_info.hero_id]["combo_skill_id"].Count;
			
			if(comboSkillLength <= 0)
				str_comboSkill.Append(KMulLanguage.sGetText("S_INVEN_DATA_NULL") + "\n");
			
			for(int n = 0; n < comboSkillLength; n++)
			{
				int combo_skill_id = KGameData.sJSData_HeroData[cur_hero_info.hero_id]["combo_skill_id"][n].toInt();
				string skillName  = KMulLanguage.sGetHeroComboSkillName(combo_skill_id);
				int wordId = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["word_id"].toInt();
				int wordValue = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["word_value"].toInt();
				str_comboSkill.Append(KGameDefine.LABEL_COLOR_RARE_ORANGE + skillName + ":[-]" + KGameDefine.BLUE_WORD + CharInventoryData.GetWordStr(wordId, wordValue) + "[-]" + "\n");
				
				int comboHeroNum = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["heros"].Count;
				for(int i=0; i<comboHeroNum; i++)
				{
					int hid = KGameData.sJsData_HeroComboSkillData[combo_skill_id]["heros"][i].toInt();
					str_comboSkill.Append(KMulLanguage.sGetHeroName(hid));
					if(i != comboHeroNum-1)
						str_comboSkill.Append("+");
				}
				
				str_comboSkill.Append("\n");
				// Each skill is written as a name and effect line, then its heroes joined by "+",
				// with a blank line only between skills. Two skills give
				// "A:eff\nX+Y\n\nB:eff\nZ+W\n".
				if(n != comboSkillLength - 1)
					str_comboSkill.Append("\n");
			}
			_info_hero_data.transform.FindChild("TeamSkillValue").GetComponent<UILabel>().text = str_comboSkill.ToString();
		}
		else
		{
			//empty
			_info_hero_data.SetActive(false);
			_info_empty.SetActive(true);
		}
		
		// Scrolls the attribute page back to its top after its content changes.
		_attributePanel.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	/// <summary>
	/// The five battle-order buttons, found by name on the first InitHerosBtn call and reused after
	/// that.
	/// </summary>
	GameObject[] btns;
	/// <summary>
	/// Draws the five battle-order buttons. Buttons past the hero count are locked and show their
	/// unlock level. The others show the hero that mercinaryList assigns to them, with a lead mark
	/// where it applies, and accept clicks and drags. The button of the viewed hero is drawn white
	/// and the rest grey.
	/// </summary>
	public void InitHerosBtn()
	{
		if(btns == null)
		{
			GameObject Hero1 = _attributeWindow.transform.FindChild("Heros").FindChild("Hero1").gameObject;
			GameObject Hero2 = _attributeWindow.transform.FindChild("Heros").FindChild("Hero2").gameObject;
			GameObject Hero3 = _attributeWindow.transform.FindChild("Heros").FindChild("Hero3").gameObject;
			GameObject Hero4 = _attributeWindow.transform.FindChild("Heros").FindChild("Hero4").gameObject;
			GameObject Hero5 = _attributeWindow.transform.FindChild("Heros").FindChild("Hero5").gameObject;
			
			btns = new GameObject[]{Hero1, Hero2, Hero3, Hero4, Hero5};
		}
		
		int heroNum = Sky_Caches.heroCache.GetHeroNum();
		
		for (int i = 0; i < btns.Length; i++)
		{
			KIconTextureSprite icon = btns[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
			btns[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 0f;

			int newp = i;
			
			// A locked button shows its unlock level and answers clicks only with the level hint.
			if (i >= heroNum)
			{
				icon.Init(KGameDefine.InventoryType.NONE, 0);
				btns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0f;
				btns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 1f;
				btns[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 1f;
				// Unlock level is CHAR_MULSOUL_LV + (i-1) * CHAR_INCRE_NUM. With 20 and 10, the
				// third button (i = 2) shows LV30.
				int needLv = KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt() + (i-1) * KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt();
				btns[i].transform.FindChild("LimitWord").GetComponent<UILabel>().text = "LV" + needLv;
				UIEventListener.Get(btns[i]).onClick = HintChangeHeroOnClick;
			}
			else
			{
				// mercinaryList holds negated battle indices. A missing entry at position i is
				// filled with -i, so an empty list with two heroes becomes [0, -1] and buttons map
				// to indices 0 and 1.
				if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
					Summer_Cache.inventoryData.mercinaryList.Add(Summer_Cache.inventoryData.mercinaryList.Count * -1);
				
				btns[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 0f;
				btns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0f;
				btns[i].transform.FindChild("LimitWord").GetComponent<UILabel>().text = string.Empty;

				// Negating the entry gives the battle index shown on this button; newp is also
				// what the highlight test below compares.
				newp = (-1 * Summer_Cache.inventoryData.mercinaryList[i]);
				SKHeroData skh = Sky_Caches.heroCache.GetHeroData(newp);
				if(skh != null)
				{
					icon.Init(KGameDefine.InventoryType.HERO, skh.hero_id, 90, false);
					btns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0f;
					if(skh.is_lead)
						btns[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 1f;
				}
				else
				{
					icon.Init(KGameDefine.InventoryType.NONE, 0);
					btns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 1f;
				}
				UIEventListener.Get(btns[i]).onClick = ChangeHeroOnClick;
				UIEventListener.Get(btns[i]).onPress = MercenaryDragOnPress;
				UIEventListener.Get(btns[i]).onDrag = MercenaryOnDrag;
			}
			
			// The highlight compares the cached now_hero_at with this button's mapped index, so
			// after a reorder it follows the hero, not the button position.
			if(Sky_Caches.heroCache.now_hero_at == newp)
			{
				btns[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.white;
				btns[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
			}
			else
			{
				btns[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.gray;
				btns[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.gray;
			}
		}
		
	}
	
	/// <summary>
	/// The button name gives its position: "Hero3" is 2. Within the hero count, the view switches
	/// to the battle index mapped to that button. If that index is out of range, the button's own
	/// position is used instead.
	/// </summary>
	void ChangeHeroOnClick(GameObject sender)
	{
		int heroIndex = int.Parse(sender.name.Substring("Hero".Length)) - 1;
		if(heroIndex < Sky_Caches.heroCache.GetHeroNum())
		{
			int id = Summer_Cache.inventoryData.mercinaryList[heroIndex] * -1;
			// A clicked button at or past the hero count switches nothing, but the teach step
			// below is still offered.
			if(id < Sky_Caches.heroCache.GetHeroNum())
			{
				Sky_Caches.heroCache.now_hero_at = id;
				AttributeInit(id);
			}
			else
			{
				Sky_Caches.heroCache.now_hero_at = heroIndex;
				AttributeInit(heroIndex);				
			}
		}
		// 副手武将上阵成功
		Transform heroTran = _attributeWindow.transform.FindChild("Hero");
		string[] newbie_words = {"换上第二个武将之后，你还可以通过滑动武将标签来改变出战顺序"};
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SecondHeroClickAvator, 
															   newbie_words, heroTran.FindChild("Avator").gameObject);
	}
	
	/// <summary>
	/// Uses the same unlock formula as the locked button label. The message gets the 1-based button
	/// number and the level.
	/// </summary>
	void HintChangeHeroOnClick(GameObject sender)
	{
		int heroIndex = int.Parse(sender.name.Substring("Hero".Length)) - 1;
		int last_at = KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt() + (heroIndex-1) * KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt();
		_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_NOTICE_HERO_LEVEL_LIMIT", new object[]{heroIndex+1, last_at}));
	}

	/// <summary>
	/// The four forge handlers differ in page and slot. The plain ones pass the bag slot of the
	/// open popup, and the Equiped ones pass its matching body slot.
	/// </summary>
	void GotoEquipUpOnClick(GameObject sender)
	{
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_EQUIP_UP, _now_select_inven);
	}

	void GotoEquipedEquipUpOnClick(GameObject sender)
	{
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_EQUIP_UP, _now_equiped_inven);
	}
	
	void GotoHeroUpOnClick(GameObject sender)
	{
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_HERO_UP, _now_select_inven);
	}	
	
	void GotoEquipedHeroUpOnClick(GameObject sender)
	{
		_attributeManager.EnterForgeWindow(ForgeScript.SubType.FORGE_HERO_UP, _now_equiped_inven);
	}

	/// <summary>
	/// Moves the drag icon to the touch point in world space, then fixes its local z at -10 instead
	/// of keeping the depth from the projection.
	/// </summary>
	void MercenaryOnDrag(GameObject sender, Vector2 delta)
	{
		_cursorSprite.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		Vector3 curPos = _cursorSprite.transform.localPosition;
		curPos.z = -10;
		_cursorSprite.transform.localPosition = curPos;
	}
	
	/// <summary>
	/// A press picks up the hero of the pressed button as a half-transparent icon. A release swaps
	/// that button's list entry with the first other hero button the icon overlaps, then sends the
	/// new order to the server. The reply goes through NCDCallback_Get_Attribute, which reloads the
	/// inventory and switches to the attribute page.
	/// </summary>
	void MercenaryDragOnPress(GameObject sender, bool trigger)
	{
		int heroNum = Sky_Caches.heroCache.GetHeroNum();

		if(trigger)
		{
			// The pick-up is refused for locked buttons and for entries whose hero is missing or
			// has a negative hero_id.
			for(int i=0; i<btns.Length; i++)
			{
				int j = i;
				if(i >= heroNum)
					break;
				
				if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
					break;
				
				j = Summer_Cache.inventoryData.mercinaryList[i] * -1;
				SKHeroData skh = Sky_Caches.heroCache.GetHeroData(j);
				
				if(skh != null && sender == btns[i] && skh.hero_id >= 0)
				{
					_cursorSprite.SetActive(true);
					_cursorSprite.transform.position = sender.transform.position;
					_cursorSprite.GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, Sky_Caches.heroCache.GetHeroData(j).hero_id);
					_cursorSprite.GetComponent<UISprite>().alpha = 0.5f;
					_cursorIndex = i;
					break;
				}
			}
		}
		else
		{
			// Overlap is tested between the icon's collider bounds and each button's. The loop
			// stops at the first locked button it overlaps.
			bool refresh = false;
			Bounds cb = _cursorSprite.GetComponent<BoxCollider>().bounds;
			for(int i=0; i<btns.Length; i++)
			{
				if(cb.Intersects(btns[i].GetComponent<BoxCollider>().bounds))
				{
					int j = i;
					if(i >= heroNum)
						break;
					
					if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
						break;
					
					j = Summer_Cache.inventoryData.mercinaryList[i] * -1;
					SKHeroData skh = Sky_Caches.heroCache.GetHeroData(j);
					
					// The pressed button is skipped, so a drop that overlaps both it and a
					// neighbour swaps with the neighbour. Swapping list entries moves heroes
					// between buttons without changing battle indices.
					if(skh != null && sender != btns[i] && Sky_Caches.heroCache.GetHeroData(j).hero_id >= 0)
					{
						int tempHeroId = Summer_Cache.inventoryData.mercinaryList[i];
						Summer_Cache.inventoryData.mercinaryList[i] = Summer_Cache.inventoryData.mercinaryList[_cursorIndex];
						Summer_Cache.inventoryData.mercinaryList[_cursorIndex] = tempHeroId;
						refresh = true;
						break;
					}
				}
			}
			
			// Only an actual swap sends the new order; the icon is hidden on every release.
			if(refresh)
			{
				_connectPanel.Connect(NetAction.GAME_MERCENARY_SET, new GetNetActionData(GNID_Set), NCDCallback_Get_Attribute);
			}
			
			_cursorSprite.SetActive(false);
		}
	}

	/// <summary>
	/// Builds {"update_mercenary": [...]} with one object per list entry. "id" is the stored entry,
	/// and "slot_id" is (entry - 1) * 10 when that entry's hero exists with a non-negative hero_id,
	/// else -1. Entry 0 gives -10 and entry -2 gives -30.
	/// </summary>
	public string GNID_Set()
	{
		JSONClass initObj = new JSONClass();
		JSONArray mercArr = new JSONArray();
		for(int i=0; i<Summer_Cache.inventoryData.mercinaryList.Count; i++)
		{
			JSONClass j = new JSONClass();
			int n = Summer_Cache.inventoryData.mercinaryList[i] * -1;
			SKHeroData skh = Sky_Caches.heroCache.GetHeroData(n);
			// Uses the same validity test as the drag handlers: the hero must exist and have a
			// hero_id of 0 or more.
			if(skh != null && skh.hero_id >= 0)
			{
				j["id"].AsLong = Summer_Cache.inventoryData.mercinaryList[i];
				j["slot_id"].AsInt = (Summer_Cache.inventoryData.mercinaryList[i]-1)*10;
			}
			else
			{
				j["id"].AsLong = Summer_Cache.inventoryData.mercinaryList[i];
				j["slot_id"].AsInt = -1;
			}
			mercArr.Add(j);
		}
		
		initObj["update_mercenary"] = mercArr;
		return initObj.ToJsonString();
	}
	
	/// <summary>
	/// Opens the team-skill window. Each list entry becomes a slot with the same (entry - 1) * 10
	/// formula as GNID_Set, and the id of the item in that slot goes into the set passed to
	/// MercenaryScript.GetTeamSkill.
	/// </summary>
	public void TeamSkillInit()
	{
		teamSkillWindow.SetActive(true);
		UIEventListener.Get(teamSkillWindow.transform.FindChild("CloseButton").gameObject).onClick = TeamSkillClose;
		
		int[] set = new int[Summer_Cache.inventoryData.mercinaryList.Count];
		for(int i=0; i<set.Length; i++)
		{
			// An empty slot contributes -1, so the set always has one element per list entry.
			int slot_at = (Summer_Cache.inventoryData.mercinaryList[i]-1)*10;
			InventoryBase ib = Summer_Cache.inventoryData.GetSlotAt(slot_at);
			if(ib == null)
				set[i] = -1;
			else
				set[i] = ib.id;
		}
		
		teamSkillWindow.transform.FindChild("TeamSkillView").FindChild("InfoLabel").GetComponent<UILabel>().text = MercenaryScript.GetTeamSkill(set);
		teamSkillWindow.transform.FindChild("TeamSkillView").GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	void TeamSkillClose(GameObject sender)
	{
		teamSkillWindow.SetActive(false);
	}
}
