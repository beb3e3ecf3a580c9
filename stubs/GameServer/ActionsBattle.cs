// Battles (J40): GAME_BATTLE_START builds both teams from the characters and tables the server holds and keeps the
// battle; GAME_BATTLE_RESULT takes the outcome that the client's simulation reached and keeps the rewards.
// An area adds its battle type from its own Register<Area>(): mBattleStarts[type] fills battle.Op (and may cost,
// check, script), mBattleResults[type] adds its fields and rewards to result_data. A type without a start of its
// own fights the character that the request's op_uid names.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// NetActionBattle (CommDelegate.cs), sent as battle_type.
    public enum BattleType
    {
        TEST, FRIEND, MINE_ROB, MISSION, ARENA, ARENA_REVENGE, TRAINING, PURGATORY, PURGATORY_BATTLE_AUTO, REPLAY, OPEN,
        ELITE, TREASURE_CLIP_ROB, EXPEDITION, ACBATTLE, NEW_MINE_ROB, COUNTRY_TOWN,
    }

    /// One battle as started: its request, seed and teams (self_list / op_list of battle_data), kept until its result.
    public sealed class Battle
    {
        public BattleType Type;
        public JsonObject Request;
        public long Seed;
        public int BgId = -1;
        public JsonObject Self;
        public JsonObject Op;
        /// battle_script lines ({action, side, data1..3, word}) and their script_type, or null.
        public JsonArray Script;
        public int ScriptType;
        /// A result known at the start (replays): sent as result_data, no GAME_BATTLE_RESULT follows.
        public JsonObject Result;
    }

    public sealed partial class Character
    {
        /// The lead hero's skills, "id,level;..." as a hero's "skill" is written (SkillScript), "-1" for none.
        public string Skill = "-1";
        public Battle CurBattle;
    }

    public sealed partial class GameActions
    {
        readonly Dictionary<BattleType, Action<Request, Character, Battle>> mBattleStarts = new Dictionary<BattleType, Action<Request, Character, Battle>>();
        readonly Dictionary<BattleType, Action<Request, Character, Battle, JsonObject>> mBattleResults = new Dictionary<BattleType, Action<Request, Character, Battle, JsonObject>>();

        void RegisterBattle()
        {
            mHandlers[NetAction.GAME_BATTLE_START] = BattleStart;
            mHandlers[NetAction.GAME_BATTLE_RESULT] = BattleResult;
            mBattleStarts[BattleType.OPEN] = OpenBattleStart;
        }

        #region battle start and result (J40)
        void BattleStart(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var b = new Battle { Type = (BattleType)DataInt(r, "battle_type", -1), Request = r.Data.DeepClone().AsObject(), Seed = Random.Shared.Next(1, int.MaxValue) };
            b.Self = CharTeam(c);
            // a type of its own area's, else a fight with the character op_uid (TEST, FRIEND ...)
            if (mBattleStarts.TryGetValue(b.Type, out var start)) start(r, c, b);
            else if (DataHas(r, "op_uid")) b.Op = CharTeam(OpChar(r));
            else Fail("该战斗尚未开放");
            if (b.Op == null || b.Self == null) Fail("战斗数据错误");
            c.CurBattle = b.Result == null ? b : null;

            var data = new JsonObject { ["seed"] = b.Seed, ["self_list"] = b.Self.DeepClone(), ["op_list"] = b.Op.DeepClone() };
            if (b.BgId >= 0) data["bg_id"] = b.BgId;
            ans["battle_data"] = data;
            if (b.Result != null) ans["result_data"] = b.Result.DeepClone();
            if (b.Script != null)
            {
                ans["battle_script"] = b.Script.DeepClone();
                ans["script_type"] = b.ScriptType;
            }
        }

        void BattleResult(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var b = c.CurBattle;
            if (b == null || (int)b.Type != DataInt(r, "battle_type", -1) || Json.Long(Json.Get(r.Data, "seed")) != b.Seed) Fail("战斗已失效");
            c.CurBattle = null;
            // a skipped battle (BattleJump) comes with no is_win: decided from the two teams, as the auto battles are
            bool win = DataHas(r, "is_win") ? DataInt(r, "is_win") == 1 : FightValue(b.Self) >= FightValue(b.Op);
            var result = new JsonObject { ["is_win"] = win ? 1 : 0, ["old_level"] = c.Level, ["old_exp"] = c.Exp };
            // a type of its own area's gives its own rewards, else a win gives exp for the heroes beaten
            if (mBattleResults.TryGetValue(b.Type, out var hook)) hook(r, c, b, result);
            else if (win) AddExp(c, result, BeatenExp(b.Op));
            CountBattleQuest(c, b.Type, win);
            ans["result_data"] = result;
            PutCharData(c, ans);
        }

        /// Exp for beating a team: kill_monster_exp (k_comm_data) at each hero's level.
        int BeatenExp(JsonObject team)
        {
            var table = CommData()?["kill_monster_exp"] as JsonArray;
            int exp = 0;
            if (table != null && table.Count > 0)
                foreach (var h in (JsonArray)team["hero_list"])
                    exp += Json.Int(table[Math.Min(Math.Max(0, Json.Int(h["char_level"])), table.Count - 1)]);
            return exp;
        }

        /// Adds exp to the character (ActionsSkill.cs: levels and their skills); result_data's add_exp and level_up.
        void AddExp(Character c, JsonObject result, int exp)
        {
            if (exp <= 0) return;
            result["add_exp"] = exp;
            var levelUp = GainExp(c, exp);
            if (levelUp != null) result["level_up"] = levelUp;
        }

        Character OpChar(Request r)
        {
            var op = mState.FindChar(Json.Long(Json.Get(r.Data, "op_uid")));
            if (op == null) Fail("对手不存在");
            return op;
        }
        #endregion

        #region teams
        /// A character's team: the heroes it wears in the team's order (Inventory.cs), the lead with its skills.
        public JsonObject CharTeam(Character c)
        {
            var list = new JsonArray();
            foreach (int m in Team(c))
                if (Worn(c, -m, PART_HERO) is InvenItem hero) list.Add(HeroStats(c, -m, hero));
            var team = new JsonObject { ["hero_list"] = list };
            if (c.WinRoar != "-1") team["win_word"] = c.WinRoar;
            PutAoYi(c, team);
            return team;
        }

        /// NPCs of enemy_data at `ratio` percent of their stats, with the skills npc_calc_hero gives their kind of hero.
        public JsonObject EnemyTeam(IEnumerable<int> enemyIds, int ratio = 100)
        {
            var list = new JsonArray();
            foreach (int id in enemyIds)
            {
                var e = Row("enemy_data", id) ?? throw new ActionFailed(ErrCode.FAILED, "敌人不存在");
                var h = new JsonObject { ["hero_id"] = Json.Int(e["hero_id"]), ["enemy_id"] = id, ["char_level"] = Json.Int(e["char_level"]) };
                foreach (var k in new[] { "hp", "att_min", "att_max", "pierce", "block", "hit", "evade", "brk", "defence", "crit", "tough" })
                    h[k] = Json.Int(e[k]) * ratio / 100;
                foreach (var k in new[] { "sp", "speed" })
                    h[k] = ratio < 100 && Json.Int(e[k]) > 100 ? 100 + (Json.Int(e[k]) - 100) * ratio / 100 : Json.Int(e[k]);
                var hero = Row("hero_data", Json.Int(e["hero_id"]));
                var calc = Row("npc_calc_hero", Json.Int(hero?["desc"]) * 4 + Json.Int(hero?["expert_type"]));
                var skills = new List<string>();
                if (calc?["skill_arr"] is JsonArray arr) foreach (var s in arr) skills.Add(Json.Int(s) + ",0");
                h["skill"] = skills.Count > 0 ? string.Join(";", skills) : "-1";
                list.Add(h);
            }
            return new JsonObject { ["hero_list"] = list };
        }

        /// A hero's battle stats as SKHeroData works them out from the tables (level, growth, level and grade data) and the words it wears.
        public JsonObject HeroStats(int heroId, int charLevel, int heroLevel, int grade, List<int[]> gear = null)
        {
            var hd = Row("hero_data", heroId) ?? throw new ActionFailed(ErrCode.FAILED, "武将不存在");
            int V(string k, int d) => mRes.StaticValue(k, d);
            var s = new Dictionary<int, int>();
            int Get(int word) => s.TryGetValue(word, out int v) ? v : 0;
            void Add(int word, int v) => s[word] = Get(word) + v;
            int grow(string k) => (V("SOUL_COUNT_BASE", 100) + V("SOUL_COUNT_RATIO", 10) * heroLevel) * Json.Int(hd[k]) / 100;
            Add(W_STR, Json.Int(hd["base_str"]) + grow("grow_str"));
            Add(W_AGI, Json.Int(hd["base_agi"]) + grow("grow_agi"));
            Add(W_STA, Json.Int(hd["base_sta"]) + grow("grow_sta"));
            foreach (var w in Words(Json.Str(hd["level_data"], ""))) Add(w[0], w[1] * heroLevel);
            if (hd["grade_data"] is JsonArray gd)
                for (int i = 0; i < Math.Min(grade, gd.Count); i++) foreach (var w in Words(Json.Str(gd[i], ""))) Add(w[0], w[1]);
            if (gear != null) foreach (var w in gear) Add(w[0], w[1]);

            int hp = V("CHAR_HP_INIT", 300) + V("CHAR_HP_INCRE", 30) * charLevel + Get(W_HP), sp = V("CHAR_MP_INIT", 100) + Get(W_SP);
            int speed = V("CHAR_SPEED_INIT", 100), att = V("CHAR_ATT_INIT", 20) + Get(W_ATT);
            int attMin = att + Get(W_MIN_ATT), attMax = att + Get(W_MAX_ATT);
            int pierce = Get(W_PIERCE), evade = Get(W_EVADE), block = Get(W_BLOCK);
            int cs = Json.Int(hd["convert_str"]), ca = Json.Int(hd["convert_agi"]), ct = Json.Int(hd["convert_sta"]);
            if (cs > 0 && ca > 0 && ct > 0)
            {
                int str = Get(W_STR) * 100 / cs, agi = Get(W_AGI) * 100 / ca, sta = Get(W_STA) * 100 / ct;
                attMin = attMin * (10000 + str + Get(W_ATT_PCT)) / 10000;
                attMax = Math.Max(attMin, attMax * (10000 + str + Get(W_ATT_PCT)) / 10000);
                pierce += str / 100;
                speed = speed * (10000 + agi + Get(W_SPEED_PCT)) / 10000;
                evade += agi / 100;
                hp = hp * (10000 + sta + Get(W_HP_PCT)) / 10000;
                sp = sp * (10000 + sta + Get(W_SP_PCT)) / 10000;
                block += sta / 100;
            }
            return new JsonObject
            {
                ["hero_id"] = heroId, ["hero_level"] = heroLevel, ["hero_grade"] = grade,
                ["str"] = Get(W_STR), ["agi"] = Get(W_AGI), ["sta"] = Get(W_STA),
                ["hp"] = hp, ["sp"] = sp, ["att_min"] = attMin, ["att_max"] = attMax, ["speed"] = speed,
                ["pierce"] = pierce, ["block"] = block, ["hit"] = Get(W_HIT), ["evade"] = evade, ["brk"] = Get(W_BRK),
                ["defence"] = Get(W_DEFENCE), ["crit"] = Get(W_CRIT), ["tough"] = Get(W_TOUGH),
            };
        }

        // KGameDefine.EquipWordEN
        const int W_STR = 0, W_AGI = 1, W_STA = 2, W_ATT_PCT = 3, W_MIN_ATT = 4, W_MAX_ATT = 5, W_BLOCK = 6, W_SPEED_PCT = 7, W_EVADE = 8,
            W_HP = 9, W_HP_PCT = 10, W_SP = 11, W_SP_PCT = 12, W_PIERCE = 13, W_HIT = 14, W_BRK = 15, W_DEFENCE = 16, W_CRIT = 17, W_TOUGH = 18, W_ATT = 19;

        /// "word,value;word,value" pairs.
        static List<int[]> Words(string data)
        {
            var list = new List<int[]>();
            foreach (var part in data.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = part.Split(',');
                if (kv.Length == 2 && int.TryParse(kv[0], out int k) && int.TryParse(kv[1], out int v)) list.Add(new[] { k, v });
            }
            return list;
        }

        /// k_comm_data (level-up and monster exp).
        JsonObject CommData()
        {
            var bytes = mRes.ReadFile("MiscData/k_comm_data.ab");
            try { return bytes == null ? null : JsonNode.Parse(bytes) as JsonObject; }
            catch (System.Text.Json.JsonException) { return null; }
        }

        #endregion

        #region the opening's battle (J05)
        /// The story's first battle: the new hero with Guan Yu and Zhang Fei against a Yellow Turban and Lü Bu, with its lines.
        void OpenBattleStart(Request r, Character c, Battle b)
        {
            foreach (int id in new[] { 1, 2 })
            {
                var ally = HeroStats(id, c.Level + 5, 0, 0);
                ally["char_level"] = c.Level + 5;
                ally["weapon_id"] = -1;
                ally["skill"] = "1,0";
                ((JsonArray)b.Self["hero_list"]).Add(ally);
            }
            b.Op = EnemyTeam(new[] { 0, 3 }, 60);
            b.BgId = 0;
            b.ScriptType = 1;
            b.Script = new JsonArray(
                Line(1, -1, 0, 0, "苍天已死，黄天当立！"),
                Line(0, -1, 0, 0, "贼寇休走，看招！"),
                Line(1, 1, 0, 0, "吾乃吕布，谁敢一战！"),
                Line(0, -1, 1, 1, "天下大乱，吾等当匡扶汉室！"));
        }

        /// A battle_script line: SKBattleAction.SPEAK by side (0 self, 1 op); data1 the hero from which it speaks (-1 any),
        /// data2 0 at the start of a round / 1 at its end, data3 at the end: 1 only on a win, 2 only on a loss.
        static JsonObject Line(int side, int data1, int data2, int data3, string word) =>
            new JsonObject { ["action"] = 0, ["side"] = side, ["data1"] = data1, ["data2"] = data2, ["data3"] = data3, ["word"] = word };
        #endregion
    }
}
