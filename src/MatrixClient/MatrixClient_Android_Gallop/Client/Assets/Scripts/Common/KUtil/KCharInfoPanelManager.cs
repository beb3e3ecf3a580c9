/*
 * Drives the main screen's character bar. It reads level, money, gold, AP, experience, VIP level
 * and battle point from the ValvaVio_Caches caches into labels and fill sprites, and it registers
 * itself in those caches and in KCoreManager so they can refresh it. It also hosts the static flow
 * for buying AP: a price tier, a confirm dialog, a BUY_AP request and a callback that reloads
 * character data. A global chat bar is shown only above a configured level, and its preview text
 * comes from KChatRoomManager.
 */
using UnityEngine;
using LitJson;

public class KCharInfoPanelManager : MonoBehaviour
{
	public KSendEmailToGM_Panel sendEmailToGMPanel;
	public EquipViewScript equipView;
	public KCharBaseInfoPanel baseInfoPanel;

	public GameObject mGlobalChatBar;
	public UILabel mLabel_BattlePoint;
	public UILabel label_NickName;
	public UILabel label_AP;
	public UILabel label_VipLevel;
	public UILabel label_Money;
	public UILabel label_Gold;
	public UILabel label_Level;
	public UISprite _fillExpSpr;
	public UISprite _fillAPSpr;

	public GameObject mChatInputBar;
	public KChatRoomManager mChatRoomManager;
	public GameObject mButton_Virtual_CharInfo;
	public UILabel mChatInputText;
	public KIconTextureSprite mHeroHeadIcon;
	public UIButton mButton_BuyAP;

	/// <summary>
	/// -1 marks "not captured yet"; the first call to SetExpLabel or SetAPLabel stores the sprite's
	/// original x scale here, and later widths are a fraction of it.
	/// </summary>
	private float mExpDefaultWidth = -1;
	private float mApDefaultWidth = -1;
	#region comm methods

	/// <summary>
	/// Button handlers are wired and the panel is registered in both caches before Start, so cache
	/// updates can reach this instance.
	/// </summary>
	private void Awake()
	{
		UIEventListener.Get(mChatInputBar).onClick = OpenChatRoom;
		UIEventListener.Get(mButton_Virtual_CharInfo).onClick = OpenCharInfo;
		UIEventListener.Get(mButton_BuyAP.gameObject).onClick = BtnCallback_BuyAP;
		ValvaVio_Caches.sCharData.mCharInfoPanel = this;
		ValvaVio_Caches.sKCharInfo.mCharInfoPanel = this;
	}

	/// <summary>
	/// Runs the initial fill only when the level-up experience table has been loaded, because the
	/// experience bar divides by values from it.
	/// </summary>
	private void Start()
	{
		if (KGameData.sCharLevelUpExp != null)
		{ 
			InitCharInfoPanelByCache();
			KCoreManager.GetInst().mCharInfoPanelManager = this;
		}
	}

	public void InitCharInfoPanelByCache()
	{
		// 这里需要向RealtimeManager重新设置本管理器的实例
		KCoreManager.GetInst().mCharInfoPanelManager = this;
		ValvaVio_Caches.sCharData.mCharInfoPanel = this;
		ValvaVio_Caches.sKCharInfo.mCharInfoPanel = this;

		InitByCharData();

		ValvaVio_Caches.sGlobalChatChannelCache.mChatRoomManager = mChatRoomManager;
		ValvaVio_Caches.sGlobalChatChannelCache.UpdateComponets();

		UpdateNewSkillHintLabel();

	}
	#endregion

	#region comm tools

	public void UpdateNewSkillHintLabel()
	{
	}

	public void InitByCharData()
	{
		// VIP level 0 hides the VIP badge by deactivating the label's parent.
		if (ValvaVio_Caches.sKCharInfo.mVipLevel == 0)
		{
			label_VipLevel.text = string.Empty;
			label_VipLevel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			label_VipLevel.text = string.Empty + ValvaVio_Caches.sKCharInfo.mVipLevel;
			label_VipLevel.transform.parent.gameObject.SetActive(true);
		}
		
		label_NickName.text = ValvaVio_Caches.sKCharInfo.mNickName;
		label_Money.text = string.Empty + KGameDefine.LABEL_COLOR_MONEY + ValvaVio_Caches.sCharData.mMoney;
		label_Gold.text = string.Empty + KGameDefine.LABEL_COLOR_GOLD + ValvaVio_Caches.sCharData.mGold;
		label_Level.text = string.Empty + KGameDefine.LABEL_COLOR_LEVEL + ValvaVio_Caches.sCharData.GetLevelForShow();
		SetAPLabel(ValvaVio_Caches.sCharData.mAP);
		SetExpLabel(ValvaVio_Caches.sCharData.mExp, ValvaVio_Caches.sCharData.mLevel);
		mHeroHeadIcon.Init(KGameDefine.InventoryType.HERO, ValvaVio_Caches.sCharData.mHeroID);

		mLabel_BattlePoint.text = string.Empty + ValvaVio_Caches.sBattlePoint;

		// 全服广播条处理
		int ShowLevel = KGameData.sJsObjData_GameStaticValues["CHAT_TALK_LEVEL"].toInt()- 1;
		if (ValvaVio_Caches.sCharData.mLevel >= ShowLevel)
		{
			mGlobalChatBar.gameObject.SetActive(true);
		}
		else
		{
			mGlobalChatBar.gameObject.SetActive(false);
		}
	}

