/*
 * Runs the money-tree exchange window, where the player spends gold on a chosen number of shakes
 * to receive money. OpenPanel checks a level gate, shows the panel and calls InitPanel, which sets
 * the remaining daily shake count and the default count. UpdateChangeNum then recomputes the
 * tiered gold cost, the hint labels and mTempNeedGold whenever the count changes. The shake button
 * goes through checks and a pay confirmation to ShakeMoney, whose server reply refreshes the
 * character data, reinitialises the panel and shows the money gained. Holding a count button
 * repeats its step from Update through the shared press fields.
 */
using UnityEngine;
using System;
using System.Text;
using LitJson;
using SimpleJSON;

public class KMoneyTreePanel : MonoBehaviour , KSubPanelBase
{
    public SKFXParticle mFX_Particle;
	
	public UIButton mButton_Close;
	public UIButton mButton_Shake;
	
	public UIButton mButton_Decrease;
	public UIButton mButton_Increase;
    public UIButton mButton_Plus10;
	
	public UILabel mInput_ChangeNum;
	public UILabel mLabel_Text;
	public UILabel mLabel_MaxText;
	public UILabel mLabel_ShakeTake;
	
	/// <summary>
	/// Number of shakes bought in one request; Decrease keeps it at 1 or more, Increase stops at
	/// _mRemainMaxTime, and Plus10 clamps it to _mRemainMaxTime.
	/// </summary>
	int _mChangeNum;
	/// <summary>
	/// Shakes still allowed today; the cost code derives shakes already done as the daily maximum
	/// minus this value.
	/// </summary>
	int _mRemainMaxTime;

    public KCharInfoPanelManager mCharInfoPanelManager;
    public KMainSceneManager mMainSceneManager;
    public KConnectPanel connectPanel;

    CommCallback mCloseCallback;
    void Awake() {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Shake.gameObject).onClick = BtnCallback_Shake;

