/*
 * Runs a hero-point shop window. EnterWindow stores the panel and asks the server for the shop
 * state, and NCDCallback_Get parses the reply into up to four hero goods, a refresh count and a
 * countdown, then redraws the window through InitWindow. Buy and refresh clicks check the local
 * balance first and then send their own requests, which come back through that same handler, so
 * each reply rebuilds the whole window. When the countdown widget finishes, it calls Connect2Get
 * to fetch the state again.
 */
using UnityEngine;

public class HeroPointWindow : MonoBehaviour {

	private KConnectPanel _connectPanel = null;
	
	/// <summary>
	/// One slot per Goods1..Goods4 child; a null slot is shown as empty with its buy button
	/// disabled.
	/// </summary>
	private InventoryHero[] _goods;
	private int _refresh_num;
	private int _countdown;
	
	private GotInvenInfoScript got_window;
	
	/// <summary>
	/// Zero-based slot index set by BuyOnClick and read by GNID_Buy when the buy request is built.
	/// </summary>
	private int buy_id;
	
	private int start_count_time;

	public void EnterWindow(KConnectPanel connectPanel) {
		_connectPanel = connectPanel;
		
		// Fields survive closing, so the array and info window are only fetched on the first
		// entry.
		if (_goods == null) {
			_goods = new InventoryHero[4];
		}
		
		if (got_window == null) {
			got_window = _connectPanel.mGotInvenInfo;
		}
		Connect2Get();
	}
	
	private void Connect2Get() {
		_connectPanel.Connect(NetAction.GAME_HEROPOINT_GET, GNID_Get, NCDCallback_Get);
	}
	
	/// <summary>
	/// Get and refresh requests carry no request data.
	/// </summary>
	private string GNID_Get() {
		return null;
	}
	
	private void NCDCallback_Get(LitJson.JsonData jsonData) {
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		// An update_inven key means an item was granted, so the inventory cache is updated before
		// the message is shown.
		if (jsonData.Contains("update_inven")) {
			Summer_Cache.inventoryData.UpdateInventoryData(jsonData);
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_HPMARKET_GOT"));
		}
		
		// start_count is read only alongside countdown; without countdown both keep their previous
		// values.
		if (jsonData.Contains("countdown")) {
			_countdown = jsonData["countdown"].toInt();
			start_count_time = jsonData["start_count"].toInt();
		}
		
		if (jsonData.Contains("refresh_num")) {
			_refresh_num = jsonData["refresh_num"].toInt();
		}
		// goods is a comma-separated id list; for example "12,-1,7,30" fills slots 0, 2 and 3 and
		// leaves slot 1 empty, since a negative id means no item.
		string goods = jsonData["goods"].toString();
		string[] list = goods.Split(',');
		for (int i = 0; i < list.Length; i++) {
			int id = int.Parse(list[i]);
			InventoryBase invenBase = new InventoryBase();
			invenBase.id = id;
			invenBase.type = KGameDefine.InventoryType.HERO;
			invenBase.level = 0;
			invenBase.num = 1;
			if (id >= 0) {
				_goods[i] = new InventoryHero(invenBase);
			}
			else {
				_goods[i] = null;
			}
		}
		
		InitWindow();
	}
	
	private void InitWindow() {
		gameObject.SetActive(true);
		UIEventListener.Get(transform.FindChild("CloseButton").gameObject).onClick = CloseWindow;
		
		transform.FindChild("Notice").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HEROPOINT_RULE");
		transform.FindChild("RefreshCD").FindChild("Notice").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_HEROPOINT_CD_RULE");
		Transform tmpParentTrans = transform.FindChild("Goods").FindChild("Grids");
		// Slot i is drawn into the child named "Goods" + (i + 1).
		for (int i = 0; i < _goods.Length; i++) {
			UIButton buyBtn = tmpParentTrans.FindChild("Goods" + (i + 1)).FindChild("BuyButton").GetComponent<UIButton>();
			buyBtn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_EXCHANGE");
			InventoryGrid grid = tmpParentTrans.FindChild("Goods" + (i + 1)).FindChild("InventoryGrid").GetComponent<InventoryGrid>();
			if (_goods[i] != null) {
				grid.SetInventoryData(_goods[i].type, _goods[i].id, _goods[i].rare);
				UIEventListener.Get(grid.gameObject).onClick = InvenGridOnClick;
				int costGold = 0;
				// Rarity 0 to 3 selects the LOW to LEGEND price; any other rarity leaves the price
				// at 0.
				switch (_goods[i].rare) {
				case 0:
					costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_LOW"].toInt();
					break;
				case 1:
					costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_MID"].toInt();
					break;
				case 2:
					costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_HIGH"].toInt();
					break;
				case 3:
					costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_LEGEND"].toInt();
					break;
				}
				tmpParentTrans.FindChild("Goods" + (i + 1)).FindChild("PriceWord").GetComponent<UILabel>().text = "" + costGold;
				buyBtn.KSetIsEnable(true);
				UIEventListener.Get(buyBtn.gameObject).onClick = BuyOnClick;
			}
			else {
				grid.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE, 0);
				tmpParentTrans.FindChild("Goods" + (i + 1)).FindChild("PriceWord").GetComponent<UILabel>().text = "-";
				buyBtn.KSetIsEnable(false);
			}
		}
		