	public static void sSetBattlePoint(int battle_point)
	{
		// The offset is taken before the cached value is overwritten; 1200 after 1320 shows a red
		// "-120", and 1350 after 1300 shows a green "+50", while an unchanged value shows "+0".
		int offset = battle_point - ValvaVio_Caches.sBattlePoint;

		string hintStr = string.Empty;
		if (offset < 0)
		{ 
			hintStr = "[ff463d]";
		}
		else
		{
			hintStr = "[a2ff00]+";
		}
		string showTEXT = KGameDefine.LABEL_COLOR_YELLOW + KMulLanguage.sGetText("S_K_BATTLE_POINT") + hintStr + offset;
		SKShowLabelList.sShowInCommScene(showTEXT, new Vector3(0, -150, -20f), 0.2f, 150f, new Vector3(28f, 28f, 1f));
		ValvaVio_Caches.sBattlePoint = battle_point;
		// 重置 界面中的infobar
		ValvaVio_Caches.sCharData.UpdateComponets();
	}
	#endregion

	#region ClickBtn events 
	/// <summary>
	/// Gold price of the next AP purchase by purchases made so far: 0–3 cost 25, 4–11 cost 50,
	/// 12–17 cost 100, 18–23 cost 200, and 24 or more cost 500. For example, a count of 12 gives
	/// 100.
	/// </summary>
	private static int GetBuyApGold(int count) 
	{
		if (count < 4)
		{
			return 25;
		}
		else if (count < 12)
		{
			return 50;
		}
		else if (count < 18)
		{
			return 100;
		}
		else if (count < 24)
		{
			return 200;
		}
		else 
		{
			return 500;
		}
	}

	public void BtnCallback_BuyAP(GameObject obj)
	{
		sBuyAp();
	}

	public static void CloseBuyApConfirm()
	{
		
	}

	public static void BuyAPComfirm()
	{
		KCoreManager.sGetConnectPanel().Connect(NetAction.BUY_AP, null, NCDCallback_BUY_AP);
	}

	public static void NCDCallback_BUY_AP(JsonData jsonData)
	{
		// 友盟 sdk 支出
		int UmengGold = GetBuyApGold(ValvaVio_Caches.sCharData.mBuyApTime);
		Umeng.GA.Buy(KGameDefine.UM_BUY_AP, 1, UmengGold);

		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
		int addAP = KGameData.sJsObjData_GameStaticValues["CHAR_ACTION_BUY"].toInt();
		KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow( KGameDefine.AP_NAME + "增加了" + addAP);
	}

	public static void sNeedBuyAp()
	{
		KCoreManager.sGetConnectPanel().messageDialog.Show("体力不足\n是否购买体力?", sBuyAp, sNullProc);
	}

	/// <summary>
	/// Returns true and opens the buy prompt when cost exceeds current AP; for example, a cost of 6
	/// with 5 AP prompts, while a cost of 5 does not.
	/// </summary>
	public static bool sCheckNeedBuyAP(int cost)
	{
		if (cost > ValvaVio_Caches.sCharData.mAP)
		{
			KCoreManager.sGetConnectPanel().messageDialog.Show("体力不足\n是否购买体力?", sBuyAp, sNullProc);
			return true;
		}
		return false;
	}

	public static void sNullProc()
	{
	}

