// The server stand-in's settings: command-line options, else environment variables, else defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GameServer
{
    public sealed class ServerEntry
    {
        /// The id in the server's table (1, 2, ...); the client uses id - 1 as the server's index.
        public int Id;
        public string Name;
        /// ServerStatus: STOP=0, COMMEND=1, FULL=2, NEW=3, HIDE=4, RealFull=5.
        public int Status;
    }

    public sealed class ServerSettings
    {
        public int Port = 18080;
        public string DataDir;
        public List<ServerEntry> Servers = ParseServerList("1:S1;2:S2");
        public string ProgramVersion = "1.0.0";
        /// null: computed from the served files.
        public string ResVersion;

        public string GiftCode = "GIFTCODE00000001";
        public int GiftCodeGold = 100;

        public int StartGold = 50;
        public int StartMoney = 1000;
        /// A new character's level (past the level gates of later areas).
        public int StartLevel = 0;
        /// What a new character's bag holds besides its hero (an award string, KGameDefine.ChestType parts: 4;item;num ...).
        public string StartBag = "6;4;1#7;0;1#3;1;1#3;2;1#3;3;1#3;4;1#5;0;2#4;0;5#4;1;3#8;0;2#32;0;5#23;6#23;3#23;0#23;0#22;36#22;37#22;38#22;39";
        /// -1: the max AP.
        public int StartAP = -1;
        /// Used when the data files do not give static_values.CHAR_ACTION_LIMIT.
        public int MaxAP = 60;
        public int ApRecoverSeconds = 360;
        /// Tutorial step of a new character (KNewbieTeach; New_TakeFirstGift = 18, New_Teach_End = 160).
        public int NewbieStep = 18;
        /// Hero ids (with their default weapon ids) offered when creating a character; null: from hero_data, else 1..3.
        public List<int[]> StartHeroes;

        public int FirstGiftMoney = 1000;
        public int FirstGiftGold = 50;
        public int RandAccHintLevel = 10;
        /// Used when the data files do not give static_values.CHAR_ACTION_BUY / vip_data[vip].ap_recover.
        public int ApBuyAmount = 60;
        public int ApBuyLimit = 4;
        /// The GM's greeting: a GM line in the global chat at start and the first mail of each character (empty: none).
        public string GmGreeting = "欢迎来到三国！有事请回信给GM。";
        /// Cards that a character may flip in the day's sign-in.
        public int SigninFlips = 2;
        /// How long a mine's exploit runs; 0: MINE_EXPLOIT_TIME minutes of the static values.
        public int MineExploitSeconds;
        /// Characters seeded on each server at start (the arena's and the world match's opponents).
        public int SeedChars = 0;
        /// The world match's rounds: sign-up, top 8, top 4, final, each this long.
        public int MatchRoundSeconds = 1800;

        public static ServerSettings FromEnvironmentAndArgs(string[] args)
        {
            var s = new ServerSettings();
            s.ApplyEnvironment();
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    string next = i + 1 < args.Length ? args[i + 1] : null;
                    switch (a)
                    {
                        case "--port": if (next != null) { s.Port = int.Parse(next, CultureInfo.InvariantCulture); i++; } break;
                        case "--data": if (next != null) { s.DataDir = next; i++; } break;
                        case "--servers": if (next != null) { s.Servers = ParseServerList(next); i++; } break;
                        case "--gift-code": if (next != null) { s.GiftCode = next; i++; } break;
                    }
                }
            }
            return s;
        }

        public void ApplyEnvironment()
        {
            Port = EnvInt("GAME_SERVER_PORT", Port);
            DataDir = Env("GAME_SERVER_DATA") ?? DataDir;
            var list = Env("GAME_SERVER_LIST");
            if (list != null) Servers = ParseServerList(list);
            ProgramVersion = Env("GAME_SERVER_PROGRAM_VERSION") ?? ProgramVersion;
            ResVersion = Env("GAME_SERVER_RES_VERSION") ?? ResVersion;
            GiftCode = Env("GAME_SERVER_GIFT_CODE") ?? GiftCode;
            GiftCodeGold = EnvInt("GAME_SERVER_GIFT_GOLD", GiftCodeGold);
            StartGold = EnvInt("GAME_SERVER_START_GOLD", StartGold);
            StartMoney = EnvInt("GAME_SERVER_START_MONEY", StartMoney);
            StartLevel = EnvInt("GAME_SERVER_START_LEVEL", StartLevel);
            StartBag = Env("GAME_SERVER_START_BAG") ?? StartBag;
            StartAP = EnvInt("GAME_SERVER_START_AP", StartAP);
            MaxAP = EnvInt("GAME_SERVER_MAX_AP", MaxAP);
            ApRecoverSeconds = EnvInt("GAME_SERVER_AP_RECOVER_SECONDS", ApRecoverSeconds);
            NewbieStep = EnvInt("GAME_SERVER_NEWBIE_STEP", NewbieStep);
            var heroes = Env("GAME_SERVER_START_HEROES");
            if (heroes != null) StartHeroes = ParseHeroes(heroes);
            RandAccHintLevel = EnvInt("GAME_SERVER_RAND_ACC_HINT_LEVEL", RandAccHintLevel);
            GmGreeting = Environment.GetEnvironmentVariable("GAME_SERVER_GM_GREETING") ?? GmGreeting;
            SigninFlips = EnvInt("GAME_SERVER_SIGNIN_FLIPS", SigninFlips);
            MineExploitSeconds = EnvInt("GAME_SERVER_MINE_EXPLOIT_SECONDS", MineExploitSeconds);
            SeedChars = EnvInt("GAME_SERVER_SEED_CHARS", SeedChars);
            MatchRoundSeconds = EnvInt("GAME_SERVER_MATCH_ROUND_SECONDS", MatchRoundSeconds);
        }

        static string Env(string name)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(v) ? null : v.Trim();
        }

        static int EnvInt(string name, int def)
        {
            var v = Env(name);
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : def;
        }

        /// "id:name[:status];id:name[:status]" (status defaults to COMMEND = 1).
        public static List<ServerEntry> ParseServerList(string text)
        {
            var list = new List<ServerEntry>();
            foreach (var item in text.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = item.Split(':');
                if (p.Length < 2 || !int.TryParse(p[0].Trim(), out int id)) continue;
                int status = 1;
                if (p.Length > 2) int.TryParse(p[2].Trim(), out status);
                list.Add(new ServerEntry { Id = id, Name = p[1].Trim(), Status = status });
            }
            list.Sort((a, b) => a.Id.CompareTo(b.Id));
            return list;
        }

        /// "heroId:weaponId,heroId:weaponId".
        public static List<int[]> ParseHeroes(string text)
        {
            var list = new List<int[]>();
            foreach (var item in text.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = item.Split(':');
                if (!int.TryParse(p[0].Trim(), out int hero)) continue;
                int weapon = 0;
                if (p.Length > 1) int.TryParse(p[1].Trim(), out weapon);
                list.Add(new[] { hero, weapon });
            }
            return list;
        }

        /// The data folder: the setting, else `src/Data/assetbundles` found upward from the current and the program's folder.
        public string ResolveDataDir()
        {
            if (!string.IsNullOrEmpty(DataDir)) return Path.GetFullPath(DataDir);
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                var dir = new DirectoryInfo(start);
                while (dir != null)
                {
                    var candidate = Path.Combine(dir.FullName, "src", "Data", "assetbundles");
                    if (Directory.Exists(candidate)) return candidate;
                    dir = dir.Parent;
                }
            }
            return null;
        }
    }
}
