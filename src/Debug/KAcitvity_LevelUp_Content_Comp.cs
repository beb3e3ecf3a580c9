/*
 * Shows one level-up gift row and lets the player claim it. Init fills the labels, sets the take
 * button from the gift's flags and wires the click. A click sends ACTIVITY_LEVEL_UP_TAKE through
 * the main panel's connect panel, using the body built by GNID_Take. NCDCallback_Take then
 * advances the tutorial, shows the gold, marks the gift taken, reloads the character caches and
 * lowers the activity hint count.
 */
using UnityEngine;
using SimpleJSON;

public class KAcitvity_LevelUp_Content_Comp : MonoBehaviour {

    public KActivity_SubPanel_LevelUp mLevelUpPanel;
    public UILabel mLabel_Name;
    public UIButton mButton_Take;
    public UILabel mLabel_TakeButtonText;

    KActivity_SubPanel_LevelUp.LevelUpGiftData mGiftData;
    int mContentID = 0;

    public void Init(int contentID, KActivity_SubPanel_LevelUp.LevelUpGiftData giftData)
    {
        mContentID = contentID;
        mGiftData = giftData;

        // The level shown is one above mLevelRequire, so a require of 9 displays 10.
        mLabel_Name.text = KMulLanguage.sGetText("S_ACT_LEVEL_UP_HINT_1", (giftData.mLevelRequire + 1) + "");
        mLabel_TakeButtonText.text = KMulLanguage.sGetText("S_BUTTON_TAKE");

        // A gift that is not yet allowed is disabled but keeps the normal take text; only a taken
        // gift switches to the taken text.
        if (giftData.mAllowTake == false || giftData.mTaked == true)
        {
            mButton_Take.KSetIsEnable(false);
            if (giftData.mTaked == true)
            {
                mLabel_TakeButtonText.text = KMulLanguage.sGetText("S_BUTTON_TAKED");
            }
        }
        else
        {
            mButton_Take.KSetIsEnable(true);
        }

        UILabel tLabel_Award = base.transform.FindChild("Icon_Award").transform.FindChild("WordInner").GetComponent<UILabel>();
        tLabel_Award.text = giftData.mTakeGold + "";

        // onClick is assigned rather than added to, so calling Init again on a reused row replaces
        // the handler instead of stacking clicks.
        UIEventListener.Get(mButton_Take.gameObject).onClick = BtnCallback_Take;
    }

    private void BtnCallback_Take(GameObject go)
    {
        mLevelUpPanel.mMainPanel.mConnectPanel.Connect(
            NetAction.ACTIVITY_LEVEL_UP_TAKE,
            GNID_Take,
            NCDCallback_Take);
    }

    private string GNID_Take()
    {
        JSONClass jsonClass = new JSONClass();
        // The row's content ID is sent as the take_type field, and that value selects which gift
        // the server gives.
        jsonClass["take_type"].AsInt = mContentID;
        return jsonClass.ToJsonString();
    }

    private void NCDCallback_Take(LitJson.JsonData jsonData)
    {
        // Closing the take-gift step raises mStep by one, to the value of the next member,
        // New2_ClickCloseActivityLevelUpPanel. That is why the open on the following lines passes
        // its check; swapping the two calls would skip that hint.
        KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New2_ClickTakeActivityLevelUpGift);
        GameObject tCloseBtnObj = mLevelUpPanel.mMainPanel.mButton_Close.gameObject;
        KCoreManager.sGetConnectPanel().mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New2_ClickCloseActivityLevelUpPanel, tCloseBtnObj);

        Umeng.GA.Bonus(mGiftData.mTakeGold, Umeng.GA.BonusSource.Source5);
        KAwardShowUnit.sShowAwardUnitOne(new ChestContainScript.ChestContainData() { chest_type = KGameDefine.ChestType.GOLD, mName = KGameDefine.GOLD_NAME, mNum = mGiftData.mTakeGold });
        mGiftData.mTaked = true;
        mButton_Take.KSetIsEnable(false);
        mLabel_TakeButtonText.text = KMulLanguage.sGetText("S_BUTTON_TAKED");

        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        ValvaVio_Caches.sKCharInfo.InitByJsonData(jsonData);

        int hasRewardCount = ValvaVio_Caches.sActivityHintJsonData[1].toInt();
        int newRewardCount = hasRewardCount - 1;
        // The hint count is clamped so it never goes negative: 0 stays 0, while 3 becomes 2 before
        // the panel refreshes every hint number.
        if (newRewardCount < 0)
        {
            newRewardCount = 0;
        }
        ValvaVio_Caches.sActivityHintJsonData[1].setNumber(newRewardCount);
        mLevelUpPanel.mMainPanel.UpdateAllActivityHintNum();
    }
}
