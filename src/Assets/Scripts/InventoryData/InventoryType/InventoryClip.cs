/// <summary>
/// Represents a treasure clip item and builds its display strings from the clip and treasure
/// tables. A clip row's t_id points at a treasure row, which supplies the number of clips needed to
/// combine and the NPC and player rates used for the rate label.
/// </summary>
public class InventoryClip : InventoryBase
{
    public InventoryClip(int id, int num)
    {
        this.id = id;
        type = KGameDefine.InventoryType.CLIP;
        this.num = num;
        kind = KGameDefine.EquipKindEN.HEAVY;
    }

    public InventoryClip(InventoryBase InvenData)
    {
        slot_id = InvenData.slot_id;
        id = InvenData.id;
        type = KGameDefine.InventoryType.CLIP;
        kind = InvenData.kind;
        level = InvenData.level;
        // The copy constructor sets the count to 1 rather than copying the source's num; slot, id,
        // kind, level and data are copied.
        num = 1;
        data = InvenData.data;
    }

    public static string sGetName(int id)
    {
        return KMulLanguage.sGetTreasureClipName(id);
    }
    public static string sGetDesc(int id)
    {
        // The clip row only links to its treasure, so clip_num is read from the treasure row found
        // through t_id.
        int t_id = KGameData.sJsData_Treasure_Clip[id]["t_id"].toInt();
        string clipName = KMulLanguage.sGetTreasureClipName(id);
        int clipNeedNum = KGameData.sJsData_Treasure[t_id]["clip_num"].toInt();
        // The text uses [rrggbb]...[-] color tags around the clip name and the required count.
        return /*[ffff00]奥义石第1卷[-]*/ "[ffff00]" + clipName + "[-]"
             + "的碎片之一" + "\n"
             + "集齐所有" + "[ffff00]" + clipNeedNum + "个[-]碎片可以合成奥义石" + "\n"
             + "可以通过" + KGameDefine.COLOR_MODULE_NAME + "夺宝,开月光宝箱,关卡掉落" + "[-]等方式获得其他碎片";
    }

    public static string sGetRobRate(int id, bool is_npc)
    {
        int t_id = KGameData.sJsData_Treasure_Clip[id]["t_id"].toInt();
        int rate = 0;
        // is_npc chooses between the npc_rate and player_rate columns of the same treasure row.
        if (is_npc)
        {
            rate = KGameData.sJsData_Treasure[t_id]["npc_rate"].toInt();
        }
        else
        {
            rate = KGameData.sJsData_Treasure[t_id]["player_rate"].toInt();
        }

        string retStr = string.Empty;
        // Thresholds are inclusive upper bounds: a rate of 10 gives RATIO1 with no color prefix,
        // 30 gives green RATIO2, 31 to 50 give blue RATIO3, and anything above 50 gives purple
        // RATIO4.
        if (rate <= 10)
        {
            retStr = KMulLanguage.sGetText("S_CLIP_RATIO1");
        }
        else if (rate <= 30)
        {
            retStr = KGameDefine.LABEL_COLOR_RARE_GREEN + KMulLanguage.sGetText("S_CLIP_RATIO2");
        }
        else if(rate <= 50)
        {
            retStr = KGameDefine.LABEL_COLOR_BLUE + KMulLanguage.sGetText("S_CLIP_RATIO3");
        }
        else
        {
            retStr = KGameDefine.LABEL_COLOR_RARE_PURPLE + KMulLanguage.sGetText("S_CLIP_RATIO4");
        }
        return retStr;
    }
}
