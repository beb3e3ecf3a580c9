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

    public class StartTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;
        public StartTests(GameFixture game) { this.game = game; }

        [Fact]
        public void SplashGoesThroughLoadingToTheLoginPanel()
        {
            game.StartAtSplash();
            bool sawLoading = false;
            bool shown = Player.Game.RunUntil(() =>
            {
                sawLoading |= Application.loadedLevelName == "LoadingScene";
                return Player.Program.Find("Panel_Login") != null;
            }, 30f);
            Assert.True(sawLoading);
            Assert.True(shown, Player.Program.Screen());
            Assert.Equal("LoginScene", Application.loadedLevelName);
            var screen = Player.Program.Screen();
            Assert.Contains("Input_Acc [input]", screen);
            Assert.Contains("Input_Pass [input]", screen);
            Assert.Contains("Button_Login [button]", screen);
        }
    }
}
