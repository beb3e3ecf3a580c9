// The purgatory tower (J53): a run starts at floor 1, half the best floor or the best floor (money, money, gold; the
// challenges of a day by vip_data.purgatory); each floor's enemies (purgatory_data) are fought as a battle, or by the
// auto battle (bought once a run for TOWER_AUTO_COST), which the server decides by the teams' battle points and keeps
// as a replay when lost; a floor may be skipped (vip_data.purgatory_skip a day); taking the award ends the run with
// the exp of the floors cleared. The last row of purgatory_data is the top, which is not fought (KPurgatoryMainPanel).
// The rank list of the best floors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// The floor being fought, 0 outside a run.
        public int PurgatoryFloor;
        public int PurgatoryBest;
        public int PurgatorySkips, PurgatoryRuns;
        public long PurgatoryDay;
        public bool PurgatoryAuto;
        /// The lost auto battle's replay id, 0 for none.
        public int PurgatoryFailedReplay;
    }

    public sealed partial class GameActions
    {
        const int PURGATORY_RANK_NUM = 10;

        void RegisterPurgatory()
        {
            mHandlers[NetAction.GET_PURGATORY_DATA] = (r, ans) => PutPurgatory(TowerChar(r), ans);
            mHandlers[NetAction.PURGATORY_SET_START_LEVEL] = PurgatorySetStart;
            mHandlers[NetAction.PURGATORY_SKIP_LEVEL] = PurgatorySkip;
            mHandlers[NetAction.PURGATORY_TAKE_EXP_AWARD] = PurgatoryTakeAward;
            mHandlers[NetAction.GET_PURGATORY_RANK] = PurgatoryRank;
            mBattleStarts[BattleType.PURGATORY] = (r, c, b) => b.Op = FloorEnemies(TowerChar(r));
            mBattleResults[BattleType.PURGATORY] = PurgatoryBattleResult;
            var start = mHandlers[NetAction.GAME_BATTLE_START];
            mHandlers[NetAction.GAME_BATTLE_START] = (r, ans) =>
            {
                if (DataInt(r, "battle_type", -1) == (int)BattleType.PURGATORY_BATTLE_AUTO) PurgatoryAutoBattle(r, ans);
                else start(r, ans);
            };
        }

        int TopFloor() => TableCount("purgatory_data");

        Character TowerChar(Request r)
        {
            var c = CharOfRequest(r);
            NeedLevel(c, "TOWER_LV_LIMIT");
            if (c.PurgatoryDay != Today()) { c.PurgatoryDay = Today(); c.PurgatorySkips = 0; c.PurgatoryRuns = 0; }
            return c;
        }

        /// KPurgatoryMainPanel.InitByJson's fields.
        void PutPurgatory(Character c, JsonObject ans)
        {
            ans["p_now_level"] = c.PurgatoryFloor;
            ans["p_histroy_high_level"] = c.PurgatoryBest;
            ans["p_skip_time"] = c.PurgatorySkips;
            ans["p_challenge_time"] = c.PurgatoryRuns;
            ans["p_max_level"] = TopFloor();
            ans["auto_battle_open"] = c.PurgatoryAuto ? 1 : 0;
            ans["p_auto_failed_flag"] = c.PurgatoryFailedReplay > 0 ? 1 : 0;
        }

        /// The enemies of the floor being fought.
        JsonObject FloorEnemies(Character c)
        {
            if (c.PurgatoryFloor < 1 || c.PurgatoryFloor >= TopFloor()) Fail("当前层无法挑战");
            var ids = Json.Str(Row("purgatory_data", c.PurgatoryFloor - 1)?["enemys"], "").Split(',').Select(int.Parse);
            return EnemyTeam(ids);
        }

        /// A floor cleared: the next one, and the best floor.
        void FloorCleared(Character c)
        {
            c.PurgatoryFloor++;
            c.PurgatoryBest = Math.Max(c.PurgatoryBest, c.PurgatoryFloor);
        }

        /// challenge_index 0: floor 1 for money; 1: half the best floor for money (best >= 10); 2: the best floor for gold.
        void PurgatorySetStart(Request r, JsonObject ans)
        {
            var c = TowerChar(r);
            int index = DataInt(r, "challenge_index", -1);
            if (c.PurgatoryFloor != 0) Fail("正在挑战中");
            if (c.PurgatoryRuns >= mRes.VipValue(c.VipLevel, "purgatory", 1)) Fail("今日挑战次数已用完");
            if (index < 0 || index > 2 || (index > 0 && c.PurgatoryBest < 10)) Fail("无法从该层开始");
            int cost = Static(new[] { "TOWER_INIT_COST", "TOWER_HALF_COST", "TOWER_MAX_COST" }[index]);
            if (index < 2 && c.Money < cost) Fail("银两不足");
            if (index == 2 && c.Gold < cost) Fail("元宝不足");
            if (index < 2) c.Money -= cost; else SpendGold(c, cost);
            c.PurgatoryFloor = Math.Min(TopFloor(), Math.Max(1, new[] { 1, c.PurgatoryBest / 2, c.PurgatoryBest }[index]));
            c.PurgatoryRuns++;
            c.PurgatoryAuto = false;
            c.PurgatoryFailedReplay = 0;
            PutPurgatory(c, ans);
            PutCharData(c, ans);
        }

        void PurgatorySkip(Request r, JsonObject ans)
        {
            var c = TowerChar(r);
            if (c.PurgatorySkips >= mRes.VipValue(c.VipLevel, "purgatory_skip", 0)) Fail("今日跳过次数已用完");
            if (c.PurgatoryFloor < 1 || c.PurgatoryFloor >= TopFloor()) Fail("当前层无法跳过");
            c.PurgatorySkips++;
            FloorCleared(c);
            PutPurgatory(c, ans);
        }

        /// Ends the run with the exp of the floors cleared (KPurgatoryMainPanel.sCalcAwardExp).
        void PurgatoryTakeAward(Request r, JsonObject ans)
        {
            var c = TowerChar(r);
            if (c.PurgatoryFloor <= 1) Fail("暂无奖励可领取");
            int exp = Enumerable.Range(0, c.PurgatoryFloor - 1).Sum(i => Val(Row("purgatory_data", i), "exp"));
            c.PurgatoryFloor = 0;
            c.PurgatoryAuto = false;
            c.PurgatoryFailedReplay = 0;
            ans["skill_update"] = GainExp(c, exp) ?? NoLevelUp(c);
            PutPurgatory(c, ans);
            PutCharData(c, ans);
        }

        void PurgatoryBattleResult(Request r, Character c, Battle b, JsonObject result)
        {
            if (Json.Int(result["is_win"]) != 1) return;
            FloorCleared(c);
            result["has_next"] = c.PurgatoryFloor < TopFloor() ? 1 : 0;
        }

        /// GAME_BATTLE_START of PURGATORY_BATTLE_AUTO: the floor decided by the teams' battle points, no battle scene.
        void PurgatoryAutoBattle(Request r, JsonObject ans)
        {
            var c = TowerChar(r);
            var b = new Battle { Type = BattleType.PURGATORY_BATTLE_AUTO, Seed = Random.Shared.Next(1, int.MaxValue), Self = CharTeam(c), Op = FloorEnemies(c) };
            if (!c.PurgatoryAuto)
            {
                int cost = Static("TOWER_AUTO_COST");
                PayGold(c, cost);
                c.PurgatoryAuto = true;
            }
            bool win = FightValue(b.Self) >= FightValue(b.Op);
            if (win)
            {
                FloorCleared(c);
                CountDailyQuest(c, 6);
            }
            else c.PurgatoryFailedReplay = KeepReplay(b, new JsonObject { ["is_win"] = 0 });
            ans["p_battle_failed"] = win ? 0 : 1;
            PutPurgatory(c, ans);
            PutCharData(c, ans);
        }

        /// The characters of the server by their best floor (KRankList: rank, icon, name, level).
        void PurgatoryRank(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var top = mState.CharsByUid.Values.Where(o => o.ServerIndex == c.ServerIndex && o.PurgatoryBest > 0)
                .OrderByDescending(o => o.PurgatoryBest).ThenBy(o => o.CharUid).Take(PURGATORY_RANK_NUM).ToList();
            ans["rank_title"] = "炼狱塔排行";
            ans["rank_data"] = new JsonArray(top.Select((o, i) => (JsonNode)new JsonObject
            {
                ["rank"] = i + 1, ["icon"] = o.HeroId, ["name"] = o.NickName, ["level"] = "第" + o.PurgatoryBest + "层", ["char_uid"] = o.CharUid,
            }).ToArray());
        }
    }
}
