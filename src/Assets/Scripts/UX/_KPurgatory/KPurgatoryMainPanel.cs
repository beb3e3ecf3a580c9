/*
 * Drives the purgatory tower screen. OpenPanel checks the character level gate and requests the
 * tower state. The reply activates the panel and goes through InitByJson, which shows either the
 * three start-level options (current level 0) or the in-level view with experience, skip and
 * challenge counts. Each button sends a request through mConnectPanel, and the tower-state replies
 * are fed back into InitByJson, so the server response refreshes the buttons and labels. Auto
 * battle is a toggle; Update reads its state (mAutoBattle, mAutoBattleTime, mConnectOver) each
 * frame and starts a new battle request after a delay.
 */
using System;
using UnityEngine;
using SimpleJSON;
using LitJson;

public class KPurgatoryMainPanel : MonoBehaviour,KSubPanelBase
{
    /// <summary>
    /// Seconds to wait between automatic battle requests.
    /// </summary>
    private const float AUTO_START_TIME_DELAY = 2f;
    public KSimpleCharInfoPane mSimpleCharInfoPane;
    public KConnectPanel mConnectPanel;
    public GameObject mGO_InnerPanel;
    public GameObject mGO_SetStartLevelPanel;
    public KRankList mRankList;
	
    public KPurgatoryStartSetComp mStartSetCompIdx_0;
    public KPurgatoryStartSetComp mStartSetCompIdx_1;
    public KPurgatoryStartSetComp mStartSetCompIdx_2;

    public UIButton mButton_AutoBattle;
    public UIButton mButton_TakeAward;
    public UIButton mButton_StartBattle;
    public UIButton mButton_ShowReplay;
    public UIButton mButton_SkipLevel;
    public UIButton mButton_Close;
    public UIButton mButton_Rank;
    public UILabel mLabel_InnerDetail;
    public UILabel mLabel_PurgatoryRemainTime;
    public UILabel mLabel_SkipTime;
    public UILabel mLabel_AutoBattle;

    public LevelUpFrameScript mLevelUpFrame;

    public GameObject mAutoBattleBlockCollide;

    /// <summary>
    /// Server flag: once auto battle is unlocked, the button toggles it instead of asking to pay.
    /// </summary>
    public bool mAutoBattleOpen = false;
    [HideInInspector]
    public int mNowLevel;
    [HideInInspector]
    public int mHistoryHighLevel;
    /// <summary>
    /// Skips already used; the remaining skips are the VIP allowance minus this.
    /// </summary>
    private int mSkipTime;
    [HideInInspector]
    public int mChallengeTime;
    [HideInInspector]
    public int mMaxLevel;
	
    /// <summary>
    /// Server flag that enables the failed-battle replay button.
    /// </summary>
    private bool mFailedReplayAvailable = false;
    // util vars
    private CommCallback mCloseCallback;
    /// <summary>
    /// Auto battle state shared by StartAutoBattle, CloseAutoBattle, Update and the battle
    /// callbacks. mConnectOver must be true for Update to start a battle.
    /// </summary>
    private bool mAutoBattle = false;
    private float mAutoBattleTime = 0;
    private bool mConnectOver = false;

    /// <summary>
    /// Button handlers are bound once here and stay bound across openings.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(mButton_AutoBattle.gameObject).onClick = BtnCallback_AutoBattle;
        UIEventListener.Get(mButton_TakeAward.gameObject).onClick = BtnCallback_TakeAward;
        UIEventListener.Get(mButton_StartBattle.gameObject).onClick = BtnCallback_StartBattle;

