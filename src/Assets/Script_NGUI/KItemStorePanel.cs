/*
 * Runs an in-game item shop with two tabs, one for items priced in gold and one for items priced
 * in money. OpenPanel resets state and asks the server, through mConnectPanel, for the current
 * tab's item list. The response handler parses the entries, caches them per tab and calls
 * InitPanel, which rebuilds the cell grid from the mStoreItemBase template and preselects the
 * first item. Cell clicks, the quantity buttons and the quantity input all update the selected
 * item and its displayed total. Buy checks the quantity and the balance, asks for confirmation on
 * gold purchases, sends the purchase, and on success refreshes the cached character currencies.
 * Closing drops both cached lists and hides the panel, so the next open fetches fresh data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;
using SimpleJSON;

public class KItemStorePanel : MonoBehaviour, KSubPanelBase
{
    #region Declare Field
    /// <summary>
    /// One store entry parsed from an element of the server's "store_data" array: inventory type
    /// and id, the currency it is paid in, the unit price, and the minimum VIP level needed to see
    /// and buy it.
    /// </summary>
    public class KStoreItemData
    {
        public KGameDefine.InventoryType mType;
        public int mID;
        public KGameDefine.CurrencyType mCurrencyType;
        public int mPrice;
        public int mVipLevelLimit;
    }

    public GameObject mNumberSelectComps;
    public UIButton mButton_NumIncrease;
    public UIButton mButton_NumDecrease;
    public UIInput mInput_BuyNumber;
    /// <summary>
    /// Sends every network request here and owns the message dialogs and the pay-confirm panel this
    /// class shows.
    /// </summary>
    public KConnectPanel mConnectPanel;
    public UIButton mButton_Tag_Gold;    //金币标签按钮
    public UIButton mButton_Tag_Money;    //钻石标签按钮
    public UIButton mButton_Buy;    //购买按钮
    public UIButton mButton_Close;    //关闭按钮
    public GameObject mStoreItemBase;    //格子基础物
    public UIGrid mGrid;    //格子容器
    public UIDraggablePanel mDraggablePanel;
    public UILabel mLabel_ItemDesc;    //物品描述
    public UILabel mLabel_ItemName;    // 物品名称 
    public UILabel mLabel_Gold;    //金币数量
    public UILabel mLabel_Money;    //钻石数量
    /// <summary>
    /// Preview cell for the selection. It is always initialised with a null handler, so clicking it
    /// does nothing.
    /// </summary>
    public InventoryGrid mCurrentItem; // 当前所选物品
    public UISprite mSpriteCurrencyIcon; //物品价格图标
    public UILabel mLabel_Price; //当前物品价格

    /// <summary>
    /// Chooses which cached list InitPanel and GridClickProc read, and which store_tag the requests
    /// send (0 for GOLD, 1 otherwise). OpenPanel sets it back to GOLD each time.
    /// </summary>
    private KGameDefine.CurrencyType mCurTag; //当前标签类型
    private KStoreItemData mSelectedStoreItem; //当前所选物品
    //关闭回调
    private CommCallback mCloseCallback;

    /// <summary>
    /// Null means this tab has not been fetched since the last open. The tab buttons request data
    /// when it is null and rebuild from the cache otherwise.
    /// </summary>
    private List<KStoreItemData> mListKStoreItemData_Gold; //金币列表数据
    private List<KStoreItemData> mListKStoreItemData_Money; //钻石列表数据

    /// <summary>
    /// Cells created by the latest InitPanel, in creation order. A clicked cell's position in this
    /// list is used as the index into the current tab's data list.
    /// </summary>
    private List<InventoryGrid> mListInventoryGrids; //网格对象List//清理用
    #endregion

    #region Init
    //初始化
    void Awake()
    {
        // NGUI click handlers are attached once, so every later open of the panel reuses them.
        UIEventListener.Get(mButton_Buy.gameObject).onClick = BtnCallback_Buy;
        UIEventListener.Get(mButton_Tag_Money.gameObject).onClick = BtnCallback_Tag_Money;
        UIEventListener.Get(mButton_Tag_Gold.gameObject).onClick = BtnCallback_Gold;
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_NumIncrease.gameObject).onClick = BtnCallback_NumberIncrease;
        UIEventListener.Get(mButton_NumDecrease.gameObject).onClick = BtnCallback_NumberDecrease;
    }

    // 打开商店
    public void OpenPanel(CommCallback closeCallback)
    {
        // Resetting both caches means a reopen never shows lists from an earlier session.
        mInput_BuyNumber.text = "1";
        mListKStoreItemData_Gold = null;
        mListKStoreItemData_Money = null;

        mCurTag = KGameDefine.CurrencyType.GOLD;
        // Fetches the gold tab, because mCurTag was set just above. The panel is not activated
        // here; NCDCallback_GET_ITEM_STORE_DATA activates it when the reply arrives.
        mConnectPanel.Connect(NetAction.GET_ITEM_STORE_DATA,
            GNID_GET_ITEM_STORE_DATA, NCDCallback_GET_ITEM_STORE_DATA);

        //面板关闭信号
        mCloseCallback = closeCallback;

        //物品栏
        mLabel_Gold.text = KGameDefine.LABEL_COLOR_GOLD   + ValvaVio_Caches.sCharData.mGold;
        // Balances come from the shared character cache, not from the store reply.
        mLabel_Money.text = KGameDefine.LABEL_COLOR_MONEY + ValvaVio_Caches.sCharData.mMoney;
    }

    public void ClosePanel()
    {
        // Runs the same cleanup as the close button, including the close callback.
        BtnCallback_Close(null);
    }

    // 根据所选的标签 初始化面板
    private void InitPanel()
    {
        // Rebuilds the grid for mCurTag. The cached list for that tab must be non-null; both
        // callers guarantee this. Resetting the quantity to "1" makes the first item's unit price
        // equal to its total.
        mInput_BuyNumber.text = "1";

        //Clear Old Data
        InventoryGrid[] lGrids = mGrid.GetComponentsInChildren<InventoryGrid>();

        if (mListInventoryGrids != null)
        {
            mListInventoryGrids.Clear();
        }

        // A fresh list replaces the old one, so it holds only the cells created below.
        mListInventoryGrids = new List<InventoryGrid>();

        mDraggablePanel.ResetPosition();

        int lCount2 = lGrids.Length;
        for (int i = 0; i < lCount2; i++)
        {
            // Each InventoryGrid sits under a cloned template root. That root is detached before
            // Destroy because Unity destroys objects only at the end of the frame, and
            // mGrid.Reposition later in this call would otherwise still lay out the old cells.
            lGrids[i].transform.parent.gameObject.transform.parent = null;
            Destroy(lGrids[i].transform.parent.gameObject);
        }

        // 更新列表
        List<KStoreItemData> listKStoreItemData = null;
        // Highlights the matching tab, chooses the data list and sets the currency icon sprite for
        // the tab.
        switch (mCurTag)
        {
            case KGameDefine.CurrencyType.GOLD:
                mButton_Tag_Gold.GetComponent<KTagButton>().SetSelect(true);
                mButton_Tag_Money.GetComponent<KTagButton>().SetSelect(false);
                listKStoreItemData = mListKStoreItemData_Gold;
                mSpriteCurrencyIcon.spriteName = "58";

                break;
            case KGameDefine.CurrencyType.MONEY:
                mButton_Tag_Money.GetComponent<KTagButton>().SetSelect(true);
                mButton_Tag_Gold.GetComponent<KTagButton>().SetSelect(false);
                listKStoreItemData = mListKStoreItemData_Money;
                mSpriteCurrencyIcon.spriteName = "57";

                break;
        }

        mSpriteCurrencyIcon.MakePixelPerfect();
        // 计算
        int lCount = listKStoreItemData.Count;  

        if (listKStoreItemData.Count > 0)
        {
            // The preview, name, description and price are filled from the first entry's own data,
            // matching the cell that gets selected below.
            KGameDefine.InventoryType type = listKStoreItemData[0].mType;
            int itemID = listKStoreItemData[0].mID;

            mLabel_ItemDesc.text = CharInventoryData.sGetInventoryItemDesc(type, itemID);
            mLabel_ItemName.text = CharInventoryData.sGetInventoryItemName(type, itemID);
            string sCurrencyTypeName = KGameDefine.GOLD_NAME;
            if (listKStoreItemData[0].mCurrencyType == KGameDefine.CurrencyType.MONEY)
            {
                sCurrencyTypeName = KGameDefine.MONEY_NAME;
            }
            mLabel_Price.text = listKStoreItemData[0].mPrice + "";

            mCurrentItem.gameObject.SetActive(true);
            mCurrentItem.InitGrid(type, itemID, null);

            // Sets the Buy button and quantity controls for the first entry and records it as the
            // selection the Buy handler will use.
            UpdateBuyButton(listKStoreItemData[0]);
            mSelectedStoreItem = listKStoreItemData[0];
        }
        else
        {
            // With an empty list the preview is cleared and hidden and the labels are blanked.
            // mSelectedStoreItem keeps whatever value it had before.
            mCurrentItem.InitGrid(KGameDefine.InventoryType.NONE, 0, null);
            mCurrentItem.gameObject.SetActive(false);

            mLabel_Price.text = string.Empty;
            mLabel_ItemDesc.text = string.Empty;
            mLabel_ItemName.text = string.Empty;

        }

        // At least 16 cells are always built; up to 16 items, dragging is turned off through
        // scale.y = 0. Beyond that the count rounds up to whole rows of 4. Example: 18 items gives
        // 18 / 4 = 4 with remainder 2, so 5 rows and 20 cells, with dragging on. 10 items gives 16
        // cells, 6 of them empty.
        int GridCount = 4 * 4; // 超过16个可以拖动 
        if (lCount <= GridCount)
        {
            lCount = GridCount;
            mDraggablePanel.scale.y = 0;
        }
        else
        {
            int colCount = 4; // 纵向格子数
            int rowCount = listKStoreItemData.Count / colCount;
            if (listKStoreItemData.Count % colCount != 0)
            {
                rowCount++;
            }
            lCount = rowCount * colCount;
            mDraggablePanel.scale.y = 1;
        }


        //初始化storeItem
        mStoreItemBase.gameObject.SetActive(true);

        List<InventoryGrid> listInventoryGrid = new List<InventoryGrid>();

        //隐藏用的遮罩
        List<GameObject> listHideSprites = new List<GameObject>();

        for (int i = 0; i < lCount; i ++)
        {
            //创建 格子
            GameObject newGrid_GameObject = Instantiate(mStoreItemBase) as GameObject;
            // Assigning transform.parent keeps world space, so local scale and position are reset
            // afterwards. The grid places the cells later.
            Transform newGrid_Transform = newGrid_GameObject.transform;
            newGrid_Transform.parent = mGrid.transform;
            newGrid_Transform.localScale = new Vector3(1, 1, 1);
            newGrid_Transform.localPosition = Vector3.zero;
            InventoryGrid invGrid = newGrid_GameObject.GetComponentInChildren<InventoryGrid>();

            //store data, use for hide
            listHideSprites.Add(newGrid_Transform.FindChild("HideSpr").gameObject);

            mListInventoryGrids.Add(invGrid);
            listInventoryGrid.Add(invGrid);
        }

        int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
        // Only the first Count cells are bound to data; padding cells keep the template's state.
        // Locked entries get an empty NONE cell with the cover, but they still receive
        // GridClickProc so a click can show the VIP message.
        for (int i = 0; i < listKStoreItemData.Count; i++)
        {
            bool sCorrectVipLv = userVipLv >= listKStoreItemData[i].mVipLevelLimit;
            if (sCorrectVipLv)
            {
                listInventoryGrid[i].InitGrid(listKStoreItemData[i].mType, listKStoreItemData[i].mID, GridClickProc);

                listHideSprites[i].gameObject.SetActive(false);
            }
            else
            {
                listInventoryGrid[i].InitGrid(KGameDefine.InventoryType.NONE, 0, GridClickProc);

                listHideSprites[i].gameObject.SetActive(true);
            }


            // Selects the first cell, matching the entry that was preselected above.
            if (i == 0)
            {
                listInventoryGrid[i].SetSelected(true);
            }
            else
            {
                listInventoryGrid[i].SetSelected(false);
            }
        }

        mStoreItemBase.gameObject.SetActive(false);

        // Lays out the new children now and flags one more reposition for NGUI.
        mGrid.Reposition();
        mGrid.repositionNow = true;
    }

    // 格子 点击回调
    private void GridClickProc(GameObject sender)
    {
        //遍历所有的列表使用的格子，找出点击的序号
        int index = 0;

        // Finds the clicked cell's index by comparing the sender with each created cell and
        // deselects every cell during the scan. If nothing matches, index stays 0.
        InventoryGrid kInventoryGrid = sender.GetComponent<InventoryGrid>();

        for (int i = 0; i < mListInventoryGrids.Count; i++)
        {
            if (sender == mListInventoryGrids[i].gameObject)
            {
                index = i;
            }
            mListInventoryGrids[i].gameObject.GetComponent<InventoryGrid>().SetSelected(false);
        }

        // 更新列表
        List<KStoreItemData> listKStoreItemData = null;
        // Uses the same tab-to-list mapping as InitPanel, so the index lines up with the list the
        // grid was built from.
        switch (mCurTag)
        {
            case KGameDefine.CurrencyType.GOLD:
                listKStoreItemData = mListKStoreItemData_Gold;
                break;
            case KGameDefine.CurrencyType.MONEY:
                listKStoreItemData = mListKStoreItemData_Money;
                break;
        }

        int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
        Debug.Log("user vip lv:" + userVipLv);
        if (listKStoreItemData[index].mVipLevelLimit > userVipLv)  //如果vip等级不够
        {
            mCurrentItem.InitGrid(KGameDefine.InventoryType.NONE, 0, null);
            mLabel_ItemDesc.text = KMulLanguage.sGetText("M_ITEM_STORE_VIP_LIMIT", (string)("" + listKStoreItemData[index].mVipLevelLimit));
            mLabel_ItemName.text = string.Empty;
            mLabel_Price.text = "???";
        }
        else
        {
            // Type and id come from the clicked cell. For unlocked entries InitPanel bound the
            // cell with the entry's own type and id.
            int type = (int)kInventoryGrid.type;
            int itemID = kInventoryGrid.id;

            mLabel_ItemDesc.text = CharInventoryData.sGetInventoryItemDesc(kInventoryGrid.type, kInventoryGrid.id);
            mLabel_ItemName.text = CharInventoryData.sGetInventoryItemName(kInventoryGrid.type, kInventoryGrid.id);
            //当前物品
            mCurrentItem.InitGrid(kInventoryGrid.type, kInventoryGrid.id, null);

            string sCurrencyTypeName = KGameDefine.GOLD_NAME;
            if (listKStoreItemData[index].mCurrencyType == KGameDefine.CurrencyType.MONEY)
            {
                sCurrencyTypeName = KGameDefine.MONEY_NAME;
            }

            //计算数量
            int aItemNumber = 1;
            // TryParse writes 0 on failure, so non-numeric text falls into the reset below.
            // Example: "abc" becomes 0 and is reset to 1; "150" is out of range and is reset to 1;
            // "3" with a price of 200 shows 600.
            Int32.TryParse(mInput_BuyNumber.text, out aItemNumber);
            if (aItemNumber <= 0 || aItemNumber > 99)
            {
                mInput_BuyNumber.text = "1";
                aItemNumber = 1;
            }

            mLabel_Price.text = (listKStoreItemData[index].mPrice * aItemNumber) + "";

            Debug.Log("type:" + type + ", itemID:" + itemID);
        }


        kInventoryGrid.SetSelected(true);

        mSelectedStoreItem = listKStoreItemData[index];

        UpdateBuyButton(listKStoreItemData[index]);

        
    }
    #endregion

    #region Net

    // 获得金币物品列表
    private string GNID_GET_ITEM_STORE_DATA()
    {
        // The request body is {"store_tag": 0} for gold and 1 otherwise. mCurTag is read when this
        // runs, so the tab handlers set it before calling Connect.
        JSONClass jsonUpload = new JSONClass();
        if (mCurTag == KGameDefine.CurrencyType.GOLD)
        {
            jsonUpload["store_tag"].AsInt = 0;
        }
        else
        {
            jsonUpload["store_tag"].AsInt = 1;
        }
        return jsonUpload.ToJsonString();
    }

    private void NCDCallback_GET_ITEM_STORE_DATA(JsonData jsonData)
    {
        // The panel first becomes visible here, once store data has arrived.
        gameObject.SetActive(true);

        // Localizes five labels found by fixed child paths. Each label is paired by position with
        // the key at the same index in the next array, so the two arrays must stay in the same
        // order.
        Transform anchor = this.transform.FindChild("Anchor").FindChild("offset");
        UILabel[] allLabel = new UILabel[]{
            anchor.FindChild("Title").GetComponentInChildren<UILabel>(),
            anchor.FindChild("CenterObjs").FindChild("Button_Tag_Gold").GetComponentInChildren<UILabel>(),
            anchor.FindChild("CenterObjs").FindChild("Button_Tag_Money").GetComponentInChildren<UILabel>(),
            anchor.FindChild("CenterObjs").FindChild("BuyComps").FindChild("Button_Buy").GetComponentInChildren<UILabel>(),
            anchor.FindChild("CenterObjs").FindChild("BuyComps").FindChild("NumberComps").FindChild("Label_NumberHint").GetComponent<UILabel>()
        };
        string[] allLabelKeys = new string[]{
            "S_ITEM_STORE_TITLE",
            "S_ITEM_SOTRE_TAG_GOLD",
            "S_ITEM_STORE_TAG_MONEY",
            "S_BUY",
            "S_ITEM_STORE_NUM",
        };
        KMulLanguage.sSetLabelText(allLabel, allLabelKeys);



        List<KStoreItemData> listKStoreItemData = new List<KStoreItemData>();

        bool firstReceive = mListKStoreItemData_Gold == null && mListKStoreItemData_Money == null;

        // Each element must carry inv_type, inv_id, currency_type, price and vip_level_limit as
        // integers. The enum fields are cast directly from those numbers.
        JsonData jdStoreItemDatas = jsonData["store_data"];
        for (int i = 0; i < jdStoreItemDatas.Count; i++)
        {
            KStoreItemData kStoreItemData = new KStoreItemData();
            kStoreItemData.mType = (KGameDefine.InventoryType)(jdStoreItemDatas[i]["inv_type"].toInt());
            kStoreItemData.mID = jdStoreItemDatas[i]["inv_id"].toInt();
            kStoreItemData.mCurrencyType = (KGameDefine.CurrencyType)(jdStoreItemDatas[i]["currency_type"].toInt());
            kStoreItemData.mPrice = jdStoreItemDatas[i]["price"].toInt();
            kStoreItemData.mVipLevelLimit = jdStoreItemDatas[i]["vip_level_limit"].toInt();
            listKStoreItemData.Add(kStoreItemData);
        }

        // The parsed list is stored for the tab that is current when the reply is handled.
        switch (mCurTag)
        {
            case KGameDefine.CurrencyType.GOLD:
                mListKStoreItemData_Gold = listKStoreItemData;
                break;
            case KGameDefine.CurrencyType.MONEY:
                mListKStoreItemData_Money = listKStoreItemData;
                break;
        }

        InitPanel();

        // Refreshes the UI panel that holds the labels after the grid and the texts have changed.
        mLabel_Gold.panel.Refresh();
    }

    private void BtnCallback_Buy(GameObject obj)
    {
        //购买数量
        int aItemNumber = 1;
        // The quantity is checked twice. Non-numeric text, or a value below 0 or above 99, resets
        // the field to "1", shows the illegal-number message and stops.
        if (!Int32.TryParse(mInput_BuyNumber.text, out aItemNumber))
        {
            mInput_BuyNumber.text = "1";
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_ITEM_ILLEGAL_NUM"));
            return;
        }


        aItemNumber = int.Parse(mInput_BuyNumber.text);
        if (aItemNumber < 0 || aItemNumber > 99)
        {
            mInput_BuyNumber.text = "1";
            mConnectPanel.messageDialog.Show(KMulLanguage.sGetText("S_ITEM_ILLEGAL_NUM"));
            return;
        }

        // The balance is checked only when the VIP level is high enough. Example: a unit price of
        // 250 times 4 is 1000, which against 800 gold shows the lack-of-gold dialog and stops.
        if (mSelectedStoreItem != null)
        {
            int costNum = 0;
            if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
            {
                costNum = ValvaVio_Caches.sCharData.mGold;
            }
            else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
            {
                costNum = ValvaVio_Caches.sCharData.mMoney;
            }

            int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
            if (userVipLv >= mSelectedStoreItem.mVipLevelLimit)
            {
                int consumeNum = mSelectedStoreItem.mPrice * aItemNumber;
                if (consumeNum > costNum)
                {
                    //做货币不足提示
                    if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
                    {
                        mConnectPanel.messageDialog.ShowLackGold();
                    }
                    else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
                    {
                        mConnectPanel.messageDialog.ShowLackMoney();
                    }

                    return;
                }
            }
        }

        if (mSelectedStoreItem == null)
        {
            return;
        }

        // Gold purchases go through the pay-confirm panel, which gets Buy as its continuation.
        // Money purchases call Buy directly.
        if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
        {
            mConnectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.ITEM_STORE_PAY_CONFIRM, "确定购买吗?", Buy);
        }
        else
        {
            Buy();
        }
       
         
    }

    private void Buy()
    {
        // FailedCallback is passed so that a failed request also closes the confirm panel.
        mConnectPanel.Connect(NetAction.ITEM_STORE_BUY, GNID_ITEM_STORE_BUY, NCDCallback_ITEM_STORE_BUY, FailedCallback);
    }

    private void FailedCallback()
    {
        mConnectPanel.GetPayConfirmPanel().Close();
    }

    private string GNID_ITEM_STORE_BUY()
    {
        // Sends the tab, the selected entry's id and type, and the quantity. int.Parse relies on
        // the field having passed the checks in BtnCallback_Buy.
        JSONClass jsonUpload = new JSONClass();
        if (mCurTag == KGameDefine.CurrencyType.GOLD)
        {
            jsonUpload["store_tag"].AsInt = 0;
        }
        else
        {
            jsonUpload["store_tag"].AsInt = 1;
        }
        jsonUpload["inv_id"].AsInt = mSelectedStoreItem.mID;//inv to store id
        jsonUpload["inv_type"].AsInt = (int)(mSelectedStoreItem.mType);//inv to store type
        jsonUpload["num"].AsInt = int.Parse(mInput_BuyNumber.text);

        return jsonUpload.ToJsonString();
    }
    void NCDCallback_ITEM_STORE_BUY(JsonData jsonData)
    {
        // On success the confirm panel is closed and the character cache is reloaded from the
        // reply, so the labels show the balances after the purchase. Setting the reload flag on
        // the inventory cache marks it to be reloaded.
        mConnectPanel.GetPayConfirmPanel().Close();
        ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

        mLabel_Gold.text = KGameDefine.LABEL_COLOR_GOLD + ValvaVio_Caches.sCharData.mGold;
        mLabel_Money.text = KGameDefine.LABEL_COLOR_MONEY+ ValvaVio_Caches.sCharData.mMoney;


        string[] paramters = new string[1] { KGameDefine.INVENTORY_NAME };
        mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ITEM_PUT_INTO_INV", (string[])(paramters))); //物品已经放入背包
        Summer_Cache.inventoryData.mReloadFlag = true;


        //Umeng stat buy item, if item in shop
        if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
        {
            int aItemNumber = int.Parse(mInput_BuyNumber.text);
            int totalPayCurrency = (mSelectedStoreItem.mPrice * aItemNumber);
            if (totalPayCurrency > 0)
            {
                
                Umeng.GA.Buy(KGameDefine.UM_BUY_SHOP_BUY, aItemNumber, totalPayCurrency);

                if (mSelectedStoreItem.mType == KGameDefine.InventoryType.ITEM &&
                    mSelectedStoreItem.mID == 18)
                {
                    Umeng.GA.Buy(KGameDefine.UM_BUY_LUNA_KEY, aItemNumber, totalPayCurrency);
                }
                else if (mSelectedStoreItem.mType == KGameDefine.InventoryType.CHEST &&
                         mSelectedStoreItem.mID == 40)
                {
                    Umeng.GA.Buy(KGameDefine.UM_BUY_LUNA_CHEST, aItemNumber, totalPayCurrency);
                }
            }
        }
    }
    #endregion

    #region Button Proc

    private void BtnCallback_Tag_Money(GameObject obj)
    {
        // Does nothing if this tab is already active. Otherwise the tag is set before Connect
        // because the request body reads it.
        if (mCurTag == KGameDefine.CurrencyType.MONEY)
        {
            return;
        }

        mCurTag = KGameDefine.CurrencyType.MONEY;

        if (mListKStoreItemData_Money == null)
        {
            mConnectPanel.Connect(NetAction.GET_ITEM_STORE_DATA,
            GNID_GET_ITEM_STORE_DATA, NCDCallback_GET_ITEM_STORE_DATA);
        }
        else
        {
            InitPanel();
        }
    }

    private void BtnCallback_Gold(GameObject obj)
    {
        // Mirrors the money tab handler for gold: fetch if the cache is null, otherwise rebuild
        // from the cache.
        if (mCurTag == KGameDefine.CurrencyType.GOLD)
        {
            return;
        }

        mCurTag = KGameDefine.CurrencyType.GOLD;

        if (mListKStoreItemData_Gold == null)
        {
            mConnectPanel.Connect(NetAction.GET_ITEM_STORE_DATA,
            GNID_GET_ITEM_STORE_DATA, NCDCallback_GET_ITEM_STORE_DATA);
        }
        else
        {
            InitPanel();
        }
    }

    private void BtnCallback_NumberIncrease(GameObject go)
    {
        int intInput = 1;
        // Non-numeric text resets the field to "1" and stops. Otherwise the value goes up by one,
        // capped at 99, so "99" stays 99. The shown total is recomputed only for an item the
        // player's VIP level allows.
        if (!Int32.TryParse(mInput_BuyNumber.text, out intInput))
        {
            mInput_BuyNumber.text = "1";
            return;
        }

        intInput = int.Parse(mInput_BuyNumber.text);
        intInput++;
        if (intInput > 99)
        {
            intInput = 99;
        }

        mInput_BuyNumber.text = ("" + intInput);


        if (mSelectedStoreItem != null)
        {
            int costNum = 0;
            if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
            {
                costNum = ValvaVio_Caches.sCharData.mGold;
            }
            else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
            {
                costNum = ValvaVio_Caches.sCharData.mMoney;
            }

            int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
            if (userVipLv >= mSelectedStoreItem.mVipLevelLimit)
            {
                int consumeNum = mSelectedStoreItem.mPrice * intInput;
                if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
                {
                    mLabel_Price.text = "" + consumeNum;
                }
                else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
                {
                    mLabel_Price.text = "" + consumeNum;
                }
            }
        }
    }

    private void BtnCallback_NumberDecrease(GameObject go)
    {
        int intInput = 1;
        // Non-numeric text resets the field to "1" and stops. Otherwise the value goes down by one
        // with a floor of 1, so "1" stays 1, and the total is updated for an allowed item as in
        // the increase handler.
        if (!Int32.TryParse(mInput_BuyNumber.text, out intInput))
        {
            mInput_BuyNumber.text = "1";
            return;
        }

        intInput = int.Parse(mInput_BuyNumber.text);
        intInput--;
        if (intInput <= 0)
        {
            intInput = 1;
        }
        mInput_BuyNumber.text = ("" + intInput);


        if (mSelectedStoreItem != null)
        {
            int costNum = 0;
            if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
            {
                costNum = ValvaVio_Caches.sCharData.mGold;
            }
            else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
            {
                costNum = ValvaVio_Caches.sCharData.mMoney;
            }

            int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
            if (userVipLv >= mSelectedStoreItem.mVipLevelLimit)
            {
                int consumeNum = mSelectedStoreItem.mPrice * intInput;
                if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
                {
                    mLabel_Price.text = "" +consumeNum;
                }
                else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
                {
                    mLabel_Price.text = "" + consumeNum;
                }
            }
        }
    }
    //Change Input content
    public void OnSubmit(string obj)
    {
        // Public handler for submitted input text. An unparsable value becomes 0, so it and
        // anything outside 1 to 99 resets the field to "1". For an item the VIP level allows, the
        // price label shows unit price times quantity.
        int itemNumber = 0;
        bool tryResult = Int32.TryParse(obj, out itemNumber);
        if (itemNumber <= 0 || itemNumber > 99)
        {
            mInput_BuyNumber.text = "1";
            itemNumber = 1;
        }

        if (mSelectedStoreItem != null)
        {
            int costNum = 0;
            if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
            {
                costNum = ValvaVio_Caches.sCharData.mGold;
            }
            else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
            {
                costNum = ValvaVio_Caches.sCharData.mMoney;
            }

            int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
            if (userVipLv >= mSelectedStoreItem.mVipLevelLimit)
            {
                int consumeNum = mSelectedStoreItem.mPrice * itemNumber;
                if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
                {
                    mLabel_Price.text = "" +consumeNum;
                }
                else if (mSelectedStoreItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
                {
                    mLabel_Price.text ="" + consumeNum;
                }
            }
        }
    }

    private void BtnCallback_Close(GameObject obj)
    {
        // The close callback runs before the cleanup. The cells themselves are not destroyed here;
        // the next InitPanel removes them from mGrid's children.
        if (mCloseCallback != null)
        {
            mCloseCallback.Invoke();
        }


        if (mListKStoreItemData_Gold != null)
        {
            mListKStoreItemData_Gold.Clear();
        }

        if (mListKStoreItemData_Money != null)
        {
            mListKStoreItemData_Money.Clear();
        }

        // Nulling both caches makes the tab handlers fetch again after the next open.
        mListKStoreItemData_Gold = null;
        mListKStoreItemData_Money = null;

        if (mListInventoryGrids != null)
        {
            mListInventoryGrids.Clear();
        }
        mListInventoryGrids = null;

        mSelectedStoreItem = null;

        gameObject.SetActive(false);
    }
    #endregion

    #region Logic

    //更新购买按钮(VIP等级 和 金币都要判断)
    public void UpdateBuyButton(KStoreItemData storeItem)
    {
        // Enables Buy whenever the VIP level is high enough, whatever the balance; the balance is
        // checked only in BtnCallback_Buy. Buy is disabled for locked entries.
        int costNum = 0;
        if (storeItem.mCurrencyType == KGameDefine.CurrencyType.GOLD)
        {
            costNum = ValvaVio_Caches.sCharData.mGold;
        }
        else if (storeItem.mCurrencyType == KGameDefine.CurrencyType.MONEY)
        {
            costNum = ValvaVio_Caches.sCharData.mMoney;
        }

        int userVipLv = ValvaVio_Caches.sKCharInfo.mVipLevel;
        if (userVipLv >= storeItem.mVipLevelLimit)
        {
            if (storeItem.mPrice > costNum)
            {
                mButton_Buy.KSetIsEnable(true); //允许买 但在购买时提示货币不足
            }
            else
            {
                mButton_Buy.KSetIsEnable(true);
            }
        }
        else
        {
            mButton_Buy.KSetIsEnable(false);
        }

        //不允许 输入 物品数量
        if (storeItem.mType == KGameDefine.InventoryType.GEM)
        {
            // GEM entries hide the quantity controls. The field's text is not reset here, so a
            // purchase still sends whatever number it holds.
            mNumberSelectComps.gameObject.SetActive(false);
        }
        else
        {
            mNumberSelectComps.gameObject.SetActive(true);
        }
    }
    #endregion
}
