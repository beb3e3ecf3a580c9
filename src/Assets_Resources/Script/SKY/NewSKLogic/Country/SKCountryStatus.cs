/*
 * Each time the panel opens, it fills four labels from Sky_Caches country data and the per-power
 * user counts. Label i shows the data of index i, using the same index for COUNTRY_NAME_FULL and
 * GetCountryUserCount. The close button only hides the panel.
 */
using UnityEngine;

/// <summary>
/// 势力状况: 四个势力的领土、城池和人数
/// </summary>
public class SKCountryStatus : MonoBehaviour, KSubPanelBase
{
    public UIButton btnClose;
    public UILabel labelCountryShu;
    public UILabel labelCountryWu;
    public UILabel labelCountryWei;
    public UILabel labelCountryQun;

    void Awake()
    {
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
    }

    public void Init()
    {
        // The order of this array fixes which index each label shows: 0, 1, 2, 3 in turn.
        UILabel[] labels = new UILabel[] { labelCountryShu, labelCountryWu, labelCountryWei, labelCountryQun };
        CountryData[] countryDataArr = Sky_Caches.country.GetCountryDataArr();

        for (int i = 0; i < labels.Length; i++)
        {
            // A missing array or entry shows a fresh CountryData(i) instead; a non-null array must
            // hold at least four entries, or the index goes out of range.
            CountryData data = (countryDataArr != null && countryDataArr[i] != null) ? countryDataArr[i] : new CountryData(i);
            labels[i].text = KGameDefine.LABEL_COLOR_YELLOW + KGameDefine.COUNTRY_NAME_FULL[i] + "势力[-]\n"
                           + "大领土:[ffff00]" + data.area_big_count + "[-]块\n"
                           + "小领土:[ffff00]" + data.area_small_count + "[-]块\n"
                           + "争夺中:[ffff00]" + data.area_fight_count + "[-]块\n"
                           + "城池:[ffff00]" + data.town_count + "[-]座\n"
                           + "人数:[ffff00]" + SKCountryStart.GetCountryUserCount(i) + "[-]";
        }
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        // Filled before activation, so the panel never shows old text.
        Init();
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    public void OnClickEventClose(GameObject gObj)
    {
        ClosePanel();
    }
}
