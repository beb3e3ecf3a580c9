/*
 * Runs a skill window in which owned skills are dragged from a 40-box table into a bar of up to
 * seven equipped slots. InitSkill parses the skill, expert and slot strings, builds or reuses the
 * boxes and wires their handlers. A press picks a drag source, and the release edits the slot
 * array, removes duplicates and writes it back to _equiped_data as a string. _equiped_data is the
 * shared state that most handlers read again each time, and _needUpdateSkill records that it
 * changed. Closing the window, or asking for a skill-level refresh, sends the slot layout to the
 * server only when that flag is set.
 */
using System;
using System.Text;
using SimpleJSON;
using UnityEngine;


public class EXSkillScript : MonoBehaviour
{
    /// <summary>
    /// Assigned from outside. Its expeditionMain.skillLevel gates the refresh buttons, and the
    /// server callbacks refresh it.
    /// </summary>
    public KExpeditionLevelPanel expeditionLevelPanel;
	
	/// <summary>
	/// Root of the window; the code looks up its BG, SkillLayout, SkillInfo and CursorSprite
	/// children by name, so it must be assigned before InitSkill runs.
	/// </summary>
	public GameObject _skillWindow;
    /// <summary>
    /// Box i shows skill index i and is named "SkillBox" + (i + 1); handlers get the index back
    /// from that name.
    /// </summary>
    private GameObject[] _skillSprites;
    /// <summary>
    /// Slot sprites found under Slots. Their names are expected to be "Slot" + n, because
    /// MySkillDetailOnClick and SkillDragOnPress parse them.
    /// </summary>
    private GameObject[] _equipedSkill;

    /// <summary>
    /// Lock overlays, parallel to _equipedSkill; alpha 1 marks a locked (-99) slot.
    /// </summary>
    private UISprite[] _locks;

    /// <summary>
    /// Set once the 40 boxes have been instantiated; InitSkill clears it when the grid has no
    /// children, so the boxes get rebuilt.
    /// </summary>
    private bool _windowInitFlag = false;
    private GameObject _cursorSprite;
    /// <summary>
    /// With CURSOR_TYPE_TABLE, _cursorIndex is a skill index; with CURSOR_TYPE_SLOT, it is a slot
    /// index. Both are reset on every release.
    /// </summary>
    private CursorType _cursorType = CursorType.CURSOR_TYPE_NONE;
    private int _cursorIndex = -1;
    private string newSlotDataStr;
    /// <summary>
    /// Set by a drag that changes the slots and cleared only by InitSkill. When it is set, the
    /// close and refresh handlers send "set_skill".
    /// </summary>
    private bool _needUpdateSkill;
    private bool isInNewbie;
    /// <summary>
    /// Current slot layout as "skillIndex,level" pairs joined by ';'. A skill index of -1 means
    /// empty and -99 means locked.
    /// </summary>
    private string _equiped_data;
    /// <summary>
    /// Level per skill index, 0 to 39; -1 means the skill is not owned and cannot be dragged.
    /// </summary>
    private int[] _skillTable;
    /// <summary>
    /// Four values parsed from the expert string; they are passed to SKSkill.CreateSkill for the
    /// detail view.
    /// </summary>
    private int[] _skillExpert;



    private SkillInfoScript _skill_info;

