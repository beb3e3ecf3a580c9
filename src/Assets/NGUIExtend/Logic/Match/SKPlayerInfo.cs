/*
 * Shows one player's hero icon, name and fight value. The two Init overloads give the same
 * display, one from separate values and one from an SKPlayerInfoData.
 */
using UnityEngine;

public class SKPlayerInfo : MonoBehaviour
{

    public KIconTextureSprite heroIcon;
    public UILabel labelName;
    public UILabel labelFight;

    public void Init(string char_name, int hero_id, int fight)
    {
        heroIcon.Init(KGameDefine.InventoryType.HERO, hero_id);
        labelName.text = char_name;
        // Concatenating with an empty string turns the int into its text.
        labelFight.text = string.Empty + fight;
    }

    public void Init(SKPlayerInfoData data)
    {
        heroIcon.Init(KGameDefine.InventoryType.HERO, data.hero_id);
        labelName.text = data.char_name;
        labelFight.text = string.Empty + data.fight;
    }
}
