/*
 * Stores the player's arena state taken from a server JSON reply. It keeps single stats, four
 * parallel opponent arrays indexed by slot, and a battle log list. GetArenaDataFromNet overwrites
 * each stat only when its key is present, rewrites every opponent slot on each call, and replaces
 * the log only when a "log" key arrives.
 */
using System;
using System.Collections;
using LitJson;

/***
 * 战功的信息数据管理
***/
public class ArenaCache : KCacheBase
{
	public int fame;
	public int rank;
	public int challenge_num;
	public int punish_cd;
	public int punish_getTime;
	public int total_games;
	public int win_games;
	public int best_pos;

	public int[] enemy_rank;
	public long[] enemy_uid;
	public string[] enemy_name;
	public int[] enemy_level;
	public int[] enemy_hero_id;

	
	/// <summary>
	/// Allocates the opponent arrays at ENEMY_NUM length, which is the same bound
	/// GetArenaDataFromNet loops to, so the two must stay equal.
	/// </summary>
	public ArenaCache()
	{
		enemy_rank = new int[ENEMY_NUM];
		enemy_uid = new long[ENEMY_NUM];
		enemy_name = new string[ENEMY_NUM];
		enemy_level = new int[ENEMY_NUM];
		enemy_hero_id = new int[ENEMY_NUM];

		arena_log = new ArrayList();
		
		// The cache starts with the inherited mReloadFlag set, and GetArenaDataFromNet never
		// clears it.
		mReloadFlag = true;
	}
	
	public override void UpdateComponets()
	{
	}

	public static int ENEMY_NUM = 4;

	#region 对战竞技场的Net数据模型
	//竞技场的数据模型
	public void GetArenaDataFromNet(JsonData jsonData)
	{
		if (jsonData.Contains("fame")) {
			fame = jsonData["fame"].toInt();
		}
		
		if (jsonData.Contains("rank")) {
			rank = jsonData["rank"].toInt();
		}
		
		if (jsonData.Contains("chal_num")) {
			challenge_num = jsonData["chal_num"].toInt();
		}

		if (jsonData.Contains("pun_cd")) {
			punish_cd = jsonData["pun_cd"].toInt();
		}
		
		// This is stamped with local time on every call, even when "pun_cd" is absent, so
		// punish_cd always pairs with the moment this reply was read.
		punish_getTime = XSGameUtil.sGetNowTimestamp();
		
		if (jsonData.Contains("tot_games")) {
			total_games = jsonData["tot_games"].toInt();
		}
		
		if (jsonData.Contains("win_games")) {
			win_games = jsonData["win_games"].toInt();
		}
		
		if (jsonData.Contains("best_pos")) {
			best_pos = jsonData["best_pos"].toInt();
		}
		
		// Requires "enemy_data" to hold at least ENEMY_NUM entries, each with a "rank" field.
		for (int i=0; i<ENEMY_NUM; ++i) {
			enemy_rank[i] = jsonData["enemy_data"][i]["rank"].toInt();
			// An entry carrying more than its rank is a real opponent. A rank-only entry is filled
			// with the local player's uid, level and hero under the localized NPC name.
			if (jsonData["enemy_data"][i].Count > 1) {
				enemy_uid[i] = jsonData["enemy_data"][i]["uid"].toLong();
				enemy_name[i] = jsonData["enemy_data"][i]["nick_name"].toString();
				enemy_level[i] = jsonData["enemy_data"][i]["level"].toInt();
				enemy_hero_id[i] = jsonData["enemy_data"][i]["hero_id"].toInt();
			} else {
				enemy_uid[i] = ValvaVio_Caches.sLoginCharInfo.char_uid;
				enemy_name[i] = KMulLanguage.sGetText("M_ARENA_NPC");
				enemy_level[i] = ValvaVio_Caches.sCharData.mLevel;
				enemy_hero_id[i] = ValvaVio_Caches.sCharData.mHeroID;
			}
		}

		// The log is cleared and rebuilt from scratch. A reply without "log" keeps the previous
		// entries.
		if (jsonData.Contains("log")) {
			arena_log.Clear();
			int nums = jsonData["log"].Count;
			if (nums > 0)
			{
				for (int i = 0; i < nums; ++i) {
					ArenaLogData _newlog = new ArenaLogData();
					_newlog.enemy_name = jsonData["log"][i]["name"].toString();
					_newlog.rank = jsonData["log"][i]["rank"].toInt();
					_newlog.time = jsonData["log"][i]["time"].toInt();
					_newlog.enemy_uid = jsonData["log"][i]["enemy_uid"].toLong();
					_newlog.replayID = jsonData["log"][i]["replay_id"].toInt();
					arena_log.Add(_newlog);
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// One battle record. time and replayID are copied as the server sends them.
	/// </summary>
	public class ArenaLogData
	{
		public string enemy_name;
		public int rank;
		public int time;
		public long enemy_uid;
		public int replayID;
	}
	/// <summary>
	/// Holds ArenaLogData objects in the order of the server's "log" array.
	/// </summary>
	public ArrayList arena_log;
}
