// The training room (J54; nothing in the client opens it, TrainingScript works when its entry is called): personal
// training, or a spot of a shared room (the first two spots of a room are special); training lasts
// TRAINING_TRAINING_TIME hours and gives, when finished, exp by the minutes trained as TrainingScript.GetGainExp
// counts them; another character's spot may be robbed in a battle (a few times a day) for a tenth of its exp so far.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// KGameDefine.TrainingType: -1 none, 1 personal, 2 room, 3 special room.
        public int TrainingType = -1;
        public long TrainingStart, TrainingExpire;
        /// The room spot held (room * TRAINING_ROOM_SEATNUM + seat), -1 for none.
        public int TrainingSpot = -1;
        public int TrainingRobs;
        public long TrainingDay = -1;
    }

    public sealed partial class ServerState
    {
        /// Each server index's training spots: the char_uid training there, 0 for none.
        public readonly Dictionary<int, long[]> TrainingSpots = new Dictionary<int, long[]>();
    }

    public sealed partial class GameActions
    {
        public const int TRAINING_NONE = -1, TRAINING_PERSONAL = 1, TRAINING_ROOM = 2, TRAINING_SPECIAL_ROOM = 3;
        public const int TRAINING_ROB_NUM = 5, TRAINING_SPECIAL_SEATS = 2;

        void RegisterTraining()
        {
            mHandlers[NetAction.GAME_TRAINING_GET_CHAR] = TrainingGetChar;
            mHandlers[NetAction.GAME_TRAINING_GET_ROOM] = TrainingGetRoom;
            mHandlers[NetAction.GAME_TRAINING_OCCUPY] = TrainingOccupy;
            mHandlers[NetAction.GAME_TRAINING_FINISH] = TrainingFinish;
            mBattleStarts[BattleType.TRAINING] = TrainingBattleStart;
            mBattleResults[BattleType.TRAINING] = (r, c, b, result) =>
            {
                if (Json.Int(result["is_win"]) == 1) AddExp(c, result, TrainingExp(mState.FindChar(Json.Long(b.Request["op_uid"]))) / 10);
            };
        }

        int Seats() => Static("TRAINING_ROOM_SEATNUM", 4);

        long[] Spots(Character c)
        {
            if (!mState.TrainingSpots.TryGetValue(c.ServerIndex, out var spots))
                mState.TrainingSpots[c.ServerIndex] = spots = new long[Static("TRAINING_100_ROOMNUM", 10) * Seats()];
            return spots;
        }

        Character TrainingChar(Request r)
        {
            var c = CharOfRequest(r);
            NeedLevel(c, "TRAINING_LV_LIMIT");
            if (c.TrainingDay != Today()) { c.TrainingDay = Today(); c.TrainingRobs = TRAINING_ROB_NUM; }
            return c;
        }

        bool Training(Character c) => c != null && c.TrainingType != TRAINING_NONE && c.TrainingExpire > ServerState.Now();

        /// TrainingScript.GetGainExp: minutes trained (up to the training time) * level * the room's rate / 5.
        int TrainingExp(Character c)
        {
            if (c == null || c.TrainingType == TRAINING_NONE) return 0;
            long minutes = (Math.Min(ServerState.Now(), c.TrainingExpire) - c.TrainingStart) / 60;
            string rate = c.TrainingType == TRAINING_PERSONAL ? "TRAINING_NORMAL_INCRE"
                : c.TrainingType == TRAINING_ROOM ? "TRAINING_SPECIALEXP_NORMALINCRE" : "TRAINING_SPECIALEXP_INCRE";
            return (int)(Math.Max(0, minutes) * (c.Level + 1) * Static(rate, 1) / 5);
        }

        void PutTraining(Character c, JsonObject ans)
        {
            ans["training_type"] = c.TrainingType;
            ans["start_time"] = c.TrainingStart;
            ans["expire_time"] = c.TrainingExpire;
            ans["rob_num"] = c.TrainingRobs;
        }

        /// room_info: the spots of one room (SpotInfo), or of all rooms; spot_id counts from 1.
        void PutRoom(Character c, JsonObject ans, int room)
        {
            var spots = Spots(c);
            var list = new JsonArray();
            for (int i = room < 0 ? 0 : room * Seats(); i < (room < 0 ? spots.Length : (room + 1) * Seats()); i++)
            {
                var o = mState.FindChar(spots[i]);
                var spot = new JsonObject { ["spot_id"] = i + 1, ["expire_time"] = Training(o) ? o.TrainingExpire : 0 };
                if (Training(o))
                {
                    spot["char_uid"] = o.CharUid;
                    spot["player_name"] = o.NickName;
                    spot["player_level"] = o.Level;
                    spot["protect_time"] = 0;
                    spot["hero_id"] = o.HeroId;
                    spot["battle_expire"] = 0;
                }
                list.Add(spot);
            }
            ans["room_info"] = list;
        }

        void TrainingGetChar(Request r, JsonObject ans)
        {
            var c = TrainingChar(r);
            PutTraining(c, ans);
            if (DataInt(r, "inven") == 1) PutBag(c, ans);
        }

        void TrainingGetRoom(Request r, JsonObject ans)
        {
            var c = TrainingChar(r);
            int room = DataInt(r, "room_id", -1);
            if (room >= Spots(c).Length / Seats()) Fail("房间不存在");
            PutRoom(c, ans, room);
            if (room >= 0) PutTraining(c, ans);
        }

        /// Personal training, or the seat spot_id of room room_id.
        void TrainingOccupy(Request r, JsonObject ans)
        {
            var c = TrainingChar(r);
            if (Training(c)) Fail("正在闭关中");
            if (c.TrainingType != TRAINING_NONE) Fail("请先领取闭关经验");
            int room = DataInt(r, "room_id", -1), seat = DataInt(r, "spot_id", -1), type = TRAINING_PERSONAL;
            if (DataHas(r, "room_id"))
            {
                var spots = Spots(c);
                if (room < 0 || seat < 0 || seat >= Seats() || room * Seats() + seat >= spots.Length) Fail("位置不存在");
                if (Training(mState.FindChar(spots[room * Seats() + seat]))) Fail("该位置已有人闭关");
                c.TrainingSpot = room * Seats() + seat;
                spots[c.TrainingSpot] = c.CharUid;
                type = seat < TRAINING_SPECIAL_SEATS ? TRAINING_SPECIAL_ROOM : TRAINING_ROOM;
            }
            c.TrainingType = type;
            c.TrainingStart = ServerState.Now();
            c.TrainingExpire = c.TrainingStart + Static("TRAINING_TRAINING_TIME", 8) * 3600L;
            CountDailyQuest(c, 4);
            if (room >= 0) PutRoom(c, ans, room);
            PutTraining(c, ans);
        }

        /// Ends the training (or takes a finished one): the exp trained.
        void TrainingFinish(Request r, JsonObject ans)
        {
            var c = TrainingChar(r);
            if (c.TrainingType == TRAINING_NONE) Fail("没有在闭关");
            int exp = TrainingExp(c);
            if (c.TrainingSpot >= 0 && Spots(c)[c.TrainingSpot] == c.CharUid) Spots(c)[c.TrainingSpot] = 0;
            c.TrainingType = TRAINING_NONE;
            c.TrainingSpot = -1;
            c.TrainingStart = c.TrainingExpire = 0;
            ans["gain_exp"] = exp;
            ans["skill_update"] = GainExp(c, exp) ?? NoLevelUp(c);
            PutTraining(c, ans);
            PutCharData(c, ans);
        }

        /// Robbing the character who trains at spot_id (room * seats + seat).
        void TrainingBattleStart(Request r, Character c, Battle b)
        {
            TrainingChar(r);
            var spots = Spots(c);
            int spot = DataInt(r, "spot_id", -1);
            var op = spot >= 0 && spot < spots.Length ? mState.FindChar(spots[spot]) : null;
            if (!Training(op) || op == c) Fail("该位置无人闭关");
            if (c.TrainingRobs <= 0) Fail("今日掠夺次数已用完。");
            c.TrainingRobs--;
            b.Request["op_uid"] = op.CharUid;
            b.Op = CharTeam(op);
        }
    }
}
