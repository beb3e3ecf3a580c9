/*
 * Holds the fields common to every inventory item, filled from a server JSON object. Each key is
 * read only when present, so a missing key keeps its default: num 1, data empty, the rest zero.
 * The slot comes from the "slot_num" key. InventoryPet copies these fields and parses data itself.
 */
using LitJson;

public class InventoryBase
{
    public int id;
    public KGameDefine.InventoryType type;
    public int level;
    public int slot_id;//背包格子,<0 为已穿戴
    public KGameDefine.EquipKindEN kind;
    public int num = 1;
    public string data = string.Empty;//词条/宝石/突破等,由子类解析

    public InventoryBase()
    {
    }

    public InventoryBase(JsonData jsonData)
    {
        if (jsonData.Contains("slot_num"))
            slot_id = jsonData["slot_num"].toInt();
        if (jsonData.Contains("id"))
            id = jsonData["id"].toInt();
        if (jsonData.Contains("type"))
            type = (KGameDefine.InventoryType)jsonData["type"].toInt();
        if (jsonData.Contains("kind"))
            kind = (KGameDefine.EquipKindEN)jsonData["kind"].toInt();
        if (jsonData.Contains("level"))
            level = jsonData["level"].toInt();
        if (jsonData.Contains("num"))
            num = jsonData["num"].toInt();
        if (jsonData.Contains("data"))
            data = jsonData["data"].toString();
    }
}