        UIEventListener.Get(mButton_SkipLevel.gameObject).onClick = BtnCallback_SkipLevel;
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Rank.gameObject).onClick = BtnCallback_Rank;
        
        UIEventListener.Get(mButton_ShowReplay.gameObject).onClick = BtnCallback_Replay;
    }

    //=============================================
    //init and data flow
    //=============================================
    public void OpenPanel(CommCallback closeCallback)
    {
        // The character needs at least TOWER_LV_LIMIT - 1, and the message shows the limit itself;
        // e.g. with limit 20, level 19 gets in and level 18 is blocked with "20".
        int require_lv = KGameData.sJsObjData_GameStaticValues["TOWER_LV_LIMIT"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel < require_lv)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", (require_lv + 1) + ""));
            return;
        }
        mLabel_AutoBattle.text = KMulLanguage.sGetText("S_PURGATORY_AUTO_BATTLE");
        // Auto battle is reset on every open so that no earlier timer keeps running.
        CloseAutoBattle();
        mCloseCallback = closeCallback;
        // The panel stays inactive until the data reply arrives.
        mConnectPanel.Connect(NetAction.GET_PURGATORY_DATA, null, NCDCallback_GET_PURGATORY_DATA);
    }
    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }
    private void NCDCallback_GET_PURGATORY_DATA(JsonData jsonData)
    {
        // The panel is activated before the view is filled, and then the newbie teaching steps for
        // this screen are advanced.
        gameObject.SetActive(true);
        InitByJson(jsonData);
        mSimpleCharInfoPane.InitComps(this);
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickPurgatory);
        string message = KMulLanguage.sGetText("S_PURGATORY_NEWBIE_TEACH_HINT");
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ShowPurgatoryDetail, 
            new string[] { message }, null);
    }

    public void InitByJson(JsonData jsonData)
    {
        int nowVip = ValvaVio_Caches.sKCharInfo.mVipLevel;
        string key;
        key = "p_now_level";
        // Keys absent from a reply leave the previous value, so a partial reply updates only what
        // it carries.
        if (jsonData.Contains(key)) mNowLevel = jsonData[key].toInt();
        key = "p_histroy_high_level";
        if (jsonData.Contains(key)) mHistoryHighLevel = jsonData[key].toInt();
        key = "p_skip_time";
        if (jsonData.Contains(key)) mSkipTime = jsonData[key].toInt();
        key = "p_challenge_time";
        if (jsonData.Contains(key)) mChallengeTime = jsonData[key].toInt();
        key = "p_max_level";
        if (jsonData.Contains(key)) mMaxLevel = jsonData[key].toInt();
        key = "auto_battle_open";
        if (jsonData.Contains(key)) mAutoBattleOpen = (jsonData[key].toInt() == 1) ? true : false;
        key = "p_auto_failed_flag";
        if (jsonData.Contains(key)) mFailedReplayAvailable = (jsonData[key].toInt() == 1) ? true : false;
        // Replay starts disabled and is re-enabled only in the in-level view, when the failed flag
        // is set.
        mButton_ShowReplay.KSetIsEnable(false);
        // Level 0 means no start level has been chosen yet, so the start-level options are shown.
        if (mNowLevel == 0)
        {
            //show for selecting level
            mGO_InnerPanel.gameObject.SetActive(false);
            mGO_SetStartLevelPanel.gameObject.SetActive(true);

            mStartSetCompIdx_0.transform.FindChild("Button_Enter").GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_ENTER");
            if (mStartSetCompIdx_1.gameObject.activeSelf)
            {
                mStartSetCompIdx_1.transform.FindChild("Button_Enter").GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_ENTER");
            }
            if (mStartSetCompIdx_2.gameObject.activeSelf)
            {
                mStartSetCompIdx_2.transform.FindChild("Button_Enter").GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_ENTER");
            }
            
            // The hint label is found two parents above the first option.
            mStartSetCompIdx_0.transform.parent.parent.FindChild("Label_Hint").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_PURGATORY_ENTER_LEVEL_HINT");

            mStartSetCompIdx_0.Init(0, 1);
            // Option 1 starts at half the historic high (integer division: 25 gives 12), and
            // option 2 at the high itself.
            int nextStartLevel = mHistoryHighLevel / 2;
            mStartSetCompIdx_1.Init(1, nextStartLevel);
            mStartSetCompIdx_2.Init(2, mHistoryHighLevel);

            // Below 10, only option 0 stays visible; KPurgatoryStartSetComp.Init also disables the
            // other two enter buttons in that case.
            if (mHistoryHighLevel < 10)
            {
                mStartSetCompIdx_1.gameObject.SetActive(false);
                mStartSetCompIdx_2.gameObject.SetActive(false);
            }
            else
            {
                mStartSetCompIdx_1.gameObject.SetActive(true);
                mStartSetCompIdx_2.gameObject.SetActive(true);
            }
        }
        else
        {
            //show for in-level
            mGO_InnerPanel.gameObject.SetActive(true);
            mButton_SkipLevel.KSetButtonLabel(KMulLanguage.sGetText("S_PURGATORY_SKIP_LEVEL"));
            mButton_TakeAward.KSetButtonLabel(KMulLanguage.sGetText("S_PURGATORY_TAKE_AWARD"));
            mButton_StartBattle.KSetButtonLabel(KMulLanguage.sGetText("S_PURGATORY_FIGHT"));
            mButton_ShowReplay.KSetButtonLabel(KMulLanguage.sGetText("S_BATTLE_FAILED_REPLAY"));
            mGO_SetStartLevelPanel.gameObject.SetActive(false);
            if (mFailedReplayAvailable)
            {
                mButton_ShowReplay.KSetIsEnable(true);
            }
            else
            {
                mButton_ShowReplay.KSetIsEnable(false);
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(KMulLanguage.sGetText("M_PURGATORY_UP_HINT_1", mNowLevel + ""));
            sb.Append("\n\n");
            // Experience for one kill at this level and the total earned so far, both from the
            // sPurgatoryExp table.
            int expForKillOne = sGetLevelExp(mNowLevel);
            sb.Append(KMulLanguage.sGetText("M_PURGATORY_UP_HINT_2", expForKillOne + ""));
            sb.Append("\n\n");
            int calcExp = sCalcAwardExp(mNowLevel);
            sb.Append(KMulLanguage.sGetText("M_PURGATORY_UP_HINT_3", calcExp + ""));



            mLabel_InnerDetail.text = sb.ToString();

            // Remaining skips for today are the VIP allowance minus those used, e.g. 3 - 1 = 2.
            int increaseSkip = KGameData.sJSData_VipData[nowVip]["purgatory_skip"].toInt();
            int todaySkip = increaseSkip - mSkipTime;
            if (todaySkip > 0)
            {
                mButton_SkipLevel.KSetIsEnable(true);
                mLabel_SkipTime.text = KMulLanguage.sGetText("M_PURGATORY_REST_TIME", todaySkip + "");//剩余跳过次数：
            }
            else
            {
                //skip time is run out
                mButton_SkipLevel.KSetIsEnable(false);
                mLabel_SkipTime.text = KMulLanguage.sGetText("M_PURGATORY_TODAY_IS_OVER");
            }
            // At level 1 there is nothing to take, since sCalcAwardExp(1) sums no entries.
            if (mNowLevel <= 1)
            {
                mButton_TakeAward.KSetIsEnable(false);
            }
            else
            {
                mButton_TakeAward.KSetIsEnable(true);
            }
            int maxLevel = mMaxLevel;
            // At or past the top level, fighting, auto battle and skipping are all off. Otherwise
            // skip is re-enabled only while skips remain.
            if (mNowLevel >= maxLevel)
            {
                mButton_StartBattle.KSetIsEnable(false);
                mButton_AutoBattle.KSetIsEnable(false);
                mButton_SkipLevel.KSetIsEnable(false);
            }
            else
            {
                mButton_StartBattle.KSetIsEnable(true);
                mButton_AutoBattle.KSetIsEnable(true);
                if (todaySkip > 0)
                {
                    mButton_SkipLevel.KSetIsEnable(true);
                }
            }
        }
        // Shown in both views; GetMaxChallengeTime returns what remains, not the maximum.
        int remainChallengeTime = GetMaxChallengeTime();
        mLabel_PurgatoryRemainTime.text = KMulLanguage.sGetText("M_PURGATORY_TODAY_FIGHT_TIME", remainChallengeTime + "");
    }

    /// <summary>
    /// ClosePanel also comes here, with a null sender. Auto battle stops before the panel hides and
    /// the caller's callback runs.
    /// </summary>
    void BtnCallback_Close(GameObject go)
    {
        CloseAutoBattle();
        gameObject.SetActive(false);
        if (mCloseCallback != null)
            mCloseCallback();
    }
    void BtnCallback_Rank(GameObject go)
    {
        mConnectPanel.Connect(NetAction.GET_PURGATORY_RANK, null, NCDCallback_ShowRank);
    }
    void NCDCallback_ShowRank(JsonData jsonData)
    {
        mRankList.Open(jsonData);
    }
    /// <summary>
    /// The VIP allowance of purgatory challenges minus those used. It can be zero or below, which
    /// KPurgatoryStartSetComp treats as none left.
    /// </summary>
    public int GetMaxChallengeTime()
    {
        int nowVip = ValvaVio_Caches.sKCharInfo.mVipLevel;
        int maxChallengeTime = KGameData.sJSData_VipData[nowVip]["purgatory"].toInt();
        int times = maxChallengeTime - mChallengeTime;
        return times;
    }
    //=============================================
    // logic callback
    //===============================================
    void BtnCallback_AutoBattle(GameObject go)
    {
        // Before auto battle is unlocked, the gold is checked against TOWER_AUTO_COST. Too little
        // shows a lack-of-gold dialog; otherwise a confirm dialog appears, and its OK starts auto
        // battle. Once unlocked, the button just toggles.
        if (!mAutoBattleOpen)
        {
            int cost = KGameData.sJsObjData_GameStaticValues["TOWER_AUTO_COST"].toInt();
            if (cost > ValvaVio_Caches.sCharData.mGold)
            {
                mConnectPanel.messageDialog.ShowLackGoldPlus(
                    KMulLanguage.sGetText("M_PURGATORY_OPEN_AUTO_BATTLE_HINT", 
                        KGameDefine.GOLD_NAME,
                        cost+"")
                    );
                return;
            }
            mConnectPanel.messageDialog.Show(
                KMulLanguage.sGetText("M_PURGATORY_OPEN_AUTO_BATTLE_HINT_2",
                     KGameDefine.GOLD_NAME, cost + ""),
                new CommCallback(ConfirmAutoBattle), new CommCallback(ConfirmAutoBattleCancle));

        }
        else
        {
            StartAutoBattle();
		}
    }
    private void StartAutoBattle()
    {
        mAutoBattleTime = 0;
        mConnectOver = false;

        // Each call flips the state, so the same button starts and pauses auto battle.
        mAutoBattle = !mAutoBattle;

        if (mAutoBattle)
        {
            mAutoBattleTime = AUTO_START_TIME_DELAY;//让它第一次尽快开始
            // With mConnectOver true, Update fires as soon as no connection is running.
            mConnectOver = true;

            // The block collider is shown only while auto battle runs; CloseAutoBattle hides it.
            mAutoBattleBlockCollide.SetActive(true);
        }
        else
        {
            CloseAutoBattle();
        }
        UpdateAutoBattleText();
    }
    void ConfirmAutoBattle()
    {
        StartAutoBattle();
    }
    void ConfirmAutoBattleCancle()
    {
    }
    void UpdateAutoBattleText()
    {
        if (mAutoBattle)
        {
            mLabel_AutoBattle.text = KMulLanguage.sGetText("S_K_PAUSE");
        }
        else
        {
            mLabel_AutoBattle.text = KMulLanguage.sGetText("S_PURGATORY_AUTO_BATTLE");
        }
    }

    private void CloseAutoBattle()
    {
        mAutoBattle = false;
        mConnectOver = false;
        mAutoBattleTime = 0;
        mAutoBattleBlockCollide.SetActive(false);
        UpdateAutoBattleText();
    }

    /// <summary>
    /// True only on exact equality with mMaxLevel.
    /// </summary>
    private bool CheckIsLastLevel()
    {
        if (mNowLevel == mMaxLevel)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
        // The timer counts only while auto battle is on and the last reply has been handled.
        if (mAutoBattle && mConnectOver)
        {
            mAutoBattleTime += Time.deltaTime;
            // Update also waits for mConnectPanel to be idle, so that requests do not overlap.
            if (mAutoBattleTime >= AUTO_START_TIME_DELAY &&
                (!mConnectPanel.IsConnecting()))
            {
                // Battle data is reset and the type is set before Connect, whose body comes from
                // NetSendStart.
                SKBattleDataManager.InitStart();
                SKBattleDataManager.battle_type = NetActionBattle.PURGATORY_BATTLE_AUTO;
                mConnectPanel.Connect(NetAction.GAME_BATTLE_START,
                    SKBattleDataManager.NetSendStart, NCDCallback_AutoBattle,NCDCallback_AutoBattleFailed);

                // The timer restarts on send and again on the reply, so the next battle comes at
                // least AUTO_START_TIME_DELAY seconds after the reply.
                mAutoBattleTime = 0;
            }
        }
    }

    private void NCDCallback_AutoBattle(JsonData jsonData)
    {
        mAutoBattleTime = 0;
        // The reply refreshes the panel first, so the checks below see the new level.
        InitByJson(jsonData);
        
        mConnectOver = true;
        // A lost battle or reaching mMaxLevel stops the loop with a message.
        if (jsonData["p_battle_failed"].toInt() == 1)
        {
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_PURGATORY_AUTO_BATTLE_FAILED")
                                            , new CommCallback(Tmp));
            CloseAutoBattle();
        }
        else if (CheckIsLastLevel())
        {
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_PURGATORY_IS_TOP"));
            CloseAutoBattle();
        }
        // Character data is updated in every case, including when the loop stops.
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        // A gold field in the reply is reported to Umeng analytics as a purchase at the
        // TOWER_AUTO_COST price.
        if (jsonData.Contains("gold"))
        {
            Umeng.GA.Buy(KGameDefine.UM_BUY_PURGATORY_AUTO, 0, KGameData.sJsObjData_GameStaticValues["TOWER_AUTO_COST"].toInt());
        }
    }
    /// <summary>
    /// Does-nothing OK handler for the failure dialog.
    /// </summary>
    private void Tmp() { }
    /// <summary>
    /// A failed request stops auto battle.
    /// </summary>
    private void NCDCallback_AutoBattleFailed()
    {
        mConnectOver = true;
        CloseAutoBattle();
    }


    /// <summary>
    /// Asks for confirmation and shows the total experience; only OK sends the request.
    /// </summary>
    void BtnCallback_TakeAward(GameObject go)
    {
        int calcExp = sCalcAwardExp(mNowLevel);
        mConnectPanel.messageDialog.Show(
            KMulLanguage.sGetText("M_PURGATORY_TAKE_HINT_2", (calcExp)+"", KGameDefine.MONEY_NAME),
            new CommCallback(TakeOKProc), new CommCallback(TakeCloseProc));
    }

    void NCDCallback_TakeAward(JsonData jsonData)
    {
        InitByJson(jsonData);
        // Skill updates from the reply are queued, and the level-up frame opens only when the
        // queue is not empty.
        mLevelUpFrame.addMessageList(jsonData["skill_update"]);
        if (mLevelUpFrame.messageList.Count > 0)
        {
            mLevelUpFrame.mDontFlash = true;
            mLevelUpFrame.SetFrame();
        }
        // Character data is refreshed before the info pane, so the pane shows the new values.
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        mSimpleCharInfoPane.UpdateComps();
    }
    void TakeOKProc()
    {
        mConnectPanel.Connect(NetAction.PURGATORY_TAKE_EXP_AWARD, null, NCDCallback_TakeAward);
    }
    void TakeCloseProc()
    {

    }

    void BtnCallback_StartBattle(GameObject go)
    {
        // BattleResultCreater is passed on to adjust the result menu after the battle.
        SKBattleDataManager.StartPurgatory(
            mConnectPanel,
            new ResultCallBackDelegate(BattleResultCreater));
    }

    /// <summary>
    /// Static, so no panel instance is needed; it enables "next" only when has_next is 1.
    /// </summary>
    public static void BattleResultCreater(SKBattleUIMenuResult menu, JsonData resultData)
    {
        if (resultData.Contains("has_next")
    && resultData["has_next"].toInt() == 1)
        {
            menu.SetNext(true);
        }
    }

    void BtnCallback_Replay(GameObject go)
    {
        // Runs only when the last reply flagged a failed replay. When the replay ends,
        // BattleEndProc goes back to the main scene and sets this panel as the sub panel to
        // reopen.
        if (mFailedReplayAvailable)
        {
            SKBattleDataManager.sStartReplayCustom(this.mConnectPanel, BattleReplayType.PURGATORY,
                new CommCallbackWithObj(BattleEndProc));
        }
    }

    public void BattleEndProc(object obj)
    {
        KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.PURGATORY);
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
    }

    void BtnCallback_SkipLevel(GameObject go)
    {
        // The skip reply is passed to InitByJson, like the other replies.
        mConnectPanel.Connect(NetAction.PURGATORY_SKIP_LEVEL, null, NCDCallback_Skip);
    }
    void NCDCallback_Skip(JsonData jsonData)
    {
        InitByJson(jsonData);
    }


    //====================
    //      DATA
    //====================
    /// <summary>
    /// 返回杀光所有对手后获得的经验值
    /// </summary>
    public int sCalcAwardExp(int level)
    {
        // Sums sPurgatoryExp[0] to [level-2]; e.g. level 3 gives entries 0 and 1, and level 1 or
        // below gives 0.
        int exp = 0;
        for (int i = 0; i < level - 1; i++)
        {
            exp += KGameData.sPurgatoryExp[i];
        }
        return exp;
    }
    /// <summary>
    /// 返回杀死一个对手的经验值
    /// </summary>
    public int sGetLevelExp(int level)
    {
        // Level 0 or below yields 0; otherwise the result is entry level-1, e.g. level 3 reads
        // index 2.
        if (level <= 0)
            return 0;
        int exp;
        exp = KGameData.sPurgatoryExp[level - 1];
        return exp;
    }
}
