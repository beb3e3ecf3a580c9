/*
 * Lists the player's pending gifts in a scrolling grid and lets them be taken all at once.
 * OpenPanel requests the gift data. Its callback localizes the labels, parses gift_data into
 * mListGiftContents, and rebuilds the grid through InitPanel. Newbie-teach steps hook into
 * opening, the first gift and closing. RemoveGiftContent and the take-all reply both edit the list
 * and then rebuild the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class KGiftPanel : MonoBehaviour, KSubPanelBase
{
    /// <summary>
    /// One gift entry as parsed from a gift_data element of the server reply.
    /// </summary>
    public class KGiftContent
    {
        public string mGiftName;
        public string mGiftData;
        public int mIconID;
        public long mGiftID;
        public int mDateTS;
    }

    public KGiftContentComp mGiftContentCompBase;
    public UIButton mButton_Close;
    public UIButton mButton_TakeAll;
    public UIButton mButton_GoInv;

    public KConnectPanel mConnectPanel;

    public UIGrid mUIGrid;

    public UIDraggablePanel mDragPanel;
    public KInventoryChestDetailPanel mDetailPanel;
    public KMainSceneManager mMainSceneManager;
    private List<KGiftContent> mListGiftContents = new List<KGiftContent>();

    private CommCallback mCloseCallback;
    public void OpenPanel(CommCallback closeCallback)
    {
        mConnectPanel.Connect(NetAction.GET_GIFT_DATA, null, NCDCallback_GetGiftData);
        mCloseCallback = closeCallback;
    }
    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }
    void Awake()
    {
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_TakeAll.gameObject).onClick = BtnCallback_TakeAll;
        UIEventListener.Get(mButton_GoInv.gameObject).onClick = BtnCallback_GoInv;
    }
    /// <summary>
    /// Removes only the first gift with that id; the grid is rebuilt even when none matches.
    /// </summary>
    public void RemoveGiftContent(long giftID)
    {
        for (int i = 0; i < mListGiftContents.Count; i++)
        {
            if (mListGiftContents[i].mGiftID == giftID)
            {
                mListGiftContents.RemoveAt(i);
                break;
            }
        }
        InitPanel();
    }

    /// <summary>
    /// Destroys the current cells, clones the template once per gift, and returns the first clone,
    /// or null when the list is empty.
    /// </summary>
    public GameObject InitPanel()
    {
        GameObject firstGiftObj = null;
        mDragPanel.ResetPosition();
        KGiftContentComp[] oldComp = mUIGrid.GetComponentsInChildren<KGiftContentComp>();
        int oldCount = oldComp.Length;
        for (int i = 0; i < oldCount; i++)
        {
            oldComp[i].transform.parent = null;
            Destroy(oldComp[i].gameObject);
        }
        // The template is activated and its take-button text set before cloning, so every copy
        // carries the localized label.
        mGiftContentCompBase.gameObject.SetActive(true);
        mGiftContentCompBase.transform.FindChild("TakeButton").GetComponentInChildren<UILabel>().text = KMulLanguage.sGetText("S_BUTTON_TAKE");
        oldCount = mListGiftContents.Count;
        for (int i = 0; i < oldCount; i++)
        {
            GameObject tmp_go = (GameObject)Instantiate(mGiftContentCompBase.gameObject);
            tmp_go.transform.parent = mUIGrid.transform;
            tmp_go.transform.localScale = new Vector3(1, 1, 1);
            tmp_go.transform.localPosition = new Vector3(0, 0, -5);
            KGiftContentComp base_script = tmp_go.GetComponent<KGiftContentComp>();
            base_script.Init(mListGiftContents[i]);
            tmp_go.SetActive(true);
            if (i == 0)
            {
                firstGiftObj = tmp_go;
            }
        }
        mGiftContentCompBase.gameObject.SetActive(false);
        mUIGrid.Reposition();
        return firstGiftObj;
    }

    private void NCDCallback_GetGiftData(LitJson.JsonData jsonData)
    {
        // The teach step for reaching this panel is closed before anything is drawn.
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_GoGiftPanel);
        int count;
        gameObject.SetActive(true);
        Transform anchorTrans = transform.FindChild("Anchor").FindChild("offset").FindChild("Main");
        UILabel[] labelComps = new UILabel[2];
        labelComps[0] = anchorTrans.FindChild("Title").GetComponentInChildren<UILabel>(); ;
        labelComps[1] = anchorTrans.FindChild("Button_GoInv").GetComponentInChildren<UILabel>();
        string[] languageIDs = { "S_GIFT_PANEL_TITLE", "S_INVENTORY" };

        KMulLanguage.sSetLabelText(labelComps, languageIDs);
        mListGiftContents.Clear();
        // The list is cleared first, so a reply without gift_data shows an empty grid.
        if (jsonData.Contains("gift_data"))
        {
            LitJson.JsonData giftJD = jsonData["gift_data"];
            count = giftJD.Count;
            for (int i = 0; i < count; i++)
            {
                KGiftContent tmp_gc = new KGiftContent();
                tmp_gc.mDateTS = giftJD[i]["date_ts"].toInt();
                tmp_gc.mGiftData = giftJD[i]["data"].toString();
                tmp_gc.mGiftID = giftJD[i]["id"].toLong();
                tmp_gc.mGiftName = giftJD[i]["name"].toString();
                tmp_gc.mIconID = giftJD[i]["icon_id"].toInt();
                mListGiftContents.Add(tmp_gc);
            }
        }
        GameObject firstGiftObj = InitPanel();
        // The take-gift teach step is opened only when there is a first gift object to point at.
        if (mListGiftContents.Count > 0)
        {
            string[] using_param = null;
            mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickTakeGift, using_param, firstGiftObj);
        }

        mButton_Close.GetComponentInChildren<UISprite>().panel.Refresh();
    }
    /// <summary>
    /// The close teach step runs before the close callback, and the main-scene teach is tried only
    /// after the panel is hidden.
    /// </summary>
    private void BtnCallback_Close(GameObject obj)
    {
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_CloseGiftPanel);
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
        gameObject.SetActive(false);
        mMainSceneManager.TryToOpenMainSceneTeach();
    }

    private void BtnCallback_TakeAll(GameObject obj)
    {
        if (mListGiftContents.Count == 0)
        {
            return;
        }
        mConnectPanel.Connect(NetAction.TAKE_ALL_GIFT, null, NCDCallback_TakeAll);
    }
    private void BtnCallback_GoInv(GameObject obj)
    {
        ClosePanel();
        KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.INVENTORY);
    }


    /// <summary>
    /// Empties the local list without reading the reply. It marks the inventory cache for reload
    /// and zeroes the takeable-gift count before updating the module hints.
    /// </summary>
    private void NCDCallback_TakeAll(LitJson.JsonData jsonData)
    {
        mListGiftContents.Clear();
        InitPanel();
        mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_TAKED_ALL_GIFT"));
        Summer_Cache.inventoryData.mReloadFlag = true;
        ValvaVio_Caches.sGiftAllowTakeNum = 0;
        mMainSceneManager.UpdateModuleNumberHint();
        mDragPanel.panel.Refresh();
    }
}
