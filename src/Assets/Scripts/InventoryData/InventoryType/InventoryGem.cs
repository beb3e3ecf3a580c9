/*
 * Represents a gem item and formats its stat bonus from the gem table. The bonus at a level is
 * base plus grow times level, shown divided by 100 with a "%" for percent stats. ShowLevelData
 * uses it for both the current and the maximum level. getGemUpNum reads a counter from data that
 * reads as 0 when XSGameUtil.sIsAnotherDay reports another day.
 */
using System;

public class InventoryGem : InventoryBase
{
    public InventoryGem() { 
    }
    public InventoryGem(InventoryBase InvenData)
    {
        slot_id = InvenData.slot_id;
        id = InvenData.id;
        type = KGameDefine.InventoryType.GEM;
        kind = InvenData.kind;
        level = InvenData.level;
        num = 1;
        data = InvenData.data;
    }

    //获取宝石input的状态
    public int getGemUpNum()
    {
        // data has the form "count,day": with fewer than two fields the count is 0, and otherwise
        // the second field goes to sIsAnotherDay.
        string[] gemUpdata = data.Split(',');
        if (gemUpdata.Length < 2)
        {
            return 0;
        }
        else
        {
            if (XSGameUtil.sIsAnotherDay(Int32.Parse(gemUpdata[1])))
            {
                return 0;
            }
        }
        return Int32.Parse(gemUpdata[0]);
    }

    //宝石升级
    public string ShowLevelData()
    {
        int word_id = KGameData.sJSData_GemData[id]["word_id"].toInt();
        string word_name = KGameDefine.EquipWordCN[word_id];
        int max_level = KGameData.sJsObjData_GameStaticValues["GEM_LEVEL_LIMIT"].toInt();
        // The level line shows current over GEM_LEVEL_LIMIT, and the bonus line shows the bonus at
        // the current level next to the bonus at the limit.
        return "升级等级 (" + KGameDefine.LABEL_COLOR_YELLOW + level + "/" + max_level + "[-])" + "\n" +
                    KGameDefine.LABEL_COLOR_BLUE + word_name + " +" + GetPlus(level) + "(" + KMulLanguage.sGetText("S_INVEN_DATA_MAX") + "+" + GetPlus(max_level) + ")[-]" + "\n";
    }
    public string GetPlus(int level)
    {
        int word_id = KGameData.sJSData_GemData[id]["word_id"].toInt();
        string word_name = string.Empty;
        if (id >= 0)
        {
            // Example: base 100 and grow 20 at level 3 give 160, shown as "1.6%" for a percent
            // stat or "160" otherwise.
            int value = KGameData.sJSData_GemData[id]["base"].toInt() + KGameData.sJSData_GemData[id]["grow"].toInt() * level;
            if (CharInventoryData.IsPercentWord(word_id))
            {
                float val = value / 100f;
                word_name += val + "%";
            }
            else
            {
                word_name += value;
            }
        }
        return word_name;
    }
}
