/*
 * Game-wide constants: nested enums for countries, equipment, inventory, chests, skills and
 * training, with parallel string arrays that give each enum value its display text by position. It
 * also fixes the scene names and their order, rarity colours as both Color values and bracketed
 * hex codes, input-validation regex patterns, reply field names and a numbered set of purchase
 * marks. Other code reads all of these statically. Because lookups go by position, each array must
 * stay in the same order as its enum.
 */
using UnityEngine;

public class KGameDefine
{
    /// <summary>
    /// Pairs an inventory category with an ID within that category.
    /// </summary>
    public class KInvItemSimpleObject
    {
        public InventoryType mInvType;
        public int mID;
    }
#region 国家资料
    public enum COUNTRY_NAME_EN
    {
        SHU = 0,
        WU = 1,
        WEI = 2,
        QUN = 3,
    }
    /// <summary>
    /// Indexed by COUNTRY_NAME_EN values 0 to 3, so the order must follow the enum;
    /// COUNTRY_NAME_FULL and LABEL_COLOR_COUNTRYS use the same order.
    /// </summary>
    public static string[] COUNTRY_NAME = new string[4] { "蜀","吴","魏","群" };
    public static string[] COUNTRY_NAME_FULL = new string[4] { "蜀国", "吴国", "魏国", "群雄" };
#endregion

    public const int ARENA_CHALLENGE_NUM = 10;
    public const string LAYER_GAME_UI = "GameUI";
    public const string SCENE_NAME_SPLASH = "SplashScene";
    public const string SCENE_NAME_LOGIN = "LoginScene";
    public const string SCENE_NAME_MAIN = "GameMainScene";
    public const string SCENE_NAME_BATTLE = "GameBattleScene";
    public const string SCENE_NAME_STAGE = "StageScene";
    public const string SCENE_NAME_LOADING = "LoadingScene";
    public const string SCENE_NAME_OPENNING = "OpenScene";

    /// <summary>
    /// The order must line up with XS_Scene, because KGlobalManager looks up
    /// (int)XS_Scene.GAME_MAIN here and compares the result with the loaded level's name.
    /// </summary>
    public static string[] XS_SceneString = new string[7]{
		SCENE_NAME_SPLASH,
		SCENE_NAME_LOGIN,
		SCENE_NAME_MAIN,
		SCENE_NAME_BATTLE,
		SCENE_NAME_STAGE,
		SCENE_NAME_LOADING,
		SCENE_NAME_OPENNING,
	};

    public enum CurrencyType
    {
        GOLD,
        MONEY,
        FAME,
    }
    public static string MONEY_NAME = "银两";
    public static string GOLD_NAME = "元宝";
    public static string HERO_POINT_NAME = "魂晶";
    public static string FAME_NAME = "声望";
    public static string AP_NAME = "体力";
    public static string EXP_NAME = "经验值";
    public static string INVENTORY_NAME = "行囊";
    public static string EXPEDITION_NAME = "试炼币";
    public static string PET_FOOD_NAME = "饱食度";

    //装备稀有等级颜色
    public static Color sColor_EquipRare_Lv_0 = Color.white;
    public static Color sColor_EquipRare_Lv_1 = Color.green;
    /// <summary>
    /// Each component is divided by 255f, turning byte values into the 0 to 1 range Color uses;
    /// 116/255f is about 0.455.
    /// </summary>
    public static Color sColor_EquipRare_Lv_2 = new Color(0 / 255f, 116 / 255f, 255 / 255f);
    public static Color sColor_EquipRare_Lv_3 = new Color(160 / 255f, 70 / 255f, 255 / 255f);
    public static Color sColor_EquipRare_Lv_4 = new Color(255 / 255f, 156 / 255f, 0 / 255f);
    /// <summary>
    /// Indexed by equipment rarity 0 to 4. The hero and pet table below has four levels and reaches
    /// blue at level 1, one step earlier than equipment.
    /// </summary>
    public static Color[] sColors_EquipRare = new Color[5] { sColor_EquipRare_Lv_0, sColor_EquipRare_Lv_1, sColor_EquipRare_Lv_2, sColor_EquipRare_Lv_3, sColor_EquipRare_Lv_4 };
    // 英雄 宠物
    public static Color sColor_HeroPetRare_Lv_0 = Color.white;
    public static Color sColor_HeroPetRare_Lv_1 = new Color(0 / 255f, 116 / 255f, 255 / 255f);
    public static Color sColor_HeroPetRare_Lv_2 = new Color(160 / 255f, 70 / 255f, 255 / 255f);
    public static Color sColor_HeroPetRare_Lv_3 = new Color(255 / 255f, 156 / 255f, 0 / 255f);
    public static Color[] sColors_HeroPetRare = new Color[4] { sColor_HeroPetRare_Lv_0, sColor_HeroPetRare_Lv_1, sColor_HeroPetRare_Lv_2, sColor_HeroPetRare_Lv_3 };


