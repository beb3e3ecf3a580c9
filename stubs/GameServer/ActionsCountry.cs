// Area 15 of the game's server stand-in: the country war (J58). Each game server keeps one map of country_area_data:
// areas 36-39 are the four countries' home cities, the others hold towns (a big area one big town and four small, a
// small area three small), first held by NPC guards of no country. A country controls an area whose town points
// (big 2, small 1) it holds above half. A character joins a country and fights for towns of areas next to one its
// country controls: a won attack takes the town (the character guards it), a won repulse drives its guard out.
// Each day vip_data[0].country_count battles, COUNTRY_BATTLE_CD between two; feats raise the official rank
// (country_official_data.feat).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class CountryTownState
    {
        public int Type;
        public int Country = -1;
        /// The guard: a character, 0 none, -1 NPCs.
        public long CharUid = -1;
    }

    public sealed class CountryLogEntry
    {
        public int Time;
        public string Content;
        /// The battle's replay id, "-1" for none.
        public string Data = "-1";
    }

    public sealed partial class Character
    {
        public int Country = -1, LastCountry = -1, Official, Feat, AttCount, BuyCount, PosArea = -1, PosTown = -1;
        public long AttTime, EnterTime, LeaveTime, CountryDay = -1;
        public List<CountryLogEntry> CountryLogs = new List<CountryLogEntry>();
    }

    public sealed partial class ServerState
    {
        /// Per game server index: each area's towns.
        public readonly Dictionary<int, CountryTownState[][]> CountryMaps = new Dictionary<int, CountryTownState[][]>();
    }

    public sealed partial class GameActions
    {
        public const int COUNTRY_NUM = 4, HOME_AREA = 36, AREA_BIG = 0, AREA_HOME = 2, TOWN_BIG = 0, TOWN_SMALL = 1;
        const int COUNTRY_AUTO_REFRESH = 30, COUNTRY_LOGS = 20;

        void RegisterCountry()
        {
            mHandlers[NetAction.COUNTRY_ENTRANCE] = CountryEntrance;
            mHandlers[NetAction.COUNTRY_SELECT_COUNTRY] = CountrySelect;
            mHandlers[NetAction.COUNTRY_SELECT_AREA] = CountrySelectArea;
            mHandlers[NetAction.COUNTRY_SELECT_TOWN] = CountrySelectTown;
            mHandlers[NetAction.COUNTRY_TOWN_GARRISON] = CountryGarrison;
            mHandlers[NetAction.COUNTRY_BUY_COUNT] = CountryBuyCount;
            mHandlers[NetAction.COUNTRY_BUY_CLEAR] = CountryBuyClear;
            mHandlers[NetAction.COUNTRY_SELF_OFFICIAL] = CountrySelfOfficial;
            mHandlers[NetAction.COUNTRY_OFFICIAL_LIST] = CountryOfficialList;
            mBattleStarts[BattleType.COUNTRY_TOWN] = CountryTownStart;
            mBattleResults[BattleType.COUNTRY_TOWN] = CountryTownResult;
        }

        #region the map
        public CountryTownState[][] CountryMap(int server)
        {
            if (mState.CountryMaps.TryGetValue(server, out var map)) return map;
            map = new CountryTownState[TableCount("country_area_data")][];
            for (int a = 0; a < map.Length; a++)
            {
                int type = Val(Row("country_area_data", a), "area_type", 1);
                map[a] = type == AREA_HOME ? new CountryTownState[0]
                    : Enumerable.Range(0, type == AREA_BIG ? 5 : 3).Select(t => new CountryTownState { Type = type == AREA_BIG && t == 0 ? TOWN_BIG : TOWN_SMALL }).ToArray();
            }
            return mState.CountryMaps[server] = map;
        }

        /// CountryArea.GetControlCountryID: the home's country, or the country holding above half of the town points.
        int AreaControl(CountryTownState[][] map, int area)
        {
            if (area >= HOME_AREA) return area - HOME_AREA;
            int total = map[area].Sum(TownScore);
            for (int k = 0; k < COUNTRY_NUM; k++)
                if (200 * map[area].Where(t => t.Country == k).Sum(TownScore) > 100 * total) return k;
            return -1;
        }

        static int TownScore(CountryTownState t) => t.Type == TOWN_BIG ? 2 : 1;

        IEnumerable<int> AreasAround(int area) => (Row("country_area_data", area)?["around_arr"] as JsonArray ?? new JsonArray()).Select(n => Json.Int(n));

        /// A country fights in an area next to one it controls, or where it holds a town.
        bool CountryReaches(CountryTownState[][] map, int country, int area) =>
            map[area].Any(t => t.Country == country) || AreasAround(area).Any(n => AreaControl(map, n) == country);

        CountryTownState TownOf(Character c, JsonObject req)
        {
            var map = CountryMap(c.ServerIndex);
            int area = Json.Int(Json.Get(req, "area_id"), -1), town = Json.Int(Json.Get(req, "town_id"), -1);
            if (area < 0 || area >= map.Length || town < 0 || town >= map[area].Length) Fail("城池不存在");
            return map[area][town];
        }

        /// The character leaves the town it guards (the town stays its country's).
        void LeaveTown(Character c)
        {
            var map = CountryMap(c.ServerIndex);
            if (c.PosArea >= 0 && c.PosArea < map.Length && c.PosTown >= 0 && c.PosTown < map[c.PosArea].Length && map[c.PosArea][c.PosTown].CharUid == c.CharUid)
                map[c.PosArea][c.PosTown].CharUid = 0;
            c.PosArea = c.PosTown = -1;
        }

        void GuardTown(Character c, int area, int town)
        {
            LeaveTown(c);
            var t = CountryMap(c.ServerIndex)[area][town];
            if (t.CharUid > 0 && mState.FindChar(t.CharUid) is Character old) old.PosArea = old.PosTown = -1;
            t.Country = c.Country;
            t.CharUid = c.CharUid;
            c.PosArea = area;
            c.PosTown = town;
        }
        #endregion

        #region the character
        void ResetCountryDaily(Character c)
        {
            long day = ServerState.Now() / 86400;
            if (c.CountryDay == day) return;
            c.CountryDay = day;
            c.AttCount = mRes.VipValue(0, "country_count", 5);
            c.BuyCount = 0;
        }

        Character CountryChar(Request r, bool needCountry = true)
        {
            var c = CharOfRequest(r);
            ResetCountryDaily(c);
            if (needCountry && c.Country < 0) Fail("请先加入势力");
            return c;
        }

        /// Feats raise the rank to the highest whose feat they reach.
        void Promote(Character c)
        {
            while (Row("country_official_data", c.Official + 1) is JsonNode next && c.Feat >= Val(next, "feat")) c.Official++;
        }

        void AddCountryLog(Character c, string content, int replay)
        {
            c.CountryLogs.Add(new CountryLogEntry { Time = (int)ServerState.Now(), Content = content, Data = replay.ToString() });
            while (c.CountryLogs.Count > COUNTRY_LOGS) c.CountryLogs.RemoveAt(0);
        }

        /// CountryUser's fields.
        JsonObject CountryUserJson(Character c)
        {
            var next = Row("country_official_data", c.Official + 1) ?? Row("country_official_data", c.Official);
            return new JsonObject
            {
                ["char_uid"] = c.CharUid, ["char_name"] = c.NickName, ["country_id"] = c.Country, ["official"] = c.Official,
                ["feat_cur"] = c.Feat, ["feat_max"] = Val(next, "feat"), ["att_count"] = c.AttCount, ["att_time"] = c.AttTime,
                ["buy_count"] = c.BuyCount, ["pos_area_id"] = c.PosArea, ["pos_town_id"] = c.PosTown, ["enter_time"] = c.EnterTime,
                ["leave_time"] = c.LeaveTime, ["last_country_id"] = c.LastCountry, ["fair_data"] = "-1",
                ["official_plus"] = Json.Str(Row("country_official_data", c.Official)?["plus"], "-1"),
            };
        }

        void PutCountryUser(Character c, JsonObject ans)
        {
            ans["user_data"] = CountryUserJson(c);
            PutCharData(c, ans);
        }
        #endregion

        #region entrance, join, areas and towns
        /// The whole war: the countries' members and lands, the character, the map, the rule.
        void CountryEntrance(Request r, JsonObject ans)
        {
            var c = CountryChar(r, false);
            var map = CountryMap(c.ServerIndex);
            var members = mState.CharsByUid.Values.Where(t => t.ServerIndex == c.ServerIndex && t.Country >= 0).ToList();
            var users = new JsonArray();
            var status = new JsonArray();
            for (int k = 0; k < COUNTRY_NUM; k++)
            {
                users.Add(k + "," + members.Count(t => t.Country == k));
                int big = 0, small = 0, fight = 0;
                for (int a = 0; a < HOME_AREA && a < map.Length; a++)
                {
                    if (AreaControl(map, a) == k) { if (map[a].Length == 5) big++; else small++; }
                    else if (map[a].Any(t => t.Country == k)) fight++;
                }
                status.Add(k + "," + big + "," + small + "," + fight + "," + map.Sum(ts => ts.Count(t => t.Country == k)));
            }
            var areas = new JsonArray();
            for (int a = 0; a < map.Length; a++)
            {
                var towns = new JsonArray();
                for (int t = 0; t < map[a].Length; t++)
                    towns.Add(a + "," + t + "," + map[a][t].Type + "," + map[a][t].Country + "," + map[a][t].CharUid + ",0");
                areas.Add(new JsonObject
                {
                    ["area_id"] = a, ["area_type"] = Val(Row("country_area_data", a), "area_type", 1), ["country_id"] = AreaControl(map, a), ["town_arr"] = towns,
                });
            }
            ans["country_users_status"] = users;
            ans["country_area_status"] = status;
            ans["map_data"] = areas;
            ans["country_rule"] = "1. 加入一个势力，从本势力控制的领土出发，攻打相邻领土的城池。\n"
                + "2. 攻占城池后由你驻守；击退守将可让城池无人驻守。\n"
                + "3. 大城2分、小城1分，占领土内一半以上分数的势力控制该领土。\n"
                + "4. 每天可征战" + mRes.VipValue(0, "country_count", 5) + "次，两次征战间隔" + Static("COUNTRY_BATTLE_CD", 3600) / 60 + "分钟；胜利获得功勋，功勋提升官职。";
            ans["auto_refresh_time"] = COUNTRY_AUTO_REFRESH;
            PutCountryUser(c, ans);
        }

        /// Joins a country; a change costs gold (the rank's change_cost_rate x level), waits COUNTRY_CHANGE_CD after the
        /// last join and may not go back to the country left within COUNTRY_CHANGE_OLD_CD. A change drops the rank and town.
        void CountrySelect(Request r, JsonObject ans)
        {
            var c = CountryChar(r, false);
            int k = DataInt(r, "country_id", -1);
            long now = ServerState.Now();
            if (k < 0 || k >= COUNTRY_NUM) Fail("势力不存在");
            if (k == c.Country) Fail("你已在该势力");
            if (c.Country >= 0)
            {
                if (c.EnterTime + Static("COUNTRY_CHANGE_CD", 3600) > now) Fail("变更势力冷却中");
                if (k == c.LastCountry && c.LeaveTime + Static("COUNTRY_CHANGE_OLD_CD", 3600) > now) Fail("离开的势力在冷却时间内不能再加入");
                int cost = Val(Row("country_official_data", c.Official), "change_cost_rate") * c.Level;
                PayGold(c, cost);
                LeaveTown(c);
                c.LastCountry = c.Country;
                c.LeaveTime = now;
                c.Official = c.Feat = 0;
            }
            c.Country = k;
            c.EnterTime = now;
            PutCountryUser(c, ans);
        }

        /// Each town's guard of the area: "name,level", or "-1" for none or NPCs.
        void CountrySelectArea(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            var map = CountryMap(c.ServerIndex);
            int area = DataInt(r, "area_id", -1);
            if (area < 0 || area >= map.Length) Fail("领土不存在");
            ans["area_user_info"] = new JsonArray(map[area].Select(t => (JsonNode)GuardInfo(t)).ToArray());
        }

        string GuardInfo(CountryTownState t) => t.CharUid > 0 && mState.FindChar(t.CharUid) is Character g ? g.NickName + "," + g.Level : "-1";

        void CountrySelectTown(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            ans["town_user_info"] = GuardInfo(TownOf(c, r.Data));
            ans["seed"] = Random.Shared.Next(1, int.MaxValue);
            PutCountryUser(c, ans);
        }

        /// Guards an unguarded town of the character's own country.
        void CountryGarrison(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            var t = TownOf(c, r.Data);
            if (t.Country != c.Country) Fail("只能驻守本势力的城池");
            if (t.CharUid > 0) Fail("该城池已有守将");
            GuardTown(c, DataInt(r, "area_id"), DataInt(r, "town_id"));
            PutCountryUser(c, ans);
        }

        /// One more battle today for 5 + 5 x bought gold, as many times as the VIP level adds to country_count.
        void CountryBuyCount(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            if (c.BuyCount >= mRes.VipValue(c.VipLevel, "country_count", 5) - mRes.VipValue(0, "country_count", 5)) Fail("需要更高VIP等级才能购买");
            int cost = 5 + 5 * c.BuyCount;
            PayGold(c, cost);
            c.AttCount++;
            c.BuyCount++;
            PutCountryUser(c, ans);
        }

        void CountryBuyClear(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            if (mRes.VipValue(c.VipLevel, "country_cd", 0) < 1) Fail("VIP等级不足，不能购买！");
            int cost = Static("COUNTRY_BATTLE_CD_CLEAR", 10);
            PayGold(c, cost);
            c.AttTime = 0;
            PutCountryUser(c, ans);
        }

        void CountrySelfOfficial(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            ans["log_list"] = new JsonArray(c.CountryLogs.Select(l => (JsonNode)new JsonObject
            {
                ["char_uid"] = c.CharUid, ["type"] = 0, ["content"] = l.Content, ["data"] = l.Data, ["time"] = l.Time,
            }).ToArray());
            PutCountryUser(c, ans);
        }

        /// The officials of the character's country.
        void CountryOfficialList(Request r, JsonObject ans)
        {
            var c = CountryChar(r);
            ans["official_list"] = new JsonArray(mState.CharsByUid.Values
                .Where(t => t.ServerIndex == c.ServerIndex && t.Country == c.Country && t.Official > 0)
                .OrderByDescending(t => t.Official).ThenByDescending(t => t.Feat).Select(t => (JsonNode)CountryUserJson(t)).ToArray());
        }
        #endregion

        #region town battles (COUNTRY_TOWN)
        void CountryTownStart(Request r, Character c, Battle b)
        {
            ResetCountryDaily(c);
            if (c.Country < 0) Fail("请先加入势力");
            var t = TownOf(c, b.Request);
            int area = Json.Int(Json.Get(b.Request, "area_id"));
            if (t.Country == c.Country) Fail("不能攻打本势力的城池");
            if (!CountryReaches(CountryMap(c.ServerIndex), c.Country, area)) Fail("道路阻断，无法攻打该领土");
            if (Json.Int(Json.Get(b.Request, "is_repulse")) == 1 && t.CharUid <= 0) Fail("该城池没有守将");
            if (c.AttCount <= 0) Fail("征战次数不足");
            if (c.AttTime + Static("COUNTRY_BATTLE_CD", 3600) > ServerState.Now()) Fail("征战冷却中");
            c.AttCount--;
            c.AttTime = ServerState.Now();
            var guard = t.CharUid > 0 ? mState.FindChar(t.CharUid) : null;
            b.Op = guard != null ? CharTeam(guard) : NpcTeam(c, Json.Long(Json.Get(b.Request, "seed")));
        }

        /// A win takes the town (or, repulsing, drives its guard out) and gives feats and money; both sides get a log with the replay.
        void CountryTownResult(Request r, Character c, Battle b, JsonObject result)
        {
            bool win = Json.Int(result["is_win"]) == 1;
            int area = Json.Int(Json.Get(b.Request, "area_id")), town = Json.Int(Json.Get(b.Request, "town_id"));
            bool repulse = Json.Int(Json.Get(b.Request, "is_repulse")) == 1;
            var t = TownOf(c, b.Request);
            var guard = t.CharUid > 0 ? mState.FindChar(t.CharUid) : null;
            string where = Json.Str(Row("country_area_data", area)?["name"], "") + (t.Type == TOWN_BIG ? "大城" : "小城") + (town + 1);
            if (win)
            {
                int feat = t.Type == TOWN_BIG ? 20 : 10, money = 10 * (c.Level + 1);
                if (repulse) { t.CharUid = 0; if (guard != null) guard.PosArea = guard.PosTown = -1; }
                else GuardTown(c, area, town);
                c.Feat += feat;
                Promote(c);
                c.Money += money;
                result["add_feat"] = feat;
                result["get_money"] = money;
            }
            int replay = KeepReplay(b, result);
            string act = repulse ? "击退" : "攻打";
            AddCountryLog(c, "你" + act + "了" + where + (guard != null ? "的守将" + guard.NickName : "") + (win ? "，胜利！" : "，失败。"), replay);
            if (guard != null) AddCountryLog(guard, c.NickName + act + "你驻守的" + where + (win ? "，你失去了城池。" : "，被你击退。"), replay);
        }
        #endregion
    }
}