	public static void sBuyAp()
	{
		// The purchase cap comes from the VIP table row for the current VIP level, under the key
		// ap_recover.
		int _buyGold = GetBuyApGold(ValvaVio_Caches.sCharData.mBuyApTime);
		int _maxBuyTime = KGameData.sJSData_VipData[ValvaVio_Caches.sKCharInfo.mVipLevel]["ap_recover"].toInt();
		int _remainCount = _maxBuyTime - ValvaVio_Caches.sCharData.mBuyApTime;
		// The checks run in order: cap reached, then not enough gold, and only then the confirm
		// dialog, which sends BUY_AP through BuyAPComfirm.
		if (ValvaVio_Caches.sCharData.mBuyApTime >= _maxBuyTime)
		{
			KCoreManager.sGetConnectPanel().messageDialog.ShowLackGold(KMulLanguage.sGetText("S_BUY_AP_HINT_1"));
		}
		else if (_buyGold > ValvaVio_Caches.sCharData.mGold) 
		{
			KCoreManager.sGetConnectPanel().messageDialog.ShowLackGoldPlus(KMulLanguage.sGetText("S_BUY_AP_HINT_2", "" + _buyGold, KGameDefine.GOLD_NAME));
		}
		else
		{
			int futureAp = KGameData.sJsObjData_GameStaticValues["CHAR_ACTION_BUY"].toInt();
			string vipHint = string.Empty;
			// The remaining-purchases hint is added only when at least 2 purchases are left.
			if (_remainCount >= 2)
			{
				vipHint = KMulLanguage.sGetText("S_BUY_AP_HINT_3", "" + _remainCount);
			}
			KCoreManager.sGetConnectPanel().messageDialog.Show(KMulLanguage.sGetText("S_BUY_AP_HINT_4", "" + _buyGold, KGameDefine.GOLD_NAME, futureAp + "", vipHint), BuyAPComfirm, CloseBuyApConfirm, UIWidget.Pivot.Center);
		}
	}

	public void OpenChatRoom(GameObject obj)
	{
		Debug.Log("Open Chat Room");
		mChatRoomManager.OpenChatRoomPanel();
	}

	void CloseSubPanel()
	{
		if (KCoreManager.sGetConnectPanel() != null)
		{
			KCoreManager.sGetConnectPanel().mRealTimeNoticeManager.ResumeNotice();
		}
		else
		{
			Debug.LogWarning(">>>>>>>>>>>>>>>>>>>>>>>> ConnectPanel Not Set");
		}
	}

	public void OpenSkillManager(GameObject obj)
	{
		Debug.Log("Open Skill Manager");
	}
	#endregion

	#region OpenChatRoom

	public void OpenCharInfo(GameObject obj)
	{
		if (KCoreManager.sGetConnectPanel() != null)
		{
		}
		else
		{
			Debug.LogWarning(">>>>>>>>>>>>>>>>>>>>>>>> ConnectPanel Not Set");
		}

		baseInfoPanel.OpenPanel();
	}

	#endregion

	#region Set MainPanel Exp & AP labels

	public void SetExpLabel(int exp, int level)
	{
		// Experience needed for the given level; the fill fraction is cached experience divided by
		// it, so 150 of 600 gives 0.25.
		float usedMaxExp = KGameData.sGetLevelUpExp(level);
		float ExpSprScale = (float)ValvaVio_Caches.sCharData.mExp / usedMaxExp;
		_fillExpSpr.fillAmount = ExpSprScale;

		if (mExpDefaultWidth == -1)
		{ 
			mExpDefaultWidth = _fillExpSpr.transform.localScale.x;
		}

		// The x scale is also shrunk to fill times the original width; a 0.25 fill on an original
		// x of 200 gives 50.
		_fillExpSpr.transform.localScale = KUtil.sResetVectorX(_fillExpSpr.transform.localScale, _fillExpSpr.fillAmount * mExpDefaultWidth);
	}

	public void SetAPLabel(int ap)
	{
		// Text reads current AP over the max AP held in KCoreManager, for example "130/100".
		label_AP.text = ValvaVio_Caches.sCharData.mAP + "/" + KCoreManager.GetInst().mMaxAP;

		float ap_scale = (float)ValvaVio_Caches.sCharData.mAP / KCoreManager.GetInst().mMaxAP;
		// AP above the max fills the bar completely instead of going past 1.
		if (ValvaVio_Caches.sCharData.mAP > KCoreManager.GetInst().mMaxAP)
		{ 
			ap_scale = 1f;
		}

		_fillAPSpr.fillAmount = ap_scale;

		if (mApDefaultWidth == -1)
		{
			mApDefaultWidth = _fillAPSpr.transform.localScale.x;
		}

		float finalWidth = _fillAPSpr.fillAmount * mApDefaultWidth;
		// A negative AP would give a negative width, so it is clamped to 0.
		if (finalWidth < 0)
		{
			finalWidth = 0;
		}
		_fillAPSpr.transform.localScale = KUtil.sResetVectorX(_fillAPSpr.transform.localScale, finalWidth);

	}

	#endregion



}
