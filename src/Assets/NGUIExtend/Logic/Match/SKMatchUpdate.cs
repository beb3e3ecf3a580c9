/*
 * Compares the player's current match data with the data signed up earlier and lets the player
 * sign up again when they differ. OpenPanel requests battle data from the server; the reply fills
 * both info views, shows the panel and hooks the buttons. The update button sends a sign-up
 * request only when the two fight values differ, and that reply refreshes both views through the
 * same callback.
 */
using UnityEngine;
using LitJson;

public class SKMatchUpdate : MonoBehaviour, KSubPanelBase {

    public UIButton btnClose;
    public UIButton btnUpdate;
    public SKMatchUserInfo nowInfo;
    public SKMatchUserInfo signInfo;

    public UILabel[] labelMulLanguageArr;
    public void InitMulLanguage()
    {
        KMulLanguage.sSetLabelText(labelMulLanguageArr, "S_MATCH_CUR_DATA", "S_MATCH_FIGHT_DATA", "S_MATCH_UPDATE");
    }

    public void Init() {

        UIEventListener.Get(btnClose.gameObject).onClick = BtnEventClose;
        UIEventListener.Get(btnUpdate.gameObject).onClick = BtnEventUpdate;

        InitMulLanguage();
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        KCoreManager.GetInst().mConnectPanel.Connect(NetAction.MATCH_GET_BATTLE_DATA, null, this.NetCallback_GetBattleData);
    }

    public void ClosePanel()
    {

    }

    public void NetCallback_GetBattleData(JsonData json)
    {
        // Without now_info the panel stays hidden and this reply does not hook the buttons.
        if (json.Contains("now_info"))
        {
            gameObject.SetActive(true);
            nowInfo.Init(json["now_info"]);
            Init();
        }
        if (json.Contains("sign_info"))
        {
            signInfo.Init(json["sign_info"]);
        }
    }

    public void BtnEventClose(GameObject gObj)
    {
        gameObject.SetActive(false);
    }

    public void BtnEventUpdate(GameObject gObj)
    {
        // The displayed fight texts are compared, so equal values send nothing.
        if (!nowInfo.labelFight.text.Equals(signInfo.labelFight.text))
        {
            KCoreManager.GetInst().mConnectPanel.Connect(NetAction.MATCH_SIGN_UP, null, NetCallback_GetBattleData);
        }
    }
}
