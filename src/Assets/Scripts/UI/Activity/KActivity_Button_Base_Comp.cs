/*
 * Drives one activity tab button in the activity list. Init binds the button to an activity id,
 * loads its icon sprite and fills its red-dot hint from cached hint data. A click on an unselected
 * button deselects every tab through the main panel, marks itself selected at once and requests
 * that activity's data. The reply goes to the main panel's InitPanel, keyed by the reply's
 * default_id. SetSelect only tints the background sprite, so it has a visible effect only once
 * Init has found that sprite.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KActivity_Button_Base_Comp : MonoBehaviour
{
    public KActivity_MainPanel mActivityMainPanel;
    public UIButton mButton_Click;
    public KHintNumberLabel mHintNumLabel;
    [HideInInspector]
    public int mActivityID;
    [HideInInspector]
    public bool mSelected;
    private UISprite mSpr;

    public void Init(int activityID)
    {
        this.mActivityID = activityID;
        // On the first Init mSpr is still null here, so this call only records the flag; the tint
        // comes from a later SetSelect.
        this.SetSelect(false);
        this.mButton_Click.SetEnableMouseHoverOrPress(false);
        if (this.mSpr == null)
        {
            this.mSpr = this.transform.FindChild("Button").FindChild("Background").GetComponent<UISprite>();
        }
        // The background sprite name is built from the id; for example, id 7 shows sprite "act_7".
        this.mSpr.spriteName = "act_" + activityID;
        this.mSpr.MakePixelPerfect();
        this.UpdateHintNum();
    }

    public void UpdateHintNum()
    {
        //特殊红点显示: 比如不用显示数字的， 就直接显示感叹号。
        if (mActivityID == (int)KActivity_MainPanel.ActivityType.Gold_Consume ||
            mActivityID == (int)KActivity_MainPanel.ActivityType.LaoHuJi ||
            mActivityID == (int)KActivity_MainPanel.ActivityType.Gold_Charge ||
            mActivityID == (int)KActivity_MainPanel.ActivityType.ChargeRank)
        {
            mHintNumLabel.SetString("!");
            return;
        }
        //特殊红点显示: 比如 允许可领取则显示感叹号，
        if (mActivityID == (int)KActivity_MainPanel.ActivityType.SIGNIN)
        {
            // A cached hint value of 1, or the global sign-in allow-take flag, shows "!"; any
            // other value is shown as a number.
            int value = ValvaVio_Caches.sActivityHintJsonData[mActivityID].toInt();
            if (value == 1 || ValvaVio_Caches.sACT_SigninAllowTake)
            {
                mHintNumLabel.SetString("!");
            }
            else
            {
                mHintNumLabel.SetNumber(value);

            }
            return;
        }

        //特殊红点显示: 在午间和晚间恢复时段内，未领取则显示感叹号。
        if (mActivityID == (int)KActivity_MainPanel.ActivityType.SLEEP_RECOVER_AP)
        {
            // Claim windows are hours 12–13 and 18–19 of server time. flagIndx 0 checks the noon
            // claim flag and 1 the evening one. For example, at hour 19 a false
            // sActive_DailyRecoverFlags[1] shows "!"; outside both windows the count is 0.
            int nowHour = KDateUtil.sGetNowHourByTS(ValvaVio_Caches.sGetServerTS());
            int noon_fir = 12;
            int noon_sec = 18;
            if ((nowHour >= noon_fir && nowHour <= noon_fir + 1)
                || (nowHour >= noon_sec && nowHour <= noon_sec + 1))
            {
                int flagIndx = 0;
                if (nowHour >= noon_sec && nowHour <= noon_sec + 1)
                {
                    flagIndx = 1;
                }
                if (KMainSceneManager.sActive_DailyRecoverFlags[flagIndx])
                {
                    mHintNumLabel.SetNumber(0);
                }
                else
                {
                    mHintNumLabel.SetString("!");
                }
            }
            else
            {
                mHintNumLabel.SetNumber(0);
            }
            return;
        }


        // Every other activity shows its cached hint count as a number, so the id must be a valid
        // index into sActivityHintJsonData.
        mHintNumLabel.SetNumber(ValvaVio_Caches.sActivityHintJsonData[mActivityID].toInt());
    }

    public void SetSelect(bool flag)
    {
        this.mSelected = flag;
        if (this.mSpr != null)
        {
            if (!flag)
            {
                // Unselected tabs are dimmed to 65% grey; selected ones get full colour.
                this.mSpr.color = new Color(0.65f, 0.65f, 0.65f, 1);
            }
            else
            {
                this.mSpr.color = new Color(1f, 1f, 1f, 1f);
            }
        }
    }

    #region U3D 内部
    void Awake()
    {
        UIEventListener.Get(this.mButton_Click.gameObject).onClick = this.BtnCallback_Click;
    }
    #endregion



    #region 逻辑
    private void BtnCallback_Click(GameObject go)
    {
        if (!this.mSelected)
        {
            this.mActivityMainPanel.SetAllActivityButtonCompToUnselect();
            this.mActivityMainPanel.mConnectPanel.Connect(NetAction.GET_ACTIVITY_DATA,
                                this.GNID_GetActivityData,
                                this.NCDCallback_GetActivity_Data);
            this.SetSelect(true);
            Debug.Log("Init Activity ID:" + mActivityID);
        }
        else
        {
            Debug.Log("isSelected!!! :" + mActivityID);
        }
        return;
    }

    private void NCDCallback_GetActivity_Data(JsonData jsonData)
    {
        int id = jsonData["default_id"].toInt();
        this.mActivityMainPanel.InitPanel((KActivity_MainPanel.ActivityType)id, jsonData);
    }

    private string GNID_GetActivityData()
    {
        JSONClass data = new JSONClass();
        data["id"].AsInt = this.mActivityID;
        return data.ToJsonString();
    }
    #endregion
}
