// The arena (J51): each server's ladder of characters by rank, above them the guards (ranks no character holds:
// the client shows a guard with the challenger's own hero, and it fights with the challenger's own team). Four
// opponents drawn among the ranks just above; a challenge is a battle (paid past the free ones of the day, then a
// cooldown) and a win takes the opponent's rank, gives fame and, past the best rank, gold and money; the defender
// keeps a log line with the replay. The daily rank reward, the rank list, an opponent's team, the fame exchange
// market (ExchangeWindow).
// GAME_SERVER_SEED_CHARS characters are seeded on each server: opponents for the arena and the world match.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// A line of the defender's arena log (ArenaCache.ArenaLogData): rank > 0 when the challenger won and took it there.
    public sealed class ArenaLog
    {
        public string Name;
        public int Rank;
        public int Time;
        public long EnemyUid;
        public int ReplayId;
    }

    public sealed partial class Character
    {
        public int ArenaBest;
        public int ArenaChallenges;
        public long ArenaDay;
        public long ArenaCdTs;
        public int ArenaGames, ArenaWins;
        /// The ranks of the opponents shown, drawn when the character stood at ArenaEnemiesOf.
        public List<int> ArenaEnemies;
        public int ArenaEnemiesOf;
        public List<ArenaLog> ArenaLogs = new List<ArenaLog>();
        public ExchangeShop FameExchange = new ExchangeShop();
        /// When the last daily rank reward was settled (unix seconds).
        public long ArenaSettled;
    }

    public sealed partial class ServerState
    {
        /// Each server index's ladder by rank: a char_uid, or 0 for a guard.
        public readonly Dictionary<int, List<long>> ArenaLadders = new Dictionary<int, List<long>>();
    }

    public sealed partial class GameActions
    {
        /// Guards above the first character: every rank always has four opponents.
        public const int ARENA_GUARDS = 5;
        public const int ARENA_ENEMY_NUM = 4, ARENA_ENEMY_WINDOW = 8, ARENA_CD_SECONDS = 600, ARENA_WIN_FAME = 20;
        /// Past the best rank: gold and money for each rank gained.
        public const int ARENA_RECORD_GOLD = 2, ARENA_RECORD_MONEY = 200;
        const int ARENA_LOG_MAX = 10, ARENA_RANK_VIEW = 10;
        /// The fame price of a good: its gold price times this.
        public const int FAME_PER_GOLD = 10;

        void RegisterArena()
        {
            mHandlers[NetAction.GAME_ARENA] = ArenaEnter;
            mHandlers[NetAction.GAME_ARENA_REFRESH] = (r, ans) => PutArena(ArenaChar(r), ans, true);
            mHandlers[NetAction.GAME_ARENA_ENEMY] = ArenaEnemy;
            mHandlers[NetAction.GAME_ARENA_ZERO] = ArenaZero;
            mHandlers[NetAction.GAME_RANK_VIEW] = RankView;
            mHandlers[NetAction.GAME_FAME_EXCHANGE_ENTER] = (r, ans) => { var c = CharOfRequest(r); PutExchangeShop(c, FameShop(c, false), "fame", c.Fame, ans); };
            mHandlers[NetAction.GAME_FAME_EXCHANGE_BUY] = FameExchangeBuy;
            mHandlers[NetAction.GAME_FAME_EXCHANGE_REFRESH] = FameExchangeRefresh;
            mBattleStarts[BattleType.ARENA] = mBattleStarts[BattleType.ARENA_REVENGE] = ArenaBattleStart;
            mBattleResults[BattleType.ARENA] = mBattleResults[BattleType.ARENA_REVENGE] = ArenaBattleResult;
            SeedChars();
        }

        #region the ladder
        /// The character's server's ladder, the character joining it at the bottom.
        List<long> Ladder(Character c)
        {
            if (!mState.ArenaLadders.TryGetValue(c.ServerIndex, out var ladder))
                mState.ArenaLadders[c.ServerIndex] = ladder = new List<long>(new long[ARENA_GUARDS]);
            if (!ladder.Contains(c.CharUid))
            {
                ladder.Add(c.CharUid);
                c.ArenaBest = ladder.Count;
                c.ArenaSettled = ServerState.Now();
            }
            return ladder;
        }

        int ArenaRank(Character c) => Ladder(c).IndexOf(c.CharUid) + 1;

        Character ArenaChar(Request r)
        {
            var c = CharOfRequest(r);
            NeedLevel(c, "ARENA_LV_LIMIT");
            if (c.ArenaDay != Today()) { c.ArenaDay = Today(); c.ArenaChallenges = 0; }
            ArenaSettle(c);
            return c;
        }

        /// The daily rank reward (arena_reward_data: a row's rank and the ranks below the row before) into the gift box,
        /// once the ARENA_REWARD_REFRESH_TIME o'clock passed since the last.
        void ArenaSettle(Character c)
        {
            int rank = ArenaRank(c);
            var now = DateTimeOffset.FromUnixTimeSeconds(ServerState.Now()).ToLocalTime();
            var at = new DateTimeOffset(now.Date, now.Offset).AddHours(Static("ARENA_REWARD_REFRESH_TIME"));
            if (at > now) at = at.AddDays(-1);
            if (c.ArenaSettled >= at.ToUnixTimeSeconds()) return;
            c.ArenaSettled = ServerState.Now();
            var row = (mRes.DataAll()?["arena_reward_data"] as JsonArray ?? new JsonArray()).FirstOrDefault(o => rank <= Val(o, "rank"));
            if (row == null) return;
            string name = "竞技场第" + rank + "名奖励";
            SendGift(c, name, 0, name + "#" + AwardType.FAME + ";" + Val(row, "fame") + "#" + AwardType.GOLD + ";" + Val(row, "gold") + "#" + AwardType.MONEY + ";" + Val(row, "money"));
        }

        /// Four ranks drawn among the eight just above (the nearest ones near the top), kept until the rank changes.
        List<int> ArenaEnemies(Character c, bool redraw)
        {
            int rank = ArenaRank(c);
            if (c.ArenaEnemies != null && !redraw && c.ArenaEnemiesOf == rank) return c.ArenaEnemies;
            var near = rank > ARENA_ENEMY_NUM
                ? Enumerable.Range(Math.Max(1, rank - ARENA_ENEMY_WINDOW), Math.Min(rank - 1, ARENA_ENEMY_WINDOW))
                : Enumerable.Range(1, ARENA_ENEMY_NUM + 1).Where(n => n != rank);
            c.ArenaEnemies = near.OrderBy(_ => Pick(1000)).Take(ARENA_ENEMY_NUM).OrderBy(n => n).ToList();
            c.ArenaEnemiesOf = rank;
            return c.ArenaEnemies;
        }

        /// What GAME_ARENA answers (ArenaCache.GetArenaDataFromNet).
        void PutArena(Character c, JsonObject ans, bool redraw = false)
        {
            var ladder = Ladder(c);
            ans["rank"] = ArenaRank(c);
            ans["best_pos"] = c.ArenaBest;
            ans["chal_num"] = c.ArenaChallenges;
            ans["pun_cd"] = Math.Max(0, c.ArenaCdTs - ServerState.Now());
            ans["fame"] = c.Fame;
            ans["tot_games"] = c.ArenaGames;
            ans["win_games"] = c.ArenaWins;
            var enemies = new JsonArray();
            foreach (int rank in ArenaEnemies(c, redraw))
            {
                var op = mState.FindChar(ladder[rank - 1]);
                enemies.Add(op == null ? new JsonObject { ["rank"] = rank } : new JsonObject
                {
                    ["rank"] = rank, ["uid"] = op.CharUid, ["nick_name"] = op.NickName, ["level"] = op.Level, ["hero_id"] = op.HeroId,
                });
            }
            ans["enemy_data"] = enemies;
            ans["log"] = new JsonArray(c.ArenaLogs.Select(l => (JsonNode)new JsonObject
            {
                ["name"] = l.Name, ["rank"] = l.Rank, ["time"] = l.Time, ["enemy_uid"] = l.EnemyUid, ["replay_id"] = l.ReplayId,
            }).ToArray());
        }
        #endregion

        #region actions
        void ArenaEnter(Request r, JsonObject ans)
        {
            var c = ArenaChar(r);
            PutArena(c, ans);
            if (DataInt(r, "inven_flag") == 1) PutBag(c, ans);
        }

        /// An opponent's team: by uid, else the character at that rank.
        void ArenaEnemy(Request r, JsonObject ans)
        {
            var c = ArenaChar(r);
            var ladder = Ladder(c);
            int rank = DataInt(r, "rank");
            var op = DataHas(r, "uid") ? mState.FindChar(Json.Long(Json.Get(r.Data, "uid")))
                : rank >= 1 && rank <= ladder.Count ? mState.FindChar(ladder[rank - 1]) : null;
            if (op == null) Fail("对手不存在");
            var team = CharTeam(op);
            ans["fight_value"] = FightValue(team);
            ans["hero_arr"] = new JsonArray(((JsonArray)team["hero_list"]).Select(h => (JsonNode)new JsonObject { ["hero_id"] = Json.Int(h["hero_id"]) }).ToArray());
        }

        void ArenaZero(Request r, JsonObject ans)
        {
            var c = ArenaChar(r);
            if (c.ArenaCdTs <= ServerState.Now()) Fail("暂时无法刷新。");
            int cost = Static("ARENA_COOLDOWN_COST");
            PayGold(c, cost);
            c.ArenaCdTs = 0;
            PutArena(c, ans);
            PutCharData(c, ans);
        }

        /// The ladder's characters from the top (rank_data).
        void RankView(Request r, JsonObject ans)
        {
            var c = ArenaChar(r);
            var ladder = Ladder(c);
            var list = new JsonArray();
            for (int i = 0; i < ladder.Count && list.Count < ARENA_RANK_VIEW; i++)
                if (mState.FindChar(ladder[i]) is Character op)
                    list.Add(new JsonObject { ["rank"] = i + 1, ["char_uid"] = op.CharUid, ["name"] = op.NickName, ["hero_id"] = op.HeroId });
            ans["rank_data"] = list;
        }

        /// ArenaScript.GetChllangeCost: the gold of the n-th paid challenge (arena_challenge_data).
        int ArenaChallengeCost(int paidBefore)
        {
            var rows = mRes.DataAll()?["arena_challenge_data"] as JsonArray ?? new JsonArray();
            foreach (var row in rows)
                if (paidBefore <= Val(row, "max_num")) return Val(row, "cost");
            return rows.Count > 0 ? Val(rows[0], "cost") : 0;
        }
        #endregion

        #region the challenge
        /// A challenge of the rank shown (ARENA) or of the character who took mine (ARENA_REVENGE); it counts and starts the cooldown.
        void ArenaBattleStart(Request r, Character c, Battle b)
        {
            ArenaChar(r);
            if (c.ArenaCdTs > ServerState.Now()) Fail("冷却中，请稍后再挑战。");
            int free = mRes.VipValue(0, "arena_fight", 0);
            int paid = c.VipLevel > 0 ? mRes.VipValue(c.VipLevel, "arena_fight", 0) : 0;
            if (c.ArenaChallenges >= free + paid) Fail("今日挑战次数已用完，提升VIP等级可增加次数。");
            var ladder = Ladder(c);
            long opUid;
            if (b.Type == BattleType.ARENA)
            {
                int rank = DataInt(r, "rank");
                if (!ArenaEnemies(c, false).Contains(rank)) Fail("对手已变化，请刷新");
                opUid = ladder[rank - 1];
            }
            else
            {
                opUid = Json.Long(Json.Get(r.Data, "enemy_uid"));
                if (!c.ArenaLogs.Any(l => l.EnemyUid == opUid && l.Rank > 0) || mState.FindChar(opUid) == null) Fail("对手不存在");
            }
            if (c.ArenaChallenges >= free)
            {
                int cost = ArenaChallengeCost(c.ArenaChallenges - free);
                PayGold(c, cost);
            }
            c.ArenaChallenges++;
            c.ArenaCdTs = ServerState.Now() + ARENA_CD_SECONDS;
            b.Request["arena_op"] = opUid;
            b.Request["arena_rank"] = opUid == 0 ? DataInt(r, "rank") : 0;
            b.Op = CharTeam(mState.FindChar(opUid) ?? c);
        }

        /// A win above takes the opponent's rank (the opponent drops to mine); fame; a new best rank pays gold and money.
        void ArenaBattleResult(Request r, Character c, Battle b, JsonObject result)
        {
            bool win = Json.Int(result["is_win"]) == 1;
            var ladder = Ladder(c);
            long opUid = Json.Long(b.Request["arena_op"]);
            var op = mState.FindChar(opUid);
            int opAt = op != null ? ladder.IndexOf(opUid) : Json.Int(b.Request["arena_rank"]) - 1;
            int myAt = ladder.IndexOf(c.CharUid);
            c.ArenaGames++;
            if (win)
            {
                c.ArenaWins++;
                c.Fame += ARENA_WIN_FAME;
                result["get_fame"] = ARENA_WIN_FAME;
                if (opAt >= 0 && opAt < myAt && ladder[opAt] == opUid)
                {
                    ladder[myAt] = opUid;
                    ladder[opAt] = c.CharUid;
                }
                int rank = ArenaRank(c);
                if (rank < c.ArenaBest)
                {
                    int gold = (c.ArenaBest - rank) * ARENA_RECORD_GOLD, money = (c.ArenaBest - rank) * ARENA_RECORD_MONEY;
                    c.Gold += gold;
                    c.Money += money;
                    c.ArenaBest = rank;
                    result["new_record"] = 1;
                    result["record_gold"] = gold;
                    result["record_money"] = money;
                }
            }
            result["rank"] = ArenaRank(c);
            if (op == null) return;
            op.ArenaLogs.Insert(0, new ArenaLog
            {
                Name = c.NickName, Rank = win ? ArenaRank(op) : 0, Time = (int)ServerState.Now(), EnemyUid = c.CharUid, ReplayId = KeepReplay(b, result),
            });
            if (op.ArenaLogs.Count > ARENA_LOG_MAX) op.ArenaLogs.RemoveAt(ARENA_LOG_MAX);
        }

        /// A team's battle point as SKHeroData.GetBattlePoint weighs it (BATTLE_POINT_RATIO), the heroes' rarity from hero_data.
        public int FightValue(JsonObject team)
        {
            var w = BATTLE_POINT_RATIO.Split(',').Select(int.Parse).ToArray();
            int sum = 0;
            foreach (var h in (JsonArray)team["hero_list"])
            {
                int V(string k) => Json.Int(h[k]);
                sum += Val(Row("hero_data", V("hero_id")), "rare") * w[0] + V("hp") * w[1] + V("sp") * w[2] + (V("att_min") + V("att_max")) * w[3]
                    + V("speed") * w[4] + V("pierce") * w[5] + V("block") * w[6] + V("hit") * w[7] + V("evade") * w[8] + V("brk") * w[9]
                    + V("defence") * w[10] + V("crit") * w[11] + V("tough") * w[12];
            }
            return sum;
        }
        #endregion

        #region the fame exchange market
        /// The items, gems and chests of the tables at their gold price in fame, new ones each day.
        ExchangeShop FameShop(Character c, bool redraw) => Restock(c.FameExchange, redraw, ItemRows().Where(g => Val(g.row, "gold_price") > 0)
            .Select(g => new[] { g.type, g.id, 1, 0, Val(g.row, "gold_price") * FAME_PER_GOLD }));

        void FameExchangeBuy(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var shop = FameShop(c, false);
            c.Fame -= BuyExchangeGoods(c, shop, r, c.Fame, "声望")[4];
            PutExchangeShop(c, shop, "fame", c.Fame, ans);
        }

        void FameExchangeRefresh(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int cost = Static("FAME_EXCHANGE_GOLD");
            PayGold(c, cost);
            PutExchangeShop(c, FameShop(c, true), "fame", c.Fame, ans);
        }
        #endregion

        #region seeded characters
        /// GAME_SERVER_SEED_CHARS characters on each server, named from the name parts, of rising levels, on the ladder.
        void SeedChars()
        {
            if (mSettings.SeedChars <= 0 || mState.FindAccount("seed_0_0") != null) return;
            string[] Part(string file) => Encoding.UTF8.GetString(mRes.ReadFile("MiscData/" + file) ?? Array.Empty<byte>()).Trim().Split(',');
            var sur = Part("char_surname.ab");
            var given = Part("char_name_part1.ab");
            var last = Part("char_name_part2.ab");
            var heroes = mRes.StartHeroes();
            for (int s = 0; s < mSettings.Servers.Count; s++)
                for (int i = 0; i < mSettings.SeedChars; i++)
                {
                    var a = mState.AddAccount("seed_" + s + "_" + i, mState.NewRandomPassword(), 0);
                    string nick = sur[i % sur.Length] + given[i % given.Length] + last[i / given.Length % last.Length];
                    if (mState.NameTaken(s, nick)) nick += i;
                    var c = new Character
                    {
                        Uid = a.Uid, ServerIndex = s, CharUid = ServerState.EncodeCharUid(a.Uid, s, 0), NickName = nick,
                        HeroId = heroes[i % heroes.Count][0], WeaponId = heroes[i % heroes.Count][1], Level = 5 + 2 * i,
                        Gold = mSettings.StartGold, Money = mSettings.StartMoney, Step = 160, CreatedTs = ServerState.Now(),
                    };
                    mState.AddChar(c);
                    Ladder(c);
                }
        }
        #endregion
    }
}
