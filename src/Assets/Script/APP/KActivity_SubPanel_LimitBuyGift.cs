/*
 * Drives a two-slot limited-time gift shop. Open reads the titles, gold costs, end time and bought
 * flags from the activity JSON into the slots named "0" and "1", and wires each slot's buy button
 * and detail icon. A purchase goes through TakeGift, from the slot button or from the detail
 * panel. TakeGift and the buy response read the slot index last stored in clickedID. Update
 * refreshes the countdown label every frame while the panel is active.
 */
using UnityEngine;
using SimpleJSON;
using LitJson;

public class KActivity_SubPanel_LimitBuyGift : MonoBehaviour {

	public UILabel mLabel_RemainDate;
	
	/// <summary>
	/// Bought flags indexed by slot, where slot 0 is child "0" and slot 1 is child "1"; decoded
	/// from the integer "buy_data" and replaced by each buy response.
	/// </summary>
	private bool[] takeFlag;
	private int goldNeed_1 = 100000;
	private int goldNeed_2 = 100000;
	
	/// <summary>
	/// End timestamp taken from "end_ts" and compared against the current timestamp in Update.
	/// </summary>
	private int mEndTS;
	
	public KInventoryChestDetailPanel chestDetailPanel;
	/// <summary>
	/// Slot index of the last buy or detail click; TakeGift and NCDCallback_Buy act on whatever
	/// this holds.
	/// </summary>
	private int clickedID;
	
	public bool Open( JsonData jsonData ){
		bool retVal = false;
		
		this.gameObject.SetActive(true);
		this.mEndTS = jsonData["end_ts"].toInt ();
		
		Transform gift_30Obj = gameObject.transform.FindChild("Main").FindChild("AwardComps").FindChild("0"); 
		string title_30 = jsonData["title_1"].GetString();
		int gold_30 = jsonData["cost_gold_1"].toInt();
		Transform gift_100Obj = gameObject.transform.FindChild("Main").FindChild("AwardComps").FindChild("1");
		string title_100 = jsonData["title_2"].GetString();
		int  gold_100 = jsonData["cost_gold_2"].toInt();
		
		this.goldNeed_1 = gold_30;
		this.goldNeed_2 = gold_100;

		// The flags must be decoded before UpdateBuyComps runs, since each slot's enabled state is
		// the negation of its flag.
		this.takeFlag = KDataUtil.sDecodeIntData(jsonData["buy_data"].toInt() );
		this.UpdateBuyComps( gift_30Obj, !this.takeFlag[0] );
		this.UpdateBuyCompsLabel( gift_30Obj, title_30, gold_30 );
		this.UpdateBuyComps (gift_100Obj, !this.takeFlag[1] );
		this.UpdateBuyCompsLabel( gift_100Obj, title_100, gold_100 );

		this.gameObject.GetComponent<UIPanel>().Refresh();
		
		retVal = true;
		return retVal;
	}

	private void UpdateBuyCompsLabel( Transform awardObj, string title, int buyGold ){
		awardObj.FindChild("Label_Title").GetComponent<UILabel>().text = title;
		awardObj.FindChild("NowGold").FindChild("Label_Gold").GetComponent<UILabel>().text = "" + buyGold;
	}

	private void UpdateBuyComps( Transform awardObj, bool allowBuy ){

		UIButton mButton = awardObj.FindChild("Button").GetComponent<UIButton>();
		// onClick is assigned rather than added to, so calling this again after each purchase
		// replaces the handler instead of stacking duplicate ones.
		UIEventListener.Get(mButton.gameObject).onClick = this.BtnCallback_Click;

		if( allowBuy ){
			mButton.KSetIsEnable(true);
			mButton.KSetButtonLabel("购 买");
		}else{
			mButton.KSetButtonLabel("已购买");
			mButton.KSetIsEnable(false);
		}
		
		string id = "0";
		// The award object's own name is the slot index, and the detail icon is the child with
		// that same name. For example, award object "1" wires its child "1".
		var index = int.Parse(awardObj.name );
		id = "" + index;
		UIEventListener.Get(awardObj.FindChild( id ).gameObject).onClick = this.BtnCallback_ShowDetail;

	}
	