		// The refresh cost grows with each refresh; for example, a base of 10, an increment of 5
		// and _refresh_num 2 give 20.
		int costGoldValue = KGameData.sJsObjData_GameStaticValues["SOUL_FLASH_COST_GOLD"].toInt() + KGameData.sJsObjData_GameStaticValues["SOUL_FLASH_INCRE_GOLD"].toInt() * _refresh_num;
		transform.FindChild("RefreshCD").FindChild("GoldWord").GetComponent<UILabel>().text = "" + costGoldValue;
		transform.FindChild("HeroPoint").FindChild("PriceWord").GetComponent<UILabel>().text = "" + ValvaVio_Caches.sCharData.mHeroPoint;
		// Restarts the timer with the server's values; when it expires, Connect2Get reloads the
		// shop.
		transform.FindChild("RefreshCD").GetComponent<SCountDownScript>().Reset(start_count_time, _countdown, Connect2Get);
		
		GameObject refreshBtn = transform.FindChild("RefreshCD").FindChild("RefreshButton").gameObject;
		refreshBtn.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_REFRESH");
		UIEventListener.Get(refreshBtn).onClick = RefreshOnClick;
		
		GetComponent<UIPanel>().Refresh();
	}
	
	private void InvenGridOnClick(GameObject sender) {
		int idx = -1;
		string name = sender.transform.parent.name;
		// The slot comes from the parent's name, so "Goods3" gives index 2.
		idx = int.Parse(name.Substring("Goods".Length)) - 1;
		if (_goods != null) {
			got_window.SetInvenInfo(_goods[idx]);
		}
	}
	
	private void BuyOnClick(GameObject sender) {
		int idx = -1;
		string name = sender.transform.parent.name;
		idx = int.Parse(name.Substring("Goods".Length)) - 1;
		
		if (_goods != null) {
			buy_id = idx;
			int costGold = 0;
			// Uses the same rarity-to-price table as InitWindow, so the check matches the shown
			// price.
			switch (_goods[idx].rare) {
			case 0:
				costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_LOW"].toInt();
				break;
			case 1:
				costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_MID"].toInt();
				break;
			case 2:
				costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_HIGH"].toInt();
				break;
			case 3:
				costGold = KGameData.sJsObjData_GameStaticValues["SOUL_BUY_COST_LEGEND"].toInt();
				break;
			}
			// Purchases are paid in hero points and checked locally before any request is sent.
			if (ValvaVio_Caches.sCharData.mHeroPoint < costGold) {
				_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_FORGE_HEROUP_LACK_HP", KGameDefine.HERO_POINT_NAME, KGameDefine.HERO_POINT_NAME));
			}
			else {
				Umeng.GA.Buy(KGameDefine.UM_BUY_HERO_POINT_REFRESH, 1, costGold);
				// The reply goes through NCDCallback_Get, which applies update_inven and redraws
				// the goods.
				_connectPanel.Connect(NetAction.GAME_HEROPOINT_BUY, GNID_Buy, NCDCallback_Get);
			}
				
		}
	}
	
	private void RefreshOnClick(GameObject sender) {
		int costGoldValue = KGameData.sJsObjData_GameStaticValues["SOUL_FLASH_COST_GOLD"].toInt() + KGameData.sJsObjData_GameStaticValues["SOUL_FLASH_INCRE_GOLD"].toInt() * _refresh_num;
		// Refreshing is paid in gold, unlike buying.
		if (ValvaVio_Caches.sCharData.mGold < costGoldValue) {
			_connectPanel.messageDialog.ShowLackGold();
		}
		else {
			_connectPanel.Connect(NetAction.GAME_HEROPOINT_REFRESH, GNID_Get, NCDCallback_Get);
		}
	}
	
	private string GNID_Buy() {
		SimpleJSON.JSONClass obj = new SimpleJSON.JSONClass();
		// Sends the zero-based slot index as id_at.
		obj["id_at"].AsInt = buy_id;
		return obj.ToJsonString();
	}
	
	private void CloseWindow(GameObject sender) {
		// Only hides the window; the cached goods and timers stay until the next EnterWindow
		// replaces them.
		gameObject.SetActive(false);
	}
}
