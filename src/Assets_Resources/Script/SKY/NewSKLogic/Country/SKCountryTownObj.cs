/*
 * Shows one town's flag, name, power and defender from a CountryTown and a "char_name,char_level"
 * string. A click hands the town to the callback given in Init. Until Init has run, a click does
 * nothing.
 */
using UnityEngine;

/// <summary>
/// 领土里的一座城池, 点击后打开城池战斗面板
/// </summary>
public class SKCountryTownObj : MonoBehaviour
{
    public UISprite flag;
    public UILabel labelName;
    public UILabel labelInfo;

    private CountryTown _town;
    private CommCallbackSysObj _callBack;

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick = OnClick;
    }

    public void OnClick(GameObject gObj)
    {
        if (_callBack != null)
        {
            _callBack(_town);
        }
    }

    /// <summary>
    /// Ids 0 to 3 get their own flag; any other id, such as a negative one for no power, gets
    /// huang_f.
    /// </summary>
    public static string GetFlagSpriteName(int country_id)
    {
        switch (country_id)
        {
            case 0: return "shu_f";
            case 1: return "wu_f";
            case 2: return "wei_f";
            case 3: return "qun_f";
        }
        return "huang_f";
    }

    /// <summary>
    /// user_data: 城池守将 "char_name,char_level" (area_user_info 的一项)
    /// </summary>
    public void Init(string user_data, CountryTown town, CommCallbackSysObj callback)
    {
        _town = town;
        _callBack = callback;
        gameObject.SetActive(true);

        flag.spriteName = GetFlagSpriteName(town.country_id);

        string[] user = string.IsNullOrEmpty(user_data) ? new string[0] : user_data.Split(',');
        string name;
        // The defender falls back to 守军 for an NPC town, for empty data, or when the name is "-1"
        // or empty.
        if (town.IsNpc() || user.Length == 0 || user[0] == "-1" || user[0] == string.Empty)
        {
            name = "守军";
        }
        else
        {
            name = user[0];
            if (user.Length > 1)
            {
                // The level is stored from 0: "abc,4" shows as "abc Lv5"; a non-numeric level
                // makes int.Parse throw.
                name += " Lv" + (int.Parse(user[1]) + 1);
            }
        }

        // town_id counts from 0, so a big town with id 2 shows as 大城3.
        labelName.text = (town.town_type == SKCountryMain.TOWN_TYPE_BIG ? "大城" : "小城") + (town.town_id + 1);
        string countryName = town.country_id >= 0 ? KGameDefine.COUNTRY_NAME_FULL[town.country_id] : "无";
        labelInfo.text = "势力:" + countryName + "\n守将:" + name;
        // Marked as the player's town when its char_uid matches the logged-in character's.
        if (town.char_uid == ValvaVio_Caches.sLoginCharInfo.char_uid)
        {
            labelInfo.text += "\n" + KGameDefine.LABEL_COLOR_YELLOW + "(我的城池)[-]";
        }
    }
}
