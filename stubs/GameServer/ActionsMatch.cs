// The world match (J52), one per server: its rounds change every GAME_SERVER_MATCH_ROUND_SECONDS (sign-up, top 8,
// top 4, final, then the sign-up of the next). At the draw the eight best signed-up characters by battle point play
// (the server's other characters fill the places left), 1st v 8th, 4th v 5th, 2nd v 7th, 3rd v 6th; when a round
// ends its battles are fought on the server between the teams as signed (the winner drawn by the battle points) and
// kept as replays; a won battle pays WORLD_MATCH_REWARD_ONE times its round, the places get the FIGHT_n_GIFT gifts;
// bets on a battle of the coming round (MATCH_BET_MONEY_MIN up to WORLD_MATCH_BET_LIMIT money a side) are paid by
// the rate of MatchCache (all bets * 0.9 / the winner's side, at most 99).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// A character's team as signed up: its battle point and heroes.
    public sealed class MatchSign
    {
        public int Fight;
        public JsonObject Team;
    }

    public sealed class WorldMatch
    {
        /// SKMatchManager.Round: 0 none yet, 1-3 the round whose battles come next, 4 finished.
        public int Round;
        public long NextTs;
        /// The eight players in bracket order, and their teams as they play.
        public List<long> Players = new List<long>();
        public Dictionary<long, MatchSign> Teams = new Dictionary<long, MatchSign>();
        public Dictionary<long, MatchSign> Signs = new Dictionary<long, MatchSign>();
        /// Per battle: 1 the left player won, 0 the right, -1 not fought; its replay id.
        public int[] LeftWin = Enumerable.Repeat(-1, BATTLES).ToArray();
        public int[] Replay = new int[BATTLES];
        public int[] BetLeft = new int[BATTLES], BetRight = new int[BATTLES];
        /// Each character's bets: [battle] {left, right}.
        public Dictionary<long, int[][]> Bets = new Dictionary<long, int[][]>();
        public const int BATTLES = 7;
    }

    public sealed partial class ServerState
    {
        public readonly Dictionary<int, WorldMatch> Matches = new Dictionary<int, WorldMatch>();
    }

    public sealed partial class GameActions
    {
        public const int MATCH_PLAYERS = 8, MATCH_BET_MONEY_MIN = 10000;
        const double MATCH_BET_BACK_RATE = 0.9, MATCH_BET_MAX_RATE = 99;
        static readonly int[] sMatchSeeds = { 0, 7, 3, 4, 1, 6, 2, 5 };
        static readonly string[] sMatchPlaces = { "冠军", "亚军", "四强", "八强" };

        void RegisterMatch()
        {
            mHandlers[NetAction.MATCH_GET_INFO] = MatchGetInfo;
            mHandlers[NetAction.MATCH_SIGN_UP] = MatchSignUp;
            mHandlers[NetAction.MATCH_GET_BATTLE_DATA] = (r, ans) => PutMatchSign(CharOfRequest(r), ans);
            mHandlers[NetAction.MATCH_BET] = MatchBet;
            mHandlers[NetAction.MATCH_GET_MYBET] = MatchGetMyBet;
            mHandlers[NetAction.MATCH_GET_MYBATTLE] = MatchGetMyBattle;
        }

        #region the rounds
        /// The character's server's match, its rounds brought up to now (at most one whole match at once).
        public WorldMatch MatchOf(Character c)
        {
            if (!mState.Matches.TryGetValue(c.ServerIndex, out var m)) mState.Matches[c.ServerIndex] = m = new WorldMatch();
            long now = ServerState.Now(), round = Math.Max(1, mSettings.MatchRoundSeconds);
            if (m.NextTs == 0) m.NextTs = now + round;
            for (int step = 0; step < 4 && now >= m.NextTs; step++, m.NextTs += round)
            {
                if (m.Round == 0 || m.Round == 4) MatchDraw(m, c.ServerIndex);
                else MatchFightRound(m);
            }
            if (now >= m.NextTs) m.NextTs = now + round;
            return m;
        }

        MatchSign SignOf(Character c)
        {
            var team = CharTeam(c);
            return new MatchSign { Fight = FightValue(team), Team = team };
        }

        /// The signed-up characters by battle point, then the others: the best eight, seeded into the bracket.
        void MatchDraw(WorldMatch m, int server)
        {
            var chars = mState.CharsByUid.Values.Where(o => o.ServerIndex == server).ToList();
            if (chars.Count < MATCH_PLAYERS || !chars.Any(o => m.Signs.ContainsKey(o.CharUid))) return;
            var best = chars.Select(o => (o, sign: m.Signs.TryGetValue(o.CharUid, out var s) ? s : SignOf(o)))
                .OrderByDescending(p => m.Signs.ContainsKey(p.o.CharUid)).ThenByDescending(p => p.sign.Fight).Take(MATCH_PLAYERS).ToList();
            m.Players = sMatchSeeds.Select(i => best[i].o.CharUid).ToList();
            m.Teams = best.ToDictionary(p => p.o.CharUid, p => p.sign);
            m.LeftWin = Enumerable.Repeat(-1, WorldMatch.BATTLES).ToArray();
            m.Replay = new int[WorldMatch.BATTLES];
            m.BetLeft = new int[WorldMatch.BATTLES];
            m.BetRight = new int[WorldMatch.BATTLES];
            m.Bets.Clear();
            m.Round = 1;
        }

        static int RoundStart(int round) => round == 1 ? 0 : round == 2 ? 4 : 6;
        static int RoundEnd(int round) => round == 1 ? 4 : round == 2 ? 6 : 7;
        static int RoundOf(int battle) => battle < 4 ? 1 : battle < 6 ? 2 : 3;

        /// The two players of a battle (MatchCache.GetBattlePlayers); 0 while the battles before it are not fought.
        public static (long left, long right) MatchPair(WorldMatch m, int battle)
        {
            int round = RoundOf(battle), at = battle - RoundStart(round);
            if (round == 1) return (m.Players[at * 2], m.Players[at * 2 + 1]);
            int pre = RoundStart(round - 1) + at * 2;
            return (MatchWinner(m, pre), MatchWinner(m, pre + 1));
        }

        public static long MatchWinner(WorldMatch m, int battle)
        {
            if (m.LeftWin[battle] < 0) return 0;
            var (left, right) = MatchPair(m, battle);
            return m.LeftWin[battle] == 1 ? left : right;
        }

        /// MatchCache's rate of a side: all bets * 0.9 / the side's, at most 99.
        static double BetRate(int side, int total) => side <= 0 ? MATCH_BET_MAX_RATE : Math.Min(MATCH_BET_MAX_RATE, total * MATCH_BET_BACK_RATE / side);

        /// Fights the battles of the round, pays the winners, the places and the bets; the next round.
        void MatchFightRound(WorldMatch m)
        {
            int round = m.Round;
            for (int battle = RoundStart(round); battle < RoundEnd(round); battle++)
            {
                var (left, right) = MatchPair(m, battle);
                MatchSign l = m.Teams[left], r = m.Teams[right];
                bool leftWin = l.Fight + r.Fight <= 0 ? Random.Shared.Next(2) == 0 : Random.Shared.Next(l.Fight + r.Fight) < l.Fight;
                m.LeftWin[battle] = leftWin ? 1 : 0;
                var b = new Battle { Type = BattleType.REPLAY, Seed = Random.Shared.Next(1, int.MaxValue), Self = l.Team, Op = r.Team };
                m.Replay[battle] = KeepReplay(b, new JsonObject { ["is_win"] = leftWin ? 1 : 0 });
                var winner = mState.FindChar(leftWin ? left : right);
                var loser = mState.FindChar(leftWin ? right : left);
                if (winner != null) winner.Money += round * Static("WORLD_MATCH_REWARD_ONE");
                MatchPlace(loser, round == 3 ? 1 : round == 2 ? 2 : 3);
                if (round == 3) MatchPlace(winner, 0);
                int total = m.BetLeft[battle] + m.BetRight[battle];
                double rate = BetRate(leftWin ? m.BetLeft[battle] : m.BetRight[battle], total);
                foreach (var kv in m.Bets)
                    if (mState.FindChar(kv.Key) is Character bettor)
                        bettor.Money += (int)Math.Floor(kv.Value[battle][leftWin ? 0 : 1] * rate);
            }
            m.Round++;
        }

        /// The gift of a place (0 champion ... 3 top 8) into the gift box.
        void MatchPlace(Character c, int place)
        {
            if (c == null) return;
            var gift = mRes.DataAll()?["custom_gift_data"]?["FIGHT_" + (place + 1) + "_GIFT"];
            string name = "群雄争霸" + sMatchPlaces[place];
            SendGift(c, name, Json.Int(gift?["icon_id"]), name + "#" + Json.Str(gift?["award"], ""));
        }
        #endregion

        #region actions
        static JsonObject SignJson(MatchSign s) => new JsonObject
        {
            ["fight"] = s.Fight, ["hero_list"] = new JsonArray(((JsonArray)s.Team["hero_list"]).Select(h => (JsonNode)Json.Int(h["hero_id"])).ToArray()),
        };

        void MatchGetInfo(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var m = MatchOf(c);
            if (m.Signs.TryGetValue(c.CharUid, out var sign)) ans["self_info"] = SignJson(sign);
            if (m.Round > 0)
            {
                var battles = new JsonArray();
                for (int i = 0; i < WorldMatch.BATTLES; i++)
                    if (m.LeftWin[i] >= 0) battles.Add(new JsonObject { ["battle_id"] = i, ["left_win"] = m.LeftWin[i], ["replay_id"] = m.Replay[i] });
                ans["match_info"] = new JsonObject
                {
                    ["round"] = m.Round,
                    ["player_list"] = new JsonArray(m.Players.Select(uid => (JsonNode)new JsonObject
                    {
                        ["char_uid"] = uid, ["char_name"] = mState.FindChar(uid)?.NickName ?? "", ["hero_id"] = mState.FindChar(uid)?.HeroId ?? 0, ["fight"] = m.Teams[uid].Fight,
                    }).ToArray()),
                    ["battle_list"] = battles,
                };
                PutMatchBet(m, ans);
            }
            var next = DateTimeOffset.FromUnixTimeSeconds(m.NextTs).ToLocalTime();
            ans["match_explain"] = (m.Round == 0 || m.Round == 4 ? "报名中，下一届比赛于" : "下一轮比赛于") + next.ToString("HH:mm") + "开始；"
                + "报名后按战斗力选出八强，每轮开赛前可下注。";
        }

        void PutMatchBet(WorldMatch m, JsonObject ans)
        {
            ans["match_bet"] = new JsonArray(Enumerable.Range(0, WorldMatch.BATTLES).Select(i => (JsonNode)new JsonObject
            {
                ["battle_id"] = i, ["left_win"] = m.BetLeft[i], ["right_win"] = m.BetRight[i],
            }).ToArray());
        }

        /// now_info: the team as it is; sign_info: as signed up.
        void PutMatchSign(Character c, JsonObject ans)
        {
            var m = MatchOf(c);
            ans["now_info"] = SignJson(SignOf(c));
            if (m.Signs.TryGetValue(c.CharUid, out var sign)) ans["sign_info"] = SignJson(sign);
        }

        /// Signs up, or updates the team signed (also for the battles still to come when playing).
        void MatchSignUp(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var m = MatchOf(c);
            m.Signs[c.CharUid] = SignOf(c);
            if (m.Round > 0 && m.Round < 4 && m.Teams.ContainsKey(c.CharUid)) m.Teams[c.CharUid] = m.Signs[c.CharUid];
            PutMatchSign(c, ans);
        }

        void MatchBet(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var m = MatchOf(c);
            int battle = DataInt(r, "battle_id", -1), money = DataInt(r, "money"), side = DataInt(r, "left_win") == 1 ? 0 : 1;
            if (m.Round < 1 || m.Round > 3 || battle < RoundStart(m.Round) || battle >= RoundEnd(m.Round)) Fail("该场比赛不能下注");
            if (money < MATCH_BET_MONEY_MIN) Fail("最少下注" + MATCH_BET_MONEY_MIN);
            if (!m.Bets.TryGetValue(c.CharUid, out var bets)) m.Bets[c.CharUid] = bets = Enumerable.Range(0, WorldMatch.BATTLES).Select(_ => new int[2]).ToArray();
            int limit = Static("WORLD_MATCH_BET_LIMIT");
            if (bets[battle][side] + money > limit) Fail("最多下注" + limit);
            if (c.Money < money) Fail("银两不足");
            c.Money -= money;
            bets[battle][side] += money;
            if (side == 0) m.BetLeft[battle] += money; else m.BetRight[battle] += money;
            ans["bet_data"] = new JsonObject { ["left_win"] = bets[battle][0], ["right_win"] = bets[battle][1] };
            PutMatchBet(m, ans);
            PutCharData(c, ans);
        }

        /// bet_data of one battle, or bet_list of all battles bet on.
        void MatchGetMyBet(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var m = MatchOf(c);
            if (!m.Bets.TryGetValue(c.CharUid, out var bets)) return;
            if (DataHas(r, "battle_id"))
            {
                int battle = DataInt(r, "battle_id", -1);
                if (battle >= 0 && battle < WorldMatch.BATTLES && bets[battle].Sum() > 0)
                    ans["bet_data"] = new JsonObject { ["left_win"] = bets[battle][0], ["right_win"] = bets[battle][1] };
                return;
            }
            ans["bet_list"] = new JsonArray(Enumerable.Range(0, WorldMatch.BATTLES).Where(i => bets[i].Sum() > 0).Select(i => (JsonNode)new JsonObject
            {
                ["battle_id"] = i, ["left_win"] = bets[i][0], ["right_win"] = bets[i][1],
            }).ToArray());
        }

        /// The fought battles of the match that the character played, in order.
        void MatchGetMyBattle(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var m = MatchOf(c);
            var list = new JsonArray();
            for (int i = 0; i < WorldMatch.BATTLES && m.Round > 0; i++)
            {
                if (m.LeftWin[i] < 0) continue;
                var (left, right) = MatchPair(m, i);
                if (left != c.CharUid && right != c.CharUid) continue;
                list.Add(new JsonObject
                {
                    ["id"] = m.Replay[i], ["left_name"] = mState.FindChar(left)?.NickName ?? "", ["right_name"] = mState.FindChar(right)?.NickName ?? "",
                    ["left_uid"] = left, ["right_uid"] = right, ["left_win"] = m.LeftWin[i],
                });
            }
            if (list.Count > 0) ans["replay_list"] = list;
        }
        #endregion
    }
}
