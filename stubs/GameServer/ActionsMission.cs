// The stage map (J36-J39): the missions of mission_data / mission_hard_data (a stage row's drop_* fields are its drops),
// their stars (a normal clear 1, a hard clear 2 more), first-clear rewards (m_award_data), the stage's star chests
// (star_reward), sweeps, the stage ranking, the elite stages of dungeon_data (elite_num fights a day by VIP, then bought
// with gold) and the trial battles of animal_battle_data / chip_battle_data (open on their open_weekday).
// A fight's AP is checked at its start (ERR_CODE_NO_AP) and spent with its win.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// A stage's record: the hard missions cleared ('1' each), the star chests taken (bit each), elite fights today.
    public sealed class StageRecord
    {
        public string HardMark = "";
        public int RewardFlags;
        public int EliteFights;
    }

    public sealed partial class Character
    {
        /// The stage reached and its first mission not cleared; the elite stage reached.
        public int MaxStage, MaxMission, MaxEliteStage;
        public Dictionary<int, StageRecord> Stages = new Dictionary<int, StageRecord>();
        public HashSet<int> MissionRewardsGot = new HashSet<int>();
        /// Trial battles by ACBattleScript.TYPE_*: the stage reached, fights today.
        public int[] AcLevel = new int[2], AcFights = new int[2];
        public long StageDay;
    }

    public sealed partial class GameActions
    {
        /// EliteScript.ELITE_VIP_COST: the gold of the elite fights bought past the free ones.
        static readonly int[] sEliteVipCost = { 40, 80, 160, 320, 640 };
        public const int AC_DAILY_FIGHTS = 3;
        public const int SWEEP_LEVEL = 9;
        const int RANK_NUM = 10;
        // RatioActivtyType.Normal_Stage_GetExp_Ratio / _GetMoney_Ratio
        const int RATIO_STAGE_EXP = 3, RATIO_STAGE_MONEY = 4;
        // KAchievementPanel.USER_ACHIVEMENT.PASS_STAGE_1 / PASS_HARD_STAGE_1
        const int ACH_PASS_STAGE = 0, ACH_PASS_HARD_STAGE = 11;
        static readonly string[] sAcTables = { "animal_battle_data", "chip_battle_data" };

        void RegisterMission()
        {
            mHandlers[NetAction.GAME_MISSION] = Mission;
            mHandlers[NetAction.GAME_MISSION_GET_REWARD] = MissionGetReward;
            mHandlers[NetAction.GAME_STAR_RWARD_GET] = StarRewardGet;
            mHandlers[NetAction.GAME_MISSION_ROB] = MissionRob;
            mHandlers[NetAction.GAME_MISSION_VIEW] = MissionView;
            mHandlers[NetAction.GAME_ENTER_AC_BATTLE] = EnterAcBattle;
            mHandlers[NetAction.GAME_ENTER_ACTIVITY_BATTLE] = EnterActivityBattle;
            mBattleStarts[BattleType.MISSION] = MissionBattleStart;
            mBattleResults[BattleType.MISSION] = MissionBattleResult;
            mBattleStarts[BattleType.ELITE] = EliteBattleStart;
            mBattleResults[BattleType.ELITE] = EliteBattleResult;
            mBattleStarts[BattleType.ACBATTLE] = AcBattleStart;
            mBattleResults[BattleType.ACBATTLE] = AcBattleResult;
        }

        #region progress and stars
        Character StageChar(Request r)
        {
            var c = CharOfRequest(r);
            long day = LocalDay(LocalNow());
            if (c.StageDay != day)
            {
                c.StageDay = day;
                foreach (var s in c.Stages.Values) s.EliteFights = 0;
                c.AcFights = new int[2];
            }
            return c;
        }

        StageRecord StageOf(Character c, int stage)
        {
            if (!c.Stages.TryGetValue(stage, out var s)) c.Stages[stage] = s = new StageRecord();
            int n = MissionCount(stage);
            if (s.HardMark.Length < n) s.HardMark = s.HardMark.PadRight(n, '0');
            return s;
        }

        JsonNode StageRow(int stage, int diff) => Row(diff == 1 ? "mission_hard_data" : "mission_data", stage);

        int MissionCount(int stage) => StageRow(stage, 0)?["missions"] is JsonArray a ? a.Count : 0;

        JsonNode MissionRow(int stage, int m, int diff)
        {
            var missions = StageRow(stage, diff)?["missions"] as JsonArray;
            if (missions == null || m < 0 || m >= missions.Count) Fail("关卡不存在");
            return missions[m];
        }

        /// The normal missions of the stage cleared so far.
        static int NormalCleared(Character c, int stage, int count) =>
            stage < c.MaxStage ? count : stage == c.MaxStage ? Math.Min(c.MaxMission, count) : 0;

        int Stars(Character c, int stage) => NormalCleared(c, stage, MissionCount(stage)) + 2 * StageOf(c, stage).HardMark.Count(ch => ch == '1');

        /// A mission that may be fought: normal up to the first not cleared; hard once its normal one is cleared and the level allows.
        void CheckMissionOpen(Character c, int stage, int m, int diff)
        {
            MissionRow(stage, m, diff);
            if (diff == 1)
            {
                if (c.Level + 1 < Static("FB_HARD_LEVEL")) Fail("开启困难难度需要等级达到" + Static("FB_HARD_LEVEL"));
                if (m >= NormalCleared(c, stage, MissionCount(stage))) Fail("完成简单难度才可以进入困难哦");
            }
            else if (stage > c.MaxStage || (stage == c.MaxStage && m > c.MaxMission)) Fail("关卡尚未开启");
        }

        void CheckAp(Character c, int cost)
        {
            if (c.AP < cost) throw new ActionFailed(ErrCode.NO_AP, "体力不足");
        }

        /// A mission won: the normal progress moves on (PASS_STAGE_n when a stage is done), a hard one is marked (PASS_HARD_STAGE_n).
        void ClearMission(Character c, int stage, int m, int diff)
        {
            int count = MissionCount(stage);
            if (diff == 1)
            {
                var s = StageOf(c, stage);
                s.HardMark = s.HardMark.Substring(0, m) + "1" + s.HardMark.Substring(m + 1);
                if (!s.HardMark.Substring(0, count).Contains('0')) NoteAchievement(c, ACH_PASS_HARD_STAGE + stage, 1);
                return;
            }
            if (stage != c.MaxStage || m != c.MaxMission) return;
            c.MaxMission++;
            if (c.MaxMission < count) return;
            NoteAchievement(c, ACH_PASS_STAGE + stage, 1);
            if (stage + 1 < TableCount("mission_data")) { c.MaxStage++; c.MaxMission = 0; }
        }
        #endregion

        #region drops
        /// The row's drop_* fields ("values;percent", groups joined by '#'): each group rolled once, one of its values given
        /// (equipment of that level, gem id, hero / pet of that rarity, fragment id, pet food); the items go to `changed`.
        /// A bag too full leaves the items out and says so in is_full.
        void GiveDrops(Character c, JsonNode row, JsonObject result, List<InvenItem> changed)
        {
            var parts = new List<string>();
            var dropped = new List<(int type, int id)>();
            int petFood = 0;
            foreach (var (key, type, inven) in new[] { ("drop_equip", AwardType.EQUIP, InvenType.EQUIP), ("drop_gem", AwardType.GEM, InvenType.GEM),
                ("drop_hero", AwardType.HERO, InvenType.HERO), ("drop_pet", AwardType.PET, InvenType.PET),
                ("drop_fragment", AwardType.FRAGMENT, InvenType.FRAGMENT), ("drop_petfood", AwardType.PET_FOOD, 0) })
                foreach (var group in (Json.Str(Json.Get(row as JsonObject, key), "-1") ?? "-1").Split('#'))
                {
                    var vr = group.Split(';');
                    var values = vr[0].Split(',').Select(v => int.TryParse(v, out int n) ? n : -1).Where(n => n >= 0).ToArray();
                    int rate = vr.Length > 1 && int.TryParse(vr[1], out int p) ? p : 100;
                    if (values.Length == 0 || Random.Shared.Next(100) >= rate) continue;
                    int v = values[Random.Shared.Next(values.Length)];
                    int id = type switch
                    {
                        AwardType.EQUIP => PickRow("equip_data", e => Val(e, "level_require") + 1 == v),
                        AwardType.HERO => PickRow("hero_data", e => Val(e, "rare") == v),
                        AwardType.PET => PickRow("pet_data", e => Val(e, "rare") == v),
                        _ => v,
                    };
                    if (type == AwardType.PET_FOOD) petFood += v;
                    else if (id >= 0)
                    {
                        parts.Add(type + ";" + id + ";1");
                        dropped.Add((inven, id));
                    }
                }
            if (petFood > 0)
            {
                c.FoodExp += petFood;
                result["add_petfood"] = petFood;
            }
            if (parts.Count == 0) return;
            try { GiveAward(c, string.Join("#", parts), changed); }
            catch (ActionFailed) { result["is_full"] = 1; }
            // each item with the number dropped, not its stack's
            result["reward"] = new JsonArray(changed.Select(i =>
            {
                var j = i.ToJson();
                j["num"] = dropped.Count(d => d.type == i.Type && d.id == i.Id);
                return (JsonNode)j;
            }).ToArray());
        }

        /// A random row of the table that fits, -1 when none does.
        int PickRow(string table, Func<JsonNode, bool> fits)
        {
            var ids = Enumerable.Range(0, TableCount(table)).Where(i => fits(Row(table, i))).ToArray();
            return ids.Length == 0 ? -1 : ids[Random.Shared.Next(ids.Length)];
        }

        static IEnumerable<int> EnemyIds(JsonNode row) =>
            (Json.Str(row?["enemy_id"], "") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim()));

        /// Exp and money of a mission won (normal ones with the running stage bonus events), result_data's add_exp and money.
        void GiveMissionGains(Character c, JsonNode mission, int diff, JsonObject result)
        {
            int exp = Val(mission, "exp"), money = Val(mission, "money");
            if (diff == 0)
            {
                exp = (int)(exp * RatioOf(RATIO_STAGE_EXP));
                money = (int)(money * RatioOf(RATIO_STAGE_MONEY));
            }
            AddExp(c, result, exp);
            c.Money += money;
            result["money"] = money;
        }
        #endregion

        #region the stage map (J36, J37)
        /// SNetLoader_MainScene2Stage: the progress, each stage's stars, star chests, hard marks and elite fights, the first-clear rewards taken.
        void Mission(Request r, JsonObject ans)
        {
            var c = StageChar(r);
            ans["stage"] = c.MaxStage;
            ans["mission"] = c.MaxMission;
            ans["elite_stage"] = c.MaxEliteStage;
            var stars = new JsonArray();
            for (int s = 0; s < TableCount("mission_data"); s++)
            {
                var rec = StageOf(c, s);
                stars.Add(new JsonObject
                {
                    ["stage"] = s, ["star_num"] = Stars(c, s), ["reward"] = rec.RewardFlags, ["hard_mark"] = rec.HardMark, ["elite_num"] = rec.EliteFights,
                });
            }
            ans["star_data"] = stars;
            ans["reward_data"] = string.Join(",", c.MissionRewardsGot.OrderBy(i => i));
            PutCharData(c, ans);
            PutChat(ans, 0);
        }

        /// A cleared mission's first-clear reward (m_award_data), once.
        void MissionGetReward(Request r, JsonObject ans)
        {
            var c = StageChar(r);
            int id = DataInt(r, "reward_id", -1);
            for (int s = 0; s < TableCount("mission_data"); s++)
                for (int m = 0; m < MissionCount(s); m++)
                {
                    var row = MissionRow(s, m, 0);
                    if (Val(row, "m_unique_id", -1) != id) continue;
                    if (m >= NormalCleared(c, s, MissionCount(s))) Fail("通关后才可以领取");
                    if (c.MissionRewardsGot.Contains(id)) Fail("已经领取过");
                    var changed = new List<InvenItem>();
                    GiveAward(c, Json.Str(row["m_award_data"], ""), changed);
                    c.MissionRewardsGot.Add(id);
                    ans["reward_type"] = 1;
                    ans["stage"] = s;
                    ans["m_id"] = m;
                    ans["reward_data"] = string.Join(",", c.MissionRewardsGot.OrderBy(i => i));
                    PutUpdateInven(ans, changed);
                    PutCharData(c, ans);
                    return;
                }
            Fail("奖励不存在");
        }

        /// A stage's star chest (star_reward[stage][reward_id]) once its stars reach the chest's need.
        void StarRewardGet(Request r, JsonObject ans)
        {
            var c = StageChar(r);
            int stage = DataInt(r, "stage", -1), id = DataInt(r, "reward_id", -1);
            var chest = Row("star_reward", stage) is JsonArray chests && id >= 0 && id < chests.Count ? chests[id] : null;
            if (chest == null) Fail("奖励不存在");
            if (Stars(c, stage) < Val(chest, "need")) Fail("本关卡星数不足，多多挑战获得更多星星吧");
            var rec = StageOf(c, stage);
            if ((rec.RewardFlags & (1 << id)) != 0) Fail("已经领取过");
            var changed = new List<InvenItem>();
            GiveAward(c, Json.Str(chest["data"], ""), changed);
            rec.RewardFlags |= 1 << id;
            PutUpdateInven(ans, changed);
            PutCharData(c, ans);
        }

        /// One sweep of a cleared mission (MissionScript repeats it): its AP, exp, money and drops, as a win would give.
        void MissionRob(Request r, JsonObject ans)
        {
            var c = StageChar(r);
            int stage = DataInt(r, "stage", -1), m = DataInt(r, "mission", -1), diff = DataInt(r, "diff");
            var mission = MissionRow(stage, m, diff);
            if (c.Level < SWEEP_LEVEL) Fail("等级不足，无法扫荡。");
            if (diff == 1 ? StageOf(c, stage).HardMark[m] != '1' : m >= NormalCleared(c, stage, MissionCount(stage)))
                Fail(diff == 1 ? "困难难度通过了才可以在这个难度扫荡哦" : "通关后才可以扫荡");
            if (FreeSlotCount(c) <= 0) Fail("行囊已满，无法扫荡。");
            int cost = Static(diff == 1 ? "STAGE_BATTLE_HARD_COST" : "STAGE_BATTLE_COST");
            CheckAp(c, cost);
            c.AP -= cost;
            var result = new JsonObject();
            GiveMissionGains(c, mission, diff, result);
            var changed = new List<InvenItem>();
            GiveDrops(c, StageRow(stage, diff), result, changed);
            CountDailyQuest(c, 0);
            ans["skill_update"] = result["level_up"]?.DeepClone() ?? NoLevelUp(c);
            if (changed.Count > 0) PutUpdateInven(ans, changed);
            PutCharData(c, ans);
        }

        /// The stage ranking: the characters of this server by the last mission they cleared.
        void MissionView(Request r, JsonObject ans)
        {
            var c = StageChar(r);
            var rows = new JsonArray();
            var ranked = mState.CharsByUid.Values
                .Where(o => o.ServerIndex == c.ServerIndex && (o.MaxStage > 0 || o.MaxMission > 0))
                .OrderByDescending(o => o.MaxStage).ThenByDescending(o => o.MaxMission).ThenBy(o => o.CharUid).Take(RANK_NUM);
            foreach (var o in ranked)
            {
                int stage = o.MaxMission > 0 ? o.MaxStage : o.MaxStage - 1;
                int mission = o.MaxMission > 0 ? o.MaxMission - 1 : MissionCount(stage) - 1;
                rows.Add(new JsonObject
                {
                    ["char_uid"] = o.CharUid, ["rank"] = rows.Count + 1, ["name"] = o.NickName, ["hero_id"] = o.HeroId,
                    ["stage"] = stage, ["mission"] = mission,
                });
            }
            ans["rank_data"] = rows;
        }
        #endregion

        #region battles: missions (J37) and elite stages (J38)
        void MissionBattleStart(Request r, Character c, Battle b)
        {
            StageChar(r);
            int stage = DataInt(r, "stage", -1), m = DataInt(r, "m_id", -1), diff = DataInt(r, "diff");
            CheckMissionOpen(c, stage, m, diff);
            CheckAp(c, Static(diff == 1 ? "STAGE_BATTLE_HARD_COST" : "STAGE_BATTLE_COST"));
            var mission = MissionRow(stage, m, diff);
            b.Op = EnemyTeam(EnemyIds(mission), Val(mission, "ratio", 100));
        }

        void MissionBattleResult(Request r, Character c, Battle b, JsonObject result)
        {
            int stage = Json.Int(b.Request["stage"]), m = Json.Int(b.Request["m_id"]), diff = Json.Int(b.Request["diff"]);
            result["diff"] = diff;
            result["ap"] = c.AP;
            if (Json.Int(result["is_win"]) == 0) return;
            int cost = Static(diff == 1 ? "STAGE_BATTLE_HARD_COST" : "STAGE_BATTLE_COST");
            c.AP = Math.Max(0, c.AP - cost);
            result["cost_ap"] = cost;
            var mission = MissionRow(stage, m, diff);
            GiveMissionGains(c, mission, diff, result);
            GiveDrops(c, StageRow(stage, diff), result, new List<InvenItem>());
            ClearMission(c, stage, m, diff);
            // MissionScript.sNextMission: the next mission of the stage, else the next stage's first
            int ns = m + 1 < MissionCount(stage) ? stage : stage + 1, nm = ns == stage ? m + 1 : 0;
            if (ns < TableCount("mission_data") && (diff == 0 || (ns == stage && nm < NormalCleared(c, ns, MissionCount(ns)))))
                result["next_mission"] = new JsonArray(ns, nm, diff);
        }

        void EliteBattleStart(Request r, Character c, Battle b)
        {
            StageChar(r);
            int stage = DataInt(r, "stage", -1);
            var row = Row("dungeon_data", stage) ?? throw new ActionFailed(ErrCode.FAILED, "关卡不存在");
            if (stage > c.MaxStage || stage > c.MaxEliteStage) Fail("请先通关前面的关卡");
            if (c.Level < Val(row, "level_limit")) Fail("等级达到" + (Val(row, "level_limit") + 1) + "级才能进入。");
            var rec = StageOf(c, stage);
            int free = mRes.VipValue(0, "elite_num", 0), max = mRes.VipValue(c.VipLevel, "elite_num", free);
            if (rec.EliteFights >= max) Fail("本关精英副本今日挑战次数已用完");
            CheckAp(c, Static("STAGE_ELITE_COST"));
            if (rec.EliteFights >= free)
            {
                int cost = sEliteVipCost[Math.Min((rec.EliteFights - free + 1) / 2, sEliteVipCost.Length - 1)];
                PayGold(c, cost);
            }
            rec.EliteFights++;
            b.Op = EnemyTeam(EnemyIds(row), Val(row, "ratio", 100));
        }

        void EliteBattleResult(Request r, Character c, Battle b, JsonObject result)
        {
            int stage = Json.Int(b.Request["stage"]);
            result["ap"] = c.AP;
            if (Json.Int(result["is_win"]) == 0) return;
            int cost = Static("STAGE_ELITE_COST");
            c.AP = Math.Max(0, c.AP - cost);
            result["cost_ap"] = cost;
            AddExp(c, result, BeatenExp(b.Op));
            GiveDrops(c, Row("dungeon_data", stage), result, new List<InvenItem>());
            if (stage == c.MaxEliteStage) c.MaxEliteStage++;
        }
        #endregion

        #region trial battles (J39)
        JsonNode AcData(int type) => type == 0 || type == 1 ? mRes.DataAll()?[sAcTables[type]] : null;

        /// open_weekday holds 1 (Monday) .. 7 (Sunday).
        bool AcOpen(int type)
        {
            int today = LocalNow().DayOfWeek == DayOfWeek.Sunday ? 7 : (int)LocalNow().DayOfWeek;
            return AcData(type)?["open_weekday"] is JsonArray days && days.Any(d => Json.Int(d) == today);
        }

        void EnterAcBattle(Request r, JsonObject ans)
        {
            StageChar(r);
            ans["animal"] = AcOpen(0) ? 1 : 0;
            ans["chip"] = AcOpen(1) ? 1 : 0;
        }

        void EnterActivityBattle(Request r, JsonObject ans)
        {
            var c = StageChar(r);
            int type = DataInt(r, "type", -1);
            if (AcData(type) == null || !AcOpen(type)) Fail("试炼尚未开启");
            ans["battle_level"] = c.AcLevel[type];
            ans["challenge_num"] = AC_DAILY_FIGHTS - c.AcFights[type];
        }

        void AcBattleStart(Request r, Character c, Battle b)
        {
            StageChar(r);
            int type = DataInt(r, "type", -1), stage = DataInt(r, "stage", -1);
            var rows = AcData(type)?["data"] as JsonArray;
            if (rows == null || stage < 0 || stage >= rows.Count) Fail("关卡不存在");
            if (!AcOpen(type)) Fail("试炼尚未开启");
            if (stage > c.AcLevel[type]) Fail("请先通关前面的关卡");
            if (c.Level < Val(rows[stage], "level_limit")) Fail("挑战该副本,人物等级必须达到" + (Val(rows[stage], "level_limit") + 1));
            if (c.AcFights[type] >= AC_DAILY_FIGHTS) Fail("今日的挑战次数已经用完");
            b.Op = EnemyTeam(EnemyIds(rows[stage]), Val(rows[stage], "ratio", 100));
        }

        void AcBattleResult(Request r, Character c, Battle b, JsonObject result)
        {
            int type = Json.Int(b.Request["type"]), stage = Json.Int(b.Request["stage"]);
            c.AcFights[type]++;
            if (Json.Int(result["is_win"]) == 0) return;
            AddExp(c, result, BeatenExp(b.Op));
            GiveDrops(c, ((JsonArray)AcData(type)["data"])[stage], result, new List<InvenItem>());
            if (stage == c.AcLevel[type]) c.AcLevel[type]++;
        }
        #endregion
    }
}
