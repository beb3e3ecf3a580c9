/*
 * Shows one town and offers attack, repel-the-defender or garrison, depending on who holds it.
 * Init stores the town and clears cached seed and defender info; OpenPanel requests the town, and
 * the response fills those fields before the panel is shown and InitView lays it out. Attack and
 * repel go through SKBattleDataManager with the stored seed, and the battle's end sends the game
 * back to the main scene set to reopen the town battle panel. Garrison is a direct request that
 * closes the area panel and refreshes the main view.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// 城池面板: 攻占 / 击退守将 / 驻守
/// </summary>
public class SKCountryTownBattle : MonoBehaviour, KSubPanelBase
{
    public UILabel labelTitle;
    public UILabel labelInfo;
    public UILabel labelBattleCount;

    public UIButton btnAttack;
    public UIButton btnRepulse;
    public UIButton btnGarrison;
    public UIButton btnClose;

    private CountryTown _town;
    /// <summary>
    /// Seed from the town response, passed to the battle; stays 0 when the response lacks it.
    /// </summary>
    private long _seed;
    /// <summary>
    /// Defender info string whose first comma field is shown as the defender name.
    /// </summary>
    private string _userInfo;

    void Awake()
    {
        UIEventListener.Get(btnAttack.gameObject).onClick = OnClickEventAttack;
        UIEventListener.Get(btnRepulse.gameObject).onClick = OnClickEventRepulse;
        UIEventListener.Get(btnGarrison.gameObject).onClick = OnClickEventGarrison;
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
    }

    public void Init(CountryTown town)
    {
        _town = town;
        _seed = 0;
        _userInfo = null;
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        // The panel is only shown in NetCallback_SelectTown, after the town data arrives.
        ConnectTown(NetAction.COUNTRY_SELECT_TOWN, new NetConnectSuccesCallback(NetCallback_SelectTown));
    }

    /// 以本城池的领土和城池编号请求
    void ConnectTown(NetAction action, NetConnectSuccesCallback callback)
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json["area_id"].AsInt = _town.area_id;
        json["town_id"].AsInt = _town.town_id;

        KCoreManager.GetInst().mConnectPanel.ConnectWithStr(action, json.ToJsonString(), callback);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    private void NetCallback_SelectTown(JsonData data)
    {
        Sky_Caches.country.InitData(data);
        // Absent keys leave the values set by Init.
        if (data.Contains("seed"))
        {
            _seed = data["seed"].toLong();
        }
        if (data.Contains("town_user_info"))
        {
            _userInfo = data["town_user_info"].toString();
        }
        gameObject.SetActive(true);
        InitView();
    }

    public void InitView()
    {
        CountryUser user = Sky_Caches.country.GetCurUser();
        bool isMine = _town.char_uid == ValvaVio_Caches.sLoginCharInfo.char_uid;
        bool isSameCountry = user != null && _town.IsSameCountry(user.country_id);

        labelTitle.text = KGameData.sJsData_CountryArea[_town.area_id]["name"].toString()
                        + (_town.town_type == SKCountryMain.TOWN_TYPE_BIG ? "大城" : "小城") + (_town.town_id + 1);

        string owner = "守军";
        // NPC towns, empty info or "-1" all show the default garrison label.
        if (!_town.IsNpc() && !string.IsNullOrEmpty(_userInfo) && _userInfo != "-1")
        {
            owner = _userInfo.Split(',')[0];
        }
        string countryName = _town.country_id >= 0 ? KGameDefine.COUNTRY_NAME_FULL[_town.country_id] : "无";
        labelInfo.text = "势力:" + countryName + "\n守将:" + owner + "\n积分:" + _town.GetScore();

        if (user != null)
        {
            labelBattleCount.text = "剩余征战次数: [ffff00]" + user.att_count + "[-]";
        }

        // Attack needs a town of another faction that isn't the player's own; repel also needs a
        // player holder (char_uid above 0); garrison needs an empty town of the player's own
        // faction.
        btnAttack.gameObject.SetActive(!isMine && !isSameCountry);
        btnRepulse.gameObject.SetActive(!isMine && !isSameCountry && _town.char_uid > 0);
        btnGarrison.gameObject.SetActive(!isMine && isSameCountry && _town.char_uid <= 0);
    }

    public void OnClickEventClose(GameObject gObj)
    {
        ClosePanel();
    }

    public void OnClickEventAttack(GameObject gObj)
    {
        StartBattle(false);
    }

    public void OnClickEventRepulse(GameObject gObj)
    {
        StartBattle(true);
    }

    private void StartBattle(bool isRepulseOnly)
    {
        CountryUser user = Sky_Caches.country.GetCurUser();
        // With no battles left, the buy-count flow opens instead of a battle.
        if (!user.HasBattleCount())
        {
            SKCountryMain.GetInst().OnClikEventBuyCount(null);
            return;
        }
        // The battle starts only when IsBattleCoolDown returns true; otherwise the cooldown
        // message shows.
        if (!user.IsBattleCoolDown())
        {
            KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow("征战冷却中");
            return;
        }
        SKBattleDataManager.StartCountryTownBattle(KCoreManager.GetInst().mConnectPanel, _town.area_id, _town.town_id, _seed, isRepulseOnly
                                                   , BattleResult, BattleEndCallback);
    }

    public void OnClickEventGarrison(GameObject gObj)
    {
        ConnectTown(NetAction.COUNTRY_TOWN_GARRISON, new NetConnectSuccesCallback(NetCallback_Garrison));
    }

    private void NetCallback_Garrison(JsonData data)
    {
        Sky_Caches.country.InitData(data);
        KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow("驻守成功");

        SKCountryMain main = SKCountryMain.GetInst();
        main.countryAreaTown.ClosePanel();
        main.ConnectToUpdate();
    }

    public void BattleResult(SKBattleUIMenuResult menu, JsonData json)
    {
        // Feat and money lines are added to the result screen only for a win and only when the
        // keys are present.
        if (json["is_win"].toBool())
        {
            if (json.Contains("add_feat"))
            {
                menu.AddResultDataText("功勋 +" + json["add_feat"].toInt());
            }
            if (json.Contains("get_money"))
            {
                menu.AddResultData(ResultDataObj.TYPE.Money, "+" + json["get_money"].toInt());
            }
        }
    }

    private void BattleEndCallback(object obj)
    {
        // Sets the main scene to reopen the country battle town sub-panel, then loads the main
        // scene.
        KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.CountryBattle, SKCountryMain.SUB_PANEL_BATTLE_TOWN);
        KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
    }
}
