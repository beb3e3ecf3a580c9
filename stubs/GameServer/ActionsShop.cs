// The shops and the lottery (J61-J64): black market, item store, money tree, lottery (free, gold, ten and fame draws,
// decompose) and the hero-point exchange market. Exchange markets answer in ExchangeWindow's form (PutExchangeShop:
// the currency under its name, goods {type,id,num,level,price}, buy_flag bits), which the arena and expedition share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// One exchange market's goods (bought ones flagged by bit) and the day they were drawn.
    public sealed class ExchangeShop
    {
        public List<int[]> Goods = new List<int[]>();
        public int BuyFlag;
        public long Day = -1;
    }

    public sealed partial class Character
    {
        /// Black market: equip ids and "type:id" items on offer (-1 bought), the refresh period they belong to, restocks today.
        public int[] MarketEquip;
        public string[] MarketItem;
        public long MarketPeriod = -1;
        public int MarketEquipResets, MarketItemResets;
        public long MarketResetDay;
        /// Money tree shakes today.
        public int MoneyTreeTime;
        public long MoneyTreeDay;
        /// When the free hero / pet draws come back (unix seconds).
        public long HeroFreeTs, PetFreeTs;
        public ExchangeShop HeroPointExchange = new ExchangeShop();
    }

    public sealed partial class GameActions
    {
        public const int MARKET_GRIDS = 8;
        public const int MARKET_REFRESH_SECONDS = 6 * 3600;
        /// The black market's price of items that the store keeps for VIPs (percent).
        public const int MARKET_ITEM_OFF = 90;
        public const int HERO_FREE_SECONDS = 24 * 3600;
        public const int PET_FREE_SECONDS = 24 * 3600;
        public const int EXCHANGE_GOODS = 6;
        /// KNewbieTeach.New2_ClickMoneyTree, the server's step while the money tree's tutorial runs: its shake is free.
        public const int STEP_MONEY_TREE_SHAKE = 148;
        const int CURRENCY_GOLD = 0, CURRENCY_MONEY = 1, CURRENCY_FAME = 2;
        /// KDailyPanel.QuestType.
        const int QUEST_REFRESH_BLACK_MARKET = 8, QUEST_HERO_TAKE = 13;
        static readonly string[] sItemTables = { null, null, "item_data", "gem_data", null, null, "chest_data" };

        void RegisterShop()
        {
            mHandlers[NetAction.GET_BLACK_MARKET_DATA] = GetBlackMarketData;
            mHandlers[NetAction.BLACK_MARKET_RESTOCK] = BlackMarketRestock;
            mHandlers[NetAction.BLACK_MARKET_BUY] = BlackMarketBuy;
            mHandlers[NetAction.GET_ITEM_STORE_DATA] = GetItemStoreData;
            mHandlers[NetAction.ITEM_STORE_BUY] = ItemStoreBuy;
            mHandlers[NetAction.MONEY_TREE_SHAKE] = MoneyTreeShake;
            mHandlers[NetAction.GET_LOTTERY_DATA] = GetLotteryData;
            mHandlers[NetAction.LOTTERY] = Lottery;
            mHandlers[NetAction.LOTTERY_SELL_HERO] = LotterySellHero;
            mHandlers[NetAction.HERO_POINT_EXCHANGE_ENTER] = HeroPointExchangeEnter;
            mHandlers[NetAction.HERO_POINT_EXCHANGE_BUY] = HeroPointExchangeBuy;
            mHandlers[NetAction.HERO_POINT_EXCHANGE_REFRESH] = HeroPointExchangeRefresh;
        }

        static int Pick(int count) => Random.Shared.Next(count);

        static long Today() => ServerState.Now() / 86400;

        /// The row of an item, gem or chest (InventoryType), null for other kinds.
        JsonNode ItemRow(int type, int id) => type >= 0 && type < sItemTables.Length && sItemTables[type] != null ? Row(sItemTables[type], id) : null;

        IEnumerable<(int type, int id, JsonNode row)> ItemRows()
        {
            foreach (int type in new[] { InvenType.ITEM, InvenType.GEM, InvenType.CHEST })
                for (int id = 0; id < TableCount(sItemTables[type]); id++) yield return (type, id, Row(sItemTables[type], id));
        }

        void NeedLevel(Character c, string key)
        {
            int need = Static(key) - 1;
            if (c.Level < need) Fail((need + 1) + "级后开放");
        }

        #region black market (J61)
        /// The goods of the current refresh period: equipment the level can use, items with a market price.
        void MarketGoods(Character c)
        {
            long period = ServerState.Now() / MARKET_REFRESH_SECONDS;
            if (c.MarketResetDay != Today()) { c.MarketResetDay = Today(); c.MarketEquipResets = c.MarketItemResets = 0; }
            if (c.MarketPeriod == period && c.MarketEquip != null) return;
            c.MarketPeriod = period;
            DrawMarketEquip(c);
            DrawMarketItems(c);
        }

        void DrawMarketEquip(Character c)
        {
            var ids = Enumerable.Range(0, TableCount("equip_data")).Where(i => Val(Row("equip_data", i), "level_require") <= c.Level).ToList();
            c.MarketEquip = Enumerable.Range(0, MARKET_GRIDS).Select(_ => ids.Count > 0 ? ids[Pick(ids.Count)] : -1).ToArray();
        }

        void DrawMarketItems(Character c)
        {
            var items = ItemRows().Where(i => i.row is JsonObject o && o.ContainsKey("market_flag")).Select(i => i.type + ":" + i.id).ToList();
            c.MarketItem = Enumerable.Range(0, MARKET_GRIDS).Select(_ => items.Count > 0 ? items[Pick(items.Count)] : "2:-1").ToArray();
        }

        /// KBlackMarketPanel's price of an item: gold (money when market_flag is 1), off for the store's VIP goods.
        static (int currency, int cost) MarketItemPrice(JsonNode row)
        {
            bool money = Val(row, "market_flag") == 1;
            int cost = Val(row, money ? "money_price" : "gold_price");
            if (Val(row, "vip_level_limit") >= 0) cost = Math.Max(1, cost * MARKET_ITEM_OFF / 100);
            return (money ? CURRENCY_MONEY : CURRENCY_GOLD, cost);
        }

        void PutMarket(Character c, JsonObject ans)
        {
            MarketGoods(c);
            ans["equip_data"] = string.Join(",", c.MarketEquip);
            ans["item_data"] = string.Join(",", c.MarketItem);
            ans["equip_reset_cnt"] = c.MarketEquipResets;
            ans["item_reset_cnt"] = c.MarketItemResets;
            ans["remainTS"] = (c.MarketPeriod + 1) * MARKET_REFRESH_SECONDS;
            ans["item_store_off"] = MARKET_ITEM_OFF;
            PutCharData(c, ans);
        }

        void GetBlackMarketData(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            NeedLevel(c, "BLACKMARKET_LEVEL");
            TeachMarketWeapon(c);
            PutMarket(c, ans);
        }

        void BlackMarketRestock(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            MarketGoods(c);
            if (DataInt(r, "type") == 0)
            {
                int cost = (c.Level / 10 + 1) * Static("BLACKMARKET_FLASH_COST") * (c.MarketEquipResets + 1);
                if (c.Money < cost) Fail("银两不足");
                c.Money -= cost;
                c.MarketEquipResets++;
                DrawMarketEquip(c);
            }
            else
            {
                int cost = Static("BLACKMARKET_FLASH_COST_GOLD") + (c.MarketItemResets + 1) * Static("BLACKMARKET_FLASH_INCRE_GOLD");
                PayGold(c, cost);
                c.MarketItemResets++;
                DrawMarketItems(c);
            }
            CountDailyQuest(c, QUEST_REFRESH_BLACK_MARKET);
            PutMarket(c, ans);
        }

        /// 1 to 4 words (white to purple) of the equipment's level band, values up to word_volatility_data's (the fourth higher).
        List<int[]> RandomWords(int equipId)
        {
            var band = mRes.DataAll()?["word_volatility_data"] is JsonArray a && a.Count > 0
                ? a[Math.Min(Val(Row("equip_data", equipId), "level_require") / 10, a.Count - 1)] as JsonObject : null;
            var words = new List<int[]>();
            if (band == null) return words;
            var ids = Enumerable.Range(0, band.Count).OrderBy(_ => Pick(1000)).Take(1 + Pick(4)).ToList();
            for (int i = 0; i < ids.Count; i++)
            {
                int max = Json.Int(band.ElementAt(ids[i]).Value);
                if (i == 3) max = max * (Static("EQUIP_4ATTRIBUTE_RATE") + 100) / 100;
                words.Add(new[] { ids[i], 1 + Pick(Math.Max(1, max)) });
            }
            return words;
        }

        void BlackMarketBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            MarketGoods(c);
            int grid = DataInt(r, "grid_id", -1);
            if (grid < 0 || grid >= MARKET_GRIDS) Fail("请选择商品");
            var changed = new List<InvenItem>();
            if (DataInt(r, "buy_type") == 0)
            {
                int id = c.MarketEquip[grid];
                if (id < 0) Fail("该商品已售出");
                int cost = Val(Row("equip_data", id), "buy_price");
                if (c.Money < cost) Fail("银两不足");
                var words = RandomWords(id);
                int holes = Pick(3);
                string data = string.Join(";", words.Select(w => w[0] + "," + w[1])) + (holes > 0 ? "#" + holes : "");
                GiveItem(c, InvenType.EQUIP, id, 1, 0, data, changed);
                c.Money -= cost;
                c.MarketEquip[grid] = -1;
                ans["slot_id"] = changed[0].Slot;
                ans["equip_id"] = id;
                ans["raw_hole_num"] = holes;
                ans["equip_word_data"] = new JsonArray(words.Select(w => (JsonNode)new JsonObject { ["word_id"] = w[0], ["word_v"] = w[1] }).ToArray());
            }
            else
            {
                var p = c.MarketItem[grid].Split(':').Select(int.Parse).ToArray();
                if (p[1] < 0) Fail("该商品已售出");
                var (currency, cost) = MarketItemPrice(ItemRow(p[0], p[1]));
                if (currency == CURRENCY_MONEY && c.Money < cost) Fail("银两不足");
                if (currency == CURRENCY_GOLD && c.Gold < cost) Fail("元宝不足");
                GiveItem(c, p[0], p[1], 1, 0, null, changed);
                if (currency == CURRENCY_MONEY) c.Money -= cost; else SpendGold(c, cost);
                c.MarketItem[grid] = p[0] + ":-1";
            }
            PutMarket(c, ans);
            PutUpdateInven(ans, changed);
        }
        #endregion

        #region item store (J62)
        /// The store's goods of a tag (0 gold, 1 money): the items, gems and chests with that price.
        List<(int type, int id, int price, int vip)> StoreGoods(int tag)
        {
            string key = tag == 0 ? "gold_price" : "money_price";
            return ItemRows().Where(i => Val(i.row, key) > 0).Select(i => (i.type, i.id, Val(i.row, key), Val(i.row, "vip_level_limit"))).ToList();
        }

        void GetItemStoreData(Request r, JsonObject ans)
        {
            CharOfRequest(r);
            int tag = DataInt(r, "store_tag");
            ans["store_data"] = new JsonArray(StoreGoods(tag).Select(g => (JsonNode)new JsonObject
            {
                ["inv_type"] = g.type, ["inv_id"] = g.id, ["price"] = g.price,
                ["currency_type"] = tag == 0 ? CURRENCY_GOLD : CURRENCY_MONEY, ["vip_level_limit"] = g.vip,
            }).ToArray());
        }

        void ItemStoreBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int tag = DataInt(r, "store_tag"), type = DataInt(r, "inv_type"), id = DataInt(r, "inv_id"), num = DataInt(r, "num");
            var goods = StoreGoods(tag).Where(g => g.type == type && g.id == id).ToList();
            if (goods.Count == 0) Fail("商品不存在");
            if (num < 1 || num > 99) Fail("购买数量不正确");
            if (c.VipLevel < goods[0].vip) Fail("VIP等级不足");
            int cost = goods[0].price * num;
            if (tag == 0 && c.Gold < cost) Fail("元宝不足");
            if (tag != 0 && c.Money < cost) Fail("银两不足");
            var changed = new List<InvenItem>();
            GiveItem(c, type, id, num, 0, null, changed);
            if (tag == 0) SpendGold(c, cost); else c.Money -= cost;
            PutCharData(c, ans);
            PutUpdateInven(ans, changed);
        }
        #endregion

        #region money tree (J63)
        /// KMoneyTreePanel.GetShakeMoneyGold: the gold of a day's first `count` shakes.
        public static int ShakeGold(int count)
        {
            int gold = 0;
            for (int i = 0; i < count; i++)
                gold += i < 1 ? 10 : i < 5 ? 20 : i < 10 ? 40 : i < 20 ? 60 : i < 40 ? 100 : i < 60 ? 150 : i < 80 ? 200 : 400;
            return gold;
        }

        /// Shakes done today (char_moneytree_time).
        public static int MoneyTreeToday(Character c)
        {
            if (c.MoneyTreeDay != Today()) { c.MoneyTreeDay = Today(); c.MoneyTreeTime = 0; }
            return c.MoneyTreeTime;
        }

        void MoneyTreeShake(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            NeedLevel(c, "ROLL_OPEN_LEVEL");
            int num = DataInt(r, "change_num"), done = MoneyTreeToday(c);
            if (num < 1) Fail("兑换次数不正确");
            if (done + num > mRes.VipValue(c.VipLevel, "money_tree", 0)) Fail("今日兑换次数已用完");
            int cost = c.Step == STEP_MONEY_TREE_SHAKE ? 0 : ShakeGold(done + num) - ShakeGold(done);
            PayGold(c, cost);
            var rates = mRes.DataAll()?["money_tree_data"] as JsonArray;
            c.Money += (rates != null && rates.Count > 0 ? Json.Int(rates[Math.Clamp(c.Level, 0, rates.Count - 1)]) : 0) * num;
            c.MoneyTreeTime += num;
            ans["left_time"] = c.MoneyTreeTime;
            PutCharData(c, ans);
        }
        #endregion

        #region lottery (J64)
        void PutFreeTs(Character c, JsonObject ans)
        {
            ans["hero_free_ts"] = c.HeroFreeTs;
            ans["pet_free_ts"] = c.PetFreeTs;
            ans["fame"] = c.Fame;
        }

        /// The main scene's badge: a free draw is ready (the pet's past its level).
        public bool FreeLotteryReady(Character c)
        {
            long now = ServerState.Now();
            return now >= c.HeroFreeTs || now >= c.PetFreeTs && c.Level >= Static("REWARD_PET_LEVEL");
        }

        void GetLotteryData(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            NeedLevel(c, "REWARD_SOUL_LEVEL");
            PutFreeTs(c, ans);
            PutCharData(c, ans);
        }

        /// lottery_type 0 hero / 1 pet with gold (free_type 0 / 1 for the free draw), or 0 low / 1 medium / 2 high with fame.
        void Lottery(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int currency = DataInt(r, "currency_type"), type = DataInt(r, "lottery_type"), free = DataInt(r, "free_type", -1);
            var changed = new List<InvenItem>();
            if (currency == CURRENCY_FAME)
            {
                string[] keys = { "fame_low_weight", "fame_medium_weight", "fame_high_weight" };
                string[] costs = { "REWARD_LOW_COST", "REWARD_MIDDLE_COST", "REWARD_SENIOR_COST" };
                if (type < 0 || type > 2) Fail("数据错误");
                NeedLevel(c, "REWARD_HONOR_LEVEL");
                int cost = Static(costs[type]);
                if (c.Fame < cost) Fail("声望不足");
                var rows = mRes.DataAll()?["lottery_data"]?[keys[type]] as JsonArray;
                if (rows == null || rows.Count == 0) Fail("奖池为空");
                var row = rows[Pick(rows.Count)];
                GiveItem(c, Val(row, "type"), Val(row, "id"), 1, 0, null, changed);
                c.Fame -= cost;
                ans["item_type"] = Val(row, "type");
                ans["item_id"] = Val(row, "id");
            }
            else
            {
                int time = DataInt(r, "time", 1);
                if (type < 0 || type > 1 || (time != 1 && time != 10) || free > 1 || (free >= 0 && (free != type || time != 1))) Fail("数据错误");
                if (type == 1) NeedLevel(c, "REWARD_PET_LEVEL");
                long now = ServerState.Now();
                int cost = 0;
                if (free >= 0)
                {
                    if (now < (type == 0 ? c.HeroFreeTs : c.PetFreeTs)) Fail("免费时间未到");
                }
                else
                {
                    cost = Static(type == 0 ? (time == 1 ? "REWARD_SOUL_COST" : "REWARD_SOUL10_COST") : (time == 1 ? "REWARD_PET_COST" : "REWARD_PET10_COST"));
                    if (c.Gold < cost) Fail("元宝不足");
                }
                if (FreeSlotCount(c) < time) Fail("背包已满");
                string table = type == 0 ? "hero_data" : "pet_data";
                int count = TableCount(table);
                var arr = new JsonArray();
                for (int i = 0; i < time && count > 0; i++)
                {
                    var got = new List<InvenItem>();
                    GiveItem(c, type == 0 ? InvenType.HERO : InvenType.PET, Pick(count), 1, 0, null, got);
                    changed.AddRange(got);
                    arr.Add(new JsonObject { ["slot_id"] = got[0].Slot, ["type"] = got[0].Type, ["id"] = got[0].Id });
                }
                SpendGold(c, cost);
                if (type == 0) CountDailyQuest(c, QUEST_HERO_TAKE);
                if (free == 0) c.HeroFreeTs = now + HERO_FREE_SECONDS;
                if (free == 1) c.PetFreeTs = now + PET_FREE_SECONDS;
                ans["lottery_data_arr"] = arr;
            }
            ans["currency_type"] = currency;
            PutFreeTs(c, ans);
            PutCharData(c, ans);
            PutUpdateInven(ans, changed);
        }

        /// Decomposes drawn heroes into hero points and pets into pet feed (sid_list: their bag slots).
        void LotterySellHero(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var slots = (Json.Get(r.Data, "sid_list") as JsonArray)?.Select(n => Json.Int(n, -1)).Distinct().ToList();
            if (slots == null || slots.Count == 0) Fail("没有可分解的武将");
            var items = slots.Select(s => s >= 0 ? FindBagItem(c, s) : null).ToList();
            if (items.Any(i => i == null || (i.Type != InvenType.HERO && i.Type != InvenType.PET))) Fail("该武将不可分解");
            int heroPoint = 0, petFeed = 0;
            foreach (var i in items)
            {
                var v = SellValue(i);
                heroPoint += v.heroPoint;
                petFeed += v.petFeed;
                Bag(c).Remove(i);
            }
            c.HeroPoint += heroPoint;
            c.FoodExp += petFeed;
            ans["add_hero_point"] = heroPoint;
            ans["add_pet_feed"] = petFeed;
            ans["pet_feed"] = c.FoodExp;
            PutCharData(c, ans);
        }
        #endregion

        #region exchange markets (ExchangeWindow)
        /// The market's answer: the currency under its name, goods {type,id,num,level,price}, the bought bits, the character.
        void PutExchangeShop(Character c, ExchangeShop shop, string currencyName, int currency, JsonObject ans)
        {
            ans[currencyName] = currency;
            ans["goods"] = new JsonArray(shop.Goods.Select(g => (JsonNode)new JsonObject
            {
                ["type"] = g[0], ["id"] = g[1], ["num"] = g[2], ["level"] = g[3], ["price"] = g[4],
            }).ToArray());
            ans["buy_flag"] = shop.BuyFlag;
            PutCharData(c, ans);
        }

        /// The index of goods to buy, refused when bought or too dear; the goods go into the bag.
        int[] BuyExchangeGoods(Character c, ExchangeShop shop, Request r, int currency, string currencyName)
        {
            int at = DataInt(r, "id", -1);
            if (at < 0 || at >= shop.Goods.Count || (shop.BuyFlag >> at & 1) != 0) Fail("该商品已兑换");
            var g = shop.Goods[at];
            if (currency < g[4]) Fail(currencyName + "不足");
            GiveItem(c, g[0], g[1], g[2], g[3], null, new List<InvenItem>());
            shop.BuyFlag |= 1 << at;
            return g;
        }

        /// The market of today: EXCHANGE_GOODS different goods {type,id,num,level,price} of the pool, none bought; drawn
        /// anew each day or when asked.
        ExchangeShop Restock(ExchangeShop shop, bool redraw, IEnumerable<int[]> pool)
        {
            if (!redraw && shop.Day == Today()) return shop;
            shop.Day = Today();
            shop.BuyFlag = 0;
            shop.Goods = pool.OrderBy(_ => Pick(1000)).Take(EXCHANGE_GOODS).ToList();
            return shop;
        }

        /// Heroes of hero_data, different ones, at SOUL_BUY_COST of their rarity; new ones each day.
        ExchangeShop HeroPointShop(Character c, bool redraw) => Restock(c.HeroPointExchange, redraw, Enumerable.Range(0, TableCount("hero_data"))
            .Select(id => new[] { InvenType.HERO, id, 1, 0, Static(sSoulCost[Math.Clamp(Val(Row("hero_data", id), "rare"), 0, 3)]) }));

        void HeroPointExchangeEnter(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            PutExchangeShop(c, HeroPointShop(c, false), "heropoint", c.HeroPoint, ans);
        }

        void HeroPointExchangeBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var shop = HeroPointShop(c, false);
            c.HeroPoint -= BuyExchangeGoods(c, shop, r, c.HeroPoint, "魂晶")[4];
            PutExchangeShop(c, shop, "heropoint", c.HeroPoint, ans);
        }

        void HeroPointExchangeRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int cost = Static("HEROPOINT_EXCHANGE_GOLD");
            PayGold(c, cost);
            PutExchangeShop(c, HeroPointShop(c, true), "heropoint", c.HeroPoint, ans);
        }
        #endregion
    }
}
