// The forge's actions (J31: strengthen, merge heroes/pets/gems, star up, re-roll words, enchant, gem holes) and the
// hero/pet convert (J32). What each takes follows ForgeScript's and TranslateScript's Get*Cost*/Get*ItemID: the forge
// stone of the equipment's level band when the bag holds one, else money (gold for enchanting and holes).
// An equipment's data is "words#holes@gem,level;..#enchant,value" (InventoryEquip, CharInventoryData.GetEquipDataDesc).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// Merges and conversions done today: each makes the next dearer (forgeCount: up_num, translate_num).
        public int ForgeUpNum, TranslateNum;
        public long ForgeDay;
        /// A re-roll not saved yet: the equipment and its new words.
        public InvenItem RefreshItem;
        public string RefreshWords;
    }

    public sealed partial class GameActions
    {
        /// The forge's items, one per level band (level_require below 30, 60, else): ForgeScript.Get*ItemID.
        const int ITEM_STRENGTHEN = 0, ITEM_REFRESH = 3, ITEM_MAGIC = 6, ITEM_HOLE = 9;
        const int HERO_GRADE_MAX = 5;
        /// RatioActivtyType and KDailyPanel.QuestType of the forge and the convert.
        const int RATIO_EQUIP_UP = 1, RATIO_TRANSLATE = 2, RATIO_COMBINE = 5, QUEST_EQUIP_UP = 7, QUEST_COMBINE = 9, QUEST_TRANSLATE = 10;
        /// KGameDefine.EquipWordEN 0..28, the words with a range in word_volatility_data ("<name>_max").
        static readonly string[] sWordNames = { "str", "agi", "sta", "att_pct", "min_att", "max_att", "block", "speed_pct", "evade", "hp",
            "hp_pct", "sp", "sp_pct", "pierce", "hit", "brk", "defence", "crit", "tough", "att", "speed", "block_pct", "evade_pct",
            "pierce_pct", "hit_pct", "brk_pct", "defence_pct", "crit_pct", "tough_pct" };
        static readonly string[] sRareNames = { "low", "mid", "high", "legend" };

        void RegisterForge()
        {
            mHandlers[NetAction.GAME_EQUIP_UP] = EquipUp;
            mHandlers[NetAction.GAME_MULTI_EQUIP_UP] = MultiEquipUp;
            mHandlers[NetAction.GAME_HERO_UP] = (r, ans) => HeroUp(r, ans, false);
            mHandlers[NetAction.GAME_HERO_UP_PROTECTED] = (r, ans) => HeroUp(r, ans, true);
            mHandlers[NetAction.GAME_HERO_GRADE_UP] = HeroGradeUp;
            mHandlers[NetAction.GAME_EQUIP_REFRESH] = EquipRefresh;
            mHandlers[NetAction.GAME_FORGE_EQUIP_REFRESH_ADD] = EquipRefreshAdd;
            mHandlers[NetAction.GAME_EQUIP_MAGIC] = EquipMagic;
            mHandlers[NetAction.GAME_GEM_MAKE] = GemMake;
            mHandlers[NetAction.GAME_GEM_SET] = GemSet;
            mHandlers[NetAction.GAME_GEM_DIG] = GemDig;
            mHandlers[NetAction.GAME_HERO_REFRESH] = HeroRefresh;
        }

        #region rules
        void ForgeGate(Character c, string key)
        {
            if (c.Level + 1 < Static(key)) Fail("等级达到" + Static(key) + "级后开放");
        }

        void ResetForgeCount(Character c)
        {
            long day = ServerState.Now() / 86400;
            if (c.ForgeDay != day) { c.ForgeDay = day; c.ForgeUpNum = 0; c.TranslateNum = 0; }
        }

        /// ForgeCountCache.InitForgeCount.
        public void PutForgeCount(Character c, JsonObject ans)
        {
            ResetForgeCount(c);
            ans["forgeCount"] = new JsonObject { ["up_num"] = c.ForgeUpNum, ["translate_num"] = c.TranslateNum };
        }

        int LevelRequire(InvenItem e) => Val(Row("equip_data", e.Id), "level_require");

        /// 0, 1, 2 for level_require below 30, below 60, else.
        int Band(InvenItem e) => LevelRequire(e) < 30 ? 0 : LevelRequire(e) < 60 ? 1 : 2;

        /// STRENGTHEN_LV1/11/.../81_COST by level_require (ForgeScript.GetEquipUpCostMoney).
        int StrengthenCost(int need) =>
            Static(need < 10 ? "STRENGTHEN_LV1_COST" : need >= 80 ? "STRENGTHEN_LV81_COST" : "STRENGTHEN_LV" + (need / 10 * 10 + 1) + "_COST");

        /// A cost as an open bonus-rate event changes it (RatioActivityManager.GetRatioValue; RatioActivtyType).
        int RatioCost(int ratioType, int cost) => (int)(RatioOf(ratioType) * 100f) * cost / 100;

        /// "<key>LV1/31/61_COST" by the band.
        int BandCost(InvenItem e, string key) => Static(key + new[] { 1, 31, 61 }[Band(e)] + "_COST");

        /// Takes one of the band's forge item when the bag holds one, else `money` money or `gold` gold; false when short.
        bool PayItemOr(Character c, int item, int money, int gold, List<InvenItem> changed)
        {
            if (TakeItem(c, InvenType.ITEM, item, 1, changed)) return true;
            if (c.Money < money || c.Gold < gold) return false;
            c.Money -= money;
            SpendGold(c, gold);
            return true;
        }

        /// The new equipment's data: its table's holes, none opened.
        public string NewEquipData(int id)
        {
            int holes = Val(Row("equip_data", id), "hole_num");
            return holes > 0 ? "#" + holes : "";
        }

        InvenItem ForgeEquip(Character c, Request r)
        {
            var e = FindBagItem(c, DataInt(r, "slot_at", -99));
            if (e == null || e.Type != InvenType.EQUIP) Fail("请先选择装备");
            return e;
        }

        sealed class EquipData
        {
            public string Words = "";
            public int Holes;
            /// Opened holes in order: {gem id or -1, gem level}.
            public List<int[]> Gems = new List<int[]>();
            public string Enchant;

            public EquipData(string data)
            {
                var p = (data ?? "").Split('#');
                Words = p[0];
                if (p.Length > 1)
                {
                    var g = p[1].Split('@');
                    int.TryParse(g[0], out Holes);
                    if (g.Length > 1) Gems = Words(g[1]);
                }
                if (p.Length > 2) Enchant = p[2];
            }

            public override string ToString()
            {
                string s = Words;
                if (Holes > 0 || Enchant != null) s += "#" + Holes + (Gems.Count > 0 ? "@" + string.Join(";", Gems.Select(g => g[0] + "," + g[1])) : "");
                return Enchant != null ? s + "#" + Enchant : s;
            }
        }

        /// A strengthening, merge or re-roll answer: the money, the changed slots and the team's stats.
        void PutForgeAnswer(Character c, JsonObject ans, List<InvenItem> changed)
        {
            PutCharData(c, ans);
            PutUpdateInven(ans, changed.Where(i => Bag(c).Contains(i)).Distinct().ToList());
            PutHeroes(c, ans, "update_hero");
        }
        #endregion

        #region strengthen
        /// One level: a forge stone or the money of the equipment's level.
        bool StrengthenOnce(Character c, InvenItem e, List<InvenItem> changed)
        {
            if (!PayItemOr(c, ITEM_STRENGTHEN + Band(e), RatioCost(RATIO_EQUIP_UP, StrengthenCost(LevelRequire(e))), 0, changed)) return false;
            e.Level++;
            CountDailyQuest(c, QUEST_EQUIP_UP);
            return true;
        }

        void EquipUp(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "STRENGTHEN_LEVEL");
            var e = ForgeEquip(c, r);
            if (e.Level >= Static("EQUIP_STRENGTHEN_LIMIT")) Fail("装备已强化到最高等级");
            var changed = new List<InvenItem> { e };
            if (!StrengthenOnce(c, e, changed)) Fail("银两不足");
            ans["up_result"] = 1;
            ans["new_level"] = e.Level;
            PutForgeAnswer(c, ans, changed);
        }

        /// Up to `up_num` levels, stones first, as far as the money goes.
        void MultiEquipUp(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "STRENGTHEN_LEVEL");
            var e = ForgeEquip(c, r);
            int num = Math.Min(DataInt(r, "up_num", 0), Static("EQUIP_STRENGTHEN_LIMIT") - e.Level);
            if (num <= 0) Fail("装备已强化到最高等级");
            var changed = new List<InvenItem> { e };
            int done = 0;
            while (done < num && StrengthenOnce(c, e, changed)) done++;
            if (done == 0) Fail("银两不足");
            ans["up_result"] = done;
            ans["new_level"] = e.Level;
            PutForgeAnswer(c, ans, changed);
        }
        #endregion

        #region merge (hero, pet, gem up) and star up
        /// InventoryPet.getMaxLevel.
        int PetMaxLevel(int rare)
        {
            if (rare == 0) return Static("PET_L_LEVEL_LIMIT");
            if (rare == 1) return Static("PET_N_LEVEL_LIMIT");
            return (mRes.DataAll()?["pet_growth_data"]?["high_skill"] as JsonArray)?.Count - 1 ?? 0;
        }

        /// Bag heroes or pets of the target's id, not merged yet, not the target (ForgeScript.GetMaterial/GetGradeUpMaterial).
        List<InvenItem> MergeMaterials(Character c, InvenItem t, Func<InvenItem, bool> more) =>
            Bag(c).Where(i => i.Slot >= 0 && i != t && i.Type == t.Type && i.Id == t.Id && i.Level == 0 && more(i)).OrderBy(i => i.Slot).ToList();

        void HeroUp(Request r, JsonObject ans, bool protect)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "SYNTHESIS_LEVEL");
            ResetForgeCount(c);
            var t = FindBagItem(c, DataInt(r, "slot_at", -99));
            if (t == null) Fail("请先选择要升级的物品");
            int need = 0, point = 0, limit;
            switch (t.Type)
            {
                case InvenType.HERO:
                    int rare = Math.Clamp(Val(Row("hero_data", t.Id), "rare"), 0, 3);
                    limit = Static("HERO_LEVEL_LIMIT_" + sRareNames[rare].ToUpperInvariant());
                    var up = Row("hero_up_data_" + sRareNames[rare], Math.Min(t.Level, TableCount("hero_up_data_" + sRareNames[rare]) - 1));
                    need = Val(up, "hero");
                    point = Val(up, "hero_point");
                    break;
                case InvenType.PET:
                    limit = PetMaxLevel(Val(Row("pet_data", t.Id), "rare"));
                    need = 2;
                    break;
                case InvenType.GEM:
                    limit = Static("GEM_LEVEL_LIMIT");
                    break;
                default:
                    Fail("该物品不能升级");
                    return;
            }
            if (t.Level >= limit) Fail("已经到最高等级");
            int cost = RatioCost(RATIO_COMBINE, Static("SYNTHESIS_INIT_COST") + c.ForgeUpNum * Static("SYNTHESIS_COST_INCRE"));
            var mats = t.Type == InvenType.GEM ? new List<InvenItem>() : MergeMaterials(c, t, i => true).Take(need).ToList();
            var gems = Bag(c).Where(i => i.Slot >= 0 && i.Type == InvenType.GEM && i.Id == t.Id && i.Level == t.Level).OrderBy(i => i.Slot).ToList();
            if (mats.Count < need || t.Type == InvenType.GEM && gems.Sum(i => i.Num) < 2) Fail("材料不足");
            if (c.Money < cost) Fail("银两不足");
            if (c.HeroPoint < point) Fail("魂晶不足");
            if (protect && c.Gold < Static("SYNTHESIS_PROTECT")) Fail("元宝不足");
            var changed = new List<InvenItem>();
            if (t.Type == InvenType.GEM)
            {
                // two of the level make one of the next: the new stack first (the client selects update_inven[0])
                var made = new List<InvenItem>();
                GiveItem(c, InvenType.GEM, t.Id, 1, t.Level + 1, null, made);
                int take = 2;
                foreach (var g in gems)
                {
                    int n = Math.Min(take, g.Num);
                    g.Num -= n;
                    take -= n;
                    if (g.Num == 0) Bag(c).Remove(g);
                    else changed.Add(g);
                    if (take == 0) break;
                }
                changed.InsertRange(0, made);
            }
            else
            {
                t.Level++;
                changed.Add(t);
            }
            var costMat = new JsonArray();
            foreach (var m in mats) { Bag(c).Remove(m); costMat.Add(new JsonObject { ["sid"] = m.Slot }); }
            c.Money -= cost;
            c.HeroPoint -= point;
            if (protect) SpendGold(c, Static("SYNTHESIS_PROTECT"));
            c.ForgeUpNum++;
            CountDailyQuest(c, QUEST_COMBINE);
            ans["result"] = 1;
            ans["cost_mat"] = costMat;
            PutForgeAnswer(c, ans, changed);
        }

        /// A hero's star (its grade): grade + 1 bag heroes of its id, not merged, no star.
        void HeroGradeUp(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "STAR_UP_LEVEL");
            var t = FindBagItem(c, DataInt(r, "slot_at", -99));
            if (t == null || t.Type != InvenType.HERO) Fail("请先选择武将");
            int grade = int.TryParse(t.Data, out int g) ? g : 0;
            if (grade >= HERO_GRADE_MAX) Fail("已经到最高星级");
            var mats = MergeMaterials(c, t, i => !int.TryParse(i.Data, out int mg) || mg == 0).Take(grade + 1).ToList();
            if (mats.Count < grade + 1) Fail("材料不足");
            var costMat = new JsonArray();
            foreach (var m in mats) { Bag(c).Remove(m); costMat.Add(new JsonObject { ["sid"] = m.Slot }); }
            t.Data = (grade + 1).ToString();
            ans["result"] = 1;
            ans["cost_mat"] = costMat;
            PutForgeAnswer(c, ans, new List<InvenItem> { t });
        }
        #endregion

        #region words and enchant
        /// New words in the places of the old (as many: the quality stays), each a different word, up to its range.
        string RollWords(InvenItem e)
        {
            var rnd = Random.Shared;
            int places = e.Data.Split('#')[0].Split(';').Length;
            var row = Row("word_volatility_data", Math.Min(LevelRequire(e) / 10, TableCount("word_volatility_data") - 1));
            var ids = Enumerable.Range(0, sWordNames.Length).OrderBy(_ => rnd.Next()).Take(places).ToList();
            var words = new List<string>();
            for (int i = 0; i < ids.Count; i++)
            {
                int max = Val(row, sWordNames[ids[i]] + "_max", 1);
                if (i == 3) max = max * (Static("EQUIP_4ATTRIBUTE_RATE") + 100) / 100;
                words.Add(ids[i] + "," + rnd.Next(1, Math.Max(1, max) + 1));
            }
            return string.Join(";", words);
        }

        void EquipRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "FLASH_LEVEL");
            var e = ForgeEquip(c, r);
            var changed = new List<InvenItem>();
            if (!PayItemOr(c, ITEM_REFRESH + Band(e), BandCost(e, "FLASH_LV"), 0, changed)) Fail("银两不足");
            c.RefreshItem = e;
            c.RefreshWords = RollWords(e);
            var data = new EquipData(e.Data) { Words = c.RefreshWords };
            ans["result"] = data.ToString();
            PutForgeAnswer(c, ans, changed);
        }

        /// Saves the last re-roll of the equipment.
        void EquipRefreshAdd(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var e = ForgeEquip(c, r);
            if (c.RefreshItem != e || c.RefreshWords == null) Fail("请先洗练");
            e.Data = new EquipData(e.Data) { Words = c.RefreshWords }.ToString();
            c.RefreshItem = null;
            c.RefreshWords = null;
            PutForgeAnswer(c, ans, new List<InvenItem> { e });
        }

        /// One enchant word of the band's enchant table (enchant_low/medium/high_data, by word id), up to its max.
        void EquipMagic(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "FLASH_LEVEL");
            var e = ForgeEquip(c, r);
            int item = ITEM_MAGIC + Band(e);
            var changed = new List<InvenItem> { e };
            if (!PayItemOr(c, item, 0, Val(Row("item_data", item), "gold_price"), changed)) Fail("元宝不足");
            string table = new[] { "enchant_low_data", "enchant_medium_data", "enchant_high_data" }[Band(e)];
            var words = Enumerable.Range(0, TableCount(table)).Where(w => Val(Row(table, w), "max") > 0).ToList();
            if (words.Count == 0) Fail("无法附魔");
            int word = words[Random.Shared.Next(words.Count)];
            e.Data = new EquipData(e.Data) { Enchant = word + "," + Random.Shared.Next(1, Val(Row(table, word), "max") + 1) }.ToString();
            PutForgeAnswer(c, ans, changed);
        }
        #endregion

        #region gems
        void GemMake(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "GEM_LEVEL_OPEN");
            var e = ForgeEquip(c, r);
            var data = new EquipData(e.Data);
            int hole = DataInt(r, "hole_at", -1);
            if (hole < 0 || hole >= data.Holes) Fail("该装备没有这个孔");
            if (hole != data.Gems.Count) Fail("请先开启前面的孔");
            int item = ITEM_HOLE + Band(e);
            var changed = new List<InvenItem> { e };
            if (!PayItemOr(c, item, 0, Val(Row("item_data", item), "gold_price"), changed)) Fail("元宝不足");
            data.Gems.Add(new[] { -1, 0 });
            e.Data = data.ToString();
            PutForgeAnswer(c, ans, changed);
        }

        /// The request's equipment and its opened hole ({gem id or -1, level}).
        (Character c, InvenItem e, EquipData data, int[] hole) GemHole(Request r)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "GEM_LEVEL_OPEN");
            var e = ForgeEquip(c, r);
            var data = new EquipData(e.Data);
            int hole = DataInt(r, "hole_at", -1);
            if (hole < 0 || hole >= data.Gems.Count) Fail("该孔尚未开启");
            return (c, e, data, data.Gems[hole]);
        }

        void GemSet(Request r, JsonObject ans)
        {
            var (c, e, data, hole) = GemHole(r);
            if (hole[0] >= 0) Fail("该孔已镶嵌宝石");
            var gem = FindBagItem(c, DataInt(r, "gem_slot_at", -1));
            if (gem == null || gem.Slot < 0 || gem.Type != InvenType.GEM) Fail("请先选择宝石");
            hole[0] = gem.Id;
            hole[1] = gem.Level;
            e.Data = data.ToString();
            if (--gem.Num <= 0) Bag(c).Remove(gem);
            PutForgeAnswer(c, ans, new List<InvenItem> { e, gem });
        }

        /// Takes the hole's gem back into the bag, for the money of the equipment's level.
        void GemDig(Request r, JsonObject ans)
        {
            var (c, e, data, hole) = GemHole(r);
            if (hole[0] < 0) Fail("该孔没有宝石");
            int cost = BandCost(e, "GEM_REMOVE_LV");
            if (c.Money < cost) Fail("银两不足");
            var changed = new List<InvenItem> { e };
            GiveItem(c, InvenType.GEM, hole[0], 1, hole[1], null, changed);
            c.Money -= cost;
            hole[0] = -1;
            hole[1] = 0;
            e.Data = data.ToString();
            PutForgeAnswer(c, ans, changed);
        }
        #endregion

        #region convert (J32)
        /// Turns an unmerged hero or pet into another of its rarity (hero_convert_data / pet_convert_data, by weight);
        /// a pet forgets its skills.
        void HeroRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            ForgeGate(c, "CHANGE_LV_LIMIT");
            ResetForgeCount(c);
            var t = FindBagItem(c, DataInt(r, "slot_at", -99));
            if (t == null || t.Type != InvenType.HERO && t.Type != InvenType.PET || t.Level != 0) Fail("请选择要转换的武将或宠物");
            bool hero = t.Type == InvenType.HERO;
            int cost = RatioCost(RATIO_TRANSLATE, Static("CHANGE_INIT_COST") + c.TranslateNum * Static("CHANGE_COST_INCRE"));
            if (c.Money < cost) Fail("银两不足");
            int rare = Val(Row(hero ? "hero_data" : "pet_data", t.Id), "rare");
            var list = mRes.DataAll()?[hero ? "hero_convert_data" : "pet_convert_data"]?["rare_" + rare] as JsonArray;
            // a team hero does not turn into one that stands elsewhere in the team
            var worn = Enumerable.Range(0, HERO_LIST_MAX).Select(at => Worn(c, at, PART_HERO)).Where(h => h != null && h != t).Select(h => h.Id).ToList();
            var choices = (list ?? new JsonArray()).Select(o => (id: Json.Int(o?[hero ? "hero_id" : "pet_id"], -1), weight: Json.Int(o?["weight"])))
                .Where(o => o.id >= 0 && o.id != t.Id && o.weight > 0 && !(hero && t.Slot < 0 && worn.Contains(o.id))).ToList();
            if (choices.Count == 0) Fail("没有可以转换的目标");
            int pick = Random.Shared.Next(choices.Sum(o => o.weight));
            foreach (var o in choices)
            {
                if (pick < o.weight) { t.Id = o.id; break; }
                pick -= o.weight;
            }
            if (!hero) t.Data = NewPetData(t.Id, t.Level);
            c.Money -= cost;
            c.TranslateNum++;
            CountDailyQuest(c, QUEST_TRANSLATE);
            UpdateFace(c);
            PutForgeAnswer(c, ans, new List<InvenItem> { t });
        }
        #endregion
    }
}