    //文字颜色
    public static string WHITE_WORD = "[ffffff]";
    public static string RED_WORD = "[ff0000]";
    public static string YELLOW_WORD = "[f5ea28]";
    public static string BLUE_WORD = "[00deff]";
    public static string GREEN_WORD = "[00ff00]";
    public static string PURPLE_WORD = "[a046ff]";
    public static string ORANGE_WORD = "[ff9c00]";
    public static string GRAY_WORD = "[aaaaaa]";

    public static string LABEL_COLOR_YELLOW = "[f5ea28]";
    public static string LABEL_COLOR_BLUE = "[00deff]";
    public static string LABEL_COLOR_BLUE_LOW = "[009abb]";
    public static string LABEL_COLOR_ATTR_NAME = "[eed59f]";
    public static string LABEL_COLOR_ATTR_DATA = "[f6eddb]";
    public static string LABEL_COLOR_CHAR_NAME = "[ffffff]";
    public static string LABEL_COLOR_LEVEL = "[ffff00]";
    public static string LABEL_COLOR_GOLD = "[ffd700]";
    public static string LABEL_COLOR_MONEY = "[f4f4f4]";
    public static string LABEL_COLOR_EXP = "[87cdfa]";
    public static string LABEL_COLOR_FAME = "[ffffff]";
    public static string LABEL_COLOR_EQUIP_KIND = "[fff000]";
    public static string LABEL_COLOR_DISABLE_MODULE = "[ff0000]";
    public static string LABEL_COLOR_AP = "[98fb98]";
    public static string LABEL_COLOR_SKILL = "[00ff00]";
    public static string LABEL_COLOR_RARE_WHITE = "[f5f5f5]";
    public static string LABEL_COLOR_RARE_GREEN = "[00ff00]";
    public static string LABEL_COLOR_RARE_BLUE = "[00bfff]";
    public static string LABEL_COLOR_RARE_PURPLE = "[ee00ee]";
    public static string LABEL_COLOR_RARE_ORANGE = "[ff8c00]";
    public static string LABEL_COLOR_BUILDING = "[ffff00]"; // 建筑物

    public static string COLOR_SET_HINT_NAME = LABEL_COLOR_ATTR_NAME;
	
	//target label color
	public static string LABEL_COLOR_BUTTON_ENABLE		=	"[ffffff]";
	public static string LABEL_COLOR_BUTTON_UNENABLE	=	"[909090]";

    public static string[] LABEL_COLOR_COUNTRYS = new string[4]
    {
        "[00aa00]","[aa0000]","[00bfff]","[ffff00]"
    };

    /// <summary>
    /// 144/255f is the same grey as the [909090] code in LABEL_COLOR_BUTTON_UNENABLE, since hex 90
    /// is 144.
    /// </summary>
    public static Color sColor_Button_UnEnable = new Color(144 / 255f, 144 / 255f, 144 / 255f);
    public static Color sColor_Button_Enable = Color.white;

    public static string COLOR_MODULE_NAME = "[00ffff]"; // 浅蓝色

