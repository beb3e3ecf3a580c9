/*
 * Shows the daily quest panel: a list of quests with progress and a point bar, plus four reward
 * chests that unlock at rising point totals. OpenPanel checks the player's level, then requests
 * the quest data from the server, and NCDCallback_GET_DAILY_QUEST_DATA fills in the chest
 * thresholds, points, claimed flags and quest rows. Clicking a chest or its take button selects a
 * chest index in mTakeAwardIdx. TakeAward then sends that index, and NCDCallback_TakeAward reads
 * the new claimed flags and refreshes the buttons. A quest row's button closes the panel and opens
 * the game module that quest counts, if the player's level allows it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Sub-panel component, so the main scene opens it through OpenPanel and closes it through
/// ClosePanel. Chest order is fixed everywhere: index 0 small, 1 medium, 2 big, 3 large. That index
/// is used for mTakedFlag, awardJsonData and the "type" sent when claiming.
/// </summary>
public class KDailyPanel : MonoBehaviour,KSubPanelBase {
    public UILabel mLabel_Point;
    public UIButton mButton_TakeAward_Small;
    public UIButton mButton_TakeAward_Medium;
    public UIButton mButton_TakeAward_Big;
    public UIButton mButton_TakeAward_Large;

    /// <summary>
    /// The integer values are matched against each quest's "quest_type_int" from the server. They
    /// also build the name text key S_DAILY_QUEST_NAME_n, and are stored as a quest button's object
    /// name so BtnCallback_Enter can parse them back.
    /// </summary>
    public enum QuestType {
        StageBattle = 0,                //普通关卡
        ArenaBattle = 1,                //竞技场
        MineExploit = 2,                //开采矿场
        RobMine = 3,                    //掠夺矿场
        StartTraning = 4,               //进入闭关
        RobTraningRoom = 5,             //掠夺闭关室
        PurgatoryChallengeEnd = 6,      //爬塔数
        EquipUp = 7,                    //强化一次装备
        RefreshBlackMarket = 8,         //刷新黑市
        Combine = 9,                    //合成全阶（1）
        Translate = 10,//转换次数 
        FeedPet = 11,//几次宠物培养 
        EliteStage = 12,//精英关卡 
        DailyHeroTake = 13,//英魂领取次数
        RobAoYiClip = 14,//抢夺奥义秘卷次数
        LIMIT_STAGE = 15,//英雄试炼
        COUNTRY_BATTLE = 16, //国战
    }
    public GameObject mSmallChest;
    public GameObject mMediumChest;
    public GameObject mBigChest;
    public GameObject mLargeChest;
    public UISprite mSprPointBar;
    public KInventoryChestDetailPanel mChestDetailPanel;
    public UIButton mButton_Close;
    public UIDraggablePanel mDragPanel;
    public UIGrid mGrid;
    public KConnectPanel mConnectPanel;
    
    /// <summary>
    /// Award description array from the server, indexed by chest (0 small to 3 large). Its entries
    /// are shown in the detail panel and again after a successful claim.
    /// </summary>
    JsonData awardJsonData;

    public KMainSceneManager mMainSceneManager;

    /// <summary>
    /// Point thresholds for each chest, read from the server each time the panel data loads. A
    /// chest is claimable when mPoint reaches its threshold and its claimed flag is false.
    /// </summary>
    int mSmallChestPoint;
    int mMediumChestPoint;
    int mBigChestPoint;
    int mLargeChestPoint;
    int mPoint;
    /// <summary>
    /// Claimed flag per chest, decoded from the server's integer "take_flag". Indexes 0 to 3 are
    /// read directly, so the decoded array must hold at least four entries.
    /// </summary>
    bool[] mTakedFlag;
    public GameObject mQuestUnitBase;
    CommCallback mCloseCallback;
    JsonData mQuestData;
    /// <summary>
    /// Chest index shared by the click handlers, GNID_TakeAward and NCDCallback_TakeAward. It must
    /// still hold the requested chest when the response arrives, because the award popup reads
    /// awardJsonData at this index.
    /// </summary>
    int mTakeAwardIdx;
    /// <summary>
    /// Quest row objects, cloned once on the first data load and reused on later opens. Their
    /// GameObject names are overwritten with a priority number so the list can be sorted.
    /// </summary>
    List<GameObject> mListQustObjs = new List<GameObject>();
    /// <summary>
    /// Wires every click handler once. Both the chest objects and their separate take buttons are
    /// clickable and lead to the same chest handlers.
    /// </summary>
    void Awake() {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mSmallChest).onClick = BtnCallback_SmallChest;
        UIEventListener.Get(mMediumChest).onClick = BtnCallback_MediumChest;
        UIEventListener.Get(mBigChest).onClick = BtnCallback_BigChest;
        UIEventListener.Get(mLargeChest).onClick = BtnCallback_LargeChest;
        UIEventListener.Get(mButton_TakeAward_Small.gameObject).onClick = BtnCallback_TakeAward_Small;
        UIEventListener.Get(mButton_TakeAward_Medium.gameObject).onClick = BtnCallback_TakeAward_Medium;
        UIEventListener.Get(mButton_TakeAward_Big.gameObject).onClick = BtnCallback_TakeAward_Big;
        UIEventListener.Get(mButton_TakeAward_Large.gameObject).onClick = BtnCallback_TakeAward_Large;
    }
    /// <summary>
    /// The take buttons check only the point threshold here. The chest handler they call also
    /// checks the claimed flag, and if the chest is already claimed it opens the detail panel
    /// instead of claiming.
    /// </summary>
    private void BtnCallback_TakeAward_Small(GameObject go) {
        if (mPoint >= mSmallChestPoint) {
            mTakeAwardIdx = 0;
            BtnCallback_SmallChest(null);
        }
    }
    private void BtnCallback_TakeAward_Medium(GameObject go) {
        if (mPoint >= mMediumChestPoint) {
            mTakeAwardIdx = 1;
            BtnCallback_MediumChest(null);
        }
    }
    private void BtnCallback_TakeAward_Big(GameObject go) {
        if (mPoint >= mBigChestPoint) {
            mTakeAwardIdx = 2;
            BtnCallback_BigChest(null);
        }
    }
    private void BtnCallback_TakeAward_Large(GameObject go) {
        if (mPoint >= mLargeChestPoint) {
            mTakeAwardIdx = 3;
            BtnCallback_LargeChest(null);
        }
    }
    string mTmpKey=string.Empty;
    /// <summary>
    /// Shared pattern for all four chest handlers: look up the gift icon by a fixed gift key and
    /// select this chest's index. If the chest is claimable, the claim request goes out at once
    /// with no detail panel. Otherwise the detail panel opens with canTake false, so it shows only
    /// the contents.
    /// </summary>
    private void BtnCallback_SmallChest(GameObject go) {
        string key = "DAY_30_GIFT";
        mTmpKey = key;
        string content = awardJsonData[0].toString();
        int sprId = KGameData.sJsObjData_CustomGiftData[key]["icon_id"].toInt();
        mTakeAwardIdx = 0;

        // Example: mPoint 40, threshold 30, flag false gives a direct claim. The same points with
        // the flag set give the detail panel instead.
        bool canTake = mPoint >= mSmallChestPoint && !mTakedFlag[0];
        if (canTake) {
            TakeAward();
        } else {
            mChestDetailPanel.Open(content, sprId,TakeAward,canTake);
        }
    }
    private void BtnCallback_MediumChest(GameObject go) {
        string key = "DAY_60_GIFT";
        mTmpKey = key;
        string content = awardJsonData[1].toString();
        int sprId = KGameData.sJsObjData_CustomGiftData[key]["icon_id"].toInt();
        mTakeAwardIdx = 1;

        bool canTake = mPoint >= mMediumChestPoint && !mTakedFlag[1];
        if (canTake) {
            TakeAward();
        } else {
            mChestDetailPanel.Open(content, sprId,TakeAward,canTake);
        }
    }
    private void BtnCallback_BigChest(GameObject go) {
        string key = "DAY_100_GIFT";
        mTmpKey = key;
        string content = awardJsonData[2].toString();
        int sprId = KGameData.sJsObjData_CustomGiftData[key]["icon_id"].toInt();
        mTakeAwardIdx = 2;

        bool canTake = mPoint >= mBigChestPoint && !mTakedFlag[2];
        if (canTake) {
            TakeAward();
        } else {
            mChestDetailPanel.Open(content, sprId,TakeAward, mPoint >= mBigChestPoint && !mTakedFlag[2]);
        }
    }
    private void BtnCallback_LargeChest(GameObject go) {
        string key = "DAY_150_GIFT";
        mTmpKey = key;
        string content = awardJsonData[3].toString();
        int sprId = KGameData.sJsObjData_CustomGiftData[key]["icon_id"].toInt();
        mTakeAwardIdx = 3;


        bool canTake = mPoint >= mLargeChestPoint && !mTakedFlag[3];
        if (canTake) {
            TakeAward();
        } else {
            mChestDetailPanel.Open(content, sprId,TakeAward, mPoint >= mLargeChestPoint && !mTakedFlag[3]);
        }
    }
    /// <summary>
    /// Sends the claim for whichever chest mTakeAwardIdx currently points at. It is also passed to
    /// the detail panel as its take callback, so both routes go through the same request.
    /// </summary>
    public void TakeAward() {
        Debug.Log("take award");
        mConnectPanel.Connect(NetAction.TAKE_DAILY_QUEST_AWARD, GNID_TakeAward, NCDCallback_TakeAward);
    }
    /// <summary>
    /// Builds the request body, a JSON object whose "type" is the chest index, for example
    /// {"type":2} for the big chest.
    /// </summary>
    string GNID_TakeAward() {
        SimpleJSON.JSONClass wSender = new SimpleJSON.JSONClass();
        wSender["type"].AsInt = mTakeAwardIdx;
        return wSender.ToJsonString();
    }
    /// <summary>
    /// Handles a successful claim. It closes the detail panel and takes the claimed flags from the
    /// response instead of setting one locally, so the buttons always follow the server's state.
    /// </summary>
    void NCDCallback_TakeAward(JsonData jsonData) {
        mChestDetailPanel.Close();
        // Must run before UpdateTakeButton, which reads mTakedFlag to choose each button's state.
        mTakedFlag = KDataUtil.sDecodeIntData(jsonData["take_flag"].toInt());
        UpdateTakeButton();
        ValvaVio_Caches.sKCharInfo.InitByJsonData(jsonData);
        // Shows the contents of the chest that was just claimed, using the index saved when the
        // request was made.
        KAwardShowUnit.sShowAwardUnit(awardJsonData[mTakeAwardIdx].toString());

        // The response may carry skill level-up messages under "contains"/"skill_update". They go
        // into the shared level-up frame, which is shown only if its message list is not empty.
        if (jsonData.Contains("contains")) {
            JsonData containsData = jsonData["contains"];
            if (containsData.Contains("skill_update")) {
                mConnectPanel.mLevelupFrame.addMessageList(containsData["skill_update"]);
                if (mConnectPanel.mLevelupFrame.messageList.Count > 0) {
                    mConnectPanel.mLevelupFrame.mDontFlash = true;
                    mConnectPanel.mLevelupFrame.SetFrame();
                }
            }
        }

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        // Marks the inventory cache for reload, since the claimed award changes it.
        Summer_Cache.inventoryData.mReloadFlag = true;
    }

    /// <summary>
    /// Resets the shared hint flag to false, then sets it back to true if any one chest is
    /// claimable. This keeps the main scene's hint in step with the four chests, and it is
    /// refreshed at the end. The four regions repeat the same logic for chest indexes 0 to 3.
    /// </summary>
    void UpdateTakeButton() {
        ValvaVio_Caches.sDialyQuestHintFlag = false;

        UILabel lable;
        #region small
        lable = mButton_TakeAward_Small.GetComponentInChildren<UILabel>();
        // The label starts as "take" on every refresh, so a chest that was earlier shown as
        // claimed or disabled is repainted correctly.
        lable.text = KMulLanguage.sGetText("S_BUTTON_TAKE");

        GameObject particle = mSmallChest.transform.FindChild("partical").gameObject;
        TweenPosition tPos = mSmallChest.GetComponentInChildren<TweenPosition>();
        // Disabled when the chest is claimed or the points are short. Only the claimed case
        // switches the label to the "taken" text, so a chest the player cannot reach yet still
        // reads "take" but cannot be pressed.
        if (mTakedFlag[0] || mPoint < mSmallChestPoint) {
            mButton_TakeAward_Small.KSetIsEnable(false);
            if (mTakedFlag[0]) {
                lable.text = KMulLanguage.sGetText("S_BUTTON_TAKED");
            }
            // Stops the particle effect and the bobbing tween. It then puts the tweened child back
            // at the local origin, so the chest does not stay frozen partway through its motion.
            particle.SetActive(false);
            tPos.enabled = false;
            tPos.gameObject.transform.localPosition = Vector3.zero;
        } else {
            // A claimable chest turns on the main scene hint, enables its button and restarts its
            // effect and tween.
            ValvaVio_Caches.sDialyQuestHintFlag = true;
            mButton_TakeAward_Small.KSetIsEnable(true);
            particle.SetActive(true);
            tPos.enabled = true;
            tPos.Play(true);
        }

        #endregion
        #region medium
        lable = mButton_TakeAward_Medium.GetComponentInChildren<UILabel>();
        lable.text = KMulLanguage.sGetText("S_BUTTON_TAKE");
        particle = mMediumChest.transform.FindChild("partical").gameObject;
        tPos = mMediumChest.GetComponentInChildren<TweenPosition>();
        if (mTakedFlag[1] || mPoint < mMediumChestPoint) {
            mButton_TakeAward_Medium.KSetIsEnable(false);
            if (mTakedFlag[1]) {
                lable.text = KMulLanguage.sGetText("S_BUTTON_TAKED");
            }
            particle.SetActive(false);
            tPos.enabled = false;
            tPos.gameObject.transform.localPosition = Vector3.zero;
        } else {
            ValvaVio_Caches.sDialyQuestHintFlag = true;
            mButton_TakeAward_Medium.KSetIsEnable(true);
            particle.SetActive(true);
            tPos.enabled = true;
            tPos.Play(true);
        }

        #endregion
        #region big
        particle = mBigChest.transform.FindChild("partical").gameObject;
        tPos = mBigChest.GetComponentInChildren<TweenPosition>();
        lable = mButton_TakeAward_Big.GetComponentInChildren<UILabel>();
        lable.text = KMulLanguage.sGetText("S_BUTTON_TAKE");
        if (mTakedFlag[2] || mPoint < mBigChestPoint) {
            mButton_TakeAward_Big.KSetIsEnable(false);
            if (mTakedFlag[2]) {
                lable.text = KMulLanguage.sGetText("S_BUTTON_TAKED");
            }
            particle.SetActive(false);
            tPos.enabled = false;
            tPos.gameObject.transform.localPosition = Vector3.zero;
        } else {
            ValvaVio_Caches.sDialyQuestHintFlag = true;
            mButton_TakeAward_Big.KSetIsEnable(true);
            particle.SetActive(true);
            tPos.enabled = true;
            tPos.Play(true);
        }

        #endregion
        #region large
        particle = mLargeChest.transform.FindChild("partical").gameObject;
        tPos = mLargeChest.GetComponentInChildren<TweenPosition>();
        lable = mButton_TakeAward_Large.GetComponentInChildren<UILabel>();
        lable.text = KMulLanguage.sGetText("S_BUTTON_TAKE");
        if (mTakedFlag[3] || mPoint < mLargeChestPoint) {
            mButton_TakeAward_Large.KSetIsEnable(false);
            if (mTakedFlag[3]) {
                lable.text = KMulLanguage.sGetText("S_BUTTON_TAKED");
            }
            particle.SetActive(false);
            tPos.enabled = false;
            tPos.gameObject.transform.localPosition = Vector3.zero;
        } else {
            ValvaVio_Caches.sDialyQuestHintFlag = true;
            mButton_TakeAward_Large.KSetIsEnable(true);
            particle.SetActive(true);
            tPos.enabled = true;
            tPos.Play(true);
        }
        #endregion
        // Pushes the recalculated hint flag to the main scene's module indicators.
        mMainSceneManager.UpdateModuleNumberHint();
    }
    /// <summary>
    /// The level check uses the configured opening level minus one, and the message adds the one
    /// back. Example: DAY_MISSION_OPEN 10 gives needLv 9, so a level 8 player sees "requires 10"
    /// and a level 9 player gets in. When blocked, no request is made and the close callback is not
    /// stored.
    /// </summary>
    public void OpenPanel(CommCallback closeCallback) {
        int needLv = KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt()-1;
        if (ValvaVio_Caches.sCharData.mLevel < needLv) {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", (needLv+1) + ""));
            return;
        } 

        mCloseCallback = closeCallback;
        // The quest row template stays hidden. It is switched on only briefly while cloning rows
        // in the data callback.
        mQuestUnitBase.SetActive(false);
        // The panel itself is activated only in the response callback, so it does not appear until
        // the quest data has arrived.
        mConnectPanel.Connect(NetAction.GET_DAILY_QUEST_DATA, null, NCDCallback_GET_DAILY_QUEST_DATA);
    }
    /// <summary>
    /// Builds the whole panel from the server data: chest thresholds and claimed flags, chest
    /// labels, the point text and bar, then the quest rows. The rows are filled, ranked by
    /// priority, sorted and stacked top to bottom.
    /// </summary>
    void NCDCallback_GET_DAILY_QUEST_DATA(JsonData data) {
        this.gameObject.SetActive(true);
        UILabel titleLabel = this.transform.FindChild("Anchor").FindChild("Title").GetComponentInChildren<UILabel>();
        titleLabel.text = "每日任务";
            
        awardJsonData = data["award_data_arr"];
        mSmallChestPoint = data["small_chest_point"].toInt();
        mMediumChestPoint = data["medium_chest_point"].toInt();
        mBigChestPoint = data["big_chest_point"].toInt();
        mLargeChestPoint = data["large_chest_point"].toInt();
        mPoint = data["point"].toInt();
        mTakedFlag = KDataUtil.sDecodeIntData(data["take_flag"].toInt());

        // Thresholds, points and flags are all assigned before this call, because UpdateTakeButton
        // compares them.
        UpdateTakeButton();

        mSmallChest.GetComponentInChildren<UILabel>().text = mSmallChestPoint + KMulLanguage.sGetText("S_SCORE_POINT");
        mMediumChest.GetComponentInChildren<UILabel>().text = mMediumChestPoint + KMulLanguage.sGetText("S_SCORE_POINT");
        mBigChest.GetComponentInChildren<UILabel>().text = mBigChestPoint + KMulLanguage.sGetText("S_SCORE_POINT");
        mLargeChest.GetComponentInChildren<UILabel>().text = mLargeChestPoint + KMulLanguage.sGetText("S_SCORE_POINT");
            
        int totalPointPer = data["point_max"].toInt();
        mLabel_Point.text = KMulLanguage.sGetText("S_CUR_SCORE_POINT") + mPoint + "/" + totalPointPer;

        // Scales the bar's x to a share of a 470-unit full width. The product and division are
        // integer arithmetic, so the result is truncated before it is stored. Example: point 60 of
        // point_max 150 gives 60*470/150 = 188.
        float wPercent = 0;
        int pointBarWidth = 470;
        {
            wPercent = mPoint * pointBarWidth / totalPointPer;
            mSprPointBar.transform.localScale = KUtil.sResetVectorX(mSprPointBar.transform.localScale, (int)wPercent);
        }
        mDragPanel.ResetPosition();
        mQuestData = data["quest_data"];

        // Rows are created only on the first load, one per quest in that first response. Later
        // loads reuse the same objects, so the number of rows stays at the first quest count.
        if (mListQustObjs.Count == 0) {
            mQuestUnitBase.SetActive(true);
            for (int i = 0; i < mQuestData.Count; i++) {
                GameObject wUnit = UnityEngine.Object.Instantiate(mQuestUnitBase) as GameObject;
                wUnit.transform.parent = mGrid.transform;
                wUnit.transform.localScale = Vector3.one;
                wUnit.transform.localPosition = Vector3.zero;
                mListQustObjs.Add(wUnit);
            }
            mQuestUnitBase.SetActive(false);
        } else {
            mQuestUnitBase.SetActive(false);
        }
        // For each row, the quest fills its name, progress and score labels. A priority number is
        // then stored as the row's object name so the sort below can rank it.
        for (int i = 0; i < mListQustObjs.Count; i++) {
            int priority = 0;
            if (i < mQuestData.Count) {
                JsonData wData = mQuestData[i];
                QuestType wQuestType = (QuestType)wData["quest_type_int"].toInt();

                string key = "S_DAILY_QUEST_NAME_" + (int)wQuestType;
                string text = KMulLanguage.sGetText(key);
                // These four quest types get fixed display text in place of the localized name
                // looked up above.
                if (wQuestType == QuestType.PurgatoryChallengeEnd) {
                    text = "千里走单骑";
                } else if (wQuestType == QuestType.Combine) {
                    text = "锻造升级";
                } else if (wQuestType == QuestType.LIMIT_STAGE) {
                    text = "英雄试炼";
                } else if (wQuestType == QuestType.COUNTRY_BATTLE) {
                    text = "国战";
                }
                int max = wData["max"].toInt();
                int givePoint = wData["give_point"].toInt();
                int now = wData["now"].toInt();
                int remain = wData["extra_remain"].toInt();

                UILabel wLabel = mListQustObjs[i].transform.FindChild("Label_Text").GetComponent<UILabel>();
                UILabel wScore = mListQustObjs[i].transform.FindChild("Label_Score").GetComponent<UILabel>();
                string begain = "(" + now + "/" + max + ")";
                string style = string.Empty;
                string attachPlus = string.Empty;
                // A finished quest turns its name yellow and replaces the "(now/max)" progress
                // with the finished text. The "[-]" closes the colour, and a "+" goes before its
                // point value.
                if (now >= max) {
                    style = KGameDefine.LABEL_COLOR_YELLOW;
                    begain = KMulLanguage.sGetText("S_FINISHED") + "[-]";
                    attachPlus = "+";
                }
                wLabel.text = style + text + " " + begain;
                wScore.text = " [00ffff]" + attachPlus + givePoint + KMulLanguage.sGetText("S_SCORE_POINT") + "[-]";
                UILabel attachLabel = mListQustObjs[i].transform.FindChild("Label_Detail").GetComponent<UILabel>();
                // extra_remain above zero shows a hint formatted with that remaining count.
                // Otherwise the detail line is cleared, because the row may have held text from an
                // earlier load.
                if (remain > 0) {
                    attachLabel.text = KMulLanguage.sGetText("S_DAILY_QUEST_HINT", remain + "");
                } else {
                    attachLabel.text = string.Empty;
                }

                UIButton wButton = mListQustObjs[i].transform.GetComponentInChildren<UIButton>();
                // The button carries the quest type as its name, for example "12" for EliteStage,
                // and BtnCallback_Enter parses that back.
                wButton.gameObject.name = (int)wQuestType + "";
                UIEventListener.Get(wButton.gameObject).onClick = BtnCallback_Enter;

                // Ranking, highest first. Unfinished quests score 500, or 1000 for DailyHeroTake.
                // Finished quests with extra remaining score 300, and other finished quests 100.
                // Locked quests score 50 minus their required level, so a quest locked at needLv
                // 19 (31) is placed above one locked at needLv 29 (21).
                int[] wLevel = CheckModuleAvailable(wQuestType);
                if (wLevel[0] == 0) {
                    priority = (50 - wLevel[1]);
                } else if (now < max) {
                    priority = 500;
                    if (wQuestType == QuestType.DailyHeroTake) {
                        priority = 1000;
                    }
                } else if (remain > 0) {
                    priority = 300;
                } else {
                    priority = 100;
                }
                mListQustObjs[i].name = priority + "";
            }
        }
        // Sorts in descending order by the number parsed from each row's name. This works only
        // while every row's name is an integer string, which the loop above sets.
        mListQustObjs.Sort((left, right) => {
            int leftPriority = int.Parse(left.name);
            int rightPriority = int.Parse(right.name);
            if (leftPriority < rightPriority) {
                return 1;
            }else if(leftPriority == rightPriority){
                return 0;
            }else {
                return -1;
            }
        });
        // Rows are stacked from the top, 100 units apart in sorted order: y = 0, -100, -200 and so
        // on.
        for (int i = 0;i < mListQustObjs.Count;i ++) {
            mListQustObjs[i].transform.localPosition = KUtil.sResetVectorY( mListQustObjs[i].transform.localPosition, -(i * 100));
            
        }
        mDragPanel.panel.Refresh();
        this.gameObject.GetComponent<UIPanel>().Refresh();
    }
    /// <summary>
    /// Returns {available, needLv}: available is 1 when the player's level is at least the
    /// configured level minus one. Example: STAGE_ELITE_LV 20 gives needLv 19, and level 19 counts
    /// as available. StageBattle and LIMIT_STAGE are always available with 0. A quest type value
    /// not handled by any case leaves {0, 0}, which ranks as locked with priority 50. Level keys
    /// must match those used in BtnCallback_Enter, or the ranking and the entry check will
    /// disagree.
    /// </summary>
    int[] CheckModuleAvailable(QuestType questType) {
        int[] wResult = new int[2];
        string key = "00";
        int needLv = 1000;
        switch (questType) {
            case QuestType.StageBattle: {
                    wResult[0] = 1;
                    wResult[1] = 0;
                    break;
                }
            case QuestType.EliteStage: {
                    key = "STAGE_ELITE_LV";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.ArenaBattle: {
                    key = "ARENA_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.Combine: {
                    key = "SYNTHESIS_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.EquipUp: {
                    key = "STRENGTHEN_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.FeedPet: {
                    key = "PET_LEVEL_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.MineExploit:
            case QuestType.RobMine: {
                    key = "MINE_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.PurgatoryChallengeEnd: {
                    key = "TOWER_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.DailyHeroTake: {
                    key = "REWARD_SOUL_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.RefreshBlackMarket: {
                    key = "BLACKMARKET_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.StartTraning:
            case QuestType.RobTraningRoom: {
                    key = "TRAINING_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.Translate: {
                    key = "CHANGE_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.RobAoYiClip: {
                    key = "TREASURE_USE_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                    wResult[1] = needLv;
                    break;
                }
            case QuestType.LIMIT_STAGE: {
                wResult[0] = 1;
                wResult[1] = 0;
                break;
            }
            case QuestType.COUNTRY_BATTLE: {
                key = "COUNTRY_OPEN_LEVEL";
                needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                wResult[0] = ValvaVio_Caches.sCharData.mLevel >= needLv ? 1 : 0;
                wResult[1] = needLv;
                break;
            }
        }
        return wResult;
    }

    /// <summary>
    /// Parses the quest type from the button name, then repeats the level check from
    /// CheckModuleAvailable. A locked module shows the required-level message and leaves the panel
    /// open. Otherwise the panel is closed first, which runs the close callback, and the matching
    /// module is opened. A type with no case does nothing.
    /// </summary>
    void BtnCallback_Enter(GameObject go) {
        QuestType wQuestType = (QuestType)int.Parse(go.name);
        string key = "00";
        int needLv = 1000;
        switch (wQuestType) {
            case QuestType.StageBattle: {
                    BtnCallback_Close(null);
                    mMainSceneManager.BtnCallback_ToBattle(null);
                    break;
                }
            case QuestType.EliteStage: {
                    key = "STAGE_ELITE_LV";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    MissionScript.EnterMission(MissionScript.StageMode.ELITE, MissionScript.Difficulty.NORMAL_STAGE);

                    break;
                }
            case QuestType.ArenaBattle: {
                    key = "ARENA_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.ARENA);
                    break;
                }
            case QuestType.Combine: {
                    key = "SYNTHESIS_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    // The forge panel opens with argument 1 for Combine here, and with 0 for
                    // EquipUp below.
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.FORGE, 1);
                    break;
                }
            case QuestType.EquipUp: {
                    key = "STRENGTHEN_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.FORGE, 0);
                    break;
                }
            case QuestType.FeedPet: {
                    key = "PET_LEVEL_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.PET);
                    break;
                }
            case QuestType.MineExploit:
            case QuestType.RobMine: {
                    key = "MINE_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.MINEAREA);
                    break;
                }
            case QuestType.PurgatoryChallengeEnd: {
                    key = "TOWER_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.Expedition);
                    break;
                }
            case QuestType.DailyHeroTake: {
                    key = "REWARD_SOUL_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.LOTTERY);
                         break;
                }
            case QuestType.RefreshBlackMarket: {
                    key = "BLACKMARKET_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.BLACK_MARKET);
                    break;
                }
            case QuestType.StartTraning:
            case QuestType.RobTraningRoom: {
                    key = "TRAINING_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.TRAINING_ROOM);
                    break;
                }
            case QuestType.Translate: {
                    key = "CHANGE_LV_LIMIT";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.TRANLSATE);
                    break;
                }
            case QuestType.RobAoYiClip: {
                    key = "TREASURE_USE_LEVEL";
                    needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                    if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                        mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                        return;
                    }
                    BtnCallback_Close(null);
                    mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.Rob_AoYi_Clip);
                    break;
                }
            // This case has no level check. It matches CheckModuleAvailable, which always marks
            // LIMIT_STAGE as available.
            case QuestType.LIMIT_STAGE: {
                needLv = 0;
                BtnCallback_Close(null);
                mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.AC_Battle);
                break;
            }
            case QuestType.COUNTRY_BATTLE: {
                key = "COUNTRY_OPEN_LEVEL";
                needLv = KGameData.sJsObjData_GameStaticValues[key].toInt() - 1;
                if (ValvaVio_Caches.sCharData.mLevel < needLv) {
                    mConnectPanel.mSimpleMessageDialog.SimpleShow(GetUnOpenModuleStr(needLv));
                    return;
                }
                BtnCallback_Close(null);
                mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.CountryBattle);
                break;
            }
        }
    }

    /// <summary>
    /// Callers pass the stored level minus one, so adding one back shows the configured opening
    /// level.
    /// </summary>
    public static string GetUnOpenModuleStr(int needLevel) {
        return KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", (needLevel+1) + "");
    }

    public void ClosePanel() {
        BtnCallback_Close(null);
    }

    /// <summary>
    /// Hides the panel and then runs the close callback saved in OpenPanel. If the panel was never
    /// opened, the callback is null and is skipped.
    /// </summary>
    private void BtnCallback_Close(GameObject go) {
        this.gameObject.SetActive(false);
        if (mCloseCallback != null) {
            mCloseCallback.Invoke();
        }
    }
}
