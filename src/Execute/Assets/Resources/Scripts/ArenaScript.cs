/*
 * Runs the arena window of a Unity NGUI screen. InitArena fills labels, enemy portraits and button
 * handlers from Summer_Cache.arenaCache. Every server request goes through _connectPanel.Connect,
 * with a GNID_* method building the parameter string and an NCDCallback_* method applying the
 * reply. Entering or refreshing the arena goes through NCDCallback_Get_Arena, which updates the
 * caches before it calls InitArena, so the cache must be loaded before drawing. Click handlers
 * find the clicked row or enemy by parsing the number at the end of the GameObject's name.
 * Sub-panels show the rank list, help rewards, battle log, enemy details and a drag-to-swap row of
 * mercenary slots whose order is sent back to the server.
 */
using System;
using UnityEngine;
using RENVEVIK.Protocol.ProjectX;
using LitJson;
using System.Text;

public class ArenaScript : ModuleWindowBase
{
	public GameObject _arenaWindow;
	public GameObject _rankView;
	public GameObject _helpView;
	public GameObject battleInfo;
	public GameObject enemyInfo;
	public ExchangeWindow exchangeWindow;
	
	
	private UILabel _user_rank_value;
	private UILabel _user_promotion;
	private KIconTextureSprite[] _enemy_img;
	private UIDragPanelContents[] _rank_unit_list;
	/// <summary>
	/// Character uids of the rows in the last rank-view reply, in row order; ViewPlayerOnClick
	/// indexes into it by row position.
	/// </summary>
	private long[] _cuid_arr;
	/// <summary>
	/// Holds the enemy uid read from a battle-log row, so ConfirmRevenge can start the battle after
	/// the paid-challenge dialog is accepted.
	/// </summary>
	private long _enemy_log_idx;
	/// <summary>
	/// Zero-based enemy slot chosen in FightOnClick, kept for ConfirmFight when the paid-challenge
	/// dialog is accepted.
	/// </summary>
	private int _enemy_index;
	
	//mercenary setting
	private GameObject[] btns;
	/// <summary>
	/// Hero ids shown in the enemy-info panel; filled either from local caches or from the
	/// enemy-view reply before InitEnemyInfo runs.
	/// </summary>
	private int[] _hero_id_arr;
	
	//enemy info
	private int _enemy_fight_value;
	private long _enemy_uid;
	private int _enemy_rank;
	private int _enemy_hero_id;
	private string _enemy_name;
	
	public GameObject _cursorSprite;
	/// <summary>
	/// Slot index where the current mercenary drag started, set on press and read on release to
	/// pick the swap partner.
	/// </summary>
	private int _cursorIndex;
	
	/// <summary>
	/// Draws the whole arena window from cached data and wires every handler; it is called again
	/// after each arena data reply, so each step either reassigns or is guarded to be repeatable.
	/// </summary>
	public void InitArena()
	{
		_arenaWindow.SetActive(true);
		
		_arenaWindow.transform.FindChild("BGPanel").FindChild("Title").FindChild("TitleText").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_TEXT_TITLE_ARENA");
		
		SCountDownScript timeBoard = _arenaWindow.transform.FindChild("TimeBoard").GetComponent<SCountDownScript>();
		// The countdown board is restarted from the cached cooldown start time and length on every
		// redraw, so it follows the latest server data.
		timeBoard.Reset(Summer_Cache.arenaCache.punish_getTime, Summer_Cache.arenaCache.punish_cd);
			
		if(_user_rank_value == null)
		{
			_user_rank_value = _arenaWindow.transform.FindChild("UserInfo").FindChild("RankValue").GetComponent<UILabel>();
		}
		
		// The daily reward settlement hour comes from the static game values table and is placed
		// in fixed text.
		_arenaWindow.transform.FindChild("UserInfo").FindChild("RefreshTime").GetComponent<UILabel>().text = "竞技场每日" + KGameData.sJsObjData_GameStaticValues["ARENA_REWARD_REFRESH_TIME"].toInt() + "点结算奖励";
		
		_user_rank_value.text = Summer_Cache.arenaCache.rank +"";
		
		//user info
		_arenaWindow.transform.FindChild("UserInfo").FindChild("UserRank").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_RANK");
		
		_arenaWindow.transform.FindChild("UserInfo").FindChild("BattleValue").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_K_BATTLE_POINT") + ":" + ValvaVio_Caches.sBattlePoint;
		
		_user_promotion = _arenaWindow.transform.FindChild("UserInfo").FindChild("PromotionInfo").GetComponent<UILabel>();
		
		// Row 0 of the VIP table gives the base number of free challenges per day.
		int viplimit = KGameData.sJSData_VipData[0]["arena_fight"].toInt();
		// Free challenges left = base limit minus challenges used, floored at 0. For example, a
		// base of 5 with 3 used leaves 2 free.
		int todayIndex = viplimit-Summer_Cache.arenaCache.challenge_num;
		if(todayIndex < 0)
			todayIndex = 0;
		// Paid challenges left = total remaining (GetTodayChallangeNum) minus the free ones. For
		// example, a base of 5, a VIP row of 8 and 3 used give 10 in total, of which 8 are paid.
		int todayNum = GetTodayChallangeNum()-todayIndex;

		_user_promotion.text = "今日还可免费挑战" + KGameDefine.YELLOW_WORD + todayIndex + "[-]次\n" 
			+ "今日可付费挑战" + KGameDefine.YELLOW_WORD + (todayNum) + "[-]次";
		
		if(_enemy_img == null)
		{
			_enemy_img = _arenaWindow.transform.FindChild("EnemyGroup").GetComponentsInChildren<KIconTextureSprite>();
		}
		
		// One portrait per cached enemy; this assumes EnemyGroup holds at least as many
		// KIconTextureSprite children as enemy_rank has entries.
		for(int i=0;i<Summer_Cache.arenaCache.enemy_rank.Length;i++)
		{
			// Entries with a rank above zero show the cached enemy's hero, rank, name and level;
			// otherwise the slot shows the player's own hero with an NPC caption.
			if(Summer_Cache.arenaCache.enemy_rank[i] > 0)
			{
				_enemy_img[i].Init(KGameDefine.InventoryType.HERO,Summer_Cache.arenaCache.enemy_hero_id[i]);
				((UILabel)_enemy_img[i].transform.parent.FindChild("EnemyInfo").GetComponent<UILabel>()).text = KMulLanguage.sGetText("M_ARENA_ENEMY",Summer_Cache.arenaCache.enemy_rank[i],Summer_Cache.arenaCache.enemy_name[i],Summer_Cache.arenaCache.enemy_level[i]);
			}
			else
			{
				_enemy_img[i].Init(KGameDefine.InventoryType.HERO,ValvaVio_Caches.sCharData.mHeroID);
				((UILabel)_enemy_img[i].transform.parent.FindChild("EnemyInfo").GetComponent<UILabel>()).text = KMulLanguage.sGetText("M_ARENA_NPC");
			}
			// The x scale is flipped only while it is non-negative, so redrawing leaves portraits
			// mirrored instead of toggling them back.
			if(_enemy_img[i].transform.localScale.x >= 0)
			{
				Vector3 v = new Vector3(_enemy_img[i].transform.localScale.x * -1,_enemy_img[i].transform.localScale.y,_enemy_img[i].transform.localScale.z);
				_enemy_img[i].transform.localScale = v;
			}
			
			// The Challenge button and the enemy frame itself get separate handlers: one for
			// fighting and one for viewing details. Both rely on the frame being named Enemy
			// followed by a one-based number.
			UIEventListener.Get(_enemy_img[i].transform.parent.FindChild("ChallengeBtn").FindChild("Challenge").gameObject).onClick = FightOnClick;
			UIEventListener.Get(_enemy_img[i].transform.parent.gameObject).onClick = EnemyInfoOnClick; 
			((UILabel)_enemy_img[i].transform.parent.FindChild("ChallengeBtn").FindChild("Label").GetComponent<UILabel>()).text = KMulLanguage.sGetText("S_ROB_FIGHT");
		}
		
		GameObject closeButton = _arenaWindow.transform.FindChild("BGPanel").FindChild("CloseButton").gameObject;
		UIEventListener.Get(closeButton).onClick = CloseBtnOnClick;
		
		UIButton button = _arenaWindow.transform.FindChild("ZeroButton").GetComponent<UIButton>();
		UIEventListener.Get(button.gameObject).onClick = ZeroBtnOnClick;
		button.transform.FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_RESET_CD");
		
		UIEventListener.Get(_arenaWindow.transform.FindChild("UserInfo").FindChild("AttributeButton").gameObject).onClick = HeroBGOnClick;
		//active button in game
		UIEventListener.Get(_arenaWindow.transform.FindChild("UserInfo").FindChild("RankButton").gameObject).onClick = ViewOnClick;
		UIEventListener.Get(_arenaWindow.transform.FindChild("UserInfo").FindChild("HelpButton").gameObject).onClick = HelpOnClick;
		UIEventListener.Get(_arenaWindow.transform.FindChild("UserInfo").FindChild("LogButton").gameObject).onClick = LogOnClick;
		UIEventListener.Get(_arenaWindow.transform.FindChild("UserInfo").FindChild("ChangeButton").gameObject).onClick = ChangeOnClick;
		UIEventListener.Get(_arenaWindow.transform.FindChild("UserInfo").FindChild("FameExchangeButton").gameObject).onClick = ExchangeOnClick;
		
		//mercenary
		InitHerosBtn();
		
		// Shows the cost of clearing the cooldown, read from static values, next to the zero
		// button.
		_arenaWindow.transform.FindChild("CostWord").GetComponent<UILabel>().text = "" + KGameData.sJsObjData_GameStaticValues["ARENA_COOLDOWN_COST"].toInt();
		_arenaWindow.transform.FindChild("TimeBoard").FindChild("Label").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_CD_LABEL");
		
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickArena);
		string[] texts={
			"挑战对手胜利可以获得声望并且提升排名。",
			"打破历史最高排名会获得大量的元宝及金钱。每日达到一定排名的玩家还有额外奖励。",
		};
		// The tutorial step is anchored to the fourth enemy's challenge button (index 3), which
		// matches the fixed target FightOnClick uses while this tutorial is active.
		_connectPanel.mNewbieTeachManager.TryToOpenNewbieTeach(KNewbieTeachManager.KNewbieTeach.New_ClickArenaBattle,texts,_enemy_img[3].transform.parent.FindChild("ChallengeBtn").gameObject);
		
