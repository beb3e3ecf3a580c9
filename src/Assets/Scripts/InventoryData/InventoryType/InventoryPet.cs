/*
 * Pet or hero item built from an InventoryBase: the constructor copies the fields, forces num to 1
 * and parses skill slots from data. Rarity selects one of three growth tables that give slot
 * counts per level. Level caps come from static values for rarity 0 and 1, or from the table
 * length otherwise. Lock costs are read from the lock table, and level_data is formatted into
 * colored attribute lines.
 */
using System;
using System.Text;
using LitJson;

public class InventoryPet : InventoryBase
{
    public int rare;
    public int[][] skill_data;//每格 [技能id(-1为空), 锁定(>0)]

    public InventoryPet(InventoryBase InvenData)
    {
        slot_id = InvenData.slot_id;
        id = InvenData.id;
        type = InvenData.type;
        kind = InvenData.kind;
        level = InvenData.level;
        num = 1;
        data = InvenData.data;

        getPetUniqueData();
    }

    //data: 其他#技能id,锁定;技能id,锁定;...
    private void getPetUniqueData()
    {
        // Heroes keep an empty skill array and take their rarity from the hero table instead.
        skill_data = new int[0][];
        if (type == KGameDefine.InventoryType.HERO)
        {
            //转换界面也用它给武将按稀有度排序
            rare = KGameData.sJSData_HeroData[id]["rare"].toInt();
            return;
        }
        rare = KGameData.sJSData_PetData[id]["rare"].toInt();

        string[] skills = new string[0];
        // Only the part after the first '#' is read: with "x#101,1;205", skills are "101,1" and
        // "205". If the level allows 3 slots, the result is [101,1], [205,0], [-1,0].
        string[] datas = (data == null) ? new string[0] : data.Split('#');
        if (datas.Length > 1 && datas[1].Trim().Length > 0)
        {
            skills = datas[1].Split(';');
        }

        // The larger of the two is taken, so stored skills are never dropped even if the table
        // allows fewer slots.
        int slot_num = Math.Max(getSkillNum(level), skills.Length);
        skill_data = new int[slot_num][];
        for (int i = 0; i < slot_num; i++)
        {
            skill_data[i] = new int[] { -1, 0 };
            if (i >= skills.Length)
                continue;
            string[] skill = skills[i].Split(',');
            if (skill[0].Trim().Length > 0)
                skill_data[i][0] = int.Parse(skill[0]);
            if (skill.Length > 1 && skill[1].Trim().Length > 0)
                skill_data[i][1] = int.Parse(skill[1]);
        }
    }

    private JsonData getSkillLimitData()
    {
        switch (rare)
        {
            case 0:
                return KGameData.sJsData_PetGrowthData["low_skill"];
            case 1:
                return KGameData.sJsData_PetGrowthData["mid_skill"];
            default:
                return KGameData.sJsData_PetGrowthData["high_skill"];
        }
    }

    private int getSkillNum(int lv)
    {
        JsonData skill_limit_data = getSkillLimitData();
        // Levels past the table's end use its last row.
        if (lv >= skill_limit_data.Count)
            lv = skill_limit_data.Count - 1;
        return skill_limit_data[lv]["skill_num"].toInt();
    }

    //升级上限,到了低/中级宠物可以进阶
    public int getMaxLevel()
    {
        if (rare == 0)
            return KGameData.sJsObjData_GameStaticValues["PET_L_LEVEL_LIMIT"].toInt();
        else if (rare == 1)
            return KGameData.sJsObjData_GameStaticValues["PET_N_LEVEL_LIMIT"].toInt();
        // Any other rarity caps at the last row index of the high_skill table.
        return getSkillLimitData().Count - 1;
    }

    public int getMaxSkillSlot()
    {
        return getSkillNum(getMaxLevel());
    }

    //领悟技能所需的饱食度
    public int GetLearnDegree()
    {
        return sGetTableValue(KGameData.sJsData_PetUseData, level, "learn_degree");
    }

    //当前饱食度(所有宠物共用)
    public int getFeedDegree()
    {
        return Summer_Cache.petCache.foodExp;
    }

    private int getLockedNum()
    {
        int locked = 0;
        for (int i = 0; i < skill_data.Length; i++)
        {
            // A slot counts only when it holds a skill (id 0 or more) and its lock value is above
            // 0.
            if (skill_data[i][0] >= 0 && skill_data[i][1] > 0)
                locked++;
        }
        return locked;
    }

    //再锁定一个技能,每次领悟多消耗的锁定道具
    public int getLockItemNum()
    {
        // The row index is the current locked count, so with 2 locked this reads row 2, the cost
        // of the third lock.
        return sGetTableValue(KGameData.sJsData_PetLockData, getLockedNum(), "lock_num");
    }

    //当前锁定的技能,每次领悟共消耗的锁定道具
    public int getTotalLockNum()
    {
        int total = 0;
        int locked = getLockedNum();
        // Sums rows 0 to locked-1: with 2 locked skills, rows 0 and 1.
        for (int i = 0; i < locked; i++)
        {
            total += sGetTableValue(KGameData.sJsData_PetLockData, i, "lock_num");
        }
        return total;
    }

    private static int sGetTableValue(JsonData table, int index, string key)
    {
        // A null or empty table costs 0; an index past the end clamps to the last row.
        if (table == null || table.Count == 0)
            return 0;
        if (index >= table.Count)
            index = table.Count - 1;
        return table[index][key].toInt();
    }

    //宠物属性,每行一条
    public string GetLevelData()
    {
        JsonData petData = KGameData.sJSData_PetData[id];
        if (!petData.Contains("level_data"))
            return string.Empty;
        string levelData = petData["level_data"].toString();
        if (levelData.Length <= 0 || levelData.Equals("-1"))
            return string.Empty;

        StringBuilder builder = new StringBuilder(string.Empty);
        // Each pair is word id and per-level value. It is shown scaled by the current level and by
        // the max level: value 50 at level 3 gives 150, which a percent word shows as 1.5%.
        int[][] arr = SKUtils.ExplodeEx(";", ",", levelData);
        int max_level = getMaxLevel();
        for (int i = 0; i < arr.Length; i++)
        {
            int word_id = arr[i][0];
            int value = arr[i][1];
            if (i > 0)
                builder.Append("\n");
            builder.Append(KGameDefine.LABEL_COLOR_BLUE).Append(KGameDefine.EquipWordCN[word_id] + " +")
                .Append(sGetWordValue(word_id, value * level))
                .Append("(" + KMulLanguage.sGetText("S_INVEN_DATA_MAX") + "+").Append(sGetWordValue(word_id, value * max_level))
                .Append(")[-]");
        }
        return builder.ToString();
    }

    private static string sGetWordValue(int word_id, int value)
    {
        if (CharInventoryData.IsPercentWord(word_id))
            return (value / 100f) + "%";
        return string.Empty + value;
    }

    public string ShowLevelData()
    {
        string levelData = GetLevelData();
        // Header line with current and max level, followed by the attribute lines when there are
        // any.
        return "升级等级 (" + KGameDefine.LABEL_COLOR_YELLOW + level + "/" + getMaxLevel() + "[-])" + "\n" +
               (levelData.Length > 0 ? levelData + "\n" : string.Empty);
    }
}
