/*
 * Drives the stage-select scene: the stage map in normal or elite mode, the mission grid and star
 * rewards of a chosen stage, mission reward claims, a ranking view, and repeated rob runs of a
 * cleared mission. Static fields hold progress, mode and difficulty across scene loads.
 * EnterMission sets mode and difficulty before the scene loads, and Awake and InitMissionScript
 * read them to draw the map. A stage click goes through EnterStageWindow, which fetches inventory
 * if needed, into InitStageData. A mission cell opens RobWindowInit, and starting a run lets
 * Update send one rob request at a time, each reply to NCDCallback_Rob permitting the next.
 */
using UnityEngine;
using LitJson;

public class MissionScript : MonoBehaviour
{
    /// <summary>
    /// Seconds Update waits between successive rob requests once the previous reply has arrived.
    /// InitRobProcWindow presets the timer to this value so the first request goes out on the next
    /// frame.
    /// </summary>
    private const float BATTLE_DELAY_TIME = 1.5f;
    public GameObject MissionGrid;
    /// <summary>
    /// Scroll panel holding MissionGrid. InitStageData resets its position before and after
    /// rebuilding the cells, but only while its GameObject is active.
    /// </summary>
    public UIDraggablePanel draggableGrid;

    public EliteScript RobWindow;
    public GameObject RobProcWindow;
    public GameObject StageWindow;
    public GameObject MissionWindow;
    public GameObject RewardInfoWindow;
    /// <summary>
    /// Filled lazily from connectPanel.mGotInvenInfo the first time a dropped item is clicked in
    /// GotInvenInfoOpen.
    /// </summary>
    GotInvenInfoScript GotInvenInfoWindow;
    public StageInput MapInput;

    public KCharInfoPanelManager mCharInfoPanel;
    /// <summary>
    /// Zero-based index of the stage whose missions are shown, parsed from the clicked button name;
    /// InitStageData builds the mission grid only when it is zero or more. It is static, so it
    /// keeps its value across scene loads, and sNextMission also writes it.
    /// </summary>
    public static int stageNum = -1;
    /// <summary>
    /// Zero-based mission index within stageNum, parsed from the "MissionSprite" cell name and used
    /// by the rob requests and the mission reward lookup.
    /// </summary>
    public static int missionNum = -1;
    /// <summary>
    /// Cleared at the end of InitStageData; nothing here sets it back to true.
    /// </summary>
    public static bool IsStageInit = true;
    /// <summary>
    /// Highest normal stage index the player has reached. Stage buttons at or below it are enabled,
    /// and it indexes StageInput.stageOffset, clamped to the last entry, to scroll the map.
    /// </summary>
    public static int nowMyMaxStage = 0;
    public static int nowMyMaxMission = 0; //이번 스테이지의 미션 각각의 클리어 값.
    /// <summary>
    /// Ids (m_unique_id values) of mission rewards already claimed; null means none are recorded.
    /// NCDCallback_Get_Reward replaces it wholesale and HasRewardBeenGot searches it.
    /// </summary>
    public static int[] nowGotReward = null;
    public static int nowMyMaxEliteStage = 0; //엘리트 스테이지 최대치

    /// <summary>
    /// One entry per stage, indexed by stage number, with star_num, reward_got_arr (one flag per
    /// star reward tier) and hard_mark_arr (one flag per mission, set when cleared on hard). It
    /// must be filled before InitStageBtn or InitStageData run, since both index it without a null
    /// check.
    /// </summary>
    public static StarRewardData[] starRewardData = null;

    /// <summary>
    /// Template cell. InitStageData activates it, clones it once per mission, then deactivates it
    /// again so only the clones are visible.
    /// </summary>
    public GameObject mMissionCell;
    GameObject[] _missionSprites;
    public GameObject stageTitle;

    public KConnectPanel connectPanel;

	public GameObject mButton_BackMainScene;
	public GameObject mButton_Elite;
	public GameObject mButton_Rank;
	public GameObject mButton_Team;
	public GameObject mButton_Pet;
	public GameObject mButton_Skill;
	public GameObject RankView;
	
    /// <summary>
    /// Set while the plus or minus button is held; Update then calls RobNumSecUpdate to repeat the
    /// step every 0.1 seconds.
    /// </summary>
    bool _isPlusOnPress = false;
    bool _isMinusOnPress = false;
    /// <summary>
    /// Number of rob runs requested, kept at 1 or more by SetRobNum. _nowRobNum counts the replies
    /// received so far in the current run.
    /// </summary>
    int _robNum = 0;
    int _nowRobNum = 0;

    /// <summary>
    /// Shared timer that counts hold time for the plus/minus auto-repeat and, during a rob run, the
    /// delay between requests. Both uses reset it to zero, so a press during a run restarts the
    /// delay.
    /// </summary>
    float _robNumSecCount = 0;
    /// <summary>
    /// True from InitRobProcWindow until the run finishes, is stopped, or a request fails.
    /// </summary>
    bool _robProcStart = false;
    /// <summary>
    /// Gate allowing only one rob request in flight. Update clears it when sending, and
    /// NCDCallback_Rob sets it again unless the run must stop.
    /// </summary>
    bool mConnectOver = false;
    /// <summary>
    /// Running totals of exp and money for the current rob run, summed from the mission table on
    /// each reply.
    /// </summary>
    int _gainExp = 0;
    int _gainMoney = 0;

    UILabel _expMoneyLabel;

    LevelUpFrameScript _levelupFrame;

    /// <summary>
    /// Hidden item-slot template under the rob window, cloned for each item a rob reply reports.
    /// </summary>
    GameObject _got_inven;
    /// <summary>
    /// Clones made from _got_inven in the current run. InitRobProcWindow destroys and clears them
    /// before a new run starts.
    /// </summary>
    System.Collections.Generic.List<GameObject> _got_grids;

    /// <summary>
    /// Filled from the StageBtns children by InitStageBtn when null. Awake nulls it so each scene
    /// load rebuilds these caches from the new scene objects. The three parallel arrays below share
    /// its indexing, with one entry per stage button.
    /// </summary>
    public UIButton[] stage_buttons = null;
    GameObject[] stage_button_bgs = null;
    GameObject[] stage_button_lights = null;
    public GameObject[] star_chest_info = null;

    public enum Difficulty
    {
        NORMAL_STAGE,
        HARD_STAGE
    }

    public enum StageMode
    {
        NORMAL,
        ELITE
    }

    /// <summary>
    /// Chooses LazyReposition on the first grid build and the repositionNow flag on later rebuilds.
    /// </summary>
    bool mFirstInitGrid = false;

    /// <summary>
    /// Registers this instance with KCoreManager, binds the bottom buttons, and reopens any window
    /// recorded in the static windowStatus. InitStageBtn must run before MulLanguageInit, which
    /// reads stage_buttons that InitStageBtn fills after the null set above.
    /// </summary>
    private void Awake()
    {
        KCoreManager.inst.mMisstionScript = this;

        stage_buttons = null;
        star_chest_info = null;

		UIEventListener.Get(mButton_BackMainScene).onClick = ButtonCallback_BackMainScene;
		UIEventListener.Get(mButton_Elite).onClick = EliteOnClick;
        UIEventListener.Get(mButton_Rank).onClick = RankOnClick;
        UIEventListener.Get(mButton_Team).onClick = TeamOnClick;
        UIEventListener.Get(mButton_Pet).onClick = PetOnClick;
		UIEventListener.Get(mButton_Skill).onClick = SkillOnClick;

        // windowStatus is static, so it survives the scene load. It is cleared after use so the
        // window opens only once.
        if (MissionScript.windowStatus != AttributeManager.WindowStatus.WINDOW_NONE)
        {
            _attributeManager.EnterWindow(MissionScript.windowStatus);
            MissionScript.windowStatus = AttributeManager.WindowStatus.WINDOW_NONE;
        }
        InitMap();
        InitStageBtn();
        MulLanguageInit();

        // The static m_skill_hint keeps the first label assigned to it. Later loads reuse it
        // rather than this instance's skill_hint, but every Awake pushes the cached hint flag into
        // it.
        if (MissionScript.m_skill_hint == null)
        {
            MissionScript.m_skill_hint = skill_hint;
        }
        MissionScript.m_skill_hint.SetNumber(ValvaVio_Caches.sSkillHintFlag);
    }

    /// <summary>
    /// Writes each stage button's "Word" child with a color tag plus the localized name for stage
    /// index i.
    /// </summary>
    void MulLanguageInit()
    {
        for (int i = 0; i < stage_buttons.Length; i++)
        {
            stage_buttons[i].transform.FindChild("Word").GetComponent<UILabel>().text = "[f9e568]" + KMulLanguage.sGetStageName(i);
        }
    }
	
	public void ButtonCallback_BackMainScene(GameObject obj )
	{
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
	}	

    #region GradeBtnOnClick

