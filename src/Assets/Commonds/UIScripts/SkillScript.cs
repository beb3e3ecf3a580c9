/*
 * Drives a skill window made of a 40-cell grid of skill boxes, a row of equip slots for the
 * current hero and a hero switcher, plus buttons to reroll the skill table, preview or accept the
 * reroll, and buy more slots. InitSkill builds or reuses the grid and wires the click, press and
 * drag handlers. RepaintSkill and RepaintSkillSlot then draw from the shared skill and hero
 * caches, with table_type choosing the shown table and the bottom button's handler. Dragging edits
 * the hero's skill string locally and sets _needUpdateSkill, and the change is sent to the server
 * only when the window is closed.
 */
using UnityEngine;

public class SkillScript : ModuleWindowBase
{
    /// <summary>
    /// Records where the current drag started: nowhere, a grid box or an equip slot.
    /// SkillDragOnPress sets it on press and resets it to NONE on release.
    /// </summary>
    public enum CursorType
    {
        CURSOR_TYPE_NONE=0,
        CURSOR_TYPE_TABLE = 1,
        CURSOR_TYPE_SLOT = 2
    }

    /// <summary>
    /// Selects which 40-entry array is drawn and dragged from: the committed skillTable or the
    /// rerolled tempNewTable that is waiting to be accepted.
    /// </summary>
    public enum TableType
    {
        TABLE_NOW = 0,
        TABLE_TEMP_NEW = 1
    }

    /// <summary>
    /// Index of the drag source, which is a grid position for a table drag or a slot position for a
    /// slot drag; -1 when no drag is in progress.
    /// </summary>
    private int _cursorIndex = -1;
    TableType table_type;
    public GameObject _skillWindow;
    /// <summary>
    /// The 40 grid boxes, named SkillBox1 to SkillBox40. Handlers parse that number back into an
    /// index, so the names must keep that form.
    /// </summary>
    GameObject[] _skillSprites;
    /// <summary>
    /// Equip slot sprites, one for each UISprite found under Slots. Their names are parsed as
    /// SlotN, so the names and the child order must match.
    /// </summary>
    GameObject[] _equipedSkill;
    /// <summary>
    /// Lock overlays paired by position with _equipedSkill; alpha 1 marks a slot that has not been
    /// unlocked.
    /// </summary>
    UISprite[] _locks;
    GameObject _cursorSprite;
    CursorType _cursorType;
    /// <summary>
    /// Last slot string written by a drag, in the index,value;index,value form built by
    /// SlotData2Str.
    /// </summary>
    string newSlotDataStr;

    public GameObject _changeBtn;
    public KHintNumberLabel changeHint;

    public GameObject _heroBtns;
    public KHintNumberLabel heroHint1, heroHint2, heroHint3, heroHint4, heroHint5;
    GameObject _goldImg;
    GameObject _freeLabel;

    /// <summary>
    /// Set when a drag changes the hero's slots. The close button then sends the change instead of
    /// just closing.
    /// </summary>
    bool _needUpdateSkill = false;
    SkillInfoScript _skill_info;

    public GameObject RefreshLabel;

    /// <summary>
    /// True while the drag tutorial runs. It blocks closing, rerolling and slot clicks until a drag
    /// changes a slot.
    /// </summary>
    bool isInNewbie = false;

    #region InitSkill
    /// <summary>
    /// Static, so it is shared by all instances and survives reopening the window. InitSkill clears
    /// it when the grid has no children, which forces the boxes to be rebuilt.
    /// </summary>
    static bool _windowInitFlag = false;
    /// <summary>
    /// Must run before the repaint and drag methods, because they read _skillSprites,
    /// _equipedSkill, _locks, _goldImg and _freeLabel, which are filled in here.
    /// </summary>
    public void InitSkill()
    {
        // Always opens on the committed table, with the reroll toggle hidden.
        table_type = TableType.TABLE_NOW;
        RefreshLabel.SetActive(false);
        _cursorSprite = _skillWindow.transform.FindChild("CursorSprite").gameObject;
        _cursorSprite.SetActive(false);

        _skillWindow.SetActive(true);

        _skillWindow.transform.FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_SKILL");

        UIEventListener.Get(_skillWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = SkillCloseBtnOnClick;

        // Hero whose slots are shown; its recommended skill is passed to every grid box.
        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);

        Transform tForSkillGrid = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillGrid");
        // An empty grid means the boxes went away with an earlier window, so the static flag is
        // reset to force a rebuild.
        if (tForSkillGrid.childCount <= 0)
        {
            _windowInitFlag = false;
        }


        _skillSprites = new GameObject[40];
        if (!_windowInitFlag)
        {
			// Builds the 40 boxes from one prefab, parented to the grid with unit scale and zero
			// position so the UIGrid can lay them out. Each box gets click for details and
			// press/drag for equipping.
			GameObject pSkillBox = UnityEngine.Resources.Load("Summer/SkillBox") as GameObject;
            for (int i = 0; i < 40; i++)
            {
                _skillSprites[i] = (GameObject)Instantiate(pSkillBox);
                _skillSprites[i].name = "SkillBox" + (i + 1);
                _skillSprites[i].transform.parent = tForSkillGrid;
                _skillSprites[i].transform.localScale = Vector3.one;
                _skillSprites[i].transform.localPosition = Vector3.zero;
                _skillSprites[i].GetComponent<SkillGrid>().SetGrid(i, Summer_Cache.skillCache.skillTable[i],heroData_current.GetRecommendSkill());
                UIEventListener.Get(_skillSprites[i]).onClick = SkillDetailOnClick;
                UIEventListener.Get(_skillSprites[i]).onPress = SkillDragOnPress;
                UIEventListener.Get(_skillSprites[i]).onDrag = SkillOnDrag;
            }
            _windowInitFlag = true;
        }
        else
        {
            // The grid is already built, so the existing boxes are collected again by the names
            // given at creation.
            for (int i = 0; i < 40; i++)
            {
                _skillSprites[i] = tForSkillGrid.FindChild("SkillBox" + (i + 1)).gameObject;
            }
        }

        // These component lookups run only once per instance; later calls reuse the stored
        // references.
        if (_skill_info == null)
        {
            _skill_info = _skillWindow.transform.FindChild("SkillInfo").GetComponent<SkillInfoScript>();
        }

        if (_goldImg == null)
        {
            _goldImg = _skillWindow.transform.FindChild("FreeInfo").FindChild("GoldImg").gameObject;
        }

        if (_freeLabel == null)
        {
            _freeLabel = _skillWindow.transform.FindChild("FreeInfo").FindChild("Word").gameObject;
        }
        // RepaintSkill needs _skillSprites, _goldImg and _freeLabel from above, so it must stay
        // after them.
        RepaintSkill();

        // The slot count comes from the number of UISprite children under Slots, and each slot
        // needs a matching LockN child under Locks.
        UISprite[] _skillSlots = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("Slots").GetComponentsInChildren<UISprite>();
        _equipedSkill = new GameObject[_skillSlots.Length];

        GameObject _skillLocks = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("Locks").gameObject;
        _locks = new UISprite[_skillSlots.Length];
        for (int i = 0; i < _equipedSkill.Length; i++)
        {
            _equipedSkill[i] = _skillSlots[i].gameObject;
            _locks[i] = _skillLocks.transform.FindChild("Lock" + (i + 1)).GetComponent<UISprite>();
            UIEventListener.Get(_equipedSkill[i]).onPress = SkillDragOnPress;
            UIEventListener.Get(_equipedSkill[i]).onDrag = SkillOnDrag;
            UIEventListener.Get(_equipedSkill[i]).onClick = MySkillDetailOnClick;
        }

        // Slot contents come from the hero's skill string, converted to an int array of grid
        // indices in which a negative value means empty.
        if (heroData_current != null)
        {
            string skillSlotStr = heroData_current.skill;

			int[] skillslotdata = Summer_Cache.skillCache.SkillSlotStr2Int(skillSlotStr);
            RepaintSkillSlot(skillslotdata);
        }

        // Advances the tutorial step that pointed at the skill button, then tries to open the drag
        // tutorial text.
        KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickSkill);

