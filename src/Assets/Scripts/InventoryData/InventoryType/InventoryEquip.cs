/*
 * Represents an equipment item whose data string encodes its quality and gem sockets, and computes
 * its main stat from the equipment table. Both constructors fill the base fields and then call
 * getGemData, which parses data into rare, gem_open_hole_num, gems_id and gems_value.
 * GetEquipMainWordValue multiplies level by power_grow and scales the result by sGetRareEffect.
 * sGetRareEffect builds a fresh InventoryEquip from the item just to read its parsed rare.
 */
using System;
using System.Text;
using UnityEngine;
public class InventoryEquip : InventoryBase
{
	/// <summary>
	/// After parsing, -99 marks a socket slot with no listed entry and -1 marks a listed socket
	/// holding no gem.
	/// </summary>
	public int[] gems_id;//宝石索引
	public string[] gems_value;//宝石属性
    public int gem_open_hole_num;// 开孔数
    public int rare;//装备品质
    public InventoryEquip(LitJson.JsonData jsonData)
    {
        // slot_num and level are optional in the JSON; when absent those fields keep their
        // existing values.
        if (jsonData.Contains("slot_num"))
            slot_id = jsonData["slot_num"].toInt();
        id = jsonData["id"].toInt();
        type = KGameDefine.InventoryType.EQUIP;
        kind = (KGameDefine.EquipKindEN)jsonData["kind"].toInt();
        if (jsonData.Contains("level"))
            level = jsonData["level"].toInt();
        num = 1;
        data = jsonData["data"].toString();

        getGemData();
    }
	
    public InventoryEquip(InventoryBase InvenData)
    {
        slot_id = InvenData.slot_id;
        id = InvenData.id;
        type = KGameDefine.InventoryType.EQUIP;
        kind = InvenData.kind;
        level = InvenData.level;
        num = 1;
        data = InvenData.data;

        getGemData();
    }

    public void getGemData()
    {
        // Quality is the number of ';' separators in the part before the first '#', clamped to 3:
        // for example "a;b;c#..." yields 3 pieces, so rare 2.
        rare = data.Split('#')[0].Split(';').Length - 1;
        if (rare > 3)
            rare = 3;
        else if (rare < 0)
            rare = 0;

        gem_open_hole_num = 0;
        string[] datas = data.Split('#');
        if (datas.Length > 1)
        {
            StringBuilder sb = new StringBuilder(string.Empty);
            string[] gem_data_message = datas[1].Split('@');
            if (gem_data_message.Length > 1)
            {
                // The gem part has the form "holes@gemId,level;gemId,level;...": for "3@5,2;-1,0"
                // both arrays get length 3 and start as -99 and empty text.
                int arr_len = int.Parse(gem_data_message[0]);
                gems_id = new int[arr_len];
                for (int j = 0; j < gems_id.Length; j++)
                {
                    gems_id[j] = -99;
                }
                gems_value = new string[arr_len];
                for (int j = 0; j < gems_value.Length; j++)
                {
                    gems_value[j] = string.Empty;
                }
                // Continuing the example, entry 0 becomes gem 5 with its stat text, entry 1
                // becomes -1 with the empty-gem text, slot 2 stays -99, and gem_open_hole_num ends
                // at 2.
                string[] gem_ = gem_data_message[1].Split(';');
                for (int i = 0; i < gem_.Length; i++)
                {
                    // Entries beyond the declared hole count are ignored.
                    if (i >= gems_id.Length)
                    {
                        break;
                    }
                    sb = new StringBuilder(string.Empty);
                    string[] gem_message = gem_[i].Split(',');
                    // An entry without a comma is skipped and not counted as an open hole.
                    if (gem_message.Length > 1)
                    {

                        int gem_id = int.Parse(gem_message[0]);
                        if (gem_id >= 0)
                        {
                            gems_id[i] = gem_id;
                            int word_id = KGameData.sJSData_GemData[gem_id]["word_id"].toInt();
                            string word_name = KGameDefine.EquipWordCN[word_id];
                            int word_lv = int.Parse(gem_message[1]);
							sb.Append(word_name).Append("+");
                            // A socketed gem's stat is base plus grow times the gem level, for
                            // example base 100 and grow 20 at level 3 give 160.
                            int word_value = KGameData.sJSData_GemData[gem_id]["base"].toInt() + KGameData.sJSData_GemData[gem_id]["grow"].toInt() * word_lv;
							if (CharInventoryData.IsPercentWord(word_id))
							{
								// Percent stats are stored in hundredths, so 160 is shown as
								// "1.6%".
								float word_val = word_value / 100f;
								sb.Append(word_val).Append("%");
							}
							else
							{
								sb.Append(word_value);
							}
							gems_value[i] = sb.ToString();
                        }
                        else
                        {
                            gems_id[i] = -1;
                            gems_value[i] = KMulLanguage.sGetText("S_GEM_NULL");
                        }
                        // Both filled sockets and listed empty ones count toward the open hole
                        // count.
                        gem_open_hole_num++;
                    }
                }
            }
            else if (gem_data_message[0].Length > 0)
            {
                int arr_len = int.Parse(gem_data_message[0]);
                gems_id = new int[arr_len];
                gems_value = new string[arr_len];
                for (int j = 0; j < gems_id.Length; j++)
                {
                    gems_id[j] = -99;
                    gems_value[j] = string.Empty;
                }
            }
            else
            {
                // An empty gem part, or a data string without '#', leaves both arrays empty rather
                // than null.
                gems_id = new int[0];
                gems_value = new string[0];
            }

        }
        else
        {
            gems_id = new int[0];
            gems_value = new string[0];
        }
    }

