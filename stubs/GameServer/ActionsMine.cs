// Area 15 of the game's server stand-in: the mine area, new (J56) and old (J57) panels on one mine per character.
// An exploit runs MINE_EXPLOIT_TIME minutes (or GAME_SERVER_MINE_EXPLOIT_SECONDS) and then yields
// (char level + 1) x MINE_HARVEST_RATIO x the mine's ratio (MINE_*_RATIO, tin 1) in money, less what robbers took.
// Gold raises the mine first (MINE_FLASH_COST x refreshes, MINE_ONEKEY_COST for gold) or buys a defence. Robbing a
// miner (another character, or one of the NPC mines dealt to each character: NpcTeam, ActionsTreasure.cs) is a
// battle; a win takes MINE_ROB_LOSE % of that mine's yield. Each day: MINE_EXPLOIT_NUM exploits, MINE_ROB_TIMES robs,
// then VIP level + 1 robs for gold; a mine is robbed at most MINE_ROB_NUM times.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class NpcMine
    {
        public long Seed;
        public string Name;
        public int Level;
        public int CharLevel;
        public long EndTs;
        public int Robbed;
        public JsonObject Team;
    }

    public sealed partial class Character
    {
        public int MineLevel;
        /// When the running exploit ends (unix seconds), 0 for none.
        public long MineEndTs;
        public int MineRobbed;
        public int MineLost;
        public long MineBuffEndTs;
        public long MineDay = -1;
        public int MineExploitUsed, MineRefreshUsed, MineRobUsed, MineVipRobUsed;
        public List<NpcMine> NpcMines = new List<NpcMine>();
    }

    public sealed partial class GameActions
    {
        public const int MINE_EXPLOIT_NUM = 3, MINE_ROB_TIMES = 3, MINE_VIP_ROB_GOLD = 10, MINE_BUFF_GOLD = 20, NPC_MINES = 3;
        const int MINE_MAX_LEVEL = 4, MINE_OTHERS_SHOWN = 5;
        static readonly string[] sMineRatioKeys = { null, "MINE_IRON_RATIO", "MINE_COPPER_RATIO", "MINE_SILVER_RATIO", "MINE_GOLD_RATIO" };
        static readonly string[] sNpcMinerNames = { "黄巾矿主", "山贼头目", "西凉矿霸", "南蛮洞主" };

        void RegisterMine()
        {
            mHandlers[NetAction.Get_NewMineAreaData] = (r, ans) => PutMineArea(r, ans, true);
            mHandlers[NetAction.GET_EXPLOIT_AREA_DATA] = (r, ans) => PutMineArea(r, ans, false);
            mHandlers[NetAction.NewMineArea_RefreshMine] = RefreshMine;
            mHandlers[NetAction.REFRESH_EXPLOT_LEVEL] = RefreshMine;
            mHandlers[NetAction.NewMineArea_StartExploit] = StartExploit;
            mHandlers[NetAction.START_EXPLOIT] = StartExploit;
            mHandlers[NetAction.NewMineArea_GetAward] = TakeMineYield;
            mHandlers[NetAction.GET_EXPLOIT_MONEY] = TakeMineYield;
            mHandlers[NetAction.NewMineArea_AddBuff] = AddMineBuff;
            mHandlers[NetAction.NewMineArea_GetUserData] = GetMinerDetail;
            mHandlers[NetAction.GET_MINE_AREA_CHAR_DETAIL] = GetMinerDetail;
            mBattleStarts[BattleType.MINE_ROB] = mBattleStarts[BattleType.NEW_MINE_ROB] = MineRobStart;
            mBattleResults[BattleType.MINE_ROB] = mBattleResults[BattleType.NEW_MINE_ROB] = MineRobResult;
        }

        #region rules
        int MineExploitSeconds() => mSettings.MineExploitSeconds > 0 ? mSettings.MineExploitSeconds : Static("MINE_EXPLOIT_TIME", 60) * 60;

        /// KNewMineAreaPanel.sGetExploitEndMoney: what an exploit of that mine yields, with the running mine-money event.
        int MineYield(int mineLevel, int charLevel)
        {
            int level = Math.Clamp(mineLevel, 0, MINE_MAX_LEVEL);
            int money = (charLevel + 1) * Static("MINE_HARVEST_RATIO", 100) * (level == 0 ? 1 : Static(sMineRatioKeys[level], 1));
            return (int)(RatioOf(0) * 100) * money / 100;
        }

        int MineRobMoney(int mineLevel, int charLevel) => MineYield(mineLevel, charLevel) * Static("MINE_ROB_LOSE", 10) / 100;

        static int VipRobTimes(Character c) => c.VipLevel + 1;

        static void ResetMineDaily(Character c)
        {
            long day = ServerState.Now() / 86400;
            if (c.MineDay == day) return;
            c.MineDay = day;
            c.MineExploitUsed = c.MineRefreshUsed = c.MineRobUsed = c.MineVipRobUsed = 0;
        }

        Character MineChar(Request r)
        {
            var c = CharOfRequest(r);
            ResetMineDaily(c);
            return c;
        }

        /// The NPC mines dealt to the character; one that ended or was robbed out is dealt anew.
        List<NpcMine> NpcMines(Character c)
        {
            long now = ServerState.Now();
            var rnd = new Random();
            c.NpcMines.RemoveAll(m => m.EndTs <= now || m.Robbed >= Static("MINE_ROB_NUM", 5));
            while (c.NpcMines.Count < NPC_MINES)
            {
                long seed = rnd.Next(1, int.MaxValue);
                var team = NpcTeam(c, seed);
                c.NpcMines.Add(new NpcMine
                {
                    Seed = seed, Name = sNpcMinerNames[rnd.Next(sNpcMinerNames.Length)], Level = rnd.Next(MINE_MAX_LEVEL + 1), Team = team,
                    CharLevel = Json.Int(team["hero_list"][0]["char_level"]), EndTs = now + rnd.Next(MineExploitSeconds() / 4, MineExploitSeconds() + 1),
                });
            }
            return c.NpcMines;
        }
        #endregion

        #region the mine area
        /// KNewMineAreaPanel.sCreateKMineCharDataByJson / KMineAreaPanel's form of a miner.
        JsonObject MinerJson(Character t)
        {
            var heroes = (JsonArray)CharTeam(t)["hero_list"];
            var lead = heroes.FirstOrDefault(h => (bool?)h["is_lead"] == true) ?? heroes.FirstOrDefault();
            return new JsonObject
            {
                ["char_uid"] = t.CharUid, ["char_name"] = t.NickName, ["char_level"] = t.Level, ["exploit_end_ts"] = t.MineEndTs,
                ["mine_level"] = t.MineLevel, ["robbed_time"] = t.MineRobbed, ["main_hero_id"] = lead != null ? Json.Int(lead["hero_id"]) : -1,
                ["default_hero_id"] = lead != null ? heroes.IndexOf(lead) : 0,
                ["hero_arr"] = new JsonArray(heroes.Select(h => (JsonNode)Json.Int(h["hero_id"])).ToArray()),
                ["hero_level_arr"] = new JsonArray(heroes.Select(h => (JsonNode)Json.Int(h["hero_level"])).ToArray()),
                ["hero_grade_arr"] = new JsonArray(heroes.Select(h => (JsonNode)Json.Int(h["hero_grade"])).ToArray()),
            };
        }

        JsonObject NpcMinerJson(NpcMine m)
        {
            var heroes = m.Team["hero_list"].AsArray().Select(h => (JsonNode)Json.Int(h["hero_id"])).ToArray();
            return new JsonObject
            {
                ["char_uid"] = 0, ["char_name"] = m.Name, ["char_level"] = m.CharLevel, ["exploit_end_ts"] = m.EndTs, ["mine_level"] = m.Level,
                ["robbed_time"] = m.Robbed, ["seed"] = m.Seed, ["main_hero_id"] = heroes[0].DeepClone(), ["hero_arr"] = new JsonArray(heroes),
            };
        }

        /// The area: the character's mine and counts, the other miners of its server (and, in the new area, its NPC mines).
        void PutMineArea(Request r, JsonObject ans, bool withNpc)
        {
            var c = MineChar(r);
            long now = ServerState.Now();
            var others = new JsonArray();
            foreach (var t in mState.CharsByUid.Values.Where(t => t != c && t.ServerIndex == c.ServerIndex && t.MineEndTs > now)
                         .OrderByDescending(t => t.MineEndTs).Take(MINE_OTHERS_SHOWN))
                others.Add(MinerJson(t));
            if (withNpc) foreach (var m in NpcMines(c)) others.Add(NpcMinerJson(m));
            var self = MinerJson(c);
            self["buff_end_ts"] = c.MineBuffEndTs;
            ans["self_mchar_data"] = self;
            ans["area_other_mchar_data"] = others;
            PutMineCounts(c, ans);
            ans["vip_rob_gold"] = MINE_VIP_ROB_GOLD;
            ans["add_buff_gold"] = MINE_BUFF_GOLD;
            PutCharData(c, ans);
        }

        static void PutMineCounts(Character c, JsonObject ans)
        {
            ans["self_remain_rob_time"] = MINE_ROB_TIMES - c.MineRobUsed;
            ans["self_vip_rob_time"] = VipRobTimes(c) - c.MineVipRobUsed;
            ans["self_exploit_time"] = MINE_EXPLOIT_NUM - c.MineExploitUsed;
            ans["refresh_mine_time"] = c.MineRefreshUsed;
        }

        /// `max`: straight to a gold mine for MINE_ONEKEY_COST; else one level up for (refreshes today + 1) x MINE_FLASH_COST.
        void RefreshMine(Request r, JsonObject ans)
        {
            var c = MineChar(r);
            bool max = DataInt(r, "max") == 1;
            if (c.MineEndTs != 0) Fail("矿山开采中，不能刷矿");
            if (c.MineLevel >= MINE_MAX_LEVEL) Fail("开采数量已达上限。");
            int cost = max ? Static("MINE_ONEKEY_COST", 20) : (c.MineRefreshUsed + 1) * Static("MINE_FLASH_COST", 20);
            PayGold(c, cost);
            if (max) c.MineLevel = MINE_MAX_LEVEL;
            else { c.MineLevel++; c.MineRefreshUsed++; }
            ans["mine_level"] = c.MineLevel;
            ans["refresh_mine_time"] = c.MineRefreshUsed;
            PutCharData(c, ans);
        }

        void StartExploit(Request r, JsonObject ans)
        {
            var c = MineChar(r);
            if (c.MineEndTs != 0) Fail("矿山正在开采中");
            if (c.MineExploitUsed >= MINE_EXPLOIT_NUM) Fail("今日开采次数已用完。");
            c.MineExploitUsed++;
            c.MineEndTs = ServerState.Now() + MineExploitSeconds();
            c.MineRobbed = c.MineLost = 0;
            CountDailyQuest(c, 2);
            ans["end_exploit_ts"] = c.MineEndTs;
            ans["mine_level"] = c.MineLevel;
            ans["self_exploit_time"] = MINE_EXPLOIT_NUM - c.MineExploitUsed;
        }

        /// The yield of an ended exploit, less what was robbed; the mine goes back to tin.
        void TakeMineYield(Request r, JsonObject ans)
        {
            var c = MineChar(r);
            if (c.MineEndTs == 0) Fail("没有可领取的收益");
            if (c.MineEndTs > ServerState.Now()) Fail("开采尚未结束");
            int money = Math.Max(0, MineYield(c.MineLevel, c.Level) - c.MineLost);
            c.Money += money;
            c.MineEndTs = 0;
            c.MineLevel = c.MineRobbed = c.MineLost = 0;
            ans["award"] = "矿区#" + AwardType.MONEY + ";" + money;
            PutCharData(c, ans);
        }

        /// A defence that keeps robbers off for one exploit's time.
        void AddMineBuff(Request r, JsonObject ans)
        {
            var c = MineChar(r);
            long now = ServerState.Now();
            if (c.MineBuffEndTs > now) Fail("防护仍在生效中");
            PayGold(c, MINE_BUFF_GOLD);
            c.MineBuffEndTs = now + MineExploitSeconds();
            ans["buff_end_ts"] = c.MineBuffEndTs;
            PutCharData(c, ans);
        }

        /// A miner's card: user_mine_data (new area), nick_name / hero_id / target_robbed_time (old area).
        void GetMinerDetail(Request r, JsonObject ans)
        {
            MineChar(r);
            var t = mState.FindChar(Json.Long(Json.Get(r.Data, "target_char_uid")));
            if (t == null) Fail("玩家不存在");
            var m = MinerJson(t);
            ans["user_mine_data"] = m;
            ans["nick_name"] = t.NickName;
            ans["hero_id"] = m["main_hero_id"].DeepClone();
            ans["target_robbed_time"] = t.MineRobbed;
        }
        #endregion

        #region robbing a mine (MINE_ROB, NEW_MINE_ROB)
        /// The mine robbed: another character's (op_uid) or, with is_npc, the NPC mine of that seed.
        (Character t, NpcMine npc) RobbedMine(Character c, JsonObject req)
        {
            if (Json.Int(Json.Get(req, "is_npc")) == 1)
            {
                long seed = Json.Long(Json.Get(req, "seed"));
                return (null, c.NpcMines.FirstOrDefault(m => m.Seed == seed) ?? throw new ActionFailed(ErrCode.FAILED, "该矿山已不存在"));
            }
            var t = mState.FindChar(Json.Long(Json.Get(req, "op_uid")));
            if (t == null) Fail("对手不存在");
            return (t, null);
        }

        void MineRobStart(Request r, Character c, Battle b)
        {
            ResetMineDaily(c);
            var (t, npc) = RobbedMine(c, b.Request);
            if (t == c) Fail("不能掠夺自己的矿山");
            if ((t?.MineEndTs ?? npc.EndTs) <= ServerState.Now()) Fail("该矿山已结束开采");
            if ((t?.MineRobbed ?? npc.Robbed) >= Static("MINE_ROB_NUM", 5)) Fail("该矿山被掠夺次数已满");
            if (t != null && t.MineBuffEndTs > ServerState.Now()) Fail("该矿山处于防护中");
            if (c.MineRobUsed < MINE_ROB_TIMES) c.MineRobUsed++;
            else if (c.MineVipRobUsed < VipRobTimes(c))
            {
                PayGold(c, MINE_VIP_ROB_GOLD);
                c.MineVipRobUsed++;
            }
            else Fail("今日掠夺次数已用完。");
            b.Op = t != null ? CharTeam(t) : (JsonObject)npc.Team.DeepClone();
        }

        /// A win takes MINE_ROB_LOSE % of the mine's yield from the miner.
        void MineRobResult(Request r, Character c, Battle b, JsonObject result)
        {
            if (Json.Int(result["is_win"]) != 1) return;
            var (t, npc) = RobbedMine(c, b.Request);
            int money = t != null ? (t.MineEndTs != 0 ? MineRobMoney(t.MineLevel, t.Level) : 0) : MineRobMoney(npc.Level, npc.CharLevel);
            if (t != null) { t.MineRobbed++; t.MineLost += money; }
            else npc.Robbed++;
            c.Money += money;
            result["get_money"] = money;
        }
        #endregion
    }
}
