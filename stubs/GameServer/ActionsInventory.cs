// The bag's actions (J23-J27): the whole bag, equip/unload, equip all, leader, sort, expand, sell, sell all, chests,
// fragments, the team order (mercenary) and the hero-point shop. The model is in Inventory.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// The hero-point shop: hero ids on offer (-1 bought), when they were drawn, refreshes bought today.
        public int[] HeroPointGoods;
        public long HeroPointTs;
        public int HeroPointRefreshNum;
        public long HeroPointRefreshDay;
    }

    public sealed partial class GameActions
    {
        /// How long the hero-point shop's goods stay (seconds).
        public const int HEROPOINT_GOODS_SECONDS = 7200;
        /// The item that opens a mystery chest (kind 2; AttributeScript.EquipOnClick).
        const int MYSTERY_KEY = 18;

        void RegisterInventory()
        {
            mHandlers[NetAction.GAME_WHOLE_INVENTORY] = WholeInventory;
            mHandlers[NetAction.GAME_EQUIPMENT] = Equipment;
            mHandlers[NetAction.GAME_UNLOAD] = Unload;
            mHandlers[NetAction.GAME_EQUIP_ALL] = EquipAll;
            mHandlers[NetAction.GAME_LORD] = Lord;
            mHandlers[NetAction.GAME_INVENTORY_SORT] = InventorySort;
            mHandlers[NetAction.GAME_INVENTORY_EXPAND] = InventoryExpand;
            mHandlers[NetAction.GAME_INVENTORY_SELL] = InventorySell;
            mHandlers[NetAction.GAME_SELL_ALL] = SellAll;
            mHandlers[NetAction.GAME_CHEST_OPEN] = ChestOpen;
            mHandlers[NetAction.GAME_FRAGMENT_EXCHANGE] = FragmentExchange;
            mHandlers[NetAction.GAME_MERCENARY_GET] = MercenaryGet;
            mHandlers[NetAction.GAME_MERCENARY_SET] = MercenarySet;
            mHandlers[NetAction.GAME_HEROPOINT_GET] = HeroPointGet;
            mHandlers[NetAction.GAME_HEROPOINT_BUY] = HeroPointBuy;
            mHandlers[NetAction.GAME_HEROPOINT_REFRESH] = HeroPointRefresh;
        }

        /// HeroCache.GetHeroNum: how many heroes the character's level lets into the team.
        int TeamSize(int level)
        {
            int lv = level - (Static("CHAR_MULSOUL_LV") - 1);
            if (lv < 0) return 1;
            return Math.Min(1 + lv / Math.Max(1, Static("CHAR_INCRE_NUM", 1)) + 1, Static("CHAR_MULSOUL_LIMIT", HERO_LIST_MAX));
        }

        /// The team order as sent: the kept order, then the positions the level has opened since.
        List<int> Team(Character c)
        {
            var team = c.Mercenary.Where(m => m <= 0 && -m < HERO_LIST_MAX).Distinct().ToList();
            for (int at = 0; team.Count < TeamSize(c.Level) && at < HERO_LIST_MAX; at++)
                if (!team.Contains(-at)) team.Add(-at);
            return team;
        }

        /// The lead hero and its weapon are the character's face (HUD, character list).
        void UpdateFace(Character c)
        {
            var lead = Worn(c, c.LeadAt, PART_HERO);
            if (lead != null) c.HeroId = lead.Id;
            var weapon = Worn(c, c.LeadAt, PART_WEAPON);
            c.WeaponId = weapon != null ? weapon.Id : -1;
        }

        /// CharInventoryData.GetEquipLevelLimit.
        int UseLevel(InvenItem i)
        {
            if (i.Type == InvenType.HERO) return Val(Row("hero_use_data", i.Level), "use_level");
            if (i.Type == InvenType.PET) return Json.Int(mRes.DataAll()?["pet_growth_data"]?["use_data"]?[i.Level]);
            if (i.Type == InvenType.EQUIP) return Val(Row("equip_data", i.Id), "level_require");
            return -1;
        }

        static bool HasGems(InvenItem i)
        {
            var data = i.Data.Split('#');
            return data.Length > 1 && data[1].Contains('@') && Words(data[1].Split('@')[1]).Any(g => g[0] >= 0);
        }

        void PutBagAndHeroes(Character c, JsonObject ans)
        {
            PutBag(c, ans);
            PutHeroes(c, ans, "update_hero");
        }

        void WholeInventory(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            PutBagAndHeroes(c, ans);
            PutForgeCount(c, ans);
        }

        /// Puts a bag item on (hero, pet or equipment), the worn one going back to its bag slot.
        void Equipment(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var item = FindBagItem(c, DataInt(r, "equip_slot_at", -1));
            if (item == null) Fail("物品不存在");
            int to = DataInt(r, "to_slot", 0);
            int at = HeroAtOfSlot(to), part = PartOfSlot(to);
            if (to > -10 || at >= TeamSize(c.Level) || part != PartOf(item.Type, item.Kind)) Fail("无法装备到该位置");
            if (UseLevel(item) > c.Level) Fail("等级不足");
            var hero = Worn(c, at, PART_HERO);
            if (item.Type == InvenType.HERO)
            {
                for (int i = 0; i < HERO_LIST_MAX; i++)
                    if (i != at && Worn(c, i, PART_HERO)?.Id == item.Id) Fail("相同武将不可以同时上场哦");
            }
            else if (hero == null) Fail("请先上阵武将");
            else if (part == PART_WEAPON && Val(Row("equip_data", item.Id), "equip_type") == 0
                && item.Kind != Val(Row("hero_data", hero.Id), "weapon_type")) Fail("武器类型不符");
            var old = Worn(c, at, part);
            if (old != null) old.Slot = item.Slot;
            item.Slot = to;
            UpdateFace(c);
            PutBagAndHeroes(c, ans);
            PutCharData(c, ans);
        }

        void Unload(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int slot = DataInt(r, "slot_at", 0);
            var item = slot < 0 ? FindBagItem(c, slot) : null;
            if (item == null) Fail("该位置没有装备");
            if (item.Type == InvenType.HERO) Fail("武将不能卸下");
            int free = FreeSlot(c);
            if (free < 0) Fail("背包已满");
            item.Slot = free;
            UpdateFace(c);
            ans["inven_sid"] = free;
            PutHeroes(c, ans, "update_hero");
        }

        /// The best fitting bag equipment for each empty or weaker part of the hero: higher level need, then strengthening, then quality.
        void EquipAll(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int at = DataInt(r, "hero_at", 0);
            var hero = Worn(c, at, PART_HERO);
            if (hero == null) Fail("请先上阵武将");
            int weaponType = Val(Row("hero_data", hero.Id), "weapon_type");
            Func<InvenItem, int> score = e => Val(Row("equip_data", e.Id), "level_require") * 10000 + e.Level * 10 + e.Data.Split('#')[0].Split(';').Length;
            int changed = 0;
            for (int part = 1; part < PART_PET; part++)
            {
                var best = Bag(c).Where(e => e.Slot >= 0 && e.Type == InvenType.EQUIP && PartOf(e.Type, e.Kind) == part && UseLevel(e) <= c.Level
                        && (part != PART_WEAPON || e.Kind == weaponType || Val(Row("equip_data", e.Id), "equip_type") != 0))
                    .OrderByDescending(score).FirstOrDefault();
                var worn = Worn(c, at, part);
                if (best == null || (worn != null && score(worn) >= score(best))) continue;
                if (worn != null) worn.Slot = best.Slot;
                best.Slot = WornSlot(at, part);
                changed++;
            }
            if (changed == 0) Fail("没有可以更换的装备");
            UpdateFace(c);
            PutBagAndHeroes(c, ans);
        }

        void Lord(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int at = DataInt(r, "hero_at", 0);
            if (at < 0 || at >= HERO_LIST_MAX || Worn(c, at, PART_HERO) == null) Fail("该位置没有武将");
            c.LeadAt = at;
            UpdateFace(c);
            ans["new_lead"] = at;
            PutCharData(c, ans);
        }

        /// Heroes, pets, equipment, gems, items, chests ... each kind by id, stronger first, stacks joined.
        void InventorySort(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int[] order = { 0, 3, 5, 4, 1, 2, 6, 7, 8, 9 };
            var items = Bag(c).Where(i => i.Slot >= 0).OrderBy(i => order[Math.Clamp(i.Type, 0, 9)]).ThenBy(i => i.Id)
                .ThenByDescending(i => i.Level).ThenBy(i => i.Slot).ToList();
            var kept = new List<InvenItem>();
            foreach (var i in items)
            {
                var same = Stacks(i.Type) ? kept.FirstOrDefault(k => k.Type == i.Type && k.Id == i.Id && k.Level == i.Level) : null;
                if (same != null) { same.Num += i.Num; Bag(c).Remove(i); continue; }
                i.Slot = kept.Count;
                kept.Add(i);
            }
            PutUpdateInven(ans, kept);
        }

        void InventoryExpand(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int page = Math.Max(1, Static("PACKAGE_PAGE_NUM", 12));
            if (c.PackageNum / page + 1 > mRes.VipValue(c.VipLevel, "inventory_page", 2)) Fail("VIP等级不足,无法扩充背包");
            if (c.PackageNum + page > page * Static("PACKAGE_PAGE_TOTAL", 8)) Fail("背包已达上限");
            string[] costs = { "PACKAGE_FIRST_COST", "PACKAGE_SECONED_COST", "PACKAGE_THREE_COST", "PACKAGE_FOUR_COST", "PACKAGE_FIVE_COST" };
            int cost = Static(costs[Math.Clamp((c.PackageNum - Static("PACKAGE_INIT_NUM")) / page, 0, 4)]);
            PayGold(c, cost);
            c.PackageNum += page;
            PutCharData(c, ans);
        }

        /// What selling or resolving a bag slot gives: money (equipment with its strengthening, items, gems, chests),
        /// hero points (heroes) or pet feed (pets).
        (int money, int heroPoint, int petFeed) SellValue(InvenItem i)
        {
            switch (i.Type)
            {
                case InvenType.EQUIP:
                    return (Val(Row("equip_data", i.Id), "sell_price") + i.Level * StrengthenCost(LevelRequire(i)), 0, 0);
                case InvenType.ITEM: return (Val(Row("item_data", i.Id), "sell_money_price") * i.Num, 0, 0);
                case InvenType.GEM: return (Val(Row("gem_data", i.Id), "sell_money_price") * i.Num, 0, 0);
                case InvenType.CHEST: return (Val(Row("chest_data", i.Id), "sell_money_price") * i.Num, 0, 0);
                case InvenType.HERO:
                    string[] soul = { "SOUL_RESOLVE_LOW", "SOUL_RESOLVE_MID", "SOUL_RESOLVE_HIGH", "SOUL_RESOLVE_LEGEND" };
                    return (0, Static(soul[Math.Clamp(Val(Row("hero_data", i.Id), "rare"), 0, 3)]), 0);
                case InvenType.PET:
                    string[] feed = { "PET_RESOLVE_LOW", "PET_RESOLVE_MID", "PET_RESOLVE_HIGH" };
                    return (0, 0, Static(feed[Math.Clamp(Val(Row("pet_data", i.Id), "rare"), 0, 2)]));
            }
            return (0, 0, 0);
        }

        void SellItems(Character c, List<InvenItem> items, JsonObject ans)
        {
            int money = 0, heroPoint = 0, petFeed = 0;
            foreach (var i in items)
            {
                var v = SellValue(i);
                money += v.money; heroPoint += v.heroPoint; petFeed += v.petFeed;
                Bag(c).Remove(i);
            }
            c.Money += money;
            c.HeroPoint += heroPoint;
            c.FoodExp += petFeed;
            PutBag(c, ans);
            PutCharData(c, ans);
            ans["get_money"] = money;
            ans["get_hero_point"] = heroPoint;
            ans["get_pet_feed"] = petFeed;
            ans["pet_feed"] = c.FoodExp;
        }

        void InventorySell(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int slot = DataInt(r, "slot_at", -1);
            var item = slot >= 0 ? FindBagItem(c, slot) : null;
            if (item == null) Fail("物品不存在");
            if (item.Type == InvenType.EQUIP && HasGems(item)) Fail("装备中还镶嵌有宝石哦");
            SellItems(c, new List<InvenItem> { item }, ans);
        }

        /// The bag's equipment up to one quality above `sell_rare` (0: white and green, 1: up to blue), heroes and pets up to `sell_rare`.
        void SellAll(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            if (c.Level + 1 < Static("SALE_ALL_LEVEL")) Fail("开启一键出售需要等级达到" + Static("SALE_ALL_LEVEL"));
            int rare = DataInt(r, "sell_rare", 0);
            var items = Bag(c).Where(i => i.Slot >= 0 && (
                i.Type == InvenType.EQUIP && !HasGems(i) && Math.Clamp(i.Data.Split('#')[0].Split(';').Length - 1, 0, 3) <= rare + 1
                || i.Type == InvenType.HERO && Val(Row("hero_data", i.Id), "rare") <= rare
                || i.Type == InvenType.PET && Val(Row("pet_data", i.Id), "rare") <= rare)).ToList();
            if (items.Count == 0) Fail("没有可出售的物品");
            SellItems(c, items, ans);
        }

        /// Opens one chest of the slot: a table chest gives its chest_data award, a custom chest (kind 1) the award in its data.
        void ChestOpen(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var chest = FindBagItem(c, DataInt(r, "slot_at", -1));
            if (chest == null || chest.Slot < 0 || chest.Type != InvenType.CHEST) Fail("宝箱不存在");
            string award = chest.Kind == 1 ? chest.Data.Substring(chest.Data.IndexOf('#') + 1) : Json.Str(Row("chest_data", chest.Id)?["data"], "");
            var changed = new List<InvenItem>();
            if (chest.Kind == 2 && !Bag(c).Any(i => i.Slot >= 0 && i.Type == InvenType.ITEM && i.Id == MYSTERY_KEY)) Fail("需要神秘钥匙");
            var contains = GiveAward(c, award, changed);
            if (chest.Kind == 2) TakeItem(c, InvenType.ITEM, MYSTERY_KEY, 1, changed);
            chest.Num--;
            if (chest.Num > 0 && !changed.Contains(chest)) changed.Add(chest);
            if (chest.Num <= 0) { Bag(c).Remove(chest); changed.Remove(chest); }
            ans["contains"] = contains;
            PutUpdateInven(ans, changed);
            PutCharData(c, ans);
        }

        /// Exchanges `exchange_need` fragments for what the fragment makes (type 0 hero, 1 equipment, 2 pet, 3 chest).
        void FragmentExchange(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int id = DataInt(r, "frag_id", -1);
            var row = Row("fragment_data", id);
            if (row == null) Fail("碎片不存在");
            int need = Val(row, "exchange_need");
            int have = Bag(c).Where(i => i.Slot >= 0 && i.Type == InvenType.FRAGMENT && i.Id == id).Sum(i => i.Num);
            if (have < need) Fail("碎片数量需要达到" + need);
            if (have > need && FreeSlot(c) < 0) Fail("背包已满");
            var changed = new List<InvenItem>();
            TakeItem(c, InvenType.FRAGMENT, id, need, changed);
            int[] types = { InvenType.HERO, InvenType.EQUIP, InvenType.PET, InvenType.CHEST };
            var made = new List<InvenItem>();
            GiveItem(c, types[Math.Clamp(Val(row, "type"), 0, 3)], Json.Int(row["exchange"]?[0]), 1, 0, null, made);
            made.AddRange(changed);
            PutUpdateInven(ans, made);
            PutCharData(c, ans);
        }

        /// The team positions the level opens, each with the hero worn there (uid = -hero_at).
        void MercenaryGet(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var arr = new JsonArray();
            var team = Team(c);
            for (int i = 0; i < team.Count; i++)
            {
                var hero = Worn(c, -team[i], PART_HERO);
                arr.Add(new JsonObject
                {
                    ["slot"] = i, ["uid"] = team[i], ["nick_name"] = c.NickName, ["level"] = hero?.Level ?? 0, ["hero_id"] = hero?.Id ?? -1,
                });
            }
            ans["mercenary_data"] = arr;
            PutBagAndHeroes(c, ans);
        }

        /// The new team order ({id: -hero_at, slot_id}); a bag hero given for a position is put on there.
        void MercenarySet(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var list = Json.Get(r.Data, "update_mercenary") as JsonArray;
            if (list == null) Fail("数据错误");
            var order = new List<int>();
            foreach (var e in list)
            {
                long id = Json.Long(e?["id"]);
                int slot = Json.Int(e?["slot_id"], -1);
                if (id > 0 || -id >= TeamSize(c.Level) || order.Contains((int)id)) Fail("数据错误");
                order.Add((int)id);
                var hero = slot >= 0 ? FindBagItem(c, slot) : null;
                if (hero == null || hero.Type != InvenType.HERO) continue;
                int at = (int)-id;
                for (int i = 0; i < HERO_LIST_MAX; i++)
                    if (i != at && Worn(c, i, PART_HERO)?.Id == hero.Id) Fail("相同武将不可以同时上场哦");
                var old = Worn(c, at, PART_HERO);
                if (old != null) old.Slot = hero.Slot;
                hero.Slot = WornSlot(at, PART_HERO);
            }
            c.Mercenary = order;
            UpdateFace(c);
            PutBagAndHeroes(c, ans);
        }

        static readonly string[] sSoulCost = { "SOUL_BUY_COST_LOW", "SOUL_BUY_COST_MID", "SOUL_BUY_COST_HIGH", "SOUL_BUY_COST_LEGEND" };

        /// Four heroes drawn from hero_data (any rarity), different ones.
        void DrawHeroPointGoods(Character c)
        {
            var rnd = new Random();
            var ids = Enumerable.Range(0, TableCount("hero_data")).OrderBy(_ => rnd.Next()).Take(4).ToList();
            while (ids.Count < 4) ids.Add(-1);
            c.HeroPointGoods = ids.ToArray();
            c.HeroPointTs = ServerState.Now();
        }

        void PutHeroPointShop(Character c, JsonObject ans)
        {
            long day = ServerState.Now() / 86400;
            if (c.HeroPointRefreshDay != day) { c.HeroPointRefreshDay = day; c.HeroPointRefreshNum = 0; }
            if (c.HeroPointGoods == null || ServerState.Now() >= c.HeroPointTs + HEROPOINT_GOODS_SECONDS) DrawHeroPointGoods(c);
            ans["goods"] = string.Join(",", c.HeroPointGoods);
            ans["countdown"] = HEROPOINT_GOODS_SECONDS;
            ans["start_count"] = c.HeroPointTs;
            ans["refresh_num"] = c.HeroPointRefreshNum;
            PutCharData(c, ans);
        }

        void HeroPointGet(Request r, JsonObject ans) => PutHeroPointShop(CharOfRequest(r), ans);

        void HeroPointBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            PutHeroPointShop(c, ans);
            int at = DataInt(r, "id_at", -1);
            if (at < 0 || at >= c.HeroPointGoods.Length || c.HeroPointGoods[at] < 0) Fail("该武将已兑换");
            int id = c.HeroPointGoods[at];
            int cost = Static(sSoulCost[Math.Clamp(Val(Row("hero_data", id), "rare"), 0, 3)]);
            if (c.HeroPoint < cost) Fail("魂晶不足");
            var changed = new List<InvenItem>();
            GiveItem(c, InvenType.HERO, id, 1, 0, null, changed);
            c.HeroPoint -= cost;
            c.HeroPointGoods[at] = -1;
            PutHeroPointShop(c, ans);
            PutUpdateInven(ans, changed);
        }

        void HeroPointRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            PutHeroPointShop(c, ans);
            int cost = Static("SOUL_FLASH_COST_GOLD") + Static("SOUL_FLASH_INCRE_GOLD") * c.HeroPointRefreshNum;
            PayGold(c, cost);
            c.HeroPointRefreshNum++;
            DrawHeroPointGoods(c);
            PutHeroPointShop(c, ans);
        }
    }
}
