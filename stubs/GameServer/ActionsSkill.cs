// Skills (J33) and levelling up (J35): the character's skill table (40 skills, "id,level"), the skill slots of each
// hero (the `skill` of battle_list, which the battle reads), buying a slot, re-rolling the table; each level gained
// teaches a skill or raises one (skill_update {up_data, skill_data}, as LevelUpFrameScript reads it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// Skill id -> level (-1 not learned); null until first used.
        public int[] SkillTable;
        /// A re-rolled table waiting to be taken (GAME_REFRESH_SKILL_SET), else null.
        public int[] SkillTempTable;
        /// Per hero_at: the skill id in each slot (-1 empty).
        public int[][] SkillSlots;
        public int SkillSlotNum = GameActions.SKILL_SLOT_INIT;
        public int SkillFreeNum;
        public long SkillFreeDay;
        /// Per hero_at: its `skill` as battle_list carries it ("id,level;...").
        public string[] HeroSkill = new string[GameActions.HERO_LIST_MAX];
    }

    public sealed partial class GameActions
    {
        /// SkillCache.TABEL_MAX / SLOT_MAX, SKSkill.LEVEL_MAX.
        public const int SKILL_TABLE_MAX = 40, SKILL_SLOT_MAX = 7, SKILL_LEVEL_MAX = 4;
        public const int SKILL_SLOT_INIT = 2;

        void RegisterSkill()
        {
            mHandlers[NetAction.GAME_SKILL] = (r, ans) => PutSkill(CharOfRequest(r), ans, true);
            mHandlers[NetAction.GAME_SKILL_CHANGE_SLOT] = SkillChangeSlot;
            mHandlers[NetAction.GAME_SKILL_EXPAND] = SkillExpand;
            mHandlers[NetAction.GAME_SKILL_REFRESH] = SkillRefresh;
            mHandlers[NetAction.GAME_REFRESH_SKILL_SET] = SkillRefreshSet;
        }

        #region the table
        /// Skills that the tables describe (skill_data rows).
        int SkillCount() => Math.Min(SKILL_TABLE_MAX, TableCount("skill_data"));

        /// The character's table; on first use its first skill and one skill point for each level it already has.
        public int[] Skills(Character c)
        {
            if (c.SkillTable != null) return c.SkillTable;
            c.SkillTable = Enumerable.Repeat(-1, SKILL_TABLE_MAX).ToArray();
            c.SkillSlots = new int[HERO_LIST_MAX][];
            for (int at = 0; at < HERO_LIST_MAX; at++) c.SkillSlots[at] = Enumerable.Repeat(-1, SKILL_SLOT_MAX).ToArray();
            for (int lv = 0; lv <= c.Level; lv++) SkillPoint(c);
            SyncHeroSkills(c);
            return c.SkillTable;
        }

        /// One skill point: a new skill (the lead hero's recommended ones first), else a level on a learned one. Returns its id.
        int SkillPoint(Character c)
        {
            var t = c.SkillTable;
            var unlearned = Enumerable.Range(0, SkillCount()).Where(i => t[i] < 0).ToList();
            var raisable = Enumerable.Range(0, SkillCount()).Where(i => t[i] >= 0 && t[i] < SKILL_LEVEL_MAX).ToList();
            if (unlearned.Count == 0 && raisable.Count == 0) return -1;
            var recommended = unlearned.Where(i => RecommendedSkills(c).Contains(i)).ToList();
            int id;
            if (recommended.Count > 0) id = recommended[0];
            else if (unlearned.Count > 0 && (raisable.Count == 0 || Random.Shared.Next(2) == 0)) id = unlearned[Random.Shared.Next(unlearned.Count)];
            else id = raisable[Random.Shared.Next(raisable.Count)];
            t[id]++;
            return id;
        }

        /// SKHeroData.GetRecommendSkill: npc_calc_hero's skills for the lead hero's kind.
        List<int> RecommendedSkills(Character c)
        {
            var hero = Row("hero_data", c.HeroId);
            var calc = Row("npc_calc_hero", Val(hero, "desc") * 4 + Val(hero, "expert_type"));
            return calc?["skill_arr"] is JsonArray arr ? arr.Select(s => Json.Int(s)).ToList() : new List<int>();
        }

        public static string TableString(int[] table) =>
            string.Join(";", table.Select((lv, id) => (lv, id)).Where(p => p.lv >= 0).Select(p => p.id + "," + p.lv));

        /// Each hero's `skill` as battle_list carries it: "id,level" for each open slot; the lead's is the battle's Skill.
        void SyncHeroSkills(Character c)
        {
            for (int at = 0; at < HERO_LIST_MAX; at++)
                c.HeroSkill[at] = string.Join(";", c.SkillSlots[at].Take(c.SkillSlotNum)
                    .Select(id => id >= 0 ? id + "," + c.SkillTable[id] : "-1,-1"));
            c.Skill = c.HeroSkill[c.LeadAt];
        }

        /// Puts a learned skill into the lead hero's first empty slot (levels 2-5: "技能已自动装备").
        void AutoEquip(Character c, int id)
        {
            var slots = c.SkillSlots[c.LeadAt];
            if (id < 0 || slots.Take(c.SkillSlotNum).Contains(id)) return;
            int free = Array.IndexOf(slots.Take(c.SkillSlotNum).ToArray(), -1);
            if (free >= 0) slots[free] = id;
        }

        /// SkillCache.GetSkillDataFromNet's fields.
        void PutSkillData(Character c, JsonObject ans, int[] table)
        {
            ans["skill_table"] = TableString(table);
            ans["skill_expert"] = "";
            ans["slot_num"] = c.SkillSlotNum;
            ans["free_num"] = SkillFreeNum(c);
        }

        int SkillFreeNum(Character c)
        {
            long day = ServerState.Now() / 86400;
            if (c.SkillFreeDay != day) { c.SkillFreeDay = day; c.SkillFreeNum = 0; }
            return c.SkillFreeNum;
        }

        void PutSkill(Character c, JsonObject ans, bool heroes)
        {
            Skills(c);
            PutSkillData(c, ans, c.SkillTable);
            if (!heroes) return;
            PutHeroes(c, ans, "battle_list");
            ans["mercenary"] = new JsonArray(Team(c).Select(m => (JsonNode)m).ToArray());
        }
        #endregion

        #region levelling up (J35)
        /// Adds exp and levels up by char_level_up_exp; each level teaches a skill. Returns skill_update, or null when no level was gained.
        public JsonObject GainExp(Character c, int exp)
        {
            var need = CommData()?["char_level_up_exp"] as JsonArray;
            Skills(c);
            c.Exp += Math.Max(0, exp);
            var ups = new JsonArray();
            while (need != null && c.Level < need.Count && c.Exp >= Json.Int(need[c.Level]))
            {
                c.Exp -= Json.Int(need[c.Level]);
                c.Level++;
                int id = SkillPoint(c);
                if (c.Level > 1 && c.Level < 6) AutoEquip(c, id);
                var up = new JsonObject { ["to_level"] = c.Level, ["skill_id"] = id, ["new_level"] = id >= 0 ? c.SkillTable[id] : 0 };
                ups.Add(up);
            }
            if (ups.Count == 0) return null;
            SyncHeroSkills(c);
            PutHeroes(c, (JsonObject)ups[ups.Count - 1], "battle_list");
            var skillData = new JsonObject();
            PutSkillData(c, skillData, c.SkillTable);
            return new JsonObject { ["up_data"] = ups, ["skill_data"] = skillData };
        }

        /// skill_update when nothing was gained (its readers always take skill_data).
        JsonObject NoLevelUp(Character c)
        {
            var skillData = new JsonObject();
            PutSkillData(c, skillData, Skills(c));
            return new JsonObject { ["up_data"] = new JsonArray(), ["skill_data"] = skillData };
        }
        #endregion

        #region slots, expand, re-roll (J33)
        /// update_skill: [{index: hero_at, skill: "id;id;..."}]: learned skills, each once a hero, in open slots.
        void SkillChangeSlot(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var t = Skills(c);
            var list = Json.Get(r.Data, "update_skill") as JsonArray ?? new JsonArray();
            var changes = new List<(int at, int[] slots)>();
            foreach (var h in list)
            {
                int at = Json.Int(h?["index"], -1);
                if (at < 0 || at >= HERO_LIST_MAX || Worn(c, at, PART_HERO) == null) Fail("武将不存在");
                var slots = Enumerable.Repeat(-1, SKILL_SLOT_MAX).ToArray();
                var ids = (Json.Str(h["skill"], "-1") ?? "-1").Split(';');
                for (int i = 0; i < ids.Length && i < SKILL_SLOT_MAX; i++)
                {
                    int id = int.TryParse(ids[i].Trim(), out int v) ? v : -1;
                    if (id < 0) continue;
                    if (i >= c.SkillSlotNum) Fail("技能栏未开启");
                    if (id >= SKILL_TABLE_MAX || t[id] < 0) Fail("技能未领悟");
                    if (slots.Contains(id)) Fail("同一武将不能装备相同技能");
                    slots[i] = id;
                }
                changes.Add((at, slots));
            }
            foreach (var (at, slots) in changes) c.SkillSlots[at] = slots;
            SyncHeroSkills(c);
            bool full = Team(c).All(m => Worn(c, -m, PART_HERO) == null || c.SkillSlots[-m].Take(c.SkillSlotNum).All(id => id >= 0));
            ans["skill_hint_flag"] = full ? 0 : 1;
        }

        /// One more slot, up to the VIP level's skill_slot, for SKILL_EXTENSION_COST gold.
        void SkillExpand(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            Skills(c);
            if (c.SkillSlotNum >= Math.Min(SKILL_SLOT_MAX, mRes.VipValue(c.VipLevel, "skill_slot", SKILL_SLOT_INIT))) Fail("VIP等级不足");
            int cost = Static("SKILL_EXTENSION_COST");
            PayGold(c, cost);
            c.SkillSlotNum++;
            SyncHeroSkills(c);
            PutCharData(c, ans);
            ans["slot_num"] = c.SkillSlotNum;
        }

        /// Re-rolls the table: the same levels on other skills, free VIP free_skil_reset times a day, then SKILL_RESET_COST.
        void SkillRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var t = Skills(c);
            if (c.Level + 1 < Static("SKILL_REMOVE_LEVEL")) Fail("等级不足");
            if (SkillFreeNum(c) >= mRes.VipValue(c.VipLevel, "free_skil_reset", 0))
            {
                int cost = Static("SKILL_RESET_COST");
                PayGold(c, cost);
            }
            c.SkillFreeNum++;
            var levels = t.Where(lv => lv >= 0).ToList();
            var ids = Enumerable.Range(0, SkillCount()).OrderBy(_ => Random.Shared.Next()).Take(levels.Count).ToList();
            c.SkillTempTable = Enumerable.Repeat(-1, SKILL_TABLE_MAX).ToArray();
            for (int i = 0; i < ids.Count; i++) c.SkillTempTable[ids[i]] = levels[i];
            PutSkillData(c, ans, c.SkillTempTable);
            PutCharData(c, ans);
        }

        /// Takes the re-rolled table; every hero's slots are emptied.
        void SkillRefreshSet(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            Skills(c);
            if (c.SkillTempTable == null) Fail("没有可更换的技能");
            c.SkillTable = c.SkillTempTable;
            c.SkillTempTable = null;
            foreach (var slots in c.SkillSlots) Array.Fill(slots, -1);
            SyncHeroSkills(c);
            PutSkill(c, ans, true);
            PutCharData(c, ans);
        }
        #endregion
    }
}
