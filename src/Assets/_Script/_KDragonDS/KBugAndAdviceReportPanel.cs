/*
 * Collects feedback text with a type, advice or bug, and sends both to the server. OpenPanel
 * resets the input to its placeholder and the type to Advice, and the type buttons switch
 * mReportType and their highlights. Send refuses empty or unchanged text, and GNID_Send builds the
 * body from the current fields when the request is made. Success and failure both restore the
 * placeholder and hide the panel.
 */
using UnityEngine;
using SimpleJSON;
public class KBugAndAdviceReportPanel : MonoBehaviour
{
    /// <summary>
    /// The integer value is what GNID_Send sends as type: Advice is 0 and Bug is 1.
    /// </summary>
    public enum ReportType
    {
        Advice,
        Bug
    }

    public KConnectPanel mConnectPanel;

    public UIInput mInput_Content;

    public UIButton mButton_Close;
    public GameObject mButton_Type_Advice;
    public GameObject mButton_Type_Bug;

    private ReportType mReportType = ReportType.Advice;

    public UIButton mButton_Send;

    void Awake()
    { 
        //buttons callback
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Type_Advice).onClick = BtnCallback_Type_Advice;
        UIEventListener.Get(mButton_Type_Bug).onClick = BtnCallback_Type_Bug;
        UIEventListener.Get(mButton_Send.gameObject).onClick = BtnCallback_Send;
    }

    #region 打开
    public void OpenPanel()
    {
        gameObject.SetActive(true);

        mInput_Content.text = mInput_Content.defaultText;

        // Only the widget highlight is reset here; the KTagButton state set by the type buttons is
        // left as it was.
        KUtil.sSetNGUI_WidgetSelect(true,mButton_Type_Advice.gameObject);
        KUtil.sSetNGUI_WidgetSelect(false,mButton_Type_Bug.gameObject);

        mReportType = ReportType.Advice;
    }
    #endregion

    #region 屏幕点击
    private void BtnCallback_Close(GameObject obj)
    {
        gameObject.SetActive(false);
    }

    private void BtnCallback_Type_Bug(GameObject obj)
    {
        mReportType = ReportType.Bug;
        mButton_Type_Advice.GetComponent<KTagButton>().SetSelect(false);
        mButton_Type_Bug.GetComponent<KTagButton>().SetSelect(true);

        KUtil.sSetNGUI_WidgetSelect(false, mButton_Type_Advice.gameObject);
        KUtil.sSetNGUI_WidgetSelect(true, mButton_Type_Bug.gameObject);
    }

    private void BtnCallback_Type_Advice(GameObject obj)
    {
        mReportType = ReportType.Advice;
        mButton_Type_Advice.GetComponent<KTagButton>().SetSelect(true);
        mButton_Type_Bug.GetComponent<KTagButton>().SetSelect(false);

        KUtil.sSetNGUI_WidgetSelect(true, mButton_Type_Advice.gameObject);
        KUtil.sSetNGUI_WidgetSelect(false, mButton_Type_Bug.gameObject);
    }

    private void BtnCallback_Send(GameObject obj)
    {
      
        if (string.IsNullOrEmpty(mInput_Content.text))
        {
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_BUG_REPORT_HINT_1"));
            return;
        }
        else
        {
            // Text equal to the placeholder counts as empty, because OpenPanel and both reply
            // handlers put the placeholder back.
            if (mInput_Content.text.CompareTo(mInput_Content.defaultText) == 0)
            {
                mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_BUG_REPORT_HINT_1"));
                return;
            }
        }

        // SendFailed is the failure callback, so a failed send also hides the panel.
        mConnectPanel.Connect(NetAction.SEND_BUG_OR_ADVICE_REPORT,GNID_Send,NCDCallback_Send,SendFailed);
    
    }

    private string GNID_Send()
    {
        JSONClass json = new JSONClass();

        json["type"].AsInt = (int)mReportType;

        json["msg"] = mInput_Content.text;

        return json.ToJsonString();
    }

    private void NCDCallback_Send(LitJson.JsonData jsonData)
    {
        mInput_Content.text = mInput_Content.defaultText;
        mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_BUG_REPORT_HINT_2"));
        gameObject.SetActive(false);
    }

    private void SendFailed()
    {
        // A failed send discards the typed text, and the player must write it again.
        mInput_Content.text = mInput_Content.defaultText;
        gameObject.SetActive(false);
    }
    #endregion

}
