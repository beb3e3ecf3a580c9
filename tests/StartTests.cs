/*
 * Starts the client at the splash screen and steps it until the login panel appears. It then
 * checks that the loading scene was passed on the way, and that the login scene shows the account
 * field, the password field and the login button.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Tests.Ui;

namespace Tests
{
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
                // The condition is checked on every step. The |= keeps the flag true once the
                // loading scene has been seen, even after that scene is replaced.
                sawLoading |= Application.loadedLevelName == "LoadingScene";
                return Player.Program.Find("Panel_Login") != null;
            }, 30f);
            Assert.True(sawLoading);
            // If the wait times out, the screen dump becomes the failure message.
            Assert.True(shown, Player.Program.Screen());
            Assert.Equal("LoginScene", Application.loadedLevelName);
            var screen = Player.Program.Screen();
            Assert.Contains("Input_Acc [input]", screen);
            Assert.Contains("Input_Pass [input]", screen);
            Assert.Contains("Button_Login [button]", screen);
        }
    }
}
