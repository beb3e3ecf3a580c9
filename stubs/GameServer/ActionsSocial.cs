// The server's social actions: friends (FriendState as each side sees it), mailbox, messages to friends and to the GM (J78-J82).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// KMailBoxPanel.MailBoxRecord: type 0 system / 1 friend, kind 0 normal / 1 battle replay / 2 GM.
    public sealed class Mail
    {
        public long MailId;
        public int Type;
        public int Kind;
        public int DateTs;
        public string Message;
        public long SendCharUid;
        public string SenderName;
        public string PlusData = "";
        public bool Read;
    }

    public sealed partial class Character
    {
        /// The other character's uid -> FriendState (CommDelegate.cs) as this character sees it.
        public readonly Dictionary<long, int> Relations = new Dictionary<long, int>();
        /// null until first read: then it starts with the GM's greeting.
        public List<Mail> Mails;
    }

    public sealed partial class ServerState
    {
        /// Battles kept for replays (GAME_BATTLE_START REPLAY, rp_id = index + 1): the teams, seed and result as fought.
        public readonly List<Battle> Replays = new List<Battle>();
        /// Mail to the GM (SEND_EMAIL_TO_GM), for the operators.
        public readonly List<Mail> GmInbox = new List<Mail>();
        long mNextMailId = 1;
        public long NewMailId() { lock (Lock) return mNextMailId++; }
    }

    public sealed partial class GameActions
    {
        /// The GM's char_uid in mail and chat (KSendEmailToGM_Panel's gm_id).
        public const int GM_ID = 1;
        public const string GM_NAME = "GM";
        /// FriendState.
        public const int SELF_REQUEST = 0, OPPOSITE_REQUEST = 1, IN_SELF_BLACK_LIST = 2, IS_FRIEND = 3, IN_OPPOSITE_BLACK_LIST = 4, NOT_RELATION = 5;
        /// KFriendPanel.FriendNetRequestType.
        const int SEND_REQUEST = 0, ACCEPT = 1, CANCEL = 2, REFUSE = 3, TO_BLACK_LIST = 4, OUT_BLACK_LIST = 5, DELETE = 6, ACCEPT_ALL = 7, REFUSE_ALL = 8;
        const int RECOMMEND_NUM = 6;
        /// The client's own words for it (S_NOT_FOUND_TARGET).
        const string NOT_FOUND = "找不到该玩家。";
        public const int MAIL_SYSTEM = 0, MAIL_FRIEND = 1, KIND_NORMAL = 0, KIND_REPLAY = 1, KIND_GM = 2;

        void RegisterSocial()
        {
            mHandlers[NetAction.GET_MY_FRIEND_DATA] = GetMyFriendData;
            mHandlers[NetAction.GET_NET_FRIEND_DATA] = GetNetFriendData;
            mHandlers[NetAction.FRIEND_NET_REQUEST] = FriendNetRequest;
            mHandlers[NetAction.GET_MAILBOX_DATA] = GetMailboxData;
            mHandlers[NetAction.DELETE_MAIL_RECORD] = DeleteMailRecord;
            mHandlers[NetAction.DELETE_ALL_MAIL_BY_TYPE] = DeleteAllMailByType;
            mHandlers[NetAction.SEND_FRIEND_MESSAGE] = SendFriendMessage;
            mHandlers[NetAction.SEND_EMAIL_TO_GM] = SendEmailToGm;
            mHandlers[NetAction.GAME_EQUIP_VIEW_OPEN] = EquipViewOpen;
            mHandlers[NetAction.GET_NET_FRIEND_CHAR_INFO] = GetNetFriendCharInfo;
            mBattleResults[BattleType.FRIEND] = FriendBattleResult;
            mBattleStarts[BattleType.REPLAY] = ReplayStart;
            if (!string.IsNullOrEmpty(mSettings.GmGreeting) && mState.GlobalChat.Count == 0)
                mState.GlobalChat.Add(new ChatMessage { CharUid = GM_ID, NickName = GM_NAME, Msg = mSettings.GmGreeting, DateTs = (int)ServerState.Now(), Flag = 2 });
        }

        static int RelationOf(Character c, long other) => c.Relations.TryGetValue(other, out int s) ? s : NOT_RELATION;

        static void SetRelation(Character a, Character b, int aSees, int bSees)
        {
            if (aSees == NOT_RELATION) a.Relations.Remove(b.CharUid); else a.Relations[b.CharUid] = aSees;
            if (bSees == NOT_RELATION) b.Relations.Remove(a.CharUid); else b.Relations[a.CharUid] = bSees;
        }

        static int FriendRequestNum(Character c) => c.Relations.Values.Count(s => s == OPPOSITE_REQUEST);

        List<Mail> MailsOf(Character c)
        {
            if (c.Mails != null) return c.Mails;
            c.Mails = new List<Mail>();
            if (!string.IsNullOrEmpty(mSettings.GmGreeting)) AddMail(c, MAIL_SYSTEM, KIND_GM, mSettings.GmGreeting, GM_ID, GM_NAME, "");
            return c.Mails;
        }

        /// Puts a mail into the character's mailbox (also for other areas: a battle replay is KIND_REPLAY with the replay id).
        public void AddMail(Character c, int type, int kind, string message, long sender, string senderName, string plusData)
        {
            MailsOf(c).Add(new Mail
            {
                MailId = mState.NewMailId(), Type = type, Kind = kind, DateTs = (int)ServerState.Now(), Message = message,
                SendCharUid = sender, SenderName = senderName, PlusData = plusData ?? "",
            });
        }

        int UnreadMailNum(Character c) => MailsOf(c).Count(m => !m.Read);

        static JsonObject FriendRow(Character other, int state) => new JsonObject
        {
            ["char_uid"] = other.CharUid, ["nick_name"] = other.NickName, ["hero_id"] = other.HeroId, ["state"] = state, ["level"] = other.Level,
        };

        #region friends (J78)
        void GetMyFriendData(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var arr = new JsonArray();
            foreach (var kv in c.Relations)
            {
                var other = mState.FindChar(kv.Key);
                if (other != null) arr.Add(FriendRow(other, kv.Value));
            }
            ans["friend_data"] = arr;
            ans["_frd_request_num"] = FriendRequestNum(c);
        }

        /// A search by ID (char_uid) or by name on the character's server; else a few characters it has no relation with.
        void GetNetFriendData(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var arr = new JsonArray();
            if (DataInt(r, "search") == 1)
            {
                string key = DataStr(r, "search_char_uid").Trim();
                var found = mState.CharsByUid.Values.FirstOrDefault(o => o.ServerIndex == c.ServerIndex
                    && (o.CharUid.ToString() == key || string.Equals(o.NickName, key, StringComparison.OrdinalIgnoreCase)));
                if (found == null) Fail(NOT_FOUND);
                if (found == c) Fail("不能搜索自己。");
                int state = RelationOf(c, found.CharUid);
                if (state == IS_FRIEND) Fail(found.NickName + "已是你的好友");
                if (state != NOT_RELATION) Fail("你与" + found.NickName + "已有好友申请或在黑名单中");
                arr.Add(FriendRow(found, state));
            }
            else
            {
                var rnd = new Random();
                foreach (var o in mState.CharsByUid.Values.Where(o => o != c && o.ServerIndex == c.ServerIndex && !c.Relations.ContainsKey(o.CharUid))
                             .OrderBy(o => rnd.Next()).Take(RECOMMEND_NUM))
                    arr.Add(FriendRow(o, NOT_RELATION));
            }
            ans["friend_data"] = arr;
            ans["_frd_request_num"] = FriendRequestNum(c);
        }

        void FriendNetRequest(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int type = DataInt(r, "type", -1);
            long oppo = Json.Long(Json.Get(r.Data, "opposite_char_uid"));
            if (type == ACCEPT_ALL || type == REFUSE_ALL)
            {
                foreach (var uid in c.Relations.Where(kv => kv.Value == OPPOSITE_REQUEST).Select(kv => kv.Key).ToList())
                {
                    var o = mState.FindChar(uid);
                    if (o == null) c.Relations.Remove(uid);
                    else if (type == ACCEPT_ALL) SetRelation(c, o, IS_FRIEND, IS_FRIEND);
                    else SetRelation(c, o, NOT_RELATION, NOT_RELATION);
                }
            }
            else
            {
                var other = mState.FindChar(oppo);
                if (other == null || other == c) Fail(NOT_FOUND);
                int state = RelationOf(c, oppo);
                switch (type)
                {
                    case SEND_REQUEST:
                        if (state == IS_FRIEND) Fail(other.NickName + "已是你的好友");
                        if (state == IN_OPPOSITE_BLACK_LIST) Fail("对方已将你加入黑名单");
                        if (state == IN_SELF_BLACK_LIST) Fail("请先将对方移出黑名单");
                        if (state == SELF_REQUEST) Fail("已向对方发出过好友申请");
                        if (state == OPPOSITE_REQUEST) Fail("对方已向你发出好友申请,请在好友申请中接受");
                        SetRelation(c, other, SELF_REQUEST, OPPOSITE_REQUEST);
                        break;
                    case ACCEPT:
                    case REFUSE:
                        if (state != OPPOSITE_REQUEST) Fail("好友申请已不存在");
                        if (type == ACCEPT) SetRelation(c, other, IS_FRIEND, IS_FRIEND); else SetRelation(c, other, NOT_RELATION, NOT_RELATION);
                        break;
                    case CANCEL:
                        if (state != SELF_REQUEST) Fail("好友申请已不存在");
                        SetRelation(c, other, NOT_RELATION, NOT_RELATION);
                        break;
                    case TO_BLACK_LIST:
                        if (state == IN_SELF_BLACK_LIST) Fail("对方已在黑名单中");
                        SetRelation(c, other, IN_SELF_BLACK_LIST, IN_OPPOSITE_BLACK_LIST);
                        break;
                    case OUT_BLACK_LIST:
                        if (state != IN_SELF_BLACK_LIST) Fail("对方不在黑名单中");
                        SetRelation(c, other, NOT_RELATION, NOT_RELATION);
                        break;
                    case DELETE:
                        if (state != IS_FRIEND) Fail("对方不是你的好友");
                        SetRelation(c, other, NOT_RELATION, NOT_RELATION);
                        break;
                    default:
                        Fail("请求类型错误");
                        break;
                }
            }
            ans["type"] = type;
            ans["opposite_char_uid"] = oppo;
            ans["_frd_request_num"] = FriendRequestNum(c);
        }
        #endregion

        #region another player's heroes and equipment (J83, J84)
        void EquipViewOpen(Request r, JsonObject ans)
        {
            CharOfRequest(r);
            var t = mState.FindChar(Json.Long(Json.Get(r.Data, "target_cuid")));
            if (t == null) Fail(NOT_FOUND);
            ans["id"] = t.CharUid.ToString();
            ans["char_name"] = t.NickName;
            // shown as it is: the level as players see it (the HUD adds 1 to the kept level)
            ans["level"] = t.Level + 1;
            var merc = new JsonArray();
            foreach (int m in Team(t)) merc.Add(m);
            ans["mercen_arr"] = merc;
            var equips = new JsonArray();
            foreach (var i in Bag(t).Where(i => i.Slot <= WornSlot(0, 0)).OrderByDescending(i => i.Slot)) equips.Add(i.ToJson());
            ans["equips"] = equips;
            PutHeroes(t, ans, "battle_list");
        }

        void GetNetFriendCharInfo(Request r, JsonObject ans)
        {
            CharOfRequest(r);
            var t = mState.FindChar(Json.Long(Json.Get(r.Data, "f_char_uid")));
            if (t == null) Fail(NOT_FOUND);
            var lead = Worn(t, t.LeadAt, PART_HERO);
            ans["hero_data"] = lead != null ? HeroStats(t, t.LeadAt, lead) : CharTeam(t)["hero_list"][0].DeepClone();
            ans["encoded_char_uid"] = t.CharUid.ToString();
        }
        #endregion

        #region a friend's fight kept for replays (J78, J79)
        /// A win gives exp for the heroes beaten, as other fights do; the fight is kept as a replay and the friend
        /// gets a mail to watch it.
        void FriendBattleResult(Request r, Character c, Battle b, JsonObject result)
        {
            bool win = Json.Int(result["is_win"]) == 1;
            if (win) AddExp(c, result, BeatenExp(b.Op));
            var op = mState.FindChar(Json.Long(Json.Get(b.Request, "op_uid")));
            int id = KeepReplay(b, result);
            if (op != null)
                AddMail(op, MAIL_SYSTEM, KIND_REPLAY, c.NickName + (win ? "与你切磋，你输了。" : "与你切磋，你赢了。"), c.CharUid, c.NickName, id.ToString());
        }

        /// Keeps a fought battle for replays; its rp_id.
        public int KeepReplay(Battle b, JsonObject result)
        {
            mState.Replays.Add(new Battle { Type = BattleType.REPLAY, Seed = b.Seed, BgId = b.BgId, Self = b.Self, Op = b.Op, Result = (JsonObject)result.DeepClone() });
            return mState.Replays.Count;
        }

        void ReplayStart(Request r, Character c, Battle b)
        {
            // BattleReplayType.PURGATORY: the character's lost auto battle of the tower
            int id = DataInt(r, "type") == 1 ? c.PurgatoryFailedReplay : DataInt(r, "rp_id");
            if (id < 1 || id > mState.Replays.Count) Fail("战报不存在");
            var rec = mState.Replays[id - 1];
            b.Seed = rec.Seed;
            b.BgId = rec.BgId;
            b.Self = rec.Self;
            b.Op = rec.Op;
            b.Result = rec.Result;
        }
        #endregion

        #region mail (J79-J81)
        void GetMailboxData(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var arr = new JsonArray();
            foreach (var m in MailsOf(c))
            {
                m.Read = true;
                arr.Add(new JsonObject
                {
                    ["mail_id"] = m.MailId, ["type"] = m.Type, ["kind"] = m.Kind, ["date_ts"] = m.DateTs, ["message"] = m.Message,
                    ["send_char_uid"] = m.SendCharUid, ["sender_name"] = m.SenderName, ["plus_data"] = m.PlusData,
                });
            }
            ans["msg_data"] = arr;
        }

        void DeleteMailRecord(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            long id = Json.Long(Json.Get(r.Data, "mail_id"));
            if (MailsOf(c).RemoveAll(m => m.MailId == id) == 0) Fail("邮件不存在");
            ans["mail_id"] = id;
        }

        void DeleteAllMailByType(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int type = DataInt(r, "type", -1);
            if (MailsOf(c).RemoveAll(m => m.Type == type) == 0) Fail("没有可删除的邮件");
            ans["type"] = type;
        }

        void SendFriendMessage(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            string msg = DataStr(r, "message").Trim();
            if (msg.Length == 0) Fail("内容不能为空");
            var other = mState.FindChar(Json.Long(Json.Get(r.Data, "f_char_uid")));
            if (other == null) Fail(NOT_FOUND);
            int state = RelationOf(c, other.CharUid);
            if (state == IN_OPPOSITE_BLACK_LIST) Fail("对方已将你加入黑名单");
            if (state != IS_FRIEND) Fail("对方不是你的好友");
            AddMail(other, MAIL_FRIEND, KIND_NORMAL, msg, c.CharUid, c.NickName, "");
        }

        void SendEmailToGm(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            string msg = DataStr(r, "msg").Trim();
            if (msg.Length == 0) Fail("内容不能为空");
            if (DataInt(r, "gm_id") != GM_ID) Fail("GM不存在");
            mState.GmInbox.Add(new Mail
            {
                MailId = mState.NewMailId(), Type = MAIL_FRIEND, Kind = KIND_GM, DateTs = (int)ServerState.Now(), Message = msg,
                SendCharUid = c.CharUid, SenderName = c.NickName,
            });
            Console.WriteLine("GameServer: mail to the GM from " + c.NickName + ": " + msg);
        }
        #endregion
    }
}
