/*
 * Mine area panel. OpenPanel and the refresh button request the area data. The response hides
 * every map slot, fills slots in order with other players' mine data, and parses this character's
 * mine, remaining counts and prices. After that, Update refreshes this character's exploit
 * countdown and defence effect each frame. When the countdown reaches zero, the award is requested
 * automatically. The rob and exploit sub-panels get a reference back to this panel, read
 * mNowMineAreaCharData and the cost fields, and are closed with it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class KNewMineAreaPanel : MonoBehaviour, KSubPanelBase
{
    /// <summary>
    /// Default VIP rob price, used until a response carries vip_rob_gold.
    /// </summary>
    private const int VIP_ROB_COST_GOLD = 10;

    #region Unity_Comp
    public UIButton mButton_Close;
    public UIButton mButton_RefreshMineArea;
    public UIButton mButton_OpenExploitSubPanel;
    public UILabel mLabel_SelfExploitData;
    public UILabel mLabel_SelfExploit_RemainTime;

    public KnewMineAreaRobPanel robPanel;
    public KNewMineAreaExploitPanel exploitPanel;

    // set by KMainSceneManager from the map prefab
    public GameObject mMineAreaComps;
    /// <summary>
    /// The map slot that shows this character's own mine; UpdateSelfExploitComp and
    /// NCDCallback_GetAward re-init it.
    /// </summary>
    public KNewMineAreaCharData mSelfMineAreaCharData;
    public GameObject mOBJ_MineArea;
    public UISprite defenceEffectInMap;
    #endregion

    /// <summary>
    /// The mine a sub-panel currently works on; opening the exploit sub-panel sets it to this
    /// character's own mine.
    /// </summary>
    [HideInInspector]
    public KMineCharData mNowMineAreaCharData;
    [HideInInspector]
    public KMineCharData mSelfMineCharData;
    private List<KNewMineAreaCharData> mListMineAreaCharData;

    [HideInInspector]
    public int mSelf_Remain_Exploit_Time;
    [HideInInspector]
    public int mSelf_Remain_Rob_Time;
    [HideInInspector]
    public int mSelf_Remain_Vip_Rob_Time;
    [HideInInspector]
    public int mSelf_RefreshMineTime;
    /// <summary>
    /// Server timestamp at which this character's defence buff ends; 0 when the response has none,
    /// which hides the effect.
    /// </summary>
    [HideInInspector]
    public int mSelf_BuffEndTS;
    [HideInInspector]
    public int vipBuyNeedGold = VIP_ROB_COST_GOLD;
    [HideInInspector]
    public int addBuffNeedGold;

    private CommCallback mCloseCallback;

    #region inner_Class
    /// <summary>
    /// One player's mine state as parsed from the server. name defaults to "no" and mainHeroID to
    /// -1 when the keys are absent, and the hero arrays stay null when hero_arr is absent.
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
        public int mainHeroID = -1;

        public int[] heroArr;
        public int[] heroLevelArr;
        public int[] heroGradeArr;

        public long seed;
    }
    #endregion

    #region Static_Func
    public static KMineCharData sCreateKMineCharDataByJson(JsonData json)
    {
        // char_uid, char_level, exploit_end_ts, mine_level and robbed_time are read
        // unconditionally; the remaining keys are optional.
        KMineCharData data = new KMineCharData();
        data.mChar_uid = json["char_uid"].toLong();
        data.mCharLevel = json["char_level"].toInt();
        data.mExploitEndTS = json["exploit_end_ts"].toInt();
        data.mMineLevel = json["mine_level"].toInt();
        data.mRobbedTime = json["robbed_time"].toInt();
        if (json.Contains("char_name")) { data.name = json["char_name"].toString(); }
        if (json.Contains("default_hero_id")) { data.mDefaultHeroID = json["default_hero_id"].toInt(); }
        if (json.Contains("main_hero_id")) { data.mainHeroID = json["main_hero_id"].toInt(); }
        if (json.Contains("seed")) { data.seed = json["seed"].toLong(); }
        if (json.Contains("hero_arr"))
        {
            data.heroArr = sReadIntArr(json["hero_arr"]);
            // A missing level or grade array becomes a zero-filled array as long as heroArr, so
            // the three arrays can be indexed together.
            data.heroLevelArr = json.Contains("hero_level_arr") ? sReadIntArr(json["hero_level_arr"]) : new int[data.heroArr.Length];
            data.heroGradeArr = json.Contains("hero_grade_arr") ? sReadIntArr(json["hero_grade_arr"]) : new int[data.heroArr.Length];
        }
        return data;
    }

    static int[] sReadIntArr(JsonData json)
    {
        int[] arr = new int[json.Count];
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = json[i].toInt();
        }
        return arr;
    }

    public static string sGetMineName(int mineLevel)
    {
        string[] tags = new string[] { "S_MINE_TIN", "S_MINE_IRON", "S_MINE_COPPER", "S_MINE_SILVER", "S_MINE_GOLD" };
        // Levels 0 to 4 map to tin, iron, copper, silver and gold; any other level gives an empty
        // name.
        if (mineLevel < 0 || mineLevel >= tags.Length) { return string.Empty; }
        return KMulLanguage.sGetText(tags[mineLevel]);
    }

    /// <summary>
    /// 开采结束后获得的银两数: 矿山等级比例 x 角色等级
    /// </summary>
    public static int sGetExploitEndMoney(int mineLevel, int charLevel)
    {
        JsonData sv = KGameData.sJsObjData_GameStaticValues;
        // Level 0 always has ratio 1, and levels 1 to 4 come from static config.
        int[] ratioArr = new int[5] { 1, sv["MINE_IRON_RATIO"].toInt(), sv["MINE_COPPER_RATIO"].toInt(), sv["MINE_SILVER_RATIO"].toInt(), sv["MINE_GOLD_RATIO"].toInt() };
        // mineLevel is clamped to 0..4 before the lookup. With charLevel 9, MINE_HARVEST_RATIO 100
        // and a silver mine whose ratio is 4, money = 10 * 100 * 4 = 4000 before the activity
        // ratio is applied.
        int money = (charLevel + 1) * sv["MINE_HARVEST_RATIO"].toInt() * ratioArr[Mathf.Clamp(mineLevel, 0, 4)];
        return ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.MineAreaGetMoneyRatio, money);
    }
    #endregion

    #region Unity_Func
    void Awake()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_RefreshMineArea.gameObject).onClick = BtnCallback_RefreshMineArea;
        UIEventListener.Get(mButton_OpenExploitSubPanel.gameObject).onClick = BtnCallback_OpenExploitSubPanel;
    }

    void Update()
    {
        // Nothing runs until the first area response has set this character's mine data.
        if (mSelfMineCharData == null) { return; }

        UpdateSelfExploitRemainTimeLabel();
        UpdateDefenceEffect();
    }
    #endregion

    #region Public_Func
    public void OpenPanel(CommCallback closeCallback)
    {
        mCloseCallback = closeCallback;
        // The back-references are set before the request, so the sub-panels can reach this panel
        // by the time the response opens the map.
        robPanel.newMineAreaPanel = this;
        exploitPanel.newMineAreaPanel = this;
        KCoreManager.sGetConnectPanel().Connect(NetAction.Get_NewMineAreaData, null, NCDCallback_GetNewMineAreaData);
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    /// <summary>
    /// 掠夺成功可得的银两
    /// </summary>
    public string GetRobAwardString(int mineLevel, int target_charLevel)
    {
        int MINE_ROB_LOSE = KGameData.sJsObjData_GameStaticValues["MINE_ROB_LOSE"].toInt();
        // Integer percentage of the target's harvest, e.g. 4000 * 20 / 100 = 800 when
        // MINE_ROB_LOSE is 20.
        int money = sGetExploitEndMoney(mineLevel, target_charLevel) * MINE_ROB_LOSE / 100;
        return money + KGameDefine.MONEY_NAME;
    }

    public void UpdateSelfExploitComp()
    {
        // Three lines: exploits left, robs left, and VIP robs left (indented and coloured).
        mLabel_SelfExploitData.text = mSelf_Remain_Exploit_Time + "\n" + mSelf_Remain_Rob_Time + "\n      " + KGameDefine.LABEL_COLOR_YELLOW + mSelf_Remain_Vip_Rob_Time;

        mSelfMineAreaCharData.Init(mSelfMineCharData, this);
        UpdateSelfExploitRemainTimeLabel();
        UpdateDefenceEffect();
    }
    #endregion

    #region Btn_Callback
    void BtnCallback_Close(GameObject obj)
    {
        // The sub-panels and map parts close first, and the caller's close callback runs last.
        robPanel.Close();
        exploitPanel.Close();
        gameObject.SetActive(false);
        if (mMineAreaComps != null)
        {
            mMineAreaComps.SetActive(false);
        }
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
    }

    void BtnCallback_RefreshMineArea(GameObject obj)
    {
        KCoreManager.sGetConnectPanel().Connect(NetAction.Get_NewMineAreaData, null, NCDCallback_GetNewMineAreaData);
    }

    void BtnCallback_OpenExploitSubPanel(GameObject obj)
    {
        mNowMineAreaCharData = mSelfMineCharData;
        exploitPanel.OpenPanel();
    }
    #endregion

    #region Net_Callback
    void NCDCallback_GetNewMineAreaData(JsonData jsonData)
    {
        gameObject.SetActive(true);
        mButton_RefreshMineArea.KSetButtonLabel(KMulLanguage.sGetText("S_REFRESH"));

        mMineAreaComps.SetActive(true);
        robPanel.Close();
        exploitPanel.Close();

        if (mListMineAreaCharData == null)
        {
            // Collects the map slots once, inactive ones included, and reuses the list on later
            // refreshes.
            mListMineAreaCharData = new List<KNewMineAreaCharData>(mOBJ_MineArea.GetComponentsInChildren<KNewMineAreaCharData>(true));
        }
        for (int i = 0; i < mListMineAreaCharData.Count; i++)
        {
            mListMineAreaCharData[i].Close();
        }

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        if (jsonData.Contains("area_other_mchar_data"))
        {
            JsonData allMCharData = jsonData["area_other_mchar_data"];
            // Fills slots in order up to whichever of the data list and the slot list is shorter.
            // Slots past the data stay closed, and data past the last slot is dropped.
            for (int i = 0; i < allMCharData.Count && i < mListMineAreaCharData.Count; i++)
            {
                mListMineAreaCharData[i].Init(sCreateKMineCharDataByJson(allMCharData[i]), this);
            }
        }

        mSelfMineCharData = sCreateKMineCharDataByJson(jsonData["self_mchar_data"]);
        // A missing buff_end_ts reads as 0, which UpdateDefenceEffect treats as no buff.
        mSelf_BuffEndTS = jsonData["self_mchar_data"].Contains("buff_end_ts") ? jsonData["self_mchar_data"]["buff_end_ts"].toInt() : 0;

        mSelf_Remain_Rob_Time = jsonData["self_remain_rob_time"].toInt();
        mSelf_Remain_Vip_Rob_Time = jsonData["self_vip_rob_time"].toInt();
        mSelf_Remain_Exploit_Time = jsonData["self_exploit_time"].toInt();
        mSelf_RefreshMineTime = jsonData["refresh_mine_time"].toInt();
        if (jsonData.Contains("vip_rob_gold")) { vipBuyNeedGold = jsonData["vip_rob_gold"].toInt(); }
        if (jsonData.Contains("add_buff_gold")) { addBuffNeedGold = jsonData["add_buff_gold"].toInt(); }
        UpdateSelfExploitComp();

        KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickMineArea);
    }

    void NCDCallback_GetAward(JsonData jsonData)
    {
        // Resets the local mine to idle, with no end time and level 0, before the slot is redrawn.
        mSelfMineCharData.mExploitEndTS = 0;
        mSelfMineCharData.mMineLevel = 0;
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        if (jsonData.Contains("award"))
        {
            KAwardShowUnit.sShowAwardUnit(jsonData["award"].toString());
        }
        mSelfMineAreaCharData.Init(mSelfMineCharData, this);
    }
    #endregion

    void UpdateSelfExploitRemainTimeLabel()
    {
        // With no exploit running, the button is enabled only while exploits remain. It is toggled
        // only when its state differs, so this per-frame check does not call KSetIsEnable every
        // frame.
        if (mSelfMineCharData.mExploitEndTS == 0)
        {
            mLabel_SelfExploit_RemainTime.text = string.Empty;
            bool canExploit = mSelf_Remain_Exploit_Time > 0;
            if (mButton_OpenExploitSubPanel.isEnabled != canExploit)
            {
                mButton_OpenExploitSubPanel.KSetIsEnable(canExploit);
            }
            return;
        }

        if (mButton_OpenExploitSubPanel.isEnabled)
        {
            mButton_OpenExploitSubPanel.KSetIsEnable(false);
        }

        int remainS = mSelfMineCharData.mExploitEndTS - XSGameUtil.sGetNowTimestamp();
        if (remainS <= 0)
        {
            // When a request is already in flight, nothing changes and the check runs again next
            // frame. Otherwise mExploitEndTS is cleared first, so later frames take the idle
            // branch and the award request is sent only once.
            if (!KCoreManager.sGetConnectPanel().IsConnecting())
            {
                mSelfMineCharData.mExploitEndTS = 0;
                mLabel_SelfExploit_RemainTime.text = string.Empty;
                KCoreManager.sGetConnectPanel().ConnectWithoutAnim(NetAction.NewMineArea_GetAward, null, NCDCallback_GetAward);
            }
        }
        else
        {
            string timeStr = KUtil.sParseTimeSeconds(remainS, KUtil.PaseTSFormat.Colon);
            mLabel_SelfExploit_RemainTime.text = KMulLanguage.sGetText("S_K_REST_TIME", new string[] { timeStr });
        }
    }

    void UpdateDefenceEffect()
    {
        if (defenceEffectInMap == null) { return; }
        // Shows the effect only while the buff end time is still in the future.
        bool show = mSelf_BuffEndTS > XSGameUtil.sGetNowTimestamp();
        if (defenceEffectInMap.gameObject.activeSelf != show)
        {
            defenceEffectInMap.gameObject.SetActive(show);
        }
    }
}
