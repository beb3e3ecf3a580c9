/*
 * One of the three start-level options in the purgatory panel. Init shows its start level, cost
 * and currency icon. The enter button checks remaining challenges and funds before sending the
 * option index to the server, and the reply refreshes the owning panel.
 */
using UnityEngine;
using LitJson;
public class KPurgatoryStartSetComp : MonoBehaviour
{
    public KPurgatoryMainPanel mPurgatoryPanel;
    public UILabel mLabel_StartForLevel;
    public UILabel mLabel_Cost;
    public UIButton mButton_Enter;
    public UISprite mIcon;

    private int mIndex;
    public void Init(int index, int startLevel)
    {
        this.mIndex = index;
        mLabel_StartForLevel.text ="" +  startLevel;
        // Indexes 0 and 1 read TOWER_INIT_COST and TOWER_HALF_COST; index 2 reads TOWER_MAX_COST.
        if (index == 0 || index == 1)
        {
            int[] costs = {KGameData.sJsObjData_GameStaticValues["TOWER_INIT_COST"].toInt(),
                      KGameData.sJsObjData_GameStaticValues["TOWER_HALF_COST"].toInt()};
            mLabel_Cost.text = "" + costs[index];

            mIcon.spriteName = "57";//金币icon
        }
        else if (index == 2)
        {
            int cost = KGameData.sJsObjData_GameStaticValues["TOWER_MAX_COST"].toInt();
            mLabel_Cost.text = "" + cost;

            mIcon.spriteName = "58";//元宝icon
        }

        mIcon.MakePixelPerfect();
        // Options 1 and 2 are disabled while the historic high is below 10, matching the panel
        // hiding them.
        if (index > 0 && mPurgatoryPanel.mHistoryHighLevel < 10)
        {
            mButton_Enter.KSetIsEnable(false);
        }
        else
        {
            mButton_Enter.KSetIsEnable(true);
        }
    }

    void Awake()
    {
        UIEventListener.Get(mButton_Enter.gameObject).onClick = BtnCallback_Enter;
    }


    void BtnCallback_Enter(GameObject go)
    {
        // With no challenges left, the method stops here and shows a hint.
        if (mPurgatoryPanel.GetMaxChallengeTime() <= 0)
        {

            mPurgatoryPanel.mConnectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("S_PURGATORY_NEW_HINT_1"));
            return;
        }
        if (mIndex == 0 || mIndex == 1)
        {
            int[] costs=new int[2];
            costs[0] = KGameData.sJsObjData_GameStaticValues["TOWER_INIT_COST"].toInt();
            costs[1] = KGameData.sJsObjData_GameStaticValues["TOWER_HALF_COST"].toInt();

            // Options 0 and 1 are paid from mMoney, and option 2 from mGold.
            if (ValvaVio_Caches.sCharData.mMoney < costs[mIndex])
            {
                mPurgatoryPanel.mConnectPanel.messageDialog.ShowLackMoney();
                return;
            }
        }
        else if (mIndex == 2)
        {
            int cost = KGameData.sJsObjData_GameStaticValues["TOWER_MAX_COST"].toInt();

            if (ValvaVio_Caches.sCharData.mGold < cost)
            {
                mPurgatoryPanel.mConnectPanel.messageDialog.ShowLackGold();
                return;
            }
        }

        mPurgatoryPanel.mConnectPanel.Connect(
            NetAction.PURGATORY_SET_START_LEVEL, PostChallengeIndex, NCDCallback_SetStartLevel);

    }

    string PostChallengeIndex()
    {
        // Only the index is sent, e.g. {"challenge_index":1}; the start level shown is not.
        var jsonData = new SimpleJSON.JSONClass();
        jsonData["challenge_index"].AsInt = mIndex;
        return jsonData.ToJsonString();
    }

    void NCDCallback_SetStartLevel(JsonData jsonData)
    {
        // The panel is refreshed first, then the character data from the same reply.
        mPurgatoryPanel.InitByJson(jsonData);
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
    }
}
