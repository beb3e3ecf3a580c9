/*
 * Lists a country's officials. OpenPanel requests COUNTRY_OFFICIAL_LIST, and the reply activates
 * the panel and fills three column labels from "official_list", one line per user, in sorted
 * order.
 */
using UnityEngine;

public class SKCountryOfficialList : MonoBehaviour, KSubPanelBase
{
    public UIButton btnClose;
    public UILabel labelTitle;
    public UILabel labelOfficial;
    public UILabel labelName;
    public UILabel labelFeat;
    
    void Awake()
    {
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
    }
    public void Init(LitJson.JsonData data)
    {
        // A reply without "official_list" leaves the columns as the previous reply set them.
        if (data.Contains("official_list"))
        {
            LitJson.JsonData listData = data["official_list"];
            System.Collections.Generic.List<CountryUser> users = new System.Collections.Generic.List<CountryUser>();
            for (int i = 0; i < listData.Count; i++)
            {
                users.Add(new CountryUser(listData[i]));
            }
            // List.Sort uses CountryUser's own comparison, so that type decides the row order. The
            // three strings grow in step, so row i lines up across the three labels.
            users.Sort();
            string officialStr = string.Empty;
            string nameStr = string.Empty;
            string featStr = string.Empty;
            for (int i = 0; i < users.Count; i++)
            {
                officialStr += users[i].GetOfficialName() + "\n";
                nameStr += users[i].char_name + "\n";
                featStr += "功勋:" + users[i].feat_cur + "/" + users[i].feat_max + "\n";
            }
            labelOfficial.text = officialStr;
            labelName.text = nameStr;
            labelFeat.text = featStr;
        }
    }
    public void OpenPanel(CommCallback closeCallback)
    {
        KCoreManager.GetInst().mConnectPanel.Connect(NetAction.COUNTRY_OFFICIAL_LIST, null
                                                     , new NetConnectSuccesCallback(NetCallback_Success)
                                                     );
    }
    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
    }
    public void OnClickEventClose(GameObject gObj)
    {
        ClosePanel();
    }
    private void NetCallback_Success(LitJson.JsonData data)
    {
        gameObject.SetActive(true);
        Init(data);
    }
}
