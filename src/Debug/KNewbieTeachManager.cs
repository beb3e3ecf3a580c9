/*
 * Runs a step-by-step tutorial overlay whose progress is one integer,
 * ValvaVio_Caches.sKCharInfo.mStep, compared with KNewbieTeach values. A TryToOpenNewbieTeach
 * overload opens a step only when mStep equals it, then shows hint texts that Update advances on
 * each mouse release. ShowHighlightObj moves the target object into the overlay and saves its
 * parent, scale and position. CloseNewbieTeach puts the object back, and the PlusStep variants
 * also raise mStep so the next enum member becomes the open step.
 */
using UnityEngine;

public class KNewbieTeachManager : MonoBehaviour
{
    /// <summary>
    /// Member order is the step order, because closing with plus step adds one to mStep. Inserting
    /// or removing a member shifts the number of every later member that mStep is compared with.
    /// </summary>
    public enum KNewbieTeach
    {
        /// <summary>
        /// Members before New_TakeFirstGift never pass sCheckForTeach. Opening one only resets
        /// mFillBlack, the offset and the callback, and closing one returns false.
        /// </summary>
        CLOSE_X2,
        CLOSE_X3,
        CLOSE_X4,
        CLOSE_X5,
        CLOSE_L1,
        CLOSE_L2,
        CLOSE_L3,
        CLOSE_L4,
        CLOSE_L5,
        CLOSE_L6,
        CLOSE_L7,
        CLOSE_L8,
        CLOSE_L9,
        CLOSE_L10,
        CLOSE_L11,
        CLOSE_L12,
        CLOSE_L13,
        NewbieTeachEnd,
        New_TakeFirstGift,
        New_GoGiftPanel,
        New_ClickTakeGift,
        New_ClickInnerTakeGift,
        New_CloseGiftPanel,
        New_ClickInvtoryIcon,
        New_ClickWearWeapon,
        New_CloseWearWeaponInventory,
        New_ClickStageIcon,
        New_ClickStage,
        New_EnterMission,
        New_ClickMission,
        New_Battle_Guide,
        New_ClickSkill,
        New_SkillTeach,
        New_SkillClose,
        New_SkillClickStage,
        New_SkillEnterMission,
        New_SkillClickMission,
        New_Battle_NextBattle,
        New_Battle_Property,
        New_Battle_PlayQuick,
        New_Battle_PlayQuick_DONE,
        New_Treasure_Use,
        New_Treasure_AY_Select,
        New_Treasure_AY_Equip,
        New_Treasure_AY_Close,
        New_Treasure_AY_Battle,
        New_Battle_AY_Active,
        New_Battle_AY_Guide,
        New_Treasure_Use_Done,
        New_ClickLotteryPanel,
        /// <summary>
        /// This alias takes the value of New_ClickLotteryPanel and does not advance the count, so
        /// New_LotteryFreeHero still directly follows New_ClickLotteryPanel.
        /// </summary>
        New_LotteryKiss_Init = New_ClickLotteryPanel,   // first gift leads to the lottery teach
        New_LotteryFreeHero,
        New_LotteryFreeOK,
        New_LotteryClose,
        New_ClickLeftTopHead,
        New_ChangeHeroClickHero,
        New_ChangeHeroClickEquip,
        New_ChangeHeroCloseAttr,
        New_ClickBlackMarket,
        New_BlackMarketBuyWeapon,
        New_BlackMarketBuyWeaponOK,
        New_BlackMarketClose,
        New_ClickLeftTopHead_FromBlackMarket,
        New_ChangeEquipClickWeapon,
        New_ChangeEquipClickOtherWeapon,
        New_ChangeEquipClickEquip,
        New_ChangeEquipCloseAttr,
        New_ChangeEquipDone,
        New2_ClickActivityForSignin,
        New2_ClickActivitySigninButton,
        New2_ClickActivityCloseSigninPanel,
        New2_ClickActivitySigninDone,
        New2_ClickGiftHintMark,
        New2_ClickGiftHintEnterActivityLevelUp,
        New2_ClickTakeActivityLevelUpGift,
        New2_ClickCloseActivityLevelUpPanel,
        New2_ClickCloseActivityLevelUpDone,
        New_ClickInvtoryIconForHeroUp,
        New_ClickHero2Sell,
        New_ClickSellHero,
        New_ClickHero2HeroUp,
        New_GotoHeroUp,
        New_ClickHeroUp,
        New_CloseHeroUp,
        New_HeroUpDone,
        New_HardModeClickStage,
        New_HardModeGetStarReward,
        New_HardModeGetReward,
        New_HardModeClickDiffBtn,
        New_HardModeDesc,
        New_HardModeDone,
        New_ClickRobAoYiClip,
        New_TreasureClip_Select,
        New_TreasureClip_Select_Clip,
        New_TreasureClip_Rob_Clip,
        New_TreasureClip_Rob_Npc,
        New_TreasureClip_Combine,
        New_TreasureClip_CloseExplain,
        New_TreasureClip_Jump_AY,
        New_Treasure_UpGrade_Select,
        New_Treasure_UpGrade_Select_1,
        New_Treasure_UpGrade_OK,
        New_Treasure_UpGrade_Close,
        New_AoyiClip_Done,
        New_ClickForge,
        New_ForgeClickWeapon,
        New_ForgeClickEquipUp,
        New_ForgeClickClose,
        New_ForgeDone,
        New_ClickLotteryForPet,
        New_ClickFreeLotteryPet,
        New_FreeLotteryPet_OK,
        New_FreeLotteryPetClose,
        New_ClickLeftTopHead_FromLotteryFreePet,
        New_PetClickPet,
        New_PetEquipPet,
        New_PetConfirmEquipPet,
        New_PetCloseAttr,
        New_PetTakeDone,
        New_ClickPetHouse,
        New_ClickFood,
        New_ClickMaxRefresh,
        New_ClickFeed,
        New_PetClickSelect,
        New_PetSelectPet,
        New_PetConfirmPet,
        New_PetClickLearn,
        New_PetCloseSkillInfo,
        New_PetClosePet,
        New_PetDone,
        New_ClickMineArea,
        New_MineAreaShowDetail,
        New_MineAreaClickStartExploit,
        New_ClickMineAreaDone,
        New_RefreshSkillClickAttribute,
        New_RefreshSkillClickSkill,
        New_RefreshSkillClickDesc,
        New_RefreshSkillClickDone,
        New_ClickEliteStage,
        New_EliteClickStage,
        New_EliteClickFight,
        New_EliteStageDone,
        New_ClickArena,
        New_ClickArenaBattle,
        New_ArenaDone,
        New_ClickLeftTopForSecondHero,
        New_SecondHeroClickHero,
        New_SecondHeroClickAvator,
        New_SecondHeroTeachDone,
        New2_ClickMoneyTree,
        New2_ClickMoneyTreeClickShake,
        New2_ClickMoneyTreeDone,
        New_RefreshClickForge,
        New_RefreshClickSubtitle,
        New_RefreshClickWeapon,
        New_RefreshClickEquipRefresh,
        New_RefreshClickConfirm,
        New_RefreshClickClose,
        New_RefreshDone,
        New_ClickPurgatory,
        New_ShowPurgatoryDetail,
        New_Teach_End
    }

