/*
 * Declares shared callback delegates, numbered enums and small interfaces used across the game;
 * nothing here runs on its own. Callers pass the delegates to wire results back, such as
 * JsonData-taking callbacks for network replies. The enums give names to integer codes, and the
 * interfaces let loaders, sub-panels and a third-party SDK layer plug in behind one contract.
 * Because most enums use implicit numbering, each value depends on its position in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Receives a currency amount as a plain int; the type enforces no unit or range.
/// </summary>
public  delegate void AfterGetCurrency (int currency_num);

/// <summary>
/// Values start at 0 and count up in declared order, so Rage is 6; inserting a member renumbers
/// every later one.
/// </summary>
public enum BattleSE
{
    Start = 0,
    Win,
    Lose,
    Weapon,
    Hit,
    Skill,
    Rage
}

/// <summary>
/// COM is pinned to 0 and the rest follow by position, giving MATCH the value 3.
/// </summary>
public enum BattleReplayType
{
    COM = 0,
    PURGATORY,
	ARENA,
	MATCH
}

/// <summary>
/// CallBackResult, CallbackWithJson and ConnectedCallBack share the same JsonData-to-void shape yet
/// are distinct delegate types, so a method group converts to any of them but an instance of one
/// cannot be assigned to another.
/// </summary>
public delegate void CallBackResult(LitJson.JsonData json);
public delegate int CallbackWithInt();
public delegate void CallbackWithJson(JsonData data);
public delegate bool CommBoolCallback();
public delegate bool CommBoolCallbackSysObj(System.Object sysObj);
public delegate void CommCallback();
/// <summary>
/// CommCallbackSysObj and CommCallbackWithObj have identical signatures, so the same method can
/// satisfy both.
/// </summary>
public delegate void CommCallbackSysObj(System.Object sysObj);
public delegate void CommCallbackWithObj(System.Object sysObj);
public delegate void ConnectedCallBack(LitJson.JsonData jdata);
public delegate void FadeInProc();
public delegate void FadeOutProc();
public delegate void FiveElementOnClickCallBack(int id);
/// <summary>
/// Each relation code is written out explicitly, so these values stay fixed even if members are
/// reordered.
/// </summary>
public enum FriendState
{
	SELF_FRD_REQUEST_SENDED = 0,
	OPPOSITE_FRD_REQUEST_SENDED = 1,
	IN_SELF_BLACK_LILST = 2,
	IS_FRIEND = 3,
	IN_OPPOSITE_BLACK_LIST = 4,
	NOT_RELATION = 5
}

/// <summary>
/// COUNT follows the eleven mission entries and therefore equals 11, a bound usable for arrays or
/// loops over Mission_0 to Mission_10.
/// </summary>
public enum Game_BG
{
    Mission_0 = 0,
    Mission_1,
    Mission_2,
    Mission_3,
    Mission_4,
    Mission_5,
    Mission_6,
    Mission_7,
    Mission_8,
    Mission_9,
    Mission_10,
    COUNT
};

public delegate string GetNetActionData();
public delegate string GetStringCallback();


/// <summary>
/// Every member carries an explicit value from 0 to 18 with no gaps, so casting an int in that
/// range yields a named state, while 19 or more gives an unnamed value that the cast does not
/// reject.
/// </summary>
public enum Hero_Anim
{
    IDLE = 0,
    STAND = 1,
    RUN = 2,
    JUMP = 3,
    ATTACK = 4,
    BLOCK = 5,
    EVADE = 6,
    HURT = 7,
    SKILL = 8,
    SKILL_ATTACK = 9,
    CAST = 10,
    DEAD = 11,
    RELIVE = 12,
    WIN = 13,
	PI_LAO=14,
	YUN_XUAN=15,
	MA_BI=16,
	BING_DONG=17,
	NIAN_ZHOU=18,
};

public interface IAttackUpRate
{
    int GetAttUpRate();
}

/// <summary>
/// Gets the own and opposing buff dictionaries, both keyed by int, and answers with a single bool
/// computed from them.
/// </summary>
public interface ICheckBuff
{
    bool CanTrigger(Dictionary<int, SKBuff> selfBuffList, Dictionary<int, SKBuff> opBuffList);
}

/// <summary>
/// Implementers receive an SKFXTriggerDelegate, which takes an SKFXEvent, so they can report effect
/// events back to whoever registered it.
/// </summary>
public interface IFXTrigger
{
    void RegisterTrigger(SKFXTriggerDelegate trigger);
}

public interface ISkillCreateBuff
{
    int GetBuffID();
    SKBuff CreateBuff();
}

public interface ISkillFXGetID
{
    int GetFXID();
    int GetFXBuffID();
}

/// <summary>
/// Collects the hooks a platform SDK layer supplies. The bool members let shared code ask whether
/// to take a platform path, such as its own account system, default escape handling or allowing
/// purchases. The void members hand control to the SDK. The charge methods also receive a charge
/// type, a trade id and a GameObject.
/// </summary>
public interface IThirdSDK
{
    void UpdateProgramDo();
    bool ExitGameOnNeedToUpdateProgram();
    void PressEscDo();
    bool UseDefaultEscProc();
    void StartUpInit();
    bool NeedShowCompanyLogo();
    bool HaveAccountSys();
    void OpenLoginMenu(KLoginManager loginManager);
    void LogoutAccount();
    void UpdateUmengPay(int um_rmb_num, int um_gold_num);
    void SwitchAccount();
    bool HaveRefreshGoldButton();
    bool ChargeGold(int chargeType, int tradeID, GameObject colliderObj);
    bool ChargeMonthlyCard(int chargeType, int tradeID, GameObject colliderObj);
    string GetBackToLoginButtonText();
    void BackToLoginDo();
    bool CanPurchase();
    bool haveForumButton();
    bool HalfHourBackToLogin();
    bool HaveBackToLoginButton();
}

public enum KCounterType
{
	MAILBOX = 0
}

/// <summary>
/// Explicit values 0 to 15 with no gaps keep each event code stable regardless of member order.
/// </summary>
public enum KEventType
{
    Achievement = 0,
    VIP  = 1,
    MonthlylCard= 2,
    GiftPanel = 3,
    TraningOver = 4,
    LotteryPanel = 5,
    Dayt30Gift = 6,
    DailyQuest = 7,
    FirstChargeGift = 8,
    ACT_RecoverAP = 9,
    ACT_LevelUp = 10,
    ACT_InviteFriend = 11,
    ACT_Signin = 12,
    ACT_ConsumeGold = 13,
    ACT_GrowPlan = 14,
    ACT_ChargeGold = 15,
}

/// <summary>
/// StartLoad returns an IEnumerator and takes a MonoBehaviour, which suits running it as a Unity
/// coroutine, while IsFinished and GetLoadPercent let a caller poll progress between frames.
/// </summary>
public interface KLoadingDataLoader
{
    System.Collections.IEnumerator StartLoad(MonoBehaviour mono);
    bool IsFinished();
    int GetLoadPercent();
}

/// <summary>
/// Bundles what one network step needs: the NetAction to send, a GetNetActionData that yields its
/// string payload, a success callback taking the reply JsonData, a no-argument failure callback,
/// and IsNetProcFinish for polling.
/// </summary>
public interface KLoadingNetLoader
{
    NetAction GetNetActionID();
    NetConnectSuccesCallback GetConnectSuccessCallback();
    CommCallback GetConnectFailedCallback();
    GetNetActionData GetNetActionData();
    bool IsNetProcFinish();
}

/// <summary>
/// OpenPanel receives a no-argument CommCallback alongside the separate ClosePanel method.
/// </summary>
public interface KSubPanelBase
{
    void OpenPanel(CommCallback closeCallback);
    void ClosePanel();
}

public enum KTextureType
{
	Icon = 0,
	Hero = 1
}

/// <summary>
/// LoadAssetBundleFileProc gets a single loaded UnityEngine.Object, while LoadAssetBundleProc gets
/// the whole AssetBundle.
/// </summary>
public delegate void LoadAssetBundleFileProc(UnityEngine.Object uObj);
public delegate void LoadAssetBundleProc(AssetBundle assetBundle);

/// <summary>
/// Members are numbered implicitly from 0, so NONE is 12 and sits in the middle with UI_SHRINK at
/// 13. If these numbers are ever stored, adding or removing a member before the end would remap
/// every later key.
/// </summary>
public enum Local_Persist_Key
{
	FIRST_INIT,
	LOGIN_ACC,
	LOGIN_PASS,
	PREFIX_READED_REALTIME_TS,
	PREFIX_NEW_DETAIL_NOTICE_TS,
	PREFIX_SERVER_CHAR_NUM,
	PREV_LOGIN_SERVER_ID,
	PREV_LOGIN_CHAR_ID,
	GLOBAL_SOUND_SWITCH,
	PREFIX_NEW_SKILL_POINT_NUM,
	BATTLE_PLAY_QUICK,
	PREFIX_READED_ZHUANGBI_TS,
	NONE,

	UI_SHRINK,
	MONEY_TREE_PAY_CONFIRM,
	TREASURE_CLIP_SAFE,

	FORGE_HERO_UP,
	FORGE_GEM_MAKE,

	LOTTERY_PAY_CONFIRM,
	LOTTERY_PET_PAY_CONFIRM,
	MINE_AREA_REFRESH_PAY_CONFIRM,
	ITEM_STORE_PAY_CONFIRM,
	TRANSLATE_FORGET,
	TRAINING_FINISH,
	REFRESH_FAME_SHOP,
	REFRESH_EXPEDITION_SHOP,
	REFRESH_HEROPOINT_SHOP,
	
	/// <summary>
	/// COUNTRY_BUY_COUNT and COUNTRY_BUY_CLEAR also appear in NetAction, but as members of separate
	/// enums they are unrelated values.
	/// </summary>
	COUNTRY_BUY_COUNT,
	COUNTRY_BUY_CLEAR,
}

/// <summary>
/// Implicit numbering runs from LOGIN = 0 and position alone fixes each number, so if the integers
/// leave the process, new actions belong at the end.
/// </summary>
public enum NetAction
{
	LOGIN,
	THIRD_SDK_LOGIN,
	REGISTER,
	CREATE_CHAR,
	GET_CHARS_INFO,
	CHECK_USER_CHAR_EXIST,
	QUICK_REGISTER,
	GET_USER_INFO_FOR_MAINSCENE,
	SEND_GLOBAL_MESSAGE,
	MONEY_TREE_SHAKE,
	GET_BLACK_MARKET_DATA,
	BLACK_MARKET_RESTOCK,
	BLACK_MARKET_BUY,
	SIGNIN_FLIP_CARD,
	GET_SIGNIN_DATA,
	CHARGE,
	GET_NOW_GOLD,
	PRE_CHARGE,
	TAKE_VIP_AWARD,
	GET_ITEM_STORE_DATA,
	ITEM_STORE_BUY,
	BUY_AP,
	LOTTERY,
	FRIEND_NET_REQUEST,
	GET_MY_FRIEND_DATA,
	GET_OTHER_CHAR_DATA,
	GET_NET_FRIEND_DATA,
	GET_MAILBOX_DATA,
	SEND_FRIEND_MESSAGE,
	DELETE_MAIL_RECORD,
	GET_NET_FRIEND_CHAR_INFO,
	ACTIVITY_TAKE_DAILY_AP_RECOVER,
	GET_EXPLOIT_AREA_DATA,
	START_EXPLOIT,
	REFRESH_EXPLOT_LEVEL,
	GET_EXPLOIT_MONEY,
	GET_MINE_AREA_CHAR_DETAIL,
	BACKGROUND_RESET_COUNTER_TO_ZERO,
	BACKGROUND_UPDATE_MAINSCENE,
	SEND_BUG_OR_ADVICE_REPORT,
	DELETE_ALL_MAIL_BY_TYPE,
	GET_GIFT_DATA,
	TAKE_GIFT,
	TAKE_ALL_GIFT,
	GET_ACHIEVEMENT_DATA,
	TAKE_ACHIEVEMENT_AWARD,
	GET_ACTIVITY_DATA,
	ACTIVITY_LEVEL_UP_GET_DATA,
	ACTIVITY_LEVEL_UP_TAKE,
	ACTIVITY_INVITE_FRIEND_CONFIRM_CODE,
	ACTIVITY_INVITE_FRIEND_TAKE,
	ACTIVITY_SIGNIN_SIGN,
	ACTIVITY_SIGNIN_FIX,
	ACTIVITY_SIGNIN_TAKE,
	ACTIVITY_LAOHUJI_CHANGE,
	ACTIVITY_GOLD_CONSUME_TAKE,
	GET_PURGATORY_DATA,
	PURGATORY_SKIP_LEVEL,
	PURGATORY_AUTO_BATTLE,
	PURGATORY_SET_START_LEVEL,
	PURGATORY_TAKE_EXP_AWARD,
	GET_LOTTERY_DATA,
	TAKE_FIRST_CHARGE_AWARD,
	SET_WIN_ROAR,
	TAKE_30_DAY_GIFT,
	CHANGE_PASSWORD,
	GET_PURGATORY_RANK,
	GET_DAILY_QUEST_DATA,
	TAKE_DAILY_QUEST_AWARD,
	DO_EXCHANGE_GIFT,
	GET_BATTLE_DATA,
	GAME_BATTLE_START,
	GAME_BATTLE_RESULT,
	GAME_LORD,
	GAME_SKILL,
	GAME_SKILL_CHANGE_SLOT,
	GAME_SKILL_REFRESH,
	GAME_SKILL_EXPAND,
	GAME_MISSION,
	GAME_MISSION_GET_REWARD,
	GAME_MISSION_ROB,
	GAME_WHOLE_INVENTORY,
	GAME_EQUIPMENT,
	GAME_UNLOAD,
	GAME_INVENTORY_SELL,
	GAME_INVENTORY_EXPAND,
	GAME_INVENTORY_SORT,
	GAME_CHEST_OPEN,
	GAME_ARENA,
	GAME_ARENA_ZERO,
	GAME_EQUIP_UP,
	GAME_MULTI_EQUIP_UP,
	GAME_HERO_UP,
	GAME_HERO_UP_PROTECTED,
	GAME_EQUIP_REFRESH,
	GAME_EQUIP_MAGIC,
	GAME_HERO_REFRESH,
	GAME_MERCENARY_GET,
	GAME_MERCENARY_SET,
	GAME_GEM_MAKE,
	GAME_GEM_SET,
	GAME_GEM_DIG,
	GAME_PET,
	GAME_PET_FOOD_REFRESH,
	GAME_PET_FEED,
	GAME_PET_FOOD_ADD,
	GAME_PET_RESET_CD,
	GAME_PET_SKILL_REFRESH,
	GAME_PET_SKILL_LOCK,
	GAME_PET_SKILL_UNLOCK,
	GAME_TRAINING_GET_CHAR,
	GAME_TRAINING_GET_ROOM,
	GAME_TRAINING_OCCUPY,
	GAME_TRAINING_FINISH,
	GAME_TRAINING_PROTECT,
	GAME_RANK_VIEW,
	GAME_MISSION_VIEW,
	GAME_MONTH,
	GAME_MONTH_CHARGE,
	GAME_MONTH_GET_GOLD,
	GAME_HEROPOINT_GET,
	GAME_HEROPOINT_BUY,
	GAME_HEROPOINT_REFRESH,
	GAME_EQUIP_VIEW_OPEN,
	GAME_EQUIP_VIEW_HERO,
	GET_TREASURE_CLIP_LIST,
	GET_TREASURE_CLIP_BATTLE_LIST,
	TREASURE_CLIP_COMBINE,
	TREASURE_CLIP_SAFE_BUY,
	GET_TREASURE_LIST,
	GET_TREASURE_EQUIPT,
	GET_TREASURE_INCREASE,
	GET_TREASURE_ADVANCE,
	TREASURE_SORT_OUT,
	GAME_GROWPLAN_GET,
	GAME_GROWPLAN_BUY,
	GAME_GROWPLAN_GET_REWARD,
	GAME_EQUIP_ALL,
	MATCH_GET_INFO,
	MATCH_SIGN_UP,
	MATCH_GET_BATTLE_DATA,
	MATCH_UPDATE_DATA,
	MATCH_GET_MYBATTLE,
	MATCH_GET_MYBET,
	MATCH_BET,
	ACTIVITY_GOLD_CHARGE_TAKE,
	ACTIVITY_GET_CHARGE_RANK_DATA,
	SEND_EMAIL_TO_GM,
	GAME_HERO_GRADE_UP,
	GAME_ARENA_ENEMY,
	GAME_ARENA_REFRESH,
	GAME_FORGE_EQUIP_REFRESH_ADD,
	GAME_SELL_ALL,
	GAME_PET_FEED_ALL,
	GAME_PET_CD_ALL,
	GET_EXPEDITION_DATA,
	EXPEDITION_UPDATE_ATTR_DATA,
	EXPEDITION_REFRESH_SKILL_DATA,
	EXPEDITION_SET_SKILL_DATA,
	EXPEDITION_SET_HERO,
	EXPEDITION_OPEN_CHEST,
	EXPEDITION_SHOP_BUY,
	EXPEDITION_SHOP_REFRESH,
	EXPEDITION_RESTART,
	EXPEDITION_GET_SHOP_DATA,
	GAME_FAME_EXCHANGE_ENTER,
	GAME_FAME_EXCHANGE_BUY,
	GAME_FAME_EXCHANGE_REFRESH,
	HERO_POINT_EXCHANGE_ENTER,
	HERO_POINT_EXCHANGE_BUY,
	HERO_POINT_EXCHANGE_REFRESH,
	GAME_STAR_RWARD_GET,
	LOTTERY_SELL_HERO,
	GAME_FRAGMENT_EXCHANGE,
	ACTIVITY_BUY_LIMIT_GIFT,
	GAME_REFRESH_SKILL_SET,
	GAME_ENTER_AC_BATTLE,
	GAME_ENTER_ACTIVITY_BATTLE,
	Get_NewMineAreaData,
	NewMineArea_RefreshMine,
	NewMineArea_AddBuff,
	NewMineArea_StartExploit,
	NewMineArea_GetUserData,
	NewMineArea_GetAward,
	COUNTRY_ENTRANCE,
	COUNTRY_SELECT_COUNTRY,
	COUNTRY_SELECT_AREA,
	COUNTRY_SELECT_TOWN,
	COUNTRY_SELF_OFFICIAL,
	COUNTRY_OFFICIAL_LIST,

    COUNTRY_BUY_COUNT,
    COUNTRY_BUY_CLEAR,
    COUNTRY_TOWN_GARRISON,
}

/// <summary>
/// Numbered by position: TEST is 0 and COUNTRY_TOWN is 16.
/// </summary>
public enum NetActionBattle{
	TEST,
	FRIEND,
	MINE_ROB,
	MISSION,
	ARENA,
	ARENA_REVENGE,
	TRAINING,
	PURGATORY,
	PURGATORY_BATTLE_AUTO,
	REPLAY,
	OPEN,
	ELITE,
	TREASURE_CLIP_ROB,
	EXPEDITION,
	ACBATTLE,
	NEW_MINE_ROB,
	COUNTRY_TOWN,
};

public delegate void NetConnectSuccesCallback(LitJson.JsonData jsonData);

/// <summary>
/// Being const, these strings are fixed at compile time and can serve as switch case labels.
/// </summary>
public static class NetDataCountry
{
    public const string COUNTRY_USERS_STATUS = "country_users_status";
    public const string USER_DATA = "user_data";
    public const string MAP_DATA = "map_data";
    public const string COUNTRY_AREA_STATUS = "country_area_status";
    public const string TOWN_ENEMY_INFO = "town_enemy_info";
    public const string SELF_BATTLE_INFO = "self_battle_info";
    public const string COUNTRY_RULE = "country_rule";
    public const string OFFICIAL_LIST = "official_list";
    public const string LOG_LIST = "log_list";
    public const string AREA_USER_INFO = "area_user_info";
    public const string AUTO_REFRESH_TIME = "auto_refresh_time";
}


/// <summary>
/// ERR_CODE_NONE is pinned to 0, the default of the enum type, so an unassigned NetErrResult reads
/// as no error; the rest follow up to ERR_CODE_NO_AP at 9.
/// </summary>
public enum NetErrResult
{
	ERR_CODE_NONE = 0,
	ERR_CODE_FAILED,
	ERR_CODE_TO_UPDATE_PROGRAM,
	ERR_CODE_TO_UPDATE_RES,
	ERR_CODE_RE_LOGIN,
	ERR_CODE_BACK_TO_SIGNIN,
	ERR_CODE_SERVER_IS_STOP,
	ERR_CODE_CANNOT_CONNECT_TO_HOST,
	ERR_CODE_FORBIDE,
	ERR_CODE_NO_AP
};

public enum NoticeShowType
{
    TIMES
}


public enum NoticeType
{
    DETAIL,
    REAL_TIME
}

public delegate void OnClickCallBackDelegate(InventoryBase invent);
public delegate void OnClickDelegate(GameObject sender);
public delegate void OnPressDelegate(GameObject sender, bool press);

/// <summary>
/// Explicit values differ from Hero_Anim for the same names (SKILL is 3 here and 8 there), so a
/// number cannot be carried between the two enums.
/// </summary>
public enum Pet_Anim
{
    IDLE = 0,
    STAND = 1,
    RUN = 2,
    SKILL = 3,
    JUMP = 4,
    ATTACK = 5
};

/// <summary>
/// Explicit values 0 to 5 pin each ratio kind independently of member order.
/// </summary>
public enum RatioActivtyType{
	MineAreaGetMoneyRatio = 0,
	EquipUpMoneyRatio = 1,
	TranslateMoneyRatio = 2,
	Normal_Stage_GetExp_Ratio = 3,
	Normal_Stage_GetMoney_Ratio = 4,
	CombineRatio = 5
}

public delegate void ResultCallBackDelegate(SKBattleUIMenuResult menu, JsonData resultData);

public delegate void SKFXTriggerDelegate(SKFXEvent tEvent);


/// <summary>
/// STOP is 0, the enum default, so an unset ServerStatus reads as STOP; RealFull is 5.
/// </summary>
public enum ServerStatus
{
	STOP,
	COMMEND,
	FULL,
	NEW,
	HIDE,
	RealFull
}

public delegate void StartBattleRobClipDelegate(int clip_id, bool is_npc, long seed, long op_uid);

/// <summary>
/// Explicit values 0 to 6 keep each scene number fixed even if members move.
/// </summary>
public enum XS_Scene
{
    SPLASH    = 0,
    LOGIN     = 1,
    GAME_MAIN = 2,
    BATTLE    = 3,
    STAGE     = 4,
    LOADING   = 5,
    OPENNING  = 6,
};