		string[] strs_desc = new string[]{"拖动可以添加技能哦"};
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SkillTeach, strs_desc, null);

        // While the drag tutorial is active, a guide finger moves from the first filled grid box
        // to the first slot. isInNewbie then locks other actions until a drag succeeds.
        if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_SkillTeach))
        {
            GuideFinger.SetParentAndLayer(_skillWindow.transform, "GameUI");
            Vector3 dragPos = Vector3.zero;
            // The target is the slot container's local position plus its parent's, with z set to
            // -50.
            Vector3 dragToPos = _equipedSkill[0].transform.parent.localPosition;
            Vector3 windowPos = _equipedSkill[0].transform.parent.parent.localPosition;
            dragToPos = new Vector3(dragToPos.x + windowPos.x, dragToPos.y + windowPos.y, -50);

            float wid = _skillSprites[0].transform.parent.GetComponent<UIGrid>().cellWidth;
            float hei = _skillSprites[0].transform.parent.GetComponent<UIGrid>().cellHeight;
            for (int i = 0; i < Summer_Cache.skillCache.skillTable.Length; i++)
            {
                if (Summer_Cache.skillCache.skillTable[i] >= 0)
                {
                    // The grid is 10 columns wide. For i = 13 with 80 by 90 cells, offX = 3 * 80 =
                    // 240 and offY = 1 * -90 = -90, and both are added to the grid's local
                    // position.
                    float offX = (i % 10) * wid;
                    float offY = (i / 10) * -hei;
                    Vector3 pos = _skillSprites[0].transform.parent.localPosition;
                    dragPos = new Vector3(pos.x + offX, pos.y + offY, -50);
                    break;
                }
            }
            GuideFinger.FingerMove(dragPos, dragToPos);
            isInNewbie = true;
        }

		// Closes the reset-attribute tutorial step and tries to open the reset explanation; the
		// tutorial manager decides whether either step applies.
		KCoreManager.GetInst().mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep (KNewbieTeachManager.KNewbieTeach.New_RefreshSkillClickAttribute, 135);
		strs_desc = new string[]{"对现在的技能不满意？试试重置技能吧，当前的技能会重新分配一次。", "注意哟，重置技能的话当前所有武将装备的技能都会被清空哦，记得重新装配一次"};
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshSkillClickDesc, strs_desc, null);
        // Makes the panel rebuild after all the sprite and label changes above.
        _skillWindow.GetComponent<UIPanel>().Refresh();
    }
    #endregion

    #region RePaintWindow
    /// <summary>
    /// Redraws the 40 boxes from the table chosen by table_type and rebinds the bottom button. In
    /// TABLE_NOW the button rerolls and the window shows the free rerolls left or the gold cost; in
    /// TABLE_TEMP_NEW the button accepts the reroll and the cost line is cleared.
    /// </summary>
    void RepaintSkill()
    {
        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        GameObject _buttom = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("RefreshButton").gameObject;
        if (table_type == TableType.TABLE_NOW)
        {
            RepaintExpert(Summer_Cache.skillCache.skillExpert);
            for (int i = 0; i < 40; i++)
            {
                _skillSprites[i].GetComponent<SkillGrid>().SetGrid(i,Summer_Cache.skillCache.skillTable[i], heroData_current.GetRecommendSkill());
            }
            _buttom.transform.FindChild("Word").GetComponent<UILabel>().text = "刷 新";

            // The handler is set again on every repaint, because the same button switches between
            // reroll and accept depending on table_type.
            UIEventListener.Get(_buttom).onClick = RefreshBtnOnClick;


            int vip_level = ValvaVio_Caches.sKCharInfo.mVipLevel;
            // Free rerolls left = the VIP level's allowance minus freeNum. With an allowance of 3
            // and freeNum 1 this shows 2 and hides the gold icon; with freeNum 3 it gives 0, so
            // the gold icon and SKILL_RESET_COST are shown instead.
            int free_num = KGameData.sJSData_VipData[vip_level]["free_skil_reset"].toInt() - Summer_Cache.skillCache.freeNum;

            if (free_num > 0)
            {
                _goldImg.SetActive(false);
                _freeLabel.GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SKILL_FREE_NUM") + free_num;
            }
            else
            {
                _goldImg.SetActive(true);


				_freeLabel.GetComponent<UILabel>().text = KGameData.sJsObjData_GameStaticValues["SKILL_RESET_COST"].toInt() +"";
            }
        }
        else if (table_type == TableType.TABLE_TEMP_NEW)
        {
            RepaintExpert(Summer_Cache.skillCache.tempNewExpert);
            for (int i = 0; i < 40; i++)
            {
                _skillSprites[i].GetComponent<SkillGrid>().SetGrid(i,Summer_Cache.skillCache.tempNewTable[i], heroData_current.GetRecommendSkill());
            }


            _goldImg.SetActive(false);
            _freeLabel.GetComponent<UILabel>().text = string.Empty;
			_buttom.transform.FindChild("Word").GetComponent<UILabel>().text = "更 换";

            UIEventListener.Get(_buttom).onClick = RefreshSetBtnOnClick;
        }
    }

    /// <summary>
    /// Looks up the Expert_content and Expert_bar sprites of the Atk, Def, Asst and Spc groups and
    /// sets each alpha to 0, so the expert bars stay hidden whichever array is passed in.
    /// </summary>
    void RepaintExpert(int[] expertData)
    {
        UISprite expert_bar, expert_content, expert_word;

        expert_bar = _skillWindow.transform.FindChild("SkillLayout").FindChild("Atk").FindChild("Expert_content").GetComponent<UISprite>();
        expert_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Atk").FindChild("Word").GetComponent<UISprite>();
        expert_bar.alpha = 0;// hide Atk content
        expert_content = _skillWindow.transform.FindChild("SkillLayout").FindChild("Atk").FindChild("Expert_bar").GetComponent<UISprite>();
        expert_content.alpha = 0;// hide Atk bar


        expert_bar = _skillWindow.transform.FindChild("SkillLayout").FindChild("Def").FindChild("Expert_content").GetComponent<UISprite>();
        expert_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Def").FindChild("Word").GetComponent<UISprite>();
        expert_bar.alpha = 0;// hide Def content
        expert_content = _skillWindow.transform.FindChild("SkillLayout").FindChild("Def").FindChild("Expert_bar").GetComponent<UISprite>();
        expert_content.alpha = 0;// hide Def bar

        expert_bar = _skillWindow.transform.FindChild("SkillLayout").FindChild("Asst").FindChild("Expert_content").GetComponent<UISprite>();
        expert_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Asst").FindChild("Word").GetComponent<UISprite>();
        expert_bar.alpha = 0;// hide Asst content
        expert_content = _skillWindow.transform.FindChild("SkillLayout").FindChild("Asst").FindChild("Expert_bar").GetComponent<UISprite>();
        expert_content.alpha = 0;// hide Asst bar


        expert_bar = _skillWindow.transform.FindChild("SkillLayout").FindChild("Spc").FindChild("Expert_content").GetComponent<UISprite>();
        expert_word = _skillWindow.transform.FindChild("SkillLayout").FindChild("Spc").FindChild("Word").GetComponent<UISprite>();
        expert_bar.alpha = 0;// hide Spc content
        expert_content = _skillWindow.transform.FindChild("SkillLayout").FindChild("Spc").FindChild("Expert_bar").GetComponent<UISprite>();
        expert_content.alpha = 0;// hide Spc bar
    }

    /// <summary>
    /// Refreshes the hero button through SetHeroBtnName, then draws each slot in one of three
    /// states. A slot at or past slotNum is locked, with the lock shown and an empty grid. An
    /// unlocked slot with a negative value is empty. Otherwise its SlotsData box shows the stored
    /// index and value.
    /// </summary>
    void RepaintSkillSlot(int[] slotdata)
    {
        SetHeroBtnName();
        for (int i = 0; i < _equipedSkill.Length; i++)
        {
            SkillGrid grid_script = _skillWindow.transform.FindChild("SkillLayout").FindChild("SkillSlotBar").FindChild("SlotsData").FindChild("SkillBox" + (i + 1)).GetComponent<SkillGrid>();
            if (i >= Summer_Cache.skillCache.slotNum)// slot没有开
            {
                _equipedSkill[i].GetComponent<UISprite>().spriteName = "29";
                _locks[i].alpha = 1;
                grid_script.SetGrid();
            }
            else if (slotdata[i] < 0)
            {
                _equipedSkill[i].GetComponent<UISprite>().spriteName = "29";
                _locks[i].alpha = 0;
                grid_script.SetGrid();
            }
            else
            {
                UIEventListener.Get(_equipedSkill[i]).onPress = SkillDragOnPress;
                UIEventListener.Get(_equipedSkill[i]).onDrag = SkillOnDrag;
                // The slot stores a grid index, so the value shown is read from the committed
                // skillTable at that index, never from tempNewTable.
                grid_script.SetGrid(slotdata[i], Summer_Cache.skillCache.skillTable[slotdata[i]]);
                _locks[i].alpha = 0;
            }
        }
    }

    /// <summary>
    /// Removes duplicate skills in place and keeps the earliest slot: each non-negative entry, from
    /// the last one down, is set to -1 if any earlier slot holds the same index. For {4, 2, 4} the
    /// last 4 matches slot 0, giving {4, 2, -1}; empty -1 entries are never compared.
    /// </summary>
    void CheckSlot(int[] slotdata)
    {
        for (int i = slotdata.Length - 1; i >= 0; i--)
        {
            for (int j = i - 1; j >= 0; j--)
            {
                if (slotdata[i] >= 0)
                {
                    if (slotdata[i] == slotdata[j])
                    {
                        slotdata[i] = -1;
                        break;
                    }
                }
            }
        }
    }

    #endregion
    #region GetNetData

    /// <summary>
    /// True when either the skill cache or the hero cache is flagged for reload.
    /// </summary>
    public static bool IsNeedGetNetData()
    {
        return (Summer_Cache.skillCache.mReloadFlag || Sky_Caches.heroCache.mReloadFlag);
    }

    /// <summary>
    /// When a reload is needed, the window switch waits for NCDCallback_Skill after the fetch;
    /// otherwise it happens at once.
    /// </summary>
    public void EnterSkill()
    {
        if (IsNeedGetNetData())
        {
            _connectPanel.Connect(NetAction.GAME_SKILL, new GetNetActionData(GNID_Skill), new NetConnectSuccesCallback(NCDCallback_Skill));
        }
        else
        {
            _attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_SKILL);
        }
    }

    /// <summary>
    /// Fills the skill cache, the heroes' battle data from battle_list and the mercenary list from
    /// mercenary before switching windows, so InitSkill reads fresh data.
    /// </summary>
    public void NCDCallback_Skill(LitJson.JsonData jsonData)
    {
        Summer_Cache.skillCache.GetSkillDataFromNet(jsonData);
        Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
        Summer_Cache.inventoryData.UpdateMercenary(jsonData["mercenary"]);
        _attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_SKILL);
    }

    /// <summary>
    /// Supplies null as the request data for the skill fetch.
    /// </summary>
    static public string GNID_Skill()
    {
        return null;
    }
    #endregion

    #region Change the slot data
    /// <summary>
    /// Success handler for saving slots. It closes the window and points the tutorial at the first
    /// stage button when the mission script exists. If the response carries skill_hint_flag, it
    /// updates the hint count through the main scene when one exists, or through the mission's hint
    /// label otherwise.
    /// </summary>
    public void NCDCallback_Skill_ChangeSlot(LitJson.JsonData jsonData)
    {
        _connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_SkillClose);
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
        if (KCoreManager.GetInst().mMisstionScript != null)
            _connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SkillClickStage, null, KCoreManager.GetInst().mMisstionScript.stage_buttons[0].gameObject, KCoreManager.GetInst().mMisstionScript.StageWindow.transform);
        string keyForSkillHint = "skill_hint_flag";
        if (jsonData.Contains(keyForSkillHint))
        {
            ValvaVio_Caches.sSkillHintFlag = jsonData[keyForSkillHint].toInt();
            if (KCoreManager.inst.mMainSceneManager != null)
            {
                KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
            }
            else
            {
                MissionScript.m_skill_hint.SetNumber(ValvaVio_Caches.sSkillHintFlag);
            }
        }
    }

    /// <summary>
    /// Closes the window and advances the tutorial like the success handler, but without the hint
    /// update.
    /// </summary>
    public void NCDCallback_Skill_ChangeSlot_Failed()
    {
        _connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_SkillClose);
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
        if (KCoreManager.GetInst().mMisstionScript != null)
            _connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SkillClickStage, null, KCoreManager.GetInst().mMisstionScript.stage_buttons[0].gameObject, KCoreManager.GetInst().mMisstionScript.StageWindow.transform);
    }

    /// <summary>
    /// Builds the save request: an update_skill array with one entry per hero, taken in
    /// mercinaryList order up to GetHeroNum. Each entry holds the hero's index and a skill string
    /// of slot indices only, so a stored 3,5;-1,-1 becomes 3;-1 by keeping the part before each
    /// comma.
    /// </summary>
    string GNID_Skill_ChangeSlot()
    {
        SimpleJSON.JSONClass send_data = new SimpleJSON.JSONClass();
        SimpleJSON.JSONArray update_skill_arr = new SimpleJSON.JSONArray();

        int mer_num = Sky_Caches.heroCache.GetHeroNum();
        for (int i = 0; i < mer_num; i++)
        {
            SimpleJSON.JSONClass hero = new SimpleJSON.JSONClass();

            // mercinaryList holds negated hero indices, so -2 maps to hero 2 and 0 maps to hero 0.
            int index = Summer_Cache.inventoryData.mercinaryList[i] * -1;
            SKHeroData hero_data = Sky_Caches.heroCache.GetHeroData(index);
            // Heroes with no data are left out of the request.
            if (hero_data != null)
            {
                hero["index"].AsInt = index;

                if (hero_data.skill == null || hero_data.skill.Length < 0)
                {
                    hero["skill"] = "-1";
                }
                else
                {
                    System.Text.StringBuilder skillstring = new System.Text.StringBuilder(string.Empty);
                    string[] skillSlotData = hero_data.skill.Split(';');
                    for (int j = 0; j < skillSlotData.Length; j++)
                    {
                        skillstring.Append(skillSlotData[j].Split(',')[0]);
                        if (j != skillSlotData.Length - 1)
                        {
                            skillstring.Append(";");
                        }
                    }
                    hero["skill"] = skillstring.ToString();
                }

                update_skill_arr.Add(hero);
            }
        }

        send_data.Add("update_skill", update_skill_arr);

        return send_data.ToJsonString();
    }

    #endregion

    #region refresh skills
    /// <summary>
    /// Reroll response. It stores the new table as tempNewTable, recomputes the free count, shows
    /// the toggle label bound to ChangeTableType, switches to TABLE_TEMP_NEW and repaints. It then
    /// reports the purchase to Umeng analytics with the reroll cost.
    /// </summary>
    public void NCDCallback_Skill_Refresh(LitJson.JsonData jsonData)
    {
        Summer_Cache.skillCache.GetTempNewDataFromNet(jsonData);
        int vip_level = ValvaVio_Caches.sKCharInfo.mVipLevel;
        int free_num = KGameData.sJSData_VipData[vip_level]["free_skil_reset"].toInt() - Summer_Cache.skillCache.freeNum;
        if (free_num > 0)
        {
            _goldImg.SetActive(false);
            _freeLabel.GetComponent<UILabel>().text = KMulLanguage.sGetText("S_SKILL_FREE_NUM") + free_num;
        }
        else
        {
            _goldImg.SetActive(true);
			_freeLabel.GetComponent<UILabel>().text = KGameData.sJsObjData_GameStaticValues["SKILL_RESET_COST"].toInt()+"";
        }

        RefreshLabel.SetActive(true);
        UIEventListener.Get(RefreshLabel).onClick = ChangeTableType;

        table_type = TableType.TABLE_TEMP_NEW;
        RepaintSkill();

        Umeng.GA.Buy(KGameDefine.UM_BUY_SKILL_REFRESH, 1, KGameData.sJsObjData_GameStaticValues["SKILL_RESET_COST"].toInt());
    }

    /// <summary>
    /// Lets the player compare the committed and rerolled tables after a reroll. Each click flips
    /// table_type, swaps the toggle's label text and repaints.
    /// </summary>
    void ChangeTableType(GameObject sender)
    {
        if (table_type == TableType.TABLE_NOW)
        {
            table_type = TableType.TABLE_TEMP_NEW;
            sender.transform.FindChild("Label").GetComponent<UILabel>().text = "原技能";
        }
        else
        {
            table_type = TableType.TABLE_NOW;
            sender.transform.FindChild("Label").GetComponent<UILabel>().text = "刷新后";
        }

        RepaintSkill();
    }

    /// <summary>
    /// Accepting the reroll reloads the committed skill data and the battle list from the response,
    /// then redraws the current hero's slots from its refreshed skill string. It also updates
    /// character data, hides the toggle and returns to TABLE_NOW.
    /// </summary>
    public void NCDCallback_Skill_Refresh_Set(LitJson.JsonData jsonData)
    {
        Summer_Cache.skillCache.GetSkillDataFromNet(jsonData);
        Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);

        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        if (heroData_current != null)
        {
            string skillSlotStr = heroData_current.skill;
			int[] skillslotdata = Summer_Cache.skillCache.SkillSlotStr2Int(skillSlotStr);
            RepaintSkillSlot(skillslotdata);
        }
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        RefreshLabel.SetActive(false);
        table_type = TableType.TABLE_NOW;
        RepaintSkill();
    }

    /// <summary>
    /// Supplies null as the request data; the reroll and accept requests both use it.
    /// </summary>
    string GNID_Skill_Refresh()
    {
        return null;
    }
    #endregion

    #region general methods
    /// <summary>
    /// Maps a category sprite name to a grid index. atk_ covers 0-9, def_ 10-19 and asst_ 20-29,
    /// and any other name is read as spc_ for 30-39. For def_3 the result is 3 - 1 + 10 = 12; a
    /// name with no number after the prefix makes int.Parse throw.
    /// </summary>
    int SpriteName2Index(string spriteName)
    {
        int index = 0;
        if (spriteName.IndexOf("atk_") >= 0)
        {
            index = int.Parse(spriteName.Substring("atk_".Length)) - 1 + 0;
        }
        else if (spriteName.IndexOf("def_") >= 0)
        {
            index = int.Parse(spriteName.Substring("def_".Length)) - 1 + 10;
        }
        else if (spriteName.IndexOf("asst_") >= 0)
        {
            index = int.Parse(spriteName.Substring("asst_".Length)) - 1 + 20;
        }
        else
        {
            index = int.Parse(spriteName.Substring("spc_".Length)) - 1 + 30;
        }
        return index;
    }
    #endregion

    #region custom event handler
    /// <summary>
    /// During the drag tutorial the close only shows a notice. Otherwise pending slot edits are
    /// saved and the save callbacks close the window; when nothing changed, it closes at once.
    /// </summary>
    void SkillCloseBtnOnClick(GameObject sender)
    {
        if (isInNewbie)
        {
            _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_NOTICE_SKILL_FIN_TEACH"));
            return;
        }

        if (_needUpdateSkill)
        {
            _connectPanel.Connect(NetAction.GAME_SKILL_CHANGE_SLOT, new GetNetActionData(GNID_Skill_ChangeSlot), new NetConnectSuccesCallback(NCDCallback_Skill_ChangeSlot), new CommCallback(NCDCallback_Skill_ChangeSlot_Failed));
            // The flag is cleared when the request is sent, not when it succeeds.
            _needUpdateSkill = false;
        }
        else
        {
            _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
        }
    }

    /// <summary>
    /// The grid index comes from the box name, so SkillBox13 gives 12. While a reroll is shown,
    /// details are built from tempNewTable and tempNewExpert; otherwise InitDetal uses the
    /// committed table.
    /// </summary>
    void SkillDetailOnClick(GameObject sender)
    {
        int skill_id = int.Parse(sender.name.Substring("SkillBox".Length)) - 1;
        if (table_type == TableType.TABLE_TEMP_NEW)
        {
            SKSkill skill = SKSkill.CreateSkill(skill_id, Summer_Cache.skillCache.tempNewTable[skill_id], Summer_Cache.skillCache.tempNewExpert);
            _skill_info.SetSkillInfo(skill, Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at));
            return;
        }
        InitDetal(skill_id);
    }

    /// <summary>
    /// Slot clicks are ignored during the tutorial or when there is no current hero. An unlocked
    /// slot holding a skill shows its details, and a locked slot either offers a purchase or
    /// explains the VIP requirement.
    /// </summary>
    void MySkillDetailOnClick(GameObject sender)
    {
        if (isInNewbie) return;

        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        if (heroData_current == null) return;
        // Slot names are SlotN, so Slot3 gives index 2.
        int slot = int.Parse(sender.name.Substring("Slot".Length)) - 1;
        string skillSlotStr = heroData_current.skill;
		int[] skillslotdata = Summer_Cache.skillCache.SkillSlotStr2Int (skillSlotStr);
        if (slot >= Summer_Cache.skillCache.slotNum)//格子未解锁
        {
            int vip_level = ValvaVio_Caches.sKCharInfo.mVipLevel;// 获得VIP等级
            // The slot is within the VIP level's skill_slot allowance, so it can be bought for
            // SKILL_EXTENSION_COST gold. Too little gold only shows a notice; enough gold opens a
            // confirm dialog that leads to BuySlotConfirm.
            if (slot < KGameData.sJSData_VipData[vip_level]["skill_slot"].toInt())
			{
				int price =KGameData.sJsObjData_GameStaticValues["SKILL_EXTENSION_COST"].toInt();
                // vip限制解锁格子
                if (ValvaVio_Caches.sCharData.mGold < price)
                {
                    _connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_NOTICE_SKILL_BUY_SLOT", slot + 1, price));
                }
                else
                {
                    _connectPanel.messageDialog.Show(KMulLanguage.sGetText("M_NOTICE_SKILL_CONFIRM", price), BuySlotConfirm, FuncNull);
                }
            }
            else
            {
                // Finds the lowest VIP level, from the current one upward, whose skill_slot is
                // greater than the slot index; slot index 5, for example, needs a level with
                // skill_slot of at least 6. If no level qualifies, the current level is shown.
                int min_vip_level = vip_level;
                for (int i = vip_level; i < KGameData.sJSData_VipData.Count; i++)
                {
                    if (KGameData.sJSData_VipData[i]["skill_slot"].toInt() > slot)
                    {
                        min_vip_level = i; break;
                    }
                }
                _connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("M_NOTICE_SKILL_VIP_LIMIT", slot + 1, min_vip_level));
            }
        }
        else
        {
            if (skillslotdata[slot] >= 0)
            {
                InitDetal(skillslotdata[slot]);
            }
        }
    }

    /// <summary>
    /// The confirmed purchase sends the expand request, and NCDCallback_Expand applies the result.
    /// </summary>
    private void BuySlotConfirm()
    {
        _connectPanel.Connect(NetAction.GAME_SKILL_EXPAND, new GetNetActionData(GNID_Expand), new NetConnectSuccesCallback(NCDCallback_Expand));
    }
    /// <summary>
    /// Cancel handler for the confirm dialog; it does nothing.
    /// </summary>
    private void FuncNull()
    {
    }

    string GNID_Expand()
    {
        return null;
    }

    /// <summary>
    /// Applies character data and the new slot_num from the response, then redraws the current
    /// hero's slots so the newly unlocked one shows as empty.
    /// </summary>
    public void NCDCallback_Expand(LitJson.JsonData jsonData)
    {
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        Summer_Cache.skillCache.slotNum = jsonData["slot_num"].toInt();

        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        if (heroData_current != null)
        {
            string skillSlotStr = heroData_current.skill;

			int[] skillslotdata = Summer_Cache.skillCache.SkillSlotStr2Int (skillSlotStr);
            
            RepaintSkillSlot(skillslotdata);
        }
    }

    /// <summary>
    /// Shows details for an entry of the committed table; skill_id is a grid index from 0 to 39.
    /// </summary>
    void InitDetal(int skill_id)
    {
		SKSkill skill = SKSkill.CreateSkill (skill_id, Summer_Cache.skillCache.skillTable [skill_id], Summer_Cache.skillCache.skillExpert);
        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        _skill_info.SetSkillInfo(skill, heroData_current);
    }

    /// <summary>
    /// Handles both ends of a drag on grid boxes and slots. On press it shows the cursor sprite
    /// over the source and records _cursorIndex and _cursorType. A grid box can be dragged only
    /// when its entry in the shown table is non-negative, and a slot only when it holds a skill. On
    /// release it tests the cursor's collider against each slot and builds the new slot array,
    /// committing it to the hero when something changed.
    /// </summary>
    void SkillDragOnPress(GameObject sender, bool trigger)
    {
        int[] _array = null;
        if (table_type == TableType.TABLE_NOW)
        {
            _array = Summer_Cache.skillCache.skillTable;
        }
        else
        {
            _array = Summer_Cache.skillCache.tempNewTable;
        }

        SKHeroData heroData_current = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        if (heroData_current == null)
        {
            return;
        }

        if (trigger)
        {
            bool isSkillBox = false;

            string skillSlotStr = heroData_current.skill;
			int[] slotData_t = Summer_Cache.skillCache.SkillSlotStr2Int (skillSlotStr);

            // Grid boxes are checked first; the slots are searched only when the sender is not a
            // draggable box.
            for (int i = 0; i < _skillSprites.Length; i++)
            {
                if (sender == _skillSprites[i] && _array[i] >= 0)
                {
                    _cursorSprite.SetActive(true);
                    _cursorSprite.transform.position = sender.transform.position;
                    int id = int.Parse(sender.name.Substring("SkillBox".Length)) - 1;
                    _cursorSprite.GetComponent<UISprite>().spriteName = SkillGrid.GetSpriteName(id);
                    isSkillBox = true;
                    _cursorIndex = i;
                    _cursorType = CursorType.CURSOR_TYPE_TABLE;
                    break;
                }
            }
            if (!isSkillBox)
            {
                for (int i = 0; i < _equipedSkill.Length; i++)
                {
                    if (sender == _equipedSkill[i])
                    {
                        if (slotData_t[i] >= 0)
                        {
                            _cursorSprite.SetActive(true);
                            _cursorSprite.transform.position = sender.transform.position;
                            // The skill id for the cursor picture is read at the index parsed from
                            // the slot's SlotN name, which equals i when the names follow slot
                            // order.
                            int slot = int.Parse(sender.name.Substring("Slot".Length)) - 1;
                            int id = slotData_t[slot];
                            _cursorSprite.GetComponent<UISprite>().spriteName = SkillGrid.GetSpriteName(id);
                            _cursorIndex = i;
                            _cursorType = CursorType.CURSOR_TYPE_SLOT;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            bool result = true;
            // Working copy of the hero's slots. Edits go here, so the original array can still be
            // read during the loop.
            int[] replace = new int[7];
            bool isChanged = false;

            string skillSlotStr = heroData_current.skill;
			int[] skillslotdata = Summer_Cache.skillCache.SkillSlotStr2Int(skillSlotStr);
            for (int i = 0; i < skillslotdata.Length; i++)
            {
                replace[i] = skillslotdata[i];
            }

            Bounds cursorBounds = _cursorSprite.GetComponent<BoxCollider>().bounds;
            // The first slot whose collider overlaps the cursor decides the outcome. A slot drag
            // onto a different unlocked slot moves the skill there and empties the source,
            // overwriting what the target held. A table drag onto an unlocked slot puts grid index
            // _cursorIndex into it, except while a reroll is shown, when only a notice appears.
            // Any other overlap, such as the same slot or a locked one, leaves the slots
            // unchanged.
            for (int i = 0; i < _equipedSkill.Length; i++)
            {
                if (cursorBounds.Intersects(_equipedSkill[i].GetComponent<BoxCollider>().bounds))
                {
                    if (_cursorType == CursorType.CURSOR_TYPE_SLOT)
                    {
                        if (_cursorIndex != i && i < Summer_Cache.skillCache.slotNum)
                        {
                            replace[i] = skillslotdata[_cursorIndex];
                            replace[_cursorIndex] = -1;
                            isChanged = true;
                            break;
                        }
                    }
                    else if (_cursorType == CursorType.CURSOR_TYPE_TABLE && i < Summer_Cache.skillCache.slotNum)
                    {
                        if (table_type == TableType.TABLE_TEMP_NEW)
                        {
                            _connectPanel.mSimpleMessageDialog.SimpleShow("刷新出来的技能，需要设置上才可以装备");
                        }
                        else
                        {
                            replace[i] = _cursorIndex;
                            isChanged = true;
                            break;
                        }
                    }
                    result = false;
                    break;
                }
            }
            // Released over no slot: a drag that started in a slot unequips that skill, and a drag
            // from the grid does nothing.
            if (result)
            {
                if (_cursorType == CursorType.CURSOR_TYPE_SLOT)
                {
                    replace[_cursorIndex] = -1;
                    isChanged = true;
                }
            }
            if (isChanged)
            {
                // Duplicates are cleared after the move, so if the dropped skill is already in
                // another slot, the lower-numbered slot keeps it and the other is emptied.
                CheckSlot(replace);
                RepaintSkillSlot(skillslotdata);

				// The hero's skill string is rewritten locally and marked to be saved on close.
				// The tutorial finger then stops and the close-button tutorial step opens.
				newSlotDataStr = SlotData2Str (replace);
                heroData_current.skill = newSlotDataStr;
                RepaintSkillSlot(replace);
                _needUpdateSkill = true;

                GuideFinger.StopFinger();
                _connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SkillClose, _skillWindow.transform.FindChild("BG").FindChild("CloseButton").gameObject);

                isInNewbie = false;
            }
            // Drag state is reset on every release, whether or not anything changed.
            _cursorIndex = -1;
            _cursorSprite.SetActive(false);
            _cursorType = CursorType.CURSOR_TYPE_NONE;
        }
    }

    /// <summary>
    /// Writes the slots as index,value pairs joined by ';', where value is skillTable at that
    /// index, or -1 for an empty slot. For {3, -1} with skillTable[3] = 5 the result is 3,5;-1,-1.
    /// </summary>
    string SlotData2Str(int[] data)
    {
        System.Text.StringBuilder slot_strbuilder = new System.Text.StringBuilder(string.Empty);
        for (int i = 0; i < data.Length; i++)
        {
            slot_strbuilder.Append(data[i]).Append(",");
            if (data[i] >= 0)
            {
                slot_strbuilder.Append(Summer_Cache.skillCache.skillTable[data[i]]);
            }
            else
            {
                slot_strbuilder.Append("-1");
            }
            if (i != data.Length - 1)
            {
                slot_strbuilder.Append(";");
            }
        }

        return slot_strbuilder.ToString();
    }

    /// <summary>
    /// While a drag is active, the cursor follows the touch in world space, and its local z is
    /// reset to 0 to keep it in the panel's plane.
    /// </summary>
    void SkillOnDrag(GameObject sender, Vector2 delta)
    {
        if (_cursorType != CursorType.CURSOR_TYPE_NONE)
        {
            _cursorSprite.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
            Vector3 localPos = _cursorSprite.transform.localPosition;
            localPos.z = 0;
            _cursorSprite.transform.localPosition = localPos;
        }
    }

    void RefreshBtnOnClick(GameObject sender)
    {
        if (isInNewbie)
        {
            return;
        }

        // The level compared is mLevel + 1. With SKILL_REMOVE_LEVEL 10, mLevel 8 gives 9 and is
        // refused, while mLevel 9 passes.
        int level = ValvaVio_Caches.sCharData.mLevel + 1;
		int limit_level =KGameData.sJsObjData_GameStaticValues["SKILL_REMOVE_LEVEL"].toInt();
        if (level < limit_level)
        {
            _connectPanel.mSimpleMessageDialog.SimpleShow("重置技能需要等级达到" + limit_level + "才可以使用");
            return;
        }

        int vip_level = ValvaVio_Caches.sKCharInfo.mVipLevel;// 获得VIP等级
        int free_num = KGameData.sJSData_VipData[vip_level]["free_skil_reset"].toInt();
        // Refused only when the free rerolls are used up and gold is below SKILL_RESET_COST;
        // otherwise the request is sent.
        if (Summer_Cache.skillCache.freeNum >= free_num
			&& ValvaVio_Caches.sCharData.mGold < KGameData.sJsObjData_GameStaticValues["SKILL_RESET_COST"].toInt())
        {
            _connectPanel.messageDialog.ShowLackGold();
            return;
        }

        _connectPanel.Connect(NetAction.GAME_SKILL_REFRESH, new GetNetActionData(GNID_Skill_Refresh), new NetConnectSuccesCallback(NCDCallback_Skill_Refresh));
    }

    /// <summary>
    /// Accepts the shown reroll; no level or cost checks are made here.
    /// </summary>
    void RefreshSetBtnOnClick(GameObject sender)
    {
        _connectPanel.Connect(NetAction.GAME_REFRESH_SKILL_SET, new GetNetActionData(GNID_Skill_Refresh), new NetConnectSuccesCallback(NCDCallback_Skill_Refresh_Set));
    }
    #endregion

    #region HeroChange
    /// <summary>
    /// Shows the hero picker and hides the switch button; CloseHeroBtnsOnClick reverses both.
    /// </summary>
    void ChangeBtnOnClick(GameObject sender)
    {
        _heroBtns.SetActive(true);
        _changeBtn.SetActive(false);
    }

    void CloseHeroBtnsOnClick(GameObject sender)
    {
        _heroBtns.SetActive(false);
        _changeBtn.SetActive(true);
    }

    /// <summary>
    /// The five hint labels in picker order, built on first use.
    /// </summary>
    KHintNumberLabel[] hero_hints;

    /// <summary>
    /// Fills the switch button with the current hero, sets up the five-box hero picker, then hides
    /// the picker. A hero's hint is 0 when all its slots are filled for the current slotNum and 1
    /// otherwise.
    /// </summary>
    void SetHeroBtnName()
    {
        UIEventListener.Get(_changeBtn).onClick = ChangeBtnOnClick;
        UILabel heroName = _changeBtn.transform.FindChild("Name").GetComponent<UILabel>();
        KIconTextureSprite iconFrame = _changeBtn.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
        SKHeroData current_hero_data = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        if (current_hero_data != null)
        {
            heroName.text = KMulLanguage.sGetHeroName(current_hero_data.hero_id);
            iconFrame.Init(KGameDefine.InventoryType.HERO, current_hero_data.hero_id);

            if (current_hero_data.IsSkillAllFull(Summer_Cache.skillCache.slotNum))
            {
                changeHint.SetNumber(0);
            }
            else
            {
                changeHint.SetNumber(1);
            }
        }

        GameObject mask = _heroBtns.transform.FindChild("Mask").gameObject;
        UIEventListener.Get(mask).onClick = CloseHeroBtnsOnClick;

        // 武将按钮初始化
        if (hero_hints == null)
        {
            hero_hints = new KHintNumberLabel[]{heroHint1, heroHint2, heroHint3, heroHint4, heroHint5};
        }
        for (int i = 0; i < 5; i++)
        {
            int index;
            int i_ = i + 1;
            GameObject heroBox = _heroBtns.transform.FindChild("Hero" + i_).gameObject;
            index = i;

            // Each box takes one of three states. A hero with data gets its name, icon, click
            // handler and hint. A position within the hero count but without data shows the
            // unknown mark with hint 1. A position past the hero count shows the lock with hint 0.
            if (i < Sky_Caches.heroCache.GetHeroNum())
            {
                // Extends mercinaryList so every counted hero has an entry: with 2 entries,
                // position 2 appends -2, which maps back to hero index 2.
                if (i >= Summer_Cache.inventoryData.mercinaryList.Count)
                {
                    Summer_Cache.inventoryData.mercinaryList.Add(Summer_Cache.inventoryData.mercinaryList.Count * -1);
                }
                index = Summer_Cache.inventoryData.mercinaryList[i] * -1;

                SKHeroData hero = Sky_Caches.heroCache.GetHeroData(index);
                if (hero != null)
                {
                    UIEventListener.Get(heroBox).onClick = ChangeHeroOnClick;

                    UILabel heroName2 = heroBox.transform.FindChild("Name").GetComponent<UILabel>();
                    KIconTextureSprite iconFrame2 = heroBox.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
                    heroName2.text = KMulLanguage.sGetHeroName(hero.hero_id);
                    iconFrame2.Init(KGameDefine.InventoryType.HERO, hero.hero_id);

                    if (hero.IsSkillAllFull(Summer_Cache.skillCache.slotNum))
                    {
                        hero_hints[i].SetNumber(0);
                    }
                    else
                    {
                        hero_hints[i].SetNumber(1);
                    }

                    UISprite unknow = heroBox.transform.FindChild("Unknown").GetComponent<UISprite>();
                    UISprite locked = heroBox.transform.FindChild("Lock").GetComponent<UISprite>();
                    unknow.alpha = 0;
                    locked.alpha = 0;
                }
                else
                {
                    KIconTextureSprite iconFrame2 = heroBox.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
                    iconFrame2.Init(KGameDefine.InventoryType.NONE, 0);
                    UISprite unknow = heroBox.transform.FindChild("Unknown").GetComponent<UISprite>();
                    UISprite locked = heroBox.transform.FindChild("Lock").GetComponent<UISprite>();
                    unknow.alpha = 1;
                    locked.alpha = 0;
                    hero_hints[i].SetNumber(1);
                }
            }
            else
            {
                KIconTextureSprite iconFrame2 = heroBox.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
                iconFrame2.Init(KGameDefine.InventoryType.NONE, 0);
                UISprite unknow = heroBox.transform.FindChild("Unknown").GetComponent<UISprite>();
                UISprite locked = heroBox.transform.FindChild("Lock").GetComponent<UISprite>();
                unknow.alpha = 0;
                locked.alpha = 1;
                hero_hints[i].SetNumber(0);
            }
        }

        _heroBtns.SetActive(false);
    }

    /// <summary>
    /// Box names are HeroN, so Hero2 selects picker position 1, and its negated mercinaryList entry
    /// becomes now_hero_at. When that hero has data, the switch button, the slots and the grid are
    /// redrawn; the picker closes either way.
    /// </summary>
    void ChangeHeroOnClick(GameObject sender)
    {
        int hero_banch = int.Parse(sender.name.Substring("Hero".Length)) - 1;
        int old_heroat = Summer_Cache.inventoryData.mercinaryList[hero_banch] * -1;
        SKHeroData old_heroData = Sky_Caches.heroCache.GetHeroData(old_heroat);
        Sky_Caches.heroCache.now_hero_at = old_heroat;

        SKHeroData new_heroData = Sky_Caches.heroCache.GetHeroData(Sky_Caches.heroCache.now_hero_at);
        if (new_heroData != null && old_heroData != null)
        {
            UILabel heroName = _changeBtn.transform.FindChild("Name").GetComponent<UILabel>();
            KIconTextureSprite iconFrame = _changeBtn.transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();

            heroName.text = KMulLanguage.sGetHeroName(old_heroData.hero_id);
            iconFrame.Init(KGameDefine.InventoryType.HERO, old_heroData.hero_id);

            string skillStr = new_heroData.skill;
			int[] skillslotdata = Summer_Cache.skillCache.SkillSlotStr2Int (skillStr);
            RepaintSkillSlot(skillslotdata);
            RepaintSkill();
        }
        CloseHeroBtnsOnClick(sender);
        _skillWindow.GetComponent<UIPanel>().Refresh();
    }
    #endregion
}
