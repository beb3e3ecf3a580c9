/*
 * Lists one gift entry for each VIP level from 1 up to the VIP table's last index that has a
 * matching gift in the custom gift data. Each entry's take button is named after its level. A
 * click sends TAKE_VIP_AWARD with take_id equal to level minus one. The reply reloads character
 * data, shows the award and re-evaluates every button from the per-level taken flags.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;

/// <summary>
/// 充值面板中的VIP等级礼包: 每个VIP等级可领取一次
/// </summary>
public class KVipAwardSubPanel : MonoBehaviour
{
    public UIButton mButton_Close;
    public UIDraggablePanel mDragPanel;
    public UIGrid mGrid;
    public GameObject mAwardBase;
    public GameObject mAwardOneBase;

    /// <summary>
    /// Parallel lists: entry i belongs to the VIP level at index i of mVipLevelList.
    /// </summary>
    private List<GameObject> mAwardsList = new List<GameObject>();
    private List<int> mVipLevelList = new List<int>();
    /// <summary>
    /// Level of the last clicked button, read later by the request builder and the reply handler.
    /// </summary>
    private int mTakeVipLevel;

    void Awake()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
    }

    static string sGetGiftKey(int vipLevel)
    {
        return "VIP_" + vipLevel + "_GIFT";
    }

    public void OpenPanel()
    {
        this.gameObject.SetActive(true);

        // The list is rebuilt on every open; old entries are detached before Destroy because Unity
        // removes objects only at the end of the frame, and the grid would otherwise still
        // reposition them.
        for (int i = 0; i < mAwardsList.Count; i++)
        {
            mAwardsList[i].transform.parent = null;
            Destroy(mAwardsList[i]);
        }
        mAwardsList.Clear();
        mVipLevelList.Clear();

        // Templates are switched on so the clones start active; they are hidden again once the
        // list is built.
        mAwardBase.SetActive(true);
        mAwardOneBase.SetActive(true);

        // Table index 0 is not offered: with 11 rows, levels 1 to 10 are tried.
        int maxVipLevel = KGameData.sJSData_VipData.Count - 1;
        for (int vipLevel = 1; vipLevel <= maxVipLevel; vipLevel++)
        {
            string key = sGetGiftKey(vipLevel);
            if (!KGameData.sJsObjData_CustomGiftData.Contains(key))
            {
                continue;
            }

            GameObject one = Instantiate(mAwardOneBase) as GameObject;
            one.transform.parent = mGrid.transform;
            one.transform.localScale = Vector3.one;
            one.transform.localPosition = new Vector3(0, 0, -5);

            one.GetComponentInChildren<KAwardGrid>().SetData(mAwardBase, false, KGameData.sJsObjData_CustomGiftData[key]["award"].toString());

            Transform require = one.transform.FindChild("Require");
            if (require != null)
            {
                require.GetComponentInChildren<UILabel>().text = "VIP" + vipLevel + "礼包";
            }

            UIButton btn = one.GetComponentInChildren<UIButton>();
            // The level travels in the button name and is parsed back in BtnCallback_Take.
            btn.name = "" + vipLevel;
            UIEventListener.Get(btn.gameObject).onClick = BtnCallback_Take;

            mAwardsList.Add(one);
            mVipLevelList.Add(vipLevel);
        }

        mGrid.Reposition();
        mDragPanel.ResetPosition();

        mAwardBase.SetActive(false);
        mAwardOneBase.SetActive(false);

        UpdateButtonState();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    void UpdateButtonState()
    {
        int nowVipLevel = ValvaVio_Caches.sKCharInfo.mVipLevel;
        bool[] takeFlags = ValvaVio_Caches.sCharData.mChargeGiftFlag;

        for (int i = 0; i < mAwardsList.Count; i++)
        {
            int vipLevel = mVipLevelList[i];
            UIButton btn = mAwardsList[i].GetComponentInChildren<UIButton>();
            // Flags are zero-based, so VIP 1 reads index 0. A taken gift stays disabled; an
            // untaken one is enabled only once the player's VIP level reaches it.
            if (takeFlags[vipLevel - 1])
            {
                btn.KSetIsEnable(false);
                btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKED"));
            }
            else
            {
                btn.KSetButtonLabel(KMulLanguage.sGetText("S_BUTTON_TAKE"));
                btn.KSetIsEnable(vipLevel <= nowVipLevel);
            }
        }
    }

    void BtnCallback_Close(GameObject go)
    {
        Close();
    }

    void BtnCallback_Take(GameObject go)
    {
        mTakeVipLevel = int.Parse(go.name);
        KCoreManager.sGetConnectPanel().Connect(NetAction.TAKE_VIP_AWARD, GNID_TAKE_VIP_AWARD, NCDCallback_TAKE_VIP_AWARD);
    }

    string GNID_TAKE_VIP_AWARD()
    {
        JSONClass jsonObj = new JSONClass();
        // The server uses the same zero-based index as the taken flags.
        jsonObj["take_id"].AsInt = mTakeVipLevel - 1;
        return jsonObj.ToJsonString();
    }

    void NCDCallback_TAKE_VIP_AWARD(JsonData jsonData)
    {
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
        Summer_Cache.inventoryData.mReloadFlag = true;

        // When the reply carries no award, the configured gift for that level is shown instead.
        string award = jsonData.Contains("award") ? jsonData["award"].toString()
                                                  : KGameData.sJsObjData_CustomGiftData[sGetGiftKey(mTakeVipLevel)]["award"].toString();
        KAwardShowUnit.sShowAwardUnit(award);

        UpdateButtonState();
        KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
    }
}
