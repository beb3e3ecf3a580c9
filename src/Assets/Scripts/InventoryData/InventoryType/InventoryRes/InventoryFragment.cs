/*
 * Represents a fragment resource and builds its info-page description from the fragment table. The
 * text starts with the exchange_need count in red. The row's type then adds a line: 0 names a hero
 * and appends that hero's description, 1 names an equipment set, 2 names a pet and 3 names a
 * chest. Any other type adds nothing.
 */
using UnityEngine;
public class InventoryFragment : InventoryBase
{
    /// <summary>
    /// Only id, num and type are set; the other base fields keep their defaults.
    /// </summary>
    public InventoryFragment(int id, int num)
    {
        this.id = id;
        this.num = num;
        type = KGameDefine.InventoryType.FRAGMENT;
    }

    /// <summary>
    /// 碎片用于介绍页的文字信息，另外有弹框中的文字信息
    /// </summary>
    /// <param name="_id"></param>
    public static string sGetDesc(int _id)
    {
        LitJson.JsonData fragJsonData= KGameData.sJSData_FragmentData[_id];
        int fragType = fragJsonData["type"].toInt();
        string str = "兑换所需数量:" + KGameDefine.RED_WORD + fragJsonData["exchange_need"].toInt() + "[-]"+"\n";
        if (fragType == 0)
        {
            int heroId = fragJsonData["exchange"][0].toInt();
            string heroName = KGameData.sJSData_HeroData[heroId]["name"].toString();
            int rare = KGameData.sJSData_HeroData[heroId]["rare"].toInt();
            string rareColor = string.Empty;
            // Hero rare 0 to 3 map to white, blue, purple and orange text; other values leave no
            // color prefix.
            if (rare == 0)
            {
                rareColor = KGameDefine.WHITE_WORD;
            }
            else if (rare == 1)
            {
                rareColor = KGameDefine.BLUE_WORD;
            }
            else if (rare == 2)
            {
                rareColor = KGameDefine.PURPLE_WORD;
            }
            else if (rare == 3)
            {
                rareColor = KGameDefine.ORANGE_WORD;
            }
            str += ("兑换武将" + rareColor + heroName + "[-]");
            // A temporary item carrying only type and id is passed to GetHeroDesc to get the
            // hero's description text.
            InventoryBase iObj = new InventoryBase();
            iObj.type = KGameDefine.InventoryType.HERO;
            iObj.id = heroId;
            str += "\n"+Summer_Cache.inventoryData.GetHeroDesc(iObj, false);
        }
        else if (fragType == 1)
        {
            string equipPartName = fragJsonData["name"].toString();
            // Drops the last two characters of the fragment name to form the set name, so the name
            // must be at least two characters long.
            equipPartName = equipPartName.Substring(0, equipPartName.Length - 2);
            str += ("随机兑换" + equipPartName + "套装其中一件");
        }
        else if (fragType == 2)
        {
            int petId = fragJsonData["exchange"][0].toInt();
            string petName = KGameData.sJSData_PetData[petId]["name"].toString();
            int rare = KGameData.sJSData_PetData[petId]["rare"].toInt();
            string rareColor = string.Empty;
            // Pets only map rare 0 to 2 to colors; any other rare leaves the name without a color
            // prefix.
            if (rare == 0)
            {
                rareColor = KGameDefine.WHITE_WORD;
            }
            else if (rare == 1)
            {
                rareColor = KGameDefine.BLUE_WORD;
            }
            else if (rare == 2)
            {
                rareColor = KGameDefine.PURPLE_WORD;
            }
            str += ("兑换宠物" + rareColor + petName + "[-]");

        }
        else if (fragType == 3)
        {
            int chestId = fragJsonData["exchange"][0].toInt();
            // The chest name comes from the shared item-name lookup using the CHEST type and the
            // first exchange id.
            string chestName = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.CHEST, chestId);
            str += ("兑换" + chestName + "一件");
        }
        return str;
    }
}
