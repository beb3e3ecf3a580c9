/*
 * Shows the player's own official status and the country log. OpenPanel requests
 * COUNTRY_SELF_OFFICIAL, and the reply activates the panel, rebuilds the log rows from "log_list"
 * and refreshes the feat, office and town labels from cached user data. The buttons open the
 * official list or show office bonuses in the message dialog. The change button checks a cooldown
 * and then opens SKCountryMain's start panel, which needs InitCountryMain to have supplied that
 * main screen.
 */
using UnityEngine;
public class SKCountryOfficial : MonoBehaviour, KSubPanelBase
{
    public UILabel labelMyFeat;
    public UILabel labelMyOfficial;
    public UILabel labelMyTown;

    public UIButton btnClose;
    public UIButton btnDataPlus;
    public UIButton btnOfficialList;

    public UIButton btnBanned;
    public UIButton btnBanish;
    public UIButton btnDeprive;
    public UIButton btnChange;

    public GameObject logMainObj;
    public SKCountryLogObj _logObj;
    private SKCountryLogObj[] logObjArr;

    public SKCountryOfficialList officialList;

	/// <summary>
	/// Supplied by InitCountryMain. OnClickEventChange uses it to reach the start panel.
	/// </summary>
	private SKCountryMain _countryMain;
	
    void Awake()
    {
        UIEventListener.Get(btnClose.gameObject).onClick = OnClickEventClose;
        UIEventListener.Get(btnDataPlus.gameObject).onClick = OnClikEventDataPlus;
        UIEventListener.Get(btnOfficialList.gameObject).onClick = OnClickEventOfficialList;

        UIEventListener.Get(btnBanned.gameObject).onClick = OnClickEventBanned;
        UIEventListener.Get(btnBanish.gameObject).onClick = OnClickEventBanish;
        UIEventListener.Get(btnDeprive.gameObject).onClick = OnClickEventDeprive;
        UIEventListener.Get(btnChange.gameObject).onClick = OnClickEventChange;

        btnBanned.gameObject.SetActive(false);
        btnBanish.gameObject.SetActive(false);
        btnDeprive.gameObject.SetActive(false);
    }
	public void InitCountryMain( SKCountryMain countryMain )
	{
		_countryMain = countryMain;
	}
	
    public void Init(LitJson.JsonData data)
    {
        if (data.Contains("log_list"))
        {
            // Rows from the previous reply are destroyed before rebuilding, so reopening does not
            // stack duplicates.
            if (logObjArr != null)
            {
                for (int i = 0; i < logObjArr.Length; i++)
                {
                    if (logObjArr[i] != null)
                    {
                        Destroy(logObjArr[i].gameObject);
                    }
                }
            }
            int length = data["log_list"].Count;
            logObjArr = new SKCountryLogObj[length];
            for (int i = 0; i < length; i++)
            {
                // Reads the list backwards so its last entry becomes row 0 at the top. With 3
                // entries, row 0 gets entry 2 and row 2 gets entry 0.
                CountryLog log = new CountryLog(data["log_list"][length - i - 1]);
                logObjArr[i] = SKCountryLogObj.CreateFromTo(logMainObj, _logObj, i);
                logObjArr[i].Init(log);
            }

        }
        // Runs even when the reply has no log list, and in that case the old rows stay in place.
        InitSelfData();
    }



    public void InitSelfData()
    {
        CountryUser user = Sky_Caches.country.user_data;
        labelMyFeat.text = "我的功勋:" + user.feat_cur + "/" + user.feat_max;
        labelMyOfficial.text = "我的官职:" + user.GetOfficialName();
        labelMyTown.text = "我的城池位置:" + user.GetControlTownAreaName();
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        KCoreManager.GetInst().mConnectPanel.Connect(NetAction.COUNTRY_SELF_OFFICIAL, null
                                                     , new NetConnectSuccesCallback(NetCallback_Success)
                                                     );
    }

    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
    }
    
    public void OnClickEventClose(GameObject gobj)
    {
        ClosePanel();
    }

    public void OnClikEventDataPlus(GameObject gObj)
    {
        // Enlarges the dialog frame before the bonus text is shown.
        KCoreManager.GetInst().mConnectPanel.messageDialog.SetCustomFrameHeight(300);
		KCoreManager.GetInst().mConnectPanel.messageDialog.Show(Sky_Caches.country.user_data.GetOfficialPlus());
    }
    public void OnClickEventOfficialList(GameObject gObj)
    {
        officialList.OpenPanel(null);
    }
    public void OnClickEventBanned(GameObject gObj)
    {

    }

    public void OnClickEventBanish(GameObject gObj)
    {

    }

    public void OnClickEventDeprive(GameObject gObj)
    {

    }

    public void OnClickEventChange(GameObject gObj)
    {
		// A positive remaining cooldown, in seconds, shows the time left in hour format and stops
		// here.
		int leftTime = Sky_Caches.country.user_data.GetChangeCountryCD();
		if (leftTime > 0)
		{
			KCoreManager.GetInst().mConnectPanel.messageDialog.Show("变更势力冷却时间 " + KUtil.sParseTimeSeconds(leftTime, KUtil.PaseTSFormat.Hour));
			return;
		}
        // Opens the start panel with argument 1 and passes this panel's ClosePanel as its close
        // callback.
        _countryMain.countryStart.Init(_countryMain, 1);
        _countryMain.countryStart.OpenPanel(new CommCallback(ClosePanel));
    }
    private void NetCallback_Success(LitJson.JsonData data)
    {
        gameObject.SetActive(true);
        Init(data);
    }
}