	public void Close(){
		this.gameObject.SetActive( false );
	}
	
	private void BtnCallback_Click( GameObject go ){
		// The button sits directly under the slot object, so the parent's name gives the slot
		// index.
		int id = int.Parse( go.transform.parent.name );
		this.clickedID = id;
		this.TakeGift ();
		
	}
	
	private void TakeGift(){
		
		// Slot 1 costs goldNeed_2, and any other index falls back to goldNeed_1.
		int needGold = this.goldNeed_1;
		if( this.clickedID == 1 ){
			needGold = this.goldNeed_2;
		}
		
		// The gold check comes first, so a player short of gold sees the shortage dialog even for
		// a slot that is already bought.
		if( needGold > ValvaVio_Caches.sCharData.mGold ){
			KCoreManager.sGetConnectPanel().messageDialog.ShowLackGold();
			return ;
		}

		if( !this.takeFlag[this.clickedID] ){
			JSONClass packjs = new JSONClass();
			packjs["buy_id"].AsInt = this.clickedID;
			KCoreManager.sGetConnectPanel().ConnectWithStr( NetAction.ACTIVITY_BUY_LIMIT_GIFT, packjs.ToJsonString(), this.NCDCallback_Buy );
		}
	}

	private void NCDCallback_Buy( JsonData data ){
		Transform awardObj = gameObject.transform.FindChild("Main").FindChild("AwardComps").FindChild( "" + this.clickedID );

		// Flags are re-read from the response rather than set locally, and only the clicked slot's
		// button is redrawn.
		this.takeFlag = KDataUtil.sDecodeIntData(data["buy_data"].toInt() );
		this.UpdateBuyComps( awardObj, !this.takeFlag[this.clickedID] );

		// Character data is reloaded from the same response, and the inventory is flagged for
		// reload so it picks up the bought items.
		ValvaVio_Caches.sCharData.InitByJsonData( data );
		Summer_Cache.inventoryData.mReloadFlag = true;
		this.gameObject.GetComponent<UIPanel>().Refresh ();
		
		string[] packData = { "HAPPY_BUY_GIFT30", "HAPPY_BUY_GIFT100" };
		
		//显示奖励
		string awardNodeKey = packData[this.clickedID];
		// The award shown comes from the static custom gift table keyed by slot, not from the
		// server response.
		string awardStr = KGameData.sJsObjData_CustomGiftData[ awardNodeKey ]["award"].toString();
		KAwardShowUnit.sShowAwardUnit( awardStr );
		this.chestDetailPanel.Close();
	}

	private void BtnCallback_ShowDetail( GameObject go ){
		int id = int.Parse( go.name );
		// Storing the index here makes the detail panel's buy button, which calls TakeGift, act on
		// this same gift.
		this.clickedID = id;
		
		string[] packData = { "HAPPY_BUY_GIFT30", "HAPPY_BUY_GIFT100" };
		string keyName = packData[id];
		
		int iconID = KGameData.sJsObjData_CustomGiftData[ keyName ]["icon_id"].toInt();
		string prizeStr = KGameData.sJsObjData_CustomGiftData[ keyName ]["award"].toString();
		
		this.chestDetailPanel.buttonText = "购 买";
		// The last argument tells the detail panel whether buying is still allowed for this gift.
		this.chestDetailPanel.Open( prizeStr, iconID, this.TakeGift, !this.takeFlag[this.clickedID] );
	}

	void Update(){
		if( this.gameObject.activeSelf ){
			// Seconds remaining until mEndTS; zero or below replaces the countdown with the
			// activity-over text.
			int timeStamp = this.mEndTS - XSGameUtil.sGetNowTimestamp();
			string timeStr = KUtil.sParseTimeSeconds ( timeStamp , KUtil.PaseTSFormat.DateText );
			if( timeStamp <= 0 ){
				this.mLabel_RemainDate.text = KMulLanguage.sGetText("S_ACT_OVER");
			}else{
				this.mLabel_RemainDate.text = timeStr ;
			}
		}
	}
}