    public enum MeiNv_Anchor
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Extra offset for the finger animation. The next ShowHighlightObj uses it once and resets it
    /// to zero, and an open that fails its step check also clears it.
    /// </summary>
    private Vector3 mSetFingerOrHintSprOff = new Vector3(0, 0, 0);

    /// <summary>
    /// Run at most once, by a successful TryToCloseNewbieTeachWithPlusStep, and then cleared; an
    /// open that fails its step check also clears it.
    /// </summary>
    private CommCallback mNoHighlightObjCallback = null;

    private CommCallback mCommCallback = null;

    public UISprite mFingerHint;

    public GameObject mBlackSpr;

    public GameObject mManagerBaseParent;

    public UILabel mLabel_TeachHint;

    public UIAnchor mHighlightAnchor;

    public Transform mHighlightObjParent;

    public UIPanel mHighlightPanel;

    public UISprite mSpritePressHint;

    public GameObject mHighlightAnim;

    public KConnectPanel mConnectPanel;

    public GameObject mMeiNvObj;

    public GameObject mTextAreaObj;

    public GameObject mTextAreaFrameObj;

    /// <summary>
    /// Two-frame sprite cycles that Update flips every half second while the press hint or the
    /// highlight animation is active.
    /// </summary>
    private string []mHintPressSprName = { "touch_hint_1", "touch_hint_2" };
    private string[] mFingerPressSprName = { "finger_0", "finger_1" };

