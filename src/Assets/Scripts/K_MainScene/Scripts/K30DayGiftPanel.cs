/*
 * Panel for the 30-day login gift. On opening it builds one row per configured day from the shared
 * gift config, then enables each row's button from the character's bit flags of taken days and the
 * count of days reached. Pressing a row stores that row's index, which both the request body
 * builder and the response handler read. The response refreshes the character data, shows the
 * day's award and redraws the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;

/// <summary>
/// 30天登录礼包: 每到达一天可领取当天的奖励
/// </summary>
public class K30DayGiftPanel : MonoBehaviour, KSubPanelBase
{
    public UIButton mButton_Close;
    public UILabel mLabel_Title;
    public UILabel mLabel_Days;
    public UIDraggablePanel mDragPanel;
    public UIGrid mGrid;
    public GameObject mAwardBase;
    public GameObject mDayCompBase;

    private CommCallback mCloseCallback;
    private List<GameObject> mDayCompList = new List<GameObject>();
    private int mTakeIndex;

    void Awake()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
    }

    public void OpenPanel(CommCallback closeCallback)
    {
        mCloseCallback = closeCallback;
        this.gameObject.SetActive(true);
        mLabel_Title.text = KMulLanguage.sGetText("S_GIFT_EVENT_DAY_30");

        InitDayComps();
        UpdateButtonState();
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }

    static int sGetGiftNum()
    {
        if (KGameData.sJsData_30DayGiftData == null)
        {
            return 0;
        }
        // the taken flags are the 32 bits of one int
        return System.Math.Min(KGameData.sJsData_30DayGiftData.Count, 32);
    }

    static string sGetAwardStr(int day)
    {
        // A day entry with an "award" field uses that field; otherwise the whole entry is
        // converted to the award string.
        JsonData dayData = KGameData.sJsData_30DayGiftData[day];
        if (dayData.Contains("award"))
        {
            return dayData["award"].toString();
        }
        return dayData.toString();
    }

    void InitDayComps()
    {
        for (int i = 0; i < mDayCompList.Count; i++)
        {
            // Each old row is detached before Destroy, because Destroy only takes effect at the
            // end of the frame and the grid reposition below would otherwise still lay it out.
            mDayCompList[i].transform.parent = null;
            Destroy(mDayCompList[i]);
        }
        mDayCompList.Clear();

        // The templates are switched on so clones start active, and switched off again after the
        // loop so only the clones are visible.
        mAwardBase.SetActive(true);
        mDayCompBase.SetActive(true);

        int num = sGetGiftNum();
        for (int i = 0; i < num; i++)
        {
            GameObject one = Instantiate(mDayCompBase) as GameObject;
            one.transform.parent = mGrid.transform;
            one.transform.localScale = Vector3.one;
            one.transform.localPosition = new Vector3(0, 0, -5);

            one.GetComponentInChildren<KAwardGrid>().SetData(mAwardBase, false, sGetAwardStr(i));

            Transform dayLabel = one.transform.FindChild("Label_Day");
            if (dayLabel != null)
            {
                dayLabel.GetComponent<UILabel>().text = "第" + (i + 1) + "天";
            }

            UIButton btn = one.GetComponentInChildren<UIButton>();
            // The button's name holds the row index, which BtnCallback_Take parses back, e.g. "4"
            // is day 5.
            btn.name = "" + i;
            UIEventListener.Get(btn.gameObject).onClick = BtnCallback_Take;

            mDayCompList.Add(one);
        }

        mGrid.Reposition();
        mDragPanel.ResetPosition();

        mAwardBase.SetActive(false);
        mDayCompBase.SetActive(false);
    }

    void UpdateButtonState()
    {
        KCharData charData = ValvaVio_Caches.sCharData;
        bool[] taked = KDataUtil.sDecodeIntData(charData.m30DayGiftFlag);

        for (int i = 0; i < mDayCompList.Count; i++)
        {
            UIButton btn = mDayCompList[i].GetComponentInChildren<UIButton>();
            // Taken days are disabled. Any other day is enabled only if its index is below
            // m30DayGiftDays, e.g. 3 days reached enables indices 0 to 2.
            if (taked[i])
            {
                btn.KSetIsEnable(false);
                btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKED"));
            }
            else
            {
                btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKE"));
                btn.KSetIsEnable(i < charData.m30DayGiftDays);
            }
        }

        // The reached count is capped at the row count, e.g. 40 days reached with 30 rows shows
        // "30/30".
        mLabel_Days.text = "" + System.Math.Min(charData.m30DayGiftDays, mDayCompList.Count) + "/" + mDayCompList.Count;
    }

    void BtnCallback_Close(GameObject go)
    {
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
        this.gameObject.SetActive(false);
    }

    void BtnCallback_Take(GameObject go)
    {
        mTakeIndex = int.Parse(go.name);
        // mTakeIndex must be set before Connect, because GNID_Take builds the body {"take_id":
        // index} from it and NCDCallback_Take reads it again.
        KCoreManager.sGetConnectPanel().Connect(NetAction.TAKE_30_DAY_GIFT, GNID_Take, NCDCallback_Take);
    }

    string GNID_Take()
    {
        JSONClass body = new JSONClass();
        body["take_id"].AsInt = mTakeIndex;
        return body.ToJsonString();
    }

    void NCDCallback_Take(JsonData jsonData)
    {
        // The returned character data holds the updated taken flags that UpdateButtonState decodes
        // below; the inventory is also marked to be reloaded.
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        Summer_Cache.inventoryData.mReloadFlag = true;

        KAwardShowUnit.sShowAwardUnit(sGetAwardStr(mTakeIndex));

        UpdateButtonState();
        KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
    }
}
