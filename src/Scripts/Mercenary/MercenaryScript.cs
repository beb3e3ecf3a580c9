/*
 * Runs a window where the player fills up to five mercenary slots by dragging heroes, then saves
 * the layout to the server. EnterMercenary sends a request whose body comes from GNID_Get, and
 * NCDCallback_Mercenary_get reloads caches and builds _mercenaryArray from the reply.
 * InitMercenary must run after that, because RepaintMercenary reads _mercenaryArray. It finds the
 * UI children, takes the filtered hero inventory and paints the slot row and the paged lower grid.
 * A press picks a source cell, MercenaryOnDrag moves a ghost icon, and a release swaps slots or
 * moves an inventory hero into a slot. Closing after a change sends GAME_MERCENARY_SET built by
 * GNID_Set; static helpers work out team combo skills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using LitJson;
/// <summary>
/// Data for one mercenary slot. A uid above zero is another player's unit shown by nick name, while
/// a uid of zero or below is one of the player's own heroes, found through an inventory slot.
/// </summary>
public class MercenaryInfo
{
    public int slot;
    /// <summary>
    /// For own heroes this is (lead index + 1) * -10, so uid 0 gives -10 and uid -2 gives -30.
    /// Entries with a uid above zero hold -1, and a drop from the inventory overwrites it with that
    /// hero's slot_id.
    /// </summary>
    public int inven_slot_num;
    /// <summary>
    /// Compared as uid * -1 against heroCache.lead_id to find the lead hero. For example, uid -2
    /// matches lead_id 2.
    /// </summary>
    public long uid;
    public string nick_name;
    /// <summary>
    /// For another player's unit this is shown 1-based as "Lv" + (level + 1). For own heroes it is
    /// taken from the inventory slot and shown as a "+level" suffix.
    /// </summary>
    public int level;
    /// <summary>
    /// A value of -1 marks an empty slot. Such a slot shows the Unknown sprite, cannot start a drag
    /// and is left out of team skill counting.
    /// </summary>
    public int hero_id;

    public MercenaryInfo()
    {

    }
}
public class MercenaryScript : ModuleWindowBase {

    /// <summary>
    /// Records where the current drag started. DOWN is a cell in the lower grid (_friendsGrids), UP
    /// is a mercenary slot, and NONE means no drag, which makes MercenaryOnDrag ignore movement.
    /// </summary>
    public enum CursorType
    {
        CURSOR_TYPE_NONE = 0,
        CURSOR_TYPE_DOWN = 1,
        CURSOR_TYPE_UP = 2,
    }

    /// <summary>
    /// Only TYPE_MINE has handling here. Nothing in this class assigns _now_type, so it stays at
    /// its default, TYPE_MINE.
    /// </summary>
    public enum GridType
    {
        TYPE_MINE = 0,
        TYPE_FRIENDS = 1,
    }

    /// <summary>
    /// NGUI colour tags used by GetTeamSkill: white for heroes present in the team, gray for
    /// missing members of a combo.
    /// </summary>
    public static string WHITE_COLOUR = "[ffffff]";
    public static string GRAY_COLOUR = "[aaaaaa]";

    private static bool _windowInitFlag;

    /// <summary>
    /// Replaced by the friend data parsed in NCDCallback_Mercenary_get. InitMercenary creates an
    /// empty list only when it is still null.
    /// </summary>
    private List<FriendSimpleInfo> _friendsList;

    //For UI
    public GameObject _mercenaryWindow;
    /// <summary>
    /// The eight lower cells "Hero1".."Hero8". In TYPE_MINE they show one page of the player's own
    /// filtered hero inventory.
    /// </summary>
    GameObject[] _friendsGrids;
    /// <summary>
    /// The five slot cells "Mercenary1".."Mercenary5". Only the first _mercenaryArray.Length of
    /// them are usable, and the rest are painted as locked.
    /// </summary>
    GameObject[] _mercenaryGrids;
    GameObject _mineLabel;
    GameObject _friendLabel;
    /// <summary>
    /// The ghost icon for a drag. On release, its BoxCollider bounds are tested against the slot
    /// colliders to find the drop target.
    /// </summary>
    private GameObject _cursorSprite;
    private CursorType _cursorType;
    /// <summary>
    /// Index of the pressed cell within its grid, so for a DOWN drag it is relative to the current
    /// page. It is -1 when no drag is active.
    /// </summary>
    private int _cursorIndex = -1;

    /// <summary>
    /// Sized from the server's mercenary_data count, in slot order. Drags reorder or edit it in
    /// place, and GNID_Set sends it back in that order.
    /// </summary>
    private MercenaryInfo[] _mercenaryArray;

    public const int MERCENARY_GRIDS_NUM = 5;
    public const int FRIEND_GRIDS_NUM = 8;

    private GridType _now_type;
    private int friend_page;
    /// <summary>
    /// Set after any successful drop. It decides whether closing saves to the server or just
    /// closes.
    /// </summary>
    bool _needUpdate;

    /// <summary>
    /// The player's HERO inventory entries of kind HEAVY, cast to InventoryBase when read. Drops
    /// edit this list directly, either by swapping an entry's data or by removing it, so the page
    /// count can change.
    /// </summary>
    private ArrayList _filteredInven;
    /// <summary>
    /// Zero-based page of the lower grid, shown to the user as _now_page + 1.
    /// </summary>
    private int _now_page = 0;

    /// <summary>
    /// Must run after _mercenaryArray is filled. It resets the page to 0 and clears _needUpdate, so
    /// reopening the window saves nothing until something changes. The slot grids are found before
    /// RepaintMercenary and the lower grids before RepaintOption, because each repaint reads its
    /// own array.
    /// </summary>
    public void InitMercenary()
    {
        _cursorSprite = _mercenaryWindow.transform.FindChild("CursorSprite").gameObject;
        _mercenaryWindow.transform.FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_MERCEN");
        _cursorSprite.SetActive(false);

        if (_friendsList == null)
        {
            _friendsList = new List<FriendSimpleInfo>();
        }

        _now_page = 0;

        // Fetched once per opening. Later drops change this list rather than fetching it again.
        _filteredInven = Summer_Cache.inventoryData.GetFilteredInventory(KGameDefine.InventoryType.HERO, KGameDefine.EquipKindEN.HEAVY);

        _mercenaryWindow.SetActive(true);

        _needUpdate = false;
        // The close handler decides between saving and simply closing, based on _needUpdate.
        UIEventListener.Get(_mercenaryWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = MercenaryCloseBtnOnClick;

        _mercenaryGrids = new GameObject[MERCENARY_GRIDS_NUM];
        _friendsGrids = new GameObject[FRIEND_GRIDS_NUM];

        // Icon components are kept across openings and only looked up for entries that are still
        // null.
        if (mercenaryHeroIconArray == null)
        {
            mercenaryHeroIconArray = new KIconTextureSprite[MERCENARY_GRIDS_NUM];
        }

        for (int i = 0; i < _mercenaryGrids.Length; i++)
        {
            _mercenaryGrids[i] = _mercenaryWindow.transform.FindChild("MercenaryLayout").FindChild("MercenaryGrids").FindChild("Mercenary" + (i + 1)).gameObject;
            if (mercenaryHeroIconArray[i] == null)
            {

                mercenaryHeroIconArray[i] = _mercenaryGrids[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
            }
        }

        RepaintMercenary();
        for (int i = 0; i < _friendsGrids.Length; i++)
        {
            _friendsGrids[i] = _mercenaryWindow.transform.FindChild("MercenaryLayout").FindChild("FriendGrid").FindChild("Hero" + (i + 1)).gameObject;
        }

        RepaintOption();
        GameObject next = _mercenaryWindow.transform.FindChild("MercenaryLayout").FindChild("Page").FindChild("Next").gameObject;
        GameObject prev = _mercenaryWindow.transform.FindChild("MercenaryLayout").FindChild("Page").FindChild("Prev").gameObject;
        UIEventListener.Get(next).onClick = NextBtnOnClick;
        UIEventListener.Get(prev).onClick = PrevBtnOnClick;
    }
    /// <summary>
    /// Page count is a ceiling division. For 17 heroes and 8 cells, (17 + 7) / 8 = 3 pages, so
    /// _now_page can reach 2. With no heroes max_page is 0 and the button does nothing.
    /// </summary>
    void NextBtnOnClick(GameObject sender)
    {
        int max_page = (_filteredInven.Count + _friendsGrids.Length - 1) / _friendsGrids.Length;

        if(max_page > _now_page + 1)
        {
            _now_page ++;
            RepaintOption();
        }
    }
    void PrevBtnOnClick(GameObject sender)
    {
        // Stops at the first page.
        if (_now_page > 0)
        {
            _now_page--;
            RepaintOption();
        }
    }
    /// <summary>
    /// One icon component per mercenary slot, index-matched to _mercenaryGrids.
    /// </summary>
    KIconTextureSprite[] mercenaryHeroIconArray;
    /// <summary>
    /// Paints each slot cell in one of three states: filled (hero_id &gt;= 0), locked (index beyond
    /// _mercenaryArray), or empty. It also collects the hero ids into mercenary_list for the team
    /// skill text, writing -1 for empty slots so GetTeamSkill skips them.
    /// </summary>
    void RepaintMercenary()
    {
        int[] mercenary_list = new int[_mercenaryArray.Length];
         
        for (int i = 0; i < _mercenaryGrids.Length; i++)
        {
            // The Lord marker is hidden first and shown again only on the lead hero's slot.
            _mercenaryGrids[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 0f;
            if (i < _mercenaryArray.Length && _mercenaryArray[i].hero_id >= 0)
            {
                _mercenaryGrids[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
                _mercenaryGrids[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
                _mercenaryGrids[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.white;

                // Another player's unit: the label shows the nick name and a 1-based level, so
                // level 4 shows as "Lv5".
                if (_mercenaryArray[i].uid > 0)
                {
                    mercenary_list[i] = _mercenaryArray[i].hero_id;

                    mercenaryHeroIconArray[i].Init(KGameDefine.InventoryType.HERO, _mercenaryArray[i].hero_id, 110);
                    _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text = _mercenaryArray[i].nick_name + "\nLv" + (_mercenaryArray[i].level + 1);
                    UIEventListener.Get(_mercenaryGrids[i]).onPress = MercenaryDragOnPress;
                    UIEventListener.Get(_mercenaryGrids[i]).onDrag = MercenaryOnDrag;
                }
                else
                {
                    mercenary_list[i] = _mercenaryArray[i].hero_id;
                    string heroName = KMulLanguage.sGetHeroName(_mercenaryArray[i].hero_id);

                    if (i < _mercenaryArray.Length && _mercenaryArray[i].hero_id >= 0)
                    {
                        mercenaryHeroIconArray[i].Init(KGameDefine.InventoryType.HERO, _mercenaryArray[i].hero_id, 110);

                        // An own hero whose uid * -1 equals heroCache.lead_id gets the Lord
                        // sprite. Apart from that, its label is built the same way as the branch
                        // below.
                        if (_mercenaryArray[i].uid * -1 == Sky_Caches.heroCache.lead_id)
                        {
                            _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text = heroName;
                            _mercenaryGrids[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 1;
                            // A level of 0 shows the bare name. Level 3 shows "Name+3".
                            if (_mercenaryArray[i].level > 0)
                            {
                                _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text += "+" + _mercenaryArray[i].level;
                            }
                        }
                        else
                        {
                            _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text = heroName;
                            if (_mercenaryArray[i].level > 0)
                            {
                                _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text += "+" + _mercenaryArray[i].level;
                            }
                        }
                        UIEventListener.Get(_mercenaryGrids[i]).onPress = MercenaryDragOnPress;
                        UIEventListener.Get(_mercenaryGrids[i]).onDrag = MercenaryOnDrag;
                    }
                }

            }
            else if (i >= _mercenaryArray.Length)//Locks
            {
                // Cells beyond the unlocked count show Lock, a gray background and an empty label.
                _mercenaryGrids[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 1;
                _mercenaryGrids[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
                _mercenaryGrids[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.gray;
                _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                if (i < _mercenaryArray.Length)
                {
                    mercenary_list[i] = -1;
                }
                _mercenaryGrids[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
                _mercenaryGrids[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 1;
                _mercenaryGrids[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.white;
                _mercenaryGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>().text = string.Empty;

                // The icon is cleared. A press listener left from an earlier paint can still fire,
                // but MercenaryDragOnPress ignores slots whose hero_id is below zero.
                mercenaryHeroIconArray[i].Init(KGameDefine.InventoryType.NONE, 0);
            }

            // The label is rewritten on every pass of the loop. The last pass sees mercenary_list
            // fully filled, so the final text covers the whole team.
            UILabel team = _mercenaryWindow.transform.FindChild("MercenaryLayout").FindChild("TeamSkill").FindChild("TeamSkillView").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>() as UILabel;
            team.text = GetTeamSkill(mercenary_list);
        }
    }
    /// <summary>
    /// Fills the eight lower cells from the current page, using list index now_idx = _now_page * 8
    /// + i. For example, page 1, cell 3 reads entry 11. Cells past the end of the list are cleared
    /// and their name background hidden; the page label is updated in either case.
    /// </summary>
    void RepaintOption()
    {
        if (_now_type == GridType.TYPE_MINE)
        {
            for (int i = 0; i < _friendsGrids.Length; i++)
            {
                KIconTextureSprite hero_icon = _friendsGrids[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>() as KIconTextureSprite;
                UILabel name = _friendsGrids[i].transform.FindChild("MercenaryInfo").GetComponent<UILabel>() as UILabel;
                UILabel level = _friendsGrids[i].transform.FindChild("LevelInfo").GetComponent<UILabel>() as UILabel;
                UISprite bg = _friendsGrids[i].transform.FindChild("BG_name").GetComponent<UISprite>() as UISprite;

                // The same page-to-index mapping is used by MercenaryDragOnPress, so both must
                // stay in step.
                int now_idx = _now_page * _friendsGrids.Length + i;

                if (now_idx < _filteredInven.Count)
                {
                      InventoryBase hero_data  = ((InventoryBase)_filteredInven[now_idx]);

                    hero_icon.Init(KGameDefine.InventoryType.HERO, hero_data.id, 110);
                    name.text = KMulLanguage.sGetHeroName(hero_data.id);
                    
                    if (hero_data.level > 0)
                    {
                        level.text = "+" + hero_data.level;
                    }
                    else
                    {
                        level.text = string.Empty;
                    }

                    // Only cells holding a hero get drag listeners bound.
                    UIEventListener.Get(_friendsGrids[i]).onPress = MercenaryDragOnPress;
                    UIEventListener.Get(_friendsGrids[i]).onDrag = MercenaryOnDrag;

                    bg.alpha = 1;
                }
                else
                {
                    hero_icon.Init(KGameDefine.InventoryType.NONE, 0);
                    name.text = string.Empty;
                    level.text = string.Empty;

                    bg.alpha = 0;
                }
            }
        }
        // Page info
        int max_page = (_filteredInven.Count + _friendsGrids.Length - 1) / _friendsGrids.Length;

        // With an empty list the ceiling division gives 0, so the label is forced to show "1/1"
        // rather than "1/0".
        if(max_page <= 0)
        {
            max_page = 1;
        }
        {
            UILabel now_page_obj = _mercenaryWindow.transform.FindChild("MercenaryLayout").FindChild("Page").FindChild("Word").GetComponent<UILabel>() as UILabel;
            now_page_obj.text = (_now_page + 1) + "/" + max_page;
        }
    }
    public static int sGetMercenaryNum()
    {
        // Read straight from heroCache; this window does not call it.
        return Sky_Caches.heroCache.GetHeroNum();
    }
	/// <summary>
	/// Starts the load. GNID_Get supplies the request body and NCDCallback_Mercenary_get handles
	/// the reply.
	/// </summary>
	public void EnterMercenary()
    {
        this._connectPanel.Connect(NetAction.GAME_MERCENARY_GET, this.GNID_Get, this.NCDCallback_Mercenary_get);
	}

    /// <summary>
    /// Asks the server to include battle data only when heroCache is flagged for reload. need_inven
    /// is always sent, as 1 or 0, following the inventory reload flag.
    /// </summary>
    public string GNID_Get()
    {
        JSONClass sendData = new JSONClass();
        if(Sky_Caches.heroCache.mReloadFlag)
        {
            sendData["update_battle"].AsInt = 1;
        }
        if (Summer_Cache.inventoryData.mReloadFlag)
        {
            sendData["need_inven"].AsInt = 1;
        }
        else
        {
            sendData["need_inven"].AsInt = 0;
        }

        return sendData.ToJsonString();
    }
    /// <summary>
    /// Do some init job in this step.
    /// </summary>
    public void NCDCallback_Mercenary_get(LitJson.JsonData jsonData)
    {
        // The inventory is re-initialised before mercenary_data is parsed below. This order is
        // required because own-hero entries resolve their hero through GetSlotAt.
        this._friendsList = KFriendPanel.sLoadFriendDataByJson(jsonData);

        if (jsonData.Contains("battle_list"))
        {
            Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
        }

        if (Summer_Cache.inventoryData.mReloadFlag)
        {
            Summer_Cache.inventoryData.IniteInventoryData(jsonData);
        }
            

        if (jsonData.Contains("mercenary_data"))
        {
            // Replaced wholesale on each load. Its length decides how many slots are unlocked in
            // RepaintMercenary.
            _mercenaryArray = new MercenaryInfo[jsonData["mercenary_data"].Count];
            for (int i = 0; i < jsonData["mercenary_data"].Count; i++)
            {
                MercenaryInfo info = new MercenaryInfo();
                info.slot = jsonData["mercenary_data"][i]["slot"].toInt();
                info.uid = jsonData["mercenary_data"][i]["uid"].toLong();
                info.nick_name = jsonData["mercenary_data"][i]["nick_name"].toString();
                info.level = jsonData["mercenary_data"][i]["level"].toInt(); ;


                // A uid of zero or below is an own hero. The lead index is -uid, and the inventory
                // slot is (index + 1) * -10, so uid 0 gives -10 and uid -1 gives -20. If that slot
                // is empty the entry becomes an empty slot (hero_id -1); otherwise the hero id and
                // level come from the inventory.
                if (info.uid <= 0)
                {
                    int lead_idx = (int)info.uid * -1;
                    info.inven_slot_num = (lead_idx + 1)* -10;

                    InventoryBase inven_slot = Summer_Cache.inventoryData.GetSlotAt(info.inven_slot_num); 

                    if (inven_slot != null)
                    {
                        info.hero_id = inven_slot.id;
                        info.level = inven_slot.level;
                    }
                    else
                    {
                        info.hero_id = -1;
                    }
                }
                else
                {
                    // Another player's unit: the hero id comes from the server and there is no
                    // inventory slot.
                    info.hero_id = jsonData["mercenary_data"][i]["hero_id"].toInt();
                    info.inven_slot_num = -1;
                }

                _mercenaryArray[i] = info;
            }
        }

        _attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_MERCENARY);
    }

    /// <summary>
    /// After changes, it sends GAME_MERCENARY_SET and flags both caches for reload, so the next
    /// EnterMercenary asks for fresh inventory and battle data. The window then closes in
    /// NCDCallback_Mercenary_set. Without changes it closes at once.
    /// </summary>
    void MercenaryCloseBtnOnClick(GameObject sender)
    {
       	if (_needUpdate)
        {
            _connectPanel.Connect(NetAction.GAME_MERCENARY_SET, this.GNID_Set, this.NCDCallback_Mercenary_set);
            Summer_Cache.inventoryData.mReloadFlag = true;
            Sky_Caches.heroCache.mReloadFlag = true;
        }
        else
        {
            _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
        }
    }
    /// <summary>
    /// Builds one element per slot in the current array order, after any drag reordering. Each
    /// element has id = uid and slot_id = the inventory slot, or -1 when the slot is empty.
    /// </summary>
    public string GNID_Set()
    {
        JSONClass sendData = new JSONClass();

        JSONArray mercenaryList = new JSONArray();

        for (int i = 0; i < _mercenaryArray.Length; i++)
        {
            JSONClass element = new JSONClass();
            if (_mercenaryArray[i].hero_id >= 0)
            {
                element["id"].AsLong = _mercenaryArray[i].uid;
                element["slot_id"].AsInt = _mercenaryArray[i].inven_slot_num;
            }
            else
            {
                element["id"].AsLong = _mercenaryArray[i].uid;
                element["slot_id"].AsInt = -1;
            }

            mercenaryList.Add(element);
        }

        sendData["update_mercenary"] = mercenaryList;

        return sendData.ToJsonString();
    }
    /// <summary>
    /// After saving, a filled slot whose uid * -1 equals lead_id and whose inven_slot_num differs
    /// from the computed lead_idx updates sCharData.mHeroID and re-initialises the character info
    /// panel. The window status is then set to WINDOW_NONE.
    /// </summary>
    public void NCDCallback_Mercenary_set(LitJson.JsonData jsonData)
    {
        for (int i = 0; i < _mercenaryArray.Length; i++)
        {
            int lead_idx = ((int)_mercenaryArray[i].uid - 1) * -10;
            if (_mercenaryArray[i].hero_id >= 0 && _mercenaryArray[i].uid * -1 == Sky_Caches.heroCache.lead_id 
                && _mercenaryArray[i].inven_slot_num != lead_idx)
            {
                ValvaVio_Caches.sCharData.mHeroID = _mercenaryArray[i].hero_id;
                _charInfoPanelManager.InitByCharData();
            }
        }

        _attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_NONE);
    }

    /// <summary>
    /// On press (trigger true), it picks the source cell and shows the ghost icon at half alpha,
    /// checking lower-grid cells on the current page before mercenary slots. On release, the first
    /// unlocked slot whose collider overlaps the ghost is the target. An UP drag swaps two slots; a
    /// DOWN drag places an inventory hero. Any change repaints both grids and sets _needUpdate, and
    /// the drag state is reset on every release.
    /// </summary>
    void MercenaryDragOnPress(GameObject sender, bool trigger)
    {
        if (trigger)
        {
            bool click_friend = false;
            if (_now_type == GridType.TYPE_MINE)
            {
                for (int i = 0; i < _friendsGrids.Length; i++)
                {
                    int now_idx = _now_page * _friendsGrids.Length + i;

                    // Cells past the end of the list are empty, and so are all later ones, so the
                    // scan stops here.
                    if (now_idx >= _filteredInven.Count)
                        break;

                    if (sender == _friendsGrids[i])
                    {
                        InventoryBase hero_data = ((InventoryBase)_filteredInven[now_idx]);

                        _cursorSprite.SetActive(true);
                        _cursorSprite.transform.position = sender.transform.position;
                        // Only the hero id is needed to draw the ghost icon.
                        int hero_id = hero_data.id; // just show the picked unit's image, no need to get uid.
                        _cursorSprite.GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, hero_id);
                        _cursorSprite.GetComponent<UISprite>().alpha = 0.5f;
                        click_friend = true;

                        _cursorIndex = i;
                        _cursorType = CursorType.CURSOR_TYPE_DOWN;
                        break;
                    }
                }
            }
            // Mercenary slots are checked only when no lower-grid cell matched the sender.
            if (!click_friend)
            {
                for (int i = 0; i < _mercenaryGrids.Length; i++)
                {
                    // Locked slots cannot start a drag.
                    if (i >= _mercenaryArray.Length)
                        break;

                    if (sender == _mercenaryGrids[i] && _mercenaryArray[i].hero_id >= 0)
                    {
                        _cursorSprite.SetActive(true);
                        _cursorSprite.transform.position = sender.transform.position;
                        _cursorSprite.GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, _mercenaryArray[i].hero_id);
                        _cursorSprite.GetComponent<UISprite>().alpha = 0.5f;

                        _cursorIndex = i;
                        _cursorType = CursorType.CURSOR_TYPE_UP;
                        break;
                    }
                }
            }
        }
        else
        {
            bool dirty = false;
            Bounds cursor_bounds = _cursorSprite.GetComponent<BoxCollider>().bounds;
            // Only unlocked slots can be drop targets. The loop ends at the first overlapping
            // slot, whether or not anything changed.
            for (int i = 0; i < _mercenaryArray.Length; i++)
            {
                if (cursor_bounds.Intersects(_mercenaryGrids[i].GetComponent<BoxCollider>().bounds))
                {
                    if (_cursorType == CursorType.CURSOR_TYPE_UP)
                    {
                        // Dropping a slot back onto itself changes nothing.
                        if (_cursorIndex != i && i < _mercenaryArray.Length)
                        {
                            MercenaryInfo temp = _mercenaryArray[i];
                            _mercenaryArray[i] = _mercenaryArray[_cursorIndex];
                            _mercenaryArray[_cursorIndex] = temp;
                            dirty = true;
                        }
                    }
                    else if (_cursorType == CursorType.CURSOR_TYPE_DOWN && _now_type == GridType.TYPE_MINE)
                    {
                        if (i >= _mercenaryArray.Length)
                            break;

                        // _cursorIndex is relative to the page, so it is mapped back to the list
                        // index in the same way RepaintOption does.
                        int now_idx = _now_page * _friendsGrids.Length + _cursorIndex;
                        InventoryBase hero_data = ((InventoryBase)_filteredInven[now_idx]);

                        int hero_id = hero_data.id;

                        // A hero id already sitting in a different slot is refused with a message.
                        // The target slot itself is excluded from the check, so its occupant does
                        // not count as a duplicate.
                        if (CheckSameHero(hero_data.id, i))
                        {
                            _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_SAME_HERO"));
                            break;
                        }

                        // Occupied target: the slot takes the inventory hero, and the slot's
                        // former hero id, inventory slot and level are written into that inventory
                        // entry. The old hero therefore reappears at the same place in the lower
                        // grid.
                        if (_mercenaryArray[i].hero_id >= 0)
                        {
                            int before_hero_id = _mercenaryArray[i].hero_id;
                            int before_inven_slot_num = _mercenaryArray[i].inven_slot_num;
                            int before_level = _mercenaryArray[i].level;
                            _mercenaryArray[i].hero_id = hero_id;
                            _mercenaryArray[i].inven_slot_num = hero_data.slot_id;
                            _mercenaryArray[i].level = hero_data.level;

                            hero_data.id = before_hero_id;
                            hero_data.slot_id = before_inven_slot_num;
                            hero_data.level = before_level;
                            _filteredInven[now_idx] = hero_data;
                        }
                        else
                        {
                            // Empty target: the hero leaves the list, so later entries move up one
                            // position and the page count may drop.
                            _mercenaryArray[i].hero_id = hero_id;
                            _mercenaryArray[i].inven_slot_num = hero_data.slot_id;
                            _mercenaryArray[i].level = hero_data.level;

                            _filteredInven.Remove(hero_data);
                        }


                        dirty = true;
                    }
                    break;
                }
            }
            if (dirty)
            {
                RepaintOption();
                RepaintMercenary();

                _needUpdate = true;
            }
            // Reset on every release so that the next press starts from a clean state.
            _cursorIndex = -1;
            _cursorSprite.SetActive(false);
            _cursorType = CursorType.CURSOR_TYPE_NONE;
        }
    }
    /// <summary>
    /// Returns true when any slot other than mercen_at holds hero_id. For example, with slots [5,
    /// -1, 7], dropping hero 7 at index 2 returns false, but dropping it at index 0 returns true.
    /// </summary>
    bool CheckSameHero(int hero_id, int mercen_at)
    {
        for(int i = 0; i < _mercenaryArray.Length; i ++)
        {
            if(_mercenaryArray[i].hero_id == hero_id && mercen_at != i)
            {
                return true;
            }
        }
        return false;
    }
    //For safety
    void CheckSlot()
    {
        for (int i = 0; i < _mercenaryArray.Length; i++)
        {
            for (int j = i + 1; j < _mercenaryArray.Length; j++)
            {
                if (_mercenaryArray[i] != null && _mercenaryArray[j] != null &&
                    _mercenaryArray[i].uid == _mercenaryArray[j].uid)
                {
                    _mercenaryArray[i] = null;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Moves the ghost icon to the current touch point, converted to world space through the UI
    /// camera. Local z is then set to -10 after each move.
    /// </summary>
    void MercenaryOnDrag(GameObject sender, Vector2 delta)
    {
        if (_cursorType != CursorType.CURSOR_TYPE_NONE)
        {
            _cursorSprite.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            Vector3 tempPos = _cursorSprite.transform.localPosition;
            tempPos.z = -10f;
            _cursorSprite.transform.localPosition = tempPos;
        }
    }

    /// <summary>
    /// Builds the team skill label text. Hero ids are de-duplicated and negatives dropped, then
    /// each combo skill counts how many team heroes list it. A combo is active when its count
    /// reaches the size of its "heros" array, and active combos go under S_MERC_TEAM_SKILL with all
    /// member names white. Partly met combos go under S_MERC_TEAM_SKILL2 with present heroes white
    /// and missing ones gray. If no hero has any combo, it returns an empty string.
    /// </summary>
    public static string GetTeamSkill(int[] hero_id_arr)
    {
        StringBuilder nameSb = new StringBuilder(string.Empty);
        StringBuilder gray_NameSb = new StringBuilder(string.Empty);

        List<int> hero_list = new List<int>();
        for (int i = 0; i < hero_id_arr.Length; i ++)
        {
            if (hero_id_arr[i] >= 0 && !hero_list.Contains(hero_id_arr[i]))
            {
                hero_list.Add(hero_id_arr[i]);
            }
        }

        // Indexed by combo skill id, so every id in a hero's combo_skill_id must be below the
        // combo table's Count.
        int[] combo_skill_array = new int[KGameData.sJsData_HeroComboSkillData.Count];
        for (int i = 0; i < hero_list.Count; i ++)
        {
            JsonData currSkillTable = KGameData.sJSData_HeroData[hero_list[i]]["combo_skill_id"];
            for (int j = 0; j < currSkillTable.Count; j ++)
            {
                combo_skill_array[currSkillTable[j].toInt()]++;
            }
        }

        for (int i = 0; i < combo_skill_array.Length; i++)
        {
            if (combo_skill_array[i] > 0)
            {
                JsonData currSkillTable = KGameData.sJsData_HeroComboSkillData[i];
                int count_temp = currSkillTable["heros"].Count;

                // For example, a combo listing heroes {10, 11, 12} with team [10, 12, -1] has
                // count 2, which is below 3, so it is listed in the partial section with hero 11
                // in gray.
                if (combo_skill_array[i] >= count_temp)
                {
                    int word_id = currSkillTable["word_id"].toInt();
                    int word_value = currSkillTable["word_value"].toInt();

                    string word_value_str = KGameDefine.EquipWordCN[word_id];
                    nameSb.Append(KGameDefine.ORANGE_WORD).Append(currSkillTable["name"].toString());
                    nameSb.Append(KGameDefine.BLUE_WORD).Append("(").Append(word_value_str).Append("+");
                    if (CharInventoryData.IsPercentWord(word_id))
                    {
                        // Percent words are stored in hundredths, so 1250 is shown as "12.5%".
                        float temp = (float)word_value / 100f;
                        nameSb.Append(temp).Append("%");
                    }
                    else
                    {
                        nameSb.Append(word_value);
                    }
                    nameSb.Append(")[-]\n");

                    nameSb.Append(WHITE_COLOUR);
                    for (int j = 0; j < count_temp; j++)
                    {
                        string heroName = KMulLanguage.sGetHeroName(currSkillTable["heros"][j].toInt());
                        nameSb.Append(heroName);
                        if (j != count_temp - 1)
                        {
                            nameSb.Append("  ");
                        }
                    }
                    nameSb.Append("\n");
                }
                else
                {                    
                    int word_id = currSkillTable["word_id"].toInt();
                    int word_value = currSkillTable["word_value"].toInt();

                    string word_value_str = KGameDefine.EquipWordCN[word_id];
                    gray_NameSb.Append(KGameDefine.ORANGE_WORD).Append(currSkillTable["name"].toString());
                    gray_NameSb.Append(KGameDefine.BLUE_WORD).Append("(").Append(word_value_str).Append("+");
                    if (CharInventoryData.IsPercentWord(word_id))
                    {
                        float temp = (float)word_value / 100f;
                        gray_NameSb.Append(temp).Append("%");
                    }
                    else
                    {
                        gray_NameSb.Append(word_value);
                    }
                    gray_NameSb.Append(")[-]\n");
                    gray_NameSb.Append(WHITE_COLOUR);
                    for (int j = 0; j < count_temp; j++)
                    {
                        string heroName = KMulLanguage.sGetHeroName(currSkillTable["heros"][j].toInt());

                        // Each member name gets its own colour tag: white when the hero is in the
                        // team, gray otherwise.
                        if (IsHeroInList(currSkillTable["heros"][j].toInt(), hero_list))
                        {
                            gray_NameSb.Append(WHITE_COLOUR);
                        }
                        else
                        {
                            gray_NameSb.Append(GRAY_COLOUR);
                        }
                        gray_NameSb.Append(heroName);
                        if (j != count_temp - 1)
                        {
                            gray_NameSb.Append("  ");
                        }
                    }
                    gray_NameSb.Append("\n");
                }

            }
        }

        StringBuilder sb = new StringBuilder(string.Empty);

        // Each section and its header are added only when that section has content.
        if (nameSb.Length > 0)
        {
            sb.Append(KMulLanguage.sGetText("S_MERC_TEAM_SKILL")).Append("\n").Append(nameSb);
        }
        if (gray_NameSb.Length > 0)
        {
            sb.Append("\n").Append(KMulLanguage.sGetText("S_MERC_TEAM_SKILL2")).Append("\n").Append(gray_NameSb);
        }

        return sb.ToString();
    }
    /// <summary>
    /// Linear search; returns false for an empty list.
    /// </summary>
    public static bool IsHeroInList(int hero_id, List<int> hero_list)
    {
        for (int i = 0; i < hero_list.Count; i ++)
        {
            if (hero_list[i] == hero_id)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Uses the same counting and activation rule as GetTeamSkill. It returns one
    /// EquipWord(word_id, word_value) per active combo, in combo id order, and an empty list when
    /// none is active.
    /// </summary>
    public static List<EquipWord> sGetTeamSkill(int[] hero_id_arr)
    {
        List<EquipWord> array = new List<EquipWord>();
        List<int> hero_list = new List<int>();
        for (int i = 0; i < hero_id_arr.Length; i++)
        {
            if (hero_id_arr[i] >= 0 && !hero_list.Contains(hero_id_arr[i]))
            {
                hero_list.Add(hero_id_arr[i]);
            }
        }
        int[] combo_skill_array = new int[KGameData.sJsData_HeroComboSkillData.Count];
        for (int i = 0; i < hero_list.Count; i++)
        {
            JsonData currSkillTable = KGameData.sJSData_HeroData[hero_list[i]]["combo_skill_id"];
            for (int j = 0; j < currSkillTable.Count; j++)
            {
                combo_skill_array[currSkillTable[j].toInt()]++;
            }
        }

        for (int i = 0; i < combo_skill_array.Length; i++)
        {
            if (combo_skill_array[i] > 0)
            {
                JsonData currSkillTable = KGameData.sJsData_HeroComboSkillData[i];
                int count_temp = currSkillTable["heros"].Count;

                if (combo_skill_array[i] >= count_temp)
                {
                    int word_id = currSkillTable["word_id"].toInt();
                    int word_value = currSkillTable["word_value"].toInt();

                    EquipWord temp = new EquipWord(word_id, word_value);
                    array.Add(temp);
                }
            }
        }
        return array;
    }
    
   /// <summary>
   /// Uses the same rule, returning one coloured "name  word+value" string per active combo, in
   /// combo id order. Partly met combos are left out.
   /// </summary>
   public static List<string> sGetTeamSkillStrAll(int[] hero_id_arr)
   {
       List<string> array = new List<string>();
       List<int> hero_list = new List<int>();
       for (int i = 0; i < hero_id_arr.Length; i++)
       {
           if (hero_id_arr[i] >= 0 && !hero_list.Contains(hero_id_arr[i]))
           {
               hero_list.Add(hero_id_arr[i]);
           }
       }
       int[] combo_skill_array = new int[KGameData.sJsData_HeroComboSkillData.Count];
       for (int i = 0; i < hero_list.Count; i++)
       {
           JsonData currSkillTable = KGameData.sJSData_HeroData[hero_list[i]]["combo_skill_id"];
           for (int j = 0; j < currSkillTable.Count; j++)
           {
               combo_skill_array[currSkillTable[j].toInt()]++;
           }
       }

       for (int i = 0; i < combo_skill_array.Length; i++)
       {
           if (combo_skill_array[i] > 0)
           {
               JsonData currSkillTable = KGameData.sJsData_HeroComboSkillData[i];
               int count_temp = currSkillTable["heros"].Count;

               if (combo_skill_array[i] >= count_temp)
               {
                   StringBuilder sb = new StringBuilder(string.Empty);
                   int word_id = currSkillTable["word_id"].toInt();
                   int word_value = currSkillTable["word_value"].toInt();
                   string word_value_str = KGameDefine.EquipWordCN[word_id];
                   sb.Append(KGameDefine.LABEL_COLOR_RARE_ORANGE).Append(currSkillTable["name"].toString());
                   sb.Append(KGameDefine.BLUE_WORD).Append("  ").Append(word_value_str).Append("+");
                   if (CharInventoryData.IsPercentWord(word_id))
                   {
                       float temp = (float)word_value / 100f;
                       sb.Append(temp).Append("%");
                   }
                   else
                   {
                       sb.Append(word_value);
                   }
                   sb.Append("[-]");
                   array.Add(sb.ToString());
               }
           }
       }
       return array;
   }
   /// <summary>
   /// Counts combos over hero_id_arr only, then reports just the active combos that appear in
   /// hero_id's own combo_skill_id list. hero_id itself adds nothing to the counts unless it is
   /// also in hero_id_arr.
   /// </summary>
   public static List<string> sGetTeamSkillStr(int hero_id, int[] hero_id_arr)
   {
       List<string> array = new List<string>();
       List<int> hero_list = new List<int>();
       for (int i = 0; i < hero_id_arr.Length; i++)
       {
           if (hero_id_arr[i] >= 0 && !hero_list.Contains(hero_id_arr[i]))
           {
               hero_list.Add(hero_id_arr[i]);
           }
       }
       int[] combo_skill_array = new int[KGameData.sJsData_HeroComboSkillData.Count];
       for (int i = 0; i < hero_list.Count; i++)
       {
           JsonData currSkillTable = KGameData.sJSData_HeroData[hero_list[i]]["combo_skill_id"];
           for (int j = 0; j < currSkillTable.Count; j++)
           {
               combo_skill_array[currSkillTable[j].toInt()]++;
           }
       }

       JsonData currSkillIDs = KGameData.sJSData_HeroData[hero_id]["combo_skill_id"];
       for (int j = 0; j < currSkillIDs.Count; j++)
       {

           int currSkillId = currSkillIDs[j].toInt();
           JsonData currSkillTable = KGameData.sJsData_HeroComboSkillData[currSkillId];
           int count_temp = currSkillTable["heros"].Count;

           // The count comes from the whole team, so a combo is reported for hero_id only when
           // enough team members list it.
           if (combo_skill_array[currSkillId] >= count_temp)
           {
               StringBuilder sb = new StringBuilder(string.Empty);
               int word_id = currSkillTable["word_id"].toInt();
               int word_value = currSkillTable["word_value"].toInt();
               string word_value_str = KGameDefine.EquipWordCN[word_id];
               sb.Append(KGameDefine.LABEL_COLOR_RARE_ORANGE).Append(currSkillTable["name"].toString());
               sb.Append(KGameDefine.BLUE_WORD).Append("  ").Append(word_value_str).Append("+");
               if (CharInventoryData.IsPercentWord(word_id))
               {
                   float temp = (float)word_value / 100f;
                   sb.Append(temp).Append("%");
               }
               else
               {
                   sb.Append(word_value);
               }
               sb.Append("[-]");
               array.Add(sb.ToString());
           }
       }
       return array;
   }
}
