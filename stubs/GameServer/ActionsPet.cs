// The pet house (J34): food bowls that feed one shared feed degree (foodExp), the food each bowl holds and its
// cooldown; a pet learns (re-rolls its unlocked skills) for feed degree and lock items. A pet's data is
// "other#skill,lock;skill,lock;-1" with one part a skill slot (InventoryPet); the battle reads its skill ids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class PetBowl
    {
        public int Selected;
        /// When its cooldown ends (unix seconds).
        public long CdEnd;
    }

    public sealed partial class Character
    {
        public int FoodExp;
        public List<PetBowl> PetBowls = Enumerable.Range(0, GameActions.PET_BOWL_INIT).Select(_ => new PetBowl()).ToList();
    }

    public sealed partial class GameActions
    {
        public const int PET_BOWL_INIT = 2;
        /// How long a bowl waits after feeding (seconds).
        public const int PET_FEED_CD = 1800;
        /// The item that locks a pet's skill (PetScript).
        public const int PET_LOCK_ITEM = 17;
        /// KNewbieTeach.New_ClickPetHouse, the server's step while the pet house's tutorial runs: its refresh of a bowl is free.
        public const int STEP_PET_MAX_REFRESH = 118;
        /// The kinds of food (PET_FOOD_LV1..5); KDailyPanel.QuestType.FeedPet.
        const int PET_FOOD_KINDS = 5, QUEST_FEED_PET = 11;

        void RegisterPet()
        {
            mHandlers[NetAction.GAME_PET] = PetGet;
            mHandlers[NetAction.GAME_PET_FEED] = PetFeed;
            mHandlers[NetAction.GAME_PET_FEED_ALL] = PetFeedAll;
            mHandlers[NetAction.GAME_PET_CD_ALL] = PetCdAll;
            mHandlers[NetAction.GAME_PET_FOOD_REFRESH] = PetFoodRefresh;
            mHandlers[NetAction.GAME_PET_FOOD_ADD] = PetFoodAdd;
            mHandlers[NetAction.GAME_PET_RESET_CD] = PetResetCd;
            mHandlers[NetAction.GAME_PET_SKILL_REFRESH] = PetSkillRefresh;
            mHandlers[NetAction.GAME_PET_SKILL_LOCK] = (r, ans) => PetSkillLock(r, ans, 1);
            mHandlers[NetAction.GAME_PET_SKILL_UNLOCK] = (r, ans) => PetSkillLock(r, ans, 0);
        }

        #region a pet's skills
        /// InventoryPet.getSkillNum: the skill slots a pet of that rarity has at that level.
        int PetSkillNum(int petId, int level)
        {
            string key = Val(Row("pet_data", petId), "rare") switch { 0 => "low_skill", 1 => "mid_skill", _ => "high_skill" };
            var table = mRes.DataAll()?["pet_growth_data"]?[key] as JsonArray;
            if (table == null || table.Count == 0) return 1;
            return Val(table[Math.Min(level, table.Count - 1)], "skill_num", 1);
        }

        /// A new pet's data: its skill slots empty.
        public string NewPetData(int petId, int level) => "#" + string.Join(";", Enumerable.Repeat("-1", PetSkillNum(petId, level)));

        /// The pet's slots as [skill, lock], as many as its level gives.
        List<int[]> PetSkills(InvenItem pet)
        {
            var parts = pet.Data.Split('#');
            var list = (parts.Length > 1 ? parts[1] : "").Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split(',')).Select(p => new[] { int.TryParse(p[0], out int id) ? id : -1, p.Length > 1 && int.TryParse(p[1], out int l) ? l : 0 }).ToList();
            while (list.Count < PetSkillNum(pet.Id, pet.Level)) list.Add(new[] { -1, 0 });
            return list;
        }

        static void SetPetSkills(InvenItem pet, List<int[]> skills) =>
            pet.Data = pet.Data.Split('#')[0] + "#" + string.Join(";", skills.Select(s => s[0] < 0 ? "-1" : s[0] + "," + s[1]));

        /// SKPetData reads the pet's skill ids joined by ','.
        string PetBattleSkills(InvenItem pet)
        {
            var ids = PetSkills(pet).Where(s => s[0] >= 0).Select(s => s[0].ToString()).ToList();
            return ids.Count > 0 ? string.Join(",", ids) : "-1";
        }

        InvenItem PetAt(Character c, Request r)
        {
            var pet = Bag(c).FirstOrDefault(i => i.Slot == DataInt(r, "pet_at", -99));
            if (pet == null || pet.Type != InvenType.PET) Fail("请先选择宠物");
            return pet;
        }

        /// A changed pet goes back as update_inven, and the team's stats when it is worn.
        void PutPet(Character c, InvenItem pet, JsonObject ans)
        {
            PutUpdateInven(ans, new List<InvenItem> { pet });
            if (pet.Slot < 0) PutHeroes(c, ans, "update_hero");
        }

        /// pet_lock_data: the lock items a learning takes for `locked` locked skills.
        int PetLockCost(int locked)
        {
            int total = 0;
            for (int i = 0; i < locked; i++)
                total += Val(Row("pet_lock_data", Math.Min(i, Math.Max(0, TableCount("pet_lock_data") - 1))), "lock_num");
            return total;
        }

        /// Learning: the unlocked slots get new skills, for the level's learn_degree of feed and the locks' items.
        void PetSkillRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var pet = PetAt(c, r);
            var use = mRes.DataAll()?["pet_use_data"] as JsonArray;
            int need = use == null || use.Count == 0 ? 0 : Val(use[Math.Min(pet.Level, use.Count - 1)], "learn_degree");
            if (c.FoodExp < need) Fail("饱食度不足");
            var skills = PetSkills(pet);
            int lockCost = PetLockCost(skills.Count(s => s[0] >= 0 && s[1] > 0));
            var changed = new List<InvenItem>();
            if (lockCost > 0 && !TakeItem(c, InvenType.ITEM, PET_LOCK_ITEM, lockCost, changed)) Fail("锁定道具不足");
            c.FoodExp -= need;
            int count = TableCount("pet_skill_data");
            foreach (var s in skills.Where(s => s[0] < 0 || s[1] <= 0))
            {
                var free = Enumerable.Range(0, count).Where(id => !skills.Any(o => o[0] == id)).ToList();
                s[0] = free.Count > 0 ? free[Random.Shared.Next(free.Count)] : Random.Shared.Next(count);
                s[1] = 0;
            }
            SetPetSkills(pet, skills);
            PutPet(c, pet, ans);
            ans["foodExp"] = c.FoodExp;
            if (lockCost > 0) ans["reduce_num"] = lockCost;
        }

        void PetSkillLock(Request r, JsonObject ans, int locked)
        {
            var c = CharOfRequest(r);
            var pet = PetAt(c, r);
            var skills = PetSkills(pet);
            int at = DataInt(r, "skill_at", -1);
            if (at < 0 || at >= skills.Count || skills[at][0] < 0) Fail("技能不存在");
            skills[at][1] = locked;
            SetPetSkills(pet, skills);
            PutPet(c, pet, ans);
        }
        #endregion

        #region food bowls
        void PutPetFood(Character c, JsonObject ans)
        {
            long now = ServerState.Now();
            var arr = new JsonArray();
            for (int i = 0; i < c.PetBowls.Count; i++)
                arr.Add(new JsonObject { ["food_id"] = i, ["cd_time"] = Math.Max(0, c.PetBowls[i].CdEnd - now), ["selected_food"] = c.PetBowls[i].Selected });
            ans["foodArray"] = arr;
            ans["foodExp"] = c.FoodExp;
        }

        void PetGet(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            if (DataInt(r, "inven", 1) == 1) PutBag(c, ans);
            PutPetFood(c, ans);
        }

        PetBowl BowlAt(Character c, Request r)
        {
            int at = DataInt(r, "food_at", -1);
            if (at < 0 || at >= c.PetBowls.Count) Fail("食槽未开启");
            return c.PetBowls[at];
        }

        static bool Cooling(PetBowl b) => b.CdEnd > ServerState.Now();

        void Pay(Character c, int cost)
        {
            PayGold(c, cost);
        }

        /// Feeding: the bowl's food (PET_FOOD_LV<n>, times the VIP level's pet_feed) goes to the feed degree; the bowl cools down.
        void PetFeed(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var bowl = BowlAt(c, r);
            if (Cooling(bowl)) Fail("食槽冷却中");
            c.FoodExp += Static("PET_FOOD_LV" + (bowl.Selected + 1)) * mRes.VipValue(c.VipLevel, "pet_feed", 1);
            bowl.Selected = 0;
            bowl.CdEnd = ServerState.Now() + PET_FEED_CD;
            CountDailyQuest(c, QUEST_FEED_PET);
            PutPetFood(c, ans);
        }

        /// A better food in the bowl: one step up or more, or the best one (max).
        void PetFoodRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var bowl = BowlAt(c, r);
            bool max = DataInt(r, "max") == 1;
            if (bowl.Selected >= PET_FOOD_KINDS - 1) Fail("已达到最高等级");
            Pay(c, !max ? Static("PET_FOOD_FLASHCOST") : c.Step == STEP_PET_MAX_REFRESH ? 0 : Static("PET_ONEKEY_COST"));
            bowl.Selected = max ? PET_FOOD_KINDS - 1 : Random.Shared.Next(bowl.Selected + 1, PET_FOOD_KINDS);
            ans["selected_food"] = bowl.Selected;
            PutCharData(c, ans);
        }

        /// PetScript.GetFoodSlotAddCost; the VIP level's food_num bowls at most.
        void PetFoodAdd(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int n = c.PetBowls.Count;
            if (n >= Math.Min(Static("PET_FOOD_NUM"), mRes.VipValue(c.VipLevel, "food_num", n))) Fail("VIP等级不足");
            Pay(c, n < 3 ? 0 : n < 6 ? Static("FOOD_OPEN_COST_1") : Static("FOOD_OPEN_COST_2"));
            c.PetBowls.Add(new PetBowl());
            PutPetFood(c, ans);
            PutCharData(c, ans);
        }

        void PetResetCd(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var bowl = BowlAt(c, r);
            if (!Cooling(bowl)) Fail("食槽无需冷却");
            Pay(c, Static("PET_FOOD_CDCOST"));
            bowl.CdEnd = 0;
            PutPetFood(c, ans);
            PutCharData(c, ans);
        }

        /// VIP max_feed: every ready bowl fed with the best food (PET_FOOD_LV5 each), MAX_FEED_COST gold a bowl.
        void PetFeedAll(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            if (mRes.VipValue(c.VipLevel, "max_feed", 0) < 1) Fail("VIP等级不足");
            var ready = c.PetBowls.Where(b => !Cooling(b)).ToList();
            if (ready.Count == 0) Fail("没有空闲的食槽");
            Pay(c, ready.Count * Static("MAX_FEED_COST"));
            c.FoodExp += ready.Count * Static("PET_FOOD_LV5");
            foreach (var b in ready) { b.Selected = 0; b.CdEnd = ServerState.Now() + PET_FEED_CD; }
            CountDailyQuest(c, QUEST_FEED_PET, ready.Count);
            PetGet(r, ans);
            PutCharData(c, ans);
        }

        /// VIP max_cd: every cooling bowl ready again, MAX_CD_COST gold a bowl.
        void PetCdAll(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            if (mRes.VipValue(c.VipLevel, "max_cd", 0) < 1) Fail("VIP等级不足");
            var cooling = c.PetBowls.Where(Cooling).ToList();
            if (cooling.Count == 0) Fail("食槽无需冷却");
            Pay(c, cooling.Count * Static("MAX_CD_COST"));
            foreach (var b in cooling) b.CdEnd = 0;
            PetGet(r, ans);
            PutCharData(c, ans);
        }
        #endregion
    }
}
