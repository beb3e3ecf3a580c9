/*
 * Runs the hero and pet draw screen: opening asks the server for lottery data, then shows a gold
 * tab, a fame tab and a hero-point exchange window, along with free-draw countdowns and hints for
 * guaranteed purple draws. Every draw button checks the balance locally and writes the shared
 * request fields mConnectCurrencyType, mConnectType, mConnectTime and mFreeType. It then sends the
 * request, for some draws after a pay confirmation, and GNID_Lottery builds the payload from those
 * fields. NCDCallback_Lottery stores the reply and starts a particle effect; Update counts up to
 * ANIM_PLAY_MAX and then calls FXTrigger, which builds the result icons. Retake and decompose
 * reread the same fields, so they must not change between a draw and its follow-up.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Generic;
using SimpleJSON;
using LitJson;
using System.Text;

/// <summary>
/// Implements KSubPanelBase through OpenPanel and ClosePanel. The GameObject is made active only
/// after the lottery data arrives, and BtnCallback_Close makes it inactive again.
/// </summary>
public class KLotteryPanel : MonoBehaviour, KSubPanelBase
{
    /// <summary>
    /// Seconds of particle effect before the results appear. Update adds Time.deltaTime to
    /// mPlayAnimTime and calls FXTrigger once the total reaches this value; at 60 frames per second
    /// that takes about 96 frames.
    /// </summary>
    const float ANIM_PLAY_MAX = 1.6f;

    #region decompose panel
	public GameObject DecomposePanel;
	/// <summary>
	/// Set after the first OpenDecompsePanel call so the decompose panel's button listeners are
	/// wired only once.
	/// </summary>
	bool decomposeInited;
	/// <summary>
	/// Kept so DecomposeTakeTen knows whether to start a hero draw or a pet draw.
	/// </summary>
	bool decomposeIsHero;
	public ExchangeWindow exchangeWindow;
	public UIButton retakeButton;
	public UIButton decomposeButton;
	public UILabel retakeLabel;
	public UILabel retakeGold;
    #endregion
    /// <summary>
    /// Sent as free_type: 0 for the free hero draw, 1 for the free pet draw and -1 for paid draws.
    /// NCDCallback_Lottery puts it back to -1 after every successful reply. The fame handlers do
    /// not set it.
    /// </summary>
    int mFreeType = -1;
    /// <summary>
    /// Guarantee period for heroes, read from "expert_time" in the data reply. NCDCallback_GetData
    /// sets it to 0 when the key is missing, which hides the hero guarantee labels.
    /// </summary>
    int expertMaxTime = 10;
    /// <summary>
    /// Pet counterpart of expertMaxTime, read from "pet_expert_time". It is only read when the
    /// player meets the pet level requirement.
    /// </summary>
    int petExpertMaxTime = 10;
    bool initedGoldPanel;
    bool initedFamePanel;
    /// <summary>
    /// Currency of the last request. FXTrigger, Retake and the sell callback branch on it; only
    /// GOLD draws offer retake and decompose.
    /// </summary>
    KGameDefine.CurrencyType mConnectCurrencyType;
    /// <summary>
    /// For gold draws, 0 is hero and 1 is pet. For fame draws, 0, 1 and 2 are the low, medium and
    /// high tiers.
    /// </summary>
    int mConnectType;
    /// <summary>
    /// Draw count of the last gold request, either 1 or 10. The fame handlers leave it unchanged,
    /// so they send whatever count the previous request used.
    /// </summary>
    int mConnectTime;
    /// <summary>
    /// Slot ids from the last gold result whose rarity is at most 1. BtnCallback_Decompose sends
    /// them as sid_list.
    /// </summary>
    List<int> tenLotteryTempSellID = new List<int>();
    public UILabel petExpertRemainNum;
    public UILabel petExpertRemainTimeHint;
    public UILabel labelExpertRemainNum;
    public UILabel mLabel_ExpertRemainTimeHint;

    public GameObject mFameDetailContentPanel;
    public UIDraggablePanel mFameDetailDragPanel;
    public UIButton mButtonFameDetailClose;
    public UILabel mLabel_FameDetail;
    public GameObject mFameDetailLow;
    public GameObject mFameDetailMedium;
    public GameObject mFameDetailHigh;

    public UILabel mLabel_PetLotteryLevelLmitHint;
    public GameObject mPetLevelLimitBlackHint;

    public KConnectPanel mConnectPanel;

    public SKHeroObjBase mSKHeroBase;
    public SKPetObjBase mSKPetObjBase;

    public SKFXBase mFX_Hero_Particle;
    public GameObject mGO_AnimBlack;

    private bool mIsInLotteryAnim = false;
    /// <summary>
    /// The last lottery reply. It is held from NCDCallback_Lottery until FXTrigger reads it once
    /// the effect delay ends, and it is cleared by InitPanel and Close.
    /// </summary>
    private JsonData mLotterSuccessJsonData;

	public UIButton mButton_Tag_Gold, mButton_Tag_HeroPointExchange;

	public GameObject mFamePanel, mGoldPanel, mLotteryTakePanel;

	public UILabel mLabel_Gold, mLabel_Fame;

	public UIButton mButton_Hero_Free, mButton_Pet_Free;
	public UILabel mLabel_Hero_FreeHint, mLabel_Pet_FreeHint;

	public UIButton mButton_Close;

	public UIButton mButton_Gold_Hero_One, mButton_Gold_Hero_10;
	public UIButton mButton_Gold_Pet_One, mButton_Gold_Pet_10;

	public UIButton mButton_Fame_Low, mButton_Fame_Medium, mButton_Fame_High;

	public KRareItemIconTextureSprite mLotteryItemBase;
	public UIButton mButton_Lottery_OK;
	public UIGrid mLotteryTakeGrid;

	CommCallback mCloseCallback;

	/// <summary>
	/// Server timestamp for the next free hero draw. UpdateFreeButtons compares it with the current
	/// timestamp every frame.
	/// </summary>
	int mHeroFreeTS;
	int mPetFreeTS;

	/// <summary>
	/// Grid position and frame scale recorded on the first FXTrigger call. Vector3.zero marks "not
	/// recorded yet", so multi-item results can restore the layout after a single-item result has
	/// changed it.
	/// </summary>
	Vector3 mGridOrgPos = Vector3.zero;
	Vector3 mAwardPaneOrgScale = Vector3.zero;


	/// <summary>
	/// Shows what the last decompose returned, together with the cost of drawing again. The
	/// soul-point sprite is used for heroes and the pet food sprite for pets, each at its own x
	/// offset. The cost label reads the single-draw or ten-draw cost key from mConnectTime, so it
	/// reflects the draw that produced the sold items.
	/// </summary>
	void OpenDecompsePanel(int getPoint, bool isHero)
	{
		DecomposePanel.gameObject.SetActive(true);
		decomposeIsHero = isHero;
		Transform tempTransform = DecomposePanel.transform;
		string str = "分解获得" + getPoint;
		tempTransform.FindChild("Label").GetComponent<UILabel>().text = str;
		UISprite tempSprite = tempTransform.FindChild("HPSPR").GetComponent<UISprite>();
		string hpStr = "hero_soul_point";
		if(isHero == false)
		{
			hpStr = "food_2";
			tempSprite.transform.localPosition = KUtil.sResetVector(tempSprite.transform.localPosition,94f,192f);
		}
		else
		{
			tempSprite.transform.localPosition = KUtil.sResetVector(tempSprite.transform.localPosition,75f,192f);
		}
		UILabel timeLabel = tempTransform.FindChild ("Button_Hero_10_Time").GetComponentInChildren<UILabel> ();
		UILabel goldUseLabel = tempTransform.FindChild ("GoldLabel").GetComponentInChildren<UILabel> ();
		// A count of 1 shows the single-draw cost. Any other count shows the ten-draw cost and the
		// "draw ten again" text.
		if(mConnectTime == 1)
		{
			if(isHero == true)
			{
				string tempReward = "REWARD_SOUL_COST";
				int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
				goldUseLabel.text = string.Empty + tempValue;
			}
			else
			{
				string tempReward = "REWARD_PET_COST";
				int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
				goldUseLabel.text = string.Empty + tempValue;
			}
			timeLabel.text = "再抽一次";


		}
		else
		{
				
			if(isHero == true)
			{
				string tempReward = "REWARD_SOUL10_COST";
				int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
				goldUseLabel.text = string.Empty + tempValue;
			}
			else
			{
				string tempReward = "REWARD_PET10_COST";
				int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
				goldUseLabel.text = string.Empty + tempValue;
			}
			timeLabel.text = "再抽十次";

		}
		tempSprite.spriteName = hpStr;
		// Close and OK share DecomposeClose. The draw-again button goes through DecomposeTakeTen,
		// which reuses decomposeIsHero and mConnectTime.
		if (decomposeInited == false)
		{
			UIEventListener.Get(tempTransform.FindChild("Button_Close").gameObject).onClick = DecomposeClose;
			UIEventListener.Get(tempTransform.FindChild("Button_Hero_10_Time").gameObject).onClick = DecomposeTakeTen;
			UIEventListener.Get(tempTransform.FindChild("Button_OK").gameObject).onClick = DecomposeClose;
			decomposeInited = true;
		}
	}

	void DecomposeClose(GameObject go)
	{
		DecomposePanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Despite its name, this repeats the count of the last draw, so a single draw repeats as a
	/// single draw. It goes through the normal gold handler, which means the balance check and pay
	/// confirmation still apply.
	/// </summary>
	void DecomposeTakeTen(GameObject go)
	{
		DecomposeClose (null);
		if(decomposeIsHero == true)
		{
			if(mConnectTime == 1)
			{
				BtnCallback_Gold_Hero_One(null);
			}else
			{
				BtnCallback_Gold_Hero_10(null);
			}
		}else
		{
			if(mConnectTime == 1)
			{
				BtnCallback_Gold_Pet_One(null);
			}else
			{
				BtnCallback_Gold_Pet_10(null);
			}
		}
	}

    #region Unity回调

    /// <summary>
    /// Wires every button once for the lifetime of the component. NGUI's onClick is a single
    /// delegate, so each assignment replaces any earlier handler.
    /// </summary>
    void Awake()
    {
		UIEventListener.Get(mButton_Close.gameObject).onClick = BtnCallback_Close;

		UIEventListener.Get(mButton_Lottery_OK.gameObject).onClick = BtnCallback_Lottery_OK;
		UIEventListener.Get(mButton_Gold_Hero_One.gameObject).onClick = BtnCallback_Gold_Hero_One;
		UIEventListener.Get(mButton_Gold_Hero_10.gameObject).onClick = BtnCallback_Gold_Hero_10;
		UIEventListener.Get(mButton_Gold_Pet_One.gameObject).onClick = BtnCallback_Gold_Pet_One;
		UIEventListener.Get(mButton_Gold_Pet_10.gameObject).onClick = BtnCallback_Gold_Pet_10;

		UIEventListener.Get(mButton_Fame_Low.gameObject).onClick = BtnCallback_Fame_Low;
		UIEventListener.Get(mButton_Fame_Medium.gameObject).onClick = BtnCallback_Fame_Medium;
		UIEventListener.Get(mButton_Fame_High.gameObject).onClick = BtnCallback_Fame_High;
		UIEventListener.Get(mButton_Tag_Gold.gameObject).onClick = BtnCallback_Fame_Gold;
		UIEventListener.Get(mButton_Tag_HeroPointExchange.gameObject).onClick = BtnCallback_HeroPointExchange;
		
		UIEventListener.Get(mButton_Hero_Free.gameObject).onClick = BtnCallback_FreeHero;
		UIEventListener.Get(mButton_Pet_Free.gameObject).onClick = BtnCallback_FreePet;
        UIEventListener.Get(mFameDetailLow).onClick = BtnCallback_FameLowDetail;
        UIEventListener.Get(mFameDetailMedium).onClick = BtnCallback_FameMediumDetail;
        UIEventListener.Get(mFameDetailHigh).onClick = BtnCallback_FameHighDetail;

        UIEventListener.Get(retakeButton.gameObject).onClick = BtnCallback_Retake;
        UIEventListener.Get(decomposeButton.gameObject).onClick = BtnCallback_Decompose;

        UIEventListener.Get(mButtonFameDetailClose.gameObject).onClick = BtnCallback_FameDetailClose;
    }

    public void BtnCallback_FameDetailClose(GameObject obj)
    {
        mFameDetailContentPanel.SetActive(false);
    }

    /// <summary>
    /// Builds the prize list for a fame tier. It reads the array stored under key in the lottery
    /// static data and resolves each entry's type and id to an item name. An empty array gives an
    /// empty string.
    /// </summary>
    public string GetFameLotteryDetail(string key)
    {
        JsonData tempData = KGameData.sJsObjData_Lottery_Data[key];
        StringBuilder tempDetail = new StringBuilder();
        int tempMax = tempData.Count;
        for (int i = 0; i < tempMax; ++i)
        {
            int tempType = tempData[i]["type"].toInt();
            int tempID = tempData[i]["id"].toInt();

            string tempName = CharInventoryData.sGetInventoryItemName((KGameDefine.InventoryType)tempType, tempID);

            // Newlines go only between names. For example, three entries produce "A\nB\nC" with no
            // trailing newline.
            if (i > 0)
            {
                tempDetail.Append("\n");
            }

            tempDetail.Append(tempName);
        }
        return tempDetail.ToString();
    }

    /// <summary>
    /// The three detail handlers differ only in the tier key. Each one resets the drag panel so the
    /// list starts scrolled to the top.
    /// </summary>
    public void BtnCallback_FameLowDetail(GameObject obj)
    {
        mFameDetailContentPanel.SetActive(true);
        mFameDetailDragPanel.ResetPosition();
        string tempKey = "fame_low_weight";
        mLabel_FameDetail.text = GetFameLotteryDetail(tempKey);
    }

    public void BtnCallback_FameMediumDetail(GameObject obj)
    {
        mFameDetailContentPanel.SetActive(true);
        mFameDetailDragPanel.ResetPosition();

        string tempKey = "fame_medium_weight";
        mLabel_FameDetail.text = GetFameLotteryDetail(tempKey);
    }

    public void BtnCallback_FameHighDetail(GameObject obj)
    {
        mFameDetailContentPanel.SetActive(true);
        mFameDetailDragPanel.ResetPosition();

        string tempKey = "fame_high_weight";
        mLabel_FameDetail.text = GetFameLotteryDetail(tempKey);
    }

    #endregion
    /// <summary>
    /// Gold tab: selects its tag, hides the fame panel and the exchange window, and shows the gold
    /// panel.
    /// </summary>
    public void BtnCallback_Fame_Gold(GameObject obj)
    {
        mButton_Tag_Gold.GetComponent<KTagButton>().SetSelect(true);
		mButton_Tag_HeroPointExchange.GetComponent<KTagButton>().SetSelect(false);
        mFamePanel.SetActive(false);
        mGoldPanel.SetActive(true);
		exchangeWindow.gameObject.SetActive (false);
	}
    
	//请求魂晶拓展市场数据
	public void BtnCallback_HeroPointExchange(GameObject go)
	{
		// Configuration for the hero-point market. The enter, buy and refresh requests all use the
		// HERO_POINT_EXCHANGE actions, and hasClose is false so the window stays embedded in this
		// panel.
		ExchangeWindow.ExchangeData data = new ExchangeWindow.ExchangeData()
			{
				currency_name = "heropoint",
				hasClose = false,
				market_name = "魂晶兑换市场",
				enter_action = NetAction.HERO_POINT_EXCHANGE_ENTER,
				buy_action = NetAction.HERO_POINT_EXCHANGE_BUY,
				refresh_action = NetAction.HERO_POINT_EXCHANGE_REFRESH,
			};

		// ExchangeWindow calls AfterExchange with the new hero-point balance and
		// ExchangeWindowSuccess with the enter data. It calls GetExchangeRefreshGold to price a
		// refresh; REFRESH_HEROPOINT_SHOP is the persisted confirmation key it receives.
		exchangeWindow.InitWindow(mConnectPanel,
		                          data,
		                          new AfterGetCurrency(AfterExchange),
		                          new CallbackWithJson(ExchangeWindowSuccess),
                                  new CallbackWithInt(GetExchangeRefreshGold),
                                  Local_Persist_Key.REFRESH_HEROPOINT_SHOP
		                          );
	}

    public int GetExchangeRefreshGold()
    {
        return KGameData.sJsObjData_GameStaticValues["HEROPOINT_EXCHANGE_GOLD"].toInt();
    }
	
	/// <summary>
	/// The hero-point balance appears in mLabel_Fame, so that label is refreshed here.
	/// </summary>
	void AfterExchange(int new_currency)
	{
		ValvaVio_Caches.sCharData.mHeroPoint = new_currency;
		UpdateCurrencyLabel();
	}

	/// <summary>
	/// Runs when the exchange data arrives. Only at that point does the view switch to the exchange
	/// tab, after the character data is reloaded. It flags the inventory for reload because
	/// exchanges can add items.
	/// </summary>
	void ExchangeWindowSuccess(JsonData data)
	{
		ValvaVio_Caches.sCharData.InitByJsonData(data);
		mButton_Tag_Gold.GetComponent<KTagButton>().SetSelect(false);
		mButton_Tag_HeroPointExchange.GetComponent<KTagButton>().SetSelect(true);
		mFamePanel.SetActive(false);
		mGoldPanel.SetActive(false);
		exchangeWindow.gameObject.SetActive(true);
		MainPanelRefresh();
		Summer_Cache.inventoryData.mReloadFlag = true;
	}

	void MainPanelRefresh()
	{
		transform.FindChild("Anchor").FindChild("main").GetComponent<UIPanel>().Refresh();
	}

    /// <summary>
    /// Fame tab, with a level gate. The threshold is REWARD_HONOR_LEVEL minus 1, while the message
    /// shows the unmodified value. For example, with a value of 20 the threshold is 19 and the
    /// message says 20: level 18 is blocked and level 19 passes. The three fame button captions are
    /// localized only once.
    /// </summary>
    public void BtnCallback_Fame_Fame(GameObject obj)
    {
        int tempHonorLevel = KGameData.sJsObjData_GameStaticValues["REWARD_HONOR_LEVEL"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel < tempHonorLevel)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", string.Empty + (tempHonorLevel + 1)));
            return;
        }
        mButton_Tag_Gold.GetComponent<KTagButton>().SetSelect(false);
		mButton_Tag_HeroPointExchange.GetComponent<KTagButton>().SetSelect(false);
        mGoldPanel.SetActive(false);
        mFamePanel.SetActive(true);
		exchangeWindow.gameObject.SetActive (false);
        if (initedFamePanel == false)
        {
            Transform tempFameTransform = transform.FindChild("Anchor").FindChild("main").FindChild("centerObjs").FindChild("Lottery_Fame");

            UILabel[] ulls = {  tempFameTransform.FindChild("Low").FindChild("Button_Lottery").GetComponentInChildren<UILabel>(),
                                 tempFameTransform.FindChild("Medium").FindChild("Button_Lottery").GetComponentInChildren<UILabel>(),
                                 tempFameTransform.FindChild("High").FindChild("Button_Lottery").GetComponentInChildren<UILabel>()};
            string[] strs = { "S_EXCHANGE_FAME", "S_EXCHANGE_FAME", "S_EXCHANGE_FAME" };
            KMulLanguage.sSetLabelText(ulls, strs);
            initedFamePanel = true;
        }
    }

    #region 请求抽奖
    /// <summary>
    /// The free hero draw sends the request directly, with no local cost check, no pay confirmation
    /// and no failure callback.
    /// </summary>
    void BtnCallback_FreeHero(GameObject go)
    {
        mConnectCurrencyType = KGameDefine.CurrencyType.GOLD;
        mFreeType = 0;
        mConnectType = 0;
        mConnectTime = 1;
        mConnectPanel.Connect(NetAction.LOTTERY, GNID_Lottery, NCDCallback_Lottery);
    }

    void BtnCallback_FreePet(GameObject go)
    {
        mConnectCurrencyType = KGameDefine.CurrencyType.GOLD;
        mFreeType = 1;
        mConnectType = 1;
        mConnectTime = 1;
        mConnectPanel.Connect(NetAction.LOTTERY, GNID_Lottery, NCDCallback_Lottery);
    }

    /// <summary>
    /// Paid single hero draw. If gold is below REWARD_SOUL_COST (for example a cost of 280 and a
    /// balance of 279), the lack-gold dialog is shown and nothing is sent. Otherwise the request
    /// fields are set first, because the confirmation runs Lottery later and GNID_Lottery reads
    /// them at that time.
    /// </summary>
    public void BtnCallback_Gold_Hero_One(GameObject obj)
    {
        string tempReward = "REWARD_SOUL_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (ValvaVio_Caches.sCharData.mGold < tempValue)
        {
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }

        mFreeType = -1;
        mConnectCurrencyType = KGameDefine.CurrencyType.GOLD;
        mConnectType = 0;
        mConnectTime = 1;
        KCoreManager.sGetConnectPanel().GetPayConfirmPanel().OpenOnce(Local_Persist_Key.LOTTERY_PAY_CONFIRM, "确定花费[ffd700]" + tempValue + KGameDefine.GOLD_NAME + "[-]求将吗?", Lottery);
    }

    /// <summary>
    /// Runs after the pay confirmation. Lottery_Failed closes the confirmation again when the
    /// request fails; the success path closes it in NCDCallback_Lottery.
    /// </summary>
    void Lottery()
    {
        mConnectPanel.Connect(NetAction.LOTTERY, GNID_Lottery, NCDCallback_Lottery, Lottery_Failed);
    }

    /// <summary>
    /// Same as the single hero draw, except that it uses the ten-draw cost key and a count of 10.
    /// </summary>
    public void BtnCallback_Gold_Hero_10(GameObject obj)
    {
        string tempReward = "REWARD_SOUL10_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (ValvaVio_Caches.sCharData.mGold < tempValue)
        {
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }

        mFreeType = -1;
        mConnectCurrencyType = KGameDefine.CurrencyType.GOLD;
        mConnectType = 0;
        mConnectTime = 10;
        KCoreManager.sGetConnectPanel().GetPayConfirmPanel().OpenOnce(Local_Persist_Key.LOTTERY_PAY_CONFIRM, "确定花费[ffd700]" + tempValue + KGameDefine.GOLD_NAME + "[-]求将10次吗?", Lottery);
    }

    /// <summary>
    /// Pet draws use a separate confirmation key, LOTTERY_PET_PAY_CONFIRM, so the pay confirmation
    /// state is stored apart from that of hero draws.
    /// </summary>
    public void BtnCallback_Gold_Pet_One(GameObject obj)
    {
        string tempReward = "REWARD_PET_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (ValvaVio_Caches.sCharData.mGold < tempValue)
        {
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }

        mFreeType = -1;
        mConnectCurrencyType = KGameDefine.CurrencyType.GOLD;
        mConnectType = 1;
        mConnectTime = 1;
        KCoreManager.sGetConnectPanel().GetPayConfirmPanel().OpenOnce(Local_Persist_Key.LOTTERY_PET_PAY_CONFIRM, "确定花费[ffd700]" + tempValue + KGameDefine.GOLD_NAME + "[-]召宠吗?", Lottery);
    }

    #region 分解，再抽
    /// <summary>
    /// Sells the low-rarity results of the last gold draw. With no ids collected it only shows a
    /// "cannot decompose" message, naming hero or pet from mConnectType. Otherwise it first closes
    /// the result view with BtnCallback_Lottery_OK and then sends the slot ids.
    /// </summary>
    public void BtnCallback_Decompose(GameObject obj)
    {
		if(tenLotteryTempSellID.Count <= 0)
		{
            string tempTypeName = "武将";
            if (mConnectType != 0)
            {
                tempTypeName = "宠物";
            }
			KCoreManager.sGetConnectPanel().mSimpleMessageDialog.SimpleShow("该" + tempTypeName + "不可分解!");
			return;
		}
		BtnCallback_Lottery_OK(null);
		SimpleJSON.JSONClass param = new SimpleJSON.JSONClass();
		for(int i = 0; i < tenLotteryTempSellID.Count; ++i)
		{
			// Indexing SimpleJSON by position fills the sid_list array in the order the ids were
			// collected.
			param["sid_list"][i].AsInt = tenLotteryTempSellID[i];
		}
		KCoreManager.sGetConnectPanel().ConnectWithStr(NetAction.LOTTERY_SELL_HERO, param.ToJsonString(), NCDCallback_OneKeySell);
	}
	/// <summary>
	/// Sell reply. For hero draws it reads add_hero_point and reloads the character data; for pet
	/// draws it reads add_pet_feed and flags the pet cache. For any other currency the amount stays
	/// 0 and the hero layout is used, but FXTrigger shows the decompose button only for gold draws.
	/// </summary>
	void NCDCallback_OneKeySell(JsonData data)
	{
		Summer_Cache.inventoryData.mReloadFlag = true;
		int sellGet = 0;
		bool isHero = true;
		if(mConnectCurrencyType == KGameDefine.CurrencyType.GOLD)
		{
			if(mConnectType == 0)
			{
				sellGet = data["add_hero_point"].toInt();
				ValvaVio_Caches.sCharData.InitByJsonData(data);
			}else
			{
				sellGet = data["add_pet_feed"].toInt();
				isHero = false;
				Summer_Cache.petCache.mReloadFlag = true;
			}
		}
		OpenDecompsePanel(sellGet,isHero);
	}

    /// <summary>
    /// Closes the result view and repeats the last gold request through its button handler, so the
    /// balance check and confirmation run again. For fame draws it only closes the result view.
    /// </summary>
    public void BtnCallback_Retake(GameObject obj)
    {
		BtnCallback_Lottery_OK (null);
		if (mConnectCurrencyType == KGameDefine.CurrencyType.GOLD) 
		{
            if (mConnectType == 0)
            {
                if (mConnectTime == 1)
                {
                    BtnCallback_Gold_Hero_One(null);
                }
                else
                {
                    BtnCallback_Gold_Hero_10(null);
                }
            }
            else if (mConnectType == 1)
            {
                if (mConnectTime == 1)
                {
                    BtnCallback_Gold_Pet_One(null);
                }
                else
                {
                    BtnCallback_Gold_Pet_10(null);
                }
            }
		}
    }

    #endregion

    /// <summary>
    /// Paid ten-pet draw. It uses REWARD_PET10_COST, pet type 1 and a count of 10, behind the pet
    /// pay confirmation.
    /// </summary>
    public void BtnCallback_Gold_Pet_10(GameObject obj)
    {
        string tempReward = "REWARD_PET10_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (ValvaVio_Caches.sCharData.mGold < tempValue)
        {
            mConnectPanel.messageDialog.ShowLackGold();
            return;
        }

        mFreeType = -1;
        mConnectCurrencyType = KGameDefine.CurrencyType.GOLD;
        mConnectType = 1;
        mConnectTime = 10;
        KCoreManager.sGetConnectPanel().GetPayConfirmPanel().OpenOnce(Local_Persist_Key.LOTTERY_PET_PAY_CONFIRM, "确定花费[ffd700]" + tempValue + KGameDefine.GOLD_NAME + "[-]召宠10次吗?", Lottery);
    }

    /// <summary>
    /// Fame draws check the arena fame balance against the tier cost and send at once, with no
    /// confirmation. Low is tier 0, medium is 1 and high is 2.
    /// </summary>
    public void BtnCallback_Fame_Low(GameObject obj)
    {
        string tempReward = "REWARD_LOW_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (Summer_Cache.arenaCache.fame < tempValue)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_K_NOT_ENOUGH",KGameDefine.FAME_NAME));
            return;
        }

        mConnectCurrencyType = KGameDefine.CurrencyType.FAME;
        mConnectType = 0;
        mConnectPanel.Connect(NetAction.LOTTERY, GNID_Lottery, NCDCallback_Lottery);
    }

    public void BtnCallback_Fame_Medium(GameObject obj)
    {
        string tempReward = "REWARD_MIDDLE_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (Summer_Cache.arenaCache.fame < tempValue)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_K_NOT_ENOUGH", KGameDefine.FAME_NAME));
            return;
        }

        mConnectCurrencyType = KGameDefine.CurrencyType.FAME;
        mConnectType = 1;
        mConnectPanel.Connect(NetAction.LOTTERY, GNID_Lottery, NCDCallback_Lottery);
    }

    public void BtnCallback_Fame_High(GameObject obj)
    {
        string tempReward = "REWARD_SENIOR_COST";
        int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
        if (Summer_Cache.arenaCache.fame < tempValue)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("M_K_NOT_ENOUGH", KGameDefine.FAME_NAME));
            return;
        }

        mConnectCurrencyType = KGameDefine.CurrencyType.FAME;
        mConnectType = 2;
        mConnectPanel.Connect(NetAction.LOTTERY, GNID_Lottery, NCDCallback_Lottery);
    }
	#endregion

    #region 公共方法实现
    /// <summary>
    /// Entry point from the owning screen. The level threshold is REWARD_SOUL_LEVEL minus 1, the
    /// same offset used for the fame gate. The panel stays inactive until NCDCallback_GetData runs.
    /// </summary>
    public void OpenPanel(CommCallback closeCallback)
    {
        int tempHeroLevel = KGameData.sJsObjData_GameStaticValues["REWARD_SOUL_LEVEL"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel < tempHeroLevel)
        {
            mConnectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_MODULE_LEVEL_REQUIRE", string.Empty + (tempHeroLevel + 1)));
            return;
        }

        mCloseCallback = closeCallback;
		mConnectPanel.Connect(NetAction.GET_LOTTERY_DATA, null, NCDCallback_GetData);
    }

    public void ClosePanel()
    {
        BtnCallback_Close(null);
    }
    #endregion

    /// <summary>
    /// Runs when the lottery data arrives. It activates and localizes the panel, resets it through
    /// InitPanel, and starts the free-draw timers from hero_free_ts and pet_free_ts. It also sets
    /// the guarantee hints and moves the newbie guide steps forward.
    /// </summary>
    void NCDCallback_GetData(JsonData jsonData)
    {
        gameObject.SetActive(true);

        Transform tempAnchorTF = transform.FindChild("Anchor").FindChild("main");
        UILabel[] ulls = { tempAnchorTF.FindChild("Title").GetComponentInChildren<UILabel>(),
                             tempAnchorTF.FindChild("centerObjs").FindChild("Button_Gold_Tag").GetComponentInChildren<UILabel>(),
                             tempAnchorTF.FindChild("centerObjs").FindChild("Button_Fame_Tag").GetComponentInChildren<UILabel>()};
        string[] strs = { "S_TITLE_LOTTERY", "S_HERO_LOTTERY", "S_HERO_FAME"};
        KMulLanguage.sSetLabelText(ulls, strs);
        InitPanel();

        mHeroFreeTS = jsonData["hero_free_ts"].toInt();
        mPetFreeTS = jsonData["pet_free_ts"].toInt();
        UpdateFreeButtons();

        // The pet level threshold uses the same minus-one offset, and the hint label shows the
        // configured value. For example, REWARD_PET_LEVEL 15 gives a threshold of 14 and a label
        // showing 15.
        int tempPetLvl = KGameData.sJsObjData_GameStaticValues["REWARD_PET_LEVEL"].toInt() - 1;
        mLabel_PetLotteryLevelLmitHint.text = KMulLanguage.sGetText("S_PET_LOTTERY_LEVEL_REQIRE", (tempPetLvl + 1).ToString());
        {
            string tempKey = string.Empty;
            if (ValvaVio_Caches.sCharData.mLevel < tempPetLvl)
            {
                mPetLevelLimitBlackHint.gameObject.SetActive(true);
                petExpertRemainTimeHint.gameObject.SetActive(false);
            }
            else
            {
                mPetLevelLimitBlackHint.gameObject.SetActive(false);
                tempKey = "pet_expert_time";
                // Reset before reading, so a reply without pet_expert_time hides the pet guarantee
                // hint.
                petExpertMaxTime = 0;
                if (jsonData.Contains(tempKey))
                {
                    petExpertMaxTime = jsonData[tempKey].toInt();
                }
                if (petExpertMaxTime > 0)
                {
                    petExpertRemainTimeHint.gameObject.SetActive(true);
                    petExpertRemainTimeHint.text = "求宠[ffff00]" + petExpertMaxTime + "次[-]必得高级宠物" + KGameDefine.LABEL_COLOR_RARE_PURPLE + "(紫色)";
                }
                else
                {
                    petExpertRemainTimeHint.gameObject.SetActive(false);
                }
            }
        }

        mLabel_Gold.panel.Refresh();
        {
            string tempKey = "expert_time";
            // Reset before reading, so a reply without expert_time hides the hero guarantee hint
            // and UpdateExpertHeroRemainNum hides the counter.
            expertMaxTime = 0;
            if (jsonData.Contains(tempKey))
            {
                expertMaxTime = jsonData[tempKey].toInt();
            }
            if (expertMaxTime > 0)
            {
                mLabel_ExpertRemainTimeHint.gameObject.SetActive(true);
                mLabel_ExpertRemainTimeHint.text = KMulLanguage.sGetText("M_LOTTERY_HERO_PURPLE_HINT", expertMaxTime.ToString(), KGameDefine.LABEL_COLOR_RARE_PURPLE);
            }
            else
            {
                mLabel_ExpertRemainTimeHint.gameObject.SetActive(false);
            }
        }

        UpdateExpertHeroRemainNum(jsonData);

        {
			string[] argv = null;
            // Each block closes one guide step and opens the next one on the matching free button:
            // the free hero button first, then the free pet button.
            mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickLotteryPanel);
			mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_LotteryFreeHero,
                                                                   argv,
				                                                   mButton_Hero_Free.gameObject);
        }
        {
			string[] argv = null;
            mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickLotteryForPet);
            mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickFreeLotteryPet,
                                                                   argv,
                                                                   mButton_Pet_Free.gameObject);
        }

		exchangeWindow.gameObject.SetActive (false);
	}

    /// <summary>
    /// Shows how many draws remain before a guaranteed purple draw. The count is max minus
    /// expert_num minus 1. For example, with a max of 10 and 7 draws done the label says 2 remain,
    /// and with 9 done it says this draw is guaranteed. It uses the max values set in
    /// NCDCallback_GetData, and it also runs on every lottery reply.
    /// </summary>
    void UpdateExpertHeroRemainNum(JsonData jsonData)
    {
        int expertNum = 0;
        {
            string tempKey = "expert_num";
            if (jsonData.Contains(tempKey))
            {
                expertNum = jsonData[tempKey].toInt();
            }
        }

        if (expertMaxTime > 0)
        {
            labelExpertRemainNum.transform.parent.gameObject.SetActive(true);
            if (expertMaxTime - expertNum == 1)
            {
                labelExpertRemainNum.text = "本次必出高级将魂" + KGameDefine.LABEL_COLOR_RARE_PURPLE + "(紫色)";
            }
            else
            {
                labelExpertRemainNum.text = "还剩[ffff00]" + (expertMaxTime - expertNum - 1) + "[-]次得高级将魂" + KGameDefine.LABEL_COLOR_RARE_PURPLE + "(紫色)";
            }
        }
        else
        {
            labelExpertRemainNum.transform.parent.gameObject.SetActive(false);
        }


        // The pet counter is hidden first. It is shown only when the player has reached the pet
        // level threshold and petExpertMaxTime is positive, with per_expert_num treated as 0 when
        // missing.
        petExpertRemainNum.transform.parent.gameObject.SetActive(false);
        int tempPetLvl = KGameData.sJsObjData_GameStaticValues["REWARD_PET_LEVEL"].toInt() - 1;
        if (ValvaVio_Caches.sCharData.mLevel >= tempPetLvl)
        {
            int perExpertNum = 0;
            {
                string tempKey = "per_expert_num";
                if (jsonData.Contains(tempKey))
                {
                    perExpertNum = jsonData[tempKey].toInt();
                }
            }
            if (petExpertMaxTime > 0)
            {
                petExpertRemainNum.transform.parent.gameObject.SetActive(true);
                if (petExpertMaxTime - perExpertNum == 1)
                {
                    petExpertRemainNum.text = "本次必出高级宠物" + KGameDefine.LABEL_COLOR_RARE_PURPLE + "(紫色)";
                }
                else
                {
                    petExpertRemainNum.text = "还剩[ffff00]" + (petExpertMaxTime - perExpertNum - 1) + "[-]次得高级宠物" + KGameDefine.LABEL_COLOR_RARE_PURPLE + "(紫色)";
                }
            }
        }
    }

	/// <summary>
	/// Returns the panel to the gold tab. It hides the results and fame detail, removes old result
	/// icons and updates the balances. It also clears the effect timer and the stored reply, so an
	/// effect still pending from an earlier session cannot fire FXTrigger. Gold button captions are
	/// localized only once.
	/// </summary>
	void InitPanel()
	{
        mFameDetailContentPanel.gameObject.SetActive(false);
		mLotteryTakePanel.SetActive(false);
		mFamePanel.SetActive(false);
		mGoldPanel.SetActive(true);

		if (initedGoldPanel == false)
		{
            Transform tempGoldTransform = transform.FindChild("Anchor").FindChild("main").FindChild("centerObjs").FindChild("Lottery_Gold");

            UILabel[] ulls = {  tempGoldTransform.FindChild("Hero").FindChild("Button_Hero_One_Time").GetComponentInChildren<UILabel>(),
                                 tempGoldTransform.FindChild("Hero").FindChild("Button_Hero_10_Time").GetComponentInChildren<UILabel>(),
                                 tempGoldTransform.FindChild("Pet").FindChild("Button_Pet_One_Time").GetComponentInChildren<UILabel>(),
                                 tempGoldTransform.FindChild("Pet").FindChild("Button_Pet_10_Time").GetComponentInChildren<UILabel>()};
            string[] strs = { "S_COST_GOLD_TAKE_HERO", "S_COST_GOLD_TAKE_HERO_10", "S_COST_GOLD_TAKE_PET", "S_COST_GOLD_TAKE_PET_10" };
            KMulLanguage.sSetLabelText(ulls, strs);

            UILabel tempPetLvlLimitL = tempGoldTransform.FindChild("Pet").FindChild("LEVEL_LIMIT_BLACK_PANEL").GetComponentInChildren<UILabel>();
            tempPetLvlLimitL.text = KMulLanguage.sGetText("M_PET_ALLOW_TAKE_LEVEL", "15");
			initedGoldPanel = true;
		}

		mButton_Tag_Gold.GetComponent<KTagButton>().SetSelect(true);
		mButton_Tag_HeroPointExchange.GetComponent<KTagButton>().SetSelect(false);

		mLotteryItemBase.gameObject.SetActive(false);

		DestoryGridChilds();

		UpdateCurrencyLabel();
        mFX_Hero_Particle.Stop();
        mStartPlayFX = false;
        mPlayAnimTime = 0f;
        mGO_AnimBlack.SetActive(false);

        mIsInLotteryAnim = false;
        mLotterSuccessJsonData = null;
	}

    /// <summary>
    /// Timer for the result reveal. NCDCallback_Lottery sets it, Update advances it, and InitPanel
    /// clears it.
    /// </summary>
    bool mStartPlayFX = false;
    float mPlayAnimTime = 0f;

    /// <summary>
    /// Runs only while the panel is active. It refreshes the free-draw countdowns every frame. The
    /// timer check clears mStartPlayFX before calling FXTrigger, so each reply reveals its results
    /// only once.
    /// </summary>
    void Update()
    {
        if (gameObject.activeSelf)
        {
            UpdateFreeButtons();
            if(mStartPlayFX)
            {
                mPlayAnimTime += Time.deltaTime;
                if (mPlayAnimTime >= ANIM_PLAY_MAX)
                {
                    mStartPlayFX = false;
                    FXTrigger(null);
                }
            }
        }
    }

    /// <summary>
    /// The time remaining is the stored timestamp minus now. At zero or below, the button is
    /// enabled with the free text. Otherwise it is disabled and shows the countdown; for example, a
    /// timestamp 90 seconds ahead shows 90 seconds in the colon format.
    /// </summary>
    void UpdateFreeButtons()
    {
        int tempRemainSec = mHeroFreeTS - XSGameUtil.sGetNowTimestamp();
        string tempRemainText = KUtil.sParseTimeSeconds(tempRemainSec, KUtil.PaseTSFormat.Colon);
        if (tempRemainSec <= 0)
        {
            mLabel_Hero_FreeHint.text = KMulLanguage.sGetText("S_FREE_LOTTERY_HERO");
            mButton_Hero_Free.KSetIsEnable(true);
        }
        else
        {
            mLabel_Hero_FreeHint.text = KMulLanguage.sGetText("M_TIME_TO_FREE_LOTTERY", tempRemainText);
            mButton_Hero_Free.KSetIsEnable(false);
        }

        tempRemainSec = mPetFreeTS - XSGameUtil.sGetNowTimestamp();
        tempRemainText = KUtil.sParseTimeSeconds(tempRemainSec, KUtil.PaseTSFormat.Colon);
        if (tempRemainSec <= 0)
        {
            mLabel_Pet_FreeHint.text = KMulLanguage.sGetText("S_FREE_LOTTERY_PET");
            mButton_Pet_Free.KSetIsEnable(true);
        }
        else
        {
            mLabel_Pet_FreeHint.text = KMulLanguage.sGetText("M_TIME_TO_FREE_LOTTERY", tempRemainText);
            mButton_Pet_Free.KSetIsEnable(false);
        }
    }

    /// <summary>
    /// The gold label gets the gold colour prefix. mLabel_Fame shows the hero-point balance, not
    /// the arena fame.
    /// </summary>
    void UpdateCurrencyLabel()
    {
        mLabel_Gold.text = KGameDefine.LABEL_COLOR_GOLD + ValvaVio_Caches.sCharData.mGold;
		mLabel_Fame.text = string.Empty + ValvaVio_Caches.sCharData.mHeroPoint;
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive children, so only active
    /// result icons are removed.
    /// </summary>
    void DestoryGridChilds()
    {
        KRareItemIconTextureSprite[] tempInvIcons = mLotteryTakeGrid.GetComponentsInChildren<KRareItemIconTextureSprite>();
        Debug.Log("inv item num:" + tempInvIcons.Length);

        for (int i = 0; i < tempInvIcons.Length; ++i)
        {
            // Destroy only takes effect at the end of the frame. Unparenting first takes the icons
            // out of the grid at once, so a Reposition in the same frame ignores them.
            tempInvIcons[i].gameObject.transform.parent = null;
            GameObject.Destroy(tempInvIcons[i].gameObject);
        }
    }

	/// <summary>
	/// Hides the panel before the close callback runs and drops the stored reply. It then closes
	/// the close-button guide steps and lets the main scene open its own guide.
	/// </summary>
	void BtnCallback_Close(GameObject obj)
	{
        gameObject.SetActive(false);
		if (mCloseCallback != null)
		{
			mCloseCallback();
		}

        mLotterSuccessJsonData = null;

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_LotteryClose);
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_FreeLotteryPetClose);
        KCoreManager.inst.mMainSceneManager.TryToOpenMainSceneTeach();
    }

	/// <summary>
	/// Dismisses the result view. It advances the guide steps from the OK button to the close
	/// button, clears the icons, hides the overlay and stops the effect. The pet model is released
	/// here because FXTrigger creates a new one for each single pet result; the hero model is kept
	/// and reused.
	/// </summary>
	void BtnCallback_Lottery_OK(GameObject obj)
	{
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_LotteryFreeOK);
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_LotteryClose,
                                                               mButton_Close.gameObject);

        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_FreeLotteryPet_OK);
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_FreeLotteryPetClose,
                                                               mButton_Close.gameObject);

        DestoryGridChilds();
        mGO_AnimBlack.gameObject.SetActive(false);
        mLotteryTakePanel.gameObject.SetActive(false);
        mFX_Hero_Particle.Stop();

        if (mSKPetObjBase != null)
        {
            mSKPetObjBase.Release();
            mSKPetObjBase = null;
        }
	}

    #region 求将抽奖及抽奖结果处理
    /// <summary>
    /// Payload builder passed to Connect. It reads the four request fields at send time, with the
    /// currency enum sent as its integer value.
    /// </summary>
    private string GNID_Lottery()
	{
		SimpleJSON.JSONClass gbcParam = new SimpleJSON.JSONClass();
		
        gbcParam["currency_type"].AsInt = (int)mConnectCurrencyType;
        gbcParam["lottery_type"].AsInt = mConnectType;
        gbcParam["time"].AsInt = mConnectTime;
        gbcParam["free_type"].AsInt = mFreeType;
		return gbcParam.ToJsonString();
	}

    void Lottery_Failed()
    {
        KCoreManager.sGetConnectPanel().GetPayConfirmPanel().Close();
    }
    /// <summary>
    /// Lottery reply. It closes the pay confirmation, updates the guarantee counters and stores the
    /// reply for FXTrigger. It also recomputes the main-scene free-draw flag and starts the effect
    /// timer. The hero model is created once, under the black overlay on the GameUI layer, and kept
    /// hidden until FXTrigger picks a single hero result.
    /// </summary>
    private void NCDCallback_Lottery(JsonData jsonData)
    {
        KCoreManager.sGetConnectPanel().GetPayConfirmPanel().Close();
        UpdateExpertHeroRemainNum(jsonData);
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_LotteryFreeHero);
        mConnectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickFreeLotteryPet);

        mLotterSuccessJsonData = jsonData;
        mIsInLotteryAnim = true;

        //免费抽奖状态刷新
        int tempHeroTS = jsonData["hero_free_ts"].toInt();
        int tempPetTS = jsonData["pet_free_ts"].toInt();
        // The flag is set if the hero free time has passed. Otherwise it is set if the pet free
        // time has passed and the level reaches REWARD_PET_LEVEL; here the level is compared with
        // the value directly.
        ValvaVio_Caches.sLotteryAllowFreeTake = false;
        if (XSGameUtil.sGetNowTimestamp() >= tempHeroTS)
        {
            ValvaVio_Caches.sLotteryAllowFreeTake = true;
        }
        else if (XSGameUtil.sGetNowTimestamp() >= tempPetTS)
        {
            int tempPetLimitLvl = KGameData.sJsObjData_GameStaticValues["REWARD_PET_LEVEL"].toInt();
            if (ValvaVio_Caches.sCharData.mLevel >= tempPetLimitLvl)
            {
                ValvaVio_Caches.sLotteryAllowFreeTake = true;
            }
        }
        KCoreManager.inst.mMainSceneManager.UpdateModuleNumberHint();

        // A direct cast, so this throws an InvalidCastException if the assigned effect is not an
        // SKFXParticle.
        SKFXParticle tempFXParticle = (SKFXParticle)mFX_Hero_Particle;
        mFX_Hero_Particle.Stop();
        mGO_AnimBlack.SetActive(true);
        if (mSKHeroBase == null)
        {
            mSKHeroBase = new SKHeroObjBase(this, 0, 0);
            mSKHeroBase.SetLayer("GameUI");
            mSKHeroBase.SetParent(mGO_AnimBlack.transform);
            mSKHeroBase.SetTransform(new Vector3(0f, -70, -50f), Vector3.one);
        }
        mSKHeroBase.SetActive(false);

        tempFXParticle.Play();
        mStartPlayFX = true;
        mPlayAnimTime = 0f;

        // Reports paid gold draws to Umeng analytics as one purchase at the configured cost. The
        // cost key is derived from the type and count in the same way as in the button handlers.
        if(mFreeType == -1 && mConnectCurrencyType == KGameDefine.CurrencyType.GOLD)
        {
            string tempReward = "REWARD_PET10_COST";
            if(mConnectType == 0)
            {
                if(mConnectTime == 1)
                {
                    tempReward = "REWARD_SOUL_COST";
                }else
                {
                    tempReward = "REWARD_SOUL10_COST";
                }
            }
            else
            {
                if(mConnectTime == 1)
                {
                    tempReward = "REWARD_PET_COST";
                }else
                {
                    tempReward = "REWARD_PET10_COST";
                }
            }
            int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
            Umeng.GA.Buy(KGameDefine.UM_BUY_GAMBLING, 1, tempValue);
        }
        // Reset so that a later request not started by a free button is sent as paid.
        mFreeType = -1;
    }

    /// <summary>
    /// Reveals the stored reply once the effect delay ends, and expects mLotterSuccessJsonData to
    /// have been set by NCDCallback_Lottery. It sets the buttons for the currency, lays out one or
    /// many items, and turns the result entries into icons. It also updates balances, caches and
    /// the free timestamps, and shows a 3D model when exactly one hero or pet was drawn.
    /// </summary>
    public void FXTrigger(SKFXEvent tEvent)
    {
		mLotteryTakePanel.gameObject.SetActive(true);
		mButton_Lottery_OK.KSetButtonLabel(KMulLanguage.sGetText("S_CONFIRM"));

		Transform tempBGTF = mLotteryTakeGrid.transform.parent.FindChild("FrameBG");

		// Recorded on first use, before any single-item layout changes the grid, so later
		// multi-item results can go back to these values.
		if(mGridOrgPos == Vector3.zero)
		{
			mGridOrgPos = mLotteryTakeGrid.transform.localPosition;
			mAwardPaneOrgScale = tempBGTF.localScale;
		}

		bool tempIsOnlyOne = false;
        // Fame draws always yield one item, whatever mConnectTime holds.
        if (mConnectTime == 1 || mConnectCurrencyType == KGameDefine.CurrencyType.FAME)
        {
			tempIsOnlyOne = true;
		}

		Transform tempButtonOKTF = mButton_Lottery_OK.transform;
		if(mConnectCurrencyType == KGameDefine.CurrencyType.GOLD)
		{
			retakeButton.gameObject.SetActive(true);
			decomposeButton.gameObject.SetActive(true);
			// With retake and decompose showing, OK moves to x 400. Fame results hide both buttons
			// and move OK to x 200.
			tempButtonOKTF.localPosition = KUtil.sResetVectorX(tempButtonOKTF.localPosition,400f);
			UILabel tempHint = decomposeButton.transform.FindChild("hint_Label").GetComponent<UILabel>();
			tempHint.text = "(直接分解蓝色及以下武将)";
            if (mConnectType == 0)
            {
                if (mConnectTime == 1)
                {
                    retakeLabel.text = "再抽一次";
                    string tempReward = "REWARD_SOUL_COST";
                    int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
                    retakeGold.text = string.Empty + tempValue;
                }
                else
                {
                    retakeLabel.text = "再抽十次";
                    string tempReward = "REWARD_SOUL10_COST";
                    int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
                    retakeGold.text = string.Empty + tempValue;
                }
            }
            else if (mConnectType == 1)
            {
                tempHint.text = "(直接分解蓝色及以下宠物)";
                if (mConnectTime == 1)
                {
                    retakeLabel.text = "再抽一次";
                    string tempReward = "REWARD_PET_COST";
                    int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
                    retakeGold.text = string.Empty + tempValue;
                }
                else
                {
                    retakeLabel.text = "再抽十次";
                    string tempReward = "REWARD_PET10_COST";
                    int tempValue = KGameData.sJsObjData_GameStaticValues[tempReward].toInt();
                    retakeGold.text = string.Empty + tempValue;
                }
            }
		}else
		{
			retakeButton.gameObject.SetActive(false);
			decomposeButton.gameObject.SetActive(false);
			tempButtonOKTF.localPosition = KUtil.sResetVectorX(tempButtonOKTF.localPosition,200f);
		}

		if(tempIsOnlyOne == true)
		{
			// A single item is centred at (-2, -210, 0) with the frame set to 240 by 240.
			// Multi-item results restore the recorded values.
			mLotteryTakeGrid.transform.localPosition = new Vector3(-2,-210,0);
			tempBGTF.localScale = KUtil.sResetVector(tempBGTF.localScale,240f,240f);
		}
		else
		{
			mLotteryTakeGrid.transform.localPosition = mGridOrgPos;
			tempBGTF.localScale = mAwardPaneOrgScale;
		}


		JsonData tempData = mLotterSuccessJsonData;
        mLotteryItemBase.gameObject.SetActive(true);
		// The result layout is chosen from the currency type in the reply, while the buttons above
		// follow mConnectCurrencyType.
		KGameDefine.CurrencyType tempCurType = (KGameDefine.CurrencyType)tempData["currency_type"].toInt();

        List<KGameDefine.KInvItemSimpleObject> tempInvItems = new List<KGameDefine.KInvItemSimpleObject>();

        //extra use
        bool tempIsHeroOneGambling = false;
        int tempGamblingHeroID = 0;

        bool tempIsPetOneGambling = false;
        int tempGamblingPetID = 0;

		// Rarity cut-off for decompose. A result with rare 1 is added to tenLotteryTempSellID and
		// one with rare 2 is not. Pets use their own table's rarity.
		int tempMaxRare = 1;
		if(tempCurType == KGameDefine.CurrencyType.GOLD)
		{
            // Cleared on each gold result, so decompose only sells items from the latest draw.
            tenLotteryTempSellID.Clear();
			JsonData tempLotteryArrData = tempData["lottery_data_arr"];
            //更新金币及声望
            ValvaVio_Caches.sCharData.InitByJsonData(tempData);
            for (int i = 0; i < tempLotteryArrData.Count; ++i)
            {                    
                int tempSlotID = tempLotteryArrData[i]["slot_id"].toInt();
                KGameDefine.InventoryType tempType = (KGameDefine.InventoryType)tempLotteryArrData[i]["type"].toInt();
                int tempDataID = tempLotteryArrData[i]["id"].toInt();
				int tempRare = KGameData.sJSData_HeroData[tempDataID]["rare"].toInt();
				if(tempType == KGameDefine.InventoryType.HERO)
				{
					if(tempRare <= tempMaxRare)
					{
						tenLotteryTempSellID.Add(tempSlotID);
					}
				}
				else if(tempType == KGameDefine.InventoryType.PET)
				{
					tempRare = KGameData.sJSData_PetData[tempDataID]["rare"].toInt();
					if(tempRare <= tempMaxRare)
					{
						tenLotteryTempSellID.Add(tempSlotID);
					}
				}
                
                KGameDefine.KInvItemSimpleObject tempItem = new KGameDefine.KInvItemSimpleObject();
                tempItem.mInvType = tempType;
                tempItem.mID = tempDataID;
                tempInvItems.Add(tempItem);

                // Only a one-entry result marks a model for display; ten-draw results show icons
                // only.
                if (tempLotteryArrData.Count == 1)
                {
                    if (tempType == KGameDefine.InventoryType.HERO)
                    {
                        tempGamblingHeroID = tempDataID;
                        tempIsHeroOneGambling = true;
                    }
                    else if (tempType == KGameDefine.InventoryType.PET)
                    {
                        tempGamblingPetID = tempDataID;
                        tempIsPetOneGambling = true;
                    }
                }
            }
		}else if(tempCurType == KGameDefine.CurrencyType.FAME)
		{
			// A fame reply carries a single item in item_type and item_id, plus the new fame
			// total, which is written to the arena cache.
			KGameDefine.InventoryType tempType = (KGameDefine.InventoryType)tempData["item_type"].toInt();
			int tempID = tempData["item_id"].toInt();

            KGameDefine.KInvItemSimpleObject tempItem = new KGameDefine.KInvItemSimpleObject();
            tempItem.mInvType = tempType;
            tempItem.mID = tempID;
            tempInvItems.Add(tempItem);


            int tempFame = tempData["fame"].toInt();
            Summer_Cache.arenaCache.fame = tempFame;
		}

        for (int i = 0; i < tempInvItems.Count; ++i)
        {
            // Each result clones the template, which is active only while cloning and is hidden
            // again once all clones exist.
            GameObject tempObj = (GameObject)Instantiate(mLotteryItemBase.gameObject);
            Transform tempTF = tempObj.transform;
            tempTF.parent = mLotteryTakeGrid.transform;
            tempTF.localScale = new Vector3(1, 1, 1);
            tempTF.localPosition = Vector3.zero;
            KRareItemIconTextureSprite tempInvIcon = tempObj.GetComponent<KRareItemIconTextureSprite>();
            tempInvIcon.Init(tempInvItems[i].mInvType, tempInvItems[i].mID);
            tempObj.SetActive(true);
        }

        // Repositioning after all icons are added lays them out in one pass.
        mLotteryTakeGrid.repositionNow = true;
        mLotteryTakeGrid.Reposition();

        UpdateCurrencyLabel();
		Summer_Cache.inventoryData.mReloadFlag = true;
        mLotteryItemBase.gameObject.SetActive(false);

        {
            // The free timestamps are updated only when the reply contains them, so the countdowns
            // keep their old values otherwise.
            string tempKey = "hero_free_ts";
            if (tempData.Contains(tempKey))
            {
                mHeroFreeTS = tempData[tempKey].toInt();
            }
        }
        {
            string tempKey = "pet_free_ts";
            if (tempData.Contains(tempKey))
            {
                mPetFreeTS = tempData[tempKey].toInt();
            }
        }
        UIPanel tempUI = mLotteryTakePanel.GetComponent<UIPanel>();
        tempUI.Refresh();
        // A single hero result shows the reused hero model swapped to the drawn id. A single pet
        // result creates a new pet model, which BtnCallback_Lottery_OK releases.
        if (tempIsHeroOneGambling)
        {
            //create hero fx
            mSKHeroBase.SetActive(true);
            mSKHeroBase.SwapHero(tempGamblingHeroID);
        }
        if (tempIsPetOneGambling)
        {
            //create pet fx
            mSKPetObjBase = new SKPetObjBase(this, tempGamblingPetID, true);
            mSKPetObjBase.SetActive(true);
            mSKPetObjBase.SetLayer("GameUI");
            mSKPetObjBase.SetParent(mGO_AnimBlack.transform);
            mSKPetObjBase.SetTransform(new Vector3(0f, -30, -50f), Vector3.one);
        }

        // Points the free-draw guide steps at the OK button. BtnCallback_Lottery_OK closes them
        // when the player confirms.
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_LotteryFreeOK,
                                                               mButton_Lottery_OK.gameObject,
                                                               false);
        mConnectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_FreeLotteryPet_OK,
                                                               mButton_Lottery_OK.gameObject,
                                                               false);
    }

    #endregion
}
