/*
 * Drives the mine area screen: a player can exploit a mine of level 0 to 4 for money, pay to raise
 * that level, and rob other players' mines. OpenPanel and the refresh button request area data
 * from the server. NCDCallback_GET_EXPLOIT_AREA_DATA fills the slot components and the player's
 * own mine, stores the remaining exploit, rob and VIP rob counts, and shows any activity bonus
 * hint. The exploit and rob sub-panels read that cached state, so they work only after the area
 * data has arrived. Update counts down the player's own exploit each frame; when it ends, the
 * local state is cleared and the earnings are requested.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using SimpleJSON;



public class KMineAreaPanel : MonoBehaviour,KSubPanelBase
{
    /// <summary>
    /// Gold needed for a rob that uses a VIP rob count. It appears in the confirm text and is
    /// checked locally in ForceRobBattle before the battle starts.
    /// </summary>
    private const int VIP_ROB_COST_GOLD = 10;

    #region Unity_Comp
    public GameObject mGO_RatioActivityHint;
    public KSimpleCharInfoPane mSimpleCharInfo;
    public GameObject mStartExplotSelectMineFX;
    public GameObject mMineAreaComps;

    // Sub Panel - Exploit
    public GameObject mOBJ_SubPanel_Exploit;
    public UIButton mButton_SubPanel_Exploit_Close;
    public UIButton mButton_SubPanel_Exploit_Start;
    public UIButton mButton_SubPanel_Exploit_RefreshExploitLevel;
    public UIButton mButton_SubPanel_Exploit_RefreshExploitMax;
    
    public UILabel mLabel_SubPanel_Exploit_Data;
    public UILabel mLabel_SubPanel_Exploit_CostGold;

    public GameObject mOBJ_MineLevel_0;
    public GameObject mOBJ_MineLevel_1;
    public GameObject mOBJ_MineLevel_2;
    public GameObject mOBJ_MineLevel_3;
    public GameObject mOBJ_MineLevel_4;

    
    // Sub Panel - Rob
    public GameObject mOBJ_SubPanel_Rob;
    public UIButton mButton_SubPanel_Rob;
    public UIButton mButton_SubPanel_Rob_Close;
    public UILabel mLabel_SubPanel_Rob_HintData;
    public UILabel mLabel_SubPanel_Rob_RemainTimeData;
    public KIconTextureSprite mTextureSprite_Rob_HeroIcon;


	// other
	public UIButton mButton_OpenExploitSubPanel;
	public UIButton mButton_RefreshMineArea;
	public UIButton mButton_Close;
	


    /// <summary>
    /// Slot that shows the player's own mine. It is re-Init'ed whenever mSelfMineCharData changes,
    /// so the slot matches the cached data.
    /// </summary>
    public KMineAreaCharData mSelfMineAreaCharData;
    public KMineCharData mSelfMineCharData;
    [HideInInspector]
    public KMineAreaCharData mNowMineAreaCharData;
    /// <summary>
    /// Filled lazily on the first area data callback from every KMineAreaCharData under
    /// mOBJ_MineArea, inactive ones included. Hierarchy order decides which server entry lands in
    /// which slot.
    /// </summary>
    private List<KMineAreaCharData> mListMineAreaCharData;

    #endregion

    public GameObject mOBJ_MineArea;
    public UILabel mLabel_SelfExploitData;
    public UILabel mLabel_SelfExploit_RemainTime;
    public KConnectPanel mConnectPanel;

    
    /// <summary>
    /// Remaining exploit, free rob and VIP rob counts from the server. They gate the open-exploit
    /// and rob buttons and are shown in mLabel_SelfExploitData.
    /// </summary>
    private int mSelf_Remain_Exploit_Time;
    private int mSelf_Remain_Rob_Time;
    private int mSelf_Remain_Vip_Rob_Time;
    /// <summary>
    /// Number of refreshes already paid for. The next refresh costs (this + 1) * MINE_FLASH_COST.
    /// </summary>
    private int mSelf_RefreshMineTime;
    /// <summary>
    /// Run by BtnCallback_Close after the panel hides. It is replaced only by an OpenPanel call
    /// that passes the level check.
    /// </summary>
    private CommCallback mCloseCallback;

    #region Unity_Func
    /// <summary>
    /// Only the five fields read here come from the server. name, mDefaultHeroID, heroArr and seed
    /// keep their defaults. An mExploitEndTS of 0 means no exploit is running, which Update relies
    /// on.
    /// </summary>
    static KMineAreaPanel.KMineCharData sCreateKMineCharDataByJson(JsonData jobj_selfMineCharData)
    {
        return new KMineCharData()
        {
            mCharLevel = jobj_selfMineCharData["char_level"].toInt(),
            mChar_uid = jobj_selfMineCharData["char_uid"].toLong(),
            mExploitEndTS = jobj_selfMineCharData["exploit_end_ts"].toInt(),
            mMineLevel = jobj_selfMineCharData["mine_level"].toInt(),
            mRobbedTime = jobj_selfMineCharData["robbed_time"].toInt()
        };
    }

    /// <summary>
    /// Binds every button to its handler once. All these button references must be assigned before
    /// the component wakes.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(mButton_OpenExploitSubPanel.gameObject).onClick = this.BtnCallback_OpenExploitSubPanel;
        UIEventListener.Get(mButton_Close.gameObject).onClick = this.BtnCallback_Close;
        UIEventListener.Get(mButton_RefreshMineArea.gameObject).onClick = this.BtnCallback_RefreshMineArea;

        UIEventListener.Get(mButton_SubPanel_Exploit_Close.gameObject).onClick = this.BtnCallback_SubPanel_Exploit_Close;
        UIEventListener.Get(mButton_SubPanel_Exploit_Start.gameObject).onClick = this.BtnCallback_SubPanel_Exploit_Start;
        UIEventListener.Get(mButton_SubPanel_Exploit_RefreshExploitLevel.gameObject).onClick = this.BtnCallback_SubPanel_RefreshExploitLevel;
        UIEventListener.Get(mButton_SubPanel_Exploit_RefreshExploitMax.gameObject).onClick = this.BtnCallback_SubPanel_RefreshExploitMax;

        UIEventListener.Get(mButton_SubPanel_Rob.gameObject).onClick = this.BtnCallback_SubPanel_Rob;
        UIEventListener.Get(mButton_SubPanel_Rob_Close.gameObject).onClick = this.BtnCallback_SubPanel_Rob_Close;
    }
    #endregion

    #region Public_Func
    /// <summary>
    /// MINE_LV_LIMIT is compared against the zero-based mLevel after subtracting one. For example,
    /// a limit of 20 gives minLevel 19: a character at mLevel 18 is refused and the tip shows 20. A
    /// refused open sends no request and keeps the previous close callback.
    /// </summary>
    public void OpenPanel(CommCallback closeCallback)
    {
        int minLevel = KGameData.sJsObjData_GameStaticValues["MINE_LV_LIMIT"].toInt() - 1;
        if( ValvaVio_Caches.sCharData.mLevel < minLevel )
        {
            string tip = KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", new string[] { "" + (minLevel + 1) });
            mConnectPanel.mSimpleMessageDialog.SimpleShow(tip);
            return;
        }
        mCloseCallback = closeCallback;
        mConnectPanel.Connect(NetAction.GET_EXPLOIT_AREA_DATA, null, NCDCallback_GET_EXPLOIT_AREA_DATA);
    }
    /// <summary>
    /// Reuses the close button handler with a null sender, so the close callback runs here as well.
    /// </summary>
    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    #endregion

    #region Btn_Callback
    /// <summary>
    /// Reads mSelfMineCharData through UpdateSubExploitPanelComp, so the area data must have
    /// arrived first.
    /// </summary>
    void BtnCallback_OpenExploitSubPanel(GameObject obj)
    {
        mOBJ_SubPanel_Exploit.gameObject.SetActive(true);
        Transform trans = mOBJ_SubPanel_Exploit.transform;

        #region mult lang
        // Labels and tags below are paired by index, ten each. Inserting one without the other
        // shifts every later text.
        UILabel[] strs = new UILabel[] { 
	        trans.FindChild("Spr_MineLevel_0").GetComponentInChildren<UILabel>(),
            trans.FindChild("Spr_MineLevel_1").GetComponentInChildren<UILabel>(),
            trans.FindChild("Spr_MineLevel_2").GetComponentInChildren<UILabel>(),
            trans.FindChild("Spr_MineLevel_3").GetComponentInChildren<UILabel>(),
            trans.FindChild("Spr_MineLevel_4").GetComponentInChildren<UILabel>(),

            trans.FindChild("Button_Refresh").GetComponentInChildren<UILabel>(),
            trans.FindChild("Button_StartExploit").GetComponentInChildren<UILabel>(),

	        trans.FindChild("Label_Name").GetComponent<UILabel>(),
	        trans.FindChild("Label_Title").GetComponent<UILabel>(),
	        trans.FindChild("Button_Max").GetComponentInChildren<UILabel>(),
        };
        string[] tags = new string[]{
            "S_MINE_TIN",
            "S_MINE_IRON",
            "S_MINE_COPPER",
            "S_MINE_SILVER",
            "S_MINE_GOLD",

            "S_BUTTON_EXPLOIT_ONE",
            "S_START_EXPLOIT",
            
            "S_MINE_AREA_EXPLOIT_HINT_2",

            "S_TITLE_MINE_AREA_2",
            "S_BUTTON_EXPLOIT_MAX",
            
        };

        KMulLanguage.sSetLabelText(strs, tags);

        
        // Shows the fixed one-key max cost, the same value BtnCallback_SubPanel_RefreshExploitMax
        // checks against gold.
        UILabel label = trans.FindChild("Label_MaxCostGold_Data").GetComponent<UILabel>();
        label.text = "" + KGameData.sJsObjData_GameStaticValues["MINE_ONEKEY_COST"].toInt();
        #endregion


        // Fills the reward text, refresh cost and highlight for the current mine level before the
        // newbie tips point at the start button.
        UpdateSubExploitPanelComp();
        // 强制关闭第一次引导
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_MineAreaShowDetail);
        string[] texts = null;
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_MineAreaClickStartExploit, texts, mButton_SubPanel_Exploit_Start.gameObject);
    }

    /// <summary>
    /// 通过矿山等级和对应等级的角色按比例计算出开采结束后获得的金币数
    /// </summary>
    /// <param name="mineLevel"></param>
    /// <param name="target_charLevel"></param>
    /// <returns></returns>
    int GetExploitEndMoney(int mineLevel, int target_charLevel)
    {
        // Tin (level 0) has a fixed ratio of 1; the other levels take theirs from static values.
        // For example, level 2 with target level 9, a harvest ratio of 5 and a copper ratio of 3
        // gives (9 + 1) * 5 * 3 = 150. A mineLevel outside 0 to 4 throws on the array index.
        int MINE_IRON_RATIO = KGameData.sJsObjData_GameStaticValues["MINE_IRON_RATIO"].toInt();
        int MINE_COPPER_RATIO = KGameData.sJsObjData_GameStaticValues["MINE_COPPER_RATIO"].toInt();
        int MINE_SILVER_RATIO = KGameData.sJsObjData_GameStaticValues["MINE_SILVER_RATIO"].toInt();
        int MINE_GOLD_RATIO = KGameData.sJsObjData_GameStaticValues["MINE_GOLD_RATIO"].toInt();
        int MINE_HARVEST_RATIO = KGameData.sJsObjData_GameStaticValues["MINE_HARVEST_RATIO"].toInt();
        int[] ratioArr = new int[5] { 1, MINE_IRON_RATIO, MINE_COPPER_RATIO, MINE_SILVER_RATIO, MINE_GOLD_RATIO };
        int money = (target_charLevel + 1) * MINE_HARVEST_RATIO * ratioArr[mineLevel];
        return money;
    }

    /// <summary>
    /// Uses the same tin-to-gold order as the level sprites and the ratio array. Index 4 is the top
    /// level, which is why the refresh handlers stop at 4.
    /// </summary>
    string GetMineStr(int mineLevel)
    {
        string[] mineStrArray = new string[] {
            KMulLanguage.sGetText("S_MINE_TIN"),
            KMulLanguage.sGetText("S_MINE_IRON"),
            KMulLanguage.sGetText("S_MINE_COPPER"),
            KMulLanguage.sGetText("S_MINE_SILVER"),
            KMulLanguage.sGetText("S_MINE_GOLD")
        };

        return mineStrArray[mineLevel];
    }

    /// <summary>
    /// Builds three lines: mine name, exploit minutes, and expected money for the player's own
    /// level after the activity ratio. It then recomputes the refresh cost and moves the highlight
    /// onto the sprite of the current level.
    /// </summary>
    void UpdateSubExploitPanelComp()
    {
        StringBuilder inBuilder = new StringBuilder();
        inBuilder.Append(GetMineStr(mSelfMineCharData.mMineLevel)).Append("\n");

        int MINE_EXPLOIT_TIME = KGameData.sJsObjData_GameStaticValues["MINE_EXPLOIT_TIME"].toInt();
        inBuilder.Append(KMulLanguage.sGetText("M_MINE_AREA_MINUTE_HINT", new string[] { "" + MINE_EXPLOIT_TIME })).Append("\n");

        int endMoney = GetExploitEndMoney(mSelfMineCharData.mMineLevel, ValvaVio_Caches.sCharData.mLevel);
        endMoney = ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.MineAreaGetMoneyRatio, endMoney);
        inBuilder.Append(endMoney);
        mLabel_SubPanel_Exploit_Data.text = inBuilder.ToString();

        // 刷新按钮信息
        int cost = (mSelf_RefreshMineTime + 1) * (KGameData.sJsObjData_GameStaticValues["MINE_FLASH_COST"].toInt());

        mLabel_SubPanel_Exploit_CostGold.text = "" + cost;

        if (cost > ValvaVio_Caches.sCharData.mGold)
        {
            mButton_SubPanel_Exploit_RefreshExploitLevel.KSetIsEnable(true);
        }
        else
        {
            mButton_SubPanel_Exploit_RefreshExploitLevel.KSetIsEnable(true);
        }

        // 显示当前闪光位置
        switch (mSelfMineCharData.mMineLevel)
        {
            // Reparents the highlight effect under the sprite of the current mine level. An
            // unknown level hits the default case, which leaves it where it was.
            case 0:
                mStartExplotSelectMineFX.transform.parent = mOBJ_MineLevel_0.transform;
                break;
            case 1:
                mStartExplotSelectMineFX.transform.parent = mOBJ_MineLevel_1.transform;
                break;
            case 2:
                mStartExplotSelectMineFX.transform.parent = mOBJ_MineLevel_2.transform;
                break;
            case 3:
                mStartExplotSelectMineFX.transform.parent = mOBJ_MineLevel_3.transform ;
                break;
            case 4:
                mStartExplotSelectMineFX.transform.parent = mOBJ_MineLevel_4.transform ;
                break;
            default:
                break;
        }
        // Resets the position after reparenting so the effect sits at the new parent's origin
        // instead of keeping its old offset.
        mStartExplotSelectMineFX.transform.localPosition = Vector3.zero;
        mStartExplotSelectMineFX.GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Hides the panel and the mine components before notifying the caller, so the callback sees
    /// the panel already closed.
    /// </summary>
    void BtnCallback_Close(GameObject obj)
    {
        gameObject.SetActive(false);
        mMineAreaComps.SetActive(false);
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
    }

    void BtnCallback_RefreshMineArea(GameObject obj)
    {
        mConnectPanel.Connect(NetAction.GET_EXPLOIT_AREA_DATA, null, NCDCallback_GET_EXPLOIT_AREA_DATA);
    }

    /// <summary>
    /// Main refresh path for OpenPanel and the refresh button. It updates the hint, shows the panel
    /// with both sub-panels closed, resets every slot, refills them from server data, then caches
    /// the player's own mine and counts.
    /// </summary>
    void NCDCallback_GET_EXPLOIT_AREA_DATA(JsonData jsonData)
    {
        // 如果采矿挖矿收益有活动加成，那么显示一个文字框,说明。
        if (ValvaVio_Caches.sRatioActivityManager.CheckActivityAvailable(RatioActivtyType.MineAreaGetMoneyRatio ))
        {
            mGO_RatioActivityHint.SetActive(true);

            string langText = KMulLanguage.sGetText("M_MINE_AREA_RATIO_ACTIVITY_HINT", new string[] {KGameDefine.MONEY_NAME, ""+ValvaVio_Caches.sRatioActivityManager.GetRatioForShow(RatioActivtyType.MineAreaGetMoneyRatio)});
            UILabel ratioHint = mGO_RatioActivityHint.transform.FindChild("label").GetComponent<UILabel>();
            if (ratioHint != null)
            {
                ratioHint.text = langText;
            }

        }
        else
        {
            mGO_RatioActivityHint.SetActive(false);
        }


        // 总面板
        gameObject.SetActive(true);

        mButton_RefreshMineArea.KSetButtonLabel(KMulLanguage.sGetText("S_REFRESH"));


        Transform dialog = transform
            .FindChild("JustObjest")
             .FindChild("Main")
            .FindChild("Anchor_Center")
            .FindChild("Explot_Dialog_Anchor")
            .FindChild("offset");

        // 采矿部分
        mMineAreaComps.SetActive(true);
        mOBJ_SubPanel_Rob.gameObject .SetActive(false);
        mOBJ_SubPanel_Exploit.gameObject.SetActive(false);

        // Built only once. Later refreshes reuse the same slot list.
        if (mListMineAreaCharData == null)
        {
            mListMineAreaCharData = new List<KMineAreaCharData>();
            KMineAreaCharData[] list = mOBJ_MineArea.GetComponentsInChildren<KMineAreaCharData>(true);
            foreach (KMineAreaCharData mineAreaData in list)
            {
                mListMineAreaCharData.Add(mineAreaData);
            }
        }

        // Closes every slot first, so slots left without a server entry on this refresh stay
        // hidden instead of showing stale data.
        for (int i = 0; i < mListMineAreaCharData.Count; i++)
        {
            mListMineAreaCharData[i].Close();
        }

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData); // 这里要注意，这是战力值计算数据的来源


        // Entries beyond the number of slots are ignored, and with fewer entries the remaining
        // slots stay closed.
        if (jsonData.Contains("area_other_mchar_data"))
        {
            JsonData allMCharData = jsonData["area_other_mchar_data"];
            int allMCharCount = allMCharData.Count;

            for (int i = 0; i < allMCharCount; i++)
            {
                KMineCharData mcharData = sCreateKMineCharDataByJson(allMCharData[i]);

                if (i < mListMineAreaCharData.Count)
                {
                    mListMineAreaCharData[i].Init(mcharData, this);
                }
            }
        }


        // self_mchar_data is read without a Contains check, unlike area_other_mchar_data.
        mSelfMineCharData = sCreateKMineCharDataByJson(jsonData["self_mchar_data"]);
        mSelfMineAreaCharData.Init(mSelfMineCharData, this);

        // oth
        mSelf_Remain_Rob_Time = jsonData["self_remain_rob_time"].toInt();
        mSelf_Remain_Vip_Rob_Time = jsonData["self_vip_rob_time"].toInt();
        mSelf_Remain_Exploit_Time = jsonData["self_exploit_time"].toInt();
        mSelf_RefreshMineTime = jsonData["refresh_mine_time"].toInt();
        // Must run after the four counts above are stored, because it prints them and enables the
        // exploit button from them.
        UpdateSelfExploitComp();

        mSimpleCharInfo.InitComps(this);

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickMineArea);
        string[] texts = new string[]{KMulLanguage.sGetText("S_MINE_AREA_NEWBIE_TEACH_1"), KMulLanguage.sGetText("S_MINE_AREA_NEWBIE_TEACH_2"), "下面就让我教您怎样开采吧！"};
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_MineAreaShowDetail, texts, mButton_OpenExploitSubPanel.gameObject);

    }



    void BtnCallback_SubPanel_Exploit_Close(GameObject obj)
    {
        mOBJ_SubPanel_Exploit.gameObject.SetActive(false);
    }
    void BtnCallback_SubPanel_Rob_Close(GameObject obj)
    {
        mOBJ_SubPanel_Rob.gameObject.SetActive(false);
    }
    void BtnCallback_SubPanel_Exploit_Start(GameObject obj)
    {
        mConnectPanel.Connect(NetAction.START_EXPLOIT, null, NCDCallback_START_EXPLOIT);
    }
    void BtnCallback_SubPanel_RefreshExploitLevel(GameObject obj)
    {
        // Level 4 (gold) is the top, so no refresh is offered there.
        if (mSelfMineCharData.mMineLevel >= 4)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MINE_AREA_MAX"));
            return;
        }
        // Same cost formula as UpdateSubExploitPanelComp. For example, 2 earlier refreshes and a
        // flash cost of 10 give (2 + 1) * 10 = 30.
        int cost = (mSelf_RefreshMineTime + 1) * (KGameData.sJsObjData_GameStaticValues["MINE_FLASH_COST"].toInt());
        mLabel_SubPanel_Exploit_CostGold.text = "" + cost;

        if (cost > ValvaVio_Caches.sCharData.mGold)
        {
            //挖矿刷新的钱不够：展示余额不足面板
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }

        String text = "确定花费[ffd700]" + cost + KGameDefine.GOLD_NAME + "[-]刷矿吗?";
        // The confirm dialog takes a persisted key and runs RefreshExploitLevel on confirmation.
        mConnectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.MINE_AREA_REFRESH_PAY_CONFIRM, text, this.RefreshExploitLevel);
    }

    /// <summary>
    /// Sends no payload. FailedCallback closes the confirm panel on failure; success closes it in
    /// NCDCallback_REFRESH_EXPLOIT_LEVEL.
    /// </summary>
    void RefreshExploitLevel()
    {
        mConnectPanel.Connect(NetAction.REFRESH_EXPLOT_LEVEL, null, NCDCallback_REFRESH_EXPLOIT_LEVEL, FailedCallback);
    }

    void FailedCallback()
    {
        mConnectPanel.GetPayConfirmPanel().Close();
    }

    void BtnCallback_SubPanel_RefreshExploitMax(GameObject obj)
    {
        // Same top-level guard as the single refresh. The cost here is the flat MINE_ONEKEY_COST
        // and does not grow with mSelf_RefreshMineTime.
        if (mSelfMineCharData.mMineLevel >= 4)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MINE_AREA_MAX"));
            return;
        }
        int cost = KGameData.sJsObjData_GameStaticValues["MINE_ONEKEY_COST"].toInt();
        if (cost > ValvaVio_Caches.sCharData.mGold)
        {
            //挖矿得钱不够：打开余额不足面板
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }

        String text = "确定花费[ffd700]" + cost + KGameDefine.GOLD_NAME + "[-]开金矿吗?";
        // Shares the persisted confirm key with the single refresh.
        mConnectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.MINE_AREA_REFRESH_PAY_CONFIRM, text, this.RefreshExploitMax);
    }

    void RefreshExploitMax()
    {
        // Same action as the single refresh. The only difference is the payload built by GNID_MAX,
        // and both responses use the same callback.
        mConnectPanel.Connect(NetAction.REFRESH_EXPLOT_LEVEL, new GetNetActionData(GNID_MAX), NCDCallback_REFRESH_EXPLOIT_LEVEL, FailedCallback);
    }

    /// <summary>
    /// Builds a JSON body with max set to 1 for the one-key refresh request.
    /// </summary>
    string GNID_MAX()
    {
        JSONClass jsonData = new JSONClass();
        jsonData["max"].AsInt = 1;
        return jsonData.ToJsonString();
    }

    /// <summary>
    /// A rob first uses the free count. When that is gone it uses a VIP count after a paid
    /// confirmation; with neither left it only shows a message. Robbing oneself is refused before
    /// any count is touched.
    /// </summary>
    void BtnCallback_SubPanel_Rob(GameObject obj)
    {
        if (mNowMineAreaCharData.mMineCharData.mChar_uid == ValvaVio_Caches.sLoginCharInfo.char_uid)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_CANNOT_RAP_YOUSELF"));
            return;
        }

        if (mSelf_Remain_Rob_Time > 0)
        {
            SKBattleDataManager.StartMineRob(mConnectPanel, mNowMineAreaCharData.mMineCharData.mChar_uid,
                BattleResultCreater);
        }
        else if (mSelf_Remain_Vip_Rob_Time > 0)
        {
            int cost = VIP_ROB_COST_GOLD;
            String text = "打劫额外需要花费" + KGameDefine.LABEL_COLOR_GOLD + cost + KGameDefine.GOLD_NAME + "[-]?";
            // NULLFunc is the cancel action, so declining simply closes the dialog.
            mConnectPanel.messageDialog.Show(text, this.ForceRobBattle, NULLFunc);
        }
        else
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TODAY_ROB_TIME_HAVE_NOTHING"));
        }
    }

    /// <summary>
    /// Checks gold only after confirmation, so a player who confirms without enough gold gets the
    /// lack-of-gold panel instead of a battle.
    /// </summary>
    void ForceRobBattle()
    {
        if (ValvaVio_Caches.sCharData.mGold < VIP_ROB_COST_GOLD)
        {
            //挖矿掠夺的钱不够：展示余额不足面板
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }
        SKBattleDataManager.StartMineRob(mConnectPanel, mNowMineAreaCharData.mMineCharData.mChar_uid, BattleResultCreater);

    }

    /// <summary>
    /// No-op cancel handler for the VIP rob confirm dialog.
    /// </summary>
    void NULLFunc()
    { }

    /// <summary>
    /// Adds a money line to the battle result only on a win, and only when the response carries
    /// get_money. Losses add nothing.
    /// </summary>
    public void BattleResultCreater(SKBattleUIMenuResult menu, JsonData json)
    {
        string tip = string.Empty;

        // 是不是取胜
        if (json["is_win"].toBool())
        {
            // 通过lib应告知抢劫获取的金币数量
            string DATA_NAME = "get_money";
            if (json.Contains(DATA_NAME))
            {
                int getMoney = json[DATA_NAME].toInt();

                menu.AddResultData(ResultDataObj.TYPE.Money, "+" + getMoney);
            }
        }
    }

    /// <summary>
    /// Stores the target for the rob button and fills the hint with name, 1-based level, mine name,
    /// projected loot and robbed count. The button is disabled when the target's exploit has ended,
    /// the target is the player, or no rob counts remain.
    /// </summary>
    public void OpenRobSubPanel(KMineAreaCharData mineAreaCharData, string nickName, int hero_id)
    {
        mNowMineAreaCharData = mineAreaCharData;
        mOBJ_SubPanel_Rob.gameObject.SetActive(true);


        Transform trans = mOBJ_SubPanel_Rob.transform.FindChild("Anchor").FindChild("offset");

        UILabel[] strs = new UILabel[]{
	        trans.FindChild("Label_Hint").GetComponent<UILabel>(),
	        trans.FindChild("Button_Rob").GetComponentInChildren<UILabel>(),
            trans.FindChild("Label_Remain_Time").GetComponent<UILabel>()
        };
        string[] tags = new string[]{
            "S_MINE_AREA_ROB_HINT",
            "S_K_ROB",
            "S_K_MINE_AREA_REST_TIME"
        };

        KMulLanguage.sSetLabelText(strs, tags);
        StringBuilder inBuilder = new StringBuilder();
        KMineCharData charData = mineAreaCharData.mMineCharData;

        inBuilder.Append(nickName).Append("\n");
        inBuilder.Append(charData.mCharLevel + 1).Append("\n");
        inBuilder.Append(GetMineStr(charData.mMineLevel)).Append("\n");

        int MINE_ROB_LOSE = KGameData.sJsObjData_GameStaticValues["MINE_ROB_LOSE"].toInt();
        int target_charLevel = mineAreaCharData.mMineCharData.mCharLevel;// 抢劫目标角色的等级
        // The projected loot is the target's full reward scaled by the MINE_ROB_LOSE percentage
        // with integer division. For example, 150 * 30 / 100 = 45, and 155 * 30 / 100 truncates
        // 46.5 to 46.
        int endMoney = GetExploitEndMoney(charData.mMineLevel, target_charLevel) * MINE_ROB_LOSE / 100;
        // Applies the same activity ratio as the player's own reward, after the percentage cut.
        endMoney = ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.MineAreaGetMoneyRatio, endMoney);

        inBuilder.Append("       ").Append(endMoney).Append("\n");

        int MINE_ROB_NUM = KGameData.sJsObjData_GameStaticValues["MINE_ROB_NUM"].toInt();
        // Shows how many times the target has been robbed against the MINE_ROB_NUM limit.
        inBuilder.Append("       ").Append(charData.mRobbedTime + "/" + MINE_ROB_NUM);

        mLabel_SubPanel_Rob_HintData.text = inBuilder.ToString();



        int remianTime = charData.mExploitEndTS - XSGameUtil.sGetNowTimestamp();

        if (remianTime <= 0
            || charData.mChar_uid == ValvaVio_Caches.sLoginCharInfo.char_uid
            || (mSelf_Remain_Rob_Time <= 0 && mSelf_Remain_Vip_Rob_Time <= 0)  )
        {
            mButton_SubPanel_Rob.KSetIsEnable(false);
        }
        else
        {
            mButton_SubPanel_Rob.KSetIsEnable(true);
        }

        mLabel_SubPanel_Rob_RemainTimeData.text = KUtil.sParseTimeSeconds(remianTime, KUtil.PaseTSFormat.Colon);

        mTextureSprite_Rob_HeroIcon.Init(KGameDefine.InventoryType.HERO, hero_id, 120, false);
    }

    /// <summary>
    /// Closes the confirm panel, records the purchase and stores the new level and refresh count,
    /// then redraws the sub-panel.
    /// </summary>
    void NCDCallback_REFRESH_EXPLOIT_LEVEL(JsonData jsonData)
    {
        //关闭确认面板
        mConnectPanel.GetPayConfirmPanel().Close();

        // Computed from mSelf_RefreshMineTime before it is overwritten below, so the recorded
        // price is the one just paid. Moving this after the update would record the next refresh's
        // price.
        int cost = (mSelf_RefreshMineTime + 1) * (KGameData.sJsObjData_GameStaticValues["MINE_FLASH_COST"].toInt());
        Umeng.GA.Buy(KGameDefine.UM_BUY_MINE_REFRESH, 1, cost);

        mSelfMineCharData.mMineLevel = jsonData["mine_level"].toInt();
        mSelf_RefreshMineTime = jsonData["refresh_mine_time"].toInt();
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        UpdateSubExploitPanelComp();
    }
    /// <summary>
    /// Stores the new end time, level and exploit count, closes the sub-panel, then redraws the
    /// player's own mine so Update starts counting down.
    /// </summary>
    void NCDCallback_START_EXPLOIT(JsonData jsonData)
    {
        mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_STARTED_MINE"));
        mSelfMineCharData.mExploitEndTS = jsonData["end_exploit_ts"].toInt();
        mSelfMineCharData.mMineLevel = jsonData["mine_level"].toInt();
        mSelf_Remain_Exploit_Time = jsonData["self_exploit_time"].toInt();

        BtnCallback_SubPanel_Exploit_Close(null);
        UpdateSelfExploitComp();

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_MineAreaClickStartExploit);
    }

    /// <summary>
    /// Redraws the countdown, the three counts and the player's own slot. The exploit button state
    /// is set last from the remaining exploit count, overriding what the countdown step set.
    /// </summary>
    void UpdateSelfExploitComp()
    {
        UpdateSelfExploitRemainTimeLabel();

        mLabel_SelfExploitData.text = mSelf_Remain_Exploit_Time + "\n" + mSelf_Remain_Rob_Time + "\n      [f5ea28]" + mSelf_Remain_Vip_Rob_Time;

        mSelfMineAreaCharData.Init(mSelfMineCharData, this);

        // 如果没有剩余次数
        if (mSelf_Remain_Exploit_Time > 0)
        {
            mButton_OpenExploitSubPanel.KSetIsEnable(true);
        }
        else
        {
            mButton_OpenExploitSubPanel.KSetIsEnable(false);
        }
    }
    /// <summary>
    /// Runs each frame only while the player's own exploit is active. With no data yet or an end
    /// time of 0, it skips.
    /// </summary>
    void Update()
    {
        if (mSelfMineCharData == null || mSelfMineCharData.mExploitEndTS == 0) { return; }

        UpdateSelfExploitRemainTimeLabel();
    }

    /// <summary>
    /// With no exploit running, it clears the label and enables the exploit button. While one runs,
    /// it disables the button and shows the remaining time.
    /// </summary>
    void UpdateSelfExploitRemainTimeLabel()
    {
        if (mSelfMineCharData.mExploitEndTS == 0)
        {
            mLabel_SelfExploit_RemainTime.text = string.Empty;

            if (!mButton_OpenExploitSubPanel.isEnabled)
            {
                mButton_OpenExploitSubPanel.KSetIsEnable(true);
            }
        }
        else
        {
            if (mButton_OpenExploitSubPanel.isEnabled)
            {
                mButton_OpenExploitSubPanel.KSetIsEnable(false);
            }

            int remainS = mSelfMineCharData.mExploitEndTS - XSGameUtil.sGetNowTimestamp();

            // Clamps to 0 so an end time already past is treated as finished rather than as a
            // negative time.
            if (remainS < 0) { remainS = 0; }

            // Collects only when no other request is in progress. Otherwise the else branch shows
            // 0 and the check repeats next frame. Zeroing mExploitEndTS first makes Update stop
            // calling here, so the money request is sent once.
            if (remainS <= 0 && !mConnectPanel.IsConnecting())
            {
                mSelfMineCharData.mExploitEndTS = 0;
                mSelfMineCharData.mMineLevel = 0;

                mLabel_SelfExploit_RemainTime.text = string.Empty;

                mButton_OpenExploitSubPanel.KSetIsEnable(true);

				mConnectPanel.ConnectWithoutAnim(NetAction.GET_EXPLOIT_MONEY, null, NCDCallback_GET_EXPLOIT_MONEY);
            }
            else
            {
                string timeStr = KUtil.sParseTimeSeconds(remainS, KUtil.PaseTSFormat.Colon);
                mLabel_SelfExploit_RemainTime.text = KMulLanguage.sGetText("S_K_REST_TIME", new String[] { timeStr });
            }
        }
    }



    /// <summary>
    /// Clears the player's own mine again and refreshes the character data and counter caches from
    /// the earnings response.
    /// </summary>
    void NCDCallback_GET_EXPLOIT_MONEY(JsonData jsonData)
    {
        mSelfMineCharData.mExploitEndTS = 0;
        mSelfMineCharData.mMineLevel = 0;
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        ValvaVio_Caches.sCounterCache.InitByJson(jsonData);
    }
    #endregion

    #region inner_Class
    /// <summary>
    /// Mine state of one character as sent by the server. The level runs 0 to 4 and indexes the
    /// ratio and name arrays. An mExploitEndTS of 0 means no exploit is running.
    /// </summary>
    public class KMineCharData
    {
        public long mChar_uid;
        public int mMineLevel;
        public int mExploitEndTS;
        public int mCharLevel;
        public int mRobbedTime;

        public string name = "no";

        public int mDefaultHeroID;

        public int[] heroArr;

        public long seed;
    }

    #endregion


  
}
