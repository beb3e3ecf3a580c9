/*
 * Shows the details of another player's or an NPC's mine and lets the local player start a rob
 * battle against it. Open destroys the star objects from the previous opening, fills five hero
 * slots from the owner's formation and unlock level, and builds the info text and the rob button
 * state. Callback_Rob refuses robbing oneself, then uses a free rob if one remains. Otherwise it
 * offers a gold-paid VIP rob through a confirm dialog, or reports that none are left. Both rob
 * paths start the battle with BattleResultCreater, which adds the winnings from the server's JSON
 * to the result menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class KnewMineAreaRobPanel : MonoBehaviour
{
    //Gameobject----------------------------------------
    public GameObject herosParent;
    public UILabel mineInfo;
    public UILabel remainTime;
    public UISprite mineIcon;
    public UIButton robButton;
    public UIButton closeButton;

    public KNewMineAreaPanel newMineAreaPanel;

    /// <summary>
    /// Set by Open and read by the rob paths and SetMineInfoData, so Open must run before the rob
    /// button is used.
    /// </summary>
    KNewMineAreaPanel.KMineCharData mineCharData;
    /// <summary>
    /// Star objects that InitHerosData adds under the hero slots; they are destroyed at the start
    /// of the next Open so stars do not pile up.
    /// </summary>
    private List<GameObject> garbageGameObjectList = new List<GameObject>();

    //-------------------------------------------------------------------
    //Unity Method
    //-------------------------------------------------------------------
    void Awake()
    {
        // The button handlers are wired once here and reused across every Open.
        UIEventListener.Get(robButton.gameObject).onClick = Callback_Rob;
        UIEventListener.Get(closeButton.gameObject).onClick = Callback_Close;
    }

    public void Open(KNewMineAreaPanel.KMineCharData charData)
    {
        for (int a = 0; a < garbageGameObjectList.Count; a++)
        {
            // Each star is detached first because Destroy only takes effect at the end of the
            // frame, while the slots are refilled in this same frame.
            garbageGameObjectList[a].transform.parent = null;
            Destroy(garbageGameObjectList[a]);
        }
        garbageGameObjectList.Clear();
        this.gameObject.SetActive(true);
        mineCharData = charData;
        InitHerosData(charData);
        mineIcon.spriteName = KNewMineAreaCharData.sGetMineSpriteName(charData.mMineLevel);
        mineIcon.MakePixelPerfect();

        SetMineInfoData();
    }

    void Callback_Rob(GameObject go)
    {
        // Compares the owner of the panel's current mine, not mineCharData, with the logged-in
        // character.
        if (newMineAreaPanel.mNowMineAreaCharData.mChar_uid == (ValvaVio_Caches.sLoginCharInfo.char_uid))
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_CANNOT_RAP_YOUSELF"));
            return;
        }
        if (newMineAreaPanel.mSelf_Remain_Rob_Time > 0)
        {
            bool isNpc;
            // An owner uid of 0 marks an NPC mine.
            if (mineCharData.mChar_uid == 0)
                isNpc = true;
            else
                isNpc = false;
            long seed = mineCharData.seed;
            int mineLevel = mineCharData.mMineLevel;

            SKBattleDataManager.StartNewMineRob(KCoreManager.sGetConnectPanel(),
                                                mineLevel, isNpc, seed, mineCharData.mChar_uid, BattleResultCreater);
        }
        //vip
        else if (newMineAreaPanel.mSelf_Remain_Vip_Rob_Time > 0)
        {
            int buyNeedGold = newMineAreaPanel.vipBuyNeedGold;
            // The message is a fixed text plus the gold colour tag, the cost and the gold name;
            // [-] closes the colour tag.
            string msg = "打劫额外需要花费" + KGameDefine.LABEL_COLOR_GOLD
                                     + buyNeedGold + KGameDefine.GOLD_NAME + "[-]?";
            KCoreManager.sGetConnectPanel().messageDialog.Show(msg, ForceRobBattle, NULLFunc);
        }
        else
        {
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TODAY_ROB_TIME_HAVE_NOTHING"));
        }
    }

    void ForceRobBattle()
    {
        int buyNeedGold = newMineAreaPanel.vipBuyNeedGold;

        // Gold is compared with the cost first; with enough gold, the same battle start as the
        // free path runs.
        if (ValvaVio_Caches.sCharData.mGold < buyNeedGold)
        {
            KCoreManager.sGetConnectPanel().messageDialog.ShowLackGold();
        }
        else
        {
            bool isNpc;
            if (mineCharData.mChar_uid == 0)
                isNpc = true;
            else
                isNpc = false;
            long seed = mineCharData.seed;
            int mineLevel = mineCharData.mMineLevel;

            SKBattleDataManager.StartNewMineRob(KCoreManager.sGetConnectPanel(),
                                                mineLevel, isNpc, seed, mineCharData.mChar_uid, BattleResultCreater);
        }
    }
    private void NULLFunc()
    {
    }

    /// <summary>
    /// 战斗奖励，生成函数  回调
    /// </summary>
    public void BattleResultCreater(SKBattleUIMenuResult menu, LitJson.JsonData json)
    {
        string btlLog = string.Empty;
        // Rewards are added only on a win and only for keys present in the JSON; a loss adds
        // nothing to the menu.
        if (json["is_win"].toBool() == true)
        {
            string key = "rob_award_str";
            if (json.Contains(key))
            {
                menu.AddResultDataText(json[key].GetString());
            }

            key = "get_money";
            if (json.Contains(key))
            {
                int gold = json[key].toInt();
                menu.AddResultData(ResultDataObj.TYPE.Money, "+" + gold);
            }

            key = "get_gold";
            if (json.Contains(key))
            {
                int gold = json[key].toInt();
                menu.AddResultData(ResultDataObj.TYPE.Gold, "+" + gold);
            }
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    void Callback_Close(GameObject go)
    {
        Close();
    }

    void InitHerosData(KNewMineAreaPanel.KMineCharData charData)
    {
        int num;
        int charLevel = charData.mCharLevel;
        // The number of unlocked slots comes from the owner's character level.
        num = Sky_Caches.heroCache.GetHeroNum(charLevel);
        
        // Five fixed slots, where -1 marks an empty one; heroArr must have at most five entries,
        // and the level and grade arrays at least as many as heroArr.
        int[] heroIDArr = new int[5];
        int[] heroLevelArr = new int[5];
        int[] heroGradeArr = new int[5];
        for (int a = 0; a < heroIDArr.Length; a++) { heroIDArr[a] = -1; }
        if (charData.heroArr != null)
        {
            for (int a = 0; a < charData.heroArr.Length; a++)
            {
                heroIDArr[a] = charData.heroArr[a];
                heroLevelArr[a] = charData.heroLevelArr[a];
                heroGradeArr[a] = charData.heroGradeArr[a];
            }
        }

        Transform trans = herosParent.transform;
        for (int a = 0; a < 5; a++)
        {
            GameObject objHero = trans.FindChild("Hero" + a).gameObject;
            Transform heroTF = objHero.transform;
            GameObject objLockWord = heroTF.FindChild("LimitWord").gameObject;
            GameObject objLockImg = heroTF.FindChild("Lock").gameObject;
            GameObject objLimitBg = heroTF.FindChild("LimitBG").gameObject;
            GameObject objUnKnow = heroTF.FindChild("Unknown").gameObject;
            GameObject objLord = heroTF.FindChild("Lord").gameObject;
            GameObject objMergeLable = heroTF.FindChild("Top").gameObject;
            objMergeLable.SetActive(false);

            KIconTextureSprite iconTS = heroTF.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();


            // Slots below num are unlocked: empty ones show the unknown marker, and filled ones
            // show the hero icon, stars and merge level.
            if (a < num)
            {
                objLockImg.SetActive(false);
                objLimitBg.SetActive(false);
                objLockWord.SetActive(false);
                objLord.gameObject.SetActive(false);
                //-1表示该阵形位置没有配置英雄
                int heroID = heroIDArr[a];
                if (heroID == -1)
                {
                    iconTS.gameObject.SetActive(false);
                    objUnKnow.SetActive(true);
                }
                else
                {
                    //添加魂器等级
                    int heroLevel = heroLevelArr[a];

                    int heroGrade = heroGradeArr[a];
                    // Stars are added only for a positive grade, and each created object is
                    // tracked for cleanup on the next Open.
                    if (heroGrade > 0)
                    {
                        garbageGameObjectList.Add(XSGameUtil.sAddHeroStar(heroTF, new Vector3(37, -32, -40), heroGrade, 50));
                    }

                    objMergeLable.gameObject.SetActive(heroLevel > 0);
                    if (heroLevel > 0)
                    {
                        UILabel labelMergeLv = objMergeLable.transform.FindChild("Label").GetComponent<UILabel>();
                        labelMergeLv.text = "+" + heroLevel;
                    }

                    iconTS.gameObject.SetActive(true);
                    objUnKnow.SetActive(false);
                    iconTS.Init(KGameDefine.InventoryType.HERO, heroID);
                    
                    // mDefaultHeroID is compared with the slot index a, not with the hero ID.
                    if(charData.mDefaultHeroID == a)
                    {
                        objLord.gameObject.SetActive(true);
                    }   
                }
            }
            else
            {
                iconTS.gameObject.SetActive(false);
                objLord.SetActive(false);
                objLockImg.SetActive(true);
                objLimitBg.SetActive(true);
                objLockWord.SetActive(true);
                objUnKnow.SetActive(false);
                // A locked slot shows CHAR_MULSOUL_LV + (a - 1) * CHAR_INCRE_NUM; config values of
                // 10 and 5 give LV20 for slot 3.
                int value = KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt() + (a - 1) * KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt();
                objLockWord.GetComponent<UILabel>().text = "LV" + value;
            }
        }
    }

    //--------------------------------------------------------
    void SetMineInfoData()
    {
        StringBuilder sb = new StringBuilder();
        string name = mineCharData.name;
        sb.Append(name).Append("\n");
        // The stored level is shown plus one, so 29 displays as 30.
        sb.Append(mineCharData.mCharLevel + 1).Append("\n");
        sb.Append(KNewMineAreaPanel.sGetMineName(mineCharData.mMineLevel)).Append("\n");
        string awardDesc = newMineAreaPanel.GetRobAwardString(mineCharData.mMineLevel, mineCharData.mCharLevel);
        sb.Append("       ").Append(awardDesc).Append("\n");
        int maxCount = KGameData.sJsObjData_GameStaticValues["MINE_ROB_NUM"].toInt();
        // Shows the robbed count against MINE_ROB_NUM, for example 2/5.
        sb.Append("       ").Append(mineCharData.mRobbedTime + "/" + maxCount);
        mineInfo.text = sb.ToString();

        //Time
        int tempRemainTime = mineCharData.mExploitEndTS - XSGameUtil.sGetNowTimestamp();
        // Rob is enabled only while the mine is still active, it is not the player's own, and a
        // free or VIP rob remains.
        if (tempRemainTime > 0 &&
                mineCharData.mChar_uid != ValvaVio_Caches.sLoginCharInfo.char_uid &&
                (newMineAreaPanel.mSelf_Remain_Rob_Time > 0 || newMineAreaPanel.mSelf_Remain_Vip_Rob_Time > 0)
           )
        {
            //Rob
            robButton.KSetIsEnable(true);
        }
        else
        {
            //Can't rob
            robButton.KSetIsEnable(false);
        }
        // Set once per Open, since SetMineInfoData is private and only Open calls it, so the
        // countdown does not tick while the panel stays open.
        remainTime.text = KUtil.sParseTimeSeconds(tempRemainTime, KUtil.PaseTSFormat.Colon);
    }
}
