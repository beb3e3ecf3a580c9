/*
 * Lets the player pick one of four factions on first entry or switch factions later. Button index
 * i is the faction id, used for names, member counts and the selection request. OpenPanel labels
 * and enables the buttons by mode, a click opens a confirm dialog, and the server success updates
 * the caches, closes the panel and asks SKCountryMain to refresh. Init must run before OpenPanel
 * so the mode and main panel are set.
 */
using UnityEngine;

/// <summary>
/// 选择势力面板: 首次进入国战 (TYPE_START) 或变更势力 (TYPE_CHANGE)
/// </summary>
public class SKCountryStart : MonoBehaviour, KSubPanelBase
{
    public const int TYPE_START = 0;
    public const int TYPE_CHANGE = 1;

    public UILabel labelTitle;
    public UILabel labelInfo;
    public UIButton btnCountryShu;
    public UIButton btnCountryWu;
    public UIButton btnCountryWei;
    public UIButton btnCountryQun;
    public UIButton btnClose;

    private SKCountryMain _countryMain;
    private int _type;
    private int _selectCountryId;
    private CommCallback _closeCallback;

    void Awake()
    {
        UIEventListener.Get(btnCountryShu.gameObject).onClick = OnClickEventCountry;
        UIEventListener.Get(btnCountryWu.gameObject).onClick = OnClickEventCountry;
        UIEventListener.Get(btnCountryWei.gameObject).onClick = OnClickEventCountry;
        UIEventListener.Get(btnCountryQun.gameObject).onClick = OnClickEventCountry;
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
    }

    UIButton[] GetCountryButtons()
    {
        // Order here fixes faction ids 0 to 3 and must match KGameDefine.COUNTRY_NAME_FULL.
        return new UIButton[] { btnCountryShu, btnCountryWu, btnCountryWei, btnCountryQun };
    }

    public void Init(SKCountryMain countryMain)
    {
        Init(countryMain, TYPE_START);
    }

    public void Init(SKCountryMain countryMain, int type)
    {
        _countryMain = countryMain;
        _type = type;
    }

    /// <summary>
    /// 各势力人数, country_users_status 的第i项 (可为 "country_id,人数")
    /// </summary>
    public static int GetCountryUserCount(int country_id)
    {
        LitJson.JsonData status = Sky_Caches.country.country_users_status;
        // Missing status or an id past its end counts as 0 members.
        if (status == null || country_id >= status.Count)
        {
            return 0;
        }
        string[] parts = status[country_id].toString().Split(',');
        int count;
        // Takes the part after the last comma: "2,45" gives 45, "123" gives 123; a part that does
        // not parse gives 0.
        int.TryParse(parts[parts.Length - 1], out count);
        return count;
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        _closeCallback = closeCallback;
        gameObject.SetActive(true);

        CountryUser user = Sky_Caches.country.GetCurUser();
        UIButton[] btns = GetCountryButtons();
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].KSetButtonLabel(KGameDefine.COUNTRY_NAME_FULL[i] + "\n人数:" + GetCountryUserCount(i));

            bool enable = true;
            // When changing, the current faction is disabled, and so is the last one left while
            // its re-entry time is still in the future.
            if (_type == TYPE_CHANGE && user != null)
            {
                enable = user.country_id != i
                      && !(user.last_country_id == i && user.GetLastCountryEnterTime() > XSGameUtil.sGetNowTimestamp());
            }
            btns[i].KSetIsEnable(enable);
        }

        if (_type == TYPE_CHANGE && user != null)
        {
            labelTitle.text = "变更势力";
            labelInfo.text = "变更势力需要" + KGameDefine.LABEL_COLOR_GOLD + user.GetChangeCountryCost() + KGameDefine.GOLD_NAME + "[-]\n"
                           + "离开的势力在冷却时间内不能再加入";
        }
        else
        {
            labelTitle.text = "选择势力";
            labelInfo.text = "请选择要加入的势力";
        }
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    public void OnClickEventClose(GameObject gObj)
    {
        ClosePanel();
        if (_closeCallback != null)
        {
            _closeCallback();
        }
    }

    public void OnClickEventCountry(GameObject gObj)
    {
        // Maps the clicked button back to its faction id; an unknown object gives -1 and nothing
        // happens.
        _selectCountryId = System.Array.FindIndex(GetCountryButtons(), b => b.gameObject == gObj);
        if (_selectCountryId < 0)
        {
            return;
        }
        string content = "确定加入" + KGameDefine.COUNTRY_NAME_FULL[_selectCountryId] + "势力?";

        CountryUser user = Sky_Caches.country.GetCurUser();
        if (_type == TYPE_CHANGE && user != null)
        {
            int cost = user.GetChangeCountryCost();
            // Gold is checked before the confirm dialog, so a short balance never reaches the
            // server.
            if (ValvaVio_Caches.sCharData.mGold < cost)
            {
                KCoreManager.GetInst().mConnectPanel.messageDialog.ShowLackGold();
                return;
            }
            content = "确定花费" + KGameDefine.LABEL_COLOR_GOLD + cost + KGameDefine.GOLD_NAME + "[-]变更为" + KGameDefine.COUNTRY_NAME_FULL[_selectCountryId] + "势力?";
        }
        // Confirming sends the request; cancelling runs the empty method.
        KCoreManager.GetInst().mConnectPanel.messageDialog.Show(content, ConnectToSelectCountry, Empty);
    }

    public void Empty()
    {
    }

    public void ConnectToSelectCountry()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        // Uses the id stored by the last click in OnClickEventCountry.
        json["country_id"].AsInt = _selectCountryId;

        KCoreManager.GetInst().mConnectPanel.ConnectWithStr(NetAction.COUNTRY_SELECT_COUNTRY, json.ToJsonString()
                , new NetConnectSuccesCallback(NetCallback_Success)
                );
    }

    private void NetCallback_Success(LitJson.JsonData data)
    {
        ValvaVio_Caches.sCharData.InitByJsonData(data);
        Sky_Caches.country.InitData(data);
        ClosePanel();

        // The close callback runs on success only in change mode; both modes then refresh the main
        // panel.
        if (_type == TYPE_CHANGE && _closeCallback != null)
        {
            _closeCallback();
        }
        _countryMain.ConnectToUpdate();
    }
}
