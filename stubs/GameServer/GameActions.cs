// The game server's actions posted to newjsp.jsp: field `d` = {"_nid":..,"_char_uid":..,...,"data":{...}}.
// The answer is one flat JSON object: err_code (NetErrResult, 0 = none), err_message, _server_ts and the fields
// the client's callback reads.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    /// NetErrResult (CommDelegate.cs).
    public static class ErrCode
    {
        public const int NONE = 0;
        public const int FAILED = 1;
        public const int TO_UPDATE_PROGRAM = 2;
        public const int TO_UPDATE_RES = 3;
        public const int RE_LOGIN = 4;
        public const int BACK_TO_SIGNIN = 5;
        public const int SERVER_IS_STOP = 6;
        public const int CANNOT_CONNECT_TO_HOST = 7;
        public const int FORBIDE = 8;
        public const int NO_AP = 9;
    }

    public sealed class ActionFailed : Exception
    {
        public readonly int Code;
        public ActionFailed(int code, string message) : base(message) { Code = code; }
    }

    public sealed partial class GameActions
    {
        /// KNewbieTeach.New_TakeFirstGift: the step at which the main scene offers the first gift.
        public const int STEP_TAKE_FIRST_GIFT = 18;
        public const int FIRST_GIFT_ID = -1000;
        const int MAX_CHARS_PER_SERVER = 9;
        const int ACTIVITY_HINT_NUM = 16;
        /// The weights of a hero's battle point (SKHeroData.GetBattlePoint): rare, hp, sp, att, speed, pierce, block, hit, evade, brk, defence, crit, tough.
        const string BATTLE_POINT_RATIO = "100,1,1,2,1,2,2,2,2,2,2,2,2";

        static readonly JsonSerializerOptions sJsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly Regex sAccRule = new Regex("^[0-9a-zA-Z_]{3,12}$");

        readonly ServerState mState;
        readonly ServerSettings mSettings;
        readonly ResourceStore mRes;
        readonly Dictionary<NetAction, Action<Request, JsonObject>> mHandlers = new Dictionary<NetAction, Action<Request, JsonObject>>();

        sealed class Request
        {
            public int Nid;
            public NetAction Action;
            public JsonObject Head;
            public JsonObject Data;
            public long CharUid;
        }

        public GameActions(ServerState state, ServerSettings settings, ResourceStore res)
        {
            mState = state;
            mSettings = settings;
            mRes = res;
            mHandlers[NetAction.LOGIN] = Login;
            mHandlers[NetAction.THIRD_SDK_LOGIN] = ThirdSdkLogin;
            mHandlers[NetAction.REGISTER] = Register;
            mHandlers[NetAction.QUICK_REGISTER] = QuickRegister;
            mHandlers[NetAction.CHECK_USER_CHAR_EXIST] = CheckUserCharExist;
            mHandlers[NetAction.GET_CHARS_INFO] = GetCharsInfo;
            mHandlers[NetAction.CREATE_CHAR] = CreateChar;
            mHandlers[NetAction.GET_USER_INFO_FOR_MAINSCENE] = GetUserInfoForMainScene;
            mHandlers[NetAction.BACKGROUND_UPDATE_MAINSCENE] = BackgroundUpdateMainScene;
            mHandlers[NetAction.SEND_GLOBAL_MESSAGE] = SendGlobalMessage;
            mHandlers[NetAction.TAKE_GIFT] = TakeGift;
            mHandlers[NetAction.BUY_AP] = BuyAp;
            mHandlers[NetAction.DO_EXCHANGE_GIFT] = DoExchangeGift;
            mHandlers[NetAction.CHANGE_PASSWORD] = ChangePassword;
            mHandlers[NetAction.SEND_BUG_OR_ADVICE_REPORT] = SendBugOrAdviceReport;
            RegisterInventory();
            RegisterBattle();
            RegisterCharge();
            RegisterSignin();
            RegisterShop();
            RegisterSocial();
            RegisterActivity();
            RegisterMine();
            RegisterCountry();
            RegisterForge();
            RegisterSkill();
            RegisterPet();
            RegisterTreasure();
            RegisterExpedition();
            RegisterArena();
            RegisterPurgatory();
            RegisterTraining();
            RegisterMatch();
            RegisterMission();
        }

        /// The answer to one posted `d` field.
        public string Handle(string d)
        {
            var answer = new JsonObject();
            Request req = null;
            // KDebug.USE_ZIP_COMPRESS: the request comes LZMA-packed (XSDataUtil.sEncodeServerNetData) and the answer goes back packed
            bool zipped = !string.IsNullOrEmpty(d) && !d.TrimStart().StartsWith("{");
            try
            {
                if (zipped) d = ZipData.Unpack(d);
                var head = Json.ParseRequest(d);
                if (head == null) throw new ActionFailed(ErrCode.FAILED, "请求数据格式错误");
                req = new Request { Head = head };
                req.Nid = Json.Int(Json.Get(head, "_nid"), -1);
                req.Action = (NetAction)req.Nid;
                req.CharUid = Json.Long(Json.Get(head, "_char_uid"));
                var data = Json.Get(head, "data");
                if (data is JsonValue dv && Json.Str(dv) is string ds && ds.TrimStart().StartsWith("{"))
                {
                    try { data = JsonNode.Parse(ds); } catch (JsonException) { }
                }
                req.Data = data as JsonObject ?? new JsonObject();

                answer["err_code"] = ErrCode.NONE;
                if (mHandlers.TryGetValue(req.Action, out var handler))
                {
                    lock (mState.Lock)
                    {
                        handler(req, answer);
                        SaveTeachStep(req, answer);
                    }
                }
                else Fail("未知的请求");
            }
            catch (ActionFailed f)
            {
                answer = new JsonObject { ["err_code"] = f.Code, ["err_message"] = f.Message };
                Console.WriteLine("GameServer: action " + (req != null ? req.Nid + " " + req.Action : "?") + " refused (" + f.Code + "): " + f.Message);
            }
            PutTempNotice(answer);
            answer["_server_ts"] = ServerState.Now();
            return zipped ? ZipData.Pack(answer.ToJsonString(sJsonOut)) : answer.ToJsonString(sJsonOut);
        }

        #region helpers
        static string DataStr(Request r, string key) => Json.Str(Json.Get(r.Data, key), "") ?? "";
        static int DataInt(Request r, string key, int def = 0) => Json.Int(Json.Get(r.Data, key), def);
        static bool DataHas(Request r, string key) => r.Data.ContainsKey(key);

        static void Fail(string message) => throw new ActionFailed(ErrCode.FAILED, message);

        Account AccountOfRequest(Request r)
        {
            var a = mState.FindAccount(ServerState.UidOfCharUid(r.CharUid));
            if (a == null) throw new ActionFailed(ErrCode.RE_LOGIN, "登录已失效,请重新登录");
            return a;
        }

        Character CharOfRequest(Request r)
        {
            var c = mState.FindChar(r.CharUid);
            if (c == null) throw new ActionFailed(ErrCode.RE_LOGIN, "角色不存在,请重新登录");
            RecoverAp(c);
            ResetDaily(c);
            return c;
        }

        /// The char_uid of the account's character at that server index and char id, 0 when there is none.
        long ExistingCharUid(Account a, int server, int charId)
        {
            if (server < 0 || charId < 0) return 0;
            long uid = ServerState.EncodeCharUid(a.Uid, server, charId);
            return mState.FindChar(uid) != null ? uid : 0;
        }

        int ServerIndexOk(int index)
        {
            if (index < 0 || index >= mSettings.Servers.Count) Fail("服务器不存在");
            if (mSettings.Servers[index].Status == 0) throw new ActionFailed(ErrCode.FAILED, "服务器维护中");
            return index;
        }

        void RecoverAp(Character c)
        {
            long now = ServerState.Now();
            int max = MaxAP();
            if (c.AP >= max || mSettings.ApRecoverSeconds <= 0) { c.ApTs = now; return; }
            long n = (now - c.ApTs) / mSettings.ApRecoverSeconds;
            if (n <= 0) return;
            c.AP = (int)Math.Min(max, c.AP + n);
            c.ApTs = c.AP >= max ? now : c.ApTs + n * mSettings.ApRecoverSeconds;
        }

        /// static_values.CHAR_ACTION_LIMIT, as KGlobalDataLoader sets KCoreManager.mMaxAP.
        int MaxAP() => mRes.StaticValue("CHAR_ACTION_LIMIT", mSettings.MaxAP);

        static void ResetDaily(Character c)
        {
            long day = ServerState.Now() / 86400;
            if (c.BuyApDay != day) { c.BuyApDay = day; c.BuyApTime = 0; }
        }

        /// The answer fields of the servers and the account (LOGIN, REGISTER, QUICK_REGISTER, ...).
        void PutLoginData(Account a, JsonObject ans)
        {
            a.LoginToken = mState.NewLoginToken();
            var servers = new JsonArray();
            foreach (var s in mSettings.Servers)
                servers.Add(new JsonObject { ["id"] = s.Id, ["name"] = s.Name, ["status"] = s.Status });
            ans["servers_info"] = servers;
            ans["uid"] = a.Uid;
            ans["recent_server_id"] = a.RecentServer;
            ans["random_acc_flag"] = a.RandomAccFlag;

            var counts = new SortedDictionary<int, int>();
            foreach (var c in mState.CharsOf(a.Uid))
                counts[c.ServerIndex] = counts.TryGetValue(c.ServerIndex, out int n) ? n + 1 : 1;
            var parts = new List<string>();
            foreach (var kv in counts) parts.Add((kv.Key * 10 + Math.Min(kv.Value, 9)).ToString());
            ans["char_in_server"] = parts.Count == 0 ? "0" : string.Join(",", parts);

            // KCoreManager.InitLoginJsonData
            ans["login_token"] = a.LoginToken;
            ans["white_acc"] = 0;
            ans["shutdown_desc"] = "服务器维护中,请稍后再试";
        }

        /// KCharInfo and KCharData fields.
        static void PutCharData(Character c, JsonObject ans)
        {
            ans["nick_name"] = c.NickName;
            ans["vip_level"] = c.VipLevel;
            ans["step"] = c.Step;
            ans["package_num"] = c.PackageNum;
            ans["first_charge"] = c.FirstCharge;
            ans["win_roar"] = c.WinRoar;

            ans["level"] = c.Level;
            ans["exp"] = c.Exp;
            ans["gold"] = c.Gold;
            ans["money"] = c.Money;
            ans["ap"] = c.AP;
            ans["hero_id"] = c.HeroId;
            ans["hero_point"] = c.HeroPoint;
            ans["buy_ap_time"] = c.BuyApTime;
            ans["charge_exp"] = c.ChargeExp;
            ans["charge_total"] = c.ChargeTotal;
            ans["charge_gift_flag"] = c.ChargeGiftFlag;
            ans["day_30_gift_flag"] = c.Day30GiftFlag;
            ans["day_30_gift_days"] = c.Day30GiftDays;
        }

        /// Global chat newer than `afterTs` (KGlobalChatChannelCache: gmsg_num, msg_arr).
        void PutChat(JsonObject ans, int afterTs)
        {
            var arr = new JsonArray();
            foreach (var m in mState.GlobalChat)
            {
                if (m.DateTs <= afterTs) continue;
                arr.Add(new JsonObject
                {
                    ["msg"] = m.Msg, ["nick_name"] = m.NickName, ["char_uid"] = m.CharUid,
                    ["date_ts"] = m.DateTs, ["flag"] = m.Flag, ["plus_int_data"] = m.PlusIntData,
                });
            }
            while (arr.Count > 30) arr.RemoveAt(0);
            ans["gmsg_num"] = arr.Count;
            ans["msg_arr"] = arr;
        }

        void PutCounters(Character c, JsonObject ans)
        {
            ans["_frd_request_num"] = FriendRequestNum(c);
            ans["_cnt_mailbox"] = UnreadMailNum(c);
            PutActivityCounters(c, ans);
        }
        #endregion

        #region login (J13)
        void Login(Request r, JsonObject ans)
        {
            string acc = DataStr(r, "acc"), pass = DataStr(r, "pass");
            var a = mState.FindAccount(acc);
            if (a == null) Fail("账号不存在");
            if (a.Pass != pass) Fail("密码错误");
            PutLoginData(a, ans);
        }

        void Register(Request r, JsonObject ans)
        {
            string acc = DataStr(r, "acc"), pass = DataStr(r, "pass");
            if (acc.Length == 0 || pass.Length == 0) Fail("账号和密码不能为空");
            if (!sAccRule.IsMatch(acc) || !sAccRule.IsMatch(pass)) Fail("账号和密码须为3-12位字母、数字或下划线");
            if (mState.FindAccount(acc) != null) Fail("账号已存在");
            var a = mState.AddAccount(acc, pass, 0);
            Console.WriteLine("GameServer: registered account " + acc + " uid " + a.Uid);
            PutLoginData(a, ans);
        }

        void QuickRegister(Request r, JsonObject ans)
        {
            var a = mState.AddAccount(mState.NewRandomAccName(), mState.NewRandomPassword(), 1);
            Console.WriteLine("GameServer: quick-registered account " + a.Acc + " uid " + a.Uid);
            PutLoginData(a, ans);
            ans["acc"] = a.Acc;
            ans["pass"] = a.Pass;
        }

        void ThirdSdkLogin(Request r, JsonObject ans)
        {
            string token = DataStr(r, "token");
            if (token.Length == 0) Fail("登录验证失败");
            string acc = "sdk_" + token;
            var a = mState.FindAccount(acc);
            if (a == null)
            {
                a = mState.AddAccount(acc, mState.NewRandomPassword(), 0);
                PutLoginData(a, ans);
                ans["_is_create_acc"] = 1;
                ans["acc"] = a.Acc;
                ans["pass"] = a.Pass;
                return;
            }
            PutLoginData(a, ans);
            long uid = ExistingCharUid(a, DataInt(r, "prev_server_id", -1), DataInt(r, "prev_char_id", -1));
            if (uid > 0) ans["char_uid"] = uid;
        }

        void CheckUserCharExist(Request r, JsonObject ans)
        {
            var a = mState.FindAccount(DataStr(r, "acc"));
            long charUid = 0;
            if (a != null && a.Pass == DataStr(r, "pass"))
            {
                charUid = ExistingCharUid(a, DataInt(r, "server_id", -1), DataInt(r, "char_id", -1));
                if (charUid > 0) PutLoginData(a, ans);
            }
            ans["char_uid"] = charUid;
        }

        void GetCharsInfo(Request r, JsonObject ans)
        {
            var a = AccountOfRequest(r);
            int server = ServerIndexOk(DataInt(r, "server_id", -1));
            var chars = mState.CharsOf(a.Uid, server);
            var arr = new JsonArray();
            foreach (var c in chars)
                arr.Add(new JsonObject
                {
                    ["nick_name"] = c.NickName, ["hero_id"] = c.HeroId, ["weapon_id"] = c.WeaponId,
                    ["char_id"] = c.CharId, ["level"] = c.Level,
                });
            ans["char_num"] = chars.Count;
            ans["char_arr"] = arr;
            var heroIds = new JsonArray();
            var weapons = new JsonArray();
            foreach (var h in mRes.StartHeroes()) { heroIds.Add(h[0]); weapons.Add(h[1]); }
            ans["default_create_char_id"] = heroIds;
            ans["default_char_default_weapon"] = weapons;
        }

        void CreateChar(Request r, JsonObject ans)
        {
            var a = AccountOfRequest(r);
            int server = ServerIndexOk(DataInt(r, "server_id", -1));
            string nick = DataStr(r, "nick_name").Trim();
            if (nick.Length < 2 || nick.Length > 6) Fail("角色名须为2-6个字");
            if (mState.NameTaken(server, nick)) Fail("角色名已被使用");
            var existing = mState.CharsOf(a.Uid, server);
            if (existing.Count >= MAX_CHARS_PER_SERVER) Fail("该服务器角色数量已满");
            int charId = 0;
            foreach (var e in existing) charId = Math.Max(charId, e.CharId + 1);

            var heroes = mRes.StartHeroes();
            int idx = DataInt(r, "hero_index", 0);
            if (idx < 0 || idx >= heroes.Count) idx = 0;
            long now = ServerState.Now();
            var c = new Character
            {
                Uid = a.Uid, ServerIndex = server, CharId = charId,
                CharUid = ServerState.EncodeCharUid(a.Uid, server, charId),
                NickName = nick, HeroId = heroes[idx][0], WeaponId = heroes[idx][1], Level = mSettings.StartLevel,
                Gold = mSettings.StartGold, Money = mSettings.StartMoney, AP = mSettings.StartAP >= 0 ? mSettings.StartAP : MaxAP(), ApTs = now,
                Step = mSettings.NewbieStep, CreatedTs = now, BuyApDay = now / 86400,
            };
            mState.AddChar(c);
            Console.WriteLine("GameServer: created character " + nick + " (" + c.CharUid + ") hero " + c.HeroId);
            ans["char_uid"] = c.CharUid;
        }
        #endregion

        #region main scene (J02, J06, J18, J20)
        void GetUserInfoForMainScene(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            var a = mState.FindAccount(c.Uid);
            if (DataHas(r, "record_login_server") && a != null) a.RecentServer = DataInt(r, "record_login_server", c.ServerIndex);
            PutCharData(c, ans);
            PutCounters(c, ans);
            PutNotices(ans, 0, (int)ServerState.Now() - BRAG_SHOW_SECONDS);
            PutChat(ans, 0);
            ans["um_rmb_num"] = 0;
            ans["um_gold_num"] = 0;
            ans["_rand_acc_hint_level"] = mSettings.RandAccHintLevel;
            ans["fame"] = c.Fame;
            ans["char_moneytree_time"] = MoneyTreeToday(c);
            ans["_allow_free_lottery"] = FreeLotteryReady(c) ? 1 : 0;
            PutSigninOnEnter(r, c, ans);
            ans["skill_hint_flag"] = 0;
            ans["encoded_char_uid"] = c.CharUid.ToString();
            ans["battle_point_ratio"] = BATTLE_POINT_RATIO;
            ans["_monthly_card_take"] = MonthAllowTake(c);
        }

        void BackgroundUpdateMainScene(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            PutCharData(c, ans);
            PutCounters(c, ans);
            PutNotices(ans, DataInt(r, "_ntc_ts", 0), DataInt(r, "_zb_ts", 0));
            PutChat(ans, DataInt(r, "_lats_global_chat_ts", 0));
        }

        void SendGlobalMessage(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            string msg = DataStr(r, "msg");
            if (msg.Trim().Length == 0) Fail("消息不能为空");
            int lastTs = DataInt(r, "last_ts", 0);
            int ts = (int)ServerState.Now();
            if (mState.GlobalChat.Count > 0) ts = Math.Max(ts, mState.GlobalChat[mState.GlobalChat.Count - 1].DateTs + 1);
            mState.GlobalChat.Add(new ChatMessage
            {
                CharUid = c.CharUid, NickName = c.NickName, Msg = msg, DateTs = ts,
                Flag = DataHas(r, "replay_id") ? 1 : 0, PlusIntData = DataInt(r, "replay_id", 0),
            });
            while (mState.GlobalChat.Count > 200) mState.GlobalChat.RemoveAt(0);
            PutChat(ans, lastTs);
        }

        void TakeGift(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            long giftId = Json.Long(Json.Get(r.Data, "gift_id"));
            if (giftId != FIRST_GIFT_ID) { TakeBoxGift(c, giftId, ans); return; }
            if (c.FirstGiftTaken) Fail("礼包已领取");
            c.FirstGiftTaken = true;
            c.Money += mSettings.FirstGiftMoney;
            c.Gold += mSettings.FirstGiftGold;
            // ChestContainScript custom award: what precedes the first '#' is dropped; then "ChestType;num" items (MONEY=0, GOLD=1).
            ans["award_data"] = "1#0;" + mSettings.FirstGiftMoney + "#1;" + mSettings.FirstGiftGold;
            PutCharData(c, ans);
        }

        /// KCharInfoPanelManager.GetBuyApGold.
        public static int BuyApGold(int count)
        {
            if (count < 4) return 25;
            if (count < 12) return 50;
            if (count < 18) return 100;
            if (count < 24) return 200;
            return 500;
        }

        void BuyAp(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int limit = mRes.VipValue(c.VipLevel, "ap_recover", mSettings.ApBuyLimit);
            if (c.BuyApTime >= limit) Fail("今日购买体力次数已用完");
            int cost = BuyApGold(c.BuyApTime);
            PayGold(c, cost);
            c.AP += mRes.StaticValue("CHAR_ACTION_BUY", mSettings.ApBuyAmount);
            c.BuyApTime++;
            PutCharData(c, ans);
        }
        #endregion

        #region settings (J14, J15, J17)
        void DoExchangeGift(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            string code = DataStr(r, "code").Trim();
            if (string.IsNullOrEmpty(mSettings.GiftCode) || !string.Equals(code, mSettings.GiftCode, StringComparison.OrdinalIgnoreCase))
                Fail("兑换码无效");
            string key = mSettings.GiftCode.ToUpperInvariant();
            if (c.UsedGiftCodes.Contains(key)) Fail("该兑换码已使用");
            c.UsedGiftCodes.Add(key);
            c.Gold += mSettings.GiftCodeGold;
            Console.WriteLine("GameServer: " + c.NickName + " exchanged gift code, gold +" + mSettings.GiftCodeGold);
            PutCharData(c, ans);
        }

        void ChangePassword(Request r, JsonObject ans)
        {
            var a = AccountOfRequest(r);
            string acc = DataStr(r, "acc").Trim(), pass = DataStr(r, "passwd");
            if (!sAccRule.IsMatch(acc) || !sAccRule.IsMatch(pass)) Fail("账号和密码须为3-12位字母、数字或下划线");
            var other = mState.FindAccount(acc);
            if (other != null && other != a) Fail("账号已存在");
            if (acc != a.Acc) mState.RenameAccount(a, acc);
            a.Pass = pass;
            if (a.RandomAccFlag == 1) a.RandomAccFlag = 2;
            ans["new_acc"] = a.Acc;
            ans["new_passwd"] = a.Pass;
        }

        void SendBugOrAdviceReport(Request r, JsonObject ans)
        {
            string msg = DataStr(r, "msg");
            if (msg.Trim().Length == 0) Fail("内容不能为空");
            var report = new Report { CharUid = r.CharUid, Type = DataInt(r, "type", 0), Msg = msg, Ts = ServerState.Now() };
            mState.Reports.Add(report);
            Console.WriteLine("GameServer: report type " + report.Type + " from " + r.CharUid + ": " + msg);
        }
        #endregion
    }
}
