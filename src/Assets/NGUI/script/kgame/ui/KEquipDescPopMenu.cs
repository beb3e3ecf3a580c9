/*
 * Pops up after an equipment purchase in the black market. Open fills the texts, adds the sell
 * price from the equipment table, sets the rarity icon and keeps the rarity. OK closes the popup
 * and moves the newbie teaching to its close step. Go-to-inventory closes the black market and
 * opens the inventory. Sell asks for confirmation on rarity 4, then sends GAME_INVENTORY_SELL for
 * the slot the black market panel recorded for the new equipment. The reply handler reports the
 * money gained.
 */
using UnityEngine;
using LitJson;
using SimpleJSON;

public class KEquipDescPopMenu : MonoBehaviour
{
	public UILabel mLabel_BaseInfo;
	public UILabel mLabel_Detail;
	public KRareItemIconTextureSprite mIcon;
	public UIButton mButton_GoInventory;
	public UIButton mButton_OK;
	public UIButton mButton_Sell;
	public KBlackMarketPanel mBlackMarketPanel;
	int equipRare;
	
	public void Open(int equip_id, string baseInfo, string detailInfo, int rare) {
		this.gameObject.SetActive(true);
		// Handlers are assigned on each Open. Assignment replaces the earlier ones.
		UIEventListener.Get(mButton_OK.gameObject).onClick = this.BtnCallback_OK;
		UIEventListener.Get(mButton_Sell.gameObject).onClick = this.BtnCallback_Sell;
		UIEventListener.Get(mButton_GoInventory.gameObject).onClick = this.BtnCallback_GoInventory;
		Transform trans = this.transform;
		// Localizes the sell button label and the title label with the two text keys.
		KMulLanguage.sSetLabelText (new UILabel[] {
			trans.FindChild("Button_Sell").GetComponentInChildren<UILabel>(),
			trans.FindChild("Label_Title").GetComponent<UILabel>()
		}, "S_BLACK_MARKET_SELL", "S_GOT_NEW_EQUIP");
		this.mLabel_BaseInfo.text = baseInfo;
		int sellPrice = KGameData.sJSData_EquipInfo [equip_id] ["sell_price"].toInt ();
		// The trailing "[-]" ends an NGUI color tag that the hint text may open.
		string sellPriceStr = "\n\n" + KMulLanguage.sGetText("M_BLACK_MARKET_SELL_PRICE_HINT", string.Empty + sellPrice) + "[-]";
		this.mLabel_Detail.text = detailInfo + sellPriceStr;
		
		this.mIcon.Init(KGameDefine.InventoryType.EQUIP, equip_id, rare);
		equipRare = rare;
	}
	
	public void Close() {
		this.gameObject.SetActive(false);
	}
	
	private void BtnCallback_OK(GameObject go) {
		this.gameObject.SetActive(false);
		this.mBlackMarketPanel.mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_BlackMarketBuyWeaponOK);
		this.mBlackMarketPanel.mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_BlackMarketClose, mBlackMarketPanel.mButton_Close.gameObject);
	}
	
	private void BtnCallback_Sell(GameObject go)
	{
		// Only rarity 4 asks first. "Yes" runs SellItem, and "No" runs NullMethod. Other rarities
		// sell at once.
		if (equipRare == 4) {//紫色装备
			KCoreManager.sGetConnectPanel().messageDialog.Show("您确认出售该" + KGameDefine.LABEL_COLOR_RARE_PURPLE + "紫色[-]装备吗?", this.SellItem, this.NullMethod);
		} else {
			SellItem();
		}
	}
	
	/// <summary>
	/// Do-nothing handler for the cancel choice, so the dialog just closes.
	/// </summary>
	void NullMethod() {
		
	}
	
	void SellItem() {
		this.mBlackMarketPanel.mConnectPanel.Connect (NetAction.GAME_INVENTORY_SELL, this.GNID_Sell, this.NCDCallback_Sell);
	}
	
	private void BtnCallback_GoInventory(GameObject go) {
		this.mBlackMarketPanel.ClosePanel();
		KCoreManager.inst.mMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.INVENTORY);
	}
	
	public void NCDCallback_Sell(JsonData jsonData)
	{
		// Money is read before the reply is applied, so the difference is the sale income.
		// Example: 500 before and 650 after shows 150.
		int num = ValvaVio_Caches.sCharData.mMoney;
		Summer_Cache.inventoryData.mReloadFlag = true;
		gameObject.SetActive(false);
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		int num2 = ValvaVio_Caches.sCharData.mMoney - num;
		this.mBlackMarketPanel.mConnectPanel.mSimpleMessageDialog.SimpleShow (KMulLanguage.sGetText("M_BLACK_MARKET_SELLED_ITEM_HINT", string.Empty + num2, KGameDefine.MONEY_NAME));
		this.mBlackMarketPanel.UpdateGold_MoneyLabel();
	}
	
	public string GNID_Sell()
	{
		JSONClass jSONClass = new JSONClass();
		// The sold slot comes from the black market panel's record of the newly bought equipment.
		// "_in_bm" is always sent as 1.
		jSONClass["slot_at"].AsInt = this.mBlackMarketPanel.mBuyNewEquipSlotID;
		jSONClass["_in_bm"].AsInt = 1;
		
		return jSONClass.ToJsonString();
	}
}