    /// <summary>
    /// 37 values, 0 to 36, each indexing EquipWordCN, which has the same 37 entries in the same
    /// order. Inserting or reordering a member here shifts every later name.
    /// </summary>
    public enum EquipWordEN
    {
        STR, AGI, STA, ATT_PCT, MIN_ATT, MAX_ATT, BLOCK, SPEED_PCT, EVADE, HP, HP_PCT, SP, SP_PCT, PIERCE, HIT, BRK, DEFENCE, CRIT, TOUGH, ATT, SPEED, BLOCK_PCT, EVADE_PCT, PIERCE_PCT, HIT_PCT, BRK_PCT, DEFENCE_PCT, CRIT_PCT, TOUGH_PCT,
        DOUBLE_STRIKE, THREE_STRIKE, BONUS_GET_MONEY, BONUS_GET_EXP, PROB_EVD, MP_REMAIN, PROB_PARRY, PARRY_RATE
    };
    public enum EquipTypeEN
    {
        WEAPON, BODY
    };
    public enum EquipKindEN
    {
        /// <summary>
        /// The 14 values from 0 to 13 map to the 14 entries of EquipKindCN. NONE is -1 and has no
        /// entry there, so it must be checked before indexing.
        /// </summary>
        HEAVY, SPEAR, SWORD, DUAL_SWORD, FAN, FIST, BOW, HELMET, HAND, WAIST, ACCESSORY, ARMOR, RING, BOOT, NONE = -1
    };
    public static string[] EquipKindCN = new string[]
		{
		    "重武",
		    "枪",
		    "单手武器",
		    "双持武器",
		    "扇子",
		    "爪环",
		    "弓弩",
		    "头盔",
		    "护腕",
		    "腰带",
		    "饰品",
		    "铠甲",
		    "戒指",
		    "靴子"
		};
    public static string[] EquipWordCN = new string[]
		{
		    "力量",
		    "敏捷",
		    "耐力",
		    "攻击百分比",
		    "最小攻击",
		    "最大攻击",
		    "格挡",
		    "速度百分比",
		    "闪避",
		    "气血",
		    "气血百分比",
		    "法力",
		    "法力百分比",
		    "穿透",
		    "命中",
		    "破防",
		    "防御",
		    "暴击",
		    "韧性",
		    "攻击",
		    "速度",
		    "格挡百分比",
		    "闪避百分比",
		    "穿透百分比",
		    "命中百分比",
		    "破防百分比",
		    "防御百分比",
		    "暴击百分比",
		    "韧性百分比",
		    "连击", "三连击", "银两加成", "经验加成", "闪避几率", "法力保留", "格挡几率", "格挡减伤"
		};

    public static string[] HeroDescCN = new string[] {
		"力量型",
		"敏捷型",
		"耐力型",		
		"力敏型",
		"敏耐型",
		"力耐型",		
		"平均型"
	};

    public static string[] HeroRareCN = new string[] {
        "初级武将",
        "中级武将",
        "高级武将",
        "传说武将"
    };
    /// <summary>
    /// Values 0 to 3 index HeroRareCN and sColors_HeroPetRare, both of which have four entries.
    /// </summary>
    public enum HeroRareEN { NORMAL = 0, RARE = 1, ELITE = 2, SUPER = 3 };
    public static string[] SkillTypeCN = new string[] {
        "攻击",
        "防御",
        "辅助",
        "特殊"
    };
    public static string[] PetRareCN = new string[] {
        "低级宠物",
        "中级宠物",
        "高级宠物"
    };

    /// <summary>
    /// NONE is 0, so a default InventoryType, such as an unset mInvType, reads as NONE.
    /// </summary>
    public enum InventoryType
    {
        NONE, EQUIP, ITEM, GEM, HERO, PET, CHEST, CLIP, TREASURE ,FRAGMENT, HERO_SKILL
    };
    public enum SkillTimeEN
    {
        START,
        ROUND_START,
        ATT_BEFORE,
        ATT,
        DEF,
        ATT_AFTER,
        DEF_AFTER,
        OTHER
    }

    public enum ChestType
    {
		/// <summary>
		/// Values count up from 0 in declaration order (MONEY is 0, CHEST is 8, MONEY_RANDOM is 9),
		/// so inserting or reordering a member renumbers every member after it.
		/// </summary>
		MONEY,GOLD,STAMINA,EQUIP,ITEM,GEM,HERO,PET,CHEST,
		//random
		MONEY_RANDOM,STAMINA_RANDOM,EQUIP_RANDOM,ITEM_RANDOM,GEM_RANDOM,HERO_RANDOM,PET_RANDOM,CHEST_RANDOM,
		CUSTOM,EXP,EXP_RANDOM,FAME,FAME_RANDOM,
		//treasure
		TREASURE_CLIP,TREASURE,
        //魂晶
        HERO_POINT,
        //试炼币
        EXPEDITION_COIN,
        //宠物食物
        PET_FOOD,  
        //蓝色品质宠物
        BLUE_PET,
        //紫色品质宠物
        PURPLE_PET,
        //紫色英雄
        PURPLE_HERO,
        //紫色装备
        PURPLE_EQUIP,
        //any equip word
        EQUIP_ASSIGN_WORD_NUM,
        //碎片
        FRAGMENT,
    };

