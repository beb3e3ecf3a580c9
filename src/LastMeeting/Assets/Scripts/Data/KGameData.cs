/*
 * Static store for the game's loaded data tables, held as LitJson JsonData or as int arrays, with
 * no instance state. sGetLevelUpExp and sGetKillMonsterExp read per-level values and clamp a level
 * past the end of the table to its last entry. sGetEquipSetWords indexes sEquipSetData by set ID
 * and passes the piece count to EquipSet.getEquipSetWords. Nothing here assigns the fields, so
 * they must be filled before any getter runs, or the lookup dereferences null.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class KGameData
{
    /// <summary>
    /// Not used by the getters below, which clamp only by table length.
    /// </summary>
    public const int S_MAX_LEVEL = 99;

    public static JsonData sJSData_EquipInfo;			//装备资料
    public static JsonData sJSData_EquipWordVolatility;//词条浮动
    public static JsonData sJSData_MissionData;			//副本资料
    public static JsonData sJSData_MissionHardData;    //困难副本资料
    public static JsonData sJSData_DungeonData;		//关卡资料
    public static JsonData sJSData_AnimalBattleData;   //冷兽试炼戦資料集
    public static JsonData sJSData_ChipBattleData;    //金鶏挑戦戦資料集
    public static JsonData sJSData_ArenaRewardData; //竞技场奖励资料
    public static JsonData sJSData_SkillData;			//技能资料
    public static JsonData sJSData_EnemyData;			//怪物资料
    public static JsonData sJsData_ChestData;
    public static JsonData sJSData_GemData;
    public static JsonData sJSData_ItemData;			//道具资料
    public static JsonData sJSData_FragmentData;		//碎片数据
    public static JsonData sJsData_ArenaChallengeData;	//竞技场挑战者资料
    public static JsonData sJSData_StartReward;			//初始奖励资料
    public static JsonData sJSData_PetData;				//宠物资料
    public static JsonData sJSData_PetSkillData;		//宠物技能资料
    public static JsonData sJSData_HeroData;
    public static JsonData sJSData_HeroUpData_Low;
    public static JsonData sJSData_HeroUpData_Mid;
    public static JsonData sJSData_HeroUpData_High;
    public static JsonData sJSData_HeroUpData_Legend;
    public static JsonData sJSData_VipData;
    public static JsonData sJsData_HeroUseData;
    public static JsonData sJsData_PetUseData;
    public static JsonData sJsData_PetGrowthData;
    public static JsonData sJsData_PetLockData;
    public static JsonData sJsData_VipOptionDesc;
    public static JsonData sJsData_HeroExpertPlusData;
    public static JsonData sJsObjData_GameStaticValues;
    public static JsonData sJsData_HelpData;			//帮助资料
    public static JsonData sJsData_AchievementData;		//成就资料
    public static JsonData sJsObjData_CustomGiftData;
    public static JsonData sJsData_LoadingHintData;
    public static JsonData sJsData_HeroComboSkillData;
    public static JsonData sJsData_30DayGiftData;
    public static JsonData sJsData_WinWordData;			//胜利开场副标题资料
    public static JsonData sJsObjData_Lottery_Data;     //翻牌奖励资料
    public static JsonData sJsData_DailyQuestData;		//每日任务资料
    public static JsonData sJsData_Enchant_Low_Data;	//附魔资料 低级
    public static JsonData sJsData_Enchant_Medium_Data; //附魔资料 中级
    public static JsonData sJsData_Enchant_High_Data;   //附魔资料 高级
    /*摇钱树*/
    public static JsonData sjsData_MoneyTree_Data;
    /*珍宝*/
    public static JsonData sJsData_Treasure;			//珍宝
    public static JsonData sJsData_Treasure_Clip;		//珍宝材料
    public static JsonData sJsData_Treasure_Level;		//珍宝等级
    public static JsonData sJsData_Treasure_Grade;		//珍宝阶级
    /*npc武将*/
    public static JsonData sJsData_NPCCalcHero;

    /*field information*/
    public static JsonData sJsData_CountryArea;
    public static JsonData sJsData_CountryOfficial;
    public static JsonData sJsData_CountryFair;

    #region
    /*炼狱*/
    public static int[] sPurgatoryExp;
    /// <summary>
    /// Jagged, so each row can have its own length.
    /// </summary>
    public static int[][] sPurgatoryEnemys;
    #endregion

    /// <summary>
    /// sGetEquipSetWords uses the set ID directly as the list position, so entry i must be the set
    /// with ID i.
    /// </summary>
    public static List<EquipSet> sEquipSetData;

    /*稀有*/
    public static int[][] sAllRareHerosID;			//所有翻牌英雄ID
    public static int[][] sAllRarePetsID;			//所有翻牌宠物ID

    /*武将替换资料*/
    public static int[][] sHeroConvertID;			//所有替换武将 ID
    public static int[][] sHeroConvertWeight;		//所有替换武将权重

    /*宠物替换资料*/
    public static int[][] sPetConvertID;
    public static int[][] sPetConvertWeight;

    /*等级と経験値関連*/
    public static int[] sCharLevelUpExp;
    public static int[] sKillMonsterExp;

    /// <summary>
    /// Only levels above the table are clamped: with a 100-entry table, level 150 reads entry 99. A
    /// negative level is not clamped and throws IndexOutOfRangeException.
    /// </summary>
    public static int sGetLevelUpExp(int level)
    {
        if (level >= sCharLevelUpExp.Length)
        {
            level = sCharLevelUpExp.Length - 1;
        }

        return sCharLevelUpExp[level];
    }

    /// <summary>
    /// Same clamping as sGetLevelUpExp, applied to sKillMonsterExp.
    /// </summary>
    public static int sGetKillMonsterExp(int level)
    {
        if (level >= sKillMonsterExp.Length)
        {
            level = sKillMonsterExp.Length - 1;
        }

        return sKillMonsterExp[level];
    }

    /// <summary>
    /// A set ID outside the list throws ArgumentOutOfRangeException; a piece count outside 2 to 7
    /// returns an empty list from EquipSet.
    /// </summary>
    public static List<EquipWord> sGetEquipSetWords(int equip_set_id, int equip_set_num)
    {
        return sEquipSetData[equip_set_id].getEquipSetWords(equip_set_num);
    }
}