		// Refreshes the panel so NGUI redraws the widgets changed above.
		_arenaWindow.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Opens the shared exchange window set up for the fame currency, passing the three
	/// fame-exchange net actions, a callback that stores the new balance and a provider for the
	/// refresh price.
	/// </summary>
	private void ExchangeOnClick(GameObject sender)
	{
		ExchangeWindow.ExchangeData data = new ExchangeWindow.ExchangeData();
		data.currency_name = "fame";
		data.hasClose = true;
		data.market_name = "竞技场声望兑换市场";
		data.enter_action = NetAction.GAME_FAME_EXCHANGE_ENTER;
		data.buy_action = NetAction.GAME_FAME_EXCHANGE_BUY;
		data.refresh_action = NetAction.GAME_FAME_EXCHANGE_REFRESH;
			
		exchangeWindow.InitWindow(_connectPanel,data,AfterExchange,null,GetExchangeRefreshGold,Local_Persist_Key.REFRESH_FAME_SHOP);
	}
	
	/// <summary>
	/// Gold price for refreshing the fame shop, read from static values each time it is asked for.
	/// </summary>
	public int GetExchangeRefreshGold()
	{
		return KGameData.sJsObjData_GameStaticValues["FAME_EXCHANGE_GOLD"].toInt();
	}
	
	/// <summary>
	/// Writes the fame balance reported after a purchase back into the arena cache so other screens
	/// see it.
	/// </summary>
	private void AfterExchange(int new_currency)
	{
		Summer_Cache.arenaCache.fame = new_currency;
	}
	