    public enum TrainingType
    {
        WAITING,
        PERSONAL,
        ROOM,
        SPECIAL_ROOM,
        /// <summary>
        /// NONE is -1, outside the 0 to 3 run of the other values, so a default TrainingType is
        /// WAITING, not NONE.
        /// </summary>
        NONE = -1,
    }

    public delegate void CommCallback();

 	public const int	ACTIVITY_FREE_AP_RECOVER_AM_HOUR	=	12;
 	public const int	ACTIVITY_FREE_AP_RECOVER_PM_HOUR	=	18;
 	public const int	ARENA_STOP_FIGHT_HOUR			=	3;
	
	public const string NET_DATA_KEY					= "_net_data_key_placeholder_";//constant data key , match with service

	/// <summary>
	/// Reciprocals of a 960 by 640 reference size; multiplying a pixel value by these gives its
	/// fraction of that size, so 480 times 1/960 is 0.5.
	/// </summary>
	public const float STRETCH_RELATIVE_SIZE_X	= 1f / 960f;
	public const float STRETCH_RELATIVE_SIZE_Y = 1f / 640f;

    /// <summary>
    /// Field names read from a connection reply to get its error code and message.
    /// </summary>
    public const string CONNECT_RTV_ERR_CODE = "err_code";
    public const string CONNECT_RTV_ERR_MESSAGE= "err_message";

	public const string IN_RESOURCES_LOCAL_VERSION_CTRL_FILE_IN = "local_version_ctrl";
	public const string LOCAL_VERSION_CTRL_FILE = "local_version_ctrl.bin";

    public static string STR_HINT_CANNOT_CONNECT_TO_HOST	= "服务器无法正常连接!";

    public static string[] SetName = new string[] {
        "穷奇","麒麟","赤凤","玄武","白虎","青龙","朱雀",
    };
    public const float MAX_CONNECT_TIME = 20;
	
	//regex
	public const string REGEX_NICK_NAME					=	@"^([一-龥]|[0-9]|[a-zA-Z]){2,6}$";
    public const string REGEX_WIN_ROAR = @"^.{2,16}$";
	/// <summary>
	/// Allows 3 to 11 digits, ASCII letters or underscores; the login pattern allows up to 12, so a
	/// 12-character value passes the login check but not this one.
	/// </summary>
	public const string REGEX_ACCOUNT_PASSWORD			=	@"^([0-9]|[a-zA-Z]|_){3,11}$";
	/// <summary>
	/// Exactly 16 ASCII letters or digits, with no separators.
	/// </summary>
	public const string REGEX_EXCHANGE_CODE				=	@"^([0-9]|[a-zA-Z]){16}$";
	public const string REGEX_LOGIN_ACCOUNT_PASSWORD	=	@"^([0-9]|[a-zA-Z]|_){3,12}$";
	public const string REGEX_SEARCH_FRIEND_UID			=	@"^([0-9])+$";
	public const string REGEX_CHAT						=	@"{1,24}";

    public enum GlobalChatType
    {
        Normal,
        ShareBattleReplay,
        GM_LV_1,
    }
	
	#region UM marks
	/// <summary>
	/// Each purchase kind has its own numeric string, running from 0 to 16 with no gaps or repeats,
	/// so the next free mark is 17.
	/// </summary>
	public static string UM_BUY_ARENA_CD        = "0";
	public static string UM_BUY_PET_FOOD_ADD    = "1";
	public static string UM_BUY_PET_CD          = "2";
	public static string UM_BUY_PET_FOOD_REFRESH= "3";
	public static string UM_BUY_SKILL_REFRESH   = "4";
	public static string UM_BUY_INVEN_ADD       = "5";
	public static string UM_BUY_TREE            = "6";
	public static string UM_BUY_BLACK_BUY       = "7";
	public static string UM_BUY_GAMBLING        = "8";
	public static string UM_BUY_AP              = "9";
	public static string UM_BUY_SHOP_BUY        = "10";
	public static string UM_BUY_PURGATORY_AUTO  = "11";
	public static string UM_BUY_MINE_REFRESH    = "12";
	public static string UM_BUY_SIGN            = "13";
	public static string UM_BUY_HERO_POINT_REFRESH = "14";
	public static string UM_BUY_LUNA_CHEST      = "15";
	public static string UM_BUY_LUNA_KEY        = "16";
	#endregion
}
