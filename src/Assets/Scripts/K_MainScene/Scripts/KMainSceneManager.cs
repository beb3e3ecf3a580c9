/*
 * Runs the main lobby scene. Awake wires each lobby button to a handler, and each handler calls
 * OpenSubPanel with a SubPanel value. OpenSubPanel either opens a window on mSKWindowManager or
 * mAttributeManager, or, on first use, instantiates a module prefab from Resources, caches it in a
 * field and opens it with CloseSubPanel as the close callback. CloseSubPanel and the entry paths
 * call UpdateModuleNumberHint, which recomputes every badge from static caches. Entry runs Start,
 * or CallInitMainScene after a login, then InitMainScene and then OtherInit. Static fields such as
 * sInitSubPanel, sToSigninFlag and shrinkFlag carry requests and state between scene loads, and
 * sInitMainSceneCache fills the caches from a server JSON payload before the scene reads them.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;
using System;
using LitJson;
using SimpleJSON;

/// <summary>
/// Every public reference must be assigned in the Inspector, because Awake and the entry methods
/// dereference the buttons, labels and panels without null checks.
/// </summary>
public class KMainSceneManager : MonoBehaviour
{
    /// <summary>
    /// Seconds without an active newbie teach before Update shows mGO_ToBattlePressHint; at 60
    /// frames per second that is about 120 frames.
    /// </summary>
    public const float TO_BATTLE_DELAY = 2f;
    /// <summary>
    /// Prefab names under Resources path Modules/MainScene, indexed by the integer value of
    /// ExtraPanelModule, so entry n must name the prefab for enum member n and both lists change
    /// together. Example: ExtraPanelModule.Expedition is 13, which selects "15_Panel_Expedition".
    /// </summary>
    private static string[] sPanelModuleName = new string[]{ 
		"Panel_30Day", 
		"Panel_Achievement", 
		"Panel_Activity", 
		"Panel_BlackMarket",
		"Panel_Friends",
		"Panel_Gift",
		"Panel_ItemStore",
		"Panel_Lottery",
		"Panel_MailBox",
		"Panel_Purgatory",
		"Panel_Setting",
		"Panel_DailyQuest",
        "Panel_FirstCharge",
        "15_Panel_Expedition",
        "15_Panel_Expedition_Map",
        "16_Panel_MineArea",
        "16_Panel_MineArea_Map",
        "17_Panel_MineArea_New",
        "17_Panel_MineArea_Map_New"
	};
    public UIButton rareEquipButton;
    /// <summary>
    /// Shown only while the stored newbie step is New_TakeFirstGift; clicking it claims the first
    /// gift from the server.
    /// </summary>
    public GameObject mFirstGiftObj;
    /// <summary>
    /// Seconds accumulated by Update while no newbie teach is showing; it resets to zero whenever
    /// one is.
    /// </summary>
    private float mHintToBattleDelay;
    public GameObject mGO_ToBattlePressHint;
    /// <summary>
    /// Background UI root. The expedition and mine-area map prefabs are parented here, and teach
    /// hints for background buttons are opened relative to its transform.
    /// </summary>
    public GameObject mBGUIRoot;
    public SKWindowManager mSKWindowManager;
    public UIButton mButton_Aoyi;
    public XSPlatform_SDK_Manager mPlatformSDKManager;
    public KEventManagerPanel mKEventPanel;
    public UIButton mButton_Event;
    public KFirstChargePanel mFirstChargePanel;
    public UIButton mButton_FirstCharge;
    public KRatioActivityPanel mRatioActivityPanel;
    public UIButton mButtonRatioActivityHint;
    /// <summary>
    /// Parent for panels loaded through LoadPanelModulePrefab and for the expedition panel.
    /// </summary>
    public GameObject mAllModuleParentGO;
    public GameObject mDebugComps;
    public KChangePassword mChangePasswordPanel;
    public KMainSceneMap mMap;
    public KCharInfoPanelManager mCharInfoPanelManager;
    public KChatRoomManager mChatRoomManager;
    public KConnectPanel connectPanel;
    public KChargePanel mChargePanel;
    public KBlackMarketPanel mBlackMarketPanel;
    public KItemStorePanel mItemStorePanel;
    public KLotteryPanel mLotteryPanel;
    public KFriendPanel mFriendPanel;
    public KMailBoxPanel mMailBoxPanel;
    public KMineAreaPanel mMineAreaPanel;
    public KNewMineAreaPanel mNewMineAreaPanel;
    public KExpeditionPanel mExpeditionPanel;
    public KDailyPanel mDailyQuestPanel;
    public KGiftPanel mGiftPanel;
    public KActivity_MainPanel mActivityMainPanel;
    public KHintNumberLabel mKHintLabel_Activity;
    public KAchievementPanel mAchievementPanel;
    public KPurgatoryMainPanel mPurgatoryPanel;
    public K30DayGiftPanel m30DayGiftPanel;
    public KHintNumberLabel mKHintLabel_30DayGift;
    public KHintNumberLabel mKHintLabel_Achievement;
    /// <summary>
    /// Stays 0 until Update finds the sign-in cache initialised and needing reload; once
    /// SetHintToSinginCtrl stores a non-zero value, Update no longer checks.
    /// </summary>
    private int mHintToSigninCtrl;
    public AttributeManager mAttributeManager;
    /// <summary>
    /// Badge that shows the summed friend, mail and skill hints while the UI is shrunk.
    /// </summary>
    public KHintNumberLabel mKHintLabel_RollButton_All;
    public UIButton shrinkButtonRight;
    public UIButton shrinkButtonLeft;
    public UISprite bottomBarSprite;
    public UIButton mButton_GoSkillPanel;
    public UIButton mButton_GoCharInfoPanel;
    public UIButton mButton_GoFriendsPanel;
    public KHintNumberLabel mKHintLabel_Friend;
    public UIButton mButton_GoConvertHeroPanel;
    public UIButton mButton_GoPetHousePanel;
    public UIButton mButton_Charge;
    public KHintNumberLabel mKHintLabel_Charge;
    public UIButton mButton_MonthlyGold;
    public UIButton mButton_MailBox;
    public KHintNumberLabel mKHintLabel_MailBox;
    public KHintNumberLabel mKHintLabel_SkillHint;
    public UIButton mButton_ToBattle;
    public UIButton mButton_DailyActivity;
    public UIButton mButton_ItemStore;
    public UIButton mButton_Gift;
    public UIButton mButton_Pet;
    public UIButton mButton_ActivityMain;
    public UIButton mButton_Achievement;
    public UIButton mButton_30DayGift;
    public UIButton mButton_DailyQuest;
    public KHintNumberLabel mKHintLabel_DailyQuest;
    public UIButton mButton_BG_BlackMarket;
    public UIButton mButton_BG_Arena;
    public UIButton mButton_BG_Forge;
    public UIButton mButton_BG_MineArea;
    public UIButton mButton_BG_Lottery;
    public UIButton mButton_BG_TrainingRoom;
    public UIButton mButton_BG_Purgatory;
    public UIButton mButton_BG_ConvertRoom;
    public UIButton mButton_BG_Pet;
    public UIButton mButton_BG_RobAoYiClip;
    public UIButton mButton_BG_WorldMatch;
    public UIButton mButton_BG_Guild;
    public GameObject mGo_Anim_Purgatory;
    /// <summary>
    /// Last panel given a CloseSubPanel callback by OpenSubPanel, and the only one CloseAllSubPanel
    /// closes. Cases routed through mAttributeManager, and the Match and TreasureMain windows,
    /// leave it unchanged.
    /// </summary>
    private KSubPanelBase mMyPanelObject;
    /// <summary>
    /// Set when the sign-in panel opens on entry, either from the server's _flag_signin or after a
    /// fresh login. While it is true, OtherInit skips the teach and the queued sub-panel, then
    /// clears it.
    /// </summary>
    [HideInInspector]
    public static bool sToSigninFlag;
    public KSigninAndNoticeCtrlPanel mSigninAndNoticeCtrlPanel;
    public KMoneyTreePanel mMoneyTreePanel;
    public UIButton mButton_MoneyTree;
    public KHintNumberLabel mKHintLabel_MoneyTree;
    /// <summary>
    /// Money-tree uses already spent today, as read from char_moneytree_time. SetTreeModeLabelTime
    /// overwrites it and subtracts it from the panel's daily maximum to get the badge count.
    /// </summary>
    [HideInInspector]
    public static int sActivity_Char_MoneyTreeTime;
    /// <summary>
    /// Decoded by KDataUtil.sDecodeIntData from the single integer daily_ap_rec_data.
    /// </summary>
    [HideInInspector]
    public static bool[] sActive_DailyRecoverFlags;

    /// <summary>
    /// Keys for sLoadPanelModulePrefab; each member's numeric value is its index into
    /// sPanelModuleName.
    /// </summary>
    public enum ExtraPanelModule
    {
        Day30 = 0,
        Achievement,
        Activity,
        BlackMarket,
        Friends,
        Gift,
        ItemStore,
        Lottery,
        MailBox,
        Purgatory,
        Setting,
        DailyQuest,
        KFirstChargePanel,
        Expedition,
        ExpeditionMap,
        MineArea,
        MineAreaMap,
        NewMineArea,
        NewMineAreaMap
    }

    /// <summary>
    /// Every destination OpenSubPanel can open. NONE is ignored, so it also serves as the empty
    /// value of the queued sInitSubPanel.
    /// </summary>
    public enum SubPanel
    {
        NONE = 0,
        NOTICE_AND_SIGNIN,
        BLACK_MARKET,
        MONEY_TREE,
        CHARGE,
        GLOBAL_CHAT,
        ITEM_STORE,
        LOTTERY,
        FRIEND,
        MAILBOX,
        MINEAREA,
        SETTING,
        GIFT,
        ACHIEVEMENT,
        ACTIVITY,
        PURGATORY,
        Day30Gift,
        CHANGE_PASSWORD,
        DAILY_QUEST,
        CHAR_INFO,
        SKILL,
        INVENTORY,
        ARENA,
        FORGE,
        MERCENARY,
        TRANLSATE,
        PET,
        TRAINING_ROOM,
        MONTHLYGOLD,
        RatioActivityHint,
        FirstCharge,
        EventManager,
        AoYi,
        Rob_AoYi_Clip,
        WorldMatch,
        Expedition,
        Guild,
		AC_Battle,
		CountryBattle
    }

    /// <summary>
    /// Sub-panel queued for the next OtherInit. It opens only when neither a sign-in entry nor a
    /// main-scene teach takes precedence, and it is then reset to NONE with parameter 0.
    /// </summary>
    static SubPanel sInitSubPanel = SubPanel.NONE;
    static int sInitSubPanelParam = 0;
    /// <summary>
    /// Queues a panel for the next scene entry with parameter 0; the overload below carries a
    /// caller-chosen parameter through to OpenSubPanel.
    /// </summary>
    public static void sSetInitSubPanel(SubPanel panel)
    {
        sInitSubPanel = panel;
        sInitSubPanelParam = 0;
    }
    public static void sSetInitSubPanel(SubPanel panel,int param)
    {
        sInitSubPanel = panel;
        sInitSubPanelParam = param;
    }

    /// <summary>
    /// Overload that passes parameter 0.
    /// </summary>
    public void OpenSubPanel(SubPanel panel) { OpenSubPanel(panel, 0); }
    /// <summary>
    /// Dispatches on panel. Windows owned by mSKWindowManager or mAttributeManager open directly.
    /// Module panels are created on first use from prefabs, linked to connectPanel and this
    /// manager, deactivated and cached in their field; on every call they are opened with
    /// CloseSubPanel as the close callback. Only some cases forward param: Activity, Charge,
    /// CountryBattle, Forge and AC_Battle. TRANLSATE substitutes 1, and the others ignore it.
    /// </summary>
    public void OpenSubPanel(SubPanel panel,int param)
    {
        if (panel == SubPanel.NONE)
        {
            return;
        }
        switch (panel)
        {
            // Guild shows a fixed message in the simple dialog and opens nothing; TRAINING_ROOM
            // below does the same.
            case SubPanel.Guild:
                {
					connectPanel.mSimpleMessageDialog.SimpleShow("该功能尚未开启！");
                }
				break;
            case SubPanel.WorldMatch:
                {
                    mSKWindowManager.OpenWindow(SKWindowManager.TYPE.Match, CloseSubPanel);
                }
				break;
			case SubPanel.Rob_AoYi_Clip:
                {
                    // The clip window's component is recorded in mMyPanelObject so that
                    // CloseAllSubPanel can close it.
                    mSKWindowManager.OpenWindow(SKWindowManager.TYPE.TreasureClip, CloseSubPanel);
                    mMyPanelObject = mSKWindowManager.treaClip;
                }
				break;
            case SubPanel.AoYi:
                {
                    mSKWindowManager.OpenWindow(SKWindowManager.TYPE.TreasureMain, CloseSubPanel);
                }
                break;
			case SubPanel.CountryBattle:
				{
					// Forwards param to the Country window and records its component for
					// CloseAllSubPanel.
					mSKWindowManager.OpenWindow(SKWindowManager.TYPE.Country, CloseSubPanel,param);
					mMyPanelObject = mSKWindowManager.countryMain;
				}
				break;
            case SubPanel.TRAINING_ROOM:
                {    connectPanel.mSimpleMessageDialog.SimpleShow("该功能尚未开启！");
                }
                break;
            case SubPanel.PET:
                {
                     mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_PET, CloseSubPanel);
                }
                break;
            case SubPanel.ACTIVITY:
                {
                    // First open only: instantiate the module, link it and its invite, slot,
                    // recover and sign-in sub-panels back to connectPanel and this manager, and
                    // leave it inactive until OpenPanel shows it.
                    if (mActivityMainPanel == null)
                    {
                        GameObject objActivityMainPanel = LoadPanelModulePrefab(ExtraPanelModule.Activity);
                        mActivityMainPanel = objActivityMainPanel.GetComponent<KActivity_MainPanel>();
                        mActivityMainPanel.mConnectPanel = this.connectPanel;
                        mActivityMainPanel.mMainSceneManager = this;
                        mActivityMainPanel.gameObject.SetActive(false);


                        mActivityMainPanel.mInviteFriendPanel.mConnectPanel = connectPanel;
                        mActivityMainPanel.mLaoHuJiPanel.mConnectPanel = connectPanel;
                        mActivityMainPanel.mRecoverAPPanel.mMainSceneManager = this;
                        mActivityMainPanel.mSigninPanel.mConnectPanel = connectPanel;

                        // Each of the five level-up components gets a reference back to the
                        // level-up panel that contains it.
                        mActivityMainPanel.mLevelUpPanel.mComp_0.mLevelUpPanel = mActivityMainPanel.mLevelUpPanel;
                        mActivityMainPanel.mLevelUpPanel.mComp_1.mLevelUpPanel = mActivityMainPanel.mLevelUpPanel;
                        mActivityMainPanel.mLevelUpPanel.mComp_2.mLevelUpPanel = mActivityMainPanel.mLevelUpPanel;
                        mActivityMainPanel.mLevelUpPanel.mComp_3.mLevelUpPanel = mActivityMainPanel.mLevelUpPanel;
                        mActivityMainPanel.mLevelUpPanel.mComp_4.mLevelUpPanel = mActivityMainPanel.mLevelUpPanel;
                    }
                    mMyPanelObject = mActivityMainPanel;
                    // BtnCallback_ActivityMain passes -1 here; a queued ACTIVITY entry passes its
                    // stored parameter.
                    mActivityMainPanel.OpenPanel(CloseSubPanel, param);
                }
                break;

            case SubPanel.CHANGE_PASSWORD:
                {
                    mMyPanelObject = mChangePasswordPanel;
                    mChangePasswordPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.DAILY_QUEST:
                {
                    if (mDailyQuestPanel == null)
                    {
                        GameObject objDailyPanel = LoadPanelModulePrefab(ExtraPanelModule.DailyQuest);
                        mDailyQuestPanel = objDailyPanel.GetComponent<KDailyPanel>();
                        mDailyQuestPanel.mConnectPanel = this.connectPanel;
                        mDailyQuestPanel.mMainSceneManager = this;
                        mDailyQuestPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mDailyQuestPanel;
                    // Opened through the base type, whereas the other cases call their concrete
                    // field.
                    mMyPanelObject.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.ACHIEVEMENT:
                {
                    if (mAchievementPanel == null)
                    {
                        GameObject objAchievementPanel = LoadPanelModulePrefab(ExtraPanelModule.Achievement);
                        mAchievementPanel = objAchievementPanel.GetComponent<KAchievementPanel>();
                        mAchievementPanel.mConnectPanel = this.connectPanel;
                        mAchievementPanel.mMainSceneManager = this;
                        mAchievementPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mAchievementPanel;
                    mAchievementPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.PURGATORY:
                {
                    if (mPurgatoryPanel == null)
                    {
                        GameObject objPurgatoryPanel = LoadPanelModulePrefab(ExtraPanelModule.Purgatory);
                        mPurgatoryPanel = objPurgatoryPanel.GetComponent<KPurgatoryMainPanel>();
                        mPurgatoryPanel.mConnectPanel = this.connectPanel;
                        mPurgatoryPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mPurgatoryPanel;
                    mPurgatoryPanel.OpenPanel(CloseSubPanel);
                    // The level-up frame reference is reassigned after OpenPanel, on every open.
                    mPurgatoryPanel.mLevelUpFrame = connectPanel.mLevelupFrame;
                }
                break;

            case SubPanel.Expedition:
                {
                    if (mExpeditionPanel == null)
                    {
                        // Expedition loads two prefabs: the panel goes under mAllModuleParentGO at
                        // z 250, and its map goes under mBGUIRoot at z 200. The map is linked to
                        // the panel through expeditionGroundComps.
                        GameObject objPanelExpedition = sLoadPanelModulePrefab(ExtraPanelModule.Expedition, mAllModuleParentGO, 250f);
                        mExpeditionPanel = objPanelExpedition.GetComponent<KExpeditionPanel>();
                        mExpeditionPanel.gameObject.SetActive(false);

                        objPanelExpedition = sLoadPanelModulePrefab(ExtraPanelModule.ExpeditionMap, mBGUIRoot, 200f);
                        mExpeditionPanel.expeditionGroundComps = objPanelExpedition;

                    }
                    mMyPanelObject = mExpeditionPanel;
                    mExpeditionPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.MINEAREA:
                {
                    // MINEAREA uses the NewMineArea and NewMineAreaMap prefabs; the MineArea and
                    // MineAreaMap entries and mMineAreaPanel are not touched here.
                    if (mNewMineAreaPanel == null)
                    {
                        GameObject objPanelMineArea = LoadPanelModulePrefab(ExtraPanelModule.NewMineArea);
                        mNewMineAreaPanel = objPanelMineArea.GetComponent<KNewMineAreaPanel>();
                        mNewMineAreaPanel.gameObject.SetActive(false);

                        objPanelMineArea = sLoadPanelModulePrefab(ExtraPanelModule.NewMineAreaMap, mBGUIRoot, -100f);
                        mNewMineAreaPanel.mMineAreaComps = objPanelMineArea;
                        // Children are found by name under GroundComps. If GroundComps,
                        // AreaCharData_0_Self, MineArea or BuffEffect is renamed in the map
                        // prefab, FindChild returns null and these lines throw.
                        mNewMineAreaPanel.mSelfMineAreaCharData = objPanelMineArea.transform.FindChild("GroundComps").FindChild("AreaCharData_0_Self").GetComponent<KNewMineAreaCharData>();
                        mNewMineAreaPanel.mOBJ_MineArea = objPanelMineArea.transform.FindChild("GroundComps").FindChild("MineArea").gameObject;
                        mNewMineAreaPanel.defenceEffectInMap = objPanelMineArea.transform.FindChild("GroundComps").FindChild("AreaCharData_0_Self").FindChild("BuffEffect").GetComponent<UISprite>();

                    }
                    mMyPanelObject = mNewMineAreaPanel;
                    mNewMineAreaPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.Day30Gift:
                {
                    if (m30DayGiftPanel == null)
                    {
                        GameObject objPanelMineArea = LoadPanelModulePrefab(ExtraPanelModule.Day30);
                        m30DayGiftPanel = objPanelMineArea.GetComponent<K30DayGiftPanel>();
                        m30DayGiftPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = m30DayGiftPanel;
                    m30DayGiftPanel.OpenPanel(CloseSubPanel);
                }
                break;


            case SubPanel.GIFT:
                {
                    if (mGiftPanel == null)
                    {
                        GameObject objGiftPanel = LoadPanelModulePrefab(ExtraPanelModule.Gift);
                        mGiftPanel = objGiftPanel.GetComponent<KGiftPanel>();
                        mGiftPanel.mConnectPanel = this.connectPanel;
                        mGiftPanel.mMainSceneManager = this;
                        mGiftPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mGiftPanel;
                    mGiftPanel.OpenPanel(CloseSubPanel);
                }
                break;
            case SubPanel.TRANLSATE:
                {
                    // The caller's param is replaced with 1 before the translate window is
                    // entered.
                    param = 1;
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_TRANSLATE, param, CloseSubPanel);
                    break;
                }
            case SubPanel.MERCENARY:
                {
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_MERCENARY, CloseSubPanel);
                }
                break;
            case SubPanel.FORGE:
                {
                    // param arrives from BtnCallback_BG_Forge as 1 or 0, depending on the
                    // character level.
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_FORGE, param, CloseSubPanel);
                }
                break;
            case SubPanel.MAILBOX:
                {
                    if (mMailBoxPanel == null)
                    {
                        GameObject objMailBoxPanel = LoadPanelModulePrefab(ExtraPanelModule.MailBox);
                        mMailBoxPanel = objMailBoxPanel.GetComponent<KMailBoxPanel>();
                        mMailBoxPanel.mConnectPanel = this.connectPanel;
                        mMailBoxPanel.mMainSceenManager = this;
                        mMailBoxPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mMailBoxPanel;
                    mMailBoxPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.FRIEND:
                {
                    if (mFriendPanel == null)
                    {
                        GameObject objFriendPanel = LoadPanelModulePrefab(ExtraPanelModule.Friends);
                        mFriendPanel = objFriendPanel.GetComponent<KFriendPanel>();
                        mFriendPanel.mConnectPanel = this.connectPanel;
                        mFriendPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mFriendPanel;
                    mFriendPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.LOTTERY:
                {
                    if (mLotteryPanel == null)
                    {
                        GameObject objLotteryPanel = LoadPanelModulePrefab(ExtraPanelModule.Lottery);
                        mLotteryPanel = objLotteryPanel.GetComponent<KLotteryPanel>();
                        mLotteryPanel.mConnectPanel = this.connectPanel;
                        mLotteryPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mLotteryPanel;
                    mLotteryPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.ITEM_STORE:
                {
                    if (mItemStorePanel == null)
                    {
                        GameObject objItemStorePanel = LoadPanelModulePrefab(ExtraPanelModule.ItemStore);
                        mItemStorePanel = objItemStorePanel.GetComponent<KItemStorePanel>();

                        mItemStorePanel.mConnectPanel = this.connectPanel;
                        mItemStorePanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mItemStorePanel;
                    mItemStorePanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.BLACK_MARKET:
                {
                    if (mBlackMarketPanel == null)
                    {
                        GameObject objBlackMarketPanel = LoadPanelModulePrefab(ExtraPanelModule.BlackMarket);
                        mBlackMarketPanel = objBlackMarketPanel.GetComponent<KBlackMarketPanel>();

                        mBlackMarketPanel.mConnectPanel = this.connectPanel;
                        mBlackMarketPanel._mCharInfoPanelManager = this.mCharInfoPanelManager;
                        mBlackMarketPanel.gameObject.SetActive(false);
                    }
                    mMyPanelObject = mBlackMarketPanel;
                    mBlackMarketPanel.OpenPanel(CloseSubPanel);
                }
                break;

            case SubPanel.MONEY_TREE:
                {
                    // 聚宝盆面板永远重新打开
                    mMyPanelObject = mMoneyTreePanel;
                    // Passes today's used count from sActivity_Char_MoneyTreeTime on every open.
                    mMoneyTreePanel.OpenPanel(sActivity_Char_MoneyTreeTime, CloseSubPanel);
                }
                break;

            case SubPanel.NOTICE_AND_SIGNIN:
                {
                    {
                        mMyPanelObject = mSigninAndNoticeCtrlPanel;
                        // When the cached sign-in data must be reloaded, the panel opens only in
                        // NCDCallback_GetSigninData after the server replies; otherwise it opens
                        // at once with false.
                        if (ValvaVio_Caches.sSigninCache.IsNeedReload())
                        {
                            this.connectPanel.Connect(NetAction.GET_SIGNIN_DATA, null, NCDCallback_GetSigninData);
                        }
                        else
                        {
                            mSigninAndNoticeCtrlPanel.OpenPanel(CloseSubPanel, false);
                        }
                    }
                }
                break;

            case SubPanel.CHARGE:
                {
                    // The SDK manager receives the charge panel before the panel opens.
                    mPlatformSDKManager.mChargePanel = this.mChargePanel;
                    mMyPanelObject = mChargePanel;
                    mChargePanel.OpenPanel(CloseSubPanel, param);
                }
                break;
            case SubPanel.FirstCharge:
                {
                    if(mFirstChargePanel == null)
                    {
                        GameObject obj = LoadPanelModulePrefab(ExtraPanelModule.KFirstChargePanel);
                        mFirstChargePanel = obj.GetComponent<KFirstChargePanel>();
                        mFirstChargePanel.gameObject.SetActive(false);
                    }
                    mFirstChargePanel.OpenPanel(CloseSubPanel);
                    mMyPanelObject = mFirstChargePanel;
                }
                break;
            case SubPanel.EventManager:
                {
                    mKEventPanel.OpenPanel(CloseSubPanel);
                    mMyPanelObject = mKEventPanel;
                }
                break;
            case SubPanel.RatioActivityHint:
                {
                    mRatioActivityPanel.OpenPanel(CloseSubPanel);
                    mMyPanelObject = mRatioActivityPanel;
                }
                break;

            case SubPanel.SKILL:
                {
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_SKILL, CloseSubPanel);
                }
                break;
            case SubPanel.INVENTORY:
                {
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_INVENTORY, CloseSubPanel);
                }
                break;
            case SubPanel.CHAR_INFO:
                {
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE, CloseSubPanel);
                }
                break;
            case SubPanel.ARENA:
                {
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ARENA, CloseSubPanel);
                }
                break;
            case SubPanel.MONTHLYGOLD:
                {
                    mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_MONTH, CloseSubPanel);
                }
                break;
			case SubPanel.AC_Battle:
				{
					mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_AC_BATTLE,param, CloseSubPanel);
				}
				break;
        }

    }
    /// <summary>
    /// Loads a module under mAllModuleParentGO at z -100; the expedition and map prefabs use
    /// sLoadPanelModulePrefab directly with other parents and depths.
    /// </summary>
    GameObject LoadPanelModulePrefab(ExtraPanelModule module)
    {
        return sLoadPanelModulePrefab(module, mAllModuleParentGO, -100f);
    }
    /// <summary>
    /// Resolves module to its prefab name, instantiates the prefab under parent with local position
    /// (0, 0, zOff) and unit scale, and returns the instance. Example: NewMineAreaMap, index 18,
    /// loads Modules/MainScene/17_Panel_MineArea_Map_New. Resources.UnloadUnusedAssets runs after
    /// the template reference is dropped, and only the instance is kept.
    /// </summary>
    public static GameObject sLoadPanelModulePrefab(ExtraPanelModule module, GameObject parent, float zOff)
    {
        string panelName = sPanelModuleName[(int)module];

        GameObject obj1 = Resources.Load("Modules/MainScene/" + panelName) as GameObject; 
        GameObject obj = GameObject.Instantiate(obj1) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = new Vector3(0f, 0f, zOff);
        obj.transform.localScale = Vector3.one;
        obj1 = null;
        Resources.UnloadUnusedAssets();
        return obj;
    }

    /// <summary>
    /// Close callback for every panel OpenSubPanel opens. It resumes real-time notices and
    /// recomputes all badges, so counts changed inside a panel appear once the panel closes.
    /// </summary>
    void CloseSubPanel()
    {
        this.connectPanel.mRealTimeNoticeManager.ResumeNotice();

        UpdateModuleNumberHint();
    }

    /// <summary>
    /// Binds each button's NGUI click to a handler. The handler, not the field name, decides the
    /// target: mButton_GoCharInfoPanel opens INVENTORY, mButton_BG_ConvertRoom opens TRANLSATE,
    /// mButton_BG_Pet opens AC_Battle, mButton_BG_TrainingRoom opens CountryBattle and
    /// mButton_BG_Purgatory opens Expedition.
    /// </summary>
    void Awake()
    {
        UIEventListener.Get(shrinkButtonRight.gameObject).onClick = BtnCallback_Shrink;
        UIEventListener.Get(shrinkButtonLeft.gameObject).onClick = BtnCallback_Shrink;

        UIEventListener.Get(mButton_GoSkillPanel.gameObject).onClick = BtnCallback_GoSkillPanel;
        UIEventListener.Get(mButton_GoCharInfoPanel.gameObject).onClick = BtnCallback_LeftButtom_Inv;
        UIEventListener.Get(mButton_GoFriendsPanel.gameObject).onClick = BtnCallback_GoFriendsPanel;
        UIEventListener.Get(mButton_GoConvertHeroPanel.gameObject).onClick = BtnCallback_GoConvertHeroPanel;
        UIEventListener.Get(mButton_GoPetHousePanel.gameObject).onClick = BtnCallback_GoPetHousePanel;

        UIEventListener.Get(mButton_ToBattle.gameObject).onClick = BtnCallback_ToBattle;
        UIEventListener.Get(mButton_MoneyTree.gameObject).onClick = BtnCallback_MoneyTree;
        UIEventListener.Get(mButton_Charge.gameObject).onClick = BtnCallback_Charge;
        UIEventListener.Get(mButton_MonthlyGold.gameObject).onClick = BtnCallback_MonthlyGold;

        UIEventListener.Get(mButton_BG_BlackMarket.gameObject).onClick = BtnCallback_BG_BlackMarket;
        UIEventListener.Get(mButton_BG_Arena.gameObject).onClick = BtnCallback_BG_Arena;
        UIEventListener.Get(mButton_BG_Forge.gameObject).onClick = BtnCallback_BG_Forge;
        UIEventListener.Get(mButton_BG_MineArea.gameObject).onClick = BtnCallback_BG_MineArea;
        UIEventListener.Get(mButton_ItemStore.gameObject).onClick = BtnCallback_ItemStore;
        UIEventListener.Get(mButton_BG_Lottery.gameObject).onClick = BtnCallback_Lottery;
        UIEventListener.Get(mButton_DailyActivity.gameObject).onClick = BtnCallback_DailyActivity;
        UIEventListener.Get(mButton_MailBox.gameObject).onClick = BtnCallback_MailBox;
        UIEventListener.Get(mButton_BG_ConvertRoom.gameObject).onClick = BtnCallback_Translate;
        UIEventListener.Get(mButton_BG_Pet.gameObject).onClick = BtnCallback_BG_Pet;
        UIEventListener.Get(mButton_BG_RobAoYiClip.gameObject).onClick = BtnCallback_RobAoYiClip;
        UIEventListener.Get(mButton_BG_WorldMatch.gameObject).onClick = BtnCallback_WorldMatch;
        UIEventListener.Get(mButton_BG_Guild.gameObject).onClick = BtnCallback_Guild;

        UIEventListener.Get(mButton_Gift.gameObject).onClick = BtnCallback_Gift;
        UIEventListener.Get(mFirstGiftObj.gameObject).onClick = BtnCallback_FirstGift;
        UIEventListener.Get(mButton_ActivityMain.gameObject).onClick = BtnCallback_ActivityMain;
        UIEventListener.Get(mButton_Achievement.gameObject).onClick = BtnCallback_Achievement;
        UIEventListener.Get(rareEquipButton.gameObject).onClick = BtnCallback_RareEquip;

        UIEventListener.Get(mButton_Pet.gameObject).onClick = BtnCallback_Pet;
        UIEventListener.Get(mButton_BG_TrainingRoom.gameObject).onClick = BtnCallback_TrainingRoom;

        UIEventListener.Get(mButton_BG_Purgatory.gameObject).onClick = BtnCallback_Purgatory;

        UIEventListener.Get(mButton_30DayGift.gameObject).onClick = BtnCallback_30DayGift;
        UIEventListener.Get(mButton_DailyQuest.gameObject).onClick = BtnCallback_DailyQuest;

        UIEventListener.Get(mButtonRatioActivityHint.gameObject).onClick = BtnCallback_RatioActivity;

        UIEventListener.Get(mButton_FirstCharge.gameObject).onClick = BtnCallback_FirstCharge;

        UIEventListener.Get(mButton_Event.gameObject).onClick = BtnCallback_Event;

        UIEventListener.Get(mButton_Aoyi.gameObject).onClick = BtnCallback_Aoyi;
    }

    /// <summary>
    /// When shrinkFlag is set, puts the UI into the shrunk layout without animating. Each listed
    /// object jumps to its tween's 'to' end, and from and to are swapped so that the next forward
    /// play runs back toward the expanded layout. Objects with a TweenAlpha are also made
    /// transparent and deactivated. With shrinkFlag false, it only zeroes the rolled-up badge.
    /// </summary>
    void InitUIShrink()
    {
        if (shrinkFlag)
        {
            GameObject[] objs = new GameObject[]{
				shrinkButtonLeft.gameObject,
				mButton_GoCharInfoPanel.gameObject,
				mButton_Pet.gameObject,
				mButton_GoSkillPanel.gameObject,
                mButton_Aoyi.gameObject,
				mButton_GoFriendsPanel.gameObject,
				rareEquipButton.gameObject,
				mButton_ItemStore.gameObject,
				mButton_MailBox.gameObject,
				shrinkButtonRight.gameObject,
			};

            for (int i = 0; i < objs.Length; i++)
            {
                TweenAlpha ta = objs[i].GetComponent<TweenAlpha>();
                if (ta != null)
                {
                    float f = ta.from;
                    ta.from = ta.to;
                    ta.to = f;
                    UISprite spr = objs[i].GetComponent<UISprite>();
                    if (spr != null)
                    {
                        objs[i].GetComponent<UISprite>().alpha = 0f;
                    }

                    objs[i].gameObject.SetActive(false);
                }
                TweenPosition tp = objs[i].GetComponent<TweenPosition>();
                if (tp != null)
                {
                    objs[i].transform.localPosition = tp.to;
                    Vector3 v = tp.from;
                    tp.from = tp.to;
                    tp.to = v;
                }
            }

            // Because forward and reverse were swapped, DisableAfterForward on the right button's
            // UIButtonTweens becomes DisableAfterReverse, so objects are still disabled at the
            // same visual end.
            UIButtonTween[] comps = shrinkButtonRight.GetComponents<UIButtonTween>();
            for (int i = 0; i < comps.Length; i++)
            {
                if ((comps[i].disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterForward))
                {
                    comps[i].disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse;
                }
            }

            // The bottom bar's scale, the right button's bg child rotation and the left button's
            // rotation get the same jump to 'to' followed by a from/to swap.
            TweenScale ts = bottomBarSprite.GetComponent<TweenScale>();
            bottomBarSprite.transform.localScale = ts.to;
            Vector3 vec = ts.from;
            ts.from = ts.to;
            ts.to = vec;

            TweenRotation tr = shrinkButtonRight.GetComponentInChildren<TweenRotation>();
            Transform fixRotTrans = shrinkButtonRight.transform.FindChild("bg");
            fixRotTrans.localRotation = Quaternion.Euler(tr.to);
            Vector3 vec2 = tr.from;
            tr.from = tr.to;
            tr.to = vec2;

            tr = shrinkButtonLeft.GetComponent<TweenRotation>();
            shrinkButtonLeft.transform.localRotation = Quaternion.Euler(tr.to);
            vec2 = tr.from;
            tr.from = tr.to;
            tr.to = vec2;

            // Refreshes the NGUI panel so that the alpha, position and rotation values written
            // directly are redrawn.
            shrinkButtonRight.GetComponentInChildren<UISprite>().panel.Refresh();


            // Badges are refreshed in shrunk mode, which fills the rolled-up label.
            UpdateModuleNumberHint();
        }
        else
        {
            mKHintLabel_RollButton_All.SetNumber(0);
        }
    }

    /// <summary>
    /// If KDebug is not initialised, the scene was started directly: it bootstraps with the debug
    /// character uid and sets GAME_MAIN as the next scene instead of calling InitMainScene. On both
    /// paths it registers itself with KCoreManager and runs OtherInit.
    /// </summary>
    private void Start()
    {
        if (KDebug.sIsInited == false)
        {
            long player_index = XSDebug.MAINSCENE_DEBUG_CHAR_UID;
            KDebug.InitKCoreManagerAssetLoader(player_index, this);

            // 背景加载进度过慢则会被一直断开重新登录
            KCoreManager.GetInst().mBackgroundAutoConnectDelay = 10;
            KCoreManager.GetInst().mBackgroundAutoConnectRate = 15;

            KLoadManager.sNextScene = XS_Scene.GAME_MAIN;
            UnityEngine.Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!Debug Main Scene!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        }
        else
        {
            InitMainScene();
        }

        KCoreManager.GetInst().mMainSceneManager = this;

        OtherInit();
    }


    /// <summary>
    /// Closes the single panel recorded in mMyPanelObject, then closes any attribute-manager window
    /// by entering WINDOW_NONE.
    /// </summary>
    public void CloseAllSubPanel()
    { 
        if( this.mMyPanelObject != null )
        { 
            this.mMyPanelObject.ClosePanel();
        }

        mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);

    }

    /// <summary>
    /// when login success
    /// </summary>
    public void CallInitMainScene()
    {
        // Follows the same order as Start's normal path, but first clears open panels and dialogs;
        // afterwards it also refreshes the character info panel from cache and reinitialises the
        // map.
        CloseAllSubPanel();
        connectPanel.mSimpleMessageDialog.Close(null);
        connectPanel.messageDialog.CloseDialogInst();

        InitMainScene();

        OtherInit();

        mCharInfoPanelManager.InitCharInfoPanelByCache();
		mMap.MapInit();
    }

    /// <summary>
    /// Shared tail of every entry: it resolves which popup opens, chooses the shrink layout and
    /// toggles level-gated buttons. It must run after InitMainScene, which may set sToSigninFlag.
    /// </summary>
    private void OtherInit()
    {
        mDebugComps.SetActive(false);
        KLoadManager.sSetCameraFadeOut();
        mMap.transform.localPosition = KUtil.sResetVectorX(mMap.transform.localPosition, -64);

		if (sToSigninFlag == false)
		{
            // Queues CHANGE_PASSWORD when the account-system check passes, the level reaches
            // mRandAccHintLevel, nothing else is queued, newbie teaching is finished and
            // mRandomAccFlag is 1.
            if (XSPlatform_SDK_Manager.sCheckOurAccSystem() && ValvaVio_Caches.sCharData.mLevel >= KCoreManager.inst.mRandAccHintLevel &&
                sInitSubPanel == SubPanel.NONE && KNewbieTeachManager.sCheckNewbieFinish() && KCoreManager.GetInst().mRandomAccFlag == 1)
            {
                sInitSubPanel = SubPanel.CHANGE_PASSWORD;
            }
            // A main-scene teach step takes precedence, so the queued panel opens only when
            // TryToOpenMainSceneTeach returns false; OpenSubPanel ignores NONE.
            bool ret = TryToOpenMainSceneTeach();
			if (ret == false)
			{
				OpenSubPanel(sInitSubPanel, sInitSubPanelParam);
			}
		}
		// Cleared unconditionally, so a queued panel or sign-in entry is consumed once even when
		// it was skipped.
		sInitSubPanel = SubPanel.NONE;
		sInitSubPanelParam = 0;
		sToSigninFlag = false;
        // The expanded layout is forced while a newbie teach is active or the step is before
        // New_TakeFirstGift; InitUIShrink then takes its non-shrunk branch.
        bool autoShrink = this.connectPanel.mNewbieTeachManager.gameObject.activeSelf;
        if (ValvaVio_Caches.sKCharInfo.mStep < (int)KNewbieTeachManager.KNewbieTeach.New_TakeFirstGift)
        {
            autoShrink = true;
        }
        if (autoShrink)
        {
            shrinkFlag = false;
        }
        InitUIShrink();

        if (KGameData.sJsObjData_GameStaticValues != null)
        {
            // The daily-quest button shows from level DAY_MISSION_OPEN - 1. Example: a value of 10
            // gives 9, so level 8 hides the button and level 9 shows it. Without loaded static
            // values, the button keeps its current state.
            int userLevel = KGameData.sJsObjData_GameStaticValues["DAY_MISSION_OPEN"].toInt() - 1;
            if (ValvaVio_Caches.sCharData.mLevel < userLevel)
            {
                this.mButton_DailyQuest.gameObject.SetActive(false);
            }
            else
            {
                this.mButton_DailyQuest.gameObject.SetActive(true);
            }
        }
        mDebugComps.gameObject.SetActive(false);

        if (KCoreManager.sGetConnectPanel() != null)
        {
            // Opens the temporary notice panel with the cached notice content whenever a connect
            // panel is available.
            KCoreManager.sGetConnectPanel().tempNoticePanel.OpenPanel(ValvaVio_Caches.sTempNoticeContent);
        }
    }

    void BtnCallback_SigninAndNotice(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.NOTICE_AND_SIGNIN);
    }

    void BtnCallback_MailBox(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.MAILBOX);
    }

    void BtnCallback_Translate(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.TRANLSATE);
    }

    void BtnCallback_Gift(GameObject go)
    {
        this.OpenSubPanel(SubPanel.GIFT);
    }

    void BtnCallback_FirstGift(GameObject go)
    {
        // Claims the first gift using the fixed request body from GNID_FirstGift;
        // NCDCallback_FirstGift handles the reply.
        connectPanel.Connect(NetAction.TAKE_GIFT, new GetNetActionData(GNID_FirstGift), NCDCallback_FirstGift);
    }
    /// <summary>
    /// Shows the award string, reloads character data from the reply, flags the inventory for
    /// reload, and hands New_TakeFirstGift and the New_LotteryKiss_Init step to the teach manager.
    /// It then opens whichever main-scene teach the resulting step selects.
    /// </summary>
    public void NCDCallback_FirstGift(JsonData jsonData)
    {
        string award_data = jsonData["award_data"].GetString();
        KAwardShowUnit.sShowAwardUnit(award_data);
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        Summer_Cache.inventoryData.mReloadFlag = true;
        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_TakeFirstGift, (int)KNewbieTeachManager.KNewbieTeach.New_LotteryKiss_Init);
        TryToOpenMainSceneTeach();
    }
    string GNID_FirstGift()
    {
        JSONClass json = new JSONClass();
        json["gift_id"].AsLong = -1000;
        return json.ToJsonString();
    }

    void BtnCallback_ActivityMain(GameObject go)
    {
        this.OpenSubPanel(SubPanel.ACTIVITY, -1);
    }

    void BtnCallback_Achievement(GameObject go)
    {
        this.OpenSubPanel(SubPanel.ACHIEVEMENT);
    }
    void BtnCallback_RareEquip(GameObject go)
    {
        connectPanel.mSimpleMessageDialog.SimpleShow("该功能尚未开启！");
    }
    void BtnCallback_Pet(GameObject go)
    {
        this.OpenSubPanel(SubPanel.PET);
    }
    /// <summary>
    /// The background pet button opens AC_Battle with -1 as its parameter.
    /// </summary>
    void BtnCallback_BG_Pet(GameObject go)
    {
        this.OpenSubPanel(SubPanel.AC_Battle, -1);
    }

    void BtnCallback_RobAoYiClip(GameObject go)
    {
        this.OpenSubPanel(SubPanel.Rob_AoYi_Clip);
    }
    void BtnCallback_WorldMatch(GameObject go)
    {
        this.OpenSubPanel(SubPanel.WorldMatch);
    }
    void BtnCallback_Guild(GameObject go)
    {
        this.OpenSubPanel(SubPanel.Guild);
    }

    /// <summary>
    /// The training-room button opens CountryBattle with parameter 0.
    /// </summary>
    void BtnCallback_TrainingRoom(GameObject go)
    {
		this.OpenSubPanel(SubPanel.CountryBattle);
    }

    /// <summary>
    /// The purgatory button opens Expedition, gated at TOWER_LV_LIMIT - 1. Example: a limit of 20
    /// gives 19, so level 18 sees the localized requirement text with 20 inserted, and level 19 or
    /// higher opens the panel.
    /// </summary>
    void BtnCallback_Purgatory(GameObject go)
    {
        int levelLimit = KGameData.sJsObjData_GameStaticValues["TOWER_LV_LIMIT"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel < levelLimit)
        {
            string levelStr = KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", new string[] { (levelLimit + 1) + "" });
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(levelStr);
        }
        else
        {
            this.OpenSubPanel(SubPanel.Expedition);
        }
    }

    /// <summary>
    /// Applies the same kind of gate with MINE_LV_LIMIT before opening MINEAREA.
    /// </summary>
    public void BtnCallback_BG_MineArea(GameObject obj)
    {
        int levelLimit = KGameData.sJsObjData_GameStaticValues["MINE_LV_LIMIT"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel < levelLimit)
        {
            string levelStr = KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", new string[] { (levelLimit + 1) + "" });
            KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow(levelStr);
        }
        else
        {
            this.OpenSubPanel(SubPanel.MINEAREA);
        }
    }

    void BtnCallback_30DayGift(GameObject go)
    {
        this.OpenSubPanel(SubPanel.Day30Gift);
    }

    void BtnCallback_DailyQuest(GameObject go)
    {
        this.OpenSubPanel(SubPanel.DAILY_QUEST);
    }

    void BtnCallback_RatioActivity(GameObject go)
    {
        this.OpenSubPanel(SubPanel.RatioActivityHint);
    }

    void BtnCallback_FirstCharge(GameObject go)
    {
        this.OpenSubPanel(SubPanel.FirstCharge);
    }

    void BtnCallback_Event(GameObject go)
    {
        this.OpenSubPanel(SubPanel.EventManager);
    }

    void BtnCallback_Aoyi(GameObject go)
    {
        this.OpenSubPanel(SubPanel.AoYi);
    }
    /// <summary>
    /// Reads _flag_signin before initialising the sign-in cache from the same reply. A positive
    /// value opens the panel with true; zero or a negative value opens it with false.
    /// </summary>
    void NCDCallback_GetSigninData(JsonData jsonData)
    {
        bool isNeedOpen = jsonData["_flag_signin"].toInt() > 0;
        ValvaVio_Caches.sSigninCache.Init(jsonData);
        if (isNeedOpen)
        {
            mSigninAndNoticeCtrlPanel.OpenPanel(CloseSubPanel, true);
        }
        else
        {
            mSigninAndNoticeCtrlPanel.OpenPanel(CloseSubPanel, false);
        }
    }

    public void BtnCallback_DailyActivity(GameObject obj)
    {
    }

    public void BtnCallback_BG_BlackMarket(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.BLACK_MARKET);
    }

    public void BtnCallback_ItemStore(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.ITEM_STORE);
    }
    
    public void BtnCallback_Lottery(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.LOTTERY);
    }

    public void BtnCallback_BG_Arena(GameObject obj)
    {
		this.OpenSubPanel(SubPanel.ARENA);
    
    }

    /// <summary>
    /// Forge receives 1 while level + 1 is below STRENGTHEN_LEVEL, else 0. Example: with a value of
    /// 10, level 8 gives 9 &lt; 10 and passes 1, while level 9 gives 10 and passes 0.
    /// </summary>
    public void BtnCallback_BG_Forge(GameObject obj)
    {
        if (ValvaVio_Caches.sCharData.mLevel + 1 < KGameData.sJsObjData_GameStaticValues["STRENGTHEN_LEVEL"].toInt())
        {
            OpenSubPanel(SubPanel.FORGE, 1);
        }
        else
        {
            OpenSubPanel(SubPanel.FORGE, 0);
        }
    }

    public void BtnCallback_LeftButtom_Inv(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.INVENTORY);
    }

    public void BtnCallback_GoSkillPanel(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.SKILL);
    }

    /// <summary>
    /// Static, so the shrunk state survives reloading the scene; BtnCallback_Shrink also stores it
    /// in PlayerPrefs under the UI_SHRINK key.
    /// </summary>
    static public bool shrinkFlag = false;
    /// <summary>
    /// Handles both shrink buttons. A click on the object named 00_SortButtonLeft also plays every
    /// UIButtonTween on the right button forward. It then toggles shrinkFlag, hides the four
    /// individual badges when shrinking or zeroes the rolled-up badge when expanding, and stores 1
    /// or 0.
    /// </summary>
    void BtnCallback_Shrink(GameObject go)
    {
        if (go.name.CompareTo("00_SortButtonLeft") == 0)
        {
            UIButtonTween[] coms = shrinkButtonRight.GetComponents<UIButtonTween>();
            for (int i = 0; i < coms.Length; i++)
            {
                coms[i].Play(true);
            }
        }

        shrinkFlag = !shrinkFlag;
        if (shrinkFlag == true)
        {
            mKHintLabel_MailBox.gameObject.SetActive(false);
            mKHintLabel_SkillHint.gameObject.SetActive(false);
            mKHintLabel_Friend.gameObject.SetActive(false);
            mKHintLabel_Achievement.gameObject.SetActive(false);
        }
        else
        {
            mKHintLabel_RollButton_All.SetNumber(0);
        }

        PlayerPrefs.SetInt(
            KCoreManager.sGetPersistDataKey(Local_Persist_Key.UI_SHRINK), 
            ( shrinkFlag ? 1 : 0 ) );
    }

    /// <summary>
    /// The rolled-up count is friend requests plus the mail counter plus the skill hint flag; the
    /// achievement count is not included. Example: 2 + 3 + 1 shows 6. When the UI is expanded, it
    /// recomputes all badges instead.
    /// </summary>
    void ShrinkFinish()
    {
        if (shrinkFlag == true)
        {
            int allHintNum = 0;
            allHintNum += ValvaVio_Caches.sFriendRequestNum;
            allHintNum += ValvaVio_Caches.sCounterCache.mMailBox;
            allHintNum += ValvaVio_Caches.sSkillHintFlag;
            mKHintLabel_RollButton_All.SetNumber(allHintNum);
        }
        else
        {
            UpdateModuleNumberHint();
        }
    }
    public void BtnCallback_GoCharInfoPanel(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.CHAR_INFO);
    }

    public void BtnCallback_GoFriendsPanel(GameObject obj)
    {
        this.OpenSubPanel(SubPanel.FRIEND);
    }

    public void BtnCallback_GoConvertHeroPanel(GameObject obj)
    {
    }

    public void BtnCallback_GoPetHousePanel(GameObject obj)
    {
    }

    /// <summary>
    /// Passes New_Treasure_AY_Battle to the teach manager before entering a normal-difficulty
    /// mission.
    /// </summary>
    public void BtnCallback_ToBattle(GameObject obj)
    {
        Debug.Log("To Battle!");
        connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Battle);
        MissionScript.EnterMission(MissionScript.Difficulty.NORMAL_STAGE);
    }

    public void BtnCallback_ButtomButtonSwtich(GameObject obj)
    {
        Debug.Log("Switch buttons");
    }

    public void BtnCallback_MoneyTree(GameObject obj)
    {
        OpenSubPanel(SubPanel.MONEY_TREE);
    }

    public void BtnCallback_Charge(GameObject obj)
    {
        OpenSubPanel(SubPanel.CHARGE);
    }

    public void BtnCallback_MonthlyGold(GameObject obj)
    {
        OpenSubPanel(SubPanel.MONTHLYGOLD);
    }

    /// <summary>
    /// Runs every frame. It watches for the sign-in cache needing reload until the control flag is
    /// set, and below level 20 it drives the to-battle press hint.
    /// </summary>
    void Update()
    {
        if( mHintToSigninCtrl == 0 )
        {
            // Only an initialised cache counts, so sign-in data that has not loaded yet does not
            // set the flag.
            if( ValvaVio_Caches.sSigninCache.mInited && ValvaVio_Caches.sSigninCache.IsNeedReload() )
            {
                SetHintToSinginCtrl(1);
            }
        }


        // From level 20 on, this block is skipped, and the hint keeps whatever state it last had.
        if( ValvaVio_Caches.sCharData.mLevel < 20 )
        {
            if( this.connectPanel.mNewbieTeachManager.gameObject.activeSelf == false )
            {
                // The hint appears once TO_BATTLE_DELAY seconds without a teach have accumulated,
                // and it stays visible until a teach becomes active, which hides it and resets the
                // timer.
                mHintToBattleDelay += Time.deltaTime;
                if( mHintToBattleDelay >= TO_BATTLE_DELAY )
                {
                    mGO_ToBattlePressHint.gameObject.SetActive(true);
                }
            }
            else
            {
                mHintToBattleDelay = 0f;
                mGO_ToBattlePressHint.gameObject.SetActive(false);
            }
        }

        DebugUpdate();
    }


    /// <summary>
    /// Stores flag; any non-zero value stops Update's sign-in check.
    /// </summary>
    public void SetHintToSinginCtrl( int flag )
    {
        mHintToSigninCtrl = flag;

        switch( mHintToSigninCtrl )
        {
            case 1:
                break;

            case 2:
                break;
        }
    }

    /// <summary>
    /// Copies a main-scene server payload into static caches and must run before InitMainScene,
    /// which reads sToSigninFlag, sActivity_Char_MoneyTreeTime and the counters. The keys fame,
    /// char_moneytree_time, daily_ap_rec_data and _flag_signin are read without a Contains check,
    /// so the payload must carry them. The optional flags below fall back to false when absent.
    /// </summary>
    public static void sInitMainSceneCache(JsonData jsonData)
    {
        string key = "um_rmb_num";
        if (jsonData.Contains(key))
        {
            // um_gold_num is read only when um_rmb_num exists, and both are reported only for a
            // positive rmb amount.
            int rmbNum = jsonData[key].toInt();
            int goldNum = jsonData["um_gold_num"].toInt();
            if (rmbNum > 0)
            {
                KCoreManager.GetInst().thridSDK.UpdateUmengPay(rmbNum, goldNum);
            }
        }
        key = "_rand_acc_hint_level";
        if(jsonData.Contains(key))
        {
            // Sets the level that OtherInit compares against before queuing CHANGE_PASSWORD.
            KCoreManager.inst.mRandAccHintLevel = jsonData[key].toInt();

        }

        ValvaVio_Caches.sGlobalChatChannelCache.InitByJsonData(jsonData);
        Summer_Cache.arenaCache.fame = jsonData["fame"].toInt();
        
        sActivity_Char_MoneyTreeTime = jsonData["char_moneytree_time"].toInt();
        sActive_DailyRecoverFlags = KDataUtil.sDecodeIntData(jsonData["daily_ap_rec_data"].toInt());

        // The sign-in cache is initialised from this payload only when sign-in is flagged;
        // otherwise it keeps its earlier data.
        sToSigninFlag = (jsonData["_flag_signin"].toInt() > 0);
        if (sToSigninFlag)
            ValvaVio_Caches.sSigninCache.Init(jsonData);

        ValvaVio_Caches.sCounterCache.InitByJson(jsonData);
        ValvaVio_Caches.sInitCacheData(jsonData);
        KNoticeDataManager.inst.ReLoadNotices(jsonData);

        key = "skill_hint_flag";
        if (jsonData.Contains(key))
        { ValvaVio_Caches.sSkillHintFlag = jsonData[key].toInt(); }

        key = "actvt_hint_num";
        if (jsonData.Contains(key))
        { ValvaVio_Caches.sActivityHintJsonData = jsonData[key]; }

        
        key = "encoded_char_uid";
        if(jsonData.Contains(key) )
        {
            ValvaVio_Caches.sEncodedCharUID = jsonData[key].toString();
        }
        // The mere presence of the key sets the daily-quest hint; its value is not read.
        key = "_daily_quest_hint";
        if (jsonData.Contains(key))
        {
            ValvaVio_Caches.sDialyQuestHintFlag = true;
        }
        else
        {
            ValvaVio_Caches.sDialyQuestHintFlag = false;       
        }
        key = "_monthly_card_take";     
        // A non-zero value means allowed and an absent key means false; the lottery and activity
        // take flags below follow the same rule.
        if(jsonData.Contains(key))
        {
            ValvaVio_Caches.sMonthlyAllowTake = jsonData[key].toInt()!=0?true:false;
        }
        else
        {
            ValvaVio_Caches.sMonthlyAllowTake = false;
        }
        key = "_allow_free_lottery";     
        if(jsonData.Contains(key))
        {
            ValvaVio_Caches.sLotteryAllowFreeTake = jsonData[key].toInt()!=0?true:false;
        }
        else
        {
            ValvaVio_Caches.sLotteryAllowFreeTake = false;
        }

        // sACT_SigninAllowTake is reset to false on every call, without reading the payload.
        ValvaVio_Caches.sACT_SigninAllowTake = false;
        key = "_act_gold_consume_take";     
        if(jsonData.Contains(key))
        {
            ValvaVio_Caches.sACT_GoldConsumeAllowTake = jsonData[key].toInt()!=0?true:false;
        }
        else
        {
            ValvaVio_Caches.sACT_GoldConsumeAllowTake = false;
        }
        key = "_act_gold_charge_take";     
        if(jsonData.Contains(key))
        {
            ValvaVio_Caches.sACT_GoldChargeAllowTake = jsonData[key].toInt()!=0?true:false;
        }
        else
        {
            ValvaVio_Caches.sACT_GoldChargeAllowTake = false;
        }

        ValvaVio_Caches.sRatioActivityManager.UpdateData(jsonData);
    }


    /// <summary>
    /// Sets the entry UI from caches: the ratio-activity button, the sign-in popup, the
    /// first-charge button and the badges, and then relayouts the button grid.
    /// </summary>
    void InitMainScene()
    {
        // Example: at level 8 the ratio-activity button is hidden regardless of open activities;
        // at level 9 it shows only if at least one ratio activity is open.
        int ratioActivityShowLevel = 9;
        if (ValvaVio_Caches.sCharData.mLevel < ratioActivityShowLevel)
        {
            mButtonRatioActivityHint.gameObject.SetActive(false);
        }
        else
        {
            if (ValvaVio_Caches.sRatioActivityManager.GetActivityOpenNum() > 0)
            {
                this.mButtonRatioActivityHint.gameObject.SetActive(true);
            }
            else
            {
                this.mButtonRatioActivityHint.gameObject.SetActive(false);
            }
        }

        if( sToSigninFlag )
        { 
            // Third-party SDK data is submitted on both the flagged sign-in path and the
            // fresh-login path.
            KCoreManager.sSubmitThirdSDKNeedData();
            mSigninAndNoticeCtrlPanel.OpenPanel(CloseSubPanel, true);
        }
        else
        {
            // After a fresh login with a character level above 0, the panel opens with false and
            // sToSigninFlag is set, so OtherInit skips the teach and the queued panel.
            // mLoginToMainScene is cleared afterwards, so later entries skip this block.
            if (KCoreManager.GetInst().mLoginToMainScene == true)
            {
                KCoreManager.sSubmitThirdSDKNeedData();
                if(ValvaVio_Caches.sCharData.mLevel>0)
                {
                    sToSigninFlag = true;
                    mSigninAndNoticeCtrlPanel.OpenPanel(CloseSubPanel, false);
                }
            }
        }

        CheckFirstChargeButtonShow();

        KCoreManager.GetInst().mLoginToMainScene = false;
        UpdateComponentByCache();


        // The visibility of buttons in this grid has just changed, so the grid is told to
        // reposition.
        mButton_Event.transform.parent.GetComponent<UIGrid>().repositionNow = true;

        this.connectPanel.mRealTimeNoticeManager.AddByNoticeItem(KNoticeDataManager.inst.GetZhuangbiMessages());

    }


	/// <summary>
	/// Maps the stored newbie step to the button the teach points at and opens the teach. It first
	/// hides mFirstGiftObj, which only the New_TakeFirstGift step shows again. Background buttons
	/// are passed with mBGUIRoot's transform after a hint sprite offset is set, and some steps move
	/// the map first. It returns false for any unlisted step, which lets OtherInit open the queued
	/// panel.
	/// </summary>
	public bool TryToOpenMainSceneTeach()
	{
        KNewbieTeachManager.KNewbieTeach kind = (KNewbieTeachManager.KNewbieTeach)ValvaVio_Caches.sKCharInfo.mStep;
		mFirstGiftObj.gameObject.SetActive(false);
		bool ret = true;
		switch (kind)
		{
			case KNewbieTeachManager.KNewbieTeach.New_TakeFirstGift:
				{
					mFirstGiftObj.gameObject.SetActive(true);
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind,text, mFirstGiftObj);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New2_ClickMoneyTree:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind,text, mButton_MoneyTree.gameObject);
				}
				break;

            case KNewbieTeachManager.KNewbieTeach.New2_ClickGiftHintMark:
                {
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_Event.gameObject);
                    break;
                }

			case KNewbieTeachManager.KNewbieTeach.New_ClickInvtoryIcon:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind,text, mButton_GoCharInfoPanel.gameObject);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_GoGiftPanel:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind,text,mButton_Gift.gameObject);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickInvtoryIconForHeroUp:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_GoCharInfoPanel.gameObject);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickLotteryPanel:
				{
                    string[] text = null;
                    // The offset is set before the open call, which consumes it; each
                    // background-button case below repeats this order.
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(0, 66, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_Lottery.gameObject,mBGUIRoot.transform);

				} break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopHead:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_GoCharInfoPanel.gameObject);
				} break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickBlackMarket:
				{
					// The map is placed at the fixed local position (120, 0, 600) before the teach
					// points at the black-market button.
					mMap.transform.localPosition = new Vector3( 120, 0, 600);
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(18, 72, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_BlackMarket.gameObject, mBGUIRoot.transform);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopHead_FromBlackMarket:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_GoCharInfoPanel.gameObject);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickMineArea:
				{
					// This step also moves the map to its left border and hides the gift and event
					// buttons before pointing at the mine-area button.
					mMap.toLeftBorder();
					mButton_Gift.gameObject.SetActive( false );
					mButton_Event.gameObject.SetActive( false );
					connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(0, 96, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, null, mButton_BG_MineArea.gameObject, mBGUIRoot.transform);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickLotteryForPet:
				{
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(0, 66, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_Lottery.gameObject, mBGUIRoot.transform);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopHead_FromLotteryFreePet:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_GoCharInfoPanel.gameObject);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickPetHouse:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_Pet.gameObject);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickPurgatory:
				{
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(0, 41, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_Purgatory.gameObject, mBGUIRoot.transform);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickRobAoYiClip:
				{
                    string[] text = null;
					// The map moves to its right border before the teach points at the clip
					// button.
					mMap.toRightBorder();
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(0, 44, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_RobAoYiClip.gameObject, mBGUIRoot.transform);
				} break;

			case KNewbieTeachManager.KNewbieTeach.New_Treasure_Use:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_Aoyi.gameObject);

				} break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickForge:
				{
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(18, 52, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_Forge.gameObject, mBGUIRoot.transform);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_RefreshClickForge:
				{
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(18, 52, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_Forge.gameObject, mBGUIRoot.transform);
				}
				break;

			case KNewbieTeachManager.KNewbieTeach.New_ClickArena:
				{
                    string[] text = null;
                    connectPanel.mNewbieTeachManager.SetHintSprOffset(new Vector3(1, 76, 0));
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_BG_Arena.gameObject, mBGUIRoot.transform);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickLeftTopForSecondHero:
				{
                    string[] text = null;
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_GoCharInfoPanel.gameObject);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_ClickStageIcon:
				{
					// Only the two battle-button steps pass localized hint text; every other case
					// passes null.
					string[] text = new string[] { KMulLanguage.sGetText("S_K_MAINSCENE_NEWBIE_TEACH_HINT2") };
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_ToBattle.gameObject);
				}
				break;
			case KNewbieTeachManager.KNewbieTeach.New_Treasure_AY_Battle:
				{
					string[] text = new string[] { KMulLanguage.sGetText("S_K_MAINSCENE_NEWBIE_TEACH_HINT3") };
					connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(kind, text, mButton_ToBattle.gameObject);
				}
				break;
			default:
				ret = false;
				break;
		}
		return ret;
	}
    
    public void CheckFirstChargeButtonShow()
    {
        // The first-charge button stays visible until the first-charge gift has been taken.
        if( ValvaVio_Caches.sKCharInfo.checkTakedFirstChargeGift() )
        {
            mButton_FirstCharge.gameObject.SetActive(false);
        }
        else
        {
            mButton_FirstCharge.gameObject.SetActive(true);
        }
    }

    public void UpdateComponentByCache()
    {
        UpdateModuleNumberHint();
    }

    /// <summary>
    /// Recomputes every badge from static caches: money-tree remaining uses, individual or
    /// rolled-up counts depending on shrinkFlag, the activity sum, the 30-day gift, the daily
    /// quest, the VIP gift and the event and gift buttons.
    /// </summary>
    public void UpdateModuleNumberHint()
    {
        SetTreeModeLabelTime(sActivity_Char_MoneyTreeTime);
        UpdateNewNoticeHintNum();


        int friendRequestNum = ValvaVio_Caches.sFriendRequestNum;
        int skillHint = ValvaVio_Caches.sSkillHintFlag;

        // While the UI is expanded, each of the four badges shows its own count, and the rolled-up
        // badge is left as is.
        if (shrinkFlag == false)
        {
            mKHintLabel_Friend.SetNumber(ValvaVio_Caches.sFriendRequestNum);
            mKHintLabel_MailBox.SetNumber(ValvaVio_Caches.sCounterCache.mMailBox);
            mKHintLabel_SkillHint.SetNumber(ValvaVio_Caches.sSkillHintFlag);
			mKHintLabel_Achievement.SetNumber (ValvaVio_Caches.sAchievementAllowTakeNum);
		}
        else
        {
            // Same sum as ShrinkFinish: friend requests plus mail plus skill hints, with no
            // achievement count.
            int hintNum = 0;
            hintNum += friendRequestNum;
            hintNum += ValvaVio_Caches.sCounterCache.mMailBox;
            hintNum += skillHint;

            mKHintLabel_RollButton_All.SetNumber(hintNum);
        }

        int len = 0;
        if (ValvaVio_Caches.sActivityHintJsonData != null)
        {
            len = ValvaVio_Caches.sActivityHintJsonData.Count;
        }

        // Sums every entry of the activity hint array. Example: [2, 0, 1] gives 3; a null array
        // gives 0.
        int num = 0;
        for (int i = 0; i < len; i++)
        {
            num += ValvaVio_Caches.sActivityHintJsonData[i].toInt();
        }
        mKHintLabel_Activity.SetNumber(num);

        // 显示30天每日奖励提示
        bool is30DayAllTaked = ValvaVio_Caches.sCharData.Check30DayAllTaked();
        // Until every 30-day gift is taken, both the button and its badge show, and the badge
        // holds the count from Get30DayGiftTakeNum.
        if (is30DayAllTaked == false)
        {
            mButton_30DayGift.gameObject.SetActive(true);
            mKHintLabel_30DayGift.gameObject.SetActive(true);
            int num30Day = ValvaVio_Caches.sCharData.Get30DayGiftTakeNum();
            mKHintLabel_30DayGift.SetNumber(num30Day);
        }
        else
        {
            mButton_30DayGift.gameObject.SetActive(false);
            mKHintLabel_30DayGift.gameObject.SetActive(false);
        }

        // The daily-quest badge shows 1 or 0 from a flag, not a count.
        mKHintLabel_DailyQuest.SetNumber(ValvaVio_Caches.sDialyQuestHintFlag ? 1 : 0);

        bool allowTakeGift = sCheckVipGiftAllowTake();

        mKHintLabel_Charge.SetNumber(allowTakeGift ? 1 : 0);

        CheckSetEventButton();

        // The gift button hides when nothing can be taken or while the first-gift step is active.
        if (ValvaVio_Caches.sGiftAllowTakeNum == 0 || (KNewbieTeachManager.KNewbieTeach)ValvaVio_Caches.sKCharInfo.mStep == KNewbieTeachManager.KNewbieTeach.New_TakeFirstGift)
        {
            mButton_Gift.gameObject.SetActive(false);
        }
        else
        {
            mButton_Gift.gameObject.SetActive(true);
        }
    }

    public void CheckSetEventButton()
    {
        // The event button shows only when the event cache reports at least one available event.
        if (ValvaVio_Caches.sEventCache.GetAvailableEvent().Length > 0)
        {
            mButton_Event.gameObject.SetActive(true);
        }
        else
        {
            mButton_Event.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Returns true when any of the first mVipLevel charge-gift flags is false. Example: VIP 3 with
    /// flags true, false, ... returns true at index 1, and VIP 0 returns false. mChargeGiftFlag
    /// must hold at least mVipLevel entries.
    /// </summary>
    public static bool sCheckVipGiftAllowTake()
    {
        bool allowTakeGift = false;
        for (int i = 0; i < ValvaVio_Caches.sKCharInfo.mVipLevel; i++)
        {
            if (ValvaVio_Caches.sCharData.mChargeGiftFlag[i] == false)
            {
                allowTakeGift = true;
                break;
            }
        }

        return allowTakeGift;
    }

    /// <summary>
    /// Lowers the rolled-up badge by reduceNum without recomputing it from caches.
    /// </summary>
    public void ReduceRollButtonHintNum(int reduceNum)
    {
        mKHintLabel_RollButton_All.ReduceNumber(reduceNum);
    }

    public void UpdateNewNoticeHintNum()
    {
    }

    /// <summary>
    /// Stores time as today's used count and shows the daily maximum minus the used count. Example:
    /// a maximum of 5 with 2 used shows 3.
    /// </summary>
    public void SetTreeModeLabelTime(int time)
    {
        sActivity_Char_MoneyTreeTime = time;
        int maxNum = mMoneyTreePanel.GetTodayMaxShakeTime();
        int numLeft = maxNum - sActivity_Char_MoneyTreeTime;
        mKHintLabel_MoneyTree.SetNumber(numLeft);
    }

    private void PurgatoryAnimEnd(UITweener tweener)
    {
        // Restarts the purgatory animation after a random delay; Random.Range with int bounds
        // excludes the maximum, so the delay is 3 or 4.
        KDelayEventExecutor.sDelayExecute(new CommCallback(PurgatoryAnimStart), UnityEngine.Random.Range(3, 5));
    }

    /// <summary>
    /// Activates the animation object, resets the scale tween on the Anim child and the alpha tween
    /// on its spr child, and plays both forward.
    /// </summary>
    private void PurgatoryAnimStart()
    {
        if (!mGo_Anim_Purgatory.gameObject.activeSelf)
        {
            mGo_Anim_Purgatory.gameObject.SetActive(true);
        }
        GameObject fizzObj = mButton_BG_Purgatory.transform.FindChild("Anim").gameObject;
        TweenScale tsc = fizzObj.GetComponent<TweenScale>();
        TweenAlpha tal = fizzObj.transform.FindChild("spr").GetComponent<TweenAlpha>();
        tsc.Reset();
        tal.Reset();
        tsc.Play(true);
        tal.Play(true);
    }

    private void PigFlip(UITweener go)
    {
    }
    /// <summary>
    /// Request body for TestButtonProc, which records the login server id.
    /// </summary>
    public string GNID_TEST()
    {
        JSONClass json = new JSONClass();
        json["record_login_server"].AsInt = ValvaVio_Caches.sLoginCharInfo.serverID;
        return json.ToJsonString();
    }
    /// <summary>
    /// Reloads everything from the reply in the same order as a normal entry: character info,
    /// character data, the info panel, the caches and then InitMainScene. The teach opens only when
    /// no sign-in entry or queued panel is pending.
    /// </summary>
    private void NCDCallback_TEST(JsonData jsonData)
    {
        ValvaVio_Caches.sKCharInfo.InitByJsonData(jsonData);
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        mCharInfoPanelManager.InitCharInfoPanelByCache();
        sInitMainSceneCache(jsonData);
        InitMainScene();

        if (sToSigninFlag == false)
        {
            if (sInitSubPanel == SubPanel.NONE)
            {
                TryToOpenMainSceneTeach();
            }
        }
        // battle_point_ratio is a comma-separated integer list. Example: "3,5,2" gives [3, 5, 2].
        // Any entry that int.Parse rejects, including an empty string, leaves the ratio array
        // null.
        string key = "battle_point_ratio";     
        if(jsonData.Contains(key))
        {
            string strBattleRatio = jsonData[key].toString();
            try {
                string[] args = strBattleRatio.Split(new char[] { ',' });
                ValvaVio_Caches.sBattlePointCalcRatio = new int[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    ValvaVio_Caches.sBattlePointCalcRatio[i] = int.Parse(args[i]);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.ToString());
                ValvaVio_Caches.sBattlePointCalcRatio = null;
            }
         
        }
    }

    private void DebugUpdate()
    {
    }

    /// <summary>
    /// Opens the change-password panel.
    /// </summary>
    private void TestButtonProc2(GameObject go)
    {
        Debug.Log("Test Button 2 ~~~");

        OpenSubPanel(SubPanel.CHANGE_PASSWORD);
    }

    private void TestButtonProc(GameObject callbackObj)
    {

        // Requests main-scene user info with the GNID_TEST body; NCDCallback_TEST handles the
        // reply.
        connectPanel.Connect(NetAction.GET_USER_INFO_FOR_MAINSCENE, new GetNetActionData(GNID_TEST), NCDCallback_TEST);
    }
}
