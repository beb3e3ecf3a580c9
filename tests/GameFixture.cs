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
        static GameServer.GameServerHost sServer;
        public GameServer.GameServerHost Server => sServer;

        public GameFixture()
        {
            if (sServer != null) return;
            Engine.PersistentPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            sServer = GameServer.GameServerHost.Start(0, Path.Combine(AppContext.BaseDirectory, "Data", "assetbundles"));
            Player.Game.Boot(sServer.BaseUrl);
        }

        public void StartAtSplash()
        {
            Engine.Reset();
            Engine.LoadScene("SplashScene");
        }

        public void Dispose() { }
    }
}
