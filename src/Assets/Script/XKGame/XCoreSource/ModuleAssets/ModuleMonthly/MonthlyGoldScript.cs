/*
 * Runs the monthly-card window. It fetches the card status from the server, fills in the window's
 * labels and buttons, and handles buying the card and claiming the daily gold.
 * EnterMonthlyGoldWindow requests GAME_MONTH. NCDCallback_Month then stores rest_day and hasGot,
 * rebuilds the window through InitMonthlyGoldWindow, refreshes the cached character data and
 * reports any gold gained. Buying takes two steps: PRE_CHARGE returns a trade_id, which is kept in
 * mTradeID, and then a direct CHARGE request or the third-party SDK finishes the purchase.
 * Claiming sends GAME_MONTH_GET_GOLD, and NCDCallback_Month_Get updates the same state.
 */
using LitJson;
using SimpleJSON;
using System;
using UnityEngine;

public class MonthlyGoldScript : ModuleWindowBase
{
	public GameObject _monthlyWindow;

	public GameObject CloseButton;

	public GameObject ChargeButton;

	public GameObject GetButton;

	public GameObject RefreshButton;

	public UILabel rest_day_label;

	public GameObject ChargeMask;

	private int _rest_day;

	private bool _hasGot;

	public static int MONTH_GOT_GOLD = 150;

	private int mTradeID;

	private void Awake()
	{
		KCoreManager.inst.mMonthlyGoldScript = this;
		// When the SDK reports that it has its own refresh button, the window's refresh button is
		// hidden.
		if (KCoreManager.GetInst().thridSDK.HaveRefreshGoldButton())
		{
			this.RefreshButton.SetActive(false);
		}
	}

	public void InitMonthlyGoldWindow()
	{
		// Set while the window is open and cleared again in CloseButtonOnClick.
		KCoreManager.GetInst().mInPurchase = true;
		this._monthlyWindow.SetActive(true);
		// The handlers are assigned with = rather than +=, so each server response that calls this
		// method replaces them instead of stacking duplicates.
		UIEventListener.Get(this.CloseButton).onClick = new UIEventListener.VoidDelegate(this.CloseButtonOnClick);
		UIEventListener.Get(this.ChargeButton).onClick = new UIEventListener.VoidDelegate(this.ChargeButtonOnclick);
		UIEventListener.Get(this.GetButton).onClick = new UIEventListener.VoidDelegate(this.GetButtonOnclick);
		UIEventListener.Get(this.RefreshButton).onClick = new UIEventListener.VoidDelegate(this.RefreshButtonOnclick);
		// The claim button's enabled state follows _hasGot exactly as the last response set it.
		this.GetButton.GetComponent<UIButton>().KSetIsEnable(this._hasGot);
		this.rest_day_label.text = KMulLanguage.sGetText("M_MONTH_REST", new object[]
		{
			this._rest_day
		});
		this._monthlyWindow.transform.FindChild("BG").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_MONTH");
		this._monthlyWindow.transform.FindChild("Desc").FindChild("DescLabel").GetComponent<UILabel>().text = string.Concat(new object[]
		{
			"连续30天每日都有[ffff00]",
			MonthlyGoldScript.MONTH_GOT_GOLD,
			"元宝[-]可以领取哦！（购买月卡元宝将累计VIP经验值）"
		});
		this._monthlyWindow.transform.FindChild("Rest").FindChild("Static").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_MONTH_REST_TITLE");
		this._monthlyWindow.transform.FindChild("_TalkComps").FindChild("_Talk").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_MONTH_TALK");
		// Charge type 6 is the same value sent in GNID_PRE_CHARGE and used in
		// NCDCallback_PRE_CHARGE. The price is cast to int, so a price of 30.0 displays as "30元".
		int num = 6;
		string text = XSPurchaseManager.sGetChargeName(num);
		this.ChargeButton.transform.FindChild("Label_Charge_Value_1").GetComponent<UILabel>().text = text;
		this.ChargeButton.transform.FindChild("RMB_Label").GetComponent<UILabel>().text = string.Empty + (int)XSPurchaseManager.sGetPurchasePrice(num) + "元";
		this.GetButton.transform.FindChild("Label").GetComponent<UILabel>().text = "领取今日\n[eedd00]" + MonthlyGoldScript.MONTH_GOT_GOLD + "元宝[-]";
		this.RefreshButton.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_REFRESH");
		this.ChargeMask.SetActive(false);
	}

	public void EnterMonthlyGoldWindow()
	{
		// GNID_Get supplies null as the request data, so this status request sends no fields of
		// its own.
		base._connectPanel.Connect(NetAction.GAME_MONTH, new GetNetActionData(this.GNID_Get), new NetConnectSuccesCallback(this.NCDCallback_Month), null, true);
	}

	public string GNID_Get()
	{
		return null;
	}