    /// <summary>
    /// Toggles between normal and elite mode. Entering elite requires a level of at least the first
    /// dungeon's level_limit, and the refusal message shows limit + 1. After switching, the map is
    /// reset and scrolled to the player's furthest stage in the new mode, then the map tint and
    /// buttons are redrawn.
    /// </summary>
    void EliteOnClick(GameObject sender)
    {

        if (MissionScript.stage_mode == MissionScript.StageMode.NORMAL)
        {
            // This gate uses only dungeon 0's limit; per-stage limits are checked in InitStageBtn
            // and EliteBtnOnClick.
            int limit = KGameData.sJSData_DungeonData[0]["level_limit"].toInt();
            if (ValvaVio_Caches.sCharData.mLevel < limit)
            {
                connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ELITE_LIMIT", new object[]{ limit+1 }));
                return;
            }

            MissionScript.stage_mode = MissionScript.StageMode.ELITE;

            connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickEliteStage);

            string[] new_teach_str = { KMulLanguage.sGetText("S_ELITE_TEACH1") };
            connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_EliteClickStage, new_teach_str,
                stage_buttons[0].gameObject);
        }

        else
        {
            // Leaving elite also resets the difficulty to normal.
            MissionScript.stage_mode = MissionScript.StageMode.NORMAL;
            MissionScript.stage_difficulty = MissionScript.Difficulty.NORMAL_STAGE;
        }

        MapInput.ResetMap();

        float nowOffset = 0;
        if (MissionScript.stage_mode == MissionScript.StageMode.NORMAL)
        {
            // stageOffset holds one scroll offset per stage, and a max stage beyond its end uses
            // the last offset. For example, with 5 offsets and nowMyMaxStage 7, offset index 4 is
            // used.
            if (nowMyMaxStage >= StageInput.stageOffset.Length)
                nowOffset = StageInput.stageOffset[StageInput.stageOffset.Length - 1];
            else
                nowOffset = StageInput.stageOffset[nowMyMaxStage];
        }

        else
        {
            if (nowMyMaxEliteStage >= StageInput.stageOffset.Length)
                nowOffset = StageInput.stageOffset[StageInput.stageOffset.Length - 1];
            else
                nowOffset = StageInput.stageOffset[nowMyMaxEliteStage];
            // While the elite stage tutorial is pending, the map stays at offset 0 so the tutorial
            // target, the first stage button, is in view.
            if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_EliteClickStage))
                nowOffset = 0.0f;
        }

        MapInput.MoveMap(nowOffset, 0);
        InitMap();
        InitStageBtn();
    }
    void RankOnClick(GameObject sender)
    {
        // Requests the mission ranking with no body (GNID_Null); the reply fills RankView in
        // NCDCallback_Get_View.
        connectPanel.Connect(NetAction.GAME_MISSION_VIEW, GNID_Null, NCDCallback_Get_View);
    }
    void TeamOnClick(GameObject sender)
    {
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_INVENTORY);
    }
    void SkillOnClick(GameObject sender)
    {
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_SKILL);
    }
    void PetOnClick(GameObject sender)
    {
        _attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_PET);
    }
    string GNID_Null()
    {
        return null;
    }
	/// <summary>
	/// Row widgets are found once under RankView's grid and reused. _cuid_arr holds the character
	/// uid for each rank entry, for GetPlayerEquipView.
	/// </summary>
	UIDragPanelContents[] _rank_unit_list = null;
	long[] _cuid_arr;
    /// <summary>
    /// Shows RankView and fills one row per rank_data entry, hiding rows beyond the entry count.
    /// Each entry is written into the row at index rank - 1, so the reply's 1-based rank field
    /// picks the row. The top three get colored ordinal text, the logged-in player's name is gold
    /// and others are blue. Sets the scene status to STATUS_MISSION while the view is open.
    /// </summary>
    void NCDCallback_Get_View(LitJson.JsonData jsonData)
    {
        RankView.SetActive(true);

        if (_rank_unit_list == null)
            _rank_unit_list = RankView.transform.FindChild("DragContent").FindChild("Grid").GetComponentsInChildren<UIDragPanelContents>();

        // Sized to the entry count. Entries beyond the number of rows are never read, because the
        // loop runs over the rows.
        _cuid_arr = new long[jsonData["rank_data"].Count];

        for (int i = 0; i < _rank_unit_list.Length; ++i)
        {
            if (i < jsonData["rank_data"].Count)
            {

                _cuid_arr[i] = jsonData["rank_data"][i]["char_uid"].toLong();

                _rank_unit_list[i].gameObject.SetActive(true);
                int rank = jsonData["rank_data"][i]["rank"].toInt();
                // Default text for rank 4 and beyond is the gray prefix plus the plain number.
                string rankword = KGameDefine.GRAY_WORD + rank;
                if (rank == 1)
                    rankword = KGameDefine.YELLOW_WORD + "1st[-]";

                else if (rank == 2)
                    rankword = KGameDefine.LABEL_COLOR_MONEY + "2nd[-]";

                else if (rank == 3)
                    rankword = KGameDefine.ORANGE_WORD + "3rd[-]";

                _rank_unit_list[rank - 1].transform.FindChild("Rank").GetComponent<UILabel>().text = rankword;

                if (jsonData["rank_data"][i]["char_uid"].toLong() == ValvaVio_Caches.sLoginCharInfo.char_uid)
                {
                    _rank_unit_list[rank - 1].transform.FindChild("Name").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_GOLD + jsonData["rank_data"][i]["name"].toString();
                }
                else
                {
                    _rank_unit_list[rank - 1].transform.FindChild("Name").GetComponent<UILabel>().text = KGameDefine.BLUE_WORD + jsonData["rank_data"][i]["name"].toString();
                }
				
				string levelColor = string.Empty;
				
				_rank_unit_list[rank - 1].transform.FindChild("Level").GetComponent<UILabel>().text = levelColor;

                _rank_unit_list[rank - 1].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO, jsonData["rank_data"][i]["hero_id"].toInt());

                int cur_stage = jsonData["rank_data"][i]["stage"].toInt();
                int cur_mission = jsonData["rank_data"][i]["mission"].toInt();

                // cur_mission is zero-based, so mission 0 of a stage shows that stage's name
                // followed by 1.
                string clearStage = KMulLanguage.sGetStageName(cur_stage) + (cur_mission + 1);

                _rank_unit_list[rank - 1].transform.FindChild("Result").GetComponent<UILabel>().text = clearStage;

                // Every row uses the same handler; GetPlayerEquipView works out the row from its
                // position.
                UIEventListener.Get(_rank_unit_list[rank - 1].gameObject).onClick = GetPlayerEquipView;

            }
            else
                _rank_unit_list[i].gameObject.SetActive(false);


        }

        UIEventListener.Get(RankView.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = CloseRankViewOnClick;
        RankView.transform.FindChild("_TalkComps").FindChild("_Talk").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_MISSION_RANK");

        RankView.GetComponent<UIPanel>().Refresh();

        StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
    }

    /// <summary>
    /// Recovers the row index from the clicked row's grid position. The (int) cast applies to
    /// localPosition.y before the division: with cellHeight 80 and y -160, rank_num = -160 / 80 *
    /// -1 = 2, which indexes _cuid_arr to open that character's equipment view.
    /// </summary>
    void GetPlayerEquipView(GameObject sender)
    {
        int pos_offset = (int)sender.transform.parent.GetComponent<UIGrid>().cellHeight;
        int rank_num = (int)sender.transform.localPosition.y / pos_offset * -1;
        if (KCoreManager.GetInst().mCharInfoPanelManager != null)
        {
            KCoreManager.GetInst().mCharInfoPanelManager.equipView.InitEquipView(_cuid_arr[rank_num]);
        }
    }

    /// <summary>
    /// Closing the ranking returns the scene status to STATUS_STAGE.
    /// </summary>
    void CloseRankViewOnClick(GameObject sender)
    {
        RankView.SetActive(false);
        StageInput.status = StageInput.StageSceneStatus.STATUS_STAGE;
    }

    #endregion

    /// <summary>
    /// Tints every stage background sprite white in normal mode or about (1, 0.49, 0.96) in elite,
    /// and shows hintPoint only in normal mode. It also swaps the elite button's background sprite
    /// to match the mode. Called after every mode change and at the end of InitStageData.
    /// </summary>
    void InitMap()
    {
        UISprite[] StageBG = StageWindow.transform.FindChild("StagePanel").FindChild("StageBG").GetComponentsInChildren<UISprite>();
        for (int i = 0; i < StageBG.Length; i++)
        {
            if (MissionScript.stage_mode == MissionScript.StageMode.NORMAL)
            {
                StageBG[i].color = Color.white;
                hintPoint.SetActive(true);
            }
            else
            {
                StageBG[i].color = new Color(1f, (float)125 / 255, (float)245 / 255);
                hintPoint.SetActive(false);
            }
        }

        UISprite tex = mButton_Elite.transform.FindChild("Background").GetComponent<UISprite>();
        if (MissionScript.stage_mode == MissionScript.StageMode.NORMAL)
            tex.spriteName = "18";
        else
            tex.spriteName = "17";

        // Resizes the widget to the newly assigned sprite's native size.
        tex.MakePixelPerfect();
    }
    /// <summary>
    /// Unity calls Start after the Awake of every object in the loaded scene, so stage_buttons is
    /// already built when InitMissionScript reads it.
    /// </summary>
    void Start()
    {
        InitMissionScript();
        if (KCoreManager.sGetConnectPanel() != null)
        {
            KCoreManager.sGetConnectPanel().tempNoticePanel.OpenPanel(ValvaVio_Caches.sTempNoticeContent);
        }
    }

    /// <summary>
    /// Resets the scene UI: refreshes the character panel from cache, hides the mission window,
    /// ends any rob run and closes dialogs. It then advances and opens newbie tutorials anchored on
    /// the first stage button or the skill button. Unless a stage-clicking tutorial is pending, it
    /// scrolls the map to the player's furthest stage in the current mode, with the same clamping
    /// as EliteOnClick.
    /// </summary>
    public void InitMissionScript()
    {
        mCharInfoPanel.InitCharInfoPanelByCache();

        KLoadManager.sSetCameraFadeOut();
        KDebug.InitKCoreManagerAssetLoader(this);

        MissionWindow.SetActive(false);
        _robProcStart = false;

        connectPanel.messageDialog.CloseDialogInst();
        connectPanel.mSimpleMessageDialog.Close(null);

        GameObject new_teach_go = stage_buttons[0].gameObject;
        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickStageIcon);
        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickStage, null, new_teach_go, StageWindow.transform);

        string[] strlist = { "困难模式开启了，现在就去挑战看看吧" };
        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage, strlist, new_teach_go, StageWindow.transform);

		strlist = new string[] { "技能刷新开启了，现在就去看看吧" };
        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_RefreshSkillClickAttribute, strlist, mButton_Skill, StageWindow.transform);

        if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickStage) || KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickStageIcon))
            StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;

        MapInput.ResetStageInput();
        // During these tutorials neither ResetMap nor MoveMap runs, so the map keeps the position
        // ResetStageInput leaves it in.
        if (!KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickStage) && !KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage)
            && !KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_SkillClickStage))
        {
            MapInput.ResetMap();

            float nowOffset = 0;
            if (MissionScript.stage_mode == MissionScript.StageMode.NORMAL)
            {
                if (nowMyMaxStage >= StageInput.stageOffset.Length)
                    nowOffset = StageInput.stageOffset[StageInput.stageOffset.Length - 1];
                else
                    nowOffset = StageInput.stageOffset[nowMyMaxStage];
            }
            else
            {
                if (nowMyMaxEliteStage >= StageInput.stageOffset.Length)
                    nowOffset = StageInput.stageOffset[StageInput.stageOffset.Length - 1];
                else
                    nowOffset = StageInput.stageOffset[nowMyMaxEliteStage];
            }

            MapInput.MoveMap(nowOffset, 0);
        }

        string[] new_teach_str = { KMulLanguage.sGetText("S_ELITE_TEACH2") };
        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickEliteStage,
            new_teach_str, mButton_Elite.gameObject);
    }

    /// <summary>
    /// Each frame, repeats the plus/minus step while a button is held and drives the rob loop. Once
    /// the run's count is reached, it calls the stop button's handler, which turns that button into
    /// a close button. Otherwise, when the previous reply is in, it waits BATTLE_DELAY_TIME
    /// seconds, then sends the next GAME_MISSION_ROB request.
    /// </summary>
    void Update()
    {
        if (_isMinusOnPress || _isPlusOnPress)
        {
            RobNumSecUpdate();
        }

        if (_robProcStart && mConnectOver)
        {
            // Checked before the timer so the run ends right after the last reply rather than
            // after another delay.
            if (_nowRobNum >= _robNum)
            {
                GameObject go = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("StopButton").gameObject;
                RobProcStopOnClick(go);
                return;
            }

            _robNumSecCount += Time.deltaTime;
            if (_robNumSecCount >= BATTLE_DELAY_TIME)
            {
                _robNumSecCount = 0;
                // Cleared before Connect so no second request goes out while this one is pending.
                // NCDCallback_Rob sets it again, while Rob_Failed ends the run instead.
                mConnectOver = false;
                connectPanel.Connect(NetAction.GAME_MISSION_ROB, GNID_Rob, NCDCallback_Rob, Rob_Failed);
            }
        }
    }

    /// <summary>
    /// Builds the button caches on the first call, then redraws every stage button for the current
    /// mode. In normal mode, stages up to nowMyMaxStage are enabled with a star chest showing
    /// collected stars over the total needed; later stages are disabled and grey with "0 / ?". In
    /// elite mode all buttons stay clickable, only reachable ones light up, and clicks go to
    /// EliteBtnOnClick.
    /// </summary>
    public void InitStageBtn()
    {
        if (stage_buttons == null)
        {
            stage_buttons = StageWindow.transform.FindChild("StagePanel").FindChild("StageBtns").GetComponentsInChildren<UIButton>();
            stage_button_lights = new GameObject[stage_buttons.Length];
            stage_button_bgs = new GameObject[stage_buttons.Length];
            star_chest_info = new GameObject[stage_buttons.Length];
            for (int i = 0; i < stage_buttons.Length; i++)
            {
                stage_button_lights[i] = stage_buttons[i].transform.FindChild("Light").gameObject;
                stage_button_bgs[i] = stage_buttons[i].transform.FindChild("Background").gameObject;
                star_chest_info[i] = stage_buttons[i].transform.FindChild("StarChest").gameObject;
            }
        }

        if (MissionScript.stage_mode == MissionScript.StageMode.NORMAL)
        {
            for (int i = 0; i < stage_buttons.Length; i++)
            {
                stage_button_bgs[i].SetActive(true);
                star_chest_info[i].SetActive(true);
                UISprite chest_sprite = star_chest_info[i].transform.FindChild("Chest").GetComponent<UISprite>();
                chest_sprite.spriteName = "hero_star";
                chest_sprite.transform.localScale = new Vector3(32, 32, 1);
                chest_sprite.transform.localPosition = new Vector3(0, 4, 0);

                if (i <= nowMyMaxStage)
                {
                    stage_buttons[i].KSetIsEnable(true);
                    UIEventListener.Get(stage_buttons[i].gameObject).onClick = StageBtnOnClick;

                    if (i == nowMyMaxStage)
                    {
                        // hintPoint is reparented under the "Hint" child of the furthest reached
                        // stage, which marks it on the map.
                        hintPoint.transform.parent = stage_buttons[i].transform.FindChild("Hint");
                    }

                    int len = starRewardData[i].reward_got_arr.Length;
                    int allNeedStar = KGameData.sJSData_StartReward[i][len - 1]["need"].toInt();
                    bool redPoint = false;
                    // The red point shows when any unclaimed tier's need is met, and the label
                    // total is the last tier's need. For example, with star_num 5, tier needs 3, 6
                    // and 9 and nothing claimed, tier 0 qualifies, so the point shows, the chest
                    // spins and the label reads "5 / 9".
                    for (int j = 0; j < len; j++)
                    {
                        if (starRewardData[i].reward_got_arr[j] == false)
                        {
                            if (starRewardData[i].star_num >= KGameData.sJSData_StartReward[i][j]["need"].toInt())
                            {
                                redPoint = true;
                            }
                        }
                    }
                    chest_sprite.color = Color.white;
                    star_chest_info[i].transform.FindChild("Num").GetComponent<UILabel>().text =
                        starRewardData[i].star_num + " / " + allNeedStar;
                    if (redPoint == true)
                    {
                        star_chest_info[i].transform.FindChild("NewPoint").FindChild("Point").GetComponent<UISprite>().alpha = 1;
                        chest_sprite.GetComponent<TweenRotation>().enabled = true;
                    }
                    else
                    {
                        star_chest_info[i].transform.FindChild("NewPoint").FindChild("Point").GetComponent<UISprite>().alpha = 0;
                        chest_sprite.GetComponent<TweenRotation>().enabled = false;
                    }
                }
                else
                {
                    stage_buttons[i].KSetIsEnable(false);
                    chest_sprite.color = Color.gray;
                    chest_sprite.GetComponent<TweenRotation>().enabled = false;
                    star_chest_info[i].transform.FindChild("Num").GetComponent<UILabel>().text = "0 / ?";
                    star_chest_info[i].transform.FindChild("NewPoint").FindChild("Point").GetComponent<UISprite>().alpha = 0;
                }
                stage_button_lights[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < stage_buttons.Length; i++)
            {
                stage_buttons[i].KSetIsEnable(true);
                star_chest_info[i].SetActive(false);
                int limit = KGameData.sJSData_DungeonData[i]["level_limit"].toInt();
                // An elite stage lights up only if it is within both elite and normal progress and
                // the character meets that dungeon's level_limit. For example, nowMyMaxStage 4 and
                // nowMyMaxEliteStage 2 with all limits met light buttons 0 to 2.
                if (i <= nowMyMaxEliteStage && i <= nowMyMaxStage && ValvaVio_Caches.sCharData.mLevel >= limit)
                {
                    stage_button_bgs[i].SetActive(true);
                    stage_button_lights[i].SetActive(true);
                }
                else
                {
                    stage_button_bgs[i].SetActive(false);
                    stage_button_lights[i].SetActive(false);
                }

                // Handlers are rebound on every redraw, replacing the normal-mode StageBtnOnClick.
                UIEventListener.Get(stage_buttons[i].gameObject).onClick = EliteBtnOnClick;
            }
        }
    }


    /// <summary>
    /// Button names are "Stage" plus a 1-based number, so "Stage3" gives idx 2. The checks run in
    /// order: normal progress, elite progress, then level. Each failure shows a message naming the
    /// previous stage (idx - 1) or limit + 1, then returns. On success it sets STATUS_MISSION and
    /// opens the elite window for idx.
    /// </summary>
    void EliteBtnOnClick(GameObject sender)
    {
        string si = sender.name;
        int idx = int.Parse(si.Substring("Stage".Length)) - 1;
        int limit = KGameData.sJSData_DungeonData[idx]["level_limit"].toInt();
        if (idx > nowMyMaxStage)
        {
            string stageName = KMulLanguage.sGetStageName(idx - 1);
            connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ELITE_STAGE_LIMIT", new object[] { stageName }));
            return;
        }

        if (idx > nowMyMaxEliteStage)
        {
            string stageName = KMulLanguage.sGetStageName(idx - 1);
            connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ELITE_ELITE_LIMIT", new object[] { stageName }));
            return;
        }

        if (ValvaVio_Caches.sCharData.mLevel < limit)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ELITE_LEVEL_LIMIT", new object[] { limit + 1 }));
            return;
        }

        StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
        eliteWindow.InitElite(idx);
    }

    /// <summary>
    /// Uses the same name parsing as EliteBtnOnClick, so "Stage1" sets stageNum 0. Only reachable
    /// stages get this handler from InitStageBtn.
    /// </summary>
    void StageBtnOnClick(GameObject sender)
    {
        StageInput.status = StageInput.StageSceneStatus.STATUS_MISSION;
        string si = sender.name;
        stageNum = int.Parse(si.Substring("Stage".Length)) - 1;
        EnterStageWindow();
    }

    /// <summary>
    /// When AttributeScript reports that the inventory must be fetched, it requests it first. The
    /// reply handler reloads the caches and calls back here; otherwise it goes straight to
    /// InitStageData.
    /// </summary>
    void EnterStageWindow()
    {
        if (AttributeScript.IsNeedGetNetData())
            connectPanel.Connect(NetAction.GAME_WHOLE_INVENTORY, AttributeScript.GNID_Get, NCDCallback_Get_Attribute);
        else
            InitStageData();
    }

    /// <summary>
    /// Clears and then reloads the inventory cache and the hero battle list from the reply before
    /// retrying EnterStageWindow.
    /// </summary>
    public void NCDCallback_Get_Attribute(LitJson.JsonData jsonData)
    {
        Summer_Cache.inventoryData.ZeroData();
        Summer_Cache.inventoryData.IniteInventoryData(jsonData);
        Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);

        this.EnterStageWindow();
    }

    /// <summary>
    /// Rebuilds the mission window for stageNum: destroys old cells and clones one cell per
    /// mission, styled by progress. It then scrolls to the current row, rebuilds the star reward
    /// list and advances the tutorials. The difficulty is set to NORMAL_STAGE on entry. With a
    /// negative stageNum the window is left alone, but IsStageInit is still cleared and the map
    /// redrawn.
    /// </summary>
    void InitStageData()
    {
        MissionScript.stage_difficulty = MissionScript.Difficulty.NORMAL_STAGE;
        if (stageNum == nowMyMaxStage)
        {
            if (stageNum == KGameData.sJSData_MissionData.Count - 1)
            {
                if (nowMyMaxMission < KGameData.sJSData_MissionData[stageNum]["missions"].Count)
                {
                    MissionScript.stage_difficulty = MissionScript.Difficulty.NORMAL_STAGE;
                }
            }
            else
            {
                MissionScript.stage_difficulty = MissionScript.Difficulty.NORMAL_STAGE;
            }
        }

        if (_got_inven == null) // 캐쉬처리.
            _got_inven = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("GotInven").gameObject;
        _got_inven.SetActive(false);

        if (_got_grids == null) // 캐쉬처리.
            _got_grids = new  System.Collections.Generic.List<GameObject>();



        if (stageNum >= 0)
        {
            MissionWindow.SetActive(true);

            UIDragPanelContents[] preDragContent = MissionGrid.GetComponentsInChildren<UIDragPanelContents>();
            if (preDragContent.Length > 0)
            {
                for (int i = 0; i < preDragContent.Length; i++)
                {
                    Destroy(preDragContent[i].gameObject);
                }
            }


            if (draggableGrid.gameObject.activeSelf)
                this.draggableGrid.ResetPosition();

            // mission_num sets the cell count, and the missions array and hard_mark_arr are
            // indexed by each cell index up to it.
            int missionNumber = KGameData.sJSData_MissionData[stageNum]["mission_num"].toInt();
            _missionSprites = new GameObject[missionNumber];

            mMissionCell.gameObject.SetActive(true);
            for (int i = 0; i < missionNumber; i++)
            {
                _missionSprites[i] = (GameObject)Instantiate(mMissionCell);
                // The 1-based suffix is parsed back by MissionFightBtnOnClick and
                // RewardBtnOnClick, so "MissionSprite3" gives missionNum 2.
                _missionSprites[i].name = "MissionSprite" + (i + 1);
                _missionSprites[i].transform.parent = MissionGrid.transform;
                _missionSprites[i].transform.localScale = Vector3.one;
                _missionSprites[i].transform.localPosition = new Vector3(0, 0, -30.0f);

                KIconTextureSprite iconTextureSprite = _missionSprites[i].transform.FindChild("Hero").FindChild("HeroImg").GetComponent<KIconTextureSprite>();
                MissionSpriteBase mSpriteBase = _missionSprites[i].GetComponent<MissionSpriteBase>();
                mSpriteBase.BossSymbol.SetActive(false);
                mSpriteBase.NowMission.SetActive(false);

                GameObject nameSort = _missionSprites[i].transform.FindChild("HeroName").gameObject;
                UILabel label = nameSort.GetComponentInChildren<UILabel>();
                nameSort.SetActive(false);

                int star_num = 0;
                if (MissionScript.stage_difficulty == MissionScript.Difficulty.NORMAL_STAGE)
                {
                    UIButton rewardBtn = _missionSprites[i].transform.FindChild("RewardButton").GetComponent<UIButton>();
                    int reward = KGameData.sJSData_MissionData[stageNum]["missions"][i]["m_unique_id"].toInt();
                    // A negative m_unique_id marks a mission with no reward, and its button is
                    // hidden. Otherwise the button is disabled as claimed when nowGotReward holds
                    // the id, or stays clickable to view it.
                    if (reward < 0)
                    {
                        rewardBtn.gameObject.SetActive(false);
                    }
                    else if (HasRewardBeenGot(reward))
                    {
                        rewardBtn.KSetIsEnable(false);
                        rewardBtn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HAS_GOT");
                    }
                    else
                    {
                        rewardBtn.KSetIsEnable(true);
                        UIEventListener.Get(rewardBtn.gameObject).onClick = RewardBtnOnClick;
                        rewardBtn.transform.FindChild("Label").GetComponent<UILabel>().text = "查看";
                    }

                    // Every mission of an earlier stage is clickable, shows its boss portrait and
                    // name, and starts at 1 star.
                    if (stageNum < nowMyMaxStage)
                    {
                        UIEventListener.Get(_missionSprites[i]).onClick = MissionFightBtnOnClick;

                        string enemyInfo = KGameData.sJSData_MissionData[stageNum]["missions"][i]["enemy_id"].toString();
                        // enemy_id is a comma-separated list of enemy ids, and the last one
                        // supplies the cell's portrait and name. For example, "12,12,30" uses
                        // enemy 30.
                        string[] enemies = enemyInfo.Split(',');
                        int lastBossId = int.Parse(enemies[enemies.Length - 1]);


                        int heroId = KGameData.sJSData_EnemyData[lastBossId]["hero_id"].toInt();
                        iconTextureSprite.Init(KGameDefine.InventoryType.HERO, heroId);
                        string nameStr = KMulLanguage.sGetEnemyName(lastBossId);
                        // Enemies whose name contains this character get no name label, and locked
                        // cells show no boss symbol for them.
                        if (!nameStr.Contains("兵"))
                        {
                            nameSort.gameObject.SetActive(true);
                            label.text = nameStr;
                        }
                        star_num = 1;
                    }
                    else
                    {
                        string enemyInfo = KGameData.sJSData_MissionData[stageNum]["missions"][i]["enemy_id"].toString();
                        string[] enemies = enemyInfo.Split(',');
                        int lastBossId = int.Parse(enemies[enemies.Length - 1]);
                        int heroId = KGameData.sJSData_EnemyData[lastBossId]["hero_id"].toInt();
                        string nameStr = KMulLanguage.sGetEnemyName(lastBossId);

                        // On the furthest stage, missions up to nowMyMaxMission are playable. The
                        // one equal to it is the current mission, with the NowMission marker and
                        // BG2 hidden. Only earlier missions count as cleared and get 1 star; later
                        // ones are drawn locked.
                        if (i <= nowMyMaxMission)
                        {
                            UIEventListener.Get(_missionSprites[i]).onClick = MissionFightBtnOnClick;
                            if (i == nowMyMaxMission)
                            {
                                _missionSprites[i].transform.FindChild("BG2").gameObject.SetActive(false);
                            }

                            iconTextureSprite.Init(KGameDefine.InventoryType.HERO, heroId);

                            if (i == nowMyMaxMission)
                            {
                                mSpriteBase.NowMission.SetActive(true);
                            }


                            if (!nameStr.Contains("兵"))
                            {
                                nameSort.gameObject.SetActive(true);
                                label.text = nameStr;
                            }

                            if (i < nowMyMaxMission)
                                star_num = 1;
                        }
                        else
                        {
                            // A locked cell gets a different background sprite, no portrait, and a
                            // boss symbol when the last enemy's name lacks the tested character.
                            _missionSprites[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "5";
                            _missionSprites[i].transform.FindChild("BG2").gameObject.SetActive(false);
                            nameSort.SetActive(false);
                            iconTextureSprite.Init(KGameDefine.InventoryType.NONE, 0);

                            if (!nameStr.Contains("兵"))
                            {
                                mSpriteBase.BossSymbol.SetActive(true);
                            }
                        }
                    }

                    // A hard clear adds 2 stars, so a mission cleared on both difficulties shows 3
                    // (1 from normal plus 2 from hard_mark_arr).
                    if (starRewardData[stageNum].hard_mark_arr[i])
                        star_num += 2;

                    // When the cell has no Stars child, sAddMissionStar creates the row with
                    // star_num lit. Otherwise hero_star0 to hero_star2 are set lit for j <
                    // star_num and grey after, so star_num 1 lights only hero_star0.
                    if (_missionSprites[i].transform.FindChild("Stars") == null)
                        XSGameUtil.sAddMissionStar(_missionSprites[i].transform, new Vector3(-50, -68, -50), star_num, 50);
                    else
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            if (j < star_num)
                                _missionSprites[i].transform.FindChild("Stars").FindChild("hero_star" + j).GetComponent<UISprite>().spriteName = "hero_star";
                            else
                                _missionSprites[i].transform.FindChild("Stars").FindChild("hero_star" + j).GetComponent<UISprite>().spriteName = "hero_star_gray";
                        }
                    }

                }

                else
                {
                    // Hard difficulty reads the hard mission table and hides the mission reward
                    // button. BG2 is hidden on missions not yet cleared on hard, and missions
                    // beyond nowMyMaxMission on the furthest stage are drawn locked.
                    string enemyInfo = KGameData.sJSData_MissionHardData[stageNum]["missions"][i]["enemy_id"].toString();
                    string[] enemies = enemyInfo.Split(',');
                    int lastBossId = int.Parse(enemies[enemies.Length - 1]);
                    int heroId = KGameData.sJSData_EnemyData[lastBossId]["hero_id"].toInt();
                    string nameStr = KMulLanguage.sGetEnemyName(lastBossId);

                    UIButton rewardBtn = _missionSprites[i].transform.FindChild("RewardButton").GetComponent<UIButton>();
                    rewardBtn.gameObject.SetActive(false);

                    if (stageNum < nowMyMaxStage)
                    {
                        UIEventListener.Get(_missionSprites[i]).onClick = MissionFightBtnOnClick;
                        if (starRewardData[stageNum].hard_mark_arr[i] == false)
                        {
                            _missionSprites[i].transform.FindChild("BG2").gameObject.SetActive(false);
                        }

                        iconTextureSprite.Init(KGameDefine.InventoryType.HERO, heroId);

                        if (!nameStr.Contains("兵"))
                        {
                            nameSort.gameObject.SetActive(true);
                            label.text = nameStr;
                        }
                    }
                    else if (i <= nowMyMaxMission)
                    {
                        UIEventListener.Get(_missionSprites[i]).onClick = MissionFightBtnOnClick;
                        if (starRewardData[stageNum].hard_mark_arr[i] == false)
                        {
                            _missionSprites[i].transform.FindChild("BG2").gameObject.SetActive(false);
                        }

                        iconTextureSprite.Init(KGameDefine.InventoryType.HERO, heroId);

                        if (!nameStr.Contains("兵"))
                        {
                            nameSort.gameObject.SetActive(true);
                            label.text = nameStr;
                        }
                    }
                    else
                    {
                        _missionSprites[i].transform.FindChild("BG").GetComponent<UISprite>().spriteName = "5";
                        _missionSprites[i].transform.FindChild("BG2").gameObject.SetActive(false);
                        nameSort.SetActive(false);

                        if (!nameStr.Contains("兵"))
                        {
                            mSpriteBase.BossSymbol.SetActive(true);
                        }
                    }
                }
            }


            // LazyReposition is used on the first build and the repositionNow flag on later
            // rebuilds.
            if (mFirstInitGrid == false)
            {
                MissionGrid.GetComponent<UIGrid>().LazyReposition();
                mFirstInitGrid = true;
            }
            else
                MissionGrid.GetComponent<UIGrid>().repositionNow = true;

            if (draggableGrid.gameObject.activeSelf)
                this.draggableGrid.ResetPosition();

            if (!KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickStage) && !KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage))
            {
                // Scrolls the mission list so the current row is visible, assuming four cells per
                // row and 242 units per row. In normal mode only the furthest stage scrolls, with
                // row = nowMyMaxMission / 4 clamped to the last full row. For example,
                // nowMyMaxMission 9 with 12 missions gives row 2 and a move of 484.
                UIDraggablePanel dp = MissionGrid.transform.parent.GetComponent<UIDraggablePanel>();
                if (MissionScript.stage_difficulty == MissionScript.Difficulty.NORMAL_STAGE)
                {
                    if (stageNum == nowMyMaxStage)
                    {
                        int row = nowMyMaxMission / 4;
                        int rowCount = missionNumber / 4;
                        if (row >= rowCount)
                        {
                            row = rowCount - 1;
                        }
                        else if (row < 0)
                        {
                            row = 0;
                        }
                        float index = (float)row * 242f;
                        if (index > 0)
                            dp.MoveRelative(new Vector3(0, index, 0));
                    }
                }
                else
                {
                    // Hard mode targets the first mission not yet cleared on hard. If every
                    // mission is cleared, the id stays 0, which leads to no scroll.
                    int hard_mark_id = 0;

                    for (int i = 0; i < KGameData.sJSData_MissionHardData[stageNum]["missions"].Count; i++)
                    {
                        if (starRewardData[stageNum].hard_mark_arr[i] == false)
                        {
                            hard_mark_id = i;
                            break;
                        }
                    }
                    int row = hard_mark_id / 4;
                    // Integer division: with 10 missions rowCount is 2, so any row of 2 or more
                    // clamps to 1. With fewer than 4 missions rowCount is 0, the row becomes -1,
                    // index is negative and no move happens.
                    int rowCount = KGameData.sJSData_MissionHardData[stageNum]["missions"].Count / 4;
                    if (row >= rowCount)
                    {
                        row = rowCount - 1;
                    }
                    else if (row < 0)
                    {
                        row = 0;
                    }
                    float index = (float)row * 242f;
                    if (index > 0)
                        dp.MoveRelative(new Vector3(0, index, 0));
                }
            }
            // The template is hidden again so only the clones show.
            mMissionCell.gameObject.SetActive(false);


            // The star summary shows collected stars against the last tier's need.
            MissionWindow.transform.FindChild("StarReward").FindChild("StarInfo").FindChild("NowNum").GetComponent<UILabel>().text = starRewardData[stageNum].star_num + "";
            int len = KGameData.sJSData_StartReward[stageNum].Count;
            MissionWindow.transform.FindChild("StarReward").FindChild("StarInfo").FindChild("MaxNum").GetComponent<UILabel>().text = "/ " +
                KGameData.sJSData_StartReward[stageNum][len - 1]["need"].toInt();

            int star_len = KGameData.sJSData_StartReward[stageNum].Count;
            // One cell per star reward tier, named "reward" plus the 0-based tier index that
            // StarRewardInfoOnClick parses back.
            _rewardSprites = new GameObject[star_len];

            GameObject gridContent = MissionWindow.transform.FindChild("StarReward").FindChild("RewradScroll").FindChild("RewardGrids").gameObject;
            UIDragPanelContents[] preReward = gridContent.GetComponentsInChildren<UIDragPanelContents>();
            if (preReward.Length > 0)
            {
                for (int i = 0; i < preReward.Length; i++)
                {
                    // Unparenting first takes the old cells out of the grid at once. Destroy only
                    // takes effect at the end of the frame, so Reposition below would otherwise
                    // still lay them out.
                    preReward[i].transform.parent = null;
                    Destroy(preReward[i].gameObject);
                }
            }


            for (int i = 0; i < _rewardSprites.Length; i++)
            {
                _rewardSprites[i] = (GameObject)Instantiate(rewardObj);

                _rewardSprites[i].SetActive(true);
                _rewardSprites[i].name = "reward" + i;
                _rewardSprites[i].transform.parent = gridContent.transform;
                _rewardSprites[i].transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                _rewardSprites[i].transform.localPosition = new Vector3(0, 0, -30.0f);
                int need_start_num = KGameData.sJSData_StartReward[stageNum][i]["need"].toInt();

                _rewardSprites[i].transform.FindChild("Name").GetComponent<UILabel>().text = KGameData.sJSData_StartReward[stageNum][i]["name"].toString();
                _rewardSprites[i].transform.FindChild("StarNum").GetComponent<UILabel>().text = "×" + need_start_num;


                //**덥데이트**  보물상자 이미지 변경 코드
                UISprite chest_thumb = _rewardSprites[i].transform.FindChild("ChestImg").GetComponent<UISprite>();

                // Tier 0, tier 1, and every tier from 2 on get the low, medium and high chest
                // sprites respectively.
                if (i == 0)
                    chest_thumb.spriteName = "chest_low";
                else if (i == 1)
                    chest_thumb.spriteName = "chest_medium";
                else
                    chest_thumb.spriteName = "chest_high";

                ParticleSystem con_ps = _rewardSprites[i].transform.FindChild("effect").GetComponent<ParticleSystem>();
                con_ps.Stop();
                _rewardSprites[i].transform.FindChild("NewPoint").FindChild("Point").GetComponent<UISprite>().alpha = 0;
                chest_thumb.GetComponent<TweenRotation>().enabled = false;
                UIButton rewardButton = _rewardSprites[i].transform.FindChild("RewardButton").GetComponent<UIButton>();

                // Unclaimed tiers stay clickable to open the info window. Affordable ones also
                // play the particle effect, show the red point, spin the chest and use the claim
                // label. Claimed tiers are disabled.
                if (starRewardData[stageNum].reward_got_arr[i] == false)
                {
                    UIEventListener.Get(rewardButton.gameObject).onClick = StarRewardInfoOnClick;
                    if (starRewardData[stageNum].star_num >= need_start_num)
                    {
                        con_ps.Play();
                        _rewardSprites[i].transform.FindChild("NewPoint").FindChild("Point").GetComponent<UISprite>().alpha = 1;
                        chest_thumb.GetComponent<TweenRotation>().enabled = true;
                        rewardButton.transform.FindChild("Label").GetComponent<UILabel>().text = "领 取";
                    }
                    else
                    {
                        rewardButton.transform.FindChild("Label").GetComponent<UILabel>().text = "查 看";
                    }
                }
                else
                {
                    rewardButton.KSetIsEnable(false);
                    rewardButton.transform.FindChild("Label").GetComponent<UILabel>().text = "已领取";
                }
            }

            gridContent.GetComponent<UIGrid>().Reposition();


            // Tutorial stepping depends on the stage. The furthest stage opens the hard mode
            // description. Another stage whose first tier is affordable and unclaimed opens the
            // claim tutorial, pointing at tier 0's button. Any other stage just advances the step.
            if (stageNum == nowMyMaxStage)
            {
                connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage, 88);

                string[] strList;
                strList = new string[] { "困难模式下会得到更多的星星，关卡奖励也不一样哦"
                    ,"对了！困难模式需要当前关卡全部通关之后才可以开启，加油吧"};
                connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeDesc, strList);
            }
            else if (starRewardData[stageNum].star_num >= KGameData.sJSData_StartReward[stageNum][0]["need"].toInt()
                && starRewardData[stageNum].reward_got_arr[0] == false)
            {
                connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage, 85);
                connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeGetStarReward,
                    new string[] { "现在星星数量足够领取第一个奖励了，我们来收取一下吧" }, _rewardSprites[0].transform.FindChild("RewardButton").gameObject);
            }
            else
            {
                connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_HardModeClickStage, 87);
            }

            connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickStage);
            // These tutorial targets index cells 0 and 1, so they need a stage with at least two
            // missions.
            GameObject set_target = _missionSprites[0];
            connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_EnterMission, set_target);

            //***************스킬 튜토리얼 STRT***************
            connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_SkillClickStage);
            set_target = _missionSprites[1];
            connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SkillEnterMission, set_target);
            //***************스킬 튜토리얼 END***************
        }
        IsStageInit = false;
        InitMap();
        MissionWindow.GetComponent<UIPanel>().Refresh();
    }

    /// <summary>
    /// Opens the reward info window for a star tier. The tier comes from the parent cell name
    /// ("reward2" gives 2), except during the claim tutorial, which forces tier 0. The get button
    /// is enabled only when enough stars are collected and the tier is unclaimed;
    /// GetStarRewardBtnOnClick rechecks both.
    /// </summary>
    void StarRewardInfoOnClick(GameObject sender)
    {
        RewardInfoWindow.SetActive(true);
        string g_name = sender.transform.parent.name;

        int id = 0;
        if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeGetStarReward))
            id = 0;
        else
            id = int.Parse(g_name.Substring("reward".Length));

        // This field is shared with mission rewards. Here it holds a tier index, while
        // RewardBtnOnClick stores an m_unique_id in it.
        _now_reward_id = id;

        UIButton get_btn = RewardInfoWindow.transform.FindChild("Undraggable").FindChild("GetButton").GetComponent<UIButton>();
        get_btn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_GET");
        UIEventListener.Get(get_btn.gameObject).onClick = GetStarRewardBtnOnClick;

        if (starRewardData[stageNum].star_num < KGameData.sJSData_StartReward[stageNum][_now_reward_id]["need"].toInt()
            || starRewardData[stageNum].reward_got_arr[_now_reward_id] == true)
            get_btn.KSetIsEnable(false);
        else
            get_btn.KSetIsEnable(true);

        string rewardString = KGameData.sJSData_StartReward[stageNum][id]["data"].toString();

        GameObject closeBtn = RewardInfoWindow.transform.FindChild("Undraggable").FindChild("CloseButton").gameObject;
        UIEventListener.Get(closeBtn).onClick = RewardWindowClose;

        UILabel infoLabel = RewardInfoWindow.transform.FindChild("DragInfo").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>();
        infoLabel.text = string.Empty;

        ChestContainScript chestconBase = RewardInfoWindow.transform.FindChild("DragInfo").FindChild("ChestContain").GetComponent<ChestContainScript>();
        // The window lists the contents of the tier's data string.
        chestconBase.SetContains(1, 0, rewardString);
        RewardInfoWindow.transform.FindChild("DragInfo").GetComponent<UIDraggablePanel>().ResetPosition();

        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_HardModeGetStarReward);
        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_HardModeGetReward, null, get_btn.gameObject);
    }

    void DiffBtnOnClick(GameObject sender)
    {
        int charLevel = ValvaVio_Caches.sCharData.mLevel + 1;
        int diffLevel = KGameData.sJsObjData_GameStaticValues["FB_HARD_LEVEL"].toInt();

        if (charLevel < diffLevel)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow("通关本章普通模式才可开启本章困难模式");
            return;
        }

        if (stageNum == nowMyMaxStage)
        {
            if (stageNum == KGameData.sJSData_MissionData.Count - 1)
            {
                if (nowMyMaxMission < KGameData.sJSData_MissionData[stageNum]["missions"].Count)
                {
                    connectPanel.mSimpleMessageDialog.SimpleShow("完成全部关卡才可以进入困难模式哦");
                    return;
                }
            }
            else
            {
                connectPanel.mSimpleMessageDialog.SimpleShow("完成全部关卡才可以进入困难模式哦");
                return;
            }
        }


        if (MissionScript.stage_difficulty == MissionScript.Difficulty.NORMAL_STAGE)
        {
            MissionScript.stage_difficulty = MissionScript.Difficulty.HARD_STAGE;
        }
        else
            MissionScript.stage_difficulty = MissionScript.Difficulty.NORMAL_STAGE;

        MissionWindow.SetActive(false);
        InitStageData();
        MissionWindow.GetComponent<UIPanel>().Refresh();
        draggableGrid.panel.Refresh();
    }

    /// <summary>
    /// Rechecks the star count and the claimed flag with a message for each. It then sends
    /// GAME_STAR_RWARD_GET with the tier and stage built by GNID_Get_Star_Reward.
    /// </summary>
    void GetStarRewardBtnOnClick(GameObject sender)
    {
        if (starRewardData[stageNum].star_num < KGameData.sJSData_StartReward[stageNum][_now_reward_id]["need"].toInt())
        {
            connectPanel.mSimpleMessageDialog.SimpleShow("本关卡星数不足，多多挑战获得更多星星吧");
            return;
        }

        if (starRewardData[stageNum].reward_got_arr[_now_reward_id] == true)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow("已经领取过");
            return;
        }

        connectPanel.Connect(NetAction.GAME_STAR_RWARD_GET, GNID_Get_Star_Reward, NCDCallback_Get_Star_Reward);
    }

    /// <summary>
    /// Applies a successful claim: updates inventory and character data from the reply, marks the
    /// tier claimed locally, disables its button and stops its effect. It then shows the award from
    /// the table and redraws the stage buttons so that stage's red point reflects the claim.
    /// </summary>
    void NCDCallback_Get_Star_Reward(LitJson.JsonData jsonData)
    {
        RewardInfoWindow.SetActive(false);
        Summer_Cache.inventoryData.UpdateInventoryData(jsonData);

        starRewardData[stageNum].reward_got_arr[_now_reward_id] = true;
        UIButton rewardButton = _rewardSprites[_now_reward_id].transform.FindChild("RewardButton").GetComponent<UIButton>();
        rewardButton.transform.FindChild("Label").GetComponent<UILabel>().text = "已领取";
        rewardButton.KSetIsEnable(false);


        _rewardSprites[_now_reward_id].transform.FindChild("effect").GetComponent<ParticleSystem>().Stop();
        _rewardSprites[_now_reward_id].transform.FindChild("NewPoint").FindChild("Point").GetComponent<UISprite>().alpha = 0;
        _rewardSprites[_now_reward_id].transform.FindChild("ChestImg").GetComponent<TweenRotation>().enabled = false;

        Summer_Cache.inventoryData.mReloadFlag = true;
        string reward = KGameData.sJSData_StartReward[stageNum][_now_reward_id]["data"].toString();
        KAwardShowUnit.sShowAwardUnit(reward);
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        InitStageBtn();

        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_HardModeGetReward);
    }
    //GAME_STAR_RWARD_GET
    string GNID_Get_Star_Reward()
    {
        // Body: {"reward_id": tier index, "stage": stageNum}.
        SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass();
        jsonData["reward_id"].AsInt = _now_reward_id;
        jsonData["stage"].AsInt = stageNum;
        return jsonData.ToJsonString();
    }

    /// <summary>
    /// Opens the reward info for a mission cell's reward. The button's parent is the cell, so
    /// "MissionSprite4" sets missionNum 3. Claiming is disabled for the current or later missions
    /// of the furthest stage, the ones not yet cleared.
    /// </summary>
    void RewardBtnOnClick(GameObject sender)
    {
        RewardInfoWindow.SetActive(true);
        string g_name = sender.transform.parent.name;
        missionNum = int.Parse(g_name.Substring("MissionSprite".Length)) - 1;

        UIButton get_btn = RewardInfoWindow.transform.FindChild("Undraggable").FindChild("GetButton").GetComponent<UIButton>();
        get_btn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_GET");
        UIEventListener.Get(get_btn.gameObject).onClick = GetRewardBtnOnClick;

        if (stageNum == nowMyMaxStage && missionNum >= nowMyMaxMission)
            get_btn.KSetIsEnable(false);
        else
            get_btn.KSetIsEnable(true);



        // Here _now_reward_id holds the mission's m_unique_id, which GNID_Get_Reward sends.
        _now_reward_id = KGameData.sJSData_MissionData[stageNum]["missions"][missionNum]["m_unique_id"].toInt();

        string rewardString = KGameData.sJSData_MissionData[stageNum]["missions"][missionNum]["m_award_data"].toString();

        GameObject closeBtn = RewardInfoWindow.transform.FindChild("Undraggable").FindChild("CloseButton").gameObject;
        UIEventListener.Get(closeBtn).onClick = RewardWindowClose;

        UILabel infoLabel = RewardInfoWindow.transform.FindChild("DragInfo").FindChild("Content").FindChild("InfoLabel").GetComponent<UILabel>();
        infoLabel.text = string.Empty;

        ChestContainScript chestconBase = RewardInfoWindow.transform.FindChild("DragInfo").FindChild("ChestContain").GetComponent<ChestContainScript>();
        chestconBase.SetContains(1, 0, rewardString);
        RewardInfoWindow.transform.FindChild("DragInfo").GetComponent<UIDraggablePanel>().ResetPosition();

    }

    void RewardWindowClose(GameObject sender)
    {
        RewardInfoWindow.SetActive(false);
    }

    void GetRewardBtnOnClick(GameObject sender)
    {
        connectPanel.Connect(NetAction.GAME_MISSION_GET_REWARD, GNID_Get_Reward, NCDCallback_Get_Reward);
    }

    /// <summary>
    /// After a claim, reward_data is a comma-separated id list that replaces nowGotReward; an empty
    /// string leaves it unchanged. The claimed cell's button is disabled. reward_type 1 shows the
    /// award from the table for the stage and m_id in the reply, and type 2 shows the bag-full
    /// message.
    /// </summary>
    void NCDCallback_Get_Reward(LitJson.JsonData jsonData)
    {
        RewardInfoWindow.SetActive(false);
        Summer_Cache.inventoryData.UpdateInventoryData(jsonData);

        string setRewardString = jsonData["reward_data"].toString();
        if (setRewardString.Length > 0)
        {
            string[] rewards = setRewardString.Split(',');
            nowGotReward = null;
            nowGotReward = new int[rewards.Length];
            for (int i = 0; i < rewards.Length; i++)
                nowGotReward[i] = int.Parse(rewards[i]);
        }

        UIButton rewardBtn = _missionSprites[missionNum].transform.FindChild("RewardButton").GetComponent<UIButton>();
        rewardBtn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HAS_GOT");
        rewardBtn.KSetIsEnable(false);

        Summer_Cache.inventoryData.mReloadFlag = true;

        int rewardType = jsonData["reward_type"].toInt();
        if (rewardType == 1)
        {
            int mStageNum = jsonData["stage"].toInt();
            int mMissionNum = jsonData["m_id"].toInt();
            string rewardString = KGameData.sJSData_MissionData[mStageNum]["missions"][mMissionNum]["m_award_data"].toString();
            KAwardShowUnit.sShowAwardUnit(rewardString);
        }
        else if (rewardType == 2)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_BATTLE_PACKAGE_FULL"));
        }
    }

    string GNID_Get_Reward()
    {
        SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass();
        jsonData["reward_id"].AsInt = _now_reward_id;
        return jsonData.ToJsonString();
    }

    /// <summary>
    /// Parses missionNum from the cell name and opens the mission and rob window for stageNum and
    /// missionNum.
    /// </summary>
    void MissionFightBtnOnClick(GameObject sender)
    {
        string st = sender.name;
        missionNum = int.Parse(st.Substring("MissionSprite".Length)) - 1;
        RobWindowInit();
    }

    /// <summary>
    /// Returns {stage, mission} for the mission after the given one and also writes them to
    /// stageNum and missionNum. Past a stage's last mission it moves to mission 0 of the next
    /// stage. After the final stage it returns null and leaves the statics unchanged. For example,
    /// with 8 missions in stage 0, (0, 7) gives {1, 0}.
    /// </summary>
    public static int[] sNextMission(int stage, int mission)
    {
        int[] nextStageMission = new int[2];
        if (mission + 1 >= KGameData.sJSData_MissionData[stage]["mission_num"].toInt())
        {
            if (stage + 1 < KGameData.sJSData_MissionData.Count)
            {
                nextStageMission[0] = stage + 1;
                nextStageMission[1] = 0;
                stageNum = stage + 1;
                missionNum = 0;
            }
            else
                return null;

        }
        else
        {
            nextStageMission[0] = stage;
            nextStageMission[1] = mission + 1;
            stageNum = stage;
            missionNum = mission + 1;
        }

        return nextStageMission;
    }

    /// <summary>
    /// Opens the mission window with one rob run selected, binding the max button, hold-to-repeat
    /// plus and minus, and start. The rob controls are hidden for the player's current mission on
    /// the furthest stage, which is not cleared yet. Also advances the mission tutorials to point
    /// at the fight button.
    /// </summary>
    public void RobWindowInit()
    {
        MissionScript.stage_difficulty = MissionScript.Difficulty.NORMAL_STAGE;
        RobWindow.InitElite(stageNum, missionNum);

        robPart.SetActive(true);
        _robNum = 1;
        SetRobNum();

        UIEventListener.Get(robPart.transform.FindChild("MaxButton").gameObject).onClick = SetMaxRobTimes;
        UIEventListener.Get(robPart.transform.FindChild("PlusButton").gameObject).onPress = PlusOnPress;
        UIEventListener.Get(robPart.transform.FindChild("MinusButton").gameObject).onPress = MinusOnPress;
        UIEventListener.Get(robPart.transform.FindChild("MultiButton").gameObject).onClick = RobProcOnClick;

        robPart.transform.FindChild("MaxButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_MAX");
        robPart.transform.FindChild("MultiButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_START");
        RobWindow.transform.FindChild("FightButton").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_FIGHT");

        if (MissionScript.stage_difficulty == MissionScript.Difficulty.NORMAL_STAGE)
        {
            if (stageNum == nowMyMaxStage && missionNum == nowMyMaxMission)
            {
                robPart.SetActive(false);
            }
        }
        else
        {
            if (starRewardData[stageNum].hard_mark_arr[missionNum] == false)
            {
                robPart.SetActive(false);
            }
        }

        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_EnterMission);
        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(
            KNewbieTeachManager.KNewbieTeach.New_ClickMission, RobWindow.transform.FindChild("FightButton").gameObject);

        // The skill tutorial advances only while its enter step is active.
        if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_SkillEnterMission))
        {
            connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_SkillEnterMission);
            connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_SkillClickMission,
                RobWindow.transform.FindChild("FightButton").gameObject);
        }
    }

    /// <summary>
    /// A press adds one run at once, capped at the number of runs the current AP can pay for;
    /// holding continues in RobNumSecUpdate. For example, 47 AP with a cost of 6 allows 7 runs.
    /// Releasing the button clears the flag.
    /// </summary>
    void PlusOnPress(GameObject sender, bool isPressed)
    {
        if (isPressed)
        {
            int ableNum = ValvaVio_Caches.sCharData.mAP / KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_COST"].toInt();
            if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE)
            {
                ableNum = ValvaVio_Caches.sCharData.mAP / KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_HARD_COST"].toInt();
            }
            _isPlusOnPress = true;
            _robNum++;
            if (_robNum >= ableNum)
                _robNum = ableNum;
            SetRobNum();
            _robNumSecCount = 0;
        }
        else
        {
            _isPlusOnPress = false;
        }
    }

    /// <summary>
    /// A press removes one run, never going below 1; holding continues in RobNumSecUpdate.
    /// </summary>
    void MinusOnPress(GameObject sender, bool isPressed)
    {
        if (isPressed)
        {
            _isMinusOnPress = true;
            _robNum--;
            if (_robNum < 1)
                _robNum = 1;
            SetRobNum();
            _robNumSecCount = 0;
        }
        else
        {
            _isMinusOnPress = false;
        }
    }

    /// <summary>
    /// While a button is held, steps the count once per 0.1 seconds of accumulated frame time, with
    /// the same cap and floor as the press handlers. The label is refreshed every frame.
    /// </summary>
    void RobNumSecUpdate()
    {
        if (_isPlusOnPress)
        {
            _robNumSecCount += Time.deltaTime;
            int ableNum = ValvaVio_Caches.sCharData.mAP / KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_COST"].toInt();
            if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE)
            {
                ableNum = ValvaVio_Caches.sCharData.mAP / KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_HARD_COST"].toInt();
            }
            // The timer is compared and reset per step, so at most one step happens per frame even
            // when a frame lasts longer than 0.1 seconds.
            if (_robNumSecCount > 0.1)
            {
                if (_robNum + 1 >= ableNum)
                    _robNum = ableNum;
                else
                    _robNum++;

                _robNumSecCount = 0;
            }

            SetRobNum();
        }
        else if (_isMinusOnPress)
        {
            _robNumSecCount += Time.deltaTime;

            if (_robNumSecCount > 0.1)
            {
                if (_robNum > 1)
                    _robNum--;
                _robNumSecCount = 0;
            }

            SetRobNum();
        }
    }

    /// <summary>
    /// Shows _robNum after forcing it to at least 1, which also covers an AP cap of 0.
    /// </summary>
    void SetRobNum()
    {
        UILabel _robNumLabel = robPart.transform.FindChild("RobNum").FindChild("NumLabel").GetComponent<UILabel>();
        if (_robNum <= 0)
            _robNum = 1;
        _robNumLabel.text = _robNum + "";
    }
    /// <summary>
    /// Checks before a run: level of at least 9, inventory not full, a hard clear for hard runs,
    /// and enough AP for one run, otherwise the AP purchase prompt. The run count itself is bounded
    /// by the plus and max buttons, not here.
    /// </summary>
    void RobProcOnClick(GameObject sender)
    {
        int level = ValvaVio_Caches.sCharData.mLevel;
        if (level < 9)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_ROB_LEVEL_LIMIT"));
            return;
        }

        if (Summer_Cache.inventoryData.IsInventoryFull())
        {
            connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_ROB_INVEN_MAX"));
            return;
        }
        else
        {
            int useAP = KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_COST"].toInt();
            if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE)
            {
                useAP = KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_HARD_COST"].toInt();
                if (starRewardData[stageNum].hard_mark_arr[missionNum] == false)
                {
                    connectPanel.mSimpleMessageDialog.SimpleShow("困难难度通过了才可以在这个难度扫荡哦");
                    return;
                }
            }
            if (ValvaVio_Caches.sCharData.mAP < useAP)
            {
                KCharInfoPanelManager.sNeedBuyAp();
                return;
            }
        }


        InitRobProcWindow();
    }

    /// <summary>
    /// Prepares the rob progress window: binds close and stop, clears the level-up frame list, and
    /// zeroes the totals and completed count. It destroys dropped-item clones from the previous run
    /// and restores the item panel's clip and position, undoing scrolling from NCDCallback_Rob.
    /// Setting the timer to 1.5 makes Update send the first request on the next frame.
    /// </summary>
    void InitRobProcWindow()
    {
        _robNumSecCount = 0;

        RobProcWindow.SetActive(true);
        UIEventListener.Get(RobProcWindow.transform.FindChild("RobProcPanel").FindChild("BGPanel").FindChild("MissionCloseBtn").gameObject).onClick = RobProcWindowCloseOnClick;


        GameObject stopBtn = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("StopButton").gameObject;
        stopBtn.transform.FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_STOP");
        UIEventListener.Get(stopBtn).onClick = RobProcStopOnClick;

        _levelupFrame = connectPanel.mLevelupFrame; ;
        _levelupFrame.zeroList();

        _gainExp = 0;
        _gainMoney = 0;
        _expMoneyLabel = (RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("RobExpMoney").FindChild("WordLabel")).GetComponent<UILabel>();
        _expMoneyLabel.text = KMulLanguage.sGetText("M_ROB_RESULT", new object[] { _robNum, _gainExp, _gainMoney });

        RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("RobExpMoney").FindChild("TakeItemHint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_GET_ITEM");

        _nowRobNum = 0;
        RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("RobItem").GetComponent<UIDraggablePanel>().ResetPosition();

        for (int i = 0; i < _got_grids.Count; ++i)
        {
            GameObject obj = _got_grids[i];
            obj.transform.parent = null;
            Destroy(obj);

        }
        _got_grids.Clear();

        UIPanel got_item_panel = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("RobItem").GetComponent<UIPanel>();
        got_item_panel.clipRange = new Vector4(0, 0, 380, 140);
        got_item_panel.transform.localPosition = Vector3.zero;
        
        _robProcStart = true;
        mConnectOver = true;
        _robNumSecCount = 1.50f;
    }

    /// <summary>
    /// Normal-mode shortcut for the overload below.
    /// </summary>
    public static void EnterMission(Difficulty diff)
    {
        EnterMission(StageMode.NORMAL, diff);
    }

    /// <summary>
    /// Starts loading the stage scene and records mode and difficulty in the statics that this
    /// script's Awake and Start read. Elite falls back to normal with a message when the level is
    /// below dungeon 0's level_limit.
    /// </summary>
    public static void EnterMission(StageMode mode, Difficulty diff)
    {
        SNetLoader_MainScene2Stage snl = new SNetLoader_MainScene2Stage();
        KLoadManager.GoSceneWithLoading(XS_Scene.STAGE, null, snl);

        StageInput.status = StageInput.StageSceneStatus.STATUS_STAGE;


        int limit = KGameData.sJSData_DungeonData[0]["level_limit"].toInt();
        if (mode == MissionScript.StageMode.ELITE && ValvaVio_Caches.sCharData.mLevel < limit)
        {
            KCoreManager.inst.mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ELITE_ENTER_LEVEL", new object[] { limit + 1 }));
            mode = MissionScript.StageMode.NORMAL;
        }
        MissionScript.stage_mode = mode;
        MissionScript.stage_difficulty = diff;
    }

    /// <summary>
    /// Ends the run and hides both the progress window and the mission window.
    /// </summary>
    void RobProcWindowCloseOnClick(GameObject sender)
    {
        _robProcStart = false;
        RobProcWindow.SetActive(false);
        ((EliteScript)RobWindow).gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the loop and shows collected level-ups through the frame. It turns the stop button
    /// into a close button by relabelling and rebinding it. Update calls it when all runs are done,
    /// and NCDCallback_Rob calls it on a full inventory or a level-up.
    /// </summary>
    void RobProcStopOnClick(GameObject sender)
    {
        _robProcStart = false;
        _levelupFrame.SetFrame();
        Transform tr = sender.transform.FindChild("Word");
        tr.GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ROB_CLOSE");
        UIEventListener.Get(sender).onClick = RobProcWindowCloseOnClick;
    }

    /// <summary>
    /// Failure callback for a rob request: ends the run, and mConnectOver stays false.
    /// </summary>
    public void Rob_Failed()
    {
        _robProcStart = false;

    }

    /// <summary>
    /// Handles one rob reply: updates character data, counts the run, adds the mission's exp and
    /// money from the normal or hard table, and shows remaining runs with the totals. For example,
    /// with _robNum 5, the second reply shows 3 remaining. Items listed in update_inven are added
    /// as slot clones. The loop continues only if the inventory isn't full and no level-up came
    /// back.
    /// </summary>
    public void NCDCallback_Rob(LitJson.JsonData jsonData)
    {
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        _nowRobNum++;
        if (MissionScript.stage_difficulty == MissionScript.Difficulty.NORMAL_STAGE)
        {
            _gainExp += KGameData.sJSData_MissionData[stageNum]["missions"][missionNum]["exp"].toInt();
            _gainMoney += KGameData.sJSData_MissionData[stageNum]["missions"][missionNum]["money"].toInt();
        }
        else if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE)
        {
            _gainExp += KGameData.sJSData_MissionHardData[stageNum]["missions"][missionNum]["exp"].toInt();
            _gainMoney += KGameData.sJSData_MissionHardData[stageNum]["missions"][missionNum]["money"].toInt();
        }
        _expMoneyLabel.text = KMulLanguage.sGetText("M_ROB_RESULT", new object[] { _robNum - _nowRobNum, _gainExp, _gainMoney });


        _levelupFrame.addMessageList(jsonData["skill_update"]);


        if (jsonData.Contains("update_inven"))
        {
            // 인벤 아이템 갱신.
            Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
            UIGrid grid = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("RobItem").FindChild("Grids").GetComponent<UIGrid>();

            for (int i = 0; i < jsonData["update_inven"].Count; ++i)
            {
                int slot = jsonData["update_inven"][i]["slot_num"].toInt();
                int num = jsonData["update_inven"][i]["num"].toInt();
                KGameDefine.InventoryType type = (KGameDefine.InventoryType)jsonData["update_inven"][i]["type"].toInt();

                // The template is inactive. Activating it just for Instantiate yields an active
                // clone, and the template is hidden again right after.
                _got_inven.SetActive(true);
                GameObject obj = (GameObject)Instantiate(_got_inven);
                _got_inven.SetActive(false);
                // The name carries the slot number for GotInvenInfoOpen, so "Got17" gives slot 17.
                obj.name = "Got" + slot;
                obj.transform.parent = grid.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 0, -10);



                // The flag stays false while slot grids read inventory data, and is set back to
                // true after the loop.
                Summer_Cache.inventoryData.mReloadFlag = false;
                obj.GetComponent<InventoryGrid>().SetInventoryData(slot);

                // Stack counts show only for items with more than one.
                if (type == KGameDefine.InventoryType.ITEM && num > 1)
                {
                    obj.GetComponent<InventoryGrid>().SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT,
                        num + "");
                }

                UIEventListener.Get(obj).onClick = GotInvenInfoOpen;

                _got_grids.Add(obj);

                UIDraggablePanel dp = grid.transform.parent.GetComponent<UIDraggablePanel>();
                // From the third item on, the list scrolls 100 units left per item so the newest
                // stays in view.
                if (_got_grids.Count > 2)
                {
                    dp.MoveRelative(new Vector3(-100, 0, 0));
                }
            }
            grid.Reposition();

            Summer_Cache.inventoryData.mReloadFlag = true;
        }

        // A full inventory or any skill level-up stops the run; otherwise mConnectOver is set
        // again to allow the next request.
        if (Summer_Cache.inventoryData.IsInventoryFull())
        {
            connectPanel.messageDialog.Show(KMulLanguage.sGetText("S_ROB_INVEN_MAX"));
            GameObject go = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("StopButton").gameObject;
            RobProcStopOnClick(go);
        }
        else if (jsonData["skill_update"]["up_data"].Count > 0)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow("升级啦");
            GameObject go = RobProcWindow.transform.FindChild("RobProcPanel").FindChild("CtrlBoard").FindChild("StopButton").gameObject;
            RobProcStopOnClick(go);
        }
        else
            mConnectOver = true;
    }
    /// <summary>
    /// Shows info for a dropped item, using the inventory slot taken from the clone's name.
    /// </summary>
    void GotInvenInfoOpen(GameObject sender)
    {
        string s_name = sender.name;
        int slot = int.Parse(s_name.Substring("Got".Length));
        InventoryBase obj = Summer_Cache.inventoryData.GetSlotAt(slot);
        if (GotInvenInfoWindow == null)
            GotInvenInfoWindow = connectPanel.mGotInvenInfo;
        GotInvenInfoWindow.SetInvenInfo(obj);
    }
    /// <summary>
    /// Body: stage, mission, and diff 0 for normal or 1 for hard.
    /// </summary>
    public string GNID_Rob()
    {
        SimpleJSON.JSONClass jsonData = new SimpleJSON.JSONClass();
        jsonData["stage"].AsInt = stageNum;
        jsonData["mission"].AsInt = missionNum;
        jsonData["diff"].AsInt = 0;
        if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE)
        {
            jsonData["diff"].AsInt = 1;
        }

        return jsonData.ToJsonString();
    }

    void StartBattleAtOnce(GameObject sender)
    {
        SKBattleDataManager.StartMissionBattle(connectPanel, stageNum, missionNum, 0, SKBattleUIMenuResult.MissionResultCallBack);
    }

    /// <summary>
    /// Sets the count to all runs the current AP can pay for, at least 1. For example, 20 AP with a
    /// cost of 6 gives 3.
    /// </summary>
    void SetMaxRobTimes(GameObject sender)
    {
        int ableNum = ValvaVio_Caches.sCharData.mAP / KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_COST"].toInt();
        if (MissionScript.stage_difficulty == MissionScript.Difficulty.HARD_STAGE)
        {
            ableNum = ValvaVio_Caches.sCharData.mAP / KGameData.sJsObjData_GameStaticValues["STAGE_BATTLE_HARD_COST"].toInt();
        }
        _robNum = ableNum;
        if (_robNum == 0)
            _robNum = 1;
        SetRobNum();
    }

    /// <summary>
    /// Searches nowGotReward linearly for the id, and returns false when nothing has been recorded.
    /// </summary>
    bool HasRewardBeenGot(int reward_id)
    {
        if (nowGotReward == null)
            return false;

        for (int i = 0; i < nowGotReward.Length; i++)
        {
            if (nowGotReward[i] == reward_id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Opens the inventory, pet and skill windows. The static windowStatus names a window for Awake
    /// to open on the next scene load.
    /// </summary>
    public AttributeManager _attributeManager;
    public static AttributeManager.WindowStatus windowStatus = AttributeManager.WindowStatus.WINDOW_NONE;

    // rob
    public GameObject hintPoint;
    /// <summary>
    /// Current map mode and difficulty. They are static, so they persist across scene loads, and
    /// EnterMission sets them.
    /// </summary>
    public static StageMode stage_mode = StageMode.NORMAL;
    public static Difficulty stage_difficulty = Difficulty.NORMAL_STAGE;
    public EliteScript eliteWindow;
    /// <summary>
    /// Container for the rob count controls, hidden when the selected mission cannot be robbed.
    /// </summary>
    public GameObject robPart;

    // skill
    public KHintNumberLabel skill_hint;
    /// <summary>
    /// Set from the first instance's skill_hint, then updated with the cached hint flag in each
    /// Awake.
    /// </summary>
    public static KHintNumberLabel m_skill_hint = null;

    // - Reward
    int _now_reward_id = -1;
    /// <summary>
    /// Cells of the current stage's star reward tiers, indexed by tier and rebuilt by
    /// InitStageData. _now_reward_id starts at -1 and holds either a tier index or an m_unique_id,
    /// depending on which info window set it.
    /// </summary>
    GameObject[] _rewardSprites;

    /// <summary>
    /// Cloned once per star tier in InitStageData at 0.8 scale.
    /// </summary>
    public GameObject rewardObj; // 보상상자.
}
