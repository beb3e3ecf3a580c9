/*
 * Represents a hero item whose rare comes from the hero table and whose grade is parsed from data.
 * Every constructor sets the base fields and then calls getHeroUniqueData. data can also hold
 * counters as "up,day#refresh,day", read by getHeroUpNum and getHeroRefreshNum. GetHeroUpMatNum
 * and GetHeroUpHeroPointNum pick the upgrade table matching rare and read the cost for the current
 * level.
 */
using System;
using UnityEngine;

public class InventoryHero : InventoryBase
{
    public int rare;
    public int grade;//突破次数

    public InventoryHero(LitJson.JsonData jsonData)
    {
        // Unlike the equipment constructor, slot_num and level are read unconditionally here.
        slot_id = jsonData["slot_num"].toInt();
        id = jsonData["id"].toInt();
        type = KGameDefine.InventoryType.HERO;
        kind = (KGameDefine.EquipKindEN)jsonData["kind"].toInt();
        level = jsonData["level"].toInt();
        num = 1;
        data = jsonData["data"].toString();

        getHeroUniqueData();
    }

    public InventoryHero(InventoryBase InvenData)
    {
        slot_id = InvenData.slot_id;
        id = InvenData.id;
        type = KGameDefine.InventoryType.HERO;
        kind = InvenData.kind;
        level = InvenData.level;
        num = 1;
        data = InvenData.data;

        getHeroUniqueData();
    }

	/// <summary>
	/// This constructor leaves slot_id and kind at their defaults and stores the grade as text in
	/// data, so getHeroUniqueData parses it back: hero_grade 2 gives data "2" and grade 2.
	/// </summary>
	public InventoryHero(int hero_id, int hero_level,int hero_grade)
	{
		id = hero_id;
		type = KGameDefine.InventoryType.HERO;
		level = hero_level;
		num = 1;
		data = string.Empty+hero_grade;

		getHeroUniqueData();
	}

	private void getHeroUniqueData()
    {
        rare = KGameData.sJSData_HeroData[id]["rare"].toInt();

        if (data != null)
        {
            try
            {
                // grade is the whole data string parsed as an integer, so a null or non-numeric
                // string such as a "3,12#1,12" counter value yields grade 0.
                grade = Int32.Parse(data);
            }
            catch (Exception)
            {
                grade = 0;
            }
        }
        else
        {
            grade = 0;
        }
    }

    //获取当前武将input的状态
    public int getHeroUpNum()
    {
        string[] heroUpAndRefresh = data.Split('#');
        // The part before '#' is "count,day"; with fewer than two fields, or when sIsAnotherDay
        // reports another day, the count reads as 0.
        string[] heroUpdata = heroUpAndRefresh[0].Split(',');
        if (heroUpdata.Length < 2)
        {
            return 0;
        }
        else
        {
            if (XSGameUtil.sIsAnotherDay(Int32.Parse(heroUpdata[1])))
            {
                return 0;
            }
        }
        return Int32.Parse(heroUpdata[0]);
    }

    public int getHeroRefreshNum()
    {
        // The refresh counter is the part after '#', read the same way, and is 0 when there is no
        // '#'.
        string[] heroUpAndRefresh = data.Split('#');
        if (heroUpAndRefresh.Length < 2)
        {
            return 0;
        }
        else
        {
            string[] heroRefresh = heroUpAndRefresh[1].Split(',');
            if (heroRefresh.Length < 2)
            {
                return 0;
            }
            else
            {
                if (XSGameUtil.sIsAnotherDay(Int32.Parse(heroRefresh[1])))
                {
                    return 0;
                }
            }
            return Int32.Parse(heroRefresh[0]);
        }
    }

    //获取当前武将升级进阶所需的材料数量
    public int GetHeroUpMatNum()
    {
        // rare 0 to 3 select the Low, Mid, High and Legend tables and limits; any other rare costs
        // 0.
        switch (rare)
        {
            case 0:
                // A level at or above the rare's limit means no further upgrade, so the cost is 0.
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_LOW"].toInt())
                    return 0;
                // A level past the end of the table is clamped to the last row and written back
                // into the level field: with 50 rows, level 60 and limit 80, level becomes 49.
                if (level >= KGameData.sJSData_HeroUpData_Low.Count)
                {
                    level = KGameData.sJSData_HeroUpData_Low.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_Low[level]["hero"].toInt();
            case 1:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_MID"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_Mid.Count)
                {
                    level = KGameData.sJSData_HeroUpData_Mid.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_Mid[level]["hero"].toInt();
            case 2:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_HIGH"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_High.Count)
                {
                    level = KGameData.sJSData_HeroUpData_High.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_High[level]["hero"].toInt();
            case 3:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_LEGEND"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_Legend.Count)
                {
                    level = KGameData.sJSData_HeroUpData_Legend.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_Legend[level]["hero"].toInt();
            default:
                return 0;
        }
    }

    //获取英雄升级需求的英雄点数量
    public int GetHeroUpHeroPointNum()
    {
        // Same table selection, limits and level clamping as GetHeroUpMatNum, reading the
        // hero_point column instead of hero.
        switch (rare)
        {
            case 0:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_LOW"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_Low.Count)
                {
                    level = KGameData.sJSData_HeroUpData_Low.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_Low[level]["hero_point"].toInt();
            case 1:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_MID"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_Mid.Count) {
                    level = KGameData.sJSData_HeroUpData_Mid.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_Mid[level]["hero_point"].toInt();
            case 2:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_HIGH"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_High.Count) {
                    level = KGameData.sJSData_HeroUpData_High.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_High[level]["hero_point"].toInt();
            case 3:
                if (level >= KGameData.sJsObjData_GameStaticValues["HERO_LEVEL_LIMIT_LEGEND"].toInt())
                    return 0;
                if (level >= KGameData.sJSData_HeroUpData_Legend.Count) {
                    level = KGameData.sJSData_HeroUpData_Legend.Count - 1;
                }
                return KGameData.sJSData_HeroUpData_Legend[level]["hero_point"].toInt();
            default:
                return 0;
        }
    }
}