	public void NCDCallback_Month(JsonData jsonData)
	{
		// Gold is read before the cache is refreshed, so the difference afterwards is what this
		// response added. For example, 1000 before and 1300 after shows 300. A plain status
		// refresh adds nothing and shows no dialog.
		int mGold = ValvaVio_Caches.sCharData.mGold;
		this._rest_day = jsonData["rest_day"].toInt();
		// Any value of zero or below counts as not got.
		if (jsonData["hasGot"].toInt() <= 0)
		{
			this._hasGot = false;
		}
		else
		{
			this._hasGot = true;
		}
		this.InitMonthlyGoldWindow();
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		ValvaVio_Caches.sKCharInfo.InitByJsonData(jsonData);
		int num = ValvaVio_Caches.sCharData.mGold - mGold;
		if (num > 0)
		{
			KCoreManager.sGetConnectPanel().messageDialog.Show("月卡购买成功、已获得" + num + KGameDefine.GOLD_NAME);
		}
	}

	private void CloseButtonOnClick(GameObject sender)
	{
		// Clears the purchase flag that InitMonthlyGoldWindow set before the window closes.
		KCoreManager.GetInst().mInPurchase = false;
		base._attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_NONE);
	}

	private void RefreshButtonOnclick(GameObject sender)
	{
		this.EnterMonthlyGoldWindow();
	}

	private void ChargeButtonOnclick(GameObject sender)
	{
		// First step of a purchase: the server answers with a trade_id for NCDCallback_PRE_CHARGE.
		base._connectPanel.Connect(NetAction.PRE_CHARGE, new GetNetActionData(this.GNID_PRE_CHARGE), new NetConnectSuccesCallback(this.NCDCallback_PRE_CHARGE), null, true);
	}

	private string GNID_PRE_CHARGE()
	{
		JSONNode jSONNode = new JSONClass();
		jSONNode["charge_type"].AsInt = 6;
		return jSONNode.ToJsonString();
	}

	/// <summary>
	/// Builds a trade_id payload from mTradeID, which only NCDCallback_PRE_CHARGE sets.
	/// </summary>
	private string GNID_CHARGE_MONTHLY()
	{
		JSONNode jSONNode = new JSONClass();
		jSONNode["trade_id"].AsInt = this.mTradeID;
		return jSONNode.ToJsonString();
	}

	private void NCDCallback_PRE_CHARGE(JsonData jsonData)
	{
		// Frees unused assets and forces a collection before the purchase continues.
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Debug.Log("Pre Charge Success ");
		this.mTradeID = jsonData["trade_id"].toInt();
		int num = 6;
		// On the test server the charge is sent directly with a fixed receipt and handled by
		// NCDCallback_Month, so the gold-gained message appears there.
		if (XSConfig.sNowPlatform == XSPurchaseConfig.Platform.TestServer)
		{
			JSONNode jSONNode = new JSONClass();
			jSONNode["charge_type"].AsInt = num;
			jSONNode["trade_id"].AsInt = this.mTradeID;
			jSONNode["receipt"] = "wj_t_b";
			base._connectPanel.Connect(NetAction.CHARGE, jSONNode.ToJsonString(), new NetConnectSuccesCallback(this.NCDCallback_Month), null, true);
		}
		else
		{
			// On other platforms the SDK receives the charge type, the trade id and ChargeMask to
			// complete the purchase.
			bool flag = KCoreManager.GetInst().thridSDK.ChargeMonthlyCard(num, this.mTradeID, this.ChargeMask);
		}
	}

	private void GetButtonOnclick(GameObject sender)
	{
		base._connectPanel.Connect(NetAction.GAME_MONTH_GET_GOLD, new GetNetActionData(this.GNID_Get), new NetConnectSuccesCallback(this.NCDCallback_Month_Get), null, true);
	}

	public void NCDCallback_Month_Get(JsonData jsonData)
	{
		this._rest_day = jsonData["rest_day"].toInt();
		if (jsonData["hasGot"].toInt() <= 0)
		{
			this._hasGot = false;
		}
		else
		{
			this._hasGot = true;
		}
		this.InitMonthlyGoldWindow();
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		// "add" is the amount of gold awarded by this claim, shown in the message dialog.
		int num = jsonData["add"].toInt();
		this._connectPanel.mSimpleMessageDialog.SimpleShow(string.Concat(new object[]
		{
			"获得了",
			KGameDefine.YELLOW_WORD,
			num,
			KGameDefine.GOLD_NAME
		}));
		Umeng.GA.Bonus(100.0, Umeng.GA.BonusSource.Source4);
		// Clears the cached claim flag and refreshes the main scene's hint numbers so the
		// indicator reflects the claim.
		ValvaVio_Caches.sMonthlyAllowTake = false;
		KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();
	}
}