        UIEventListener.Get(mButton_Decrease.gameObject).onPress = BtnCallback_Decrease_Press;
        UIEventListener.Get(mButton_Increase.gameObject).onPress = BtnCallback_Increase_Press;
        UIEventListener.Get(mButton_Plus10.gameObject).onPress = BtnCallback_Plus10_Press;

    }

    public void OpenPanel(CommCallback closeCallback)
    {


    }
    public void OpenPanel(int remainMaxTime, CommCallback closeCallback)
    {
        // With ROLL_OPEN_LEVEL 10, needTreeLevel is 9, so a level-8 character gets the message
        // naming level 10 and the panel is never shown.
        int needTreeLevel = KGameData.sJsObjData_GameStaticValues["ROLL_OPEN_LEVEL"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel < needTreeLevel)
        {
            connectPanel.mSimpleMessageDialog.SimpleShow(
                KMulLanguage.sGetText(
                "S_MODULE_LEVEL_REQUIRE",
                (needTreeLevel + 1) + string.Empty
                ));
            return;
        }

        this.gameObject.SetActive(true);

        // The previous tutorial step is closed before the next one is opened, and the new step is
        // attached to the shake button.
        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTree);

        connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(
            KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTreeClickShake,
            new string[] { "当您缺银两的时记得来摇钱树兑换哟！" },
            mButton_Shake.gameObject
            );


        this.InitPanel(remainMaxTime, ValvaVio_Caches.sCharData);

        UILabel titleUILabel = transform.FindChild("Anchor").FindChild("Title").GetComponentInChildren<UILabel>();
        titleUILabel.text = KMulLanguage.sGetText("S_MONEY_TREE_TITLE");
        mButton_Shake.GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_SHAKE_MONEY");


        // Stopped on open so the effect only plays after a successful shake in NCDCallback_Shake.
        this.mFX_Particle.Stop();
        mCloseCallback = closeCallback;
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    /// <summary>
    /// Returns the total gold for the first count shakes of the day, priced by tier of shake index:
    /// index 0 costs 10, 1–4 cost 20, 5–9 cost 40, 10–19 cost 60, 20–39 cost 100, 40–59 cost 150,
    /// 60–79 cost 200, and later shakes 400. For example, count 5 gives 10 + 4×20 = 90, and count 0
    /// or less gives 0.
    /// </summary>
    int GetShakeMoneyGold(int count)
    {
        int getGold = 0;
        for (int i = 0; i < count; i++)
        {
            if (i < 1)
            {
                getGold += 10;
            }
            else if (i < 5)
            {
                getGold += 20;
            }
            else if (i < 10)
            {
                getGold += 40;
            }
            else if(i < 20)
            {
                getGold += 60;
            }
            else if(i < 40)
            {
                getGold += 100;
            }
            else if(i < 60)
            {
                getGold += 150;
            }
            else if(i < 80)
            {
                getGold += 200;
            }
            else
            {
                getGold += 400;
            }
        }

        return getGold;
    }

    void InitPanel(int todayShakeTime, KCharData charData)
    {
        int INIT_COST = KGameData.sJsObjData_GameStaticValues["ROLL_INIT_COST"].toInt();
        int INCRE_COST = KGameData.sJsObjData_GameStaticValues["ROLL_INCRE_COST"].toInt();

 
        // InitPanel subtracts its first argument from the VIP daily maximum to get the remaining
        // count stored in _mRemainMaxTime below.
        int remainTodayTime = GetTodayMaxShakeTime() - todayShakeTime;

        int fromTime = todayShakeTime;
 
        int toTime = fromTime + 1;

       int gold = charData.mGold;
        int changeNum = 0;
 

        while (true)
        {
            int fromGold = GetShakeMoneyGold(fromTime);
            int toGold = GetShakeMoneyGold(toTime);

            int cost = toGold - fromGold;

            gold -= cost;
            if (gold < 0)
            {
                break;
            }
            else
            {
                changeNum++;

                fromTime++;
                toTime = fromTime + 1;
            }
        }

        

        _mChangeNum = changeNum;
        if (_mChangeNum > remainTodayTime)
        {
            _mChangeNum = remainTodayTime;
        }
        _mChangeNum = 1;//默认次数为1
        if (_mChangeNum <= 0)
        {
            _mChangeNum = 1;
            mButton_Shake.KSetIsEnable(true);
        }
        else
        {
            mButton_Shake.KSetIsEnable(true);
        }

        _mRemainMaxTime = remainTodayTime;

        // Must run after _mRemainMaxTime is set, because the cost is computed from it.
        UpdateChangeNum();
    }

    void UpdateChangeNum()
    {
        this.mInput_ChangeNum.text = string.Empty + _mChangeNum;


        // fromTime is the number of shakes already done today, and the cost is the tier total
        // difference. For example, with 4 done and _mChangeNum 3, the cost is GetShakeMoneyGold(7)
        // − GetShakeMoneyGold(4) = 170 − 70 = 100.
        int fromTime = GetTodayMaxShakeTime() - _mRemainMaxTime;
        int toTime = fromTime + _mChangeNum;

        int fromGold = GetShakeMoneyGold(fromTime);
        int toGold = GetShakeMoneyGold(toTime);

        int cost = toGold - fromGold;


        StringBuilder sb = new StringBuilder();

        sb.Append( KMulLanguage.sGetText( "M_MONEY_TREE_HINT_1" , GetTodayMaxShakeTime() + string.Empty ));

        this.mLabel_MaxText.text = sb.ToString();

        sb = new StringBuilder();

        sb.Append(KMulLanguage.sGetText("M_MONEY_TREE_HINT_2", _mRemainMaxTime + string.Empty));

        // Stored for BtnCallback_Shake, which compares it with the current gold before asking for
        // confirmation.
        mTempNeedGold = cost;
        if (cost > ValvaVio_Caches.sCharData.mGold)
        {
            mButton_Shake.KSetIsEnable(true);
            
        }
        else
        {
            mButton_Shake.KSetIsEnable(true);
        }

        this.mLabel_Text.text = sb.ToString() ;

        sb = new StringBuilder();
        // With no shakes left, only hint 3 is shown and no cost or reward line is built.
        if (_mRemainMaxTime <= 0)
        {
            sb.Append( KMulLanguage.sGetText( "S_MONEY_TREE_HINT_3")  );
            mButton_Shake.KSetIsEnable(true);
        }
        else
        {
            // During the shake tutorial step, a fixed text replaces the gold cost;
            // BtnCallback_Shake skips all checks in that step.
            if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTreeClickShake))
            {
                sb.Append(KMulLanguage.sGetText("M_MONEY_TREE_HINT_4", "免费"));
            }
            else
            {
                sb.Append(KMulLanguage.sGetText("M_MONEY_TREE_HINT_4", cost + string.Empty));
            }

            int level = ValvaVio_Caches.sCharData.mLevel;
            // The reward table is indexed by level, so levels above 99 all read entry 99.
            if (level > 99)
            {
                level = 99;
            }

            int coverGetMoney = KGameData.sjsData_MoneyTree_Data[level].toInt();

            // The reward scales linearly with the count; for example, 500 per shake × 3 shakes
            // shows 1500.
            int getMoney = coverGetMoney * _mChangeNum;

            sb.Append( KMulLanguage.sGetText( "M_MONEY_TREE_HINT_5" ,KGameDefine.MONEY_NAME , getMoney + string.Empty )  );
        }
        this.mLabel_ShakeTake.text = sb.ToString();

    }

    /// <summary>
    /// The close callback runs before the panel is deactivated.
    /// </summary>
    void BtnCallback_Close(GameObject obj)
    {
        if (this.mCloseCallback != null)
        {
            this.mCloseCallback();
        }

        this.gameObject.SetActive(false);
    }
    void BtnCallback_Decrease(GameObject obj)
    {
        if (_mChangeNum > 1)
        {
            _mChangeNum--;
        }
        UpdateChangeNum();
    }

    void BtnCallback_Increase(GameObject obj)
    {
        if (_mChangeNum < this._mRemainMaxTime)
        {
            _mChangeNum++;
        }
        UpdateChangeNum();
    }

    /// <summary>
    /// Each press handler records which button is held in pressButtonFlag (0 decrease, 1 increase,
    /// 2 plus ten) and applies one step immediately. Releasing the button clears both timers so the
    /// next hold starts its delay again.
    /// </summary>
    void BtnCallback_Decrease_Press(GameObject go, bool isPressed)
    {
        this.isPressed = isPressed;

        pressButtonFlag = 0;
        if (!isPressed)
        {
            pressDelay = 0f;
            pressChangeDelay = 0f;
        }
        else
        {
            BtnCallback_Decrease(null);
        }
    }

    void BtnCallback_Increase_Press(GameObject go, bool isPressed)
    {
        this.isPressed = isPressed;

        pressButtonFlag = 1;
        if (!isPressed)
        {
            pressDelay = 0f;
            pressChangeDelay = 0f;
        }
        else
        {
            BtnCallback_Increase(null);
        }
    }

    void BtnCallback_Plus10_Press(GameObject go, bool isPressed)
    {
        this.isPressed = isPressed;

        pressButtonFlag = 2;
        if (!isPressed)
        {
            pressDelay = 0f;
            pressChangeDelay = 0f;
        }
        else
        {
            BtnCallback_Plus10(null);
        }
    }

    void BtnCallback_Plus10(GameObject go)
    {
        this._mChangeNum += 10;
        // For example, with 25 remaining and a count of 20, adding 10 gives 30, which is clamped
        // to 25. If nothing remains, the count becomes 0.
        if (this._mChangeNum >= this._mRemainMaxTime)
        {
            this._mChangeNum = this._mRemainMaxTime;
        }

        this.UpdateChangeNum();
    }



    void BtnCallback_Shake(GameObject obj)
    {
        // The tutorial step sends the request directly, without the remaining-count, gold or
        // confirmation checks.
        if (KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTreeClickShake))
        {
            ShakeMoney();
        }
        else
        {

            if (_mRemainMaxTime <= 0)
            {
                connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("S_MONEY_TREE_HINT_6"));
                return;
            }

            if (mTempNeedGold > ValvaVio_Caches.sCharData.mGold)
            {
                connectPanel.messageDialog.ShowLackGold();
            }
            else
            {

                if (_mChangeNum <= 0)
                {
                    return;
                }
                else
                {
                    // ShakeMoney runs only after the player confirms in the pay panel.
                    connectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.MONEY_TREE_PAY_CONFIRM,
                       "确定兑换吗?",
                       new CommCallback(this.ShakeMoney));
                }


            }
        }
    }

    void ShakeMoney()
    {
        // Shake_Failed is passed as the failure handler so that the confirmation panel is closed
        // if the request fails.
        connectPanel.Connect(
        NetAction.MONEY_TREE_SHAKE,
        new GetNetActionData(this.GNID_Shake),
        new NetConnectSuccesCallback(this.NCDCallback_Shake),
        Shake_Failed);
    }

    string GNID_Shake()
    {
        JSONClass jsHead = new JSONClass();

        // The request body carries only the chosen count.
        jsHead["change_num"].AsInt = _mChangeNum;

        return jsHead.ToJsonString();
    }

    void Update()
    {
        // Any left-button release ends the hold, even one outside the pressed button.
        if ( Input.GetMouseButtonUp( 0 ) )
        {
            isPressed = false;
        }

        if (isPressed)
        {
            pressDelay += Time.deltaTime;
            // A held button waits 0.4 s, then repeats its step about every 0.07 s while still
            // held.
            if (pressDelay >= 0.4f)
            {
                pressChangeDelay += Time.deltaTime;
                if (pressChangeDelay >= 0.07f)
                {
                    pressChangeDelay = 0f;
                    switch (pressButtonFlag)
                    {
                        case 0:
                            this.BtnCallback_Decrease(null);
                            break;
                        case 1:
                            this.BtnCallback_Increase(null);
                            break;
                        case 2:
                            this.BtnCallback_Plus10(null);
                            break;
                    }
                }
            }
        }

        // The particle effect is advanced by this panel every frame.
        this.mFX_Particle.UpdateFrame();
    }

    void Shake_Failed()
    {
        connectPanel.GetPayConfirmPanel().Close();
    }

    /// <summary>
    /// These fields are shared between the press handlers and Update.
    /// </summary>
    int mTempNeedGold = 0;
    float pressDelay = 0f;
    bool isPressed = false;
    float pressChangeDelay = 0f;
    int pressButtonFlag = 0;

    void NCDCallback_Shake(JsonData jsonData)
    {
        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTreeClickShake);

        connectPanel.GetPayConfirmPanel().Close();

        // The cost must be read before InitPanel below resets _mRemainMaxTime and _mChangeNum.
        int fromTime = GetTodayMaxShakeTime() - _mRemainMaxTime;
        int toTime = fromTime + _mChangeNum;

        int fromGold = GetShakeMoneyGold(fromTime);
        int toGold = GetShakeMoneyGold(toTime);

        int cost = toGold - fromGold;

        Umeng.GA.Buy(KGameDefine.UM_BUY_TREE, 1, cost);

        int remainTime = jsonData["left_time"].toInt();

        // The money is read before InitByJsonData overwrites the character data, so changeMoney is
        // the amount this shake added.
        int oriMoney = ValvaVio_Caches.sCharData.mMoney;


        this.mMainSceneManager.SetTreeModeLabelTime( remainTime );

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        int changeMoney = ValvaVio_Caches.sCharData.mMoney - oriMoney;

        // The server's left_time is passed on, which resets the count and labels for the next
        // shake.
        InitPanel(remainTime, ValvaVio_Caches.sCharData);
        this.mFX_Particle.Stop();
        // Stop and then Play restarts the effect even if an earlier shake's effect is still
        // running.
        this.mFX_Particle.Play( );
        ChestContainScript.ChestContainData chestContainData = new ChestContainScript.ChestContainData();
        chestContainData.chest_type = KGameDefine.ChestType.MONEY;
        chestContainData.mName = KGameDefine.MONEY_NAME;
        chestContainData.mNum = changeMoney;

        KAwardShowUnit.sShowAwardUnitOne(chestContainData);
    }

    public int GetTodayMaxShakeTime()
    {
        int moneyTreeTime = 0;
        try
        {
            // Any failure looking up the VIP table leaves the maximum at 0, so no shakes remain.
            moneyTreeTime = KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["money_tree"].toInt();
        }
        catch (Exception)
        {

        }

        return moneyTreeTime;
    }
}