	private void HeroBGOnClick(GameObject sender)
	{
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ATTRIBUTE);
	}
	
	/// <summary>
	/// Requests the rank list; the reply is drawn by NCDCallback_Get_View.
	/// </summary>
	private void ViewOnClick(GameObject sender)
	{
		_connectPanel.Connect(NetAction.GAME_RANK_VIEW , GNID_Get,NCDCallback_Get_View);
	}
	
	/// <summary>
	/// Fills the help panel with text and a reward table built from sJSData_ArenaRewardData, one
	/// line per reward row across four columns.
	/// </summary>
	private void HelpOnClick(GameObject sender)
	{
		_helpView.SetActive(true);
		
		_helpView.transform.FindChild("_TalkComps").FindChild("_Talk").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_HELP_TALK");
		_helpView.transform.FindChild("DragContent").FindChild("DragObj").FindChild("RewardPreface").GetComponent<UILabel>().text = "竞技场每日向排名上榜的玩家发放如下相关奖励:";
		_helpView.transform.FindChild("DragContent").FindChild("DragObj").FindChild("Other").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_AWARD_OTHER");
		
		UILabel rank = _helpView.transform.FindChild("DragContent").FindChild("DragObj").FindChild("Reward").FindChild("Rank").GetComponent<UILabel>();
		rank.text = "[ff9c00]名次[-]\n\n";
		
		for(int i=0;i<KGameData.sJSData_ArenaRewardData.Count;i++)
		{
			int RANK = KGameData.sJSData_ArenaRewardData[i]["rank"].toInt();
			
			// Ranks 1 to 4 each get fixed wording and colour tags; every later row is written as a
			// single rank or as a range.
			if(RANK==1)
				rank.text+="[f5ea28]第1名[-]";
			else if(RANK==2)
				rank.text+="第2名";
			else if(RANK==3)
				rank.text+="[ff9c00]第3名[-]";
			else if(RANK==4)
				rank.text+="[aaaaaa]第4名[-]";
			else
			{
				// If the previous row's rank is exactly one lower, this row shows one rank.
				// Otherwise it shows a range starting at the previous row's rank. For example,
				// rows 10 then 20 give "10-20".
				if(RANK-1==KGameData.sJSData_ArenaRewardData[i-1]["rank"].toInt())
					rank.text+="第"+RANK+"名";
				else
					rank.text+=KGameData.sJSData_ArenaRewardData[i-1]["rank"].toInt()+"-"+RANK+"名";
			}
			
			// A newline goes between rows but not after the last one, so the rank column lines up
			// with the reward columns built below.
			if(i!=KGameData.sJSData_ArenaRewardData.Count-1)
				rank.text+="\n";
		}
		
		UILabel fame = _helpView.transform.FindChild("DragContent").FindChild("DragObj").FindChild("Reward").FindChild("Fame").GetComponent<UILabel>();
		// Each reward column starts with its header and an opening colour tag; the values are
		// appended in the same row order as the rank column.
		fame.text = "[ff9c00]声望币[-]\n\n[a046ff]";
		
		UILabel money = _helpView.transform.FindChild("DragContent").FindChild("DragObj").FindChild("Reward").FindChild("Money").GetComponent<UILabel>();
		money.text = "[ff9c00]金钱[-]\n\n";
		
		UILabel gold = _helpView.transform.FindChild("DragContent").FindChild("DragObj").FindChild("Reward").FindChild("Gold").GetComponent<UILabel>();
		gold.text = string.Format("[ff9c00]元宝[-]\n\n[ffd700]");
		
		
		for(int i=0;i<KGameData.sJSData_ArenaRewardData.Count;i++)
		{
			int FAME = KGameData.sJSData_ArenaRewardData[i]["fame"].toInt();
			int HONOR = KGameData.sJSData_ArenaRewardData[i]["money"].toInt();
			int GOLD = KGameData.sJSData_ArenaRewardData[i]["gold"].toInt();

			fame.text+=FAME;
			money.text+=HONOR;
			gold.text+=GOLD;
		
			if(i!=KGameData.sJSData_ArenaRewardData.Count-1)
			{
				fame.text +="\n";
				money.text +="\n";
				gold.text +="\n";
			}
		}
		// The close handler is reassigned each time help opens; assigning replaces the earlier
		// delegate instead of stacking it.
		UIEventListener.Get(_helpView.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = CloseHelpOnClick;
	}
	
	private void LogOnClick(GameObject sender)
	{
		battleInfo.SetActive(true);
		InitBattleInfo();
	}
	
	/// <summary>
	/// Asks the server for a new set of opponents; the reply takes the same path as entering the
	/// arena.
	/// </summary>
	private void ChangeOnClick(GameObject sender)
	{
		_connectPanel.Connect(NetAction.GAME_ARENA_REFRESH, GNID_Get,NCDCallback_Get_Arena);
	}
	
	/// <summary>
	/// Rebuilds the battle-log list. Old rows are removed first, then one prefab instance is made
	/// per cached log entry, and the grid is repositioned.
	/// </summary>
	private void InitBattleInfo()
	{
		UIEventListener.Get(battleInfo.transform.FindChild("CloseButton").gameObject).onClick = BattleInfoClose;
		
		Transform grid = _arenaWindow.transform.FindChild("BattleInfo").FindChild("LogGrid").FindChild("Grid");
		
		if(grid.childCount > 0)
		{
			UIDragPanelContents[] childButtons = grid.GetComponentsInChildren<UIDragPanelContents>();
			for(int i=0;i<childButtons.Length;i++)
			{
				// Rows are detached before Destroy, because Unity destroys objects at the end of
				// the frame; detaching keeps the old rows out of the grid's child list while the
				// new ones are laid out.
				childButtons[i].transform.parent = null;
				GameObject.Destroy(childButtons[i].gameObject);
			}
		}
		
		if(Summer_Cache.arenaCache.arena_log.Count > 0)
		{
			UnityEngine.Object logFrame = Resources.Load("Summer/ArenaLogGrid");
			
			for(int i=0;i<Summer_Cache.arenaCache.arena_log.Count;i++)
			{
				GameObject gridFrame = (GameObject)GameObject.Instantiate(logFrame);
				// The one-based name suffix is how ShareOnClick, RevengeOnClick and ReplayOnClick
				// find this row's log entry again.
				gridFrame.name = "LogGrid" + (i+1);
				gridFrame.transform.parent = grid;
				gridFrame.transform.localScale = Vector3.one;
				gridFrame.transform.localPosition = Vector3.zero;
				
				ArenaCache.ArenaLogData log = (ArenaCache.ArenaLogData)Summer_Cache.arenaCache.arena_log[i];
				
				StringBuilder sb = new StringBuilder();
				
				string timeStr = KDateUtil.sGetKFormatedDateByTS(log.time);
				
				// A log entry with a rank above zero gets the win text plus revenge and replay
				// buttons; any other rank gets the lose text plus share and replay buttons.
				if(log.rank > 0)
				{
					sb.Append(KMulLanguage.sGetText("M_ARENA_LOG_WIN",timeStr,log.enemy_name,log.rank));
				
					gridFrame.transform.FindChild("LogLabel").GetComponent<UILabel>().text = sb.ToString();
					
					UIEventListener.Get(gridFrame.transform.FindChild("FightButton").gameObject).onClick = RevengeOnClick;
					gridFrame.transform.FindChild("FightButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_REVENGE");
				
					UIEventListener.Get(gridFrame.transform.FindChild("ReplayButton").gameObject).onClick = ReplayOnClick;
					gridFrame.transform.FindChild("ReplayButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_REPLAY");
				}
				else
				{
					sb.Append(KMulLanguage.sGetText("M_ARENA_LOG_LOSE",log.enemy_name,timeStr));
				
					gridFrame.transform.FindChild("LogLabel").GetComponent<UILabel>().text = sb.ToString();
					
					UIEventListener.Get(gridFrame.transform.FindChild("FightButton").gameObject).onClick = ShareOnClick;
					gridFrame.transform.FindChild("FightButton").FindChild("Word").GetComponent<UILabel>().text = "分享";
				
					UIEventListener.Get(gridFrame.transform.FindChild("ReplayButton").gameObject).onClick = ReplayOnClick;
					gridFrame.transform.FindChild("ReplayButton").FindChild("Word").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_REPLAY");
				}
			}
			
			// Repositions only after all rows exist, so the grid lays them out together.
			grid.parent.GetComponentInChildren<UIGrid>().Reposition();
		}
	}
	
	/// <summary>
	/// Shares this log entry's replay id to world chat with a fixed message built from the enemy
	/// name, confirms with a dialog and closes the log panel.
	/// </summary>
	private void ShareOnClick(GameObject sender)
	{
		// For example, a parent named "LogGrid3" gives index 2.
		int index = int.Parse(sender.transform.parent.name.Substring("LogGrid".Length)) - 1;
		ArenaCache.ArenaLogData log = (ArenaCache.ArenaLogData)Summer_Cache.arenaCache.arena_log[index];
		KCoreManager.GetInst().mCharInfoPanelManager.mChatRoomManager.ShareBattleReplay(log.replayID,log.enemy_name + "来挑战我，结果被我打跑啦!");  
		_connectPanel.mSimpleMessageDialog.SimpleShow("战报已分享到世界聊天");
		BattleInfoClose(null);
	}
	
	private void BattleInfoClose(GameObject sender)
	{
		battleInfo.SetActive(false);
	}
	
	private void CloseHelpOnClick(GameObject sender)
	{
		_helpView.SetActive(false);
	}
	
	#region rank view
	/// <summary>
	/// Draws the rank list reply into a fixed pool of row widgets; rows with no data are hidden,
	/// and extra data rows beyond the pool size are not shown.
	/// </summary>
	private void NCDCallback_Get_View(JsonData jsonData)
	{
		_rankView.SetActive(true);
		_rankView.transform.FindChild("_TalkComps").FindChild("_Talk").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_RANK_TALK");
		if(_rank_unit_list == null)
		{
			_rank_unit_list = _rankView.transform.FindChild("DragContent").FindChild("Grid").GetComponentsInChildren<UIDragPanelContents>();
		}
		
		// Resized on every reply to the data count, so its indices match the visible rows.
		_cuid_arr = new long[jsonData["rank_data"].Count];
		
		for(int i=0;i<_rank_unit_list.Length;i++)
		{
			if(i < jsonData["rank_data"].Count)
			{
				_cuid_arr[i] = jsonData["rank_data"][i]["char_uid"].toLong();
				_rank_unit_list[i].gameObject.SetActive(true);
				
				int rank = jsonData["rank_data"][i]["rank"].toInt();
				string rankStr = KGameDefine.GRAY_WORD + rank;
				
				// The top three ranks replace the grey rank number with coloured ordinal text.
				if(rank==1)
					rankStr = KGameDefine.YELLOW_WORD + "1st[-]";
				else if(rank==2)
					rankStr =KGameDefine.LABEL_COLOR_MONEY + "2nd[-]";
				else if(rank==3)
					rankStr = KGameDefine.ORANGE_WORD + "3rd[-]";
				
				_rank_unit_list[i].transform.FindChild("Rank").GetComponent<UILabel>().text = rankStr;
				
				// The logged-in player's own row shows the name in gold; every other row shows it
				// in blue.
				if(jsonData["rank_data"][i]["char_uid"].toLong() == ValvaVio_Caches.sLoginCharInfo.char_uid)
				{
					_rank_unit_list[i].transform.FindChild("Name").GetComponent<UILabel>().text = KGameDefine.LABEL_COLOR_GOLD + jsonData["rank_data"][i]["name"].toString();
				}
				else
				{
					_rank_unit_list[i].transform.FindChild("Name").GetComponent<UILabel>().text = KGameDefine.BLUE_WORD + jsonData["rank_data"][i]["name"].toString();
				}
				
				string level = "";
				// The level label is always set to an empty string here.
				_rank_unit_list[i].transform.FindChild("Level").GetComponent<UILabel>().text = level;
				
				_rank_unit_list[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO,jsonData["rank_data"][i]["hero_id"].toInt());
				
				UIEventListener.Get(_rank_unit_list[i].gameObject).onClick = ViewPlayerOnClick;
			}
			else
			{
				_rank_unit_list[i].gameObject.SetActive(false);
			}
		}
		
		UIEventListener.Get(_rankView.transform.FindChild("BG").FindChild("CloseButton").gameObject).onClick = CloseRankViewOnClick;
		
		_rankView.GetComponent<UIPanel>().Refresh();
	}
	
	/// <summary>
	/// Finds the clicked row from its vertical position in the grid. For example, a localPosition.y
	/// of -240 with a cellHeight of 80 gives row 3. Integer division truncates any offset within a
	/// cell.
	/// </summary>
	private void ViewPlayerOnClick(GameObject sender)
	{
		int cellHeight = (int)sender.transform.parent.GetComponent<UIGrid>().cellHeight;
		int ddData = ((int)sender.transform.localPosition.y) / cellHeight * -1;
		if(KCoreManager.GetInst().mCharInfoPanelManager != null)
			KCoreManager.GetInst().mCharInfoPanelManager.equipView.InitEquipView(_cuid_arr[ddData]);
	}

	private void CloseRankViewOnClick(GameObject sender)
	{
		_rankView.SetActive(false);
	}
	#endregion
	#region battle info
	/// <summary>
	/// Starts a revenge battle against the enemy from a log row. It checks the cooldown and the
	/// remaining count in the same way as FightOnClick, but has no rest-hour check.
	/// </summary>
	private void RevengeOnClick(GameObject sender)
	{	
		int nowTs = XSGameUtil.sGetNowTimestamp();
		// Seconds of cooldown left = cooldown length minus time since it began. For example, cd
		// 600, start 1000, now 1450 leaves 150, which blocks the fight.
		int ddData = Summer_Cache.arenaCache.punish_cd - (nowTs - Summer_Cache.arenaCache.punish_getTime);
		
		if(ddData>0){
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_ARENA_CD"));
		}
		else if(GetTodayChallangeNum() <= 0){
			_connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("S_ARENA_VIP_LIMIT"));
		}
		else
		{
			int index = int.Parse(sender.transform.parent.name.Substring("LogGrid".Length)) - 1;
			ArenaCache.ArenaLogData log = (ArenaCache.ArenaLogData)Summer_Cache.arenaCache.arena_log[index];
			long enemy_uid = log.enemy_uid;
			
			_enemy_log_idx = enemy_uid;
			
			// Once the used count reaches the base free limit, the battle only starts after the
			// player confirms the gold cost from GetChllangeCost.
			if(Summer_Cache.arenaCache.challenge_num >= KGameData.sJSData_VipData[0]["arena_fight"].toInt())
			{
				_connectPanel.messageDialog.Show("今日免费挑战次数已经用完\n是否花费" + GetChllangeCost() + KGameDefine.GOLD_NAME + "继续挑战?",ConfirmRevenge,CancleFight);
			}
			else
			{
				SKBattleDataManager.StartArenaRevengeBattle(_connectPanel,enemy_uid);	
			}
		}
	}
	
	private void ConfirmRevenge()
	{
		SKBattleDataManager.StartArenaRevengeBattle(_connectPanel,_enemy_log_idx);
	}
	
	/// <summary>
	/// Starts a replay of the logged battle; BattleEndProc runs when the replay ends.
	/// </summary>
	private void ReplayOnClick(GameObject sender)
	{
		int index = int.Parse(sender.transform.parent.name.Substring("LogGrid".Length)) - 1;
		ArenaCache.ArenaLogData log = (ArenaCache.ArenaLogData)Summer_Cache.arenaCache.arena_log[index];
		
		int replay_id = log.replayID;
		SKBattleDataManager.StartReplay(_connectPanel,replay_id,BattleEndProc);
	}
	
	/// <summary>
	/// Sets the main scene to open the arena sub-panel, then loads the main scene, so the player
	/// lands back in the arena after a replay.
	/// </summary>
	private void BattleEndProc(object obj)
	{
		KMainSceneManager.sSetInitSubPanel(KMainSceneManager.SubPanel.ARENA);
		KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
	}
	#endregion
	
	/// <summary>
	/// The checks run in a fixed order: rest hour, cooldown, remaining challenges, and only then
	/// the tutorial or normal fight path.
	/// </summary>
	private void FightOnClick(GameObject sender)
	{
		//check cd
		int nowTs = XSGameUtil.sGetNowTimestamp();
		int ddData = Summer_Cache.arenaCache.punish_cd - (nowTs - Summer_Cache.arenaCache.punish_getTime);
		
		int hour = KDateUtil.sGetNowHourByTS(ValvaVio_Caches.sGetServerTS());
		
		// At server hour 3, characters above level 20 are refused with the rest message; lower
		// levels skip this check.
		if(hour == 3 && ValvaVio_Caches.sCharData.mLevel > 20)//rest time
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_ARENA_REST"));
		}	
		else if(ddData>0){
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_ARENA_CD"));
		}
		else if(GetTodayChallangeNum() <= 0){
			_connectPanel.messageDialog.ShowLackGold(KMulLanguage.sGetText("S_ARENA_VIP_LIMIT"));
		}
		else
		{
			// While the arena-battle tutorial is active, the fight always targets the fourth
			// enemy's rank (index 3) and skips the cost prompt.
			if(KNewbieTeachManager.sCheckForTeach(KNewbieTeachManager.KNewbieTeach.New_ClickArenaBattle))
			{
				SKBattleDataManager.StartArenaBattle(_connectPanel,Summer_Cache.arenaCache.enemy_rank[3],BattleResultCreater);
			}
			else
			{
				// The button sits two levels under the enemy frame, so the index comes from the
				// grandparent's name, for example "Enemy2" gives 1.
				int index = int.Parse(sender.transform.parent.parent.name.Substring("Enemy".Length)) - 1;
				_enemy_index = index;
				
				if(Summer_Cache.arenaCache.challenge_num >= KGameData.sJSData_VipData[0]["arena_fight"].toInt())
				{
					_connectPanel.messageDialog.Show("今日免费挑战次数已经用完\n是否花费" + GetChllangeCost() + KGameDefine.GOLD_NAME + "继续挑战?",ConfirmFight,CancleFight);
				}
				else
				{
					SKBattleDataManager.StartArenaBattle(_connectPanel,Summer_Cache.arenaCache.enemy_rank[index],BattleResultCreater);
				}	
			}
		}
		
		// Runs after every branch, including refusals, so the tutorial step is advanced whether or
		// not a battle started.
		_connectPanel.mNewbieTeachManager.TryToCloseNewbieTeachWithPlusStep(KNewbieTeachManager.KNewbieTeach.New_ClickArenaBattle);
		
	}
	
	/// <summary>
	/// Dialog confirm path; it relies on _enemy_index set by the FightOnClick call that opened the
	/// dialog.
	/// </summary>
	private void ConfirmFight()
	{
		SKBattleDataManager.StartArenaBattle(_connectPanel,Summer_Cache.arenaCache.enemy_rank[_enemy_index],BattleResultCreater);
	}
	
	/// <summary>
	/// Cancel handler for both paid-challenge dialogs; nothing needs undoing because no state
	/// changed before the prompt.
	/// </summary>
	private void CancleFight()
	{
		
	}
	
	
	/// <summary>
	/// Static result builder passed to the battle manager. On a win it adds the new rank and fame
	/// gain (each 0 if its key is missing), new-record text, and record gold and money when
	/// present. A loss adds nothing.
	/// </summary>
	public static void BattleResultCreater(SKBattleUIMenuResult menu,JsonData json)
	{
		string newText = string.Empty;
		if(json["is_win"].toBool())
		{
			int getFame = 0;
			int newRank = 0;
			
			if(json.Contains("get_fame"))
			{
				getFame = json["get_fame"].toInt();
			}
			
			if(json.Contains("rank"))
			{
				newRank = json["rank"].toInt();	
			}
			
			menu.AddResultDataNormal("当前排名" , "[ffff00]" + newRank + "[-]");
			menu.AddResultData(ResultDataObj.TYPE.FamePoint , "+" + getFame);
			
			// Only the presence of new_record is checked, not its value.
			if(json.Contains("new_record"))
			{
				newText += KMulLanguage.sGetText("S_ARENA_NEW_RANK");
			}
			
			if(json.Contains("record_gold"))
			{
				int getGold = json["record_gold"].toInt();
				menu.AddResultData(ResultDataObj.TYPE.Gold , "+" + getGold);
			}
			
			if(json.Contains("record_money"))
			{
				int getHonor = json["record_money"].toInt();
				menu.AddResultData(ResultDataObj.TYPE.Money , "+" + getHonor);
			}
			
			menu.AddResultDataText(newText);
		}
	}
	
	#region 此段需要配合取消current
	/// <summary>
	/// Marks the arena cache for reload, destroys the log rows and leaves the arena window. Because
	/// Destroy is deferred, looping over childCount with GetChild stays valid.
	/// </summary>
	private void CloseBtnOnClick (GameObject sender)
	{
		
		Summer_Cache.arenaCache.mReloadFlag = true;
		
		Transform grid = _arenaWindow.transform.FindChild("BattleInfo").FindChild("LogGrid").FindChild("Grid");
		for(int i=0;i<grid.childCount;i++)
		{
			GameObject.Destroy(grid.GetChild(i).gameObject);
		}
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_NONE);
	}
	
	/// <summary>
	/// Sends the cooldown reset request only while cooldown time remains; otherwise it shows a
	/// message and sends nothing.
	/// </summary>
	private void ZeroBtnOnClick (GameObject sender)
	{
		int nowTs = XSGameUtil.sGetNowTimestamp();
		int ddData = Summer_Cache.arenaCache.punish_cd - (nowTs - Summer_Cache.arenaCache.punish_getTime);
		
		if(ddData>0){
			_connectPanel.Connect(NetAction.GAME_ARENA_ZERO, GNID_Get , NCDCallback_BuyCD);
		}
		else
		{
			_connectPanel.mSimpleMessageDialog.SimpleShow(KMulLanguage.sGetText("S_ARENA_NO_REFRESH"));
		}
	}
	
	/// <summary>
	/// Entry point for opening the arena; the reply goes through NCDCallback_Get_Arena, which then
	/// draws the window.
	/// </summary>
	public void EnterArena()
	{
		_connectPanel.Connect(NetAction.GAME_ARENA , GNID_Get_Enter , NCDCallback_Get_Arena);
	}
	#endregion	
	
	/// <summary>
	/// Returns null as the parameter string for requests in this class that send no fields.
	/// </summary>
	public string GNID_Get()
	{
		return null;
	}
	
	/// <summary>
	/// Sets inven_flag to 1 when either the inventory or the hero cache is marked for reload, and
	/// to 0 otherwise.
	/// </summary>
	public string GNID_Get_Enter()
	{
		SimpleJSON.JSONClass jc = new SimpleJSON.JSONClass();
		
		if(Summer_Cache.inventoryData.mReloadFlag || Sky_Caches.heroCache.mReloadFlag)
		{
			jc["inven_flag"].AsInt = 1;
		}
		else
		{
			jc["inven_flag"].AsInt = 0;
		}
		
		return jc.ToJsonString();
	}
	
	/// <summary>
	/// Shared reply handler for entering and refreshing the arena. It closes the exchange window,
	/// loads arena and inventory data and the optional battle list, sets the window status, then
	/// redraws.
	/// </summary>
	public void NCDCallback_Get_Arena(JsonData jsonData)
	{
		exchangeWindow.Close();
		
		Summer_Cache.arenaCache.GetArenaDataFromNet(jsonData);
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
			
		if(jsonData.Contains("battle_list"))
		{
			Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		}
		
		_attributeManager.ChangeWindowStatus(AttributeManager.WindowStatus.WINDOW_ARENA);
		InitArena();
	}
	
	/// <summary>
	/// Handles a bought cooldown reset. It clears the log rows, reloads arena data, re-enters the
	/// arena window, records the purchase with analytics at the configured cost, and updates
	/// character data from the same reply.
	/// </summary>
	public void NCDCallback_BuyCD(JsonData jsonData)
	{
		Transform grid = _arenaWindow.transform.FindChild("BattleInfo").FindChild("LogGrid").FindChild("Grid");
		for(int i=0;i<grid.childCount;i++)
		{
			GameObject.Destroy(grid.GetChild(i).gameObject);
		}
		
		Summer_Cache.arenaCache.GetArenaDataFromNet(jsonData);
		_attributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_ARENA);
		
		
		Umeng.GA.Buy(KGameDefine.UM_BUY_ARENA_CD,1,KGameData.sJsObjData_GameStaticValues["ARENA_COOLDOWN_COST"].toInt());
			
		ValvaVio_Caches.sCharData.InitByJsonData(jsonData);
	}
	
	#region buy chalange
	/// <summary>
	/// Total challenges left today = base limit (VIP row 0) plus the player's VIP row limit, minus
	/// the used count, floored at 0. VIP level 0 adds nothing, so it only gets the base.
	/// </summary>
	public int GetTodayChallangeNum()
	{
		int level = ValvaVio_Caches.sKCharInfo.mVipLevel;
		int initChallageLimit = KGameData.sJSData_VipData[0]["arena_fight"].toInt();
		int viplimit = KGameData.sJSData_VipData[level]["arena_fight"].toInt();
		
		if(level==0)//vip0 不給機會
			viplimit=0;

		int todayNum = initChallageLimit+viplimit-Summer_Cache.arenaCache.challenge_num;
		
		if(todayNum < 0)
			todayNum = 0;
		
		return todayNum;
	}
	
	/// <summary>
	/// Chooses the price tier from sJsData_ArenaChallengeData by paid challenges already used (used
	/// minus base). The first tier whose max_num is at least that count is taken. For example, base
	/// 5 and 7 used gives 2, which matches a tier with max_num 3 before one with max_num 1. If no
	/// tier matches, tier 0's cost is returned.
	/// </summary>
	public int GetChllangeCost()
	{
		int bastSubtract = 0;
		
		JsonData jsonData = KGameData.sJsData_ArenaChallengeData;
		int initChallageLimit = KGameData.sJSData_VipData[0]["arena_fight"].toInt();
		
		for(int i=0;i<jsonData.Count;i++)
		{
			if(Summer_Cache.arenaCache.challenge_num - initChallageLimit <= jsonData[i]["max_num"].toInt())
			{
				bastSubtract = i;
				break;
			}
		}

		return jsonData[bastSubtract]["cost"].toInt();
	}
	#endregion
	
	#region Mercenary
	/// <summary>
	/// Redraws the five mercenary slots. Slots at or beyond the hero count show a lock and an
	/// unlock level; the others show the assigned hero or an unknown marker and accept drag input.
	/// </summary>
	public void InitHerosBtn()
	{
		if(btns == null)
		{
			GameObject heroBtn1 = _arenaWindow.transform.FindChild("Heros").FindChild("Hero1").gameObject;
			GameObject heroBtn2 = _arenaWindow.transform.FindChild("Heros").FindChild("Hero2").gameObject;
			GameObject heroBtn3 = _arenaWindow.transform.FindChild("Heros").FindChild("Hero3").gameObject;
			GameObject heroBtn4 = _arenaWindow.transform.FindChild("Heros").FindChild("Hero4").gameObject;
			GameObject heroBtn5 = _arenaWindow.transform.FindChild("Heros").FindChild("Hero5").gameObject;
			btns = new GameObject[] { heroBtn1, heroBtn2, heroBtn3, heroBtn4, heroBtn5 };	
		}
		
		int heroNum = Sky_Caches.heroCache.GetHeroNum();
		for (int i = 0; i < btns.Length; i++)
		{
			KIconTextureSprite kIcon = btns[i].transform.FindChild("KIconTextureSprite").GetComponent<KIconTextureSprite>();
			
			// The lord marker is hidden first and shown again only for the lead hero, so stale
			// markers from an earlier draw are cleared.
			btns[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 0;
			int iii = i;	
			
			//not unlock
			if (i>=heroNum)
			{
				kIcon.Init(KGameDefine.InventoryType.NONE,0);
				btns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
				btns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 1;
				btns[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 1;
				
				// The unlock level shown = CHAR_MULSOUL_LV + (i-1) * CHAR_INCRE_NUM. For example,
				// values 30 and 10 give slot index 3 the text LV50.
				int mulAdd = KGameData.sJsObjData_GameStaticValues["CHAR_MULSOUL_LV"].toInt()+((i-1) * KGameData.sJsObjData_GameStaticValues["CHAR_INCRE_NUM"].toInt());
				btns[i].transform.FindChild("LimitWord").GetComponent<UILabel>().text = "LV" + mulAdd;
			}
			else
			{
				// Missing entries are appended as the negated list count, so a new slot points at
				// the hero whose index equals its position.
				if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
				{
					Summer_Cache.inventoryData.mercinaryList.Add(Summer_Cache.inventoryData.mercinaryList.Count * -1);
				}
				
				btns[i].transform.FindChild("LimitBG").GetComponent<UISprite>().alpha = 0;
				btns[i].transform.FindChild("Lock").GetComponent<UISprite>().alpha = 0;
				btns[i].transform.FindChild("LimitWord").GetComponent<UILabel>().text = string.Empty;
				
				// mercinaryList stores negated hero indices; negating again gives the index passed
				// to GetHeroData.
				iii = Summer_Cache.inventoryData.mercinaryList[i] * -1;
				SKHeroData data = Sky_Caches.heroCache.GetHeroData(iii);
					
				if (data!=null)
				{
					kIcon.Init(KGameDefine.InventoryType.HERO,data.hero_id,90,false);
					
					btns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 0;
					
					if(data.is_lead)
					{
						btns[i].transform.FindChild("Lord").GetComponent<UISprite>().alpha = 1;
					}
				}
				else
				{
					kIcon.Init(KGameDefine.InventoryType.NONE,0);
					btns[i].transform.FindChild("Unknown").GetComponent<UISprite>().alpha = 1;
				}

				UIEventListener.Get(btns[i]).onPress = MercenaryDragOnPress;
				UIEventListener.Get(btns[i]).onDrag = MercenaryOnDrag;
			}
			
			// Colours are reset to white on every slot, undoing any tint applied elsewhere.
			btns[i].transform.FindChild("BG").GetComponent<UISprite>().color = Color.white;
			btns[i].transform.FindChild("KIconTextureSprite").GetComponent<UISprite>().color = Color.white;
		}
	}
	#endregion
	
	#region EnemyInfo
	/// <summary>
	/// Fills the enemy-info panel from the _enemy_* fields and _hero_id_arr, which must be set
	/// before this runs. Five hero cells are shown, and the ones beyond the array are blanked.
	/// </summary>
	private void InitEnemyInfo()
	{
		enemyInfo.SetActive(true);
		
		UIEventListener.Get(enemyInfo.transform.FindChild("CloseButton").gameObject).onClick = EnemyInfoClose;
		enemyInfo.transform.FindChild("UserRank").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_ARENA_RANK");
		enemyInfo.transform.FindChild("BattleValue").GetComponent<UILabel>().text = KMulLanguage.sGetText("S_K_BATTLE_POINT") + ":" + _enemy_fight_value;
		enemyInfo.transform.FindChild("RankValue").GetComponent<UILabel>().text = "" + _enemy_rank;
		enemyInfo.transform.FindChild("Name").GetComponent<UILabel>().text = "" + _enemy_name;
		enemyInfo.transform.FindChild("EnemyHero").GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO,_enemy_hero_id);
		// Mirrors the hero by negating its current x scale.
		enemyInfo.transform.FindChild("EnemyHero").localScale = new Vector3(-1 * enemyInfo.transform.FindChild("EnemyHero").localScale.x,enemyInfo.transform.FindChild("EnemyHero").localScale.y,enemyInfo.transform.FindChild("EnemyHero").localScale.z);
		
		for(int i=0;i<5;i++)
		{
			GameObject obj = enemyInfo.transform.FindChild("EnemyMercen").FindChild("Hero" + (i+1)).gameObject;
			obj.transform.FindChild("Bg").GetComponent<UISprite>().alpha = 1;
			
			if(i < _hero_id_arr.Length)
			{
				// The rarity for each mercenary cell is looked up in the hero table by hero id.
				int rareT = KGameData.sJSData_HeroData[_hero_id_arr[i]]["rare"].toInt();
				obj.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.HERO,_hero_id_arr[i],rareT);
			}
			else
			{
				obj.GetComponent<InventoryGrid>().SetInventoryData(KGameDefine.InventoryType.NONE,0);
				obj.transform.FindChild("Bg").GetComponent<UISprite>().alpha = 0;
			}
		}
	}
	
	private void EnemyInfoClose(GameObject sender)
	{
		enemyInfo.SetActive(false);
	}
	
	/// <summary>
	/// Loads the clicked enemy's cached uid, rank, hero and name by the index in the frame's name.
	/// It then either builds the details locally or asks the server.
	/// </summary>
	private void EnemyInfoOnClick(GameObject sender)
	{
		int index = int.Parse(sender.name.Substring("Enemy".Length)) - 1;
		
		_enemy_uid = Summer_Cache.arenaCache.enemy_uid[index];
		_enemy_rank = Summer_Cache.arenaCache.enemy_rank[index];
		_enemy_hero_id = Summer_Cache.arenaCache.enemy_hero_id[index];
		_enemy_name = Summer_Cache.arenaCache.enemy_name[index];
		
		// When the slot holds the player, the panel is built from local hero data, battle point
		// and rank, with no request.
		if(_enemy_uid == ValvaVio_Caches.sLoginCharInfo.char_uid)
		{
			_hero_id_arr = new int[Sky_Caches.heroCache.GetHeroNum()];
			
			for(int i=0;i<_hero_id_arr.Length;i++){
				_hero_id_arr[i] = Sky_Caches.heroCache.GetHeroData(i).hero_id;
				_enemy_fight_value = ValvaVio_Caches.sBattlePoint;
				_enemy_rank = Summer_Cache.arenaCache.rank;
			}
			
			InitEnemyInfo();
		}
		else
		{
			_connectPanel.Connect(NetAction.GAME_ARENA_ENEMY , GNID_Enemy_View,NCDCallback_Enemy_View);
		}
	}
	
	/// <summary>
	/// A negative uid is sent as a rank lookup; otherwise the uid is sent.
	/// </summary>
	public string GNID_Enemy_View()
	{
		SimpleJSON.JSONClass jc = new SimpleJSON.JSONClass();
		
		if(_enemy_uid < 0)
			jc["rank"].AsInt = _enemy_rank;
		else
			jc["uid"].AsLong = _enemy_uid;
		
		return jc.ToJsonString();
	}
	
	/// <summary>
	/// Stores the enemy's fight value and hero ids, then opens the panel. If hero_arr is absent,
	/// _hero_id_arr keeps its earlier contents.
	/// </summary>
	public void NCDCallback_Enemy_View(JsonData jsonData)
	{	
		_enemy_fight_value = jsonData["fight_value"].toInt();
		
		if(jsonData.Contains("hero_arr"))
		{
			_hero_id_arr = new int[jsonData["hero_arr"].Count];
			
			for(int i=0;i<_hero_id_arr.Length;i++)
				_hero_id_arr[i] = jsonData["hero_arr"][i]["hero_id"].toInt();
		}
						
		InitEnemyInfo();
	}
	#endregion
	
	#region MercenarySetting
	/// <summary>
	/// Keeps the drag cursor under the touch point, with z held at -10 in local space.
	/// </summary>
	private void MercenaryOnDrag(GameObject sender, Vector2 delta)
	{
		_cursorSprite.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		Vector3 v = _cursorSprite.transform.localPosition;
		v.z = -10;
		_cursorSprite.transform.localPosition = v;
	}
	
	/// <summary>
	/// On press, it shows a half-transparent cursor with the pressed slot's hero and records
	/// _cursorIndex. On release, it swaps that slot's list entry with the first filled slot whose
	/// collider the cursor overlaps, and sends the new order.
	/// </summary>
	private void MercenaryDragOnPress(GameObject sender, bool trigger)
	{
		int heroNum = Sky_Caches.heroCache.GetHeroNum();
		if(trigger)
		{
			for(int i=0;i<btns.Length;i++)
			{
				int to = i;
				
				//don't have item,so do nothing
				if(i >= heroNum)
				   break;
				
				if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
				   break;
				
				to = Summer_Cache.inventoryData.mercinaryList[i] * -1;
				
				var sk = Sky_Caches.heroCache.GetHeroData(to);
				if(sk!=null)
				{
					if(sender == btns[i] && Sky_Caches.heroCache.GetHeroData(i).hero_id >= 0)
					{
						_cursorSprite.SetActive(true);
						_cursorSprite.transform.position = sender.transform.position;
						
						//fix position
						var v = _cursorSprite.transform.localPosition;
						v.z = -10;
						_cursorSprite.transform.localPosition = v;
						
						//fix images
						_cursorSprite.GetComponent<KIconTextureSprite>().Init(KGameDefine.InventoryType.HERO,Sky_Caches.heroCache.GetHeroData(to).hero_id);
						//fix alpha
						_cursorSprite.GetComponent<UISprite>().alpha = 0.5f;
						
						_cursorIndex = i;
						
						break;
					}
				}
			}
		}
		else
		{		
			bool anyIsContains = false;
			Bounds dragBounds = _cursorSprite.GetComponent<BoxCollider>().bounds;
			
			for(int i=0;i<btns.Length;i++)
			{
				if(dragBounds.Intersects(btns[i].GetComponent<BoxCollider>().bounds))
				{
					
					int to = i;
					
					//don't have item,so do nothing
					if(i >= heroNum)
					   break;
					
					if(i >= Summer_Cache.inventoryData.mercinaryList.Count)
					   break;
					
					to = Summer_Cache.inventoryData.mercinaryList[i] * -1;
					
					var sk = Sky_Caches.heroCache.GetHeroData(to);
					if(sk!=null)
					{
						// Dropping onto the slot the drag started from does not count as a swap.
						if(sender != btns[i] && Sky_Caches.heroCache.GetHeroData(to).hero_id >= 0)
						{
							int tmp = Summer_Cache.inventoryData.mercinaryList[i];
							Summer_Cache.inventoryData.mercinaryList[i] = Summer_Cache.inventoryData.mercinaryList[_cursorIndex];
							Summer_Cache.inventoryData.mercinaryList[_cursorIndex] = tmp;
							
							anyIsContains = true;
							
							break;
						}
					}
				}
			}
			
			// The request is sent only when a swap happened, then the cursor is hidden in every
			// case.
			if(anyIsContains)
			{
				_connectPanel.Connect(NetAction.GAME_MERCENARY_SET,GNID_Set,NCDCallback_Mercen);
			}
			
			_cursorSprite.SetActive(false);
		}
	}
	
	/// <summary>
	/// Builds update_mercenary with one entry per list item. Slots holding a hero get slot_id =
	/// (stored value - 1) * 10, so a stored -2 gives -30; empty slots get -1.
	/// </summary>
	public string GNID_Set()
	{
		SimpleJSON.JSONClass jc = new SimpleJSON.JSONClass();
		SimpleJSON.JSONArray jArr = new SimpleJSON.JSONArray();
		
		for(int i=0;i<Summer_Cache.inventoryData.mercinaryList.Count;i++)
		{
			SimpleJSON.JSONClass jsonClass = new SimpleJSON.JSONClass();
			int to = Summer_Cache.inventoryData.mercinaryList[i] * -1;
			SKHeroData data = Sky_Caches.heroCache.GetHeroData(to);
			if(data != null && data.hero_id >= 0)
			{
				jsonClass["id"].AsLong = Summer_Cache.inventoryData.mercinaryList[i];
				jsonClass["slot_id"].AsInt = (Summer_Cache.inventoryData.mercinaryList[i] - 1)*10;
			}
			else
			{
				jsonClass["id"].AsLong = Summer_Cache.inventoryData.mercinaryList[i];
				jsonClass["slot_id"].AsInt = -1;
			}
			
			jArr.Add(jsonClass);
		}
		
		jc["update_mercenary"] = jArr;
		
		return jc.ToJsonString();
	}
	
	/// <summary>
	/// Applies the server's inventory and battle list after a mercenary change, then redraws the
	/// slots from the updated list.
	/// </summary>
	public void NCDCallback_Mercen(JsonData jsonData)
	{
		Summer_Cache.inventoryData.IniteInventoryData(jsonData);
		
		if(jsonData.Contains("battle_list"))
		{
			Sky_Caches.heroCache.InitBattleDataArr(jsonData["battle_list"]);
		}
		
		InitHerosBtn();
	}
	#endregion
}
