/*
 * Shows the detail panel for one map area. InitArea must store the CountryArea first, because
 * OpenPanel reads its id to send COUNTRY_SELECT_AREA and the success callback activates the panel
 * and runs Init. Init fills the title, the controlling country and its ratio, the reward and the
 * four per-country scores. It then picks the big or small town layout by area_type and gives each
 * town its entry from "area_user_info". Clicking a town hands its CountryTown to the shared
 * townBattle sub-panel, and closing this panel also closes that sub-panel.
 */
using UnityEngine;

public class SKCountryAreaTown : MonoBehaviour,KSubPanelBase
{
    public UILabel labelTitle;
    public UILabel lableCountryControl;
    public UILabel labelRate;
    public UILabel labelReward;

    public UILabel labelCountryShu;
    public UILabel labelCountryWu;
    public UILabel labelCountryWei;
    public UILabel labelCountryQun;

    public GameObject townBig;
    public GameObject townSmall;
    public SKCountryTownObj[] bigTownArr;
    public SKCountryTownObj[] smallTownArr;

    public UIButton btnClose;

    /// <summary>
    /// Set only by InitArea. OpenPanel and Init both read it, so InitArea must run before
    /// OpenPanel.
    /// </summary>
    private CountryArea area;

    public SKCountryTownBattle townBattle;
    void Awake() 
    {
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
    }

    public void InitArea( CountryArea area )
    {
        this.area = area;
    }
    public void Init(LitJson.JsonData json)
    {
                
        // A reply without the per-town user list returns early and leaves every label as the
        // previous area set it.
        if (!json.Contains("area_user_info"))
        {
            return;
        }
        labelTitle.text = area.GetAreaName();

        // countryData is read as [country index, control percent], and null means no country
        // controls the area. For example, {1, 60} shows the full name of country 1 and "60%".
        int[] countryData = area.GetControlCountryData();
        if (countryData == null)
        {
            lableCountryControl.text = "控制权:无";
            labelRate.text = "得到控制权可获得额外结算奖励";
        }
        else
        {
            lableCountryControl.text = "控制权:" + KGameDefine.COUNTRY_NAME_FULL[countryData[0]] + "势力";
            labelRate.text = "控制比例:" + countryData[1] + "%\n(可获得额外结算奖励)";
        }
        labelReward.text = "领土奖励:" + area.GetAreaReward();

        // The four score slots are read in a fixed order, 0 to 3, matching the four labels below.
        int[] countryScoreArr = area.GetCountryScoreArr();
        labelCountryShu.text = "蜀势力控制权:" + countryScoreArr[0] + "分";
        labelCountryWu.text = "吴势力控制权:" + countryScoreArr[1] + "分";
        labelCountryWei.text = "魏势力控制权:" + countryScoreArr[2] + "分";
        labelCountryQun.text = "群雄控制权:" + countryScoreArr[3] + "分";

        // area_type 0 selects the big-town layout and any other value selects the small one. Town
        // i pairs area.townArr[i] with entry i of area_user_info, so the reply list has to follow
        // townArr's order.
        if( area.area_type == 0 )
        {
            townBig.SetActive(true);
            townSmall.SetActive(false);

            for( int i = 0; i < area.townArr.Length; i ++ )
            {
                var user_data = json["area_user_info"][i].toString();
                bigTownArr[i].Init(user_data, area.townArr[i], new CommCallbackSysObj(OnClickEventTown));
            }
        }
        else
        {
            townBig.SetActive(false);
            townSmall.SetActive(true);
            
            for( int i = 0; i < area.townArr.Length; i ++ )
            {
                var user_data = json["area_user_info"][i].toString();
                smallTownArr[i].Init(user_data, area.townArr[i], new CommCallbackSysObj(OnClickEventTown));
            }
        }
    }
    
    public void OpenPanel(CommCallback closeCallback)
    {
        // The request body carries only the area id, and the reply goes to NetCallback_Success.
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        json["area_id"].AsInt = area.area_id;

        KCoreManager.GetInst().mConnectPanel.ConnectWithStr(NetAction.COUNTRY_SELECT_AREA, json.ToJsonString()
                ,new NetConnectSuccesCallback(NetCallback_Success)
                );
    }
    
    public void ClosePanel()
    {
        // The town battle panel is closed first so it doesn't stay open over this one.
        townBattle.ClosePanel();
        this.gameObject.SetActive(false);
    }
    
    private void NetCallback_Success(LitJson.JsonData data)
    {
        gameObject.SetActive(true);
        Init(data);
    }
    
    public void OnClickEventClose(GameObject gObj)
    {
        ClosePanel();
    }
    
    public void OnClickEventTown(object obj)
    {
        
        // The callback object is the CountryTown that Init passed to that town object.
        CountryTown town = (CountryTown)obj;
        
        townBattle.Init(town);
        townBattle.OpenPanel(null);
    }
}