    /// <summary>
    /// Where the highlighted object lived before ShowHighlightObj took it; CloseNewbieTeach
    /// restores it from these.
    /// </summary>
    private Vector3 mBak_Scale;
    private Vector3 mBak_Pos;

    private Transform mBak_ParentTrans;
    private UIPanel mBak_ParentPanel;

    private GameObject mHighlightObj = null;

    private float mDisappearTimeMax = 0;

    private float mDisappearTime = 0;

    /// <summary>
    /// mPressNum is the number of hint texts for the open step, and mPressNumNow counts the
    /// releases since it opened. The hint shown is mHintTexts[mPressNumNow].
    /// </summary>
    private int mPressNum = 0;

    private int mPressNumNow = 0;

    private string []mHintTexts;

    /// <summary>
    /// Set once the click sequence has reached its end, so later releases do not repeat
    /// ShowHighlightObj or the self-close.
    /// </summary>
    private bool mNeedShowHighlightObj = false;

    /// <summary>
    /// True only when the stored step equals this teach, so opens and closes for any other step are
    /// refused.
    /// </summary>
    public static bool sCheckForTeach(KNewbieTeach teach)
    {
        if ((int)teach < (int)KNewbieTeach.New_TakeFirstGift)
        {
            return false;
        }

        int teachStep = ValvaVio_Caches.sKCharInfo.mStep;
        if (teachStep == (int)teach)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// False while clicks should be counted. Update ignores mouse input while it is true, which is
    /// the case after OnlyShowHightLgihtObj or after a highlight shown at open time with no texts.
    /// </summary>
    private bool mIsShowHighlightObj = false;

    private KNewbieTeach mNowNewbieTeach;

    private Transform mUIRootParent;

    private float mPressHintTime = 0;
    private int mPressHintIndex = 0;

    private float mPressFingerTime = 0;
    private int mPressFingerIndex = 0;

    private bool mFillBlack = false;

    private bool mIsOnlyShowHighlightObj = false;

    private void Update()
    {
        if (mSpritePressHint.gameObject.activeSelf)
        {
            mPressHintTime += Time.deltaTime;
            // Time counts only while the hint is visible, so each frame lasts just over 0.5
            // seconds and the index toggles 0, 1, 0.
            if (mPressHintTime > 0.5f)
            {
                mPressHintIndex++;
                if (mPressHintIndex > 1)
                    mPressHintIndex = 0;

                mPressHintTime = 0;
                mSpritePressHint.spriteName = mHintPressSprName[mPressHintIndex];
                mSpritePressHint.MakePixelPerfect();
            }
        }

        if (mHighlightAnim.gameObject.activeSelf)
        {
            mPressFingerTime += Time.deltaTime;
            if (mPressFingerTime > 0.5f)
            {
                mPressFingerIndex++;
                if (mPressFingerIndex > 1)
                    mPressFingerIndex = 0;

                mPressFingerTime = 0;
                mFingerHint.spriteName = mFingerPressSprName[mPressFingerIndex];
                mFingerHint.MakePixelPerfect();
            }
        }

        // With two texts and a highlight object, opening shows text 0. The first release makes
        // mPressNumNow 1 and shows text 1. The second makes it 2, which reaches mPressNum, so the
        // highlight appears and mMeiNvObj's parent is hidden.
        if (!mIsShowHighlightObj)
        {
            if (Input.GetMouseButtonUp(0))
            {
                if (mPressNum > 0)
                {
                    mPressNumNow++;
                    if (mPressNumNow < mPressNum)
                    {
                        if (mPressNumNow >= mHintTexts.Length)
                        {
                            ShowHighlightObj();
                            mMeiNvObj.transform.parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            mLabel_TeachHint.text = GetNowText();
                        }
                    }
                    else
                    {
                        // With no highlight object the teach closes itself here and advances the
                        // step. With one, the teach stays open until another caller closes it.
                        if (!mNeedShowHighlightObj)
                        {
                            ShowHighlightObj();
                            mNeedShowHighlightObj = true;

                            if (mPressNum < mHintTexts.Length)
                            {
                                mLabel_TeachHint.text = GetNowText();
                            }
                            else
                            {
                                mMeiNvObj.transform.parent.gameObject.SetActive(false);

                                if (mHighlightObj == null)
                                {
                                    TryToCloseNewbieTeachWithPlusStep(mNowNewbieTeach);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty string when there are no texts or the count has run past them, so the label
    /// clears instead of throwing.
    /// </summary>
    private string GetNowText()
    {
        if (mHintTexts == null)
            return string.Empty;

        if (mPressNumNow >= mHintTexts.Length)
            return string.Empty;

        return mHintTexts[mPressNumNow];
    }

    public void SetHintSprOffset(Vector3 off)
    {
        mSetFingerOrHintSprOff = off;
    }

    public void SetNoHightlightCallback(CommCallback callback)
    {
        mNoHighlightObjCallback = callback;
    }

    public void TryToOpenNewbieTeach(KNewbieTeach newbieTeach, GameObject highlightObj)
    {
        TryToOpenNewbieTeach(newbieTeach, null, highlightObj, null);
    }

    public void TryToOpenNewbieTeach(KNewbieTeach newbieTeach, GameObject highlightObj, bool fillBlack)
    {
        TryToOpenNewbieTeach(newbieTeach, null, highlightObj, null, fillBlack);
    }

    public void TryToOpenNewbieTeach(KNewbieTeach newbieTeach, string[] hintText, GameObject highlightObj = null)
    {
        TryToOpenNewbieTeach(newbieTeach, hintText, highlightObj, null);
    }

    public void TryToOpenNewbieTeach(KNewbieTeach newbieTeach, string[] hintText, GameObject highlightObj, bool fillBlack)
    {
        TryToOpenNewbieTeach(newbieTeach, hintText, highlightObj, null, fillBlack);
    }

    public void TryToOpenNewbieTeach(KNewbieTeach newbieTeach, string[] hintText, GameObject highlightObj, Transform uiRootParent)
    {
        TryToOpenNewbieTeach(newbieTeach, hintText, highlightObj, uiRootParent, true);
    }

    public void TryToOpenNewbieTeach(KNewbieTeach newbieTeach, string[] hintText, GameObject highlightObj, Transform uiRootParent, bool fillBlack)
    {
        mFillBlack = fillBlack;
        // A failed check leaves the overlay, the step and the current teach untouched, and only
        // clears the one-shot offset and callback.
        if (sCheckForTeach(newbieTeach) == false)
        {
            mSetFingerOrHintSprOff = new Vector3(0, 0, 0);
            mNoHighlightObjCallback = null;
            return;
        }

        // A given root places the overlay at z -100 under it; otherwise the overlay goes under
        // mManagerBaseParent at z 200.
        if (uiRootParent != null)
        {
            gameObject.transform.parent = uiRootParent;
            gameObject.transform.localPosition = new Vector3(0, 0, -100);
            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            gameObject.transform.parent = mManagerBaseParent.transform;
            gameObject.transform.localPosition = new Vector3(0, 0, 200);
            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        mNowNewbieTeach = newbieTeach;

        mMeiNvObj.transform.parent.gameObject.SetActive(true);
        mUIRootParent = uiRootParent;

        mHintTexts = hintText;

        if (mHintTexts != null)
        {
            mPressNum = mHintTexts.Length;
        }
        else
        {
            mPressNum = 0;
        }

        mNeedShowHighlightObj = false;

        if (mPressNum > 0)
        {
            mSpritePressHint.gameObject.SetActive(true);
        }
        else
        {
            mSpritePressHint.gameObject.SetActive(false);
        }

        mIsShowHighlightObj = true;

        // Counting restarts at the first text on every open, whatever the previous teach left
        // behind.
        mPressNumNow = 0;
        mDisappearTime = 0;
        gameObject.SetActive(true);
        mLabel_TeachHint.text = GetNowText();
        mHighlightAnim.SetActive(false);
        mHighlightObj = highlightObj;
        // There are three outcomes. No highlight leaves click counting on. A highlight with no
        // texts is shown at once and clicks are ignored. A highlight with texts waits for the
        // clicks in Update.
        if (highlightObj == null)
        {
            mIsShowHighlightObj = false;
        }
        else
        {
            mHighlightObj = highlightObj;
            if (mPressNum == 0)
            {
                ShowHighlightObj();
                mIsShowHighlightObj = true;
                mMeiNvObj.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                mIsShowHighlightObj = false;
            }
        }
    }

    /// <summary>
    /// Highlights an object with no step check, no hint texts and no step change, and always dims
    /// the background.
    /// </summary>
    public void OnlyShowHightLgihtObj(GameObject highlightObj, Transform uiRootParent = null)
    {
        mIsOnlyShowHighlightObj = true;
        mFillBlack = true;
        mMeiNvObj.transform.parent.gameObject.SetActive(false);
        mIsShowHighlightObj = true;
        mHintTexts = null;
        if (uiRootParent != null)
        {
            gameObject.transform.parent = uiRootParent;
            gameObject.transform.localPosition = new Vector3(0, 0, -100);
            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            gameObject.transform.parent = mManagerBaseParent.transform;
            gameObject.transform.localPosition = new Vector3(0, 0, 200);
            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        gameObject.transform.localScale = Vector3.one;
        gameObject.SetActive(true);

        mHighlightObj = highlightObj;
        ShowHighlightObj();
    }

    /// <summary>
    /// Does nothing when there is no object. Otherwise it moves the object under
    /// mHighlightObjParent, setting its position to its own localPosition plus the localPosition of
    /// each ancestor without a UIAnchor. The first UIAnchor found going upward supplies the side
    /// for mHighlightAnchor. For example, an object at (10,0) under a panel at (0,50) under a Left
    /// anchor ends at (10,50,-20) with side Left.
    /// </summary>
    private void ShowHighlightObj()
    {
        if (mHighlightObj != null)
        {
            mSpritePressHint.gameObject.SetActive(false);
            if (mFillBlack)
            {
                mBlackSpr.gameObject.SetActive(true);
            }
            else
            {
                mBlackSpr.gameObject.SetActive(false);
            }

            mHighlightAnchor.side = UIAnchor.Side.Center;

            Vector3 tTotalParentPos = new Vector3(0, 0, 0);
            mBak_Scale = mHighlightObj.transform.localScale;
            mBak_ParentTrans = mHighlightObj.transform.parent;

            mBak_Pos = mHighlightObj.transform.localPosition;
            UIAnchor tUIParent = null;
            bool tFirstFindParent = false;
            // The walk goes up to the scene root, so the sum also includes non-anchor ancestors
            // above the anchor.
            for (Transform tParent = mHighlightObj.transform.parent; tParent != null; tParent = tParent.parent)
            {
                tUIParent = tParent.GetComponent<UIAnchor>();
                if (tUIParent != null)
                {
                    if (tFirstFindParent == false)
                    {
                        mHighlightAnchor.side = tUIParent.side;
                        tFirstFindParent = true;
                    }
                }
                else
                {
                    tTotalParentPos += tParent.localPosition;
                }
            }

            mHighlightObj.transform.parent = mHighlightObjParent;
            mHighlightObj.transform.localScale = mBak_Scale;
            // While the stored step is New_Battle_Property the moved object is mirrored on x,
            // replacing its saved scale; CloseNewbieTeach restores the saved one.
            if (sCheckForTeach(KNewbieTeach.New_Battle_Property))
            {
                mHighlightObj.transform.localScale = new Vector3(-1, 1, 1);
            }
            mHighlightObj.transform.localPosition = mBak_Pos + tTotalParentPos;
            mHighlightObj.transform.localPosition = KUtil.sResetVectorZ(mHighlightObj.transform.localPosition, -20);

            Vector3 tMyPos = mHighlightObj.transform.localPosition;
            tMyPos += mSetFingerOrHintSprOff;
            mSetFingerOrHintSprOff = new Vector3(0, 0, 0);

            // Fixed z values, -20 for the object and -80 for the finger animation, keep their
            // depth order the same wherever the object came from.
            tMyPos.z = -80;
            mHighlightAnim.transform.localPosition = tMyPos;
            mHighlightAnim.SetActive(true);
            mHighlightAnchor.ReCalcPos();

            // NGUI widgets find their panel through the hierarchy, so they must be told after a
            // reparent.
            NGUITools.MarkParentAsChanged(mHighlightObj);
        }
    }

    /// <summary>
    /// Only hides the overlay and runs mCommCallback; it neither restores the highlighted object
    /// nor changes the step.
    /// </summary>
    private void Btncallback_Click(GameObject go)
    {
        gameObject.SetActive(false);
        
        if (mCommCallback != null)
        {
            mCommCallback();
        }
    }

    /// <summary>
    /// Restores the highlighted object to its saved parent, scale and position, then forgets it. It
    /// does not touch mStep.
    /// </summary>
    public void CloseNewbieTeach()
    {
        mCommCallback = null;
        gameObject.SetActive(false);
        gameObject.transform.parent = mManagerBaseParent.transform;
        gameObject.transform.localPosition = new Vector3(0, 0, 200);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        if (mHighlightObj != null)
        {
            mHighlightObj.transform.parent = mBak_ParentTrans;
            mHighlightObj.transform.localScale = mBak_Scale;
            mHighlightObj.transform.localPosition = mBak_Pos;
            NGUITools.MarkParentAsChanged(mHighlightObj);
        }

        mBak_ParentTrans = null;
        mBak_ParentPanel = null;
        mHighlightObj = null;

        // This overrides the earlier reparent to mManagerBaseParent, so the hidden overlay ends up
        // under mConnectPanel at z 200.
        gameObject.transform.parent = mConnectPanel.transform;
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = new Vector3(0, 0, 200);
    }

    public void CloseNewbieTeachWithPlusStep()
    {
        CloseNewbieTeachWithPlusStep(-1);
    }

    /// <summary>
    /// -1 means advance by one. Any other value jumps straight to that step number.
    /// </summary>
    private void CloseNewbieTeachWithPlusStep(int customStep)
    {
        CloseNewbieTeach();
        if (customStep == -1)
        {
            ValvaVio_Caches.sKCharInfo.mStep++;
        }
        else
        {
            ValvaVio_Caches.sKCharInfo.mStep = customStep;
        }
    }

    public bool TryToCloseNewbieTeachWithPlusStep(KNewbieTeach type)
    {
        return TryToCloseNewbieTeachWithPlusStep(type, -1);
    }
    /// <summary>
    /// The step is checked first, so a second call for the same type after a success returns false
    /// and does not advance twice.
    /// </summary>
    public bool TryToCloseNewbieTeachWithPlusStep(KNewbieTeach type, int customStep)
    {
        if (sCheckForTeach(type))
        {
            if (mNoHighlightObjCallback != null)
            {
                mNoHighlightObjCallback();
                mNoHighlightObjCallback = null;
            }
            CloseNewbieTeachWithPlusStep(customStep);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finished once mStep is at or beyond New_Teach_End; larger step values also count as
    /// finished.
    /// </summary>
    public static bool sCheckNewbieFinish()
    {
        if (ValvaVio_Caches.sKCharInfo.mStep >= (int)KNewbieTeach.New_Teach_End)
        {
            return true;
        }
        return false;
    }
}
