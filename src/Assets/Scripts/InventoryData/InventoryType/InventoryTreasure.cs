/// <summary>
/// Represents a treasure item: the id constructor sets kind to HEAVY and num to 1, and the copy
/// constructor copies slot, id, kind, level and data while forcing num to 1.
/// </summary>
public class InventoryTreasure : InventoryBase
{
    public InventoryTreasure(int id)
    {
        this.id = id;
        type = KGameDefine.InventoryType.TREASURE;
        kind = KGameDefine.EquipKindEN.HEAVY;
        num = 1;
    }

    public InventoryTreasure(InventoryBase InvenData)
    {
        slot_id = InvenData.slot_id;
        id = InvenData.id;
        type = KGameDefine.InventoryType.TREASURE;
        kind = InvenData.kind;
        level = InvenData.level;
        num = 1;
        data = InvenData.data;
    }
}
