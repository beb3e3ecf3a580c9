/*
 * Drives the country-war map screen. OpenPanel either reuses the cache, when sub-panel is 2, and
 * jumps straight to the official panel, or it clears Sky_Caches.country and requests
 * COUNTRY_ENTRANCE. The entrance reply refills the cache and then opens either the start panel or
 * Init, which draws player data, the player's country counts, the area map and its connecting
 * lines. Each frame Update redraws the attack cooldown, and every AUTO_REFRESH_TIME seconds it
 * re-requests the entrance data in the background. Area clicks, purchases and manual refreshes go
 * through child panels or server calls whose replies update the cache before the labels are
 * redrawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SKCountryMain : MonoBehaviour, KSubPanelBase {

	public const int AREA_TYPE_BIG = 0;
	public const int AREA_TYPE_SMALL = 1;
	public const int AREA_TYPE_HOME = 2;
	
	public const int TOWN_TYPE_BIG = 0;
	public const int TOWN_TYPE_SMALL = 1;
	
	public const int SUB_PANEL_NONE = 0;
	public const int SUB_PANEL_BATTLE_TOWN = 1;
	public const int SUB_PANEL_REPLAY = 2;

	/// <summary>
	/// Seconds between background refreshes in Update. The entrance reply can replace it through
	/// "auto_refresh_time".
	/// </summary>
	public int AUTO_REFRESH_TIME = 10;
	public static int[] COUNTRY_HOME_AREA = new int[]{ 36,37,38,39 };	//各个势力的主城
	
	//地图贴图的大小（未缩放）
	public const float MAP_WIDTH = 2500;
	public const float MAP_HEIGHT = 2000;

	//为了其它地方调用
	private static SKCountryMain _inst;
	/// <summary>
	/// Loads the prefab from Resources and parents it at unit scale and origin. It stays inactive
	/// until a network reply activates it, and it is registered as the static instance.
	/// </summary>
	public static SKCountryMain CreateAndInit( Transform parent )
	{
		GameObject obj = Instantiate( Resources.Load( "SKY/CountryMain") ) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.SetActive(false);
		
		SKCountryMain pan = obj.GetComponent<SKCountryMain>();
		SetInst( pan );
		return pan;
	}
	public static void SetInst( SKCountryMain main )
	{
		_inst = main;
	}
	public static SKCountryMain GetInst()
	{
		return _inst;
	}
//==========================================================
	
	public UILabel labelCountry;
	public UILabel labelAreaInfo;
	public UILabel labelAreaData;
	public UILabel labelPlayerInfo;
	public UILabel labelPlayerBattle;
	public UILabel labelPlayerPlus;
	public UILabel labelBattleCD;
	
	public UIButton btnBuyCount;
	public UIButton btnBuyClear;
	public UIButton btnCountryStatus;
	public UIButton btnOfficial;
	public UIButton btnRule;
	public UIEventListener btnReturn;
	public UIButton btnRefresh;

	public GameObject lineMainObj;
	private UISprite[] lineArr;
	/// <summary>
	/// Keyed by each line sprite's GameObject name, in the form GetLineKeyName builds. Names must
	/// be unique under lineMainObj, since Dictionary.Add throws on a duplicate key.
	/// </summary>
	private Dictionary<string, UISprite> lineDict;

	//==========
	
	public UIPanel mapPanel;
	public SKCountryAreaObj[] areaObjArr;
	public GameObject selfTownArrow;

	public SKCountryStart countryStart;
	public SKCountryAreaTown countryAreaTown;
	public SKCountryStatus countryStatus;
	public SKCountryRule countryRule;
    public SKCountryOfficial countryOfficial;
	
	/// <summary>
	/// A value of 2 makes OpenPanel skip the network request and open the official panel on cached
	/// data. Any other value takes the full reload path.
	/// </summary>
	private int subPanelId;

	void Awake()
	{
		UIEventListener.Get(btnBuyCount.gameObject).onClick = OnClikEventBuyCount;
		UIEventListener.Get(btnBuyClear.gameObject).onClick = OnClickEventBuyClear;
		UIEventListener.Get(btnCountryStatus.gameObject).onClick = OnClickEventCountryStatus;
		UIEventListener.Get(btnOfficial.gameObject).onClick = OnClickEventOfficial;
		UIEventListener.Get(btnRule.gameObject).onClick = OnClickEventRule;
		UIEventListener.Get(btnRefresh.gameObject).onClick = OnClickEventRefresh;
		btnReturn.onClick = OnClickEventClose;

		LineInitialize();
		InitMapPanel();
	
		// Awake also registers the instance, so an object placed directly in a scene is reachable
		// through GetInst without CreateAndInit.
		SetInst( this );
	}
	private void InitMapPanel()
	{
		float[] uiRootScale = SKUtils.GetUIRootScreenScale();
		Vector4 clipRange = mapPanel.clipRange;
		// Keeps the clip centre but sizes the clip area to the UI root's screen width and height.
		// ConvertToMoveRelative uses the same values as the visible area.
		mapPanel.clipRange = new Vector4(clipRange.x,clipRange.y,uiRootScale[0],uiRootScale[1]);
	}
	//=========	
	public void InitSubPanel( int subPanelId )
	{
		this.subPanelId = subPanelId;
	}
	
	public void Init()
	{
		InitUserData();
		InitCountryStatus();
		InitMap();
	}
	/// <summary>
	/// The cooldown end timestamp, copied in InitUserData and compared with the current time every
	/// frame by UpdateBattleTime.
	/// </summary>
	private int _next_att_time;
	//势力玩家信息
	public void InitUserData()
	{
		CountryUser user = Sky_Caches.country.GetCurUser();
		if (  user == null )
			return;
		_next_att_time = user.next_att_time;
		labelPlayerInfo.text = "我的官职:[ffff00]" + user.GetOfficialName() + "[-]\n" 
			+ "我的功勋:[ffff00]"
			+ user.feat_cur + "/" + user.feat_max + "[-]\n"
			+ "我的城池:[ffff00]" + user.GetControlTownAreaName();

		labelPlayerBattle.text = "剩余征战次数: [ffff00]" + user.att_count + "[-]\n" 
									+ "[ffff00]VIP[-]购买次数: [ffff00]" + user.GetVipBuyCount() + "[-]";
		labelPlayerPlus.text = "势力附加属性:\n" + KGameDefine.BLUE_WORD + user.GetFairPlus();
		
		// The buy-attempts button appears only when no attempts remain.
		if (user.att_count <= 0)
		{
			btnBuyCount.gameObject.SetActive(true);
		}
		else
		{
			btnBuyCount.gameObject.SetActive(false);
		}

		UpdateBattleTime();

		// The arrow marks the area holding the player's town, or the home area when no town is
		// held. area_id indexes areaObjArr directly.
		int area_id = 0;
		if (user.HasTown())
		{
			area_id = user.pos_area_id;
		}
		else
		{
			area_id = user.GetHomeAreaId();
		}
		selfTownArrow.transform.parent = areaObjArr[area_id].transform;
		selfTownArrow.transform.localScale = Vector3.one;
		selfTownArrow.transform.localPosition = Vector3.zero;
		
		// Only the first InitUserData call centres the map on that area. Later refreshes leave the
		// player's scroll position alone.
		if (!hasResetPanel)
		{
			hasResetPanel = true;
			UIDraggablePanel uidraggablePanel = mapPanel.gameObject.GetComponent<UIDraggablePanel>();
			Vector3 dis = ConvertToMoveRelative(areaObjArr[area_id].transform.localPosition);

			uidraggablePanel.MoveRelative(dis);
		}
	}

	private bool hasResetPanel = false;

	/// <summary>
	/// 由于UIPanel的
	/// <argument>public void MoveRelative (Vector3 relative)</argument>
	/// 与其它移动一样，当超过位置时，无法移动，所以换算定义的地图的实际上镶嵌在clipRange里的坐标，为其可移动的坐标
	/// （UIPanel的问题）
	/// </summary>
	public Vector3 ConvertToMoveRelative(Vector3 pos)
	{
		// Negating turns the area position into the offset that brings it to the centre. Each axis
		// is then clamped to half of how far the map exceeds the visible area. Example: with a
		// 1136-wide UI, moveXMax is (2500-1136)/2 = 682, so an area at x 900 gives -900, clamped
		// to -682.
		pos *= -1;
		//地图实际使用分辨率
		float[] uiRootScale = SKUtils.GetUIRootScreenScale();
		//左右镜头能够移动的距离 = (地图宽度 - 地图实际使用分辨率) / 2
		float moveXMax = (MAP_WIDTH - uiRootScale[0])/2;	//最大值
		float moveYMax = (MAP_HEIGHT - uiRootScale[1])/2;	//最大值
		
		float moveX = pos.x > 0 ? Math.Min(moveXMax, pos.x) : Math.Max(-moveXMax, pos.x);
		float moveY = pos.y > 0 ? Math.Min(moveYMax, pos.y) : Math.Max(-moveYMax, pos.y);
		
		return new Vector3(moveX, moveY, 0);
	}

	public void InitCountryStatus()
	{
		CountryData[] countryDataArr = Sky_Caches.country.GetCountryDataArr();
		if( countryDataArr == null )
			return;

		// The player's country id indexes both the data array and the name table, so the array is
		// read as ordered by country id.
		int country_id = Sky_Caches.country.user_data.country_id;
		
		CountryData data = countryDataArr[country_id];
		labelCountry.text = KGameDefine.COUNTRY_NAME_FULL[country_id] + "势力";
		labelAreaData.text = "[ffff00]" + data.area_big_count + "[-]块\n"
		 									+ "[ffff00]" + data.area_small_count + "[-]块\n"
		 									+ "[ffff00]" + data.area_fight_count + "[-]块\n"
		 									+ "[ffff00]" + data.town_count + "[-]座\n";
	}

	public void InitMap()
	{
		CountryArea[] countryAreaArr = Sky_Caches.country.GetCountryAreaArr();
		if( countryAreaArr == null )
			return;

		// Area i from the cache fills areaObjArr[i], so the scene's area objects must follow the
		// order of the server's area list. Lines are recoloured after all areas are set.
		for( int i = 0; i < countryAreaArr.Length; i ++ )
		{
			areaObjArr[i].Init(countryAreaArr[i], new CommCallbackSysObj(OnClickEventTown) );
		}
		InitMapLines();
	}
//===============
	public void OpenPanel(CommCallback closeCallback)
	{
		// Sub-panel 2 shows whatever is already cached. Any other id releases the cache and waits
		// for the entrance reply, which activates this object.
		if (subPanelId == 2)
		{
			gameObject.SetActive(true);
			Init();
			OnClickEventOfficial(null);
		}
		else
		{
			Sky_Caches.country.Release();
			ConnectToUpdate();
		}
		
	}
	public void ConnectToUpdate()
	{
		KCoreManager.GetInst().mConnectPanel.Connect(NetAction.COUNTRY_ENTRANCE, null
		                                             ,new NetConnectSuccesCallback(NetCallback_CountryEntrance)
		                                             );
	}
	/// <summary>
	/// Sends the same request as ConnectToUpdate but through BackgroundConnect, and is used by the
	/// periodic refresh in Update.
	/// </summary>
	public void BackgroundUpdate()
	{
		KCoreManager.GetInst().mConnectPanel.BackgroundConnect(NetAction.COUNTRY_ENTRANCE, null
		                                             ,new NetConnectSuccesCallback(NetCallback_CountryEntrance)
		                                             );
	}
	
	public void ClosePanel()
	{
		// Every child panel closes before this one hides, so none is left open when the screen
		// reopens.
		countryStart.ClosePanel();
		countryAreaTown.ClosePanel();
		countryStatus.ClosePanel();
		countryRule.ClosePanel();
        countryOfficial.ClosePanel();

		this.gameObject.SetActive(false);
	}
//==================
	public void Empty()
	{
	}
	public void OnClickEventClose(GameObject gobj)
	{
		ClosePanel();
	}
	
	public void OnClikEventBuyCount(GameObject gObj)
    {
		// The VIP gate comes first. The cost is then compared with the player's gold, and only a
		// sufficient balance leads to a confirm dialog whose OK sends COUNTRY_BUY_COUNT.
		if (!Sky_Caches.country.user_data.CanBuyCount())
		{
			KCoreManager.GetInst().mConnectPanel.messageDialog.ShowLackVip("需要更高VIP等级才能购买");
			return;
		}
		int count = Sky_Caches.country.user_data.GetBuyCountCost();
		string content = "本次购买征战次数需要"+ KGameDefine.LABEL_COLOR_GOLD + count + KGameDefine.GOLD_NAME + "[-]";

		if (ValvaVio_Caches.sCharData.mGold < count)
		{
			KCoreManager.GetInst().mConnectPanel.messageDialog.ShowLackGoldPlus(content);
		}
		else
		{
			content = content + "\n是否确认购买?";
			KCoreManager.GetInst().mConnectPanel.messageDialog.Show(content, ConnectToBuyCount, Empty);
		}
	}
	
    public void OnClickEventBuyClear(GameObject gObj)
    {
		// Follows the same gate-then-gold flow, but the cost comes from a static CountryUser
		// value. The confirmation goes through the pay-confirm panel keyed by COUNTRY_BUY_CLEAR.
		if (!Sky_Caches.country.user_data.CanBuyClear())
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow("VIP等级不足，不能购买！");
			return;
		}
		int count = CountryUser.GetBuyClearCost();
		string content = "清除冷却时间需要"+ KGameDefine.LABEL_COLOR_GOLD + count + KGameDefine.GOLD_NAME + "[-]";

		if (ValvaVio_Caches.sCharData.mGold < count)
		{
			KCoreManager.GetInst().mConnectPanel.messageDialog.ShowLackGoldPlus(content);
		}
		else
		{
			content = content + "\n是否确认购买?";
			KCoreManager.GetInst().mConnectPanel.GetPayConfirmPanel().OpenOnce(Local_Persist_Key.COUNTRY_BUY_CLEAR, content, ConnectToBuyClear);
		}
	}

	
	public void OnClickEventCountryStatus(GameObject gObj)
	{
		countryStatus.OpenPanel(null);
	}
	public void OnClickEventOfficial(GameObject gObj)
	{
        countryOfficial.InitCountryMain(this);
        countryOfficial.OpenPanel(null);
	}
	public void OnClickEventRule(GameObject gObj)
	{
        countryRule.OpenPanel(null);
	}
	
	private int lastRefreshTime;
    public void OnClickEventRefresh(GameObject gObj)
    {
		int currTime = KDateUtil.sGetNowTimestamp();
		
		// Manual refresh is limited to one every 5 seconds: with lastRefreshTime at 100, presses
		// before 105 are refused. Because lastRefreshTime starts at 0, the first press passes for
		// any timestamp above 5.
		if (lastRefreshTime + 5 > currTime)
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow("刷新过于频繁");
		}
		else
		{
			lastRefreshTime = currTime;
			ConnectToUpdate();
		}
	}

	public void OnClickEventTown(object obj)
	{
		CountryArea area = (CountryArea)obj;
		// A home area only shows a message naming its country. Any other area is stored in the
		// detail panel before that panel requests its data.
		if (area.IsCountryMainTown())
		{
			KCoreManager.GetInst().mConnectPanel.mSimpleMessageDialog.SimpleShow(area.GetCountryMainTownName() + "势力的主城");
		}
		else
		{
			countryAreaTown.InitArea(area);
			countryAreaTown.OpenPanel(null);
		}
	}
	
	public void OpenStartPanel()
	{
		countryStart.Init(this);
		countryStart.OpenPanel(new CommCallback(ClosePanel));
	}
	
	public void ConnectToBuyCount()
	{
		KCoreManager.GetInst().mConnectPanel.Connect(NetAction.COUNTRY_BUY_COUNT, null
		                                             ,new NetConnectSuccesCallback(NetCallback_CountryBuySuccess)
                                                     );
    }
	
	public void ConnectToBuyClear()
	{
		KCoreManager.GetInst().mConnectPanel.Connect(NetAction.COUNTRY_BUY_CLEAR, null
		                                             ,new NetConnectSuccesCallback(NetCallback_CountryBuySuccess)
                                                     );
    }
//==========================
	public void NoneFuction()
	{
	}

	/// <summary>
	/// Shared by both purchases. It closes the pay-confirm panel, refreshes the character and
	/// country caches from the reply, and redraws the player block, which re-evaluates both buy
	/// buttons.
	/// </summary>
	private void NetCallback_CountryBuySuccess(LitJson.JsonData data)
	{
		KCoreManager.GetInst().mConnectPanel.GetPayConfirmPanel().Close();
		ValvaVio_Caches.sCharData.InitByJsonData(data);
		Sky_Caches.country.InitData(data);
		InitUserData();
	}	
 public void NetCallback_CountryEntrance(LitJson.JsonData data)
    {
		// Activates the panel even on background refreshes, then reloads the cache before the
		// start panel or Init runs.
		gameObject.SetActive(true);

		Sky_Caches.country.InitData(data);
		//如果参数里带了auto_refresh_time，那么修改自动刷新时间
		if(data.Contains("auto_refresh_time"))
		{
			AUTO_REFRESH_TIME = data["auto_refresh_time"].toInt();
		}
		if (Sky_Caches.country.IsOpenStart())
		{
			OpenStartPanel();
		}
		else
		{
			Init();
		}
    }
	
    public void UpdateBattleTime()
    {
		// Clamped at zero, so an expired cooldown hides both the label and the clear button. For
		// example, 90 seconds left is shown in colon format and keeps both visible.
		int leftTime = Math.Max(0, _next_att_time - XSGameUtil.sGetNowTimestamp());
		if( leftTime <= 0 )
		{
			labelBattleCD.gameObject.SetActive(false);
			btnBuyClear.gameObject.SetActive(false);
		}
		else
		{
			labelBattleCD.gameObject.SetActive(true);
			btnBuyClear.gameObject.SetActive(true);
			labelBattleCD.text = "(冷却中 [ffff00]" + KUtil.sParseTimeSeconds(leftTime, KUtil.PaseTSFormat.Colon) + "[-])";
		}
	}
	
	
	
	private float autoRefreshTime = 0;
	void Update ()
	{
		UpdateBattleTime();
		
		// Time.deltaTime adds up seconds. Once the total passes AUTO_REFRESH_TIME it resets and a
		// background entrance request is sent.
		autoRefreshTime += Time.deltaTime;
		if (autoRefreshTime > AUTO_REFRESH_TIME)
		{
			autoRefreshTime = 0;
			BackgroundUpdate();
		}
	}
	
//============== 更新领土间线条的颜色 =============
	public void LineInitialize()
	{
		lineDict = new Dictionary<string, UISprite>();
		// Collects the line sprites once, in Awake. Sprites added under lineMainObj afterwards
		// never enter the dictionary.
		lineArr = lineMainObj.GetComponentsInChildren<UISprite>();
		for (int i = 0; i < lineArr.Length; i++)
		{
			lineDict.Add(lineArr[i].name, lineArr[i]);
		}
	}
	
	public void InitMapLines()
	{
		// Runs CheckBattleArea once for each of the four country ids, each starting from that
		// country's home area.
		for (int i = 0; i < 4; i++)	//4个势力
		{
			CheckBattleArea(i, 999, Sky_Caches.country.GetCountryAreaArr());	//999为任意选择的一个领土
		}
	}

	/// <summary>
	/// Orders the two ids so both argument orders give the same key. For example, areas 7 and 3
	/// both give GetStringID(3) + "_" + GetStringID(7).
	/// </summary>
	public string GetLineKeyName(int area_id_1, int area_id_2)
	{
		string str1 = CountryArea.GetStringID(area_id_1);
		string str2 = CountryArea.GetStringID(area_id_2);
		if (area_id_1 <= area_id_2)
		{
			return str1 + "_" + str2;
		}
		else
		{
			return str2 + "_" + str1;
		}
	}
	
	public void ChangeLineColor(int country_id, int area_id, int nextAreaId)
	{
		string key_name = GetLineKeyName(area_id, nextAreaId);

		// Country 0 is green, 1 red and 2 blue, and any other id is purple. A key with no matching
		// sprite is only logged.
		Color color = new Color();
	    if (country_id == 0)
		{
		    color = Color.green;
		}
		else if (country_id == 1)
		{
		    color = Color.red;
		}
		else if (country_id == 2)
		{
		    color = Color.blue;
		}
		else
		{
		    color = new Color(0.78f, 0f, 1f);
		}
		if (lineDict.ContainsKey(key_name))
		{
		    lineDict[key_name].color = color;
		}
		else
		{
			Debug.LogError("line no name :" + key_name);
		}
	}
	
	public bool CheckBattleArea(int country_id, int area_id, CountryArea[] areaArr)
	{
	    // Looks up the country's home area through COUNTRY_HOME_AREA and passes CanBattleArea a
	    // fresh empty list on each call. Any exception, such as a country id outside the table, is
	    // logged and the result is false.
	    try
		{
	        CountryArea homeArea = areaArr[COUNTRY_HOME_AREA[country_id]];
	        List<int> lastList = new List<int>();
	        if (homeArea.CanBattleArea(country_id, area_id, areaArr, lastList))
		    {
	            return true;
	        }
	        return false;
	    }
		catch (Exception e)
		{
	        Debug.LogError(e);
		}
	    return false;
	}
}
