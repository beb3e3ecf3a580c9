// The expedition (J55, 千里走单骑): a run of ten levels, each a hero of expedition_data.levels at the character's level
// when the run began. A win opens the next level and the won level's chest (money, expedition coins and one of the
// level's awards), which is taken once and before the next fight. The run has its own attribute points (QIANLI_ATT and
// one for each level won, at most 12, at most 4 on one word), main hero, skill slots and one level for all skills.
// A restart begins a new run (QIANLI_FIGHT a day, one more from VIP QIANLI_FIGHT_VIP). The coins buy
// expedition_data.shop goods in ExchangeWindow's form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class ExpeditionRun
    {
        /// Levels won (now_level); chests taken by bit; the character's level when the run began.
        public int Level, TakeFlag, CharLevel;
        public int SkillLevel, SkillRefresh;
        /// Points on each of ATTR_WORDS.
        public int[] Attr = new int[GameActions.EXPEDITION_ATTR_WORDS.Length];
        public int HeroAt;
        /// The skill id in each slot, -1 empty.
        public int[] SetSkill;
        public int Restarts, ShopRefresh;
        public long Day = -1;
        public int Coin;
        public ExchangeShop Shop = new ExchangeShop();
    }

    public sealed partial class Character
    {
        public ExpeditionRun Expedition;
    }

    public sealed partial class GameActions
    {
        public const int EXPEDITION_LEVELS = 10, EXPEDITION_ATTR_MAX = 12, EXPEDITION_ATTR_POINT_MAX = 4;
        /// KExpeditionAttrPanel.map_indexs: the words that the points go to.
        public static readonly int[] EXPEDITION_ATTR_WORDS = { 3, 6, 7, 8, 10, 12, 13, 14, 15, 16, 17, 18 };
        const int QUEST_TOWER = 6;

        void RegisterExpedition()
        {
            mHandlers[NetAction.GET_EXPEDITION_DATA] = (r, ans) => PutExpedition(CharOfRequest(r), ans);
            mHandlers[NetAction.EXPEDITION_UPDATE_ATTR_DATA] = ExpeditionUpdateAttr;
            mHandlers[NetAction.EXPEDITION_SET_HERO] = ExpeditionSetHero;
            mHandlers[NetAction.EXPEDITION_SET_SKILL_DATA] = ExpeditionSetSkill;
            mHandlers[NetAction.EXPEDITION_REFRESH_SKILL_DATA] = ExpeditionRefreshSkill;
            mHandlers[NetAction.EXPEDITION_OPEN_CHEST] = ExpeditionOpenChest;
            mHandlers[NetAction.EXPEDITION_RESTART] = ExpeditionRestart;
            mHandlers[NetAction.EXPEDITION_GET_SHOP_DATA] = (r, ans) => PutExpeditionShop(CharOfRequest(r), false, ans);
            mHandlers[NetAction.EXPEDITION_SHOP_BUY] = ExpeditionShopBuy;
            mHandlers[NetAction.EXPEDITION_SHOP_REFRESH] = ExpeditionShopRefresh;
            mBattleStarts[BattleType.EXPEDITION] = ExpeditionBattleStart;
            mBattleResults[BattleType.EXPEDITION] = (r, c, b, result) =>
            {
                var x = ExpeditionOf(c);
                if (Json.Int(result["is_win"]) != 1 || x.Level >= EXPEDITION_LEVELS) return;
                x.Level++;
                CountDailyQuest(c, QUEST_TOWER);
            };
        }

        JsonObject ExpeditionData() => mRes.DataAll()?["expedition_data"] as JsonObject ?? new JsonObject();

        JsonNode ExpeditionLevelRow(int level) => (ExpeditionData()["levels"] as JsonArray)?[level];

        /// The character's run: the first one begins on first use; today's restarts and shop refreshes.
        ExpeditionRun ExpeditionOf(Character c)
        {
            if (c.Expedition == null)
            {
                c.Expedition = new ExpeditionRun { HeroAt = c.LeadAt, CharLevel = c.Level };
                c.Expedition.SetSkill = Enumerable.Range(0, SKILL_SLOT_MAX).Select(i => i < SkillCount() && i < c.SkillSlotNum ? i : -1).ToArray();
            }
            var x = c.Expedition;
            if (x.Day != Today()) { x.Day = Today(); x.Restarts = 0; x.ShopRefresh = 0; }
            return x;
        }

        int ExpeditionTotalPoints(ExpeditionRun x) => Math.Min(EXPEDITION_ATTR_MAX, Static("QIANLI_ATT") + x.Level);

        /// The points as words on the main hero: attr_base of the word for each point and character level.
        List<int[]> ExpeditionAttrWords(Character c, ExpeditionRun x)
        {
            var bases = ExpeditionData()["attr_base"] as JsonArray;
            return EXPEDITION_ATTR_WORDS.Select((w, i) => new[] { w, (bases != null && w < bases.Count ? Json.Int(bases[w]) : 0) * x.Attr[i] * (c.Level + 1) }).ToList();
        }

        string ExpeditionSkill(Character c, ExpeditionRun x)
        {
            var set = x.SetSkill.Take(c.SkillSlotNum).Where(id => id >= 0).Select(id => id + "," + x.SkillLevel).ToList();
            return set.Count > 0 ? string.Join(";", set) : "-1";
        }

        /// The main hero as it fights: its own stats with the run's points, and the run's skills.
        JsonObject ExpeditionHero(Character c, ExpeditionRun x)
        {
            int at = Worn(c, x.HeroAt, PART_HERO) != null ? x.HeroAt : c.LeadAt;
            var o = HeroStats(c, at, Worn(c, at, PART_HERO), ExpeditionAttrWords(c, x));
            o["skill"] = ExpeditionSkill(c, x);
            return o;
        }

        /// A level's enemy in the equip view's form (EquipViewScript.InitEquipViewByJsonData) with its skill_data.
        JsonObject ExpeditionEnemy(ExpeditionRun x, int level)
        {
            var row = ExpeditionLevelRow(level);
            int heroId = Val(row, "hero_id"), heroLevel = Val(row, "hero_level"), grade = Val(row, "grade");
            string skill = Json.Str(row?["skill"], "-1");
            string name = Json.Str(Row("hero_data", heroId)?["name"], "");
            var hero = HeroStats(heroId, x.CharLevel, heroLevel, grade);
            hero["list_id"] = 0;
            hero["weapon_id"] = -1;
            hero["is_lead"] = true;
            hero["char_name"] = name;
            hero["char_level"] = x.CharLevel;
            hero["skill"] = skill;
            hero["pet_id"] = -1;
            var equip = new InvenItem { Slot = WornSlot(0, PART_HERO), Type = InvenType.HERO, Id = heroId, Level = heroLevel, Data = grade.ToString() };
            return new JsonObject
            {
                ["char_uid"] = 0, ["id"] = "-", ["char_name"] = name, ["level"] = x.CharLevel + 1, ["skill_data"] = skill,
                ["mercen_arr"] = new JsonArray(0), ["equips"] = new JsonArray(equip.ToJson()), ["battle_list"] = new JsonArray(hero),
            };
        }

        /// KExpeditionPanel.InitByJson's fields.
        void PutExpedition(Character c, JsonObject ans)
        {
            var x = ExpeditionOf(c);
            var levels = Enumerable.Range(0, EXPEDITION_LEVELS).ToList();
            ans["now_level"] = x.Level;
            ans["take_flag"] = x.TakeFlag;
            ans["start_time"] = x.Restarts;
            ans["enemy_data"] = new JsonArray(levels.Select(i => (JsonNode)ExpeditionEnemy(x, i)).ToArray());
            ans["get_money_data"] = new JsonArray(levels.Select(i => (JsonNode)Val(ExpeditionLevelRow(i), "money")).ToArray());
            ans["chest_coin_data"] = new JsonArray(levels.Select(i => (JsonNode)Val(ExpeditionLevelRow(i), "coin")).ToArray());
            ans["attr_data"] = string.Join("#", EXPEDITION_ATTR_WORDS.Select((w, i) => w + "," + x.Attr[i]));
            ans["attr_exchange_base_data"] = (ExpeditionData()["attr_base"] ?? new JsonArray()).DeepClone();
            var heroes = new JsonArray();
            for (int at = 0; at < HERO_LIST_MAX; at++)
                heroes.Add(new JsonObject { ["hero_id"] = Worn(c, at, PART_HERO)?.Id ?? -1, ["is_lead"] = at == c.LeadAt ? 1 : 0 });
            ans["self_heros_data"] = heroes;
            ans["now_hero_pos"] = Worn(c, x.HeroAt, PART_HERO) != null ? x.HeroAt : c.LeadAt;
            ans["skill_level"] = x.SkillLevel;
            ans["skill_data"] = string.Join(";", Enumerable.Range(0, SkillCount()).Select(id => id + "," + x.SkillLevel));
            ans["skill_expert_data"] = "0,0,0,0";
            ans["set_skill"] = string.Join("#", x.SetSkill);
            ans["slot_num"] = c.SkillSlotNum;
            ans["refresh_skill_time"] = x.SkillRefresh;
            ans["coin"] = x.Coin;
            ans["shop_gold_refresh_time"] = x.ShopRefresh;
            ans["shop_take_flag"] = x.Shop.BuyFlag;
        }

        void ExpeditionBattleStart(Request r, Character c, Battle b)
        {
            var x = ExpeditionOf(c);
            if (x.Level >= EXPEDITION_LEVELS) Fail("已全部通关");
            if (x.Level > 0 && (x.TakeFlag >> (x.Level - 1) & 1) == 0) Fail("请先领取过关宝箱！");
            // the character's team (win word, AoYi) with the main hero alone
            b.Self["hero_list"] = new JsonArray(ExpeditionHero(c, x));
            b.Op = new JsonObject { ["hero_list"] = ExpeditionEnemy(x, x.Level)["battle_list"].DeepClone() };
        }

        /// update_attr_data "word,point#...": each word once, 0-4 points, no more than the run has.
        void ExpeditionUpdateAttr(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var x = ExpeditionOf(c);
            var attr = new int[EXPEDITION_ATTR_WORDS.Length];
            var seen = new HashSet<int>();
            foreach (var part in DataStr(r, "update_attr_data").Split('#', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = part.Split(',');
                int at = kv.Length == 2 && int.TryParse(kv[0], out int w) ? Array.IndexOf(EXPEDITION_ATTR_WORDS, w) : -1;
                if (at < 0 || !seen.Add(at) || !int.TryParse(kv[1], out int p) || p < 0 || p > EXPEDITION_ATTR_POINT_MAX) Fail("属性数据错误");
                attr[at] = int.Parse(kv[1]);
            }
            if (attr.Sum() > ExpeditionTotalPoints(x)) Fail("属性点不足");
            x.Attr = attr;
            PutExpedition(c, ans);
        }

        void ExpeditionSetHero(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int at = DataInt(r, "set_hero_id", -1);
            if (at < 0 || at >= Math.Min(HERO_LIST_MAX, TeamSize(c.Level)) || Worn(c, at, PART_HERO) == null) Fail("该位置没有武将");
            ExpeditionOf(c).HeroAt = at;
            PutExpedition(c, ans);
        }

        /// set_skill "id,id,...": the skill of each slot (-1 empty, -99 locked); open slots only, each skill once.
        void SetExpeditionSkill(Character c, ExpeditionRun x, string data)
        {
            var ids = data.Split(',').Select(s => int.TryParse(s.Trim(), out int v) ? v : -2).ToArray();
            if (ids.Length > SKILL_SLOT_MAX || ids.Any(id => id < -1 && id != -99 || id >= SkillCount())) Fail("技能数据错误");
            var set = Enumerable.Range(0, SKILL_SLOT_MAX).Select(i => i < ids.Length && i < c.SkillSlotNum ? Math.Max(-1, ids[i]) : -1).ToArray();
            if (set.Where(id => id >= 0).GroupBy(id => id).Any(g => g.Count() > 1)) Fail("技能重复");
            x.SetSkill = set;
        }

        void ExpeditionSetSkill(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            SetExpeditionSkill(c, ExpeditionOf(c), DataStr(r, "set_skill"));
            PutExpedition(c, ans);
        }

        /// is_max 0: money ((level + 1) * QIANLI_SKILL_MONEY), a chance of 100 - 20 * skill level to raise all skills one level;
        /// is_max 1: from VIP QIANLI_VIP_SKILL, QIANLI_SKILL_GOLD gold, to the top level. `success` when raised.
        void ExpeditionRefreshSkill(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var x = ExpeditionOf(c);
            if (DataHas(r, "set_skill")) SetExpeditionSkill(c, x, DataStr(r, "set_skill"));
            if (x.SkillLevel >= SKILL_LEVEL_MAX) Fail("技能等级已到最高级");
            bool raised;
            if (DataInt(r, "is_max") == 1)
            {
                if (c.VipLevel < Static("QIANLI_VIP_SKILL")) Fail("VIP等级不足");
                int gold = Static("QIANLI_SKILL_GOLD");
                PayGold(c, gold);
                x.SkillLevel = SKILL_LEVEL_MAX;
                raised = true;
            }
            else
            {
                int money = (c.Level + 1) * Static("QIANLI_SKILL_MONEY");
                if (c.Money < money) Fail("银两不足");
                c.Money -= money;
                raised = Pick(100) < 100 - 20 * x.SkillLevel;
                if (raised) x.SkillLevel++;
            }
            x.SkillRefresh++;
            if (raised) ans["success"] = 1;
            PutCharData(c, ans);
            PutExpedition(c, ans);
        }

        /// The won level's chest: "name#0;money#25;coins#one of its awards" (ChestType MONEY, EXPEDITION_COIN).
        void ExpeditionOpenChest(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var x = ExpeditionOf(c);
            int id = DataInt(r, "chest_id", -1);
            if (id < 0 || id >= x.Level) Fail("尚未通过该关");
            if ((x.TakeFlag >> id & 1) != 0) Fail("宝箱已领取");
            var row = ExpeditionLevelRow(id);
            int coin = Val(row, "coin");
            var awards = row?["award"] as JsonArray;
            string award = "千里走单骑宝箱#0;" + Val(row, "money") + (coin > 0 ? "#25;" + coin : "")
                + (awards != null && awards.Count > 0 ? "#" + Json.Str(awards[Pick(awards.Count)], "") : "");
            GiveAward(c, award, new List<InvenItem>());
            x.Coin += coin;
            x.TakeFlag |= 1 << id;
            ans["award_data"] = award;
            PutCharData(c, ans);
            PutExpedition(c, ans);
        }

        void ExpeditionRestart(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var x = ExpeditionOf(c);
            int times = Static("QIANLI_FIGHT") + (c.VipLevel >= Static("QIANLI_FIGHT_VIP") ? 1 : 0);
            if (x.Restarts >= times) Fail("今日次数已用完");
            x.Restarts++;
            x.Level = x.TakeFlag = x.SkillLevel = x.SkillRefresh = 0;
            x.Attr = new int[EXPEDITION_ATTR_WORDS.Length];
            x.CharLevel = c.Level;
            PutExpedition(c, ans);
        }

        #region the shop
        /// expedition_data.shop goods {type,id,num,level,price}, different ones; new ones each day.
        ExchangeShop ExpeditionShop(Character c, bool redraw) => Restock(ExpeditionOf(c).Shop, redraw, (ExpeditionData()["shop"] as JsonArray ?? new JsonArray())
            .Select(g => new[] { Val(g, "type"), Val(g, "id"), Val(g, "num", 1), Val(g, "level"), Val(g, "price") }));

        void PutExpeditionShop(Character c, bool redraw, JsonObject ans)
        {
            var shop = ExpeditionShop(c, redraw);
            PutExchangeShop(c, shop, "expedition_coin", ExpeditionOf(c).Coin, ans);
            ans["shop_take_flag"] = shop.BuyFlag;
            ans["coin"] = ExpeditionOf(c).Coin;
            ans["shop_gold_refresh_time"] = ExpeditionOf(c).ShopRefresh;
        }

        void ExpeditionShopBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var x = ExpeditionOf(c);
            x.Coin -= BuyExchangeGoods(c, ExpeditionShop(c, false), r, x.Coin, "试炼币")[4];
            PutExpeditionShop(c, false, ans);
        }

        /// (refreshes today + 1) * QIANLI_MARKET_FLASH gold.
        void ExpeditionShopRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var x = ExpeditionOf(c);
            int cost = (x.ShopRefresh + 1) * Static("QIANLI_MARKET_FLASH");
            PayGold(c, cost);
            x.ShopRefresh++;
            PutExpeditionShop(c, true, ans);
        }
        #endregion
    }
}
