/*
 * Runs a shop shared by several currencies: goods are bought with that currency, and gold
 * refreshes the list. ExchangeData supplies the currency key, title and the enter, buy and refresh
 * actions. Enter, buy and refresh responses all pass through InitByJson, which updates character
 * data, currency and taken flags, calls the optional hooks, and rebuilds every goods row. Row and
 * button names hold the goods index so click handlers can find their item in mGoodsJson.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using SimpleJSON;

/// <summary>
/// 兑换市场（竞技场声望、魂晶、千里走单骑试炼币共用）：用货币兑换商品，花元宝刷新商品。
/// enter/buy/refresh 三个请求都返回市场状态：
///   [currency_name] 当前货币数量；goods[i]{type, id, num, level, price}；
///   已兑换标记（按位）：普通市场为 buy_flag，千里走单骑为 shop_take_flag；以及角色数据（gold）。
/// 兑换请求 {id: 商品序号}；刷新请求无参数。
/// </summary>
public class ExchangeWindow : MonoBehaviour
{
	/// <summary>
	/// Chooses the flag key: Expedition reads shop_take_flag, Normal reads buy_flag.
	/// </summary>
	public enum ExchangeType
	{
		Normal,
		Expedition,
	}

	public class ExchangeData
	{
		public string currency_name;
		/// <summary>
		/// Whether the close button is shown.
		/// </summary>
		public bool hasClose;
		public string market_name;
		public NetAction enter_action;
		public NetAction buy_action;
		public NetAction refresh_action;
		public ExchangeType exchangeType = ExchangeType.Normal;
	}

	#region U3D 补充
	public UILabel mLabel_Title;
	public UILabel mLabel_Currency;
	public UILabel mLabel_RefreshGold;
	public UIButton mButton_Close;
	public UIButton mButton_Refresh;
	public GameObject mGoodsBase;
	public UIGrid mGrid;
	#endregion

	private KConnectPanel mConnectPanel;
	private ExchangeData mData;
	/// <summary>
	/// Called with the new currency amount on every shop response.
	/// </summary>
	private AfterGetCurrency mAfterExchange;
	private CallbackWithJson mShopCallback;
	/// <summary>
	/// Gives the refresh cost; it is called with no null check, so InitWindow must get one.
	/// </summary>
	private CallbackWithInt mGetRefreshGold;
	/// <summary>
	/// Storage key for the refresh confirm dialog's "don't ask again" choice.
	/// </summary>
	private Local_Persist_Key mRefreshPersistKey;

	private int mCurrency;
	private JsonData mGoodsJson;
	/// <summary>
	/// Per-index taken flags; a taken item's button is disabled.
	/// </summary>
	private bool[] mBuyFlags;
	/// <summary>
	/// Goods index of the pending buy, read by NCDCallback_Buy.
	/// </summary>
	private int tmpBuyIndex;
	private List<GameObject> mGoodsList = new List<GameObject>();

	void Awake()
	{
		UIEventListener.Get(this.mButton_Close.gameObject).onClick = this.BtnCallback_Close;
		UIEventListener.Get(this.mButton_Refresh.gameObject).onClick = this.BtnCallback_Refresh;
	}

	#region 打开关闭
	/// <summary>
	/// afterExchange：货币数量变化后回调；shopCallback：每次收到市场数据后回调（可为 null）；
	/// getRefreshGold：本次刷新需要的元宝；refreshPersistKey：刷新确认框的"不再提示"存储项。
	/// </summary>
	public void InitWindow(KConnectPanel connectPanel, ExchangeData data, AfterGetCurrency afterExchange,
	                       CallbackWithJson shopCallback, CallbackWithInt getRefreshGold, Local_Persist_Key refreshPersistKey)
	{
		this.mConnectPanel = connectPanel;
		this.mData = data;
		this.mAfterExchange = afterExchange;
		this.mShopCallback = shopCallback;
		this.mGetRefreshGold = getRefreshGold;
		this.mRefreshPersistKey = refreshPersistKey;

		// The window stays hidden until the enter response arrives.
		this.mConnectPanel.Connect(this.mData.enter_action, null, this.NCDCallback_Enter);
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	#endregion

	#region 内部方法
	private void InitByJson(JsonData jsonData)
	{
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);

		// The currency amount is read from the key named in ExchangeData, e.g. "fame".
		this.mCurrency = jsonData[this.mData.currency_name].toInt();
		this.mGoodsJson = jsonData["goods"];
		string flagKey = (this.mData.exchangeType == ExchangeType.Expedition) ? "shop_take_flag" : "buy_flag";
		this.mBuyFlags = KDataUtil.sDecodeIntData(jsonData[flagKey].toInt());

		// The hooks run before the rows are rebuilt.
		if(this.mAfterExchange != null)
		{
			this.mAfterExchange(this.mCurrency);
		}
		if(this.mShopCallback != null)
		{
			this.mShopCallback(jsonData);
		}

		this.UpdateWindow();
	}

	private void UpdateWindow()
	{
		this.mLabel_Title.text = this.mData.market_name;
		this.mLabel_Currency.text = sGetCurrencyShowName(this.mData.currency_name) + ":" + this.mCurrency;
		this.mLabel_RefreshGold.text = "" + this.mGetRefreshGold();
		this.mButton_Close.gameObject.SetActive(this.mData.hasClose);
		this.mButton_Refresh.KSetButtonLabel(KMulLanguage.sGetText("S_REFRESH"));

		// The template is enabled only while cloning so the clones start active.
		this.mGoodsBase.SetActive(true);
		// Old rows are detached and destroyed so each response replaces the whole list.
		for(int i = 0; i < this.mGoodsList.Count; i ++)
		{
			this.mGoodsList[i].transform.parent = null;
			Destroy(this.mGoodsList[i]);
		}
		this.mGoodsList.Clear();

		for(int i = 0; i < this.mGoodsJson.Count; i ++)
		{
			JsonData oneJson = this.mGoodsJson[i];
			GameObject one = Instantiate(this.mGoodsBase) as GameObject;
			one.transform.parent = this.mGrid.transform;
			one.transform.localScale = new Vector3(1, 1, 1);
			one.transform.localPosition = new Vector3(0, 0, -5);
			// Row name built from the index with three digits.
			one.name = KUtil.GetFillZeroNumber(i, 3);

			InventoryBase invBase = new InventoryBase(oneJson);
			InventoryGrid grid = one.GetComponentInChildren<InventoryGrid>();
			grid.SetInventoryData(invBase);
			// Icon and button names carry the goods index, parsed back in BtnCallback_ShowInfo and
			// BtnCallback_Buy.
			grid.name = "" + i;
			UIEventListener.Get(grid.gameObject).onClick = this.BtnCallback_ShowInfo;

			one.transform.FindChild("Name").GetComponentInChildren<UILabel>().text = CharInventoryData.sGetInventoryItemName(invBase.type, invBase.id);
			one.transform.FindChild("Price").GetComponentInChildren<UILabel>().text = "" + oneJson["price"].toInt();

			UIButton btn = one.GetComponentInChildren<UIButton>();
			btn.name = "" + i;
			UIEventListener.Get(btn.gameObject).onClick = this.BtnCallback_Buy;
			if(this.mBuyFlags[i])
			{
				btn.KSetIsEnable(false);
				btn.KSetButtonLabel("已兑换");
			}
			else
			{
				btn.KSetIsEnable(true);
				btn.KSetButtonLabel(KMulLanguage.sGetText("S_EXCHANGE"));
			}

			this.mGoodsList.Add(one);
		}

		this.mGrid.Reposition();
		this.mGoodsBase.SetActive(false);
	}

	/// <summary>
	/// Maps currency keys to display names; unknown keys are shown as they are.
	/// </summary>
	private static string sGetCurrencyShowName(string currencyName)
	{
		switch(currencyName)
		{
			case "fame":
				return KGameDefine.FAME_NAME;
			case "heropoint":
				return KGameDefine.HERO_POINT_NAME;
			case "expedition_coin":
				return KGameDefine.EXPEDITION_NAME;
		}
		return currencyName;
	}
	#endregion

	#region 数据交互
	private void NCDCallback_Enter(JsonData jsonData)
	{
		this.gameObject.SetActive(true);
		this.InitByJson(jsonData);
	}

	private void BtnCallback_ShowInfo(GameObject go)
	{
		int index = System.Int32.Parse(go.name);
		this.mConnectPanel.mGotInvenInfo.SetInvenInfo(new InventoryBase(this.mGoodsJson[index]));
	}

	private void BtnCallback_Buy(GameObject go)
	{
		int index = System.Int32.Parse(go.name);
		// Too little currency shows a shortage message and sends no request.
		if(this.mCurrency < this.mGoodsJson[index]["price"].toInt())
		{
			this.mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_LACK", sGetCurrencyShowName(this.mData.currency_name)));
			return;
		}

		this.tmpBuyIndex = index;
		JSONClass data = new JSONClass();
		data["id"].AsInt = index;
		this.mConnectPanel.ConnectWithStr(this.mData.buy_action, data.ToJsonString(), this.NCDCallback_Buy);
	}

	private void NCDCallback_Buy(JsonData jsonData)
	{
		// The bought item is read before InitByJson replaces mGoodsJson, so the message names what
		// was bought.
		InventoryBase invBase = new InventoryBase(this.mGoodsJson[this.tmpBuyIndex]);
		this.InitByJson(jsonData);

		Summer_Cache.inventoryData.mReloadFlag = true;
		this.mConnectPanel.mSimpleMessageDialog.SimpleShow("获得" + CharInventoryData.sGetInventoryItemName(invBase.type, invBase.id) + "×" + invBase.num + "，"
			+ KMulLanguage.sGetText("M_ITEM_PUT_INTO_INV", KGameDefine.INVENTORY_NAME));
	}

	private void BtnCallback_Refresh(GameObject go)
	{
		// Gold is checked before the confirm dialog opens.
		int cost = this.mGetRefreshGold();
		if(ValvaVio_Caches.sCharData.mGold < cost)
		{
			this.mConnectPanel.messageDialog.ShowLackGold();
			return;
		}
		// OpenOnce uses the persist key, so a player who chose not to be asked again may skip the
		// dialog.
		this.mConnectPanel.GetPayConfirmPanel().OpenOnce(this.mRefreshPersistKey,
			"确定花费[ffd700]" + cost + KGameDefine.GOLD_NAME + "[-]刷新" + this.mData.market_name + "吗?", this.Refresh);
	}

	private void Refresh()
	{
		// The refresh response goes straight to InitByJson, the same path as enter and buy.
		this.mConnectPanel.Connect(this.mData.refresh_action, null, this.InitByJson);
		this.mConnectPanel.GetPayConfirmPanel().Close();
	}

	private void BtnCallback_Close(GameObject go)
	{
		this.Close();
	}
	#endregion
}
