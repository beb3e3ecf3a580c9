/*
 * Runs the black market shop panel. Opening it checks the character level and asks the server for
 * market data; the reply localizes labels, caches the grid array and stores the stock in
 * mEquipDataStr and mItemDataStr. Those two comma-separated strings are the shared state that
 * every grid, selection and price method splits again on each call. Equipment entries are bare
 * IDs, item entries are "type:id" pairs, and -1 marks an empty slot. The tag buttons switch
 * between the two lists, GridClick sets _mSelectID, and UpdateItemSimpleInfo redraws the info pane
 * from it. Buy and restock replies pass through InitByJsonData before the grids redraw, and Update
 * asks for fresh data once the refresh timestamp passes.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Text;
using SimpleJSON;

public class KBlackMarketPanel : MonoBehaviour,KSubPanelBase
{
    /// <summary>
    /// The integer value of each tag doubles as the buy_type sent to the server, with Equip as 0
    /// and Item as 1.
    /// </summary>
    public enum MarketTag
    {
        Equip,Item
    }

    
    public UILabel hintLabel;

    public KConnectPanel mConnectPanel;
    public KCharInfoPanelManager _mCharInfoPanelManager;

    public UIButton mButton_Close;
    public UIButton mButton_Restock;
    public UIButton mButton_Buy;

    public UILabel _mLabel_EquipInfo;
    public UILabel _mLabel_Price;
    public UILabel _mLabel_RestockHint;
    public UILabel _mMoneyLabel;
    public UILabel _mGoldLabel;

    public GameObject mButton_Tag_Equip;
    public GameObject mButton_Tag_Item;

    public GameObject mFrameHint_Name;

    public UILabel mLabel_EquipName;
    
    /// <summary>
    /// Set from the buy reply's slot_id after an equipment purchase.
    /// </summary>
    [HideInInspector]
    public int mBuyNewEquipSlotID = 0;
    public InventoryGrid _mEquipInfoGrid;
    
    public GameObject mEquipGridObj;

    public KEquipDescPopMenu mEquipDescPopmenu;
    
    /// <summary>
    /// Filled on the first data reply from mEquipGridObj's children and shared by both tags, so
    /// grid i shows entry i of whichever list is active.
    /// </summary>
    private InventoryGrid[] _mEquipGridArr;//inventory部分

    /// <summary>
    /// Index into the grid array and into the active tag's list; -1 means nothing is selected,
    /// which disables Buy and blanks the info pane.
    /// </summary>
    private int _mSelectID = -1;
    CommCallback mCloseCallback = null;
    private int mEquipResetCnt = 0;
    private int mItemResetCnt = 0;
    /// <summary>
    /// Read as a timestamp: Update subtracts the current timestamp from it to get the seconds left,
    /// and takes the refresh hour from it. A reply without remainTS keeps the old value, which
    /// starts at 0, so Update would request data again right away.
    /// </summary>
    private int mUpdateRemainTS = 0;

    private MarketTag mNowTag;

    /// <summary>
    /// Gold price of the selected item as last drawn by UpdateItemSimpleInfo; only the gold-priced
    /// item branch sets it, so NCDCallback_Buy reports only gold purchases.
    /// </summary>
    private int _cost_gold = 0;

    /// <summary>
    /// Until server data arrives, "-1" parses as a single empty slot, so every grid is drawn blank.
    /// </summary>
    private string mEquipDataStr = "-1";
    private string mItemDataStr = "-1";

    /// <summary>
    /// Remembers which tag a purchase was sent from, so NCDCallback_Buy can choose between the
    /// equipment popup and the item message.
    /// </summary>
    private int mBuyType = 0;
    /// <summary>
    /// Percentage applied by GetItemCost to discounted items; it is 90 until
    /// NCDCallback_BlackMarket reads item_store_off.
    /// </summary>
    private int itemstore_item_sell_off = 90;
    #region 打开
    public void OpenPanel(CommCallback closeCallback)
    {

        //check level
        int nowNeedLevel = KGameData.sJsObjData_GameStaticValues["BLACKMARKET_LEVEL"].toInt();
        // The requirement is lowered by one while the comparison stays strict: a static value of
        // 10 becomes 9, so level 9 and above pass, and the message shows 10 again.
        nowNeedLevel--;
        if(ValvaVio_Caches.sCharData.mLevel < nowNeedLevel)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE",new string[]{""+(nowNeedLevel+1)}));
            return;
        }

        // The panel only becomes visible in the reply callback; if the level check fails, neither
        // the request nor the new close callback is stored.
        mConnectPanel.Connect(NetAction.GET_BLACK_MARKET_DATA, null, NCDCallback_BlackMarket);

        mCloseCallback = closeCallback;
    }

    /// <summary>
    /// Each field is overwritten only when its key is present, so partial replies from restock and
    /// buy leave the other fields unchanged. The same reply then goes to the character data, and
    /// the money and gold labels are refreshed from it.
    /// </summary>
    private void InitByJsonData(JsonData data)
    {
        string pKey = "equip_data";    
        if (data.Contains(pKey)){ 
            mEquipDataStr = data[pKey].toString();
        }

        pKey = "item_data";    
        if (data.Contains(pKey)){ 
            mItemDataStr = data[pKey].toString();
        }
  
        pKey = "equip_reset_cnt";
        if (data.Contains(pKey)){
            mEquipResetCnt = data[pKey].toInt();
        }
       
        pKey = "item_reset_cnt";
        if (data.Contains(pKey)){
            mItemResetCnt = data[pKey].toInt();
        }
        
        pKey = "remainTS";
        if (data.Contains(pKey))
        {
            mUpdateRemainTS = data[pKey].toInt();
        }

        ValvaVio_Caches.sCharData.InitByJsonData(data);
        UpdateGold_MoneyLabel();

    }
    /// <summary>
    /// Full reinitialization on a data reply, reached both from OpenPanel and from Update's timed
    /// refresh, so it also resets the tab and selection.
    /// </summary>
    void NCDCallback_BlackMarket(LitJson.JsonData data)
    {
        gameObject.SetActive(true);
        mEquipDescPopmenu.Close();

        //language
        Transform pLayer_0 = transform.FindChild("Anchor").FindChild("Layer_0");
        // Paired by position with pConstStrArr: label i receives the text for key i.
        UILabel[] pLabelArr = new UILabel[] { 
            pLayer_0.FindChild("Title").GetComponentInChildren<UILabel>(), 
            pLayer_0.FindChild("CenterObjs").FindChild("Tags").FindChild("Button_Tag_Equip").GetComponentInChildren<UILabel>(),
            pLayer_0.FindChild("CenterObjs").FindChild("BuyComps").FindChild("Button_Buy").GetComponentInChildren<UILabel>(),
            pLayer_0.FindChild("CenterObjs").FindChild("EquipComps").FindChild("RestockComps").FindChild("Button_Restock").GetComponentInChildren<UILabel>(),
            pLayer_0.FindChild("TalkComps").FindChild("Label").GetComponent<UILabel>()
        };

        string[] pConstStrArr = new string[] { 
            "S_BLACK_MARKET_TITLE",
            "S_K_EQUIP",
            "S_BUY",
            "S_REFRESH", 
            "S_BLACK_MARKET_HINT"
        };
        KMulLanguage.sSetLabelText(pLabelArr, pConstStrArr);

        //init
        if (_mEquipGridArr == null)
        {
            _mEquipGridArr = mEquipGridObj.GetComponentsInChildren<InventoryGrid>();
        }

        // Cleared before the new lists are parsed, so no index from the previous stock remains
        // selected.
        _mSelectID = -1;

        InitByJsonData(data);

        // Setting the tag to Item first gets past BtnCallback_EquipTag's early return, forcing the
        // Equip tab to redraw and select its first filled slot.
        mNowTag = MarketTag.Item;
        BtnCallback_EquipTag(null);

        UpdateItemSimpleInfo();

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickBlackMarket);

        string[] extra_s_parm = null;
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_BlackMarketBuyWeapon, extra_s_parm,mButton_Buy.gameObject,false);

        // Only item prices use this discount, and the Equip tab drawn above does not, so reading
        // it last changes nothing already on screen.
        itemstore_item_sell_off = data["item_store_off"].toInt();
    }
    #endregion

    #region 关闭
    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }
    #endregion
    #region 初始化
    /// <summary>
    /// Wires the five buttons once, so later opens reuse the same handlers.
    /// </summary>
    void Awake()
    {
        //BUTTON CALLBCK init
        UIEventListener.Get(mButton_Buy.gameObject).onClick = BtnCallback_Buy;
        UIEventListener.Get(mButton_Restock.gameObject).onClick = BtnCallback_Restock;
        UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;
        UIEventListener.Get(mButton_Tag_Equip).onClick = BtnCallback_EquipTag;
        UIEventListener.Get(mButton_Tag_Item).onClick = BtnCallback_ItemTag;

    }
    #endregion
    #region Update
    public void  UpdateGold_MoneyLabel()
    {
        // Each label is a colour prefix followed by the current value from the shared character
        // data.
        _mMoneyLabel.text =  "" + KGameDefine.LABEL_COLOR_MONEY + ValvaVio_Caches.sCharData.mMoney;
        _mGoldLabel.text = "" + KGameDefine.LABEL_COLOR_GOLD + ValvaVio_Caches.sCharData.mGold;
    }
    /// <summary>
    /// Records the tag and redraws every grid from the cached strings. The redraw clears all
    /// highlights, so callers set _mSelectID and the highlight afterwards.
    /// </summary>
    private void InitPanel(MarketTag tag)
    {
        mNowTag = tag;

        Debug.Log("Update TAG:" + tag);

        if (tag == MarketTag.Equip)
        {
            UpdateEquipGrids();
        }
        else
        { 
            UpdateItemGrids();
        }

        _mMoneyLabel.panel.Refresh();
    }

    /// <summary>
    /// Grid i shows equipment ID i of the comma list; grids past the end of the list or holding -1
    /// are blank. For example, "12,-1" with three grids gives equip 12, then two empty grids.
    /// </summary>
    private void UpdateEquipGrids()
    {
        for(int i = 0;i < _mEquipGridArr.Length;i++)
        {
            InventoryGrid pInvGrid = _mEquipGridArr[i];
            pInvGrid.SetSelected(false);
            int eqID = -1;
            string[] pEquipIDArr = mEquipDataStr.Split(new char[]{','});
            if(i < pEquipIDArr.Length)
            {
                eqID = int.Parse(pEquipIDArr[i]);
                if(eqID == -1)
                {
                    pInvGrid.InitGrid(KGameDefine.InventoryType.NONE,0,GridClick);
                }
                else
                {
                    pInvGrid.InitGrid(KGameDefine.InventoryType.EQUIP,eqID,GridClick);
                }
            }
            else
            {
                pInvGrid.InitGrid(KGameDefine.InventoryType.NONE,0,GridClick);
            }
        
        }
    }

    /// <summary>
    /// Returns -1 both for an index past the list and for a -1 entry, so callers treat both as an
    /// empty slot.
    /// </summary>
    private int GetEquipID_From_Index(int index)
    {
        int eqID = -1;
        string[] pEquipIDArr = mEquipDataStr.Split(new char[]{','});
        if(index < pEquipIDArr.Length)
        {
            eqID = int.Parse(pEquipIDArr[index]);      
        }

        return eqID;
    }
    /// <summary>
    /// Parses entry index of the item list as "type:id": "3:57" gives the InventoryType cast from 3
    /// and ID 57. An index past the list yields mID -1 and leaves mInvType unset.
    /// </summary>
    private KGameDefine.KInvItemSimpleObject GetItemID_From_Index(int index)
    {
        KGameDefine.KInvItemSimpleObject obj = new KGameDefine.KInvItemSimpleObject();
        string[] pItemIDArr = mItemDataStr.Split(new char[] { ',' });

        List<string> pItemStrIDArr = new List<string>();
        for (int k = 0; k < pItemIDArr.Length; k++)
        {
            pItemStrIDArr.Add(pItemIDArr[k]);
        }

        if (index < pItemStrIDArr.Count)
        {
            string[] pItemStrParm = pItemStrIDArr[index].Split(new char[] { ':' });

            int invType = int.Parse(pItemStrParm[0]);
            int saveID = int.Parse(pItemStrParm[1]);

            KGameDefine.InventoryType type = (KGameDefine.InventoryType)invType;

            obj.mInvType = type;
            obj.mID = saveID;
             
        }else {
            obj.mID = -1;
        }

        return obj;
    }


    /// <summary>
    /// Same layout as the equipment grids, but each entry carries its own inventory type, and an ID
    /// of -1 blanks the grid whatever its type.
    /// </summary>
    private void UpdateItemGrids()
    {
        for (int i = 0; i < _mEquipGridArr.Length; i++)
        {
            InventoryGrid pInvGrid = _mEquipGridArr[i];
            pInvGrid.SetSelected(false);
            int itemID = -1;
            string[] pItemIDArr = mItemDataStr.Split(new char[] { ',' });

            List<string> pItemStrIDArr = new List<string>();
            for (int k = 0; k < pItemIDArr.Length; k++)
            {
                pItemStrIDArr.Add(pItemIDArr[k]);
            }

            if (i < pItemStrIDArr.Count)
            {
                string[] pItemStrParm = pItemStrIDArr[i].Split(new char[] { ':' });

                int invType = int.Parse(pItemStrParm[0]);
                itemID = int.Parse(pItemStrParm[1]);

                KGameDefine.InventoryType type = (KGameDefine.InventoryType)invType;
                if (itemID == -1)
                {
                    pInvGrid.InitGrid(KGameDefine.InventoryType.NONE, 0, GridClick);
                }
                else
                {
                    pInvGrid.InitGrid(type, itemID, GridClick);
                }
            }
            else
            {
                pInvGrid.InitGrid(KGameDefine.InventoryType.NONE, 0, GridClick);
            }
        }
    }

    /// <summary>
    /// Finds the clicked grid's index by reference comparison and clears every other highlight. It
    /// selects the clicked grid only when the active tag's entry there is not -1, so clicking an
    /// empty slot leaves nothing selected.
    /// </summary>
    private void GridClick(GameObject obj)
    {
        _mSelectID = -1;
        InventoryGrid pInvGrid = obj.GetComponent<InventoryGrid>();
        int index = 0;
        foreach (InventoryGrid invGrid in _mEquipGridArr)
        {
            if (pInvGrid == invGrid)
            {
                int aim_id = -1;
                if(mNowTag == MarketTag.Equip)
                {
                    aim_id = GetEquipID_From_Index(index);
                   
                }else
                if (mNowTag == MarketTag.Item)
                {
                    KGameDefine.KInvItemSimpleObject obj_e = GetItemID_From_Index(index);
                    aim_id = obj_e.mID;
                }


                if (aim_id != -1)
                {
                    pInvGrid.SetSelected(true);
                    _mSelectID = index;
                }
            }
            else
            {
                invGrid.SetSelected(false);
            }

            index++;
        }

        UpdateItemSimpleInfo();
    }

    private void UpdateItemSimpleInfo()
    {
        // Zeroed on every redraw; only the gold-priced item branch below sets it again.
        _cost_gold = 0;
        if (_mSelectID == -1)
        {
           mButton_Buy.KSetIsEnable(false);
           _mEquipInfoGrid.gameObject.SetActive(false);
           mFrameHint_Name.SetActive(false);
           _mLabel_EquipInfo.text = "";
           mLabel_EquipName.text = "";
           _mLabel_Price.text = KMulLanguage.sGetText("S_PLZ_SELECT_ITEM");
        }
        else
        {
            mButton_Buy.KSetIsEnable(true);
            _mEquipInfoGrid.gameObject.SetActive(true);
            GameObject pNameFrame = mFrameHint_Name;
            if (mNowTag == MarketTag.Equip)
            {
                int eqID = GetEquipID_From_Index(_mSelectID);

                if (eqID == -1)
                {
                    _mLabel_EquipInfo.text = "";
                    mLabel_EquipName.text  = "";
                    _mLabel_Price.text = KMulLanguage.sGetText("S_PLZ_SELECT_ITEM");
                    pNameFrame.SetActive(false);
                }
                else
                {
                    pNameFrame.SetActive(true);
                    _mLabel_EquipInfo.text = CharInventoryData.sGetEquipBaseInfo(eqID);
                    mLabel_EquipName.text = CharInventoryData.sGetInventoryItemName(KGameDefine.InventoryType.EQUIP,eqID);
                    // Equipment is always priced from buy_price in money, with no discount
                    // applied.
                    int cost = KGameData.sJSData_EquipInfo[eqID]["buy_price"].toInt();
                    string priceStr = KMulLanguage.sGetText("M_BLACK_MARKET_PRIZE_HINT",new string[]{""+cost,KGameDefine.MONEY_NAME});
        
                    _mLabel_Price.text = priceStr;
                    if (cost > ValvaVio_Caches.sCharData.mMoney)
                    {
                        mButton_Buy.KSetIsEnable(true);
                    }
                    else
                    {
                        mButton_Buy.KSetIsEnable(true);
                    }
                    _mEquipInfoGrid.InitGrid(KGameDefine.InventoryType.EQUIP, eqID, null);
                }
            }
            else
            if (mNowTag == MarketTag.Item)
            {
                KGameDefine.KInvItemSimpleObject eqID = GetItemID_From_Index(_mSelectID);

                if (eqID.mID == -1)
                {
                    _mLabel_EquipInfo.text = "";
                    mLabel_EquipName.text = "";
                    _mLabel_Price.text = KMulLanguage.sGetText("S_PLZ_SELECT_ITEM");
                    pNameFrame.SetActive(false);
                }
                else
                {
                    pNameFrame.SetActive(true);

                    // Paired by position with pDataArr, mapping CHEST, ITEM and GEM to their data
                    // tables; any other type keeps arrIndex 0 and reads the chest table.
                    KGameDefine.InventoryType[] pTypeArr = {KGameDefine.InventoryType.CHEST,KGameDefine.InventoryType.ITEM,KGameDefine.InventoryType.GEM};

                    JsonData[] pDataArr = { KGameData.sJsData_ChestData, KGameData.sJSData_ItemData,KGameData.sJSData_GemData };


                    _mEquipInfoGrid.InitGrid(eqID.mInvType, eqID.mID, null);

                    int arrIndex = 0;
                    for (int i = 0; i < pTypeArr.Length;i++)
                    {
                        if(pTypeArr[i] == eqID.mInvType)
                        {
                            arrIndex = i;
                            break;
                        }
                    }

                    JsonData oneDataa = pDataArr[arrIndex][eqID.mID];

                    int addition_ty = 0;
                    // A market_flag of 1 prices the item in money from money_price; any other
                    // value prices it in gold from gold_price.
                    if (oneDataa["market_flag"].toInt() == 1)
                    {
                        addition_ty = 1;
                    }

                    _mLabel_EquipInfo.text = CharInventoryData.sGetInventoryItemDesc(eqID.mInvType, eqID.mID);
                    mLabel_EquipName.text = CharInventoryData.sGetInventoryItemName(eqID.mInvType, eqID.mID);

                    if (addition_ty == 0)
                    {

                        int cost = GetItemCost(oneDataa, "gold_price");
                        string off_hint = "";
                        if (oneDataa["vip_level_limit"].toInt()  >= 0)
                        {
                            // The hint divides the percentage by ten with integer division, so 90
                            // shows 9 and 85 shows 8.
                            off_hint = "[ffa5a5](" + itemstore_item_sell_off / 10 + "折)[-]";
                        }

                        // The label shows the cost after GetItemCost's discount, and that same
                        // value is kept in _cost_gold.
                        _mLabel_Price.text = "售价:" + "[ffd700]" + cost + KGameDefine.GOLD_NAME + "[-]" + off_hint;

                        _cost_gold = cost;

                        if (cost > ValvaVio_Caches.sCharData.mGold)
                        {
                            mButton_Buy.KSetIsEnable(true);
                        }
                        else
                        {
                            mButton_Buy.KSetIsEnable(true);
                        }
                    }
                    else
                    {
                        int cost = GetItemCost(oneDataa, "money_price");
                        string off_hint = "";
                        if (oneDataa["vip_level_limit"].toInt() >= 0)
                        {
                            off_hint = "[ffa5a5](" + itemstore_item_sell_off / 10 + "折)[-]";
                        }

                        _mLabel_Price.text = "售价:" + KGameDefine.LABEL_COLOR_MONEY + cost + KGameDefine.MONEY_NAME + "[-]"+off_hint;

                        if (cost > ValvaVio_Caches.sCharData.mMoney)
                        {
                            mButton_Buy.KSetIsEnable(true);
                        }
                        else
                        {
                            mButton_Buy.KSetIsEnable(true);
                        }
                    }
                }
            }
            


        }

        // Refreshes the shared UI panel so the changed label texts are redrawn.
        _mLabel_EquipInfo.panel.Refresh();
    }
    #endregion

    #region 屏幕点击
    /// <summary>
    /// Runs the caller's close callback before hiding, then closes the newbie-teach steps tied to
    /// closing and to the finished weapon purchase.
    /// </summary>
    private void BtnCallback_Close(GameObject obj)
    {
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
        mEquipDescPopmenu.Close();
        this.gameObject.SetActive(false);

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_BlackMarketClose);
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_BlackMarketBuyWeaponOK);


        // When the close-teach step is still due, the cached step value is overwritten directly.
        if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_BlackMarketClose))
        {
            //guide hack
          
            ValvaVio_Caches.sKCharInfo.mStep = 61;
        }
    }

    /// <summary>
    /// Returns early when Equip is already showing, so a forced redraw needs mNowTag changed first.
    /// </summary>
    private void BtnCallback_EquipTag(GameObject obj)
    {
        if (mNowTag == MarketTag.Equip)
        {
            return;
        }

        hintLabel.text = "购买将获得[ffff00]随机品质[-]装备!";

        mButton_Tag_Item.GetComponent<KTagButton>().SetSelect(false,"kbutton_blue");
        mButton_Tag_Equip.GetComponent<KTagButton>().SetSelect(true);
        InitPanel(MarketTag.Equip);

        // Selects the first non-empty slot, so "-1,-1,7" selects index 2. The highlight comes
        // after InitPanel because the redraw clears it.
        _mSelectID = -1;
        string[] pEquipIDArr = mEquipDataStr.Split(new char[]{','});
        for(int i = 0;i < pEquipIDArr.Length;i++)
        {
            int eqID = int.Parse(pEquipIDArr[i]);
            if(eqID != -1)
            {
                _mSelectID = i;
                break;
            }
        }

        if (_mSelectID != -1)
        {
            _mEquipGridArr[_mSelectID].SetSelected(true);
        }


        UpdateItemSimpleInfo();
        _mGoldLabel.panel.Refresh();
    }

    /// <summary>
    /// Mirror of the equipment tab; it returns early when Item is already showing.
    /// </summary>
    private void BtnCallback_ItemTag(GameObject obj)
    {
        if (mNowTag == MarketTag.Item)
        {
            return;
        }

        hintLabel.text = "宝物里总能找到一些您需要的!";


        mButton_Tag_Equip.GetComponent<KTagButton>().SetSelect(false);
        mButton_Tag_Item.GetComponent<KTagButton>().SetSelect(true,"kbutton_blue");
        InitPanel(MarketTag.Item);

        _mSelectID = -1;
        string[] pItemIDArr = mItemDataStr.Split(new char[] { ',' });

        List<string> pItemStrIDArr = new List<string>();
        for (int k = 0; k < pItemIDArr.Length; k++)
        {
            pItemStrIDArr.Add(pItemIDArr[k]);
        }

        for (int i = 0; i < pItemStrIDArr.Count; i++)
        {
            string[] pItemStrParm = pItemStrIDArr[i].Split(new char[] { ':' });

            // Only the ID part of each "type:id" entry decides whether the slot counts as filled.
            int itemID = int.Parse(pItemStrParm[1]);
            if (itemID != -1)
            {
                _mSelectID = i;
                break;
            }
        }

        if (_mSelectID != -1)
        {
            _mEquipGridArr[_mSelectID].SetSelected(true);
        }


        UpdateItemSimpleInfo();
        _mGoldLabel.panel.Refresh();
    }

    private void BtnCallback_Restock(GameObject obj)
    {
        if (mNowTag == MarketTag.Equip)
        {
            // Equipment restock is charged in money. incCost scales with every ten levels, and
            // each earlier reset adds another multiple: with a base of 100 at level 25, incCost is
            // 300, and after one reset the cost is 600.
            int nowCost = KGameData.sJsObjData_GameStaticValues["BLACKMARKET_FLASH_COST"].toInt();

            int nowLevel = ValvaVio_Caches.sCharData.mLevel;
            int incCost = (nowLevel / 10 + 1) * nowCost;

            int cost = incCost * (mEquipResetCnt + 1);
            string hintMsg = KMulLanguage.sGetText("M_BLACK_MARKET_REFRESH", new string[] { "" + cost, KGameDefine.MONEY_NAME });

            // Checked before asking for confirmation; a short balance shows the lack-money dialog
            // with the same price message.
            if (cost > ValvaVio_Caches.sCharData.mMoney)
            {
                mConnectPanel.messageDialog.ShowLackMoneyPlus(hintMsg);
                return;
            }

            // Confirming sends the restock request; cancelling runs the empty _Null.
            mConnectPanel.messageDialog.Show(hintMsg + "?", _Restock, _Null); 
        }else 
        if (mNowTag == MarketTag.Item)
        {
            // Item restock is charged in gold at base plus (resets + 1) times the increment: with
            // a base of 50, an increment of 10 and no resets, the cost is 60.
            int nowCost = KGameData.sJsObjData_GameStaticValues["BLACKMARKET_FLASH_COST_GOLD"].toInt();
            int incCost = KGameData.sJsObjData_GameStaticValues["BLACKMARKET_FLASH_INCRE_GOLD"].toInt();

            int cost = nowCost + (mItemResetCnt + 1) * incCost;
            string hintMsg = KMulLanguage.sGetText("M_BLACK_MARKET_REFRESH_GOLD", new string[] { "" + cost, KGameDefine.GOLD_NAME });
            if (cost > ValvaVio_Caches.sCharData.mGold)
            {
                mConnectPanel.messageDialog.ShowLackGoldPlus(hintMsg);
                return;
            }

            mConnectPanel.messageDialog.Show(hintMsg + "[-]?", _Restock, _Null); 
        }
    }

    private void _Restock()
    {
        // The request body is built by GNID_Restock when the request is made, so it uses the tag
        // that is active at that moment.
        mConnectPanel.Connect(NetAction.BLACK_MARKET_RESTOCK,GNID_Restock,NCDCallback_Restock);
    }

    private string GNID_Restock()
    {
        JSONClass json = new JSONClass();

        // 0 asks for an equipment restock and 1 for an item restock, matching the MarketTag
        // values.
        json["type"].AsInt = (mNowTag == MarketTag.Equip) ? 0 : 1;
        

        return json.ToJsonString();
    }
    private void _Null()
    {
    }

    /// <summary>
    /// The reply updates the counts and lists and the grids redraw. The pane is blanked first, and
    /// slot 0 is selected only if it is filled, unlike the tab buttons, which search for the first
    /// filled slot.
    /// </summary>
    private void NCDCallback_Restock(LitJson.JsonData data)
    {
        InitByJsonData(data);
        InitPanel(mNowTag);
        _mSelectID = -1;
        UpdateItemSimpleInfo();
        if (mNowTag == MarketTag.Equip)
        {
            if (GetEquipID_From_Index(0) != -1)
            {
                _mSelectID = 0;
                UpdateItemSimpleInfo();
                _mEquipGridArr[_mSelectID].SetSelected(true);
            }
        }
        else
        {
            KGameDefine.KInvItemSimpleObject one = GetItemID_From_Index(0);
            if (one.mID != -1)
            {
                _mSelectID = 0;
                UpdateItemSimpleInfo();
                _mEquipGridArr[_mSelectID].SetSelected(true);
            }
        }
    }

    // an item's price (gold_price or money_price), off for the store's VIP goods
    int GetItemCost(JsonData oneData, string priceKey)
    {
        int cost = oneData[priceKey].toInt();
        if (oneData["vip_level_limit"].toInt() >= 0)
        {
            // Integer percentage: a price of 55 at 90 gives 4950 / 100 = 49. A result of 0 or
            // below is raised to 1, so a discounted item never costs nothing.
            cost = (cost * itemstore_item_sell_off) / 100;
            if (cost <= 0)
            {
                cost = 1;
            }
        }
        return cost;
    }

    /// <summary>
    /// Funds are checked locally only when a filled slot is selected. With _mSelectID -1 or an
    /// empty slot the checks are skipped and the request still goes out with that grid_id.
    /// </summary>
    private void BtnCallback_Buy(GameObject obj)
    {
    
        if (_mSelectID != -1)
        {
            if (mNowTag == MarketTag.Equip)
            {
                int eqId = GetEquipID_From_Index(_mSelectID);
                if (eqId != -1)
                {
                    int cost = KGameData.sJSData_EquipInfo[eqId]["buy_price"].toInt();
                    if (cost > ValvaVio_Caches.sCharData.mMoney)
                    {
                        mConnectPanel.messageDialog.ShowLackMoney();
                        return;
                    }
                }
            }
            else
            if (mNowTag == MarketTag.Item)
            {
                KGameDefine.KInvItemSimpleObject obj_item = GetItemID_From_Index(_mSelectID);
                if (obj_item.mID != -1)
                {
                    KGameDefine.InventoryType[] pTypeArr = { KGameDefine.InventoryType.CHEST, KGameDefine.InventoryType.ITEM, KGameDefine.InventoryType.GEM };

                    JsonData[] pDataArr = { KGameData.sJsData_ChestData, KGameData.sJSData_ItemData, KGameData.sJSData_GemData };

                    // Also redraws the info grid with the item being bought.
                    _mEquipInfoGrid.InitGrid(obj_item.mInvType, obj_item.mID, null);

                    int arrIndex = 0;
                    for (int i = 0; i < pTypeArr.Length; i++)
                    {
                        if (pTypeArr[i] == obj_item.mInvType)
                        {
                            arrIndex = i;
                            break;
                        }
                    }

                    JsonData oneDataa = pDataArr[arrIndex][obj_item.mID];

                    int addition_ty = 0;
                    if (oneDataa["market_flag"].toInt() == 1)
                    {
                        addition_ty = 1;
                    }

                    if (addition_ty == 0)
                    {
                        int cost = GetItemCost(oneDataa, "gold_price");
                        if (cost > ValvaVio_Caches.sCharData.mGold)
                        {
                            mConnectPanel.messageDialog.ShowLackGold();
                            return;
                        }

                    }
                    else
                    {
                        int cost = GetItemCost(oneDataa, "money_price");
                        if (cost > ValvaVio_Caches.sCharData.mMoney)
                        {
                            mConnectPanel.messageDialog.ShowLackMoney();
                            return;
                        }
                    }
                }
            }
            
        }


        JSONClass json = new JSONClass();
        // The server identifies the purchase by grid index within the active list, not by item ID.
        json["grid_id"].AsInt = _mSelectID;
        if (mNowTag == MarketTag.Equip)
        {
            mBuyType = 0;
            json["buy_type"].AsInt = (int)MarketTag.Equip;

        }else
        {
            mBuyType = 1;
            json["buy_type"].AsInt = (int)MarketTag.Item;
        }
        mConnectPanel.ConnectWithStr(NetAction.BLACK_MARKET_BUY, json.ToString(), NCDCallback_Buy);
    }

    /// <summary>
    /// Relies on _mSelectID still holding the bought index. That grid is cleared locally, and
    /// InitPanel later redraws every grid from the lists in the reply.
    /// </summary>
    private void NCDCallback_Buy(LitJson.JsonData data)
    {
        InitByJsonData(data);

        // Flags the cached inventory to reload, since the purchase added to it on the server.
        Summer_Cache.inventoryData.mReloadFlag = true;

        _mEquipGridArr[_mSelectID].SetInventoryData(KGameDefine.InventoryType.NONE, 0);
        _mEquipGridArr[_mSelectID].SetSelected(false);


        _mSelectID = -1;

        // For equipment, the popup text is the base info plus one line per word entry from the
        // reply, followed by a hole line when raw_hole_num is above 0.
        if (mBuyType == 0)
        {
            mBuyNewEquipSlotID = data["slot_id"].toInt();

            int equipID = data["equip_id"].toInt();
            int rawHoleCnt = data["raw_hole_num"].toInt();

            LitJson.JsonData wordData = data["equip_word_data"];
            StringBuilder pSB = new StringBuilder();
            for (int i = 0; i < wordData.Count; i++)
            {
                if (i > 0)
                {
                    pSB.Append("\n");
                }

                int wordID = wordData[i]["word_id"].toInt();
                int wordV = wordData[i]["word_v"].toInt();

                string desc = CharInventoryData.sGetWordDescription(equipID, wordID, wordV, i);

                pSB.Append(desc);
            }
            string baseInfo = CharInventoryData.sGetEquipBaseInfo(equipID);
            string wordInfo = pSB.ToString();
            if (rawHoleCnt > 0)
            {
                string holeInfo = "\n" + KMulLanguage.sGetText("M_EQUIP_HOLE_HINT", new string[] { "" + rawHoleCnt });
                wordInfo += holeInfo;
            }

            mEquipDescPopmenu.Open(equipID, baseInfo, wordInfo, wordData.Count);

        }else
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_ITEM_PUT_INTO_INV", new string[] { KGameDefine.INVENTORY_NAME }));
        }
        // Redraws from the lists InitByJsonData just stored, with no selection.
        InitPanel(mNowTag);
        // _cost_gold still holds the value from the last info-pane draw before the purchase,
        // because UpdateItemSimpleInfo only resets it on the next line.
        if (_cost_gold > 0)
        {
            Debug.Log("_cost_gold" + _cost_gold);
            Umeng.GA.Buy(KGameDefine.UM_BUY_BLACK_BUY, 1, _cost_gold);
        }

        UpdateItemSimpleInfo();

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_BlackMarketBuyWeapon);
        // The next teach step is anchored on the popup's go-to-inventory button, which the
        // equipment branch above has just opened.
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_BlackMarketBuyWeaponOK, mEquipDescPopmenu.mButton_GoInventory.gameObject, false);
    }

    #endregion


    /// <summary>
    /// Runs every frame while the panel is active. Once the timestamp has passed and no request is
    /// in flight, it asks for the full data again, whose reply resets the tab and selection.
    /// Otherwise it shows the refresh hour, labelled today or tomorrow depending on
    /// sIsAnotherDay_Real.
    /// </summary>
    void Update()
    {
        int remainTS = mUpdateRemainTS - XSGameUtil.sGetNowTimestamp();
        if (remainTS < 0)
        {
            remainTS = 0;
        }

        // The IsConnecting check keeps a new request from being sent on each frame while one is
        // still pending.
        if (remainTS <= 0 && !mConnectPanel.IsConnecting())
        {
            mConnectPanel.Connect(NetAction.GET_BLACK_MARKET_DATA, null, NCDCallback_BlackMarket);
        }
        else
        {
            string nowPaseTimeText = KUtil.sParseTimeSeconds(remainTS, KUtil.PaseTSFormat.DateText);

            int nowHour = KDateUtil.sGetNowHourByTS(mUpdateRemainTS);

            string pHint = "刷新时间:";

            if (KDateUtil.sIsAnotherDay_Real(mUpdateRemainTS))
            {
                _mLabel_RestockHint.text =pHint + "明日"+nowHour+"点";
            }
            else
            {
                _mLabel_RestockHint.text =pHint + "今日" + nowHour + "点";
            }
        }

    }

}
