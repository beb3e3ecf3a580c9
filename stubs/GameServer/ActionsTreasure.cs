// Treasures (AoYi, J59) and their clips (J60): a character's treasure list (list_id >= 0; an AoYi worn sits at
// list_id -1 - SKFiveElement.sGetEquipArrId(t_id) and goes into its battles as ay_list), the clips it holds of each
// treasure, combining, buying protection, and robbing a clip from another character or an NPC in a
// TREASURE_CLIP_ROB battle. Awards of clips and treasures (ChestType 22/23) land here, not in the bag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class TreasureItem
    {
        public int ListId, TId, Exp, Level, Grade;

        public JsonObject ToJson() => new JsonObject { ["list_id"] = ListId, ["t_id"] = TId, ["exp"] = Exp, ["level"] = Level, ["grade"] = Grade };
    }

    public sealed partial class Character
    {
        public List<TreasureItem> Treasures = new List<TreasureItem>();
        /// clip id (treasure_clip_data) -> how many
        public Dictionary<int, int> Clips = new Dictionary<int, int>();
        /// until when others cannot rob this character's clips
        public long TreaSafeTime;
        public long TreaRobDay;
        public int TreaRobCount;
    }

    public sealed partial class GameActions
    {
        const int STONE_METAL = 3, STONE_EARTH = 7;
        /// SKTreasureBattle's player cards
        const int ROB_LIST_NUM = 4;
        const int SAFE_SECONDS = 4 * 3600;

        void RegisterTreasure()
        {
            mHandlers[NetAction.GET_TREASURE_LIST] = (r, ans) => PutTreasureList(CharOfRequest(r), ans);
            mHandlers[NetAction.GET_TREASURE_EQUIPT] = TreasureEquip;
            mHandlers[NetAction.GET_TREASURE_INCREASE] = TreasureIncrease;
            mHandlers[NetAction.GET_TREASURE_ADVANCE] = TreasureAdvance;
            mHandlers[NetAction.TREASURE_SORT_OUT] = TreasureSortOut;
            mHandlers[NetAction.GET_TREASURE_CLIP_LIST] = (r, ans) => PutClipList(CharOfRequest(r), ans);
            mHandlers[NetAction.TREASURE_CLIP_COMBINE] = ClipCombine;
            mHandlers[NetAction.TREASURE_CLIP_SAFE_BUY] = ClipSafeBuy;
            mHandlers[NetAction.GET_TREASURE_CLIP_BATTLE_LIST] = ClipBattleList;
            mBattleStarts[BattleType.TREASURE_CLIP_ROB] = RobStart;
            mBattleResults[BattleType.TREASURE_CLIP_ROB] = RobResult;
        }

        #region the treasure list (J59)
        /// The character's treasures; the starting bag (which may hold some) is given first.
        List<TreasureItem> TreasuresOf(Character c)
        {
            Bag(c);
            return c.Treasures;
        }

        static bool IsAY(int tId) => tId >= STONE_METAL && tId <= STONE_EARTH;

        /// SKFiveElement.sGetEquipArrId
        static int EquipArrId(int tId) => tId == 6 ? 0 : tId == 7 ? 1 : tId == 3 ? 2 : tId == 5 ? 3 : tId == 4 ? 4 : -1;

        int MaxTreasures() => Static("TREASURE_INIT_NUM", 24);

        int FreeListId(Character c)
        {
            var used = new HashSet<int>(TreasuresOf(c).Select(t => t.ListId));
            int id = 0;
            while (used.Contains(id)) id++;
            return id;
        }

        void AddTreasure(Character c, int tId)
        {
            if (Row("treasure_data", tId) == null) Fail("珍宝不存在");
            TreasuresOf(c).Add(new TreasureItem { ListId = FreeListId(c), TId = tId });
        }

        /// GiveItem's clips and treasures.
        void GiveTreasurePart(Character c, int type, int id, int num)
        {
            if (type == InvenType.CLIP) c.Clips[id] = c.Clips.GetValueOrDefault(id) + num;
            else for (int i = 0; i < num; i++) AddTreasure(c, id);
        }

        TreasureItem FindTreasure(Character c, int listId) => TreasuresOf(c).FirstOrDefault(t => t.ListId == listId);

        void PutTreasureList(Character c, JsonObject ans)
        {
            var list = new JsonArray();
            foreach (var t in TreasuresOf(c).OrderBy(t => t.ListId)) list.Add(t.ToJson());
            // an empty "list" would leave the window without its arrays (SKTreasureMain.InitTreasure)
            if (list.Count > 0) ans["list"] = list;
            ans["max_num"] = MaxTreasures();
        }

        void TreasureEquip(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int listId = DataInt(r, "list_id");
            var t = FindTreasure(c, listId);
            if (t == null) Fail("珍宝不存在");
            int insert;
            if (listId < 0)
            {
                if (TreasuresOf(c).Count(x => x.ListId >= 0) >= MaxTreasures()) Fail("珍宝已满");
                insert = FreeListId(c);
            }
            else
            {
                if (!IsAY(t.TId)) Fail("只有奥义可以装备");
                insert = -1 - EquipArrId(t.TId);
                var old = FindTreasure(c, insert);
                if (old != null) old.ListId = listId;
            }
            t.ListId = insert;
            ans["list_id"] = listId;
            ans["insert_id"] = insert;
            NoteAoYiAchievements(c);
        }

        /// The materials named by list_arr (each once, in the list, not the treasure itself).
        List<TreasureItem> Materials(Request r, Character c, TreasureItem target)
        {
            var list = new List<TreasureItem>();
            if (Json.Get(r.Data, "list_arr") is JsonArray arr)
                foreach (var n in arr)
                {
                    var m = FindTreasure(c, Json.Int(n, -1));
                    if (m == null || m.ListId < 0 || m == target || list.Contains(m)) Fail("材料错误");
                    list.Add(m);
                }
            return list;
        }

        TreasureItem TargetAY(Request r, Character c)
        {
            var t = FindTreasure(c, DataInt(r, "list_id"));
            if (t == null || !IsAY(t.TId)) Fail("珍宝不存在");
            return t;
        }

        int GradeMax(int tId) => Row("treasure_data", tId)?["grade"] is JsonArray g ? g.Count - 1 : 0;

        int AdvanceNeedLevel(int grade) => grade < TableCount("treasure_grade") ? Val(Row("treasure_grade", grade), "level_limit") : 999999;

        /// TreasureAY.GetLevelMaxNowGrade
        int LevelCap(TreasureItem t) => t.Grade >= GradeMax(t.TId) ? Val(Row("treasure_data", t.TId), "level_max") : AdvanceNeedLevel(t.Grade + 1);

        /// Treasure/TreasureAY.GetProvideExp
        int ProvideExp(TreasureItem m)
        {
            int exp = Val(Row("treasure_data", m.TId), "base_exp");
            return IsAY(m.TId) ? exp + Val(Row("treasure_level", m.Level), "total_exp") + m.Exp : exp;
        }

        void PutTreasureChange(Character c, TreasureItem t, List<TreasureItem> used, JsonObject ans)
        {
            var removed = new JsonArray();
            foreach (var m in used)
            {
                TreasuresOf(c).Remove(m);
                removed.Add(m.ListId);
            }
            ans["trea_data"] = t.ToJson();
            ans["remove_list"] = removed;
            PutCharData(c, ans);
        }

        void TreasureIncrease(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var t = TargetAY(r, c);
            var used = Materials(r, c, t);
            if (used.Count == 0) Fail("没有可用的材料。");
            int cap = LevelCap(t);
            if (t.Level >= cap) Fail("已达到本阶等级上限，请先进阶。");
            int add = used.Sum(ProvideExp);
            int money = add * Static("TREASURE_INC_MONEY_RATE", 10);
            if (c.Money < money) Fail("铜钱不足");
            c.Money -= money;
            t.Exp += add;
            for (int need; t.Level < cap && t.Exp >= (need = Val(Row("treasure_level", t.Level + 1), "need_exp")); t.Level++) t.Exp -= need;
            if (t.Level >= cap) t.Exp = 0;
            PutTreasureChange(c, t, used, ans);
        }

        void TreasureAdvance(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var t = TargetAY(r, c);
            int gradeMax = GradeMax(t.TId);
            if (t.Grade >= gradeMax) Fail("已达到最高阶。");
            int next = t.Grade + 1;
            if (c.Level < AdvanceNeedLevel(next)) Fail("主公等级达到" + (AdvanceNeedLevel(next) + 1) + "级才能进阶。");
            var given = Materials(r, c, t);
            var used = new List<TreasureItem>();
            foreach (var need in Words(Json.Str(Row("treasure_data", t.TId)["grade"][next]["materials"], "")))
            {
                var pick = given.Where(m => m.TId == need[0] && m.Level == 0 && m.Grade == 0 && !used.Contains(m)).Take(need[1]).ToList();
                if (pick.Count < need[1]) Fail("材料不足。");
                used.AddRange(pick);
            }
            // TreasureAY.GetAdvanceNeedMoney
            int money = next > gradeMax ? 0 : Val(Row("treasure_grade", next), "need_money");
            if (c.Money < money) Fail("铜钱不足");
            c.Money -= money;
            t.Grade = next;
            PutTreasureChange(c, t, used, ans);
            NoteAoYiAchievements(c);
        }

        void TreasureSortOut(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var bag = TreasuresOf(c).Where(t => t.ListId >= 0)
                .OrderByDescending(t => IsAY(t.TId)).ThenByDescending(t => t.TId).ThenByDescending(t => t.Grade).ThenByDescending(t => t.Level).ThenBy(t => t.ListId).ToList();
            bool change = false;
            for (int i = 0; i < bag.Count; i++)
            {
                change |= bag[i].ListId != i;
                bag[i].ListId = i;
            }
            ans["change"] = change;
            PutTreasureList(c, ans);
        }

        /// KAchievementPanel.USER_ACHIVEMENT.AOYI<n>_<grade>: how many AoYi worn have reached the grade.
        void NoteAoYiAchievements(Character c)
        {
            int[] grades = { 2, 2, 3, 4, 5 };
            for (int i = 0; i < grades.Length; i++)
                NoteAchievement(c, 34 + i, TreasuresOf(c).Count(t => t.ListId < 0 && t.Grade >= grades[i]));
        }

        /// ay_list of a character's battle team: the AoYi it wears.
        void PutAoYi(Character c, JsonObject team)
        {
            var ay = new JsonArray();
            foreach (var t in TreasuresOf(c).Where(t => t.ListId < 0).OrderByDescending(t => t.ListId)) ay.Add(t.ToJson());
            if (ay.Count > 0) team["ay_list"] = ay;
        }
        #endregion

        #region clips (J60)
        /// The treasures made of clips, as (t_id, first clip id, clip count); ELITE_ALL first, as the tutorial expects.
        List<int[]> ClipTreasures()
        {
            var list = new List<int[]>();
            for (int id = TableCount("treasure_data") - 1; id >= 0; id--)
            {
                var row = Row("treasure_data", id);
                if (Val(row, "clip_num") > 0) list.Add(new[] { id, Val(row, "clip_start"), Val(row, "clip_num") });
            }
            return list;
        }

        void PutClipList(Character c, JsonObject ans)
        {
            Bag(c);
            var list = new JsonArray();
            foreach (var t in ClipTreasures())
            {
                var o = new JsonObject { ["t_id"] = t[0] };
                for (int j = 0; j < t[2]; j++) o["clip_" + j] = c.Clips.GetValueOrDefault(t[1] + j);
                list.Add(o);
            }
            ans["list"] = list;
            ans["safe_time"] = c.TreaSafeTime;
        }

        void ClipCombine(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int tId = DataInt(r, "t_id", -1);
            var t = ClipTreasures().FirstOrDefault(x => x[0] == tId);
            if (t == null) Fail("珍宝不存在");
            for (int j = 0; j < t[2]; j++)
                if (c.Clips.GetValueOrDefault(t[1] + j) <= 0) Fail("残卷尚未集齐，无法合成。");
            if (TreasuresOf(c).Count(x => x.ListId >= 0) >= MaxTreasures()) Fail("珍宝已满");
            for (int j = 0; j < t[2]; j++) c.Clips[t[1] + j]--;
            AddTreasure(c, tId);
            ans["t_id"] = tId;
            PutClipList(c, ans);
        }

        void ClipSafeBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int cost = Static("TREASURE_SAFE_COST", 20);
            PayGold(c, cost);
            c.TreaSafeTime = Math.Max(c.TreaSafeTime, ServerState.Now()) + SAFE_SECONDS;
            ans["safe_time"] = c.TreaSafeTime;
            PutCharData(c, ans);
        }

        int RobCountToday(Character c)
        {
            long day = ServerState.Now() / 86400;
            if (c.TreaRobDay != day) { c.TreaRobDay = day; c.TreaRobCount = 0; }
            return c.TreaRobCount;
        }

        int ClipTreasure(int clipId)
        {
            var row = Row("treasure_clip_data", clipId);
            if (row == null) Fail("残卷不存在");
            return Val(row, "t_id");
        }

        /// The rob targets of a clip: characters holding it (nearest in level first), then NPCs.
        void ClipBattleList(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int clipId = DataInt(r, "clip_id", -1);
            ClipTreasure(clipId);
            var list = new JsonArray();
            var holders = mState.CharsByUid.Values.Where(o => o != c && o.ServerIndex == c.ServerIndex && o.Clips.GetValueOrDefault(clipId) > 0)
                .OrderBy(o => Math.Abs(o.Level - c.Level)).ThenBy(o => o.CharUid).Take(ROB_LIST_NUM / 2);
            foreach (var o in holders)
            {
                var team = CharTeam(o);
                list.Add(new JsonObject
                {
                    ["char_uid"] = o.CharUid, ["char_name"] = o.NickName, ["char_level"] = o.Level, ["hero_list"] = HeroCards(team),
                    ["battle_strength"] = TeamStrength(team), ["safe_time"] = o.TreaSafeTime,
                });
            }
            while (list.Count < ROB_LIST_NUM)
            {
                long seed = Random.Shared.Next(1, int.MaxValue);
                var team = NpcTeam(c, seed);
                var lead = (JsonObject)((JsonArray)team["hero_list"])[0];
                list.Add(new JsonObject
                {
                    ["is_npc"] = true, ["seed"] = seed, ["char_name"] = Json.Str(Row("hero_data", Json.Int(lead["hero_id"]))?["name"], "?"),
                    ["char_level"] = Json.Int(lead["char_level"]), ["hero_list"] = HeroCards(team), ["battle_strength"] = TeamStrength(team),
                });
            }
            ans["list"] = list;
            ans["rob_count"] = RobCountToday(c);
        }

        static JsonArray HeroCards(JsonObject team)
        {
            var arr = new JsonArray();
            foreach (var h in (JsonArray)team["hero_list"])
                arr.Add(new JsonObject { ["hero_id"] = h["hero_id"].DeepClone(), ["hero_level"] = h["hero_level"].DeepClone(), ["hero_grade"] = h["hero_grade"].DeepClone() });
            return arr;
        }

        /// SKHeroData.GetBattlePoint with every ratio 1.
        static int TeamStrength(JsonObject team)
        {
            int sum = 0;
            foreach (var h in (JsonArray)team["hero_list"])
                foreach (var k in new[] { "hp", "sp", "att_min", "att_max", "speed", "pierce", "block", "hit", "evade", "brk", "defence", "crit", "tough" })
                    sum += Json.Int(h[k]);
            return sum;
        }

        /// An NPC that the seed makes: as many heroes of hero_data as the robber leads, a little below its level.
        JsonObject NpcTeam(Character c, long seed)
        {
            var rand = new Random((int)(seed % int.MaxValue));
            int heroes = TableCount("hero_data"), level = Math.Max(0, c.Level - rand.Next(3)), n = Math.Max(1, ((JsonArray)CharTeam(c)["hero_list"]).Count);
            var list = new JsonArray();
            for (int i = 0; i < n && heroes > 0; i++)
            {
                var h = HeroStats(rand.Next(heroes), level, 0, 0);
                h["list_id"] = i;
                h["char_level"] = level;
                h["weapon_id"] = -1;
                h["skill"] = "-1";
                list.Add(h);
            }
            return new JsonObject { ["hero_list"] = list };
        }

        void RobStart(Request r, Character c, Battle b)
        {
            int clipId = DataInt(r, "clip_id", -1);
            ClipTreasure(clipId);
            if (c.AP < Static("TREASURE_BATTLE_COST", 2)) throw new ActionFailed(ErrCode.NO_AP, "体力不足");
            if (RobCountToday(c) >= Val(Row("vip_data", c.VipLevel), "trea_rob_num")) Fail("今日抢夺次数已用完。");
            if (DataInt(r, "is_npc") != 0)
            {
                b.Seed = Json.Long(Json.Get(r.Data, "seed"));
                b.Op = NpcTeam(c, b.Seed);
            }
            else
            {
                var op = OpChar(r);
                if (op == c || op.Clips.GetValueOrDefault(clipId) <= 0) Fail("对方已没有这件残卷");
                if (op.TreaSafeTime > ServerState.Now()) Fail("对方处于保护中，无法抢夺。");
                // robbing a player ends one's own protection
                c.TreaSafeTime = 0;
                b.Op = CharTeam(op);
            }
            c.TreaRobCount++;
        }

        /// success: a won rob takes the clip from the character robbed; from an NPC by the clip's npc_rate.
        void RobResult(Request r, Character c, Battle b, JsonObject result)
        {
            int cost = Static("TREASURE_BATTLE_COST", 2);
            result["ap"] = c.AP;
            result["cost_ap"] = cost;
            c.AP = Math.Max(0, c.AP - cost);
            int clipId = DataInt(r, "clip_id", -1);
            bool success = false;
            if (Json.Int(result["is_win"]) == 1)
            {
                AddExp(c, result, BeatenExp(b.Op));
                if (!result.ContainsKey("add_exp")) result["add_exp"] = 0;
                int money = 100 + 20 * c.Level;
                c.Money += money;
                result["money"] = money;
                if (DataInt(r, "is_npc") != 0) success = b.Seed % 100 < Val(Row("treasure_data", ClipTreasure(clipId)), "npc_rate");
                else if (mState.FindChar(Json.Long(Json.Get(r.Data, "op_uid"))) is Character op && op.Clips.GetValueOrDefault(clipId) > 0)
                {
                    op.Clips[clipId]--;
                    success = true;
                }
                if (success) c.Clips[clipId] = c.Clips.GetValueOrDefault(clipId) + 1;
            }
            result["success"] = success;
        }
        #endregion
    }
}