    //得到装备的主属性
    public string GetEquipMainWordName()
    {
        // The main stat name is the EquipWordCN entry for the equipment row's power_word.
        return KGameDefine.EquipWordCN[KGameData.sJSData_EquipInfo[id]["power_word"].toInt()];
    }

    //得到装备的主属性的值
    public int GetEquipMainWordValue()
    {
        //品质加成
        float rare_effect = sGetRareEffect(this);
        // Example: level 10 with power_grow 5 gives 50, and a quality multiplier of 1.2 gives 60;
        // the int cast truncates any fraction.
        int value = level * KGameData.sJSData_EquipInfo[id]["power_grow"].toInt();
        value = (int)(value * rare_effect);
        return value;
    }

    //得到装备的品质加成
    public static float sGetRareEffect(InventoryBase invenObj)
    {
        // Items that are not equipment get a multiplier of 1, leaving values unscaled.
        if (invenObj.type != KGameDefine.InventoryType.EQUIP)
        {
            return 1f;
        }
        // Re-wrapping the item runs getGemData, which is how rare is derived from the item's data
        // string.
        InventoryEquip equip = new InventoryEquip(invenObj);
        int rateValue = KGameData.sJsObjData_GameStaticValues["EQUIP_WHITE_RATE"].toInt();
        if (equip.rare == 0)
        {
            rateValue = KGameData.sJsObjData_GameStaticValues["EQUIP_WHITE_RATE"].toInt();
        }
        else if (equip.rare == 1)
        {
            rateValue = KGameData.sJsObjData_GameStaticValues["EQUIP_GREEN_RATE"].toInt();
        }
        else if (equip.rare == 2)
        {
            rateValue = KGameData.sJsObjData_GameStaticValues["EQUIP_BLUE_RATE"].toInt();
        }
        else
        {
            // Quality 3 uses the purple rate unless the equipment row has a set_id of 0 or more,
            // in which case the orange rate replaces it.
            rateValue = KGameData.sJsObjData_GameStaticValues["EQUIP_PURPLE_RATE"].toInt();
            int set_id = KGameData.sJSData_EquipInfo[invenObj.id]["set_id"].toInt();
            if (set_id >= 0)
            {
                rateValue = KGameData.sJsObjData_GameStaticValues["EQUIP_ORANGE_RATE"].toInt();
            }
        }
        // The static rates are percentages, so a stored 120 becomes a multiplier of 1.2.
        return rateValue / 100f;
    }
}
