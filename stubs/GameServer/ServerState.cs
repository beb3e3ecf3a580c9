// What the game's server keeps, in memory: accounts, their characters on each server, chat, reports.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed class Account
    {
        public string Acc;
        public string Pass;
        public int Uid;
        /// 0: registered, 1: made by quick register, 2: a quick account that was claimed (CHANGE_PASSWORD).
        public int RandomAccFlag;
        /// The server index (id - 1) last played, -1 for none.
        public int RecentServer = -1;
        public int LoginToken;
    }

    public sealed partial class Character
    {
        public int Uid;
        public int ServerIndex;
        public int CharId;
        public long CharUid;
        public string NickName;
        public int HeroId;
        public int WeaponId;
        public int Level;
        public int Exp;
        public int Gold;
        public int Money;
        public int AP;
        /// When the AP last went up by recovery (unix seconds).
        public long ApTs;
        public int HeroPoint;
        public int BuyApTime;
        public long BuyApDay;
        public int VipLevel;
        public int ChargeExp;
        public int ChargeTotal;
        public int ChargeGiftFlag;
        public int FirstCharge;
        public int Step;
        public int PackageNum = 24;
        public int Fame;
        public string WinRoar = "-1";
        public int Day30GiftFlag;
        public int Day30GiftDays = 1;
        public bool FirstGiftTaken;
        public HashSet<string> UsedGiftCodes = new HashSet<string>();
        public long CreatedTs;
    }

    public sealed class ChatMessage
    {
        public long CharUid;
        public string NickName;
        public string Msg;
        public int DateTs;
        public int Flag;
        public int PlusIntData;
    }

    public sealed class Report
    {
        public long CharUid;
        public int Type;
        public string Msg;
        public long Ts;
    }

    public sealed partial class ServerState
    {
        public readonly object Lock = new object();
        public readonly Dictionary<string, Account> AccountsByName = new Dictionary<string, Account>(StringComparer.Ordinal);
        public readonly Dictionary<int, Account> AccountsByUid = new Dictionary<int, Account>();
        public readonly Dictionary<long, Character> CharsByUid = new Dictionary<long, Character>();
        public readonly List<ChatMessage> GlobalChat = new List<ChatMessage>();
        public readonly List<Report> Reports = new List<Report>();
        /// device id -> "model / os / platform" (device_upload.jsp).
        public readonly Dictionary<string, string> Devices = new Dictionary<string, string>();
        readonly Random mRandom = new Random();
        int mNextUid = 10001;

        public static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public Account FindAccount(string acc)
        {
            lock (Lock) return acc != null && AccountsByName.TryGetValue(acc, out var a) ? a : null;
        }

        public Account FindAccount(int uid)
        {
            lock (Lock) return AccountsByUid.TryGetValue(uid, out var a) ? a : null;
        }

        public Account AddAccount(string acc, string pass, int randomFlag)
        {
            lock (Lock)
            {
                var a = new Account { Acc = acc, Pass = pass, Uid = mNextUid++, RandomAccFlag = randomFlag };
                AccountsByName[acc] = a;
                AccountsByUid[a.Uid] = a;
                return a;
            }
        }

        public void RenameAccount(Account a, string newAcc)
        {
            lock (Lock)
            {
                AccountsByName.Remove(a.Acc);
                a.Acc = newAcc;
                AccountsByName[newAcc] = a;
            }
        }

        /// A new random account name that is not taken ("k" and 8 digits: fits the client's 3-12 chars rule).
        public string NewRandomAccName()
        {
            lock (Lock)
            {
                while (true)
                {
                    var name = "k" + mRandom.Next(10000000, 99999999);
                    if (!AccountsByName.ContainsKey(name)) return name;
                }
            }
        }

        public string NewRandomPassword()
        {
            const string chars = "abcdefghjkmnpqrstuvwxyz23456789";
            lock (Lock)
            {
                var c = new char[8];
                for (int i = 0; i < c.Length; i++) c[i] = chars[mRandom.Next(chars.Length)];
                return new string(c);
            }
        }

        public int NewLoginToken()
        {
            lock (Lock) return mRandom.Next(100000, int.MaxValue);
        }

        /// char_uid = uid ‖ 3-digit server index ‖ 2-digit char id (KLoginCharInfo.EncodingInfo).
        public static long EncodeCharUid(int uid, int serverIndex, int charId) =>
            long.Parse(uid.ToString() + serverIndex.ToString("D3") + charId.ToString("D2"));

        public static int UidOfCharUid(long charUid) => charUid >= 100000 ? (int)(charUid / 100000) : 0;

        public Character FindChar(long charUid)
        {
            lock (Lock) return CharsByUid.TryGetValue(charUid, out var c) ? c : null;
        }

        public List<Character> CharsOf(int uid, int serverIndex)
        {
            lock (Lock)
                return CharsByUid.Values.Where(c => c.Uid == uid && c.ServerIndex == serverIndex)
                    .OrderBy(c => c.CharId).ToList();
        }

        public List<Character> CharsOf(int uid)
        {
            lock (Lock) return CharsByUid.Values.Where(c => c.Uid == uid).OrderBy(c => c.ServerIndex).ThenBy(c => c.CharId).ToList();
        }

        public bool NameTaken(int serverIndex, string nick)
        {
            lock (Lock) return CharsByUid.Values.Any(c => c.ServerIndex == serverIndex && string.Equals(c.NickName, nick, StringComparison.Ordinal));
        }

        public void AddChar(Character c)
        {
            lock (Lock) CharsByUid[c.CharUid] = c;
        }
    }
}
