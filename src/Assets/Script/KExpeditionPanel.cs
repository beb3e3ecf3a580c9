/*
 * Runs the expedition screen, a track of ten stages where each stage is followed by a reward
 * chest. OpenPanel checks the player level against a static limit and asks the server for the
 * expedition state. That reply, and the replies to the chest, shop and restart requests, all pass
 * through InitByJson, which copies only the keys present into the public fields and then redraws.
 * UpdatePanel reads nowLevel and chestTakedFlag to set the stage buttons, pick the chest sprites,
 * place the position arrow and show or hide the clouds. Stage and chest clicks read their index
 * from the clicked object's name, so the Stage_n and Treasure_n children must keep a single digit
 * at a fixed offset.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;
using System;
using System.Text;

/// <summary>
///  千里走单骑面板
/// </summary>
public class KExpeditionPanel : MonoBehaviour,KSubPanelBase{
	
    public ExchangeWindow exchangeWindow;
    /// <summary>
    /// Marker for the current position; UpdatePanel reparents it under a stage's or chest's
    /// ArrowPos child, and looks it up under Anchor/ArrowPos if it is left unset.
    /// </summary>
    public GameObject nowPosArrow;
    public KInventoryChestDetailPanel chestDetailPanel;
    public KExpeditionLevelPanel levelPanel;

    public UIButton closeButton;
    /// <summary>
    /// Root of the stage track, shown and hidden together with this panel; BaseCompsInit,
    /// UpdatePanel and UpdateClouds search its Anchor/StageArea children.
    /// </summary>
    public GameObject expeditionGroundComps;
    public UIButton rulePanelButton;
    public UIButton shopPanelButton;
    public UIButton restartPanelButton;
    public UILabel remainTimeLabel;
    public GameObject helpPanel;
    /// <summary>
    /// Reward preview popup, filled by BtnCallback_ChestClick and hidden by Update on any left
    /// mouse press.
    /// </summary>
    public GameObject chestDetailOBJ;

    /// <summary>
    /// Stage buttons and chests indexed 0 to 9, filled once by BaseCompsInit; they stay null until
    /// the first server reply is applied.
    /// </summary>
    private GameObject[] stageObjs;
    private GameObject[] chestObjs;


    /// <summary>
    /// getTodayRestartTime subtracts this from the daily allowance to give the remaining runs.
    /// </summary>
    [HideInInspector]
   public   int startTime;
   /// <summary>
   /// One flag per chest, set once that chest is taken, expanded from the server's take_flag
   /// integer; UpdatePanel and CheckRoundOver index it 0 to 9, so the first reply must carry
   /// take_flag.
   /// </summary>
   [HideInInspector]
   public   bool[] chestTakedFlag;
   [HideInInspector]
   public   JsonData enemyData;
   [HideInInspector]
   public   int skillLevel;
   [HideInInspector]
   public   string skillData;
   [HideInInspector]
   public string skillExpertData;
   [HideInInspector]
   public   int refreshSkillTime;
   [HideInInspector]
   public   int coin;
   [HideInInspector]
   public   int shopGoldRefreshTime;
   [HideInInspector]
   public   string attrData;

   [HideInInspector]
   public   int nowHeroPos;
   [HideInInspector]
   public   string setSkillStr;
   /// <summary>
   /// Stage reached, used in the range 0 to 10: stage i can be entered when nowLevel &gt;= i, and
   /// chest nowLevel-1 is the only one that can be opened.
   /// </summary>
   [HideInInspector]
   public   int nowLevel;
   [HideInInspector]
   public   bool[] shop_take_flag;
   [HideInInspector]
   public   JsonData attr_exchange_base_data;
   [HideInInspector]
   public   JsonData self_heros_data;
   /// <summary>
   /// Per-chest reward amounts indexed by chest number, read only by the preview popup; the second
   /// of the two is filled from the chest_coin_data key.
   /// </summary>
   [HideInInspector]
   public   JsonData get_money_data;
   [HideInInspector]
   public   JsonData get_coin_data;

    KConnectPanel mConnectPanel;
    /// <summary>
    /// Stored only after the level check in OpenPanel passes, and run whenever the panel closes.
    /// </summary>
    CommCallback mCloseCallback;

	void Awake () {
        // Only the close button is wired here; the stage, chest, restart, shop and rule handlers
        // are attached by BaseCompsInit once data has arrived.
        UIEventListener.Get(closeButton.gameObject).onClick = BtnCallback_Close;
    }

    /// <summary>
    ///  初始化并打开面板
    /// </summary>
    public void OpenPanel(CommCallback closeCallback)
    {
        if (mConnectPanel == null)
        {
            mConnectPanel = KCoreManager.sGetConnectPanel();
        }

        //检查是否达到开启等级
        int limitLevel=KGameData.sJsObjData_GameStaticValues["TOWER_LV_LIMIT"].toInt()-1;
        // The configured limit is lowered by one and compared strictly, and the message adds the
        // one back so it shows the configured value; with a limit of 20, limitLevel is 19 and a
        // level-18 character is refused.
        if (ValvaVio_Caches.sCharData.mLevel<limitLevel)
        {
            string info = KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", new string[] { limitLevel+1+"" });
            mConnectPanel.mSimpleMessageDialog.SimpleShow(info);
            return;
        }

        // The shop and level child windows are closed before the request; the panel itself only
        // becomes visible when NCDCallback_GET_EXPEDITION_DATA receives the reply.
        exchangeWindow.Close();
        levelPanel.Close();
        mCloseCallback = closeCallback;
        mConnectPanel.Connect(NetAction.GET_EXPEDITION_DATA, null, NCDCallback_GET_EXPEDITION_DATA);
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    void BtnCallback_Close(GameObject go)
    {
        // Hides both this panel and the separate ground object, then notifies the owner; go is not
        // read, so ClosePanel can pass null.
        gameObject.SetActive(false);
        expeditionGroundComps.SetActive(false);
        if (mCloseCallback != null)
        {
            mCloseCallback(); 
        }
    }

    /// <summary>
    ///  当前数据信息
    /// </summary>
    /// <param name="jsonData"></param>
    void NCDCallback_GET_EXPEDITION_DATA(JsonData jsonData)
    {
        //设置开启个面板,快捷方式
        gameObject.SetActive(true);
        // Both objects are made visible before InitByJson redraws them from the reply.
        expeditionGroundComps.SetActive(true);

        InitByJson(jsonData);

        // Moves the tutorial past the step that led to this panel, then tries to open the next
        // step with two hint lines.
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickPurgatory);
        string[] words = new string[] { "千里走单骑可以获得丰厚的奖励哟!", "具体细节请点击[ffff00]查看规则!" };
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ShowPurgatoryDetail, words, null);
    }

    /// <summary>
    ///  某一层的状态
    /// </summary>
    void BaseInit()
    {
        // Sets the look of all ten stage buttons against nowLevel, so it depends on stageObjs
        // already being filled.
        for (int i = 0; i < 10; i++)
        {
            UpdateStageStatus(i);
        }
    }

    /// <summary>
    ///  根据网络数据更新界面
    /// </summary>
    public void InitByJson(JsonData data)
    {
        // Each key is applied only when it is present, so partial replies from the chest, shop and
        // restart requests update just their own fields and keep the rest.
        string str_key = "start_time";
        if (data.Contains(str_key))
        {
            startTime = data[str_key].toInt();
        }
        str_key = "take_flag";
        if (data.Contains(str_key))
        {
            int tempInt = data[str_key].toInt();
            // The integer is expanded into one bool per chest by KDataUtil.sDecodeIntData.
            chestTakedFlag = KDataUtil.sDecodeIntData(tempInt);
        }
        str_key = "shop_take_flag";
        if (data.Contains(str_key))
        {
            int tempInt = data[str_key].toInt();
            shop_take_flag = KDataUtil.sDecodeIntData(tempInt);
        }
        str_key = "enemy_data";
        if (data.Contains(str_key))
        {
            enemyData = data[str_key];
        }
        str_key = "skill_level";
        if (data.Contains(str_key))
        {
            skillLevel = data[str_key].toInt();
        }
        str_key = "skill_data";
        if (data.Contains(str_key))
        {
            skillData = data[str_key].GetString();
        }
        str_key = "skill_expert_data";
        if (data.Contains(str_key))
        {
            skillExpertData = data[str_key].GetString();
        }
        str_key = "refresh_skill_time";
        if (data.Contains(str_key))
        {
            refreshSkillTime = data[str_key].toInt();
        }
        str_key = "coin";
        if (data.Contains(str_key))
        {
            coin = data[str_key].toInt();
        }
        str_key = "shop_gold_refresh_time";
        if (data.Contains(str_key))
        {
            shopGoldRefreshTime = data[str_key].toInt();
        }
        str_key = "attr_data";
        if (data.Contains(str_key))
        {
            attrData = data[str_key].GetString();
        }
        str_key = "now_hero_pos";
        if (data.Contains(str_key))
        {
            nowHeroPos = data[str_key].toInt();
        }
        str_key = "set_skill";
        if (data.Contains(str_key))
        {
            setSkillStr = data[str_key].GetString();
        }
        str_key = "now_level";
        if (data.Contains(str_key))
        {
            nowLevel = data[str_key].toInt();
        }
        str_key = "attr_exchange_base_data";
        if (data.Contains(str_key))
        {
            attr_exchange_base_data = data[str_key];
        }
        str_key = "self_heros_data";
        if (data.Contains(str_key))
        {
            self_heros_data = data[str_key];
        }
        str_key = "get_money_data";
        if (data.Contains(str_key))
        {
            get_money_data = data[str_key];
        }
        str_key = "chest_coin_data";
        if (data.Contains(str_key))
        {
            get_coin_data = data[str_key];
        }

        str_key = "slot_num";
        if (data.Contains(str_key))
        {
            // slot_num goes into the shared skill cache, not into a field of this panel.
            Summer_Cache.skillCache.slotNum =data[str_key].toInt();
        }
        // BaseCompsInit must come first because UpdatePanel indexes stageObjs and chestObjs.
        BaseCompsInit();
        UpdatePanel();
    }

    /// <summary>
    ///  加载通用子部件
    /// </summary>
    void BaseCompsInit()
    {
        // Child lookups and click wiring run only once; on later calls stageObjs is already set,
        // so nothing is rebound.
        if (stageObjs == null)
        {

            Transform stageParent = expeditionGroundComps.transform.FindChild("Anchor").FindChild("StageArea");
            stageObjs = new GameObject[10];
            chestObjs = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                // The names Stage_0..Stage_9 and Treasure_0..Treasure_9 are the ones the click
                // handlers parse to get the index.
                stageObjs[i] = stageParent.FindChild("Stage_" + i).gameObject;
                UIEventListener.Get(stageObjs[i]).onClick = BtnCallback_StageClick;
                chestObjs[i] = stageParent.FindChild("Treasure_" + i).gameObject;
                UIEventListener.Get(chestObjs[i]).onClick = BtnCallback_ChestClick;
            }
            // 固定按钮响应事件加载
            //重闯
            UIEventListener.Get(restartPanelButton.gameObject).onClick = BtnCallback_Restart;
            //商店
            UIEventListener.Get(shopPanelButton.gameObject).onClick = BtnCallback_Shop;
            //规则
            UIEventListener.Get(rulePanelButton.gameObject).onClick = BtnCallback_OpenHelpPanel;
        }
    }

    /// <summary>
    ///  更新面板
    /// </summary>
    void UpdatePanel()
    {
        BaseInit();
        // 更新文字面板
        remainTimeLabel.text = "今日剩余次数:" + getTodayRestartTime();
        // Chests 0-2 use the chest_0 sprites, 3-5 use chest_1 and 6-9 use chest_2, each switched
        // to its _opened variant once the chest is taken.
        for (int i = 0; i < chestObjs.Length; i++)
        {
            string normalSprite = "chest_0";
            string openedSprite = "chest_0_opened";
            if (i < 3)
            {
                normalSprite = "chest_0";
                openedSprite = "chest_0_opened";
            }
            else if (i < 6)
            {
                normalSprite = "chest_1";
                openedSprite = "chest_1_opened";
            }
            else
            {
                normalSprite = "chest_2";
                openedSprite = "chest_2_opened";
            }
            // The sprite to swap is a child named Sprite (32) inside each chest object.
            UISprite tempButton_chest = chestObjs[i].transform.FindChild("Sprite (32)").GetComponent<UISprite>();
            if (chestTakedFlag[i])
            {
                tempButton_chest.spriteName = openedSprite;
            }
            else
            {
                tempButton_chest.spriteName = normalSprite;
            }
        }

        // 更新移动箭头的部分

        if (nowPosArrow == null)
        {
            nowPosArrow = expeditionGroundComps.transform.FindChild("Anchor").FindChild("ArrowPos").gameObject;
        }
        nowPosArrow.gameObject.SetActive(true);

        string weiyi_ArrowPosName = "ArrowPos";
        // At nowLevel 0 the arrow sits on stage 0. Otherwise it points at chest nowLevel-1 until
        // that chest is taken, then at stage nowLevel, and it is hidden when nowLevel is 10. For
        // example, nowLevel 3 with chest 2 untaken points at Treasure_2, and once that chest is
        // taken it points at Stage_3.
        if (nowLevel == 0)
        {

            Transform parentObj = stageObjs[nowLevel].transform.FindChild(weiyi_ArrowPosName);
            nowPosArrow.transform.parent = parentObj;
         
        }
        else
        {
            //计算该层是否已经挑战完成
            if (!chestTakedFlag[nowLevel - 1])
            {
                Transform parentObj = chestObjs[nowLevel - 1].transform.FindChild(weiyi_ArrowPosName);
                nowPosArrow.transform.parent = parentObj;
            }
            else
            {
                if (nowLevel == 10)
                {
                    nowPosArrow.gameObject.SetActive(false);
                }
                else
                {
                    Transform parentObj = stageObjs[nowLevel].transform.FindChild(weiyi_ArrowPosName);
                    nowPosArrow.transform.parent = parentObj;

                }
            }

        }

        //清除当前所有的云并开启当前所有的云
        UpdateClouds();

        // Reset after reparenting, so the arrow lands on its new parent's origin at z -20.
        nowPosArrow.transform.localScale = Vector3.one;
        nowPosArrow.transform.localPosition = new Vector3(0, 0, -20);
        // 刷新面板
        gameObject.transform.FindChild("Offset").FindChild("Main").GetComponent<UIPanel>().Refresh();
    }

    /// <summary>
    /// Every cloud sprite is hidden first, then the named children for the current level are shown
    /// again; each level drops the clouds of the stages already reached. For example, nowLevel 5
    /// shows clouds 5, 6 and 6_1, while levels 8, 9 and any other value show none.
    /// </summary>
    void UpdateClouds()
    {

        Transform parentTransf = expeditionGroundComps.transform.FindChild("Anchor").FindChild("StageArea").FindChild("Clouds");
        UISprite[] sprites = parentTransf.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].gameObject.SetActive(false);
        }
        
        string[] nameStrs = null;
        switch (nowLevel)
        {
            case 0:
                //打开0-4,4_1-6,6_1
                nameStrs = new string[] { "0", "1", "2", "3", "4", "4_1", "5", "6", "6_1" };
                break;
            case 1:
                nameStrs = new string[] { "1", "2", "3", "4", "4_1", "5", "6", "6_1" };
                break;
            case 2:
                nameStrs = new string[] { "2", "3", "4", "4_1", "5", "6", "6_1" };
                break;
            case 3:
                nameStrs = new string[] { "3", "4", "4_1", "5", "6", "6_1" };
                break;
            case 4:
                nameStrs = new string[] { "4", "4_1", "5", "6", "6_1" };
                break;
            case 5:
                nameStrs = new string[] { "5", "6", "6_1" };
                break;
            case 6:
                nameStrs = new string[] { "6", "6_1" };
                break;
            case 7:
                nameStrs = new string[] { "6_1" };
                break;
            case 8:
                break;
            case 9:
                break;
        }
        if (nameStrs != null)
        {
            for (int i = 0; i < nameStrs.Length; i++)
            {
                parentTransf.FindChild(nameStrs[i]).gameObject.SetActive(true);
            }
        } 
    }

    /// <summary>
    ///  获取剩余次数
    /// </summary>
    int getTodayRestartTime(){
		// The allowance is QIANLI_FIGHT plus one when the VIP level reaches QIANLI_FIGHT_VIP; with
		// QIANLI_FIGHT 2, a qualifying VIP and startTime 1, this returns 2 + 1 - 1 = 2.
		int restTime=0;
		int qianli_fight=KGameData.sJsObjData_GameStaticValues["QIANLI_FIGHT"].toInt();
		int qianli_fight_vip=KGameData.sJsObjData_GameStaticValues["QIANLI_FIGHT_VIP"].toInt();
		int totalTimes=qianli_fight;
		if(ValvaVio_Caches.sKCharInfo.mVipLevel >= qianli_fight_vip){
			totalTimes+=1;
		}
		restTime=totalTimes-startTime;
		return restTime;
	}

    /// <summary>
    ///  更新某一层的色差情况
    /// </summary>
    /// <param name="level"></param>
    void UpdateStageStatus(int level)
    {
        // Stages up to and including nowLevel pass true to SetDisableStatus, and later stages pass
        // false.
        UISprite spriteButton = stageObjs[level].GetComponentInChildren<UISprite>();
        bool isWhiteShow = nowLevel >= level;
        spriteButton.SetDisableStatus(isWhiteShow);
    }

    /// <summary>
    ///  大层界面按钮响应事件
    /// </summary>
    void BtnCallback_StageClick(GameObject go)
    {
        string name = go.name;
        int stageRoundStart = 6;
        // Reads the single digit after "Stage_" (offset 6), so "Stage_4" gives 4.
        int roundNum = int.Parse(name.Substring(stageRoundStart, 1));
        // Clicks on stages beyond nowLevel are ignored. Any stage after the first also needs the
        // previous stage's chest taken before the level panel opens.
        if (nowLevel >= roundNum)
        {
            if (roundNum > 0 && !chestTakedFlag[roundNum - 1])
            {
                KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("请先领取过关宝箱！");
                return;
            }
            levelPanel.OpenPanel(roundNum);
        }
    }

    /// <summary>
    ///  宝箱按钮响应事件
    /// </summary>
    /// <param name="go"></param>
    void BtnCallback_ChestClick(GameObject go)
    {
        string name = go.name;
        int stageRoundStart =  9;
        // Reads the digit after "Treasure_" (offset 9), so "Treasure_7" gives 7.
        int roundNum = int.Parse(name.Substring(stageRoundStart, 1));
        // Only chest nowLevel-1, the one just earned, can be opened, and the request is sent only
        // while it is still untaken.
        if (nowLevel -1 == roundNum)
        {
            //开启宝箱
            if (!chestTakedFlag[roundNum])
            {
                JSONClass data = new JSONClass();
                data["chest_id"].AsInt = roundNum;
                // Kept for NCDCallback_OpenChest, which derives the reward display type from it.
                tmpChestID = roundNum;
                KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.EXPEDITION_OPEN_CHEST, data.ToJsonString(), NCDCallback_OpenChest);
            }
        }
        else if (roundNum <= nowLevel + 1 && !chestTakedFlag[roundNum])
        {
                //显示宝箱的信息
                chestDetailOBJ.gameObject.SetActive(true);

                // Any other untaken chest with an index up to nowLevel+1 shows a preview of its
                // rewards instead of being opened.
                Transform bgFrame = chestDetailOBJ.transform.FindChild("BGFrame");
                Transform coinImg = chestDetailOBJ.transform.FindChild("CoinImg");
                UILabel label_GetInfo = chestDetailOBJ.transform.FindChild("Word").GetComponent<UILabel>();
                int getCoin = get_coin_data[roundNum].toInt();
                // When a chest also gives coins, the label gets a third line, the frame grows from
                // 144 to 206 high and moves down 26, and the coin icon is shown.
                if (getCoin > 0)
                {
                    label_GetInfo.text = get_money_data[roundNum].toInt() + "\n\n 神秘奖励\n\n" + getCoin;
                    bgFrame.localPosition = new Vector3(0, -26, 0);
                    bgFrame.localScale = new Vector3(254, 206, 1);
                    coinImg.gameObject.SetActive(true);
                }
                else
                {
                    label_GetInfo.text = get_money_data[roundNum].toInt() + "\n\n 神秘奖励";
                    bgFrame.localPosition = new Vector3(0, 0, 0);
                    bgFrame.localScale = new Vector3(254, 144, 1);
                    coinImg.gameObject.SetActive(false);
                }
        }
    }

    void Update()
    {
        // While the preview is open, any left mouse press closes it.
        if (chestDetailOBJ.activeSelf)
        {
            // mouth down dissmiss
            if (Input.GetMouseButtonDown(0))
            {
                chestDetailOBJ.SetActive(false);
            }
        }
    }

    /// <summary>
    ///  关闭规则细节
    /// </summary>
    void BtnCallback_HelpPanelClose(GameObject go)
    {
        helpPanel.SetActive(false);
    }

    /// <summary>
    ///  商店相关
    /// </summary>
    void BtnCallback_Shop(GameObject go)
    {
        // Sets up the shared exchange window for this mode: the currency key, the title and the
        // enter, buy and refresh server actions. The three methods below are passed to it as
        // callbacks.
        ExchangeWindow.ExchangeData exchangeData = new ExchangeWindow.ExchangeData();
        exchangeData.currency_name = "expedition_coin";
        exchangeData.hasClose = true;
        exchangeData.market_name = "千里走单骑兑换店";
        exchangeData.enter_action = NetAction.EXPEDITION_GET_SHOP_DATA;
        exchangeData.buy_action = NetAction.EXPEDITION_SHOP_BUY;
        exchangeData.refresh_action = NetAction.EXPEDITION_SHOP_REFRESH;
        exchangeData.exchangeType = ExchangeWindow.ExchangeType.Expedition;

        exchangeWindow.InitWindow(
            KCoreManager.sGetConnectPanel(),
            exchangeData,
            AfterExchange,
            ShopCallback,
            GetShopRefreshCostGold,
            Local_Persist_Key.REFRESH_EXPEDITION_SHOP
            );

    }

    int GetShopRefreshCostGold()
    {
        // The refresh price grows linearly with the refreshes already used; with
        // QIANLI_MARKET_FLASH 20 and two refreshes done, the next one costs (2+1)*20 = 60.
        return (shopGoldRefreshTime + 1) * KGameData.sJsObjData_GameStaticValues["QIANLI_MARKET_FLASH"].toInt();
    }

    void AfterExchange(int new_currency)
    {
        // Flags the inventory cache for reload and keeps the new currency balance reported by the
        // shop.
        Summer_Cache.inventoryData.mReloadFlag = true;
        coin = new_currency;
    }

    /// <summary>
    ///  检测是否已经完成该界面挑战
    /// </summary>
    bool CheckRoundOver()
    {
        // Returns true only when all ten chests are taken.
        int totalRoundCount = 10;
        bool isOver =  true;
        for (int i = 0; i < 10; i++)
        {
            if (!chestTakedFlag[i])
            {
                isOver = false;
                break;
            }
        }
        return isOver;
    }

    /// <summary>
    ///  重闯相关
    /// </summary>
    void BtnCallback_Restart(GameObject go)
    {
        // A finished run, or no runs left, skips the confirmation; ForceRestart then either
        // restarts or explains why it cannot.
        if (CheckRoundOver() || getTodayRestartTime()<=0)
        {
            ForceRestart();
        }
        else
        {
            KCoreManager.sGetConnectPanel().messageDialog.Show("本次挑战尚未通关，是否确定重置?", ForceRestart, NONE);

        }
    }

    /// <summary>
    ///  真正执行重置
    /// </summary>
    void ForceRestart()
    {
        // With no runs left, a player already at the VIP threshold is told to come back tomorrow;
        // anyone else gets the VIP recharge prompt naming the required VIP level.
        if (getTodayRestartTime() <= 0)
        {
            //检查vip
            if (ValvaVio_Caches.sKCharInfo.mVipLevel >= KGameData.sJsObjData_GameStaticValues["QIANLI_FIGHT_VIP"].toInt())
            {
                //已经vip够了其次数够了
                KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("今日次数已用完哦，请明日再来！");
            }
            else
            {
                int lackVip = KGameData.sJsObjData_GameStaticValues["QIANLI_FIGHT_VIP"].toInt();
                KCoreManager.sGetConnectPanel().messageDialog.ShowLackVip(KGameDefine.LABEL_COLOR_GOLD+"VIP"+lackVip+"[-]才有多次的挑战机会，是否前往充值?");
            }
            return;
        }
        // The server's reply is handled by NCDCallback_Restart.
        KCoreManager.sGetConnectPanel().Connect(NetAction.EXPEDITION_RESTART, null, NCDCallback_Restart);
    }

    /// <summary>
    /// Empty action passed as the confirmation dialog's second callback.
    /// </summary>
    void NONE() { }
    void NCDCallback_Restart(JsonData data)
    {
        // The reply carries the state of the new run and is applied like any other expedition
        // data.
        InitByJson(data);
        UpdatePanel();
        KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("千里走单骑已重置！");
    }

    /// <summary>
    ///  开启规则面板
    /// </summary>
    void BtnCallback_OpenHelpPanel(GameObject go)
    {
        helpPanel.SetActive(true);
        // The help close button is wired on the first open only; initedHelpPanel keeps it from
        // being assigned again.
        if (!initedHelpPanel)
        {
            initedHelpPanel = true;
            UIEventListener.Get(helpPanel.transform.FindChild("Anchor").FindChild("offset").FindChild("Button_Close").gameObject)
                .onClick = BtnCallback_HelpPanelClose;
        }
    }

    private bool initedHelpPanel = false;

    /// <summary>
    ///  领取宝箱网络请求回调
    /// </summary>
    void NCDCallback_OpenChest(JsonData data)
    {
        // Shows the rewards from award_data with tmpChestID / 3 as the type: chests 0-2 give 0,
        // 3-5 give 1, 6-8 give 2 and chest 9 gives 3.
        string awardStr= data["award_data"].GetString();
        int vipType= tmpChestID / 3;
        chestDetailPanel.Open("获得奖励",awardStr, vipType, null, true,100);

        // The same reply updates the character data and this panel's state, and the pet and
        // inventory caches are flagged for reload.
        ValvaVio_Caches.sCharData.InitByJsonData(data);
        InitByJson(data);
        Summer_Cache.petCache.mReloadFlag = true;
        Summer_Cache.inventoryData.mReloadFlag = true;
    }

    int tmpChestID;

    /// <summary>
    /// Applies the shop's reply through InitByJson, so any expedition keys it carries update the
    /// fields and the panel is redrawn.
    /// </summary>
    public void ShopCallback(JsonData data)
    {
        InitByJson(data);
    }

    /// <summary>
    ///  角色战斗数据类,用以各种子数据注入
    /// </summary>
    public class KCharBattleData {
        /// <summary>
        ///  角色数据专用配置数据
        /// </summary>
        public List<InventoryBase> charInvtoryData;
        public string skillData;
        public string nickName;
        public int userLevel;
    
    }
}
