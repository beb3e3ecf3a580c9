// The game server's activities, event counters, gift box, achievements, daily quests and the 30-day gift (J69-J74).
// What they offer comes from data_all: activity_data (the sub-activities, ratio events, daily chests, gift box),
// achievement_data, daily_quest_data, day_30_gift_data and custom_gift_data. Timed activities run from their
// from_day to their to_day of the current month (local time); daily counters reset at local midnight.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        public long ActDay;
        public int ActMonth;
        public int DailyApRecFlags;
        public int LaoHuJiTimes;
        public Dictionary<int, int> QuestCounts = new Dictionary<int, int>();
        public int QuestChestFlags;
        public Dictionary<int, int> AchievementCounts = new Dictionary<int, int>();
        public HashSet<int> AchievementsTaken = new HashSet<int>();
        public int LevelUpTakeFlags;
        public int SigninFlags;
        public int SigninTakeFlags;
        public bool InviteConfirmed;
        public int InvitedNum;
        public int InviteTakeFlags;
        public bool GrowPlanBought;
        public int GrowPlanTakeFlags;
        public int GoldConsumed;
        public int GoldConsumeTakeFlags;
        public int ChargeAtMonthStart;
        public int GoldChargeTakeFlags;
        public int LimitBuyFlags;
        public int LastSeenChargeTotal;
        public HashSet<long> ChargeDays = new HashSet<long>();
        public int DayDayChargeSent;
        public List<BoxGift> Gifts = new List<BoxGift>();
        public HashSet<int> GiftRowsSent = new HashSet<int>();
    }

    public sealed class BoxGift
    {
        public long Id;
        public string Name;
        public int IconId;
        public int DateTs;
        public string Data;
    }

    public sealed partial class GameActions
    {
        /// KActivity_MainPanel.ActivityType, with the activity_data key of each.
        static readonly string[] sActivityKeys = {
            "recover_ap", "level_up", "invite_friend", "signin", "lao_hu_ji", "gold_consume",
            "grow_plan", "gold_charge", "charge_rank", "limit_buy_gift", "day_day_charge" };
        const int ACT_LEVEL_UP = 1, ACT_INVITE = 2, ACT_SIGNIN = 3, ACT_GROW_PLAN = 6;
        static readonly string[] sChestPointKeys = { "small_chest_point", "medium_chest_point", "big_chest_point", "large_chest_point" };
        static readonly string[] sChestGiftKeys = { "DAY_30_GIFT", "DAY_60_GIFT", "DAY_100_GIFT", "DAY_150_GIFT" };
        long mNextGiftId = 1;

        void RegisterActivity()
        {
            mHandlers[NetAction.GET_ACTIVITY_DATA] = GetActivityData;
            mHandlers[NetAction.ACTIVITY_TAKE_DAILY_AP_RECOVER] = TakeDailyApRecover;
            mHandlers[NetAction.ACTIVITY_LEVEL_UP_GET_DATA] = (r, ans) => PutLevelUp(ActChar(r), ans);
            mHandlers[NetAction.ACTIVITY_LEVEL_UP_TAKE] = LevelUpTake;
            mHandlers[NetAction.ACTIVITY_INVITE_FRIEND_CONFIRM_CODE] = InviteConfirmCode;
            mHandlers[NetAction.ACTIVITY_INVITE_FRIEND_TAKE] = InviteTake;
            mHandlers[NetAction.ACTIVITY_SIGNIN_SIGN] = SigninSign;
            mHandlers[NetAction.ACTIVITY_SIGNIN_FIX] = SigninFix;
            mHandlers[NetAction.ACTIVITY_SIGNIN_TAKE] = SigninTake;
            mHandlers[NetAction.ACTIVITY_LAOHUJI_CHANGE] = LaoHuJiChange;
            mHandlers[NetAction.ACTIVITY_GOLD_CONSUME_TAKE] = GoldConsumeTake;
            mHandlers[NetAction.GAME_GROWPLAN_GET] = (r, ans) => PutGrowPlan(ActChar(r), ans);
            mHandlers[NetAction.GAME_GROWPLAN_BUY] = GrowPlanBuy;
            mHandlers[NetAction.GAME_GROWPLAN_GET_REWARD] = GrowPlanTake;
            mHandlers[NetAction.ACTIVITY_GOLD_CHARGE_TAKE] = GoldChargeTake;
            mHandlers[NetAction.ACTIVITY_GET_CHARGE_RANK_DATA] = GetChargeRankData;
            mHandlers[NetAction.ACTIVITY_BUY_LIMIT_GIFT] = BuyLimitGift;
            mHandlers[NetAction.GET_GIFT_DATA] = GetGiftData;
            mHandlers[NetAction.TAKE_ALL_GIFT] = TakeAllGift;
            mHandlers[NetAction.GET_ACHIEVEMENT_DATA] = GetAchievementData;
            mHandlers[NetAction.TAKE_ACHIEVEMENT_AWARD] = TakeAchievementAward;
            mHandlers[NetAction.GET_DAILY_QUEST_DATA] = (r, ans) => PutDailyQuest(ActChar(r), ans);
            mHandlers[NetAction.TAKE_DAILY_QUEST_AWARD] = TakeDailyQuestAward;
            mHandlers[NetAction.TAKE_30_DAY_GIFT] = Take30DayGift;
        }

        #region shared with other areas
        /// Spends gold, counted by the gold-consume activity while it runs.
        public void SpendGold(Character c, int gold)
        {
            ResetActivityState(c);
            c.Gold -= gold;
            if (ActivityOpen(c, 5)) c.GoldConsumed += gold;
        }

        /// Spends gold that the character must have.
        public void PayGold(Character c, int gold)
        {
            if (c.Gold < gold) Fail("元宝不足");
            SpendGold(c, gold);
        }

        /// One more of a daily quest (KDailyPanel.QuestType) done today.
        public void CountDailyQuest(Character c, int questType, int n = 1)
        {
            ResetActivityState(c);
            c.QuestCounts[questType] = (c.QuestCounts.TryGetValue(questType, out int v) ? v : 0) + n;
        }

        /// KDailyPanel.QuestType that a finished battle counts for (stages and the tower only when won).
        static readonly Dictionary<BattleType, int> sBattleQuests = new Dictionary<BattleType, int>
        {
            [BattleType.MISSION] = 0, [BattleType.ARENA] = 1, [BattleType.ARENA_REVENGE] = 1, [BattleType.MINE_ROB] = 3, [BattleType.NEW_MINE_ROB] = 3,
            [BattleType.TRAINING] = 5, [BattleType.PURGATORY] = 6, [BattleType.ELITE] = 12, [BattleType.TREASURE_CLIP_ROB] = 14,
            [BattleType.ACBATTLE] = 15, [BattleType.COUNTRY_TOWN] = 16,
        };

        void CountBattleQuest(Character c, BattleType type, bool win)
        {
            if (sBattleQuests.TryGetValue(type, out int quest) && (win || (quest != 0 && quest != 6 && quest != 12))) CountDailyQuest(c, quest);
        }

        /// The progress of an achievement (KAchievementPanel.USER_ACHIVEMENT) reached so far; it never goes back.
        public void NoteAchievement(Character c, int type, int count)
        {
            c.AchievementCounts[type] = Math.Max(count, c.AchievementCounts.TryGetValue(type, out int v) ? v : 0);
        }

        /// A gift put in the character's gift box; `data` is a custom award ("name#type;..#..").
        public void SendGift(Character c, string name, int iconId, string data)
        {
            c.Gifts.Add(new BoxGift { Id = mNextGiftId++, Name = name, IconId = iconId, DateTs = (int)ServerState.Now(), Data = data });
        }

        /// The ratio of an open bonus-rate event (RatioActivtyType), 1 when none runs.
        public float RatioOf(int ratioType)
        {
            foreach (var row in ActRows("ratio"))
                if (Json.Int(row["ratio_type"]) == ratioType && InPeriod(row)) return (float)RowDouble(row, "ratio");
            return 1f;
        }

        #endregion

        #region state and data
        static DateTimeOffset LocalNow() => DateTimeOffset.FromUnixTimeSeconds(ServerState.Now()).ToLocalTime();
        static long LocalDay(DateTimeOffset t) => (long)(t.Date - new DateTime(1970, 1, 1)).TotalDays;

        Character ActChar(Request r)
        {
            var c = CharOfRequest(r);
            ResetActivityState(c);
            return c;
        }

        /// Daily counters at a new local day, the month's activities at a new month, charge days and the 30 days' gift days.
        void ResetActivityState(Character c)
        {
            var now = LocalNow();
            long day = LocalDay(now);
            if (c.ActDay != day)
            {
                if (c.ActDay != 0 && c.Day30GiftDays < 32) c.Day30GiftDays++;
                c.ActDay = day;
                c.DailyApRecFlags = 0;
                c.LaoHuJiTimes = 0;
                c.QuestCounts.Clear();
                c.QuestChestFlags = 0;
            }
            int month = now.Year * 100 + now.Month;
            if (c.ActMonth != month)
            {
                c.ActMonth = month;
                c.SigninFlags = c.SigninTakeFlags = 0;
                c.GoldConsumed = c.GoldConsumeTakeFlags = c.GoldChargeTakeFlags = c.LimitBuyFlags = c.DayDayChargeSent = 0;
                c.ChargeAtMonthStart = c.LastSeenChargeTotal = c.ChargeTotal;
                c.ChargeDays.Clear();
            }
            if (c.ChargeTotal > c.LastSeenChargeTotal)
            {
                c.LastSeenChargeTotal = c.ChargeTotal;
                if (ActivityOpen(c, 10)) c.ChargeDays.Add(day);
            }
            var ddc = ActData("day_day_charge");
            if (ddc != null && ActivityOpen(c, 10))
            {
                var items = (JsonArray)ddc["items"];
                for (int i = 0; i < items.Count; i++)
                {
                    if (Bit(c.DayDayChargeSent, i) || c.ChargeDays.Count < Json.Int(items[i]["charge_days"])) continue;
                    c.DayDayChargeSent |= 1 << i;
                    SendGift(c, Json.Str(items[i]["gift_name"]), Json.Int(items[i]["icon_id"]), Json.Str(items[i]["gift"]));
                }
            }
            var rows = ActRows("gift_box");
            for (int i = 0; i < rows.Count; i++)
                if (c.GiftRowsSent.Add(i)) SendGift(c, Json.Str(rows[i]["name"]), Json.Int(rows[i]["icon_id"]), Json.Str(rows[i]["data"]));
        }

        JsonNode ActData(string key) => mRes.DataAll()?["activity_data"]?[key];
        List<JsonNode> ActRows(string key) => (ActData(key) as JsonArray)?.ToList() ?? new List<JsonNode>();
        JsonArray DataTable(string key) => mRes.DataAll()?[key] as JsonArray ?? new JsonArray();

        static double RowDouble(JsonNode row, string key) => row?[key] is JsonValue v && v.TryGetValue<double>(out var d) ? d : Json.Long(row?[key]);

        /// A timed activity's start and end (unix seconds): from_day 00:00 to the end of to_day, in the current month.
        static (long start, long end) PeriodOf(JsonNode row)
        {
            var now = LocalNow();
            var month = new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, now.Offset);
            int days = DateTime.DaysInMonth(now.Year, now.Month);
            int from = Math.Clamp(Json.Int(row["from_day"], 1), 1, days), to = Math.Clamp(Json.Int(row["to_day"], days), from, days);
            return (month.AddDays(from - 1).ToUnixTimeSeconds(), month.AddDays(to).ToUnixTimeSeconds() - 1);
        }

        static bool InPeriod(JsonNode row)
        {
            if (row["from_day"] == null && row["to_day"] == null) return true;
            var (start, end) = PeriodOf(row);
            long now = ServerState.Now();
            return now >= start && now <= end;
        }

        /// An activity is open when its data is there, its period runs, and (level-up, grow plan) something is left to take.
        bool ActivityOpen(Character c, int id)
        {
            var data = ActData(sActivityKeys[id]);
            if (data == null || (data is JsonObject && !InPeriod(data))) return false;
            if (id == ACT_LEVEL_UP) return !AllTaken(c.LevelUpTakeFlags, ((JsonArray)data).Count);
            if (id == ACT_GROW_PLAN) return !AllTaken(c.GrowPlanTakeFlags, ((JsonArray)data["grow_plan_data"]).Count);
            return true;
        }

        static bool AllTaken(int flags, int count) => count <= 0 || (flags & (int)((1L << count) - 1)) == (int)((1L << count) - 1);

        static JsonNode RowAt(JsonNode arr, int index, string what)
        {
            var a = arr as JsonArray;
            if (a == null || index < 0 || index >= a.Count) Fail(what + "不存在");
            return a[index];
        }

        static void CheckTake(int flags, int index, bool reached, string notReached)
        {
            if (Bit(flags, index)) Fail("奖励已领取");
            if (!reached) Fail(notReached);
        }

        /// KActivity_SubPanel_RecoverAP: 12:00-13:59 is the first window, 18:00-19:59 the second; -1 outside.
        static int RecoverWindow()
        {
            int h = LocalNow().Hour;
            return h >= 12 && h <= 13 ? 0 : h >= 18 && h <= 19 ? 1 : -1;
        }
        #endregion

        #region main scene counters
        /// The badges and flags of the main scene (GET_USER_INFO_FOR_MAINSCENE, BACKGROUND_UPDATE_MAINSCENE).
        void PutActivityCounters(Character c, JsonObject ans)
        {
            ResetActivityState(c);
            ans["day_30_gift_days"] = c.Day30GiftDays;
            var hints = new JsonArray();
            for (int i = 0; i < ACTIVITY_HINT_NUM; i++) hints.Add(i < sActivityKeys.Length && ActivityOpen(c, i) ? ActivityHint(c, i) : 0);
            ans["actvt_hint_num"] = hints;
            ans["daily_ap_rec_data"] = c.DailyApRecFlags;
            ans["_acvm_num"] = AchievementRows(c).Count(a => !a.taken && a.cnt >= a.max);
            ans["_gift_num"] = c.Gifts.Count;
            if (ChestsAllowed(c).Any(b => b)) ans["_daily_quest_hint"] = 1;
            ans["_act_gold_consume_take"] = hints[5].GetValue<int>();
            ans["_act_gold_charge_take"] = hints[7].GetValue<int>();
            var ratio = new JsonArray();
            foreach (var row in ActRows("ratio"))
            {
                if (!InPeriod(row)) continue;
                var (start, end) = PeriodOf(row);
                ratio.Add(new JsonObject { ["ratio_type"] = Json.Int(row["ratio_type"]), ["ratio"] = RowDouble(row, "ratio"), ["start_ts"] = start, ["end_ts"] = end });
            }
            ans["ratio_activity_data"] = ratio;
        }

        /// actvt_hint_num[id]: what can be taken now (sign-in: 1 while today is not signed; slot machine: 1 while spins remain).
        int ActivityHint(Character c, int id)
        {
            int level = c.Level;
            switch (id)
            {
                case 4:
                    return c.LaoHuJiTimes < ((JsonArray)ActData("lao_hu_ji")["cost_gold"]).Count ? 1 : 0;
                case 5:
                    return TierAllowed(c.GoldConsumeTakeFlags, ActData("gold_consume")["awards"], "cost_value", c.GoldConsumed) ? 1 : 0;
                case 7:
                    return TierAllowed(c.GoldChargeTakeFlags, ActData("gold_charge")["awards"], "charge_value", c.ChargeTotal - c.ChargeAtMonthStart) ? 1 : 0;
                case 9:
                    return 2 - (c.LimitBuyFlags & 1) - (c.LimitBuyFlags >> 1 & 1);
                case ACT_LEVEL_UP:
                    var lv = (JsonArray)ActData("level_up");
                    return Enumerable.Range(0, lv.Count).Count(i => !Bit(c.LevelUpTakeFlags, i) && level >= Json.Int(lv[i]["level_require"]));
                case ACT_INVITE:
                    var inv = ActData("invite_friend")["invite_award"] as JsonArray;
                    return Enumerable.Range(0, inv.Count).Count(i => !Bit(c.InviteTakeFlags, i) && c.InvitedNum >= Json.Int(inv[i]["invite_num"]));
                case ACT_SIGNIN:
                    return Bit(c.SigninFlags, LocalNow().Day - 1) ? 0 : 1;
                case ACT_GROW_PLAN:
                    var gp = ActData("grow_plan")["grow_plan_data"] as JsonArray;
                    return c.GrowPlanBought ? Enumerable.Range(0, gp.Count).Count(i => !Bit(c.GrowPlanTakeFlags, i) && level >= Json.Int(gp[i]["level_require"])) : 0;
            }
            return 0;
        }

        static bool TierAllowed(int flags, JsonNode tiers, string key, int value)
        {
            if (tiers is not JsonArray a) return false;
            for (int i = 0; i < a.Count; i++) if (!Bit(flags, i) && value >= Json.Int(a[i][key])) return true;
            return false;
        }
        #endregion

        #region activities hub (J69)
        void GetActivityData(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            var open = new JsonArray();
            int id = DataInt(r, "id", -1), first = -1;
            bool asked = false;
            for (int i = 0; i < sActivityKeys.Length; i++)
            {
                if (!ActivityOpen(c, i)) continue;
                open.Add(i);
                if (first < 0) first = i;
                if (i == id) asked = true;
            }
            if (first < 0) Fail("当前没有开放的活动");
            if (!asked) id = first;
            ans["open_module_id"] = open;
            ans["default_id"] = id;
            PutActivity(c, id, ans);
        }

        void PutActivity(Character c, int id, JsonObject ans)
        {
            var data = ActData(sActivityKeys[id]);
            if (data is JsonObject && data["from_day"] != null)
            {
                ans["end_ts"] = PeriodOf(data).end;
                ans["hint_text"] = data["hint_text"]?.DeepClone();
            }
            switch (id)
            {
                case ACT_INVITE:
                    ans["invite_code"] = InviteCode(c);
                    ans["invited_num"] = c.InvitedNum;
                    ans["code_confirmed"] = c.InviteConfirmed ? 1 : 0;
                    ans["invite_award"] = data["invite_award"].DeepClone();
                    ans["take_flag"] = c.InviteTakeFlags;
                    break;
                case ACT_SIGNIN:
                    var now = LocalNow();
                    ans["signin_data"] = c.SigninFlags;
                    ans["signin_take_data"] = c.SigninTakeFlags;
                    ans["fix_signin_gold"] = FirstMissedDay(c) >= 0 ? Json.Int(data["fix_signin_gold"]) : 0;
                    ans["award_count"] = data["award_count"].DeepClone();
                    ans["custom_data_key"] = data["custom_data_key"].DeepClone();
                    ans["month_days"] = DateTime.DaysInMonth(now.Year, now.Month);
                    ans["now_day_index"] = now.Day - 1;
                    break;
                case 4:
                    PutLaoHuJi(c, data, ans);
                    break;
                case 5:
                    ans["gold_consume_award"] = data["awards"].DeepClone();
                    ans["cost_gold"] = c.GoldConsumed;
                    ans["take_flag"] = c.GoldConsumeTakeFlags;
                    break;
                case 7:
                    ans["gold_charge_award"] = data["awards"].DeepClone();
                    ans["charge_gold"] = c.ChargeTotal - c.ChargeAtMonthStart;
                    ans["take_flag"] = c.GoldChargeTakeFlags;
                    break;
                case 8:
                    ans["charge_gold"] = c.ChargeTotal - c.ChargeAtMonthStart;
                    break;
                case 9:
                    foreach (var k in new[] { "title_1", "cost_gold_1", "title_2", "cost_gold_2" }) ans[k] = data[k].DeepClone();
                    ans["buy_data"] = c.LimitBuyFlags;
                    break;
                case 10:
                    var items = (JsonArray)data["items"];
                    ans["charge_days"] = c.ChargeDays.Count;
                    ans["hint_desc"] = data["hint_text"]?.DeepClone();
                    for (int i = 0; i < 2 && i < items.Count; i++)
                    {
                        ans["hero_id_" + i] = Json.Int(items[i]["id"]);
                        ans["hero_" + i + "_num"] = Json.Int(items[i]["num"]);
                        ans["item_type_" + i] = Json.Int(items[i]["item_type"]);
                        ans["item_name_" + i] = Json.Str(items[i]["name"]);
                        ans["sended_" + i] = Bit(c.DayDayChargeSent, i) ? 1 : 0;
                    }
                    break;
            }
        }

        void TakeDailyApRecover(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int w = RecoverWindow();
            if (w < 0) Fail("现在不是领取体力的时间");
            CheckTake(c.DailyApRecFlags, w, true, "");
            c.DailyApRecFlags |= 1 << w;
            c.AP += mRes.StaticValue("ACTIVITIES_ACTION_HARVEST", 10);
            ans["daily_ap_rec_data"] = c.DailyApRecFlags;
            PutCharData(c, ans);
        }

        void PutLevelUp(Character c, JsonObject ans)
        {
            ans["level_up_gift"] = ActData("level_up").DeepClone();
            ans["take_flag"] = c.LevelUpTakeFlags;
        }

        void LevelUpTake(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int i = DataInt(r, "take_type", -1);
            var row = RowAt(ActData("level_up"), i, "礼包");
            CheckTake(c.LevelUpTakeFlags, i, c.Level >= Json.Int(row["level_require"]), "等级不足,还不能领取");
            c.LevelUpTakeFlags |= 1 << i;
            c.Gold += Json.Int(row["take_gold"]);
            PutCharData(c, ans);
        }

        static string InviteCode(Character c) => c.CharUid.ToString("X");

        void InviteConfirmCode(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            string code = DataStr(r, "code").Trim().ToUpperInvariant();
            if (c.InviteConfirmed) Fail("已经输入过邀请码");
            if (code == InviteCode(c)) Fail("不能输入自己的邀请码");
            Character inviter;
            lock (mState.Lock) inviter = mState.CharsByUid.Values.FirstOrDefault(o => InviteCode(o) == code);
            if (inviter == null) Fail("邀请码不存在");
            string award = Json.Str(ActData("invite_friend")["confirm_award"]);
            GiveCustomAward(c, award);
            c.InviteConfirmed = true;
            inviter.InvitedNum++;
            ans["award_data"] = award;
            PutCharData(c, ans);
        }

        void InviteTake(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int i = DataInt(r, "take_id", -1);
            var row = RowAt(ActData("invite_friend")["invite_award"], i, "奖励");
            CheckTake(c.InviteTakeFlags, i, c.InvitedNum >= Json.Int(row["invite_num"]), "邀请人数不足");
            GiveCustomAward(c, Json.Str(row["award_data"]));
            c.InviteTakeFlags |= 1 << i;
            ans["take_flag"] = c.InviteTakeFlags;
            PutCharData(c, ans);
        }

        /// The first day of this month before today that was not signed, -1 when none.
        static int FirstMissedDay(Character c)
        {
            int today = LocalNow().Day - 1;
            for (int i = 0; i < today; i++) if (!Bit(c.SigninFlags, i)) return i;
            return -1;
        }

        void SigninSign(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int today = LocalNow().Day - 1;
            if (c.Level < mRes.StaticValue("SIGN_OPEN_LEVEL", 1) - 1) Fail("等级不足");
            if (Bit(c.SigninFlags, today)) Fail("今天已经签到过了");
            c.SigninFlags |= 1 << today;
            ans["signin_data"] = c.SigninFlags;
        }

        void SigninFix(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int day = FirstMissedDay(c), cost = Json.Int(ActData("signin")["fix_signin_gold"]);
            if (day < 0) Fail("没有需要补签的日子");
            PayGold(c, cost);
            c.SigninFlags |= 1 << day;
            ans["signin_data"] = c.SigninFlags;
            PutCharData(c, ans);
        }

        void SigninTake(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            var data = ActData("signin");
            int i = DataInt(r, "take_id", -1);
            string key = Json.Str(RowAt(data["custom_data_key"], i, "奖励"));
            int signed = Enumerable.Range(0, 31).Count(d => Bit(c.SigninFlags, d));
            var now = LocalNow();
            int need = i < 4 ? Json.Int(RowAt(data["award_count"], i, "奖励")) : DateTime.DaysInMonth(now.Year, now.Month);
            CheckTake(c.SigninTakeFlags, i, signed >= need, "签到天数不足");
            GiveCustomAward(c, CustomGiftAward(key));
            c.SigninTakeFlags |= 1 << i;
            ans["signin_take_data"] = c.SigninTakeFlags;
            PutCharData(c, ans);
        }

        void PutLaoHuJi(Character c, JsonNode data, JsonObject ans)
        {
            var costs = (JsonArray)data["cost_gold"];
            ans["remain_times"] = Math.Max(0, costs.Count - c.LaoHuJiTimes);
            ans["cost_gold"] = Json.Int(costs[Math.Min(c.LaoHuJiTimes, costs.Count - 1)]);
        }

        void LaoHuJiChange(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            if (!ActivityOpen(c, 4)) Fail("活动已结束");
            var data = ActData("lao_hu_ji");
            var costs = (JsonArray)data["cost_gold"];
            if (c.LaoHuJiTimes >= costs.Count) Fail("今天的次数已经用完了");
            int cost = Json.Int(costs[c.LaoHuJiTimes]);
            if (c.Gold < cost) Fail("元宝不足");
            var range = RowAt(data["get_gold"], c.LaoHuJiTimes, "次数");
            int got = Random.Shared.Next(Json.Int(range[0]), Json.Int(range[1]) + 1);
            SpendGold(c, cost);
            c.Gold += got;
            c.LaoHuJiTimes++;
            ans["get_gold"] = got;
            PutLaoHuJi(c, data, ans);
            PutCharData(c, ans);
        }

        void TierTake(Character c, int id, int i, string valueKey, int value, ref int flags, JsonObject ans)
        {
            if (!ActivityOpen(c, id)) Fail("活动已结束");
            var row = RowAt(ActData(sActivityKeys[id])["awards"], i, "奖励");
            CheckTake(flags, i, value >= Json.Int(row[valueKey]), "还未达到领取条件");
            GiveCustomAward(c, Json.Str(row["award_data"]));
            flags |= 1 << i;
            ans["take_flag"] = flags;
            PutCharData(c, ans);
        }

        void GoldConsumeTake(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            TierTake(c, 5, DataInt(r, "take_id", -1), "cost_value", c.GoldConsumed, ref c.GoldConsumeTakeFlags, ans);
        }

        void GoldChargeTake(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            TierTake(c, 7, DataInt(r, "id", -1), "charge_value", c.ChargeTotal - c.ChargeAtMonthStart, ref c.GoldChargeTakeFlags, ans);
        }

        void PutGrowPlan(Character c, JsonObject ans)
        {
            var data = ActData("grow_plan");
            ans["buy_flag"] = c.GrowPlanBought ? 1 : 0;
            ans["buy_gold"] = Json.Int(data["buy_gold"]);
            ans["vip_require"] = Json.Int(data["vip_require"]);
            ans["grow_plan_data"] = data["grow_plan_data"].DeepClone();
            ans["take_flag"] = c.GrowPlanTakeFlags;
        }

        void GrowPlanBuy(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            var data = ActData("grow_plan");
            if (c.GrowPlanBought) Fail("已经购买过成长计划");
            if (c.VipLevel < Json.Int(data["vip_require"])) Fail("VIP等级不足");
            int cost = Json.Int(data["buy_gold"]);
            PayGold(c, cost);
            c.GrowPlanBought = true;
            PutGrowPlan(c, ans);
            PutCharData(c, ans);
        }

        void GrowPlanTake(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int i = DataInt(r, "id", -1);
            var row = RowAt(ActData("grow_plan")["grow_plan_data"], i, "奖励");
            if (!c.GrowPlanBought) Fail("还没有购买成长计划");
            CheckTake(c.GrowPlanTakeFlags, i, c.Level >= Json.Int(row["level_require"]), "等级不足,还不能领取");
            c.GrowPlanTakeFlags |= 1 << i;
            c.Gold += Json.Int(row["take_gold"]);
            ans["take_flag"] = c.GrowPlanTakeFlags;
            PutCharData(c, ans);
        }

        /// The characters of this server that charged this month, most first, one row per award.
        void GetChargeRankData(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            var awards = (JsonArray)ActData("charge_rank")["awards"];
            List<Character> ranked;
            lock (mState.Lock)
                ranked = mState.CharsByUid.Values.Where(o => o.ServerIndex == c.ServerIndex && o.ActMonth == c.ActMonth && o.ChargeTotal > o.ChargeAtMonthStart)
                    .OrderByDescending(o => o.ChargeTotal - o.ChargeAtMonthStart).ThenBy(o => o.CharUid).Take(awards.Count).ToList();
            var rows = new JsonArray();
            for (int i = 0; i < ranked.Count; i++)
                rows.Add(new JsonObject { ["rank"] = i + 1, ["name"] = ranked[i].NickName, ["charge_gold"] = ranked[i].ChargeTotal - ranked[i].ChargeAtMonthStart, ["award_data"] = awards[i].DeepClone() });
            ans["rank_data"] = rows;
            ans["self_rank"] = ranked.IndexOf(c) + 1;
        }

        void BuyLimitGift(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            if (!ActivityOpen(c, 9)) Fail("活动已结束");
            int i = DataInt(r, "buy_id", -1);
            if (i != 0 && i != 1) Fail("礼包不存在");
            if (Bit(c.LimitBuyFlags, i)) Fail("已经购买过了");
            int cost = Json.Int(ActData("limit_buy_gift")["cost_gold_" + (i + 1)]);
            if (c.Gold < cost) Fail("元宝不足");
            GiveCustomAward(c, CustomGiftAward(i == 0 ? "HAPPY_BUY_GIFT30" : "HAPPY_BUY_GIFT100"));
            SpendGold(c, cost);
            c.LimitBuyFlags |= 1 << i;
            ans["buy_data"] = c.LimitBuyFlags;
            PutCharData(c, ans);
        }
        #endregion

        #region gift box (J72)
        void GetGiftData(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            var arr = new JsonArray();
            foreach (var g in c.Gifts)
                arr.Add(new JsonObject { ["id"] = g.Id, ["name"] = g.Name, ["icon_id"] = g.IconId, ["date_ts"] = g.DateTs, ["data"] = g.Data });
            ans["gift_data"] = arr;
        }

        /// TAKE_GIFT of a gift in the box (the tutorial's first gift is GameActions.TakeGift's own).
        void TakeBoxGift(Character c, long giftId, JsonObject ans)
        {
            var g = c.Gifts.FirstOrDefault(x => x.Id == giftId);
            if (g == null) Fail("礼包不存在");
            GiveCustomAward(c, g.Data);
            c.Gifts.Remove(g);
            ans["taked_id"] = g.Id;
            PutCharData(c, ans);
        }

        void TakeAllGift(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            if (c.Gifts.Count == 0) Fail("没有可以领取的礼包");
            GiveCustomAward(c, string.Join("#", c.Gifts.Select(g => g.Data)));
            ans["taked_num"] = c.Gifts.Count;
            c.Gifts.Clear();
            PutCharData(c, ans);
        }
        #endregion

        #region achievements (J73)
        List<(int type, int cnt, int max, bool taken)> AchievementRows(Character c)
        {
            var rows = DataTable("achievement_data");
            var list = new List<(int, int, int, bool)>();
            for (int i = 0; i < rows.Count; i++)
                list.Add((i, c.AchievementCounts.TryGetValue(i, out int n) ? n : 0, Json.Int(rows[i]["max_cnt"], 1), c.AchievementsTaken.Contains(i)));
            return list;
        }

        void GetAchievementData(Request r, JsonObject ans)
        {
            var arr = new JsonArray();
            foreach (var a in AchievementRows(ActChar(r)))
                arr.Add(new JsonObject { ["type_id"] = a.type, ["cnt"] = a.cnt, ["max_cnt"] = a.max, ["taked_flag"] = a.taken ? 1 : 0 });
            ans["achievement_data"] = arr;
        }

        void TakeAchievementAward(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int type = DataInt(r, "type_id", -1);
            var rows = AchievementRows(c);
            if (type < 0 || type >= rows.Count) Fail("成就不存在");
            if (rows[type].taken) Fail("奖励已领取");
            if (rows[type].cnt < rows[type].max) Fail("成就还未达成");
            GiveCustomAward(c, Json.Str(DataTable("achievement_data")[type]["award_data"]));
            c.AchievementsTaken.Add(type);
            ans["type_id"] = type;
            PutCharData(c, ans);
        }
        #endregion

        #region daily quests (J74) and the 30-day gift
        int QuestPoint(Character c, out int max)
        {
            int point = 0;
            max = 0;
            foreach (var q in DataTable("daily_quest_data"))
            {
                int give = Json.Int(q["give_point"]);
                max += give;
                if ((c.QuestCounts.TryGetValue(Json.Int(q["quest_type"]), out int n) ? n : 0) >= Json.Int(q["max"])) point += give;
            }
            return point;
        }

        bool[] ChestsAllowed(Character c)
        {
            var pts = ActData("daily_quest_chest_point") as JsonArray;
            int point = QuestPoint(c, out _);
            return Enumerable.Range(0, 4).Select(i => pts != null && !Bit(c.QuestChestFlags, i) && point >= Json.Int(pts[i])).ToArray();
        }

        void PutDailyQuest(Character c, JsonObject ans)
        {
            if (c.Level < mRes.StaticValue("DAY_MISSION_OPEN", 1) - 1) Fail("等级不足");
            var quests = new JsonArray();
            foreach (var q in DataTable("daily_quest_data"))
            {
                int type = Json.Int(q["quest_type"]);
                quests.Add(new JsonObject
                {
                    ["quest_type_int"] = type, ["now"] = c.QuestCounts.TryGetValue(type, out int n) ? n : 0, ["max"] = Json.Int(q["max"]),
                    ["give_point"] = Json.Int(q["give_point"]), ["icon_id"] = Json.Int(q["icon_id"]), ["extra_remain"] = 0,
                });
            }
            ans["quest_data"] = quests;
            ans["point"] = QuestPoint(c, out int max);
            ans["point_max"] = max;
            var pts = (JsonArray)ActData("daily_quest_chest_point");
            var awards = new JsonArray();
            for (int i = 0; i < 4; i++)
            {
                ans[sChestPointKeys[i]] = Json.Int(pts[i]);
                awards.Add(CustomGiftAward(sChestGiftKeys[i]));
            }
            ans["award_data_arr"] = awards;
            ans["take_flag"] = c.QuestChestFlags;
        }

        void TakeDailyQuestAward(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int i = DataInt(r, "type", -1);
            if (i < 0 || i >= 4) Fail("宝箱不存在");
            int need = Json.Int(ActData("daily_quest_chest_point")[i]);
            CheckTake(c.QuestChestFlags, i, QuestPoint(c, out _) >= need, "积分不足");
            GiveCustomAward(c, CustomGiftAward(sChestGiftKeys[i]));
            c.QuestChestFlags |= 1 << i;
            ans["take_flag"] = c.QuestChestFlags;
            PutCharData(c, ans);
        }

        void Take30DayGift(Request r, JsonObject ans)
        {
            var c = ActChar(r);
            int i = DataInt(r, "take_id", -1);
            var row = RowAt(DataTable("day_30_gift_data"), i, "礼包");
            CheckTake(c.Day30GiftFlag, i, i < c.Day30GiftDays, "还未到领取的日子");
            GiveCustomAward(c, Json.Str(row["award"]));
            c.Day30GiftFlag |= 1 << i;
            PutCharData(c, ans);
        }
        #endregion
    }
}
