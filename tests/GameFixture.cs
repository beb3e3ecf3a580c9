using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// Starts the server stand-in in-process on a free port and the game at its first scene.
    public sealed class GameFixture : IDisposable
    {
        public GameServer.GameServerHost Server;

        public GameFixture()
        {
            Engine.PersistentPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Server = GameServer.GameServerHost.Start(0);
            Player.Game.Boot(Server.BaseUrl);
        }

        public void StartAtSplash()
        {
            Engine.Reset();
            Engine.LoadScene("SplashScene");
        }

        public void Dispose() => Server.Dispose();
    }
}
