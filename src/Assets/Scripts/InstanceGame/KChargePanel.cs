/*
 * Runs the in-game recharge screen: it lists purchase options with prices and bonus hints, shows
 * VIP level progress, and lets the player swipe through VIP privilege pages. A purchase goes
 * through a PRE_CHARGE request, then either an immediate CHARGE on the test server or a hand-off
 * to the third-party SDK, with the public Do methods taking its results and sending CHARGE with a
 * receipt. Replies update the shared character caches, and Init redraws the screen from them.
 * mChargeType and mTradeID carry a purchase from the pre-charge reply to the CHARGE request, and
 * mInVipInfoAnim locks swipes and award taking while a page slide runs.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class KChargePanel : MonoBehaviour,KSubPanelBase
{
	/// <summary>
	/// Seconds for each half of a page slide: out to the side, then back to the centre.
	/// </summary>
	private const float VIP_INFO_SWIPE_ANIM_TIME = 0.15f;
	
	
	public UIGrid chageButtonGrid;
	
	public UIDraggablePanel dragPanel;
	
	
	/// <summary>
	/// Set only when the test-server path sends CHARGE; on close it decides whether the
	/// change-password panel is offered.
	/// </summary>
	private bool mClickedCharge = false;
	
	
	
	public UIButton mButton_Close;
	public UIButton mButton_Switch;
	public UIButton mButton_Charge_0;
	public UIButton mButton_Charge_1;
	public UIButton mButton_Charge_2;
	public UIButton mButton_Charge_3;
	public UIButton mButton_Charge_4;
	public UIButton mButton_Charge_5;
	public UIButton mButton_Charge_6;
	public UIButton mButton_RefreshGold;
	
	public KVipAwardSubPanel mVipAwardSubPanel;
	
	
	public UILabel mLabel_ToNextLevelChargeNum;
	public UILabel chargeTotalAndNextLabel;	
	public UILabel mLabel_FirstChargeTitleHint;
	public UILabel mLabel_Switch;
	public UILabel mLabel_InfoVipLevel;
	public UILabel mLabel_VipLevel;
	public UILabel mLabel_GoldLabel;
	public UILabel mLabel_VipOptionDesc;
	
	
	public KConnectPanel mConnectPanel;
	
	public UISprite mSprite_ExpBar;
	
	
	public GameObject mToChargeColliderObj;
	public GameObject mFrame_ChragePanel;
	public GameObject mFirstChargeIcon;
	public GameObject mGO_VipInfo;
	public GameObject mGO_VipInfoContent;
	
	private CommCallback mCloseCallback;
	
	
	/// <summary>
	/// Trade id from the last PRE_CHARGE reply, sent back in the CHARGE request.
	/// </summary>
	[HideInInspector]		
	public int mTradeID = 0;
	
	
	/// <summary>
	/// Purchase index, set from the clicked button and then overwritten by the server's value in
	/// the pre-charge reply.
	/// </summary>
	[HideInInspector]			
	public int mChargeType = 0;
	
	/// <summary>
	/// Sent as the receipt field of CHARGE; DoPlatformCharge puts this same placeholder back when
	/// it gets a null receipt.
	/// </summary>
	private string mReceipt = "null_receipt";
	private string[] customKeys = new string[]{"VIP_1_GIFT",
		"VIP_2_GIFT",
		"VIP_3_GIFT",
		"VIP_4_GIFT",
		"VIP_5_GIFT",
		"VIP_6_GIFT",
		"VIP_7_GIFT",
		"VIP_8_GIFT",
		"VIP_9_GIFT",
		"VIP_10_GIFT"
	};
	private bool mInited = false;
	
	
	void Awake ()
	{
		
		// All seven charge buttons share one handler, which tells them apart by their GameObject
		// name; the refresh button is hidden when the SDK reports it has none.
		UIEventListener.Get (mButton_Close.gameObject).onClick = BtnCallback_Close;
		UIEventListener.Get (mButton_Switch.gameObject).onClick = BtnCallback_Switch;
		UIEventListener.Get (mButton_Charge_0.gameObject).onClick = BtnCallback_Charge;
		UIEventListener.Get (mButton_Charge_1.gameObject).onClick = BtnCallback_Charge;
		UIEventListener.Get (mButton_Charge_2.gameObject).onClick = BtnCallback_Charge;
		UIEventListener.Get (mButton_Charge_3.gameObject).onClick = BtnCallback_Charge;
		UIEventListener.Get (mButton_Charge_4.gameObject).onClick = BtnCallback_Charge;
		UIEventListener.Get (mButton_Charge_5.gameObject).onClick = BtnCallback_Charge;
		UIEventListener.Get (mButton_Charge_6.gameObject).onClick = BtnCallback_Charge;
		
		UIEventListener.Get (mButton_RefreshGold.gameObject).onClick = BtnCallBack_RefreshGold;
		
		UIEventListener.Get (mFirstChargeIcon).onClick = BtnCallback_VipAwardSubPanel;
		
		
		if (!KCoreManager.GetInst ().thridSDK.HaveRefreshGoldButton ()) {
			mButton_RefreshGold.gameObject.SetActive (false);
		}
	}
	
	public void OpenPanel (CommCallback closeCallback)
	{
		OpenPanel (closeCallback, 0);
	}
	
	/// <summary>
	/// mInPurchase stays set while the panel is open and BtnCallback_Close clears it. Each opening
	/// resets the charge flag, hides the purchase collider, shows the charge frame instead of the
	/// VIP pages and redraws from the caches; param 1 also opens the VIP award sub panel.
	/// </summary>
	public void OpenPanel (CommCallback closeCallback, int param)
	{
		KCoreManager.GetInst ().mInPurchase = true;
		gameObject.SetActive (true);

		Transform button_Gift = transform.FindChild ("Anchor").FindChild ("offset").FindChild("All").FindChild("Frame_Charge").FindChild ("ChargeGiftComps");
		
		button_Gift.FindChild ("Label").GetComponent<UILabel> ().text = KMulLanguage.sGetText ("S_VIP_PRIVILEGE_HINT");	
		
		
		
		mButton_RefreshGold.KSetButtonLabel (KMulLanguage.sGetText ("S_REFRESH"));		
		
		mClickedCharge = false;
		
		
		
		KActivity_SubPanel_GoldRank.sTryToClearRankJson ();

		mToChargeColliderObj.gameObject.SetActive (false);
		
		
		if (!mInited) {
			mInited = true;
		}
		
		
		
		mCloseCallback = closeCallback;
		
		mFrame_ChragePanel.SetActive (true);
		mGO_VipInfo.SetActive (false);
		Init ();
		
		mLabel_Switch.text = KMulLanguage.sGetText ("S_VIP_PRIVILEGE");
		if (param == 1) {
			
			mVipAwardSubPanel.OpenPanel();
		}
		
		dragPanel.ResetPosition();
	}
	
	
	
	
	public void ClosePanel ()
	{		
		BtnCallback_Close (null);
	}
	
	
	
	public void BtnCallback_TakeFirstChargeAward (GameObject go)
	{
		mConnectPanel.Connect (NetAction.TAKE_FIRST_CHARGE_AWARD, null, NCdcallback_TakeFirstChargeAward);		
	}
	
	/// <summary>
	/// Refreshes both character caches from the reply, flags the inventory for reload, updates the
	/// first-charge panel and its button, and shows the FIRST_GIFT award from the static gift data.
	/// </summary>
	private void NCdcallback_TakeFirstChargeAward (LitJson.JsonData jsonData)
	{
		
		
		ValvaVio_Caches.sKCharInfo.InitByJsonData (jsonData);
		
		KCoreManager.inst.mMainSceneManager.mFirstChargePanel.UpdateTakeAwardButton ();
		
		Summer_Cache.inventoryData.mReloadFlag = true;
		
		KCoreManager.inst.mMainSceneManager.CheckFirstChargeButtonShow ();
		
		KAwardShowUnit.sShowAwardUnit(KGameData.sJsObjData_CustomGiftData["FIRST_GIFT"]["award"].toString());
		
		
		
		
		KCoreManager.inst.mMainSceneManager.mFirstChargePanel.mButton_TakeAward.KSetIsEnable(false);
		
		ValvaVio_Caches.sCharData.InitByJsonData (jsonData);
		KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint ();
		
		
		
	}
	
	private void BtnCallback_VipAwardSubPanel (GameObject go)
	{
		mVipAwardSubPanel.OpenPanel();
	}
	
	private string GetVipLevelSprName (int vipLevel)
	{
		// The sprite name is the level plus 83 as text, for example level 2 gives "85".
		return "" + (83 + vipLevel);
	}
	
	/// <summary>
	/// Puts the privilege pages back in a resting state: any running slide is stopped, the content
	/// is moved back, the lock is cleared and the page is set to the level but at least 1, since
	/// page n shows level n and reads description entry n-1.
	/// </summary>
	private void ResetVipInfoPanel (int vipLevel)
	{
		

		Transform mGO_VipInfoContentTransform = mGO_VipInfoContent.transform;
		
		iTween.Stop (mGO_VipInfoContent);
		mGO_VipInfoContentTransform.localPosition = KUtil.sResetVector (mGO_VipInfoContentTransform.localPosition, 0, 0);
		
		mInVipInfoAnim = false;
		
		mVipInfoShowIndex = vipLevel;
		if (mVipInfoShowIndex <= 0) {
			mVipInfoShowIndex = 1;
		}
		
		mLabel_InfoVipLevel.text = KMulLanguage.sGetText ("M_VIP_PRIVILEGE_DESC", "" + mVipInfoShowIndex);		
		UpdateVipAwardTakeHint ();
		
		
		UpdateVipOptionDesc (mVipInfoShowIndex - 1);
	}
	
	
	
	private void UpdateVipAwardTakeHint ()
	{
	}
	
	private bool mInVipInfoAnim = false;
	
	/// <summary>
	/// Page number shown, from 1 up to the VIP table's count minus 1.
	/// </summary>
	private int mVipInfoShowIndex = 0;
	/// <summary>
	/// Direction of the running slide, read by both completion callbacks.
	/// </summary>
	private FingerGestures.SwipeDirection mVipInfoMoveDir;
	
	
	void OnEnable ()
	{
		// The gesture event is static, so the handler is added only while the panel is enabled and
		// removed again on disable.
		FingerGestures.OnGestureEvent += OnSwipeEvent;
	}
	
	void OnDisable ()
	{
		FingerGestures.OnGestureEvent -= OnSwipeEvent;
	}
	
	private void OnSwipeEvent (Gesture gesture)
	{
		if (gesture is SwipeGesture) {
			FingerSwipe_VipInfo (0, gesture.StartPosition, ((SwipeGesture)gesture).Direction, 0);
		}
	}
	
	
	
	/// <summary>
	/// Only swipes that start on the VIP info object count. Left goes to the next page unless
	/// already on the last one (count minus 1), right to the previous one unless on page 1; with 11
	/// table entries the pages run 1 to 10. Any other direction leaves the offset at zero, so the
	/// content tweens in place and the index stays the same.
	/// </summary>
	private void FingerSwipe_VipInfo (int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		if (mInVipInfoAnim) {
			return;
		}
		
		GameObject go = KUtil.sPickObject (startPos);
		if (go == mGO_VipInfo) {
			mVipInfoMoveDir = direction;
			Vector3 moveToOffset = Vector3.zero;
			if (direction == FingerGestures.SwipeDirection.Left) {
				
				if (mVipInfoShowIndex >= KGameData.sJSData_VipData.Count - 1) {
					return;
				}
				
				Debug.Log ("Left ~~~");
				
				moveToOffset = new Vector3 (-800, 0, 0);
			} else if (direction == FingerGestures.SwipeDirection.Right) {
				
				if (mVipInfoShowIndex <= 1) {
					return;
				}
				Debug.Log ("Right ~~~");
				moveToOffset = new Vector3 (800, 0, 0);
			}
			
			
			
			Hashtable args = iTween.Hash ("position",moveToOffset,"islocal",true,"time",VIP_INFO_SWIPE_ANIM_TIME,"oncomplete","_VipInfoDisappearAnim","oncompletetarget",gameObject,"easeType","linear");
			iTween.MoveTo (mGO_VipInfoContent, args);
			
			mInVipInfoAnim = true;
		}
	}
	
	
	/// <summary>
	/// Second half of the slide: the content jumps to the opposite side (800 after a left swipe,
	/// -800 after a right one), the index moves by one and the texts are redrawn while off screen,
	/// then it tweens back to 0 and _VipInfoShowAnim releases the lock.
	/// </summary>
	private void _VipInfoDisappearAnim ()
	{
		Vector3 moveToOffset = Vector3.zero;
		
		
		Transform mGO_VipInfoContentTransform = mGO_VipInfoContent.transform;
		
		if (mVipInfoMoveDir == FingerGestures.SwipeDirection.Left) {
			mGO_VipInfoContentTransform.localPosition = KUtil.sResetVector (mGO_VipInfoContentTransform.localPosition, 800, 0);			
			mVipInfoShowIndex++;
		} else if (mVipInfoMoveDir == FingerGestures.SwipeDirection.Right) {
			mGO_VipInfoContentTransform.localPosition = KUtil.sResetVector (mGO_VipInfoContentTransform.localPosition, -800, 0);			
			mVipInfoShowIndex--;
		}
		
		mLabel_InfoVipLevel.text = KMulLanguage.sGetText ("M_VIP_PRIVILEGE_DESC", "" + mVipInfoShowIndex);
		
		
		
		UpdateVipAwardTakeHint ();
		int desc_idx = mVipInfoShowIndex - 1;
		UpdateVipOptionDesc (desc_idx);
		
		Hashtable args = iTween.Hash ("position",moveToOffset,"islocal",true,"time",VIP_INFO_SWIPE_ANIM_TIME,"oncomplete","_VipInfoShowAnim","oncompletetarget",gameObject,"easeType","linear");
		iTween.MoveTo (mGO_VipInfoContent, args);
	}
	
	/// <summary>
	/// Builds the text for description entry idx, which is page idx+1. The required total is the
	/// sum of vip_gold_exp over entries 0 through idx; for entries 0, 60 and 300, idx 2 gives 360.
	/// The privilege lines from the language data follow, one per line.
	/// </summary>
	private void UpdateVipOptionDesc (int idx)
	{
		StringBuilder sb = new StringBuilder ();
		
		int totalChargeGold = 0;
		for (int i = 0; i <= idx; i++) {
			totalChargeGold += KGameData.sJSData_VipData [i] ["vip_gold_exp"].toInt ();
		}
		
		
		
		
		
		sb.Append ("累计充值" + KGameDefine.LABEL_COLOR_GOLD + totalChargeGold + KGameDefine.GOLD_NAME + "[-]即可享受该级特权").Append ("\n");
		
		
		
		for (int i = 0; i < KMulLanguageData.vipPrivilege[idx].Count; i++) {
			if (i > 0) {
				sb.Append ("\n");
			}
			sb.Append (KMulLanguageData.vipPrivilege[idx][i].toString ());
		}
		
		
		mLabel_VipOptionDesc.text = sb.ToString ();
	}
	
	private void _VipInfoShowAnim ()
	{
		// Clearing the lock at the end of the slide lets new swipes and award requests through.
		mInVipInfoAnim = false;
		if (mVipInfoMoveDir == FingerGestures.SwipeDirection.Left) {
			
			
			
			
			
			
			
		} else if (mVipInfoMoveDir == FingerGestures.SwipeDirection.Right) {
			
			
			
		}
	}
	
	
	
	//init block
	private void Init ()
	{
		int tVipLevel = ValvaVio_Caches.sKCharInfo.mVipLevel;
		// The label shows the cached level as it is, before the range check; only the calculations
		// below fall back to level 0 when it is out of range.
		mLabel_VipLevel.text = "" + tVipLevel;
		
		int maxVipLevel = KGameData.sJSData_VipData.Count - 1;
		
		if (tVipLevel < 0 || tVipLevel > maxVipLevel) {
			tVipLevel = 0;
			Debug.LogError ("Vip Leve Out of bound!!");
			
		}
		
		// Entry tVipLevel holds the charge amount counted against the current level, and the
		// remaining amount is that minus the cached charge exp.
		int totalNeed = KGameData.sJSData_VipData [tVipLevel] ["vip_gold_exp"].toInt ();
		
		
		
		
		int nextLevelNeed = totalNeed - ValvaVio_Caches.sCharData.mChargeExp;
		
		if (tVipLevel == maxVipLevel) {
			mLabel_ToNextLevelChargeNum.text = KMulLanguage.sGetText ("S_VIP_LEVEL_IS_MAX");
			mSprite_ExpBar.transform.localScale = KUtil.sResetVectorX (mSprite_ExpBar.transform.localScale, 370);
		} else {
			mLabel_ToNextLevelChargeNum.text = KMulLanguage.sGetText ("M_VIP_LEVEL_CHARGE_HINT", 
			                                                          KGameDefine.LABEL_COLOR_GOLD	+ nextLevelNeed,KGameDefine.GOLD_NAME + "[-]", 
			                                                          "" + ((int)(tVipLevel + 1)));
			
			// Bar length on a scale of 370 units; the multiply and divide run on ints before the
			// float assignment, so exp 50 and need 200 give 18500 / 200 = 92.
			float chargeExpScrollLength = ValvaVio_Caches.sCharData.mChargeExp * 370 / totalNeed;
			mSprite_ExpBar.transform.localScale = KUtil.sResetVectorX (mSprite_ExpBar.transform.localScale, chargeExpScrollLength);
		}
		
		
		
		UpdateChargeComps ();		
		
		
		
		
		
		
		// Running total of entries 0 through the current level, shown as the target next to the
		// total charged.
		int barMaxValue = 0;
		for (int i = 0; i <= tVipLevel; i++) {
			barMaxValue += KGameData.sJSData_VipData [i] ["vip_gold_exp"].toInt ();
		}
		
		if (tVipLevel == maxVipLevel) {
			chargeTotalAndNextLabel.text = (ValvaVio_Caches.sCharData.mChargeTotal) + "/" + "MAX";
		} else {
			chargeTotalAndNextLabel.text = ValvaVio_Caches.sCharData.mChargeTotal + "/" + barMaxValue;		
				
		}
		mLabel_GoldLabel.text = KGameDefine.LABEL_COLOR_GOLD + ValvaVio_Caches.sCharData.mGold;
		
		
		ResetVipInfoPanel (tVipLevel);
		
		
		dragPanel.panel.Refresh ();
	}
	
	
	
	/// <summary>
	/// 更新充值按钮状态
	/// </summary>
	private void UpdateChargeComps ()
	{
		
		// Buttons run in reverse order of the purchase config: button i shows purchase index
		// Length - i - 1, so with seven names button 0 shows index 6. BtnCallback_Charge applies
		// the same mapping to the button's name.
		GameObject[] chargeCompGOArray = new GameObject[] {mButton_Charge_0.gameObject,
														   mButton_Charge_1.gameObject,
														   mButton_Charge_2.gameObject,
														   mButton_Charge_3.gameObject,
														   mButton_Charge_4.gameObject,
														   mButton_Charge_5.gameObject,
														   mButton_Charge_6.gameObject};
		
		
		
		
		// Decoded per-purchase flags; a false entry means that purchase has not had its first
		// charge yet, which is when the doubled first-charge bonus applies.
		bool[] array_firstCharge = KDataUtil.sDecodeIntData (ValvaVio_Caches.sKCharInfo.mFirstCharge);
		
		for (int i = 0; i < chargeCompGOArray.Length; i++) {
				
			
			int chargeComp_Idx = XSPurchaseConfig.sPurchaseNameDefault.Length - i - 1;
			
			Transform tComp = chargeCompGOArray [i].transform;
			
			
			
			// Purchases whose client flag is 0 are hidden, and the grid reposition at the end
			// closes the gap.
			if (XSPurchaseManager.sGetClientChargeEnableFlag (chargeComp_Idx) == 0) {
				
				tComp.gameObject.SetActive(false);
				continue;				
			}
			
			
			UILabel chargeValueLabel = tComp.FindChild ("GetGoldComp").FindChild ("Label_Charge_Value_1").gameObject.GetComponent<UILabel> ();
			chargeValueLabel.text = "" + XSPurchaseManager.sGetChargeName(chargeComp_Idx);			
			
			UILabel chargeMoneyLabel = tComp.FindChild ("RMB_Label").gameObject.GetComponent<UILabel> ();
			chargeMoneyLabel.text = (int)XSPurchaseManager.sGetPurchasePrice(chargeComp_Idx) + "元";
			
			UILabel chargeExtraLabel = tComp.FindChild ("Hint_Label").gameObject.GetComponent<UILabel> ();
			
			bool doubleFirst = XSPurchaseManager.sGetIsDoubleFirst(chargeComp_Idx);
			
			int extraGold = XSPurchaseManager.sGetChargeExtraGold(chargeComp_Idx);
			
			if (extraGold > 0) {
				
				if (doubleFirst && array_firstCharge [chargeComp_Idx] == false) {
					// The first-charge bonus is the purchase's gold times RECHARGE_FIRST_RATIO
					// minus the gold itself; for 100 gold and a ratio of 2 the hint shows 100.
					int doubleExtra = XSPurchaseManager.sGetPurchaseChangeGold(chargeComp_Idx) * KGameData.sJsObjData_GameStaticValues ["RECHARGE_FIRST_RATIO"].toInt ();
					doubleExtra -= XSPurchaseManager.sGetPurchaseChangeGold(chargeComp_Idx);
					
					chargeExtraLabel.text = "另赠送" + (doubleExtra) + KGameDefine.GOLD_NAME + "(限购1次)";
				} else {
					chargeExtraLabel.text = "另赠送" + (XSPurchaseManager.sGetChargeExtraGold(chargeComp_Idx)) + KGameDefine.GOLD_NAME;
				}
			} else if (chargeComp_Idx == 6) {
				chargeExtraLabel.text = "可连续30天每天都领150元宝";
			} else {
				chargeExtraLabel.text = "";
			}
			
			UISprite secondChargeBack = tComp.FindChild ("first_charge_double").gameObject.GetComponent<UISprite> ();
			
			
			
			
			// The first-charge badge uses the same condition as the doubled bonus text.
			if (doubleFirst && array_firstCharge [chargeComp_Idx] == false) {
				secondChargeBack.gameObject.SetActive (true);				
			} else {
				secondChargeBack.gameObject.SetActive (false);
			}
		}
		
		
		chageButtonGrid.Reposition ();
	}
	
	
	//Button_Call_Back Block
	
	
	private void BtnCallback_Close (GameObject obj)
	{
		// The purchase flag is cleared before the caller's callback runs and the panel hides. If a
		// charge was sent during this opening, the own account system is in use and mRandomAccFlag
		// is 1, the change-password sub panel opens; KChangePassword sets the flag to 2 on
		// success, which fails this check.
		KCoreManager.GetInst ().mInPurchase = false;
		
		if (mCloseCallback != null) {
			mCloseCallback ();
		}
		gameObject.SetActive (false);
		
		
		if (mClickedCharge && XSPlatform_SDK_Manager.sCheckOurAccSystem () && KCoreManager.GetInst ().mRandomAccFlag == 1) {
			KCoreManager.inst.mMainSceneManager.OpenSubPanel (KMainSceneManager.SubPanel.CHANGE_PASSWORD);
		}
		
	}
	
	private void BtnCallback_Switch (GameObject obj)
	{
		
		// Toggles between the charge frame and the VIP pages; showing the pages resets them to the
		// player's level.
		if (mFrame_ChragePanel.activeSelf) {
			mFrame_ChragePanel.SetActive (false);
			mLabel_Switch.text = KMulLanguage.sGetText ("S_CHARGE");
			mGO_VipInfo.SetActive (true);
			ResetVipInfoPanel (ValvaVio_Caches.sKCharInfo.mVipLevel);
		} else {
			mLabel_Switch.text = KMulLanguage.sGetText ("S_VIP_PRIVILEGE");
			mFrame_ChragePanel.SetActive (true);
			mGO_VipInfo.SetActive (false);
			
			bool canTakeFreeDiamond = KMainSceneManager.sCheckVipGiftAllowTake();
			
		}
	}
	
	
	
	private void BtnCallback_TakeAward (GameObject obj)
	{
		// Refused while a slide runs, because the request body reads mVipInfoShowIndex, which
		// changes partway through the slide.
		if (mInVipInfoAnim) {
			return;
		}
		mConnectPanel.Connect (NetAction.TAKE_VIP_AWARD, GNID_TAKE_VIP_AWARD, NCDCallback_TAKE_VIP_AWARD);
		Debug.Log ("~~~~~~~~~~~~~~~~~~~~~Take Award");
	}
	
	
	
	private string GNID_TAKE_VIP_AWARD ()
	{
        SimpleJSON.JSONClass jsonObj = new SimpleJSON.JSONClass();
        // take_id is the page number minus 1, the same index the description uses.
        jsonObj ["take_id"].AsInt = mVipInfoShowIndex - 1;
        return jsonObj.ToJsonString ();
	}
	
	private void NCDCallback_TAKE_VIP_AWARD (LitJson.JsonData jsonData)
	{
		ValvaVio_Caches.sCharData.InitByJsonData (jsonData);
		
		UpdateVipAwardTakeHint ();
		
		Summer_Cache.inventoryData.mReloadFlag = true;
	}
	
	
	/// <summary>
	/// 刷新按钮回调
	/// </summary>
	/// <param name="obj">Object.</param>
	private void BtnCallBack_RefreshGold (GameObject obj)
	{
		
		// Hides the purchase collider and asks the server for the current gold;
		// NCDCallback_GetNowGold redraws only if it went up.
		mToChargeColliderObj.SetActive (false);
		mConnectPanel.Connect (NetAction.GET_NOW_GOLD,null,NCDCallback_GetNowGold);
	}
	
	
	
	
	private int delayTS = 0;
	private void BtnCallback_Charge (GameObject obj)
	{
		
		
		if (!XSPurchaseManager.sCheckCanPurchase()) {
			mConnectPanel.messageDialog.Show (KMulLanguage.sGetText ("S_CANNOT_BUY"));			
			return;
		}
		
		
		// On the MM platform a new purchase is blocked for 15 seconds after the last pre-charge
		// reply; a reply at 100 and a click at 110 give 10 seconds passed and a hint of 5.
		if (delayTS > 0 && XSConfig.sNowPlatform == XSPurchaseConfig.Platform.MM) {
			
			int subSecond = KDateUtil.sGetNowTimestamp() - delayTS;
			int hintSecond = 15 - subSecond;
			if (subSecond <= 15) {
				mConnectPanel.mSimpleMessageDialog.SimpleShow ("请" + hintSecond + "秒后再尝试!");
				return;
			}
		}
		
		
		// The button's GameObject name must parse as an int, or int.Parse throws.
		int bType = int.Parse (obj.name);
		
		
		
			
		bType = XSPurchaseConfig.sPurchaseNameDefault.Length - bType - 1;		
		
		mChargeType = bType;
		mConnectPanel.Connect (NetAction.PRE_CHARGE,GNID_PRE_CHARGE,NCDCallback_PRE_CHARGE);
		
		
	}
	private string GNID_PRE_CHARGE ()
	{
        SimpleJSON.JSONClass jsonObj = new SimpleJSON.JSONClass();
        jsonObj ["charge_type"].AsInt = mChargeType;
        return jsonObj.ToJsonString ();
	}
	
	/// <summary>
	/// The method id pre charge.
	/// 充值request2
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	private void NCDCallback_PRE_CHARGE (LitJson.JsonData jsonData)
	{
		// Timestamp for the MM cooldown, taken at each pre-charge reply on any platform.
		delayTS = KDateUtil.sGetNowTimestamp ();
		
		
		// Frees unused assets and runs a collection before the purchase goes on.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		
		Debug.Log ("Pre Charge Success ");
		
		mTradeID = jsonData ["trade_id"].toInt ();
		mChargeType = jsonData ["charge_type"].toInt ();
		
		bool tSuccess = false;
		
		// The test server charges at once with a fixed receipt; other platforms pass mChargeType,
		// mTradeID and the collider object to the SDK.
		if (XSConfig.sNowPlatform == XSPurchaseConfig.Platform.TestServer) {
			mReceipt = "wj_t_b";
			mConnectPanel.Connect (NetAction.CHARGE,GNID_CHARGE,NCDCallback_CHARGE);	
			tSuccess = true;
		} else {
			KCoreManager.GetInst ().thridSDK.ChargeGold (mChargeType, mTradeID,mToChargeColliderObj);
		}
		
		if(tSuccess) {
			mClickedCharge = true;
		}
		
	}
	public void GHallCancle() {
		
	}
	
	public void GHallCharge() {
		// Starts the charge through GHallTotalPay with the stored type and trade id, then shows
		// the purchase collider.
		GHallTotalPay.Charge (mChargeType, mTradeID, "元宝充值",mToChargeColliderObj);
		
		mToChargeColliderObj.gameObject.SetActive (true);
	}
	
	
	
	
	public void DoPlatformCharge (string receipt)
	{
		
		
		// Closes the SDK collider and sends CHARGE with the given receipt; if the request fails,
		// only this panel's collider is hidden.
		XSPlatform_SDK_Manager.sCloseColliderObj ();
		
		mReceipt = receipt;
		if (mReceipt == null) {
			mReceipt = "null_receipt";
		}
		mConnectPanel.Connect (NetAction.CHARGE,GNID_CHARGE,NCDCallback_CHARGE,NCDCallback_Failed_CHARGE);
	}
	
	public void DoPlatformChargeFailedProc (string msg)
	{	
		mConnectPanel.messageDialog.Show (msg);
		XSPlatform_SDK_Manager.sCloseColliderObj ();
	}
	
	public void DoplatformChargeCancleProc ()
	{	
		XSPlatform_SDK_Manager.sCloseColliderObj ();
	}
	
	public void DoReloadGold ()
	{
		// Closes the SDK collider and asks for the current gold, as the refresh button does.
		XSPlatform_SDK_Manager.sCloseColliderObj ();
		
		mConnectPanel.Connect (NetAction.GET_NOW_GOLD,null,NCDCallback_GetNowGold);
	}
	
	
	private void NCDCallback_GetNowGold (LitJson.JsonData jsonData)
	{
		// Only a rise over the cached gold refreshes the caches and redraws. With 500 cached, a
		// reply of 650 gives a gain of 150, while a reply of 500 or less changes nothing, and a
		// reply without gold is ignored.
		XSPlatform_SDK_Manager.sCloseColliderObj ();
		
		string tIndex = "gold";
		
		if (jsonData.Contains (tIndex)) {
			int gotGold = jsonData ["gold"].toInt () - ValvaVio_Caches.sCharData.mGold;
			if (gotGold > 0/*有元宝增加*/) {
				//add gold
				ValvaVio_Caches.sCharData.InitByJsonData (jsonData);
				ValvaVio_Caches.sKCharInfo.InitByJsonData (jsonData);
				
				//update Charge UI
				
				Init ();
			}
		}
	}
	
	
	
	
		
	
	
	private string GNID_CHARGE ()
	{
		
        // Uses the type and trade id from the last pre-charge reply, so it has to come after
        // NCDCallback_PRE_CHARGE.
        SimpleJSON.JSONClass jsonObj = new SimpleJSON.JSONClass();
        jsonObj ["charge_type"].AsInt = mChargeType;
        jsonObj ["trade_id"].AsInt = mTradeID;
        jsonObj ["receipt"] = mReceipt;
		
        return jsonObj.ToJsonString ();
	}
	
	private void NCDCallback_CHARGE (LitJson.JsonData jsonData)
	{
		// Gold before the update, kept to work out the gain shown at the end.
		int oldGold = ValvaVio_Caches.sCharData.mGold;
		ValvaVio_Caches.sCharData.InitByJsonData (jsonData);
		//充值后当前拥有
		ValvaVio_Caches.sKCharInfo.InitByJsonData (jsonData);
		
		//如果当前层没有打开。说明是从（M级领取界面充值的）。则直接调用M级领取，而不刷新
		if (!gameObject.activeSelf/*表示不是本身界面，而是领取M级界面*/) {
			KCoreManager.inst.mMonthlyGoldScript.NCDCallback_Month(jsonData);		
			
			if (XSPlatform_SDK_Manager.sColliderObj != null) {
				XSPlatform_SDK_Manager.sColliderObj.gameObject.SetActive (false);
			}
			
		} else {
			Init ();
			
			mToChargeColliderObj.gameObject.SetActive (false);
			
		}
		
		
		// A message shows only when gold went up; 300 before and 900 after report a gain of 600.
		if (oldGold != ValvaVio_Caches.sCharData.mGold) {
			int gainGold = ValvaVio_Caches.sCharData.mGold - oldGold;
			if (gainGold > 0) {
				mConnectPanel.messageDialog.Show ("充值成功\n已获得" + gainGold + KGameDefine.GOLD_NAME);
			}
		}
		
	}
	
	private void ChargeSuccessCallback ()
	{
		
	}
	
	private void NCDCallback_Failed_CHARGE ()
	{
		// Hides the purchase collider when the CHARGE request fails.
		mToChargeColliderObj.gameObject.SetActive (false);
	}
	
	
	
}
