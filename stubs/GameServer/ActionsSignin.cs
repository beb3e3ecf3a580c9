// Area 20 of the game's server stand-in: the daily flip-card sign-in (J75), the notice board, the brag ticker and
// the temporary notice (J76). Notices come from Notices.json beside the server; brags from what players win.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class SigninCard
    {
        /// InvenType.
        public int Type;
        public int Id;
        public int Level;
        public int Num;
        public bool Taken;
    }

    public sealed class Notice
    {
        public string Title;
        public string Content;
        /// NoticeType: DETAIL=0 (the board), REAL_TIME=1.
        public int Type;
        public int ShowType;
        public int ShowTime;
        public int DateTs;
        /// 0: never expires.
        public int ExpiryTs;
        public bool Visible = true;
    }

    public sealed class Brag
    {
        public int DateTs;
        public string Message;
    }

    public sealed partial class Character
    {
        /// The day (unix days) that the sign-in cards were dealt.
        public long SigninDay = -1;
        public SigninCard[] SigninCards;
    }

    public sealed partial class ServerState
    {
        public readonly List<Notice> Notices = new List<Notice>();
        /// The marquee text sent with every answer (`_temp_notice`); null or empty: none.
        public string TempNotice;
        public readonly List<Brag> Brags = new List<Brag>();

        /// A brag for every player's ticker; each one gets its own time stamp (the client drops doubles by it).
        public void AddBrag(string message)
        {
            lock (Lock)
            {
                int ts = (int)Now();
                if (Brags.Count > 0) ts = Math.Max(ts, Brags[Brags.Count - 1].DateTs + 1);
                Brags.Add(new Brag { DateTs = ts, Message = message });
                while (Brags.Count > 50) Brags.RemoveAt(0);
            }
        }
    }

    public sealed partial class GameActions
    {
        public const int SIGNIN_CARD_NUM = 9;
        const int BRAG_SHOW_SECONDS = 86400;
        static readonly Random sSigninRandom = new Random();

        void RegisterSignin()
        {
            mHandlers[NetAction.GET_SIGNIN_DATA] = GetSigninData;
            mHandlers[NetAction.SIGNIN_FLIP_CARD] = SigninFlipCard;
            LoadNotices(Path.Combine(AppContext.BaseDirectory, "Notices.json"));
        }

        /// {"temp_notice": "...", "notices": [{title, content, type, show_type, show_time, date_ts, expiry_ts, visible}]}
        void LoadNotices(string file)
        {
            if (!File.Exists(file)) return;
            var root = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
            mState.TempNotice = Json.Str(Json.Get(root, "temp_notice"));
            if (Json.Get(root, "notices") is not JsonArray arr) return;
            foreach (var n in arr)
            {
                var o = n as JsonObject;
                mState.Notices.Add(new Notice
                {
                    Title = Json.Str(Json.Get(o, "title"), ""), Content = Json.Str(Json.Get(o, "content"), ""),
                    Type = Json.Int(Json.Get(o, "type")), ShowType = Json.Int(Json.Get(o, "show_type")), ShowTime = Json.Int(Json.Get(o, "show_time")),
                    DateTs = Json.Int(Json.Get(o, "date_ts")), ExpiryTs = Json.Int(Json.Get(o, "expiry_ts")), Visible = Json.Int(Json.Get(o, "visible"), 1) > 0,
                });
            }
        }

        /// The day's cards, dealt anew on a new day: items, gems, chests and equipment of the data tables.
        void DealSigninCards(Character c)
        {
            long today = ServerState.Now() / 86400;
            if (c.SigninDay == today && c.SigninCards != null) return;
            var pool = new List<int[]>();
            void Add(string table, int type, int maxNum)
            {
                for (int i = 0; i < TableCount(table); i++) pool.Add(new[] { type, i, maxNum });
            }
            Add("equip_data", InvenType.EQUIP, 1);
            Add("item_data", InvenType.ITEM, 5);
            Add("gem_data", InvenType.GEM, 2);
            Add("chest_data", InvenType.CHEST, 1);
            if (pool.Count == 0) pool.Add(new[] { InvenType.ITEM, 0, 5 });
            c.SigninCards = new SigninCard[SIGNIN_CARD_NUM];
            for (int i = 0; i < SIGNIN_CARD_NUM; i++)
            {
                var p = pool[sSigninRandom.Next(pool.Count)];
                c.SigninCards[i] = new SigninCard { Type = p[0], Id = p[1], Num = 1 + sSigninRandom.Next(p[2]) };
            }
            c.SigninDay = today;
        }

        int SigninFlipsLeft(Character c)
        {
            int taken = 0;
            foreach (var card in c.SigninCards) if (card.Taken) taken++;
            return Math.Max(0, mSettings.SigninFlips - taken);
        }

        /// KSigninCacheData: `_flip_num`, `_signin_ts`, `_signin_award_data` ("taken,type,id,level,num" joined by ':').
        void PutSigninData(Character c, JsonObject ans)
        {
            DealSigninCards(c);
            var parts = new List<string>();
            foreach (var card in c.SigninCards)
                parts.Add((card.Taken ? 1 : 0) + "," + card.Type + "," + card.Id + "," + card.Level + "," + card.Num);
            ans["_flip_num"] = mSettings.SigninFlips;
            ans["_signin_ts"] = ServerState.Now();
            ans["_signin_award_data"] = string.Join(":", parts);
        }

        /// On entering the main scene from the login (record_login_server), from the sign-in level on (static_values.SIGN_OPEN_LEVEL,
        /// 1-based): the day's sign-in opens until the day's flips are used.
        void PutSigninOnEnter(Request r, Character c, JsonObject ans)
        {
            DealSigninCards(c);
            bool open = DataHas(r, "record_login_server") && c.Level >= mRes.StaticValue("SIGN_OPEN_LEVEL", 2) - 1 && SigninFlipsLeft(c) > 0;
            ans["_flag_signin"] = open ? 1 : 0;
            if (open) PutSigninData(c, ans);
        }

        void GetSigninData(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            PutSigninData(c, ans);
            ans["_flag_signin"] = SigninFlipsLeft(c) > 0 ? 1 : 0;
        }

        void SigninFlipCard(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            DealSigninCards(c);
            int idx = DataInt(r, "card_idx", -1);
            if (idx < 0 || idx >= SIGNIN_CARD_NUM) Fail("卡牌不存在");
            if (SigninFlipsLeft(c) <= 0) Fail("今日翻牌次数已用完");
            var card = c.SigninCards[idx];
            if (card.Taken) Fail("该卡牌已翻开");
            GiveItem(c, card.Type, card.Id, card.Num, card.Level, null, new List<InvenItem>());
            card.Taken = true;
            // a full bag refuses the flip above, so no card is taken without its item
            ans["_not_have_grid"] = 0;
            mState.AddBrag("【" + c.NickName + "】在每日翻牌中获得了" + InventoryName(card.Type, card.Id) + "×" + card.Num);
            PutSigninData(c, ans);
        }

        /// The item's name from data_all's language_data, as CharInventoryData.sGetInventoryItemName reads it.
        string InventoryName(int type, int id)
        {
            string key = type switch { 1 => "equipsName", 2 => "itemsName", 3 => "gemsName", 4 => "herosName", 5 => "petsName", 6 => "chestName", _ => null };
            var names = key == null ? null : mRes.DataAll()?["language_data"]?[key] as JsonArray;
            return names != null && id >= 0 && id < names.Count ? Json.Str(names[id], "") : "";
        }

        /// KNoticeDataManager.AddNotices: the notices newer than `afterTs` (`_ntc_num`, `_ntc_data`) and the brags newer
        /// than `zbAfterTs` (`_zb_data`); the client keeps to the visible, unexpired ones itself.
        void PutNotices(JsonObject ans, int afterTs, int zbAfterTs)
        {
            var arr = new JsonArray();
            foreach (var n in mState.Notices)
            {
                if (n.DateTs <= afterTs) continue;
                arr.Add(new JsonObject
                {
                    ["title"] = n.Title, ["content"] = n.Content, ["type"] = n.Type, ["show_type"] = n.ShowType, ["show_time"] = n.ShowTime,
                    ["date_ts"] = n.DateTs, ["expiry_ts"] = n.ExpiryTs, ["visible"] = n.Visible ? 1 : 0,
                });
            }
            ans["_ntc_num"] = arr.Count;
            ans["_ntc_data"] = arr;
            var zb = new JsonArray();
            foreach (var b in mState.Brags)
                if (b.DateTs > zbAfterTs) zb.Add(new JsonObject { ["date_ts"] = b.DateTs, ["message"] = b.Message });
            ans["_zb_data"] = zb;
        }

        /// ValvaVio_Caches.sInitCacheData reads `_temp_notice` from every answer; without it the marquee stops.
        void PutTempNotice(JsonObject ans)
        {
            if (!string.IsNullOrEmpty(mState.TempNotice)) ans["_temp_notice"] = mState.TempNotice;
        }
    }
}
