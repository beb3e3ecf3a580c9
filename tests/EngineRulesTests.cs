/*
 * Two engine rules are checked through the game's classes: KDelayEventExecutor fires a callback
 * once its delay has passed and drops it when the scene changes, and KNetActionSender packs the
 * action id, the character uid and the JSON body into one posted JSON object.
 */
using UnityEngine;
using LitJson;
using Xunit;
using static Tests.Ui;

namespace Tests
{
    /// The engine rules that the start rests on, seen through the game's own classes.
    public class EngineRulesTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;
        public EngineRulesTests(GameFixture game) { this.game = game; }

        [Fact]
        public void DelayedCallbackWaitsItsSecondsAndDiesWithItsScene()
        {
            game.StartAtSplash();
            int fired = 0;
            KDelayEventExecutor.sDelayExecute(() => fired++, 1.5f);
            // At 1.4 seconds the 1.5-second delay has not yet passed, and 0.2 more seconds passes
            // it.
            Run(1.4f);
            Assert.Equal(0, fired);
            Run(0.2f);
            Assert.Equal(1, fired);

            KDelayEventExecutor.sDelayExecute(() => fired++, 0.5f);
            // The new scene loads before the 0.5-second delay ends, so that callback never runs.
            Application.LoadLevel("LoadingScene");
            Run(1f);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void PostedActionIsOneJsonObjectWithHeadAndData()
        {
            var sent = JsonMapper.ToObject(new KNetActionSender(12300101, NetAction.LOGIN, "{\"acc\":\"名字\",\"list\":[1,\"2\"]}").GetPostData());
            Assert.Equal((int)NetAction.LOGIN, sent["_nid"].toInt());
            Assert.Equal(12300101L, sent["_char_uid"].toLong());
            Assert.Equal("名字", sent["data"]["acc"].toString());
            Assert.Equal(2, sent["data"]["list"][1].toInt());

            // A blank body is sent as data holding only _up_null = 1.
            var empty = JsonMapper.ToObject(new KNetActionSender(0, NetAction.GET_CHARS_INFO, " ").GetPostData());
            Assert.Equal(1, empty["data"]["_up_null"].toInt());
            Assert.False(empty["data"].Contains("acc"));
        }
    }
}