    /// <summary>
    /// Order matters here. InitStrData fills _skillTable before RepaintSkill reads it, the slot and
    /// lock arrays exist before RepaintSkillSlot, and the refresh labels are found before KInit
    /// writes to them.
    /// </summary>
    public void InitSkill(String expert_data, String skill_data, String equiped_data)
    {
        _needUpdateSkill = false;
        this.gameObject.SetActive(true);


        // The refresh buttons are looked up and wired only on the first call, because
        // refreshSkillLevelBtn stays non-null afterward.
        if (refreshSkillLevelBtn == null)
        {
            Transform grp = this.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("RefreshButtonComps");
            refreshSkillLevelBtn = grp.FindChild("RefreshButton").GetComponent<UIButton>();
            UIEventListener.Get(refreshSkillLevelBtn.gameObject).onClick = BtnCallback_RefreshSkillLevel;
            refreshGoldCostLabel = grp.FindChild("FreeInfo").FindChild("Word").GetComponent<UILabel>();
            grp = this.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("ToMaxSkillButtonComps");
            UIButton refreshToMaxSkillLevelBtn = grp.FindChild("RefreshButton").GetComponent<UIButton>();
            UIEventListener.Get(refreshToMaxSkillLevelBtn.gameObject).onClick = BtnCallback_RefreshToMaxSkillLevel;
            refreshToMaxGoldCostLabel = grp.FindChild("FreeInfo").FindChild("Word").GetComponent<UILabel>();
        }

        InitStrData(skill_data, expert_data);
        _equiped_data = equiped_data;
        _cursorSprite = _skillWindow.transform.FindChild("CursorSprite").gameObject;
        _cursorSprite.SetActive(false);

        _skillWindow.SetActive(true);


        _skillWindow.transform.FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_SKILL");

        UIEventListener.Get(_skillWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = SkillCloseBtnOnClick;

        Transform skill_grid_gameobj = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillGrid");

        // If the grid is empty, the reuse branch would fail on the name lookups, so instantiation
        // is forced.
        if (skill_grid_gameobj.childCount <= 0)
        {
            _windowInitFlag = false;
        }

        _skillSprites = new GameObject[40];

        if (!_windowInitFlag)
        {
            UnityEngine.Object skillBox = Resources.Load("Summer/SkillBox");
            for (int i = 0; i < 40; i++)
            {
                // Clones are named SkillBox1 to SkillBox40; click and press handlers subtract 1
                // from that number to get the skill index.
                _skillSprites[i] = (GameObject)(GameObject.Instantiate(skillBox));
                _skillSprites[i].name = "SkillBox" + (i + 1);

                _skillSprites[i].transform.parent = skill_grid_gameobj;
                _skillSprites[i].transform.localScale = Vector3.one;
                _skillSprites[i].transform.localPosition = Vector3.zero;

                UIEventListener.Get(_skillSprites[i]).onClick = SkillDetailOnClick;
                UIEventListener.Get(_skillSprites[i]).onPress = SkillDragOnPress;
                UIEventListener.Get(_skillSprites[i]).onDrag = SkillOnDrag;


            }

            _windowInitFlag = true;
        }
        else
        {
            for (int i = 0; i < 40; i++)
            {
                // Reuses the boxes under the same names the first pass gave them.
                _skillSprites[i] = skill_grid_gameobj.FindChild("SkillBox" + (i + 1)).gameObject;

            }
        }

        if (_skill_info == null)
        {
            _skill_info = _skillWindow.transform.FindChild("SkillInfo").GetComponent<SkillInfoScript>();
        }
        


        RepaintSkill();

        // The slot count comes from the sprites found under Slots, and each slot needs a matching
        // "Lock" + n child under Locks.
        UISprite[] SlotsTmp = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("Slots").GetComponentsInChildren<UISprite>();
        _equipedSkill = new GameObject[SlotsTmp.Length];
        GameObject lockshow = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("Locks").gameObject;
        _locks = new UISprite[SlotsTmp.Length];

        for (int i = 0; i < _equipedSkill.Length; i++)
        {
            _equipedSkill[i] = SlotsTmp[i].gameObject;
            _locks[i] = lockshow.transform.FindChild("Lock" + (i + 1)).GetComponent<UISprite>();

            UIEventListener.Get(_equipedSkill[i]).onPress = SkillDragOnPress;
            UIEventListener.Get(_equipedSkill[i]).onDrag = SkillOnDrag;
            UIEventListener.Get(_equipedSkill[i]).onClick = MySkillDetailOnClick;


        }


        // Only the first number of each pair is kept; entries past the string's count come back as
        // -99.
        int[] slots = SkillSlotStr2Int(equiped_data);

        RepaintSkillSlot(slots);

        KInit();

        _skillWindow.GetComponent<UIPanel>().Refresh();
    }

    private void KInit()
    {
        // Cost is (character level + 1) times QIANLI_SKILL_MONEY. For example, level 9 with a
        // value of 100 gives 1000. BtnCallback_RefreshSkillLevel repeats the same formula for its
        // money check.
        int expend_money = (ValvaVio_Caches.sCharData.mLevel + 1) * KGameData.sJsObjData_GameStaticValues["QIANLI_SKILL_MONEY"].toInt();
        refreshGoldCostLabel.text = string.Empty + expend_money;

        refreshToMaxGoldCostLabel.text = string.Empty + KGameData.sJsObjData_GameStaticValues["QIANLI_SKILL_GOLD"].toInt();
    }

    private UIButton refreshSkillLevelBtn;
    private UILabel refreshGoldCostLabel;
    private UILabel refreshToMaxGoldCostLabel;

    /// <summary>
    /// Refreshes the skill level with money. If the level is already 4 or money is short, it shows
    /// a message and sends no request; otherwise it sends is_max = 0.
    /// </summary>
    private void BtnCallback_RefreshSkillLevel(GameObject go)
    {
        if (expeditionLevelPanel.expeditionMain.skillLevel == 4)
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("技能等级已到最高级、不需要刷新！");
            return;
        }
        int expend_money = (ValvaVio_Caches.sCharData.mLevel + 1) * KGameData.sJsObjData_GameStaticValues["QIANLI_SKILL_MONEY"].toInt();
        if (ValvaVio_Caches.sCharData.mMoney < expend_money)
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("银两不足!");
            return;
        }
        JSONClass jsonClass = new JSONClass();
        jsonClass["is_max"].AsInt = 0;
        // Unsent drag edits go with the request as seven comma-joined skill indices. For example,
        // slots [3,-1,12,-99,-99,-99,-99] become "3,-1,12,-99,-99,-99,-99". This is a flat list,
        // not the pair format of _equiped_data.
        if (_needUpdateSkill)
        {
            int[] slots = SkillSlotStr2Int(_equiped_data);
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            for (int i = 0; i < slots.Length; i++)
            {
                if (i > 0) str.Append(",");
                str.Append(slots[i]);
            }
            jsonClass["set_skill"] = str.ToString();
        }
        KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.EXPEDITION_REFRESH_SKILL_DATA, jsonClass.ToJsonString(), new NetConnectSuccesCallback(NCDCallback_RefreshSkill));
    }
    /// <summary>
    /// Gold variant of the refresh. It checks the VIP level first, then the skill level, then gold,
    /// and sends is_max = 1.
    /// </summary>
    private void BtnCallback_RefreshToMaxSkillLevel(GameObject go)
    {
        int need_vipLevel = KGameData.sJsObjData_GameStaticValues["QIANLI_VIP_SKILL"].toInt();
        if (ValvaVio_Caches.sKCharInfo.mVipLevel < need_vipLevel)
        {
            KCoreManager.sGetConnectPanel().messageDialog.ShowLackVip("此功能需要VIP" + need_vipLevel + "级才可使用！");
            return;
        }
        if (expeditionLevelPanel.expeditionMain.skillLevel >= 4)
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("技能等级已到最高级、不需要刷新！");
            return;
        }
        int expend_gold = KGameData.sJsObjData_GameStaticValues["QIANLI_SKILL_GOLD"].toInt();
        if (ValvaVio_Caches.sCharData.mGold < expend_gold)
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(KGameDefine.GOLD_NAME + "不足!");
            return;
        }
        JSONClass jsonClass = new JSONClass();
        jsonClass["is_max"].AsInt = 1;
        if (_needUpdateSkill)
        {
            int[] slots = SkillSlotStr2Int(_equiped_data);
            System.Text.StringBuilder str = new StringBuilder();
            for (int i = 0; i < slots.Length; i++)
            {
                if (i > 0) str.Append(",");
                str.Append(slots[i]);
            }
            jsonClass["set_skill"] = str.ToString();
        }
        KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.EXPEDITION_REFRESH_SKILL_DATA, jsonClass.ToJsonString(), new NetConnectSuccesCallback(NCDCallback_RefreshSkill));
    }
    /// <summary>
    /// Shared reply handler for both refresh requests. It reloads character data and expedition
    /// data, then refreshes the panel. A "success" key in the reply picks the success message,
    /// which shows skillLevel + 1 as read after the reload.
    /// </summary>
    private void NCDCallback_RefreshSkill(LitJson.JsonData data)
    {
        ValvaVio_Caches.sCharData.InitByJsonData(data);
        expeditionLevelPanel.expeditionMain.InitByJson(data);
        expeditionLevelPanel.BtnCallback_SetSkill(null);
        expeditionLevelPanel.UpdateSelfComps();
        if (data.Contains("success"))
        {
            int levl = expeditionLevelPanel.expeditionMain.skillLevel + 1;
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("恭喜，全技能等级已提升到" + levl + "级！");
        }
        else
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("很遗憾、提升技能等级失败！");
        }
    }

    /// <summary>
    /// The skill string is "index,level" pairs joined by ';'. For example, "0,2;15,1" sets
    /// _skillTable[0] = 2 and _skillTable[15] = 1 and leaves the other entries at -1. A blank
    /// string leaves all 40 entries at -1, and an index outside 0 to 39 throws.
    /// </summary>
    private void InitStrData(String skillTable_str, String skillExpert_str)
    {

        char[] _skillsplit = { ',' };


        _skillTable = new int[40];

        for (var i = 0; i < _skillTable.Length; i++)
        {
            _skillTable[i] = -1;

        }


        skillTable_str = skillTable_str.Trim();
        if (skillTable_str.Length > 0)
        {
            string[] tmpStr = skillTable_str.Split(';');
            for (int i = 0; i < tmpStr.Length; i++)
            {

                string[] tmpstr2 = tmpStr[i].Split(_skillsplit);

                int index = int.Parse(tmpstr2[0]);
                int lv = int.Parse(tmpstr2[1]);


                _skillTable[index] = lv;
            }

        }


        _skillExpert = new int[4];

        for (var i = 0; i < _skillExpert.Length; i++)
        {
            _skillExpert[i] = -1;

        }

        // The expert string must hold at least four comma-separated integers; fewer cause an index
        // exception, and extra values are ignored.
        skillExpert_str = skillExpert_str.Trim();
        string[] tmpStrExpert = skillExpert_str.Split(_skillsplit);
        for (int i = 0; i < _skillExpert.Length; i++)
        {


            _skillExpert[i] = int.Parse(tmpStrExpert[i]);

        }





    }

    /// <summary>
    /// Each box receives its index and level. Then the expert content and bar sprites of the Atk,
    /// Def, Asst and Spc groups are hidden with alpha 0.
    /// </summary>
    private void RepaintSkill()
    {
        for (int i = 0; i < 40; i++)
        {

            _skillSprites[i].GetComponent<SkillGrid>().SetGrid(i, _skillTable[i]);

        }


        UISprite atk_exp = _skillWindow.transform.FindChild("SkillLayout").FindChild("Atk").FindChild("Expert_content").GetComponent<UISprite>();
        UISprite atk_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Atk").FindChild("Word").GetComponent<UISprite>();
        atk_exp.alpha = 0;
        _skillWindow.transform.FindChild("SkillLayout").FindChild("Atk").FindChild("Expert_bar").GetComponent<UISprite>().alpha = 0;


        UISprite def_exp = _skillWindow.transform.FindChild("SkillLayout").FindChild("Def").FindChild("Expert_content").GetComponent<UISprite>();
        UISprite def_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Def").FindChild("Word").GetComponent<UISprite>();
        def_exp.alpha = 0;
        _skillWindow.transform.FindChild("SkillLayout").FindChild("Def").FindChild("Expert_bar").GetComponent<UISprite>().alpha = 0;


        UISprite asst_exp = _skillWindow.transform.FindChild("SkillLayout").FindChild("Asst").FindChild("Expert_content").GetComponent<UISprite>();
        UISprite asst_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Asst").FindChild("Word").GetComponent<UISprite>();
        asst_exp.alpha = 0;
        _skillWindow.transform.FindChild("SkillLayout").FindChild("Asst").FindChild("Expert_bar").GetComponent<UISprite>().alpha = 0;


        UISprite spc_exp = _skillWindow.transform.FindChild("SkillLayout").FindChild("Spc").FindChild("Expert_content").GetComponent<UISprite>();
        UISprite spc_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Spc").FindChild("Word").GetComponent<UISprite>();
        spc_exp.alpha = 0;
        _skillWindow.transform.FindChild("SkillLayout").FindChild("Spc").FindChild("Expert_bar").GetComponent<UISprite>().alpha = 0;

    }

    /// <summary>
    /// There are three cases per slot. -99 shows the empty sprite with its lock, other negatives
    /// show it empty without a lock, and anything else shows that skill at its _skillTable level.
    /// slotdata needs at least as many entries as there are slots.
    /// </summary>
    private void RepaintSkillSlot(int[] slotdata)
    {
        for (int i = 0; i < _equipedSkill.Length; i++)
        {
            SkillGrid sk = _skillWindow.transform.FindChild("SkillLayout")
                .FindChild("SkillSlotBar")
                .FindChild("SlotsData")
                .FindChild("SkillBox" + (i + 1)).GetComponent<SkillGrid>();
            if (slotdata[i] == -99)
            {
                _equipedSkill[i].GetComponent<UISprite>().spriteName = "29";
                _locks[i].alpha = 1;
                sk.SetGrid();
            }
            else if (slotdata[i] < 0)
            {
                _equipedSkill[i].GetComponent<UISprite>().spriteName = "29";
                _locks[i].alpha = 0;
                sk.SetGrid();
            }
            else
            {
                UIEventListener.Get(_equipedSkill[i]).onPress = SkillDragOnPress;
                UIEventListener.Get(_equipedSkill[i]).onDrag = SkillOnDrag;

                sk.SetGrid(slotdata[i], _skillTable[slotdata[i]]);
                _locks[i].alpha = 0;
            }
        }
    }

    /// <summary>
    /// Walks from the end and clears any non-negative skill index that also appears earlier, so the
    /// earliest copy wins. For example, [5,2,5] becomes [5,2,-1]. This matters after a table drop
    /// puts an already equipped skill into a second slot.
    /// </summary>
    private void CheckSlot(int[] slotdata)
    {
        for (int i = slotdata.Length - 1; i >= 0; i--)
        {
            for (int j = i - 1; j >= 0; j--)
            {
                if (slotdata[i] >= 0 && slotdata[i] == slotdata[j])
                {
                    slotdata[i] = -1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True when either cache is flagged for reload; NCDCallback_Expand sets the skill cache flag.
    /// </summary>
    public static bool IsNeedGetNetData()
    {
        return Summer_Cache.skillCache.mReloadFlag
       || Sky_Caches.heroCache.mReloadFlag;
    }

    /// <summary>
    /// Maps a sprite name to a skill index in groups of 10: "atk_n" gives n-1, "def_n" gives n+9,
    /// "asst_n" gives n+19, and any other name is read as "spc_n", giving n+29. For example,
    /// "def_3" gives 12. Substring skips the prefix length from the start, so the prefix is
    /// expected at the front.
    /// </summary>
    int SpriteName2Index(String spriteName)
    {
        int ret = 0;
        if (spriteName.IndexOf("atk_") >= 0)
        {
            ret = int.Parse(spriteName.Substring("atk_".Length)) - 1;
        }
        else if (spriteName.IndexOf("def_") >= 0)
        {
            ret = int.Parse(spriteName.Substring("def_".Length)) - 1 + 10;
        }
        else if (spriteName.IndexOf("asst_") >= 0)
        {
            ret = int.Parse(spriteName.Substring("asst_".Length)) - 1 + 20;
        }
        else
        {
            ret = int.Parse(spriteName.Substring("spc_".Length)) - 1 + 30;
        }
        return ret;
    }

    /// <summary>
    /// With pending edits, the window is hidden only after the server confirms the set in
    /// NCDCallback_SetSkill; without them it hides at once.
    /// </summary>
    void SkillCloseBtnOnClick(GameObject sender)
    {
        if (_needUpdateSkill)
        {
            JSONClass jsonClass = new JSONClass();
            int[] slots = SkillSlotStr2Int(_equiped_data);
            System.Text.StringBuilder str = new System.Text.StringBuilder();

            for (int i = 0; i < slots.Length; i++)
            {
                if (i > 0) str.Append(",");
                str.Append(slots[i]);
            }
            jsonClass["set_skill"] = str.ToString();
			
            KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.EXPEDITION_SET_SKILL_DATA, jsonClass.ToJsonString(), new NetConnectSuccesCallback(NCDCallback_SetSkill));

        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    private void NCDCallback_SetSkill(LitJson.JsonData data)
    {
        expeditionLevelPanel.expeditionMain.InitByJson(data);
        expeditionLevelPanel.UpdateSelfComps();
        this.gameObject.SetActive(false);
    }

    void SkillDetailOnClick(GameObject sender)
    {
        // For example, "SkillBox7" gives skill index 6.
        int index = int.Parse(sender.name.Substring("SkillBox".Length)) - 1;
        InitDetal(index);
    }

    /// <summary>
    /// Slot names are "Slot" + n, so slot index = n - 1. Clicking a slot at or beyond the unlocked
    /// count offers a purchase or explains the VIP limit instead of showing details.
    /// </summary>
    void MySkillDetailOnClick(GameObject sender)
    {
        int index = int.Parse(sender.name.Substring("Slot".Length)) - 1;

        int[] slots = SkillSlotStr2Int(_equiped_data);

        if (index >= Summer_Cache.skillCache.slotNum)
        {
            int curvip = ValvaVio_Caches.sKCharInfo.mVipLevel;

            // If the current VIP level allows more slots than this index, buying is offered once
            // the gold check passes.
            if (index < KGameData.sJSData_VipData[curvip]["skill_slot"].toInt())
            {
                int addcostgold = KGameData.sJsObjData_GameStaticValues["SKILL_EXTENSION_COST"].toInt();



                if (ValvaVio_Caches.sCharData.mGold < addcostgold)
                {
                    KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(
                        KMulLanguage.sGetText("M_NOTICE_SKILL_BUY_SLOT", index + 1, addcostgold));
                    return;
                }




                KCoreManager.sGetConnectPanel().messageDialog.Show(
                    KMulLanguage.sGetText("M_NOTICE_SKILL_CONFIRM", addcostgold), BuySlotConfirm, FuncNull);

            }
            else
            {
                // Finds the lowest VIP level, from the current one up, whose skill_slot exceeds
                // the index; if none does, it stays at the current level. For example, with index
                // 5, current VIP 0 and skill_slot values 4, 5, 6, the search stops at VIP 2.
                int vipnextNotes = curvip;
                for (int i = curvip; i < KGameData.sJSData_VipData.Count; i++)
                {
                    if (KGameData.sJSData_VipData[i]["skill_slot"].toInt() > index)
                    {
                        // 获取下一个Vip等级
                        vipnextNotes = i;
                        break;
                    }
                }



                KCoreManager.sGetConnectPanel().messageDialog.ShowLackGold(
                    KMulLanguage.sGetText("M_NOTICE_SKILL_VIP_LIMIT", index + 1, vipnextNotes));

            }

            return;
        }


        // Empty or locked slots show no details.
        if (slots[index] < 0)
        {
            return;
        }



        InitDetal(slots[index]);
    }


    /// <summary>
    /// Sends the expand request with no payload; the reply goes to NCDCallback_Expand.
    /// </summary>
    void BuySlotConfirm()
    {
        KCoreManager.sGetConnectPanel().Connect(NetAction.GAME_SKILL_EXPAND, null, NCDCallback_Expand);

    }

    /// <summary>
    /// No-op cancel handler for the purchase dialog.
    /// </summary>
    void FuncNull()
    {

    }

    /// <summary>
    /// Replaces only the entry at position slotNum - 1 with "-1,-1", which turns the newly opened
    /// slot from locked into empty. For example, with slotNum 3, "3,1;-1,-1;-99,-1" becomes
    /// "3,1;-1,-1;-1,-1". If the string is shorter than slotNum, nothing is replaced.
    /// </summary>
    public void NCDCallback_Expand(LitJson.JsonData jsonData)
    {
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        Summer_Cache.skillCache.slotNum = jsonData["slot_num"].toInt();

        StringBuilder newEquipStr = new StringBuilder();

        string[] slotData = _equiped_data.Split(';');
        for (int i = 0; i < slotData.Length; i++)
        {
            if (i > 0) newEquipStr.Append(";");
            if (i == Summer_Cache.skillCache.slotNum - 1)
            {
                newEquipStr.Append("-1,-1");
            }
            else
            {
                newEquipStr.Append(slotData[i]);
            }
        }
        _equiped_data = newEquipStr.ToString();
        int[] slots = SkillSlotStr2Int(_equiped_data);
        RepaintSkillSlot(slots);
        // Flags the skill cache so IsNeedGetNetData reports that a reload is needed.
        Summer_Cache.skillCache.mReloadFlag = true;
    }

    /// <summary>
    /// skill_id must be 0 to 39, since it indexes _skillTable. The skill is paired with the hero at
    /// heroCache.now_hero_at.
    /// </summary>
    void InitDetal(int skill_id)
    {


        SKSkill skill = SKSkill.CreateSkill(skill_id, _skillTable[skill_id], _skillExpert);
        SKHeroData heroData = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);

        _skill_info.SetSkillInfo(skill, heroData);

    }

    /// <summary>
    /// A press (trigger true) picks the drag source; the release resolves where it was dropped.
    /// </summary>
    void SkillDragOnPress(GameObject sender, bool trigger)
    {
        if (trigger)
        {
            bool isCursor = false;
            int[] slots = SkillSlotStr2Int(_equiped_data);

            for (int i = 0; i < _skillSprites.Length; i++)
            {

                // Only owned table skills (level of 0 or more) start a drag, and the table is
                // checked before the slots.
                if (sender == _skillSprites[i] && _skillTable[i] >= 0)
                {
                    _cursorSprite.SetActive(true);
                    _cursorSprite.transform.position = sender.transform.position;
                    int sid = int.Parse(sender.name.Substring("SkillBox".Length)) - 1;
                    _cursorSprite.GetComponent<UISprite>().spriteName = SkillGrid.GetSpriteName(sid);

                    isCursor = true;
                    _cursorIndex = i;
                    _cursorType = CursorType.CURSOR_TYPE_TABLE;
                    break;
                }
            }

            if (!isCursor)
            {
                for (int i = 0; i < _equipedSkill.Length; i++)
                {
                    // Empty (-1) and locked (-99) slots cannot be dragged.
                    if (sender == _equipedSkill[i] && slots[i] >= 0)
                    {
                        _cursorSprite.SetActive(true);
                        _cursorSprite.transform.position = sender.transform.position;
                        int lid = int.Parse(sender.name.Substring("Slot".Length)) - 1;
                        int sid = slots[lid];
                        _cursorSprite.GetComponent<UISprite>().spriteName = SkillGrid.GetSpriteName(sid);

                        _cursorIndex = i;
                        _cursorType = CursorType.CURSOR_TYPE_SLOT;
                        break;
                    }
                }
            }

        }
        else
        {

            bool canCancel = true;
            // Seven entries, matching the fixed length returned by SkillSlotStr2Int, so the copy
            // fills the whole array.
            int[] newSlotdata = new int[7];
            bool needRefale = false;

            int[] slots = SkillSlotStr2Int(_equiped_data);

            for (int i = 0; i < slots.Length; i++)
            {
                newSlotdata[i] = slots[i];
            }
            Bounds boundsCursor = _cursorSprite.GetComponent<BoxCollider>().bounds;

            for (int i = 0; i < _equipedSkill.Length; i++)
            {
                Bounds boundsItem = _equipedSkill[i].GetComponent<BoxCollider>().bounds;

                // The first slot whose collider overlaps the cursor's collider takes the drop.
                if (boundsCursor.Intersects(boundsItem))
                {

                    if (_cursorType == CursorType.CURSOR_TYPE_SLOT)
                    {
                        // Slot to slot moves the skill and clears the source. The target's old
                        // skill is overwritten, not swapped. Locked targets and the source slot
                        // itself are ignored.
                        if (_cursorIndex != i && slots[i] != -99)
                        {
                            newSlotdata[i] = slots[_cursorIndex];
                            newSlotdata[_cursorIndex] = -1;
                            needRefale = true;
                        }
                    }
                    else if (_cursorType == CursorType.CURSOR_TYPE_TABLE && slots[i] != -99)
                    {
                        // Table to slot writes the skill index and overwrites the slot; if the
                        // skill sits in another slot, CheckSlot clears one copy.
                        newSlotdata[i] = _cursorIndex;
                        needRefale = true;
                    }
                    // Any overlap, even a rejected one, counts as a drop, so the removal below
                    // does not run.
                    canCancel = false;
                    break;
                }

            }


            // A slot skill released over no slot is removed from the bar.
            if (canCancel && _cursorType == CursorType.CURSOR_TYPE_SLOT)
            {
                newSlotdata[_cursorIndex] = -1;
                needRefale = true;
            }
            if (needRefale)
            {
                CheckSlot(newSlotdata);
                RepaintSkillSlot(slots);






                // Locked entries stay -99 and encode as "-99,-1", so they parse back as locked.
                newSlotDataStr = SlotData2Str(newSlotdata);

                _equiped_data = newSlotDataStr;

                RepaintSkillSlot(newSlotdata);

                _needUpdateSkill = true;
                isInNewbie = false;

            }
            // Runs on every release, so a new press always starts from CURSOR_TYPE_NONE.
            _cursorIndex = -1;
            _cursorSprite.SetActive(false);
            _cursorType = CursorType.CURSOR_TYPE_NONE;

        }
    }

    /// <summary>
    /// Encodes entries as "index,level" joined by ';', with level -1 for negative indices. For
    /// example, [3,-1,-99] with _skillTable[3] = 2 gives "3,2;-1,-1;-99,-1".
    /// </summary>
    private string SlotData2Str(int[] data)
    {
        System.Text.StringBuilder result = new System.Text.StringBuilder(String.Empty);
        for (int i = 0; i < data.Length; i++)
        {
            result.Append(data[i]).Append(",");
            if (data[i] >= 0)
            {
                result.Append(_skillTable[data[i]]);
            }
            else
            {
                result.Append("-1");
            }
            if (i != data.Length - 1)
            {
                result.Append(";");
            }
        }
        return result.ToString();
    }

    void SkillOnDrag(GameObject sender, Vector2 delta)
    {
        if (_cursorType != CursorType.CURSOR_TYPE_NONE)
        {
            // Moves the cursor to the touch point in world space, then zeroes its local z so it
            // stays in the panel's plane.
            _cursorSprite.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            Vector3 cursorPos = _cursorSprite.transform.localPosition;
            cursorPos.z = 0;
            _cursorSprite.transform.localPosition = cursorPos;
        }
    }

    /// <summary>
    /// Always returns seven skill indices, filling any missing entries with -99 (locked). For
    /// example, "3,2;-1,-1" gives [3,-1,-99,-99,-99,-99,-99]. An empty string splits into one empty
    /// entry, which int.Parse rejects with an exception.
    /// </summary>
    public int[] SkillSlotStr2Int(string str_data)
    {


        int[] slotTest = new int[7];
        String[] dataTmp = str_data.Split(';');
        char[] splits = { ',' };
        for (int i = 0; i < slotTest.Length; i++)
        {
            if (i < dataTmp.Length)
            {
                slotTest[i] = int.Parse(dataTmp[i].Split(splits)[0]);
            }
            else
            {
                slotTest[i] = -99;
            }

        }
        return slotTest;
    }

    /// <summary>
    /// NONE means no drag is active, so SkillOnDrag ignores movement.
    /// </summary>
    public enum CursorType
    {
        CURSOR_TYPE_NONE,
        CURSOR_TYPE_TABLE,
        CURSOR_TYPE_SLOT
    }
}
