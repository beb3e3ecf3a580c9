using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// Starts the server stand-in in-process on a free port, once for all tests (the client keeps the address
    /// that the resource check gave it), boots the player, and starts the game at its first scene.
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// The field is static because xUnit builds one fixture per test class. Every class shares
        /// this one server and the one booted client.
        /// </summary>
        internal static GameServer.GameServerHost sServer;
        public GameServer.GameServerHost Server => sServer;
        /// The local hour that the tests start at (the client and the server stand-in read local time): the arena rests
        /// at 3; 12 and 13 are the noon AP window.
        public const int HOUR = 12;

        public GameFixture()
        {
            // Later fixtures return here, so the time zone, the path and the boot are set once per
            // run.
            if (sServer != null) return;
            // This is the hours to add to UTC for a local hour of HOUR, folded into -9..14. At 20
            // UTC: (12 - 20) % 24 = -8, +24 = 16, and 16 is over 14, so -8.
            int offset = ((HOUR - DateTime.UtcNow.Hour) % 24 + 24) % 24;
            if (offset > 14) offset -= 24;
            // Etc/GMT signs are inverted. An offset of -8 becomes "Etc/GMT+8", which is UTC-8, and
            // 20 - 8 = 12.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            // Without this, the cached local zone would keep the old offset.
            TimeZoneInfo.ClearCachedData();
            // A fresh folder per run means no client data saved by an earlier run is read.
            Engine.PersistentPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            // Port 0 lets the server take a free port, and BaseUrl carries it to the client.
            sServer = GameServer.GameServerHost.Start(0, Path.Combine(AppContext.BaseDirectory, "Data", "assetbundles"));
            Player.Game.Boot(sServer.BaseUrl);
        }

        public void StartAtSplash()
        {
            Engine.Reset();
            Engine.LoadScene("SplashScene");
        }

        /// An account with one character on server 0, made on the server's side.
        public GameServer.Character NewAccountWithChar(string acc, string nick, int randomFlag = 0, int level = 0, int gold = 50, int ap = 60, int step = 160)
        {
            var s = Server.State;
            // The server answers on other threads, so the account and character are added under
            // its lock.
            lock (s.Lock)
            {
                var a = s.AddAccount(acc, "pass123", randomFlag);
                // CharUid is encoded from the same uid, server 0 and char 0 set here. The tests
                // count on the starting 1000 money.
                var c = new GameServer.Character
                {
                    Uid = a.Uid, ServerIndex = 0, CharId = 0, CharUid = GameServer.ServerState.EncodeCharUid(a.Uid, 0, 0), NickName = nick,
                    HeroId = 1, WeaponId = 1, Level = level, Gold = gold, Money = 1000, AP = ap, ApTs = GameServer.ServerState.Now(), Step = step,
                };
                s.AddChar(c);
                return c;
            }
        }

        /// The character's client entered into the main scene as KLoginManager does it: the login char info, then
        /// GoSceneWithLoading with KNetLoader_ToMainScene (fromLogin: recording the login server, as after a login).
        public void EnterMainScene(GameServer.Character c, bool fromLogin = false)
        {
            StartAtSplash();
            KLoginManager.sInitPanel = KLoginManager.InitPanel.CHECK_RES;
            KDebug.USE_ZIP_COMPRESS = false;
            // The login button shows once the resource check is done, so by then the client holds
            // the server address.
            Ui.Until(() => Player.Program.Find("Button_Login") != null, 40f);
            ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(c.CharUid);
            KCoreManager.inst.mLogin_Acc = Server.State.FindAccount(c.Uid).Acc;
            KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene { mRecordLoginServer = fromLogin });
            Ui.Until(() => Application.loadedLevelName == "GameMainScene" && Player.Program.Find("Button_ToBattle") != null, 40f);
            Player.Game.Run(0.5f);
        }

        public void Dispose() { }
    }
}
