// What a character holds, as the client's CharInventoryData and HeroCache read it: one bag of slots (heroes, pets,
// equipment, items, gems, chests, clips, treasures, fragments). Slot >= 0 is the bag; a worn item has slot
// -10 - 10*hero_at - part (CharInventoryData.SLOT_*: part 0 hero, 1 helmet, 2 accessory, 3 weapon, 4 armor, 5 hand,
// 6 ring, 7 boot, 8 waist, 9 pet); the hero worn at part 0 of hero_at is that team member.
// How other areas use it (their actions are GameActions partials too):
//   read:  Bag(c) — the items (made with the starting bag on first use); Worn(c, heroAt, part); FindBagItem(c, slot)
//   give:  GiveAward(c, "ChestType;..#..", changed) — an award string (KGameDefine.ChestType: 0;money, 1;gold,
//          4;itemId;num ...) adds money/gold/ap/exp/fame/hero point/pet feed and items; the bag slots it changed go
//          to `changed`; it returns what it gave in GAME_CHEST_OPEN's `contains` form (exp: its skill_update, ActionsSkill.cs);
//          refused when the bag is full.
//          GiveItem(c, type, id, num, level, data, changed) — one item.
//   send:  PutBag(c, ans) — `invenArray` {inven, mercenary} and `battle_list` (GAME_WHOLE_INVENTORY's form);
//          PutUpdateInven(ans, changed) — `update_inven`; PutHeroes(c, ans, "update_hero") — the team's stats.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// KGameDefine.InventoryType.
    public static class InvenType
    {
        public const int EQUIP = 1, ITEM = 2, GEM = 3, HERO = 4, PET = 5, CHEST = 6, CLIP = 7, TREASURE = 8, FRAGMENT = 9;
    }

    /// KGameDefine.ChestType: the kinds of an award string's parts.
    public static class AwardType
    {
        public const int MONEY = 0, GOLD = 1, STAMINA = 2, EQUIP = 3, ITEM = 4, GEM = 5, HERO = 6, PET = 7, CHEST = 8,
            EXP = 18, FAME = 20, TREASURE_CLIP = 22, TREASURE = 23, HERO_POINT = 24, PET_FOOD = 26, EQUIP_ASSIGN_WORD_NUM = 31, FRAGMENT = 32;
    }

    /// One slot of the bag (InventoryBase: slot_num, id, type, kind, level, num, data).
    public sealed class InvenItem
    {
        public int Slot;
        public int Type;
        public int Id;
        /// KGameDefine.EquipKindEN of an equipment (its equip_kind), else 0.
        public int Kind;
        public int Level;
        public int Num = 1;
        /// Equipment: "word,value;..#holes@gem,lv;..#enchant,value"; hero: its grade; pet: "#skill,lock;..".
        public string Data = "";

        public JsonObject ToJson() => new JsonObject
        {
            ["slot_num"] = Slot, ["id"] = Id, ["type"] = Type, ["kind"] = Kind, ["level"] = Level, ["num"] = Num, ["data"] = Data,
        };
    }

    public sealed partial class Character
    {
        /// null until first used: then the starting bag (ServerSettings.StartBag and the chosen hero).
        public List<InvenItem> Inven;
        /// The team order: entry i shows hero_at -Mercenary[i] (CharInventoryData.mercinaryList).
        public List<int> Mercenary = new List<int> { 0 };
        public int LeadAt;
    }

    public sealed partial class GameActions
    {
        public const int HERO_LIST_MAX = 5;
        public const int PART_HERO = 0, PART_WEAPON = 3, PART_PET = 9;

        public static int WornSlot(int heroAt, int part) => -10 - part - heroAt * 10;
        static int HeroAtOfSlot(int slot) => -slot / 10 - 1;
        static int PartOfSlot(int slot) => -slot % 10;
        public static bool IsWeaponKind(int kind) => kind >= 0 && kind <= 6;

        /// The body part an item goes to (CharInventoryData.ConvertEquipedSlotID), -1 for none.
        public static int PartOf(int type, int kind)
        {
            if (type == InvenType.HERO) return PART_HERO;
            if (type == InvenType.PET) return PART_PET;
            if (type != InvenType.EQUIP) return -1;
            if (IsWeaponKind(kind)) return PART_WEAPON;
            switch (kind)
            {
                case 7: return 1;
                case 10: return 2;
                case 11: return 4;
                case 8: return 5;
                case 12: return 6;
                case 13: return 7;
                case 9: return 8;
            }
            return -1;
        }

        #region tables
        JsonNode Row(string table, int id)
        {
            var t = mRes.DataAll()?[table];
            if (t is JsonArray a) return id >= 0 && id < a.Count ? a[id] : null;
            if (t is JsonObject o && o.TryGetPropertyValue(id.ToString(), out var r)) return r;
            return null;
        }

        static int Val(JsonNode row, string key, int def = 0) => row is JsonObject o ? Json.Int(Json.Get(o, key), def) : def;

        int Static(string key, int def = 0) => mRes.StaticValue(key, def);

        int TableCount(string table) => mRes.DataAll()?[table] is JsonArray a ? a.Count : 0;

        #endregion

        #region the bag
        /// The character's items; the starting bag on first use (the chosen hero leading, its weapon worn when it fits).
        public List<InvenItem> Bag(Character c)
        {
            if (c.Inven != null) return c.Inven;
            c.Inven = new List<InvenItem>();
            c.Inven.Add(new InvenItem { Slot = WornSlot(0, PART_HERO), Type = InvenType.HERO, Id = c.HeroId, Data = "0" });
            var weapon = Row("equip_data", c.WeaponId);
            int kind = Val(weapon, "equip_kind", -1);
            if (weapon != null && kind == Val(Row("hero_data", c.HeroId), "weapon_type", -2))
                c.Inven.Add(new InvenItem { Slot = WornSlot(0, PART_WEAPON), Type = InvenType.EQUIP, Id = c.WeaponId, Kind = kind, Data = NewEquipData(c.WeaponId) });
            else if (weapon != null) GiveItem(c, InvenType.EQUIP, c.WeaponId, 1, 0, null, new List<InvenItem>());
            GiveAward(c, mSettings.StartBag, new List<InvenItem>());
            return c.Inven;
        }

        public InvenItem Worn(Character c, int heroAt, int part) => Bag(c).FirstOrDefault(i => i.Slot == WornSlot(heroAt, part));

        public InvenItem FindBagItem(Character c, int slot) => Bag(c).FirstOrDefault(i => i.Slot == slot);

        int FreeSlot(Character c)
        {
            var used = new HashSet<int>(Bag(c).Where(i => i.Slot >= 0).Select(i => i.Slot));
            for (int s = 0; s < c.PackageNum; s++) if (!used.Contains(s)) return s;
            return -1;
        }

        int FreeSlotCount(Character c) => c.PackageNum - Bag(c).Count(i => i.Slot >= 0 && i.Slot < c.PackageNum);

        static bool Stacks(int type) => type == InvenType.ITEM || type == InvenType.GEM || type == InvenType.CHEST
            || type == InvenType.CLIP || type == InvenType.FRAGMENT;

        InvenItem StackOf(Character c, int type, int id, int level) =>
            Stacks(type) ? Bag(c).FirstOrDefault(i => i.Slot >= 0 && i.Type == type && i.Id == id && i.Level == level) : null;

        /// Puts `num` of an item into the bag (stacking what stacks); the slots it changed go to `changed`.
        public void GiveItem(Character c, int type, int id, int num, int level, string data, List<InvenItem> changed)
        {
            if (num <= 0) return;
            if (type == InvenType.CLIP || type == InvenType.TREASURE) { GiveTreasurePart(c, type, id, num); return; }
            var stack = StackOf(c, type, id, level);
            if (stack != null)
            {
                stack.Num += num;
                if (!changed.Contains(stack)) changed.Add(stack);
                return;
            }
            int kind = type == InvenType.EQUIP ? Val(Row("equip_data", id), "equip_kind") : 0;
            for (int n = Stacks(type) ? 1 : num; n > 0; n--)
            {
                int slot = FreeSlot(c);
                if (slot < 0) Fail("背包已满");
                var item = new InvenItem
                {
                    Slot = slot, Type = type, Id = id, Kind = kind, Level = level, Num = Stacks(type) ? num : 1,
                    Data = data ?? (type == InvenType.HERO ? "0" : type == InvenType.EQUIP ? NewEquipData(id) : type == InvenType.PET ? NewPetData(id, level) : ""),
                };
                Bag(c).Add(item);
                changed.Add(item);
            }
        }

        /// Takes `num` of a stacking item out of the bag (smallest stacks first); false when there are fewer.
        public bool TakeItem(Character c, int type, int id, int num, List<InvenItem> changed)
        {
            var stacks = Bag(c).Where(i => i.Slot >= 0 && i.Type == type && i.Id == id).OrderBy(i => i.Num).ToList();
            if (stacks.Sum(i => i.Num) < num) return false;
            foreach (var s in stacks)
            {
                if (num <= 0) break;
                int n = Math.Min(num, s.Num);
                s.Num -= n;
                num -= n;
                if (s.Num == 0) Bag(c).Remove(s);
                else if (!changed.Contains(s)) changed.Add(s);
            }
            return true;
        }

        /// The award's item parts as (type, id, num, level).
        static List<int[]> AwardItems(string award)
        {
            var list = new List<int[]>();
            foreach (var part in (award ?? "").Split('#', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = part.Split(';').Select(s => int.TryParse(s.Trim(), out int v) ? v : 0).ToArray();
                if (p.Length < 2) continue;
                int type = p[0] switch
                {
                    AwardType.EQUIP or AwardType.EQUIP_ASSIGN_WORD_NUM => InvenType.EQUIP,
                    AwardType.ITEM => InvenType.ITEM, AwardType.GEM => InvenType.GEM, AwardType.HERO => InvenType.HERO,
                    AwardType.PET => InvenType.PET, AwardType.CHEST => InvenType.CHEST, AwardType.TREASURE_CLIP => InvenType.CLIP,
                    AwardType.TREASURE => InvenType.TREASURE, AwardType.FRAGMENT => InvenType.FRAGMENT, _ => 0,
                };
                if (type == 0) continue;
                int num = p[0] == AwardType.EQUIP_ASSIGN_WORD_NUM ? 1 : p.Length > 2 ? p[2] : 1;
                list.Add(new[] { type, p[1], num, p.Length > 3 ? p[3] : 0 });
            }
            return list;
        }

        /// Gives an award string (ChestType parts joined by '#'); returns what it gave as `contains`
        /// ({money, gold, ap, exp, fame, hero_point, pet_feed, inven:[{id,type,num}]}); refused whole when the bag is too full.
        public JsonObject GiveAward(Character c, string award, List<InvenItem> changed)
        {
            var items = AwardItems(award);
            var bagItems = items.Where(i => i[0] != InvenType.CLIP && i[0] != InvenType.TREASURE).ToList();
            int need = bagItems.Count(i => StackOf(c, i[0], i[1], i[3]) == null && i[2] > 0) + bagItems.Where(i => !Stacks(i[0])).Sum(i => Math.Max(0, i[2] - 1));
            if (need > FreeSlotCount(c)) Fail("背包已满");
            var sums = new Dictionary<string, int>();
            var given = new JsonArray();
            var contains = new JsonObject();
            void Add(string key, int v) => sums[key] = sums.GetValueOrDefault(key) + v;
            foreach (var part in (award ?? "").Split('#', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = part.Split(';').Select(s => int.TryParse(s.Trim(), out int v) ? v : 0).ToArray();
                if (p.Length < 2) continue;
                switch (p[0])
                {
                    case AwardType.MONEY: c.Money += p[1]; Add("money", p[1]); break;
                    case AwardType.GOLD: c.Gold += p[1]; Add("gold", p[1]); break;
                    case AwardType.STAMINA: c.AP += p[1]; Add("ap", p[1]); break;
                    case AwardType.EXP: contains["skill_update"] = GainExp(c, p[1]) ?? NoLevelUp(c); Add("exp", p[1]); break;
                    case AwardType.FAME: c.Fame += p[1]; Add("fame", p[1]); break;
                    case AwardType.HERO_POINT: c.HeroPoint += p[1]; Add("hero_point", p[1]); break;
                    case AwardType.PET_FOOD: c.FoodExp += p[1]; Add("pet_feed", p[1]); break;
                }
            }
            foreach (var i in items)
            {
                GiveItem(c, i[0], i[1], i[2], i[3], null, changed);
                given.Add(new JsonObject { ["id"] = i[1], ["type"] = i[0], ["num"] = i[2] });
            }
            foreach (var kv in sums) contains[kv.Key] = kv.Value;
            contains["inven"] = given;
            return contains;
        }
        #endregion

        #region sending
        public void PutBag(Character c, JsonObject ans)
        {
            var inven = new JsonArray();
            foreach (var i in Bag(c).OrderBy(i => i.Slot)) inven.Add(i.ToJson());
            var merc = new JsonArray();
            foreach (var m in Team(c)) merc.Add(m);
            ans["invenArray"] = new JsonObject { ["inven"] = inven, ["mercenary"] = merc };
            PutHeroes(c, ans, "battle_list");
        }

        public static void PutUpdateInven(JsonObject ans, List<InvenItem> changed)
        {
            var arr = new JsonArray();
            foreach (var i in changed) arr.Add(i.ToJson());
            ans["update_inven"] = arr;
        }

        /// The team as HeroCache.InitBattleDataArr reads it: one entry per hero_at that wears a hero.
        public void PutHeroes(Character c, JsonObject ans, string key)
        {
            var arr = new JsonArray();
            for (int at = 0; at < HERO_LIST_MAX; at++)
            {
                var hero = Worn(c, at, PART_HERO);
                if (hero != null) arr.Add(HeroStats(c, at, hero));
            }
            ans[key] = arr;
        }
        #endregion

        #region hero stats: HeroStats (ActionsBattle.cs) with what the hero wears as words (equipment, gems, sets, pet)
        /// InventoryEquip.sGetRareEffect: the rate of the item's quality (its word count).
        int RareRate(InvenItem e)
        {
            int rare = Math.Clamp(e.Data.Split('#')[0].Split(';').Length - 1, 0, 3);
            if (rare == 0) return Static("EQUIP_WHITE_RATE", 100);
            if (rare == 1) return Static("EQUIP_GREEN_RATE", 100);
            if (rare == 2) return Static("EQUIP_BLUE_RATE", 100);
            return Val(Row("equip_data", e.Id), "set_id", -1) >= 0 ? Static("EQUIP_ORANGE_RATE", 100) : Static("EQUIP_PURPLE_RATE", 100);
        }

        /// The words the hero at heroAt wears: each part's main value (a weapon's as min/max attack), its words, gems and
        /// enchantment, the set bonuses of its worn sets, its pet's level data.
        List<int[]> GearWords(Character c, int heroAt)
        {
            var gear = new List<int[]>();
            var sets = new Dictionary<int, int>();
            for (int part = 1; part < PART_PET; part++)
            {
                var e = Worn(c, heroAt, part);
                if (e == null) continue;
                var er = Row("equip_data", e.Id);
                int rate = RareRate(e);
                int main = e.Level * Val(er, "power_grow") * rate / 100;
                if (IsWeaponKind(e.Kind))
                {
                    gear.Add(new[] { W_MIN_ATT, Val(er, "first_value") * rate / 100 + main });
                    gear.Add(new[] { W_MAX_ATT, Val(er, "second_value") * rate / 100 + main });
                }
                else gear.Add(new[] { Val(er, "power_word"), Val(er, "first_value") * rate / 100 + main });
                var data = e.Data.Split('#');
                gear.AddRange(Words(data[0]));
                if (data.Length > 1 && data[1].Contains('@'))
                    foreach (var gem in Words(data[1].Split('@')[1]))
                        if (gem[0] >= 0) { var gr = Row("gem_data", gem[0]); gear.Add(new[] { Val(gr, "word_id"), Val(gr, "base") + Val(gr, "grow") * gem[1] }); }
                if (data.Length > 2) gear.AddRange(Words(data[2]));
                int set = Val(er, "set_id", -1);
                if (set >= 0) sets[set] = sets.GetValueOrDefault(set) + 1;
            }
            foreach (var kv in sets)
            {
                var sr = Row("equip_set_data", kv.Key);
                for (int i = 0; i + 2 <= kv.Value && i < 6; i++)
                    if (Val(sr, "word_id_" + i, -1) >= 0) gear.Add(new[] { Val(sr, "word_id_" + i), Val(sr, "word_value_" + i) });
            }
            var pet = Worn(c, heroAt, PART_PET);
            if (pet != null)
                foreach (var w in Words(Json.Str(Row("pet_data", pet.Id)?["level_data"], ""))) gear.Add(new[] { w[0], w[1] * pet.Level });
            return gear;
        }

        /// A team member as battle_list and a battle's hero_list carry it (with `extra` words, e.g. the expedition's points).
        JsonObject HeroStats(Character c, int heroAt, InvenItem hero, List<int[]> extra = null)
        {
            var o = HeroStats(hero.Id, c.Level, hero.Level, int.TryParse(hero.Data, out int g) ? Math.Min(g, 5) : 0, GearWords(c, heroAt).Concat(extra ?? new List<int[]>()).ToList());
            var weapon = Worn(c, heroAt, PART_WEAPON);
            var pet = Worn(c, heroAt, PART_PET);
            o["list_id"] = heroAt;
            o["weapon_id"] = weapon != null ? weapon.Id : -1;
            o["is_lead"] = heroAt == c.LeadAt;
            o["char_name"] = c.NickName;
            o["char_level"] = c.Level;
            o["skill"] = heroAt == c.LeadAt ? c.Skill : c.HeroSkill[heroAt] ?? "-1";
            o["pet_id"] = pet != null ? pet.Id : -1;
            if (pet != null)
            {
                o["pet_skill"] = PetBattleSkills(pet);
                o["pet_level"] = pet.Level;
            }
            return o;
        }
        #endregion
    }
}
