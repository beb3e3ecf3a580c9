/*
 * Drives the client's main scene through clicks, simulated mouse input and engine messages, and
 * checks each result in two places: the client caches and labels, and the in-process server's
 * Character. Each test makes its own account through the shared GameFixture and enters the main
 * scene with the EnterMainScene helper. Server-side values are changed under the server state
 * lock. Client changes arrive asynchronously, so they are awaited with Until rather than read at
 * once.
 */
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 04 and the background services of area 01: the main scene hub, map, HUD, window hosts (J06-J08, J18-J22).
    public class MainSceneTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// Shared by every test in the class through IClassFixture, so each test needs its own
        /// account name.
        /// </summary>
        readonly GameFixture game;
        public MainSceneTests(GameFixture game) { this.game = game; }

        /// A new character (level 0, tutorial at the first gift unless `step` says otherwise) entered into the main
        /// scene as KLoginManager does it: the login char info, then GoSceneWithLoading with KNetLoader_ToMainScene.
        Character EnterMainScene(string acc, int level = 0, int gold = 50, int step = GameActions.STEP_TAKE_FIRST_GIFT)
        {
            // AP is fixed at 10 for every character made here; the account name doubles as the
            // character name, which is what Label_NickName shows.
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold, ap: 10, step: step);
            game.EnterMainScene(c);
            return c;
        }

        [Fact]
        public void J18_FirstGiftButtonTakesTheGiftOnce()
        {
            var c = EnterMainScene("hub01");
            Assert.Equal("hub01", Text("Label_NickName"));
            // the tutorial lifts the button onto the connect panel's tutorial layer, where the finger taps it
            var gift = KCoreManager.inst.mMainSceneManager.mFirstGiftObj;
            Assert.Same(gift, P.Find("FirstGift"));
            P.Click("FirstGift");
            // Gold reaches the client only after the server answers, so the cache is polled; with
            // 50 starting gold the target is 50 plus the configured gift gold.
            Until(() => ValvaVio_Caches.sCharData.mGold == 50 + game.Server.Settings.FirstGiftGold);
            Assert.Contains("" + (50 + game.Server.Settings.FirstGiftGold), Text("Label_Gold"));
            // c is the server's character, so this checks that the server itself recorded the
            // gift.
            Assert.True(c.FirstGiftTaken);
            Assert.False(gift.activeSelf);
        }

        [Fact]
        public void J18_HubButtonsShowTheirToastsAndLevelGates()
        {
            // Step 160 replaces the default first-gift step, so the character starts past that
            // tutorial point.
            EnterMainScene("hub02", step: 160);
            P.Click("Building_Guild");
            Assert.Equal("该功能尚未开启！", Text(TOAST));
            // Two seconds pass between clicks so the second assertion reads the purgatory toast
            // and not the guild one.
            Run(2f);
            P.Click("Building_Purgatory");
            Assert.Contains("级后开放", Text(TOAST));
        }

        [Fact]
        public void J19_MapDragStopsAtItsBorders()
        {
            EnterMainScene("hub03");
            var map = Object.FindObjectOfType(typeof(KMainSceneMap)) as KMainSceneMap;
            // Pressing at x 500 and dragging to -2000 goes far past any real drag width; the map's
            // x must then equal getRightBorder exactly, showing the drag is clamped rather than
            // followed.
            Input.mousePosition = new Vector3(500, 300, 0);
            Input.HostMouseButton(0, true);
            // Each Run lets frames pass so the map sees the press, the move and the release as
            // separate steps.
            Run(0.1f);
            Input.mousePosition = new Vector3(-2000, 300, 0);
            Run(0.1f);
            Input.HostMouseButton(0, false);
            Run(0.1f);
            Assert.Equal(map.getRightBorder(), map.transform.localPosition.x);
            Input.HostMouseButton(0, true);
            Run(0.1f);
            // The reverse drag to 3000 must clamp at the left border, which is positive, so the
            // map is bounded on both sides.
            Input.mousePosition = new Vector3(3000, 300, 0);
            Run(0.1f);
            Input.HostMouseButton(0, false);
            Run(1f);
            Assert.Equal(map.getLeftBorder(), map.transform.localPosition.x);
            Assert.True(map.getLeftBorder() > 0);
        }

        [Fact]
        public void J20_BuyApAndThePlayerCard()
        {
            // Level 4 with 60 gold: the dialog quotes 25, so a confirmed buy leaves 60 - 25 = 35
            // gold.
            var c = EnterMainScene("hub04", level: 4, gold: 60, step: 160);
            P.Click("Button_BuyAP");
            Until(() => P.Find(DIALOG) != null, 5f);
            Assert.Contains("25", Text(DIALOG + "/TextAreaLabel"));
            P.Click(DIALOG + "/OkButton");
            Until(() => ValvaVio_Caches.sCharData.mGold == 35);
            Assert.Contains("体力增加了", Text(TOAST));
            // The AP label must start with the server's AP value, so the client shows what the
            // server granted.
            Assert.StartsWith(c.AP + "/", Text("Label_AP"));
            // the card: ID, level and the EXP needed for the next level (from the loaded tables)
            P.Click("Head");
            string info = Text("Label_Info");
            Assert.Contains("ID:" + c.CharUid, info);
            // Stored level 4 is shown as 5, while the EXP needed is looked up with the stored
            // level 4.
            Assert.Contains("等级:5", info);
            Assert.Contains("0/" + KGameData.sGetLevelUpExp(4), info);
        }

        [Fact]
        public void J20_BuyApWithTooLittleGoldIsRefusedOnTheClient()
        {
            EnterMainScene("hub05", gold: 10, step: 160);
            P.Click("Button_BuyAP");
            Until(() => P.Find(DIALOG) != null, 5f);
            // With only 10 gold the dialog reports the shortfall, and the cached gold staying at
            // 10 shows no purchase went through.
            Assert.Contains("不足", Text(DIALOG + "/TextAreaLabel"));
            Assert.Equal(10, ValvaVio_Caches.sCharData.mGold);
        }

        [Fact]
        public void J21_J22_WindowHostsApplyTheirLevelGates()
        {
            EnterMainScene("hub06", step: 160);
            P.Click("Building_Arena");
            // The expected toast is built from ARENA_LV_LIMIT, so the test follows whatever the
            // loaded tables set.
            Assert.Equal("主公等级达到" + KGameData.sJsObjData_GameStaticValues["ARENA_LV_LIMIT"].toInt() + "级后开放。", Text(TOAST));
            // The training window is opened by calling EnterWindow directly rather than by a
            // click.
            KCoreManager.inst.mMainSceneManager.mAttributeManager.EnterWindow(AttributeManager.WindowStatus.WINDOW_TRAINING);
            Assert.Equal("该功能尚未开放", Text(TOAST));
            P.Click("Building_RobAoYiClip");
            Assert.Contains(KGameData.sJsObjData_GameStaticValues["TREASURE_ROB_LEVEL"].toInt() + "级", Text(TOAST));
        }

        [Fact]
        public void J06_BackgroundRefreshShowsWhatChangedOnTheServer()
        {
            var c = EnterMainScene("hub07", step: 160);
            // Gold changes on the server only, so the client can learn of it only through its
            // background refresh.
            lock (game.Server.State.Lock) c.Gold = 777;
            KCoreManager.inst.mBackgroundAutoConnectRate = 1;
            // Once mBackgroundAutoConnectRate is set to 1, the label is polled until it shows the
            // server-side 777.
            Until(() => Text("Label_Gold").EndsWith("777"));
        }

        [Fact]
        public void J07_PauseSchedulesTheApFullReminderFromTheMissingAp()
        {
            var c = EnterMainScene("hub08", step: 160);
            var log = new System.Collections.Generic.List<string>();
            // Debug output is captured into log; the finally block clears the hook so later tests
            // are unaffected.
            Debug.Hook = (type, text) => log.Add(text);
            try
            {
                ValvaVio_Caches.sCharData.mAP = KCoreManager.inst.mMaxAP - 3;
                Engine.SendToAll("OnApplicationPause", true);
                // With 3 AP missing the expected value is 3 x 5 + 2 = 17, matching the 17-minute
                // first notification in the next test.
                Assert.Contains("need reocver minute :" + (3 * 5 + 2), log);
                log.Clear();
                ValvaVio_Caches.sCharData.mAP = KCoreManager.inst.mMaxAP;
                Engine.SendToAll("OnApplicationPause", true);
                // With AP full, no reminder minute is logged at all.
                Assert.DoesNotContain(log, l => l.StartsWith("need reocver minute"));
            }
            finally { Debug.Hook = null; }
        }

        [Fact]
        public void J07_PauseSchedulesTheRemindersAndResumeClearsThem()
        {
            EnterMainScene("hub09", step: 160);
            ValvaVio_Caches.sCharData.mAP = KCoreManager.inst.mMaxAP - 3;
            // now is taken before the pause and offsets are rounded to whole minutes, so the time
            // the call takes does not change the result.
            System.DateTime now = System.DateTime.Now;
            Engine.SendToAll("OnApplicationPause", true);
            var sent = NotificationServices.scheduledLocalNotifications;
            // Expected offsets: 17 minutes for the AP reminder (3 missing AP), then 720, 1080 and
            // 1440 minutes.
            Assert.Equal(new[] { 17.0, 12 * 60, 18 * 60, 24 * 60 }, System.Array.ConvertAll(sent, n => System.Math.Round((n.fireDate - now).TotalMinutes)));
            Assert.Equal(new[] { "主公，体力已经回满了，快来征战吧！", "主公，该回来征战了！", "主公，该回来征战了！", "主公，好久不见，天下正等着您！" }, System.Array.ConvertAll(sent, n => n.alertBody));
            // Only the AP reminder fires once; the three later reminders repeat daily.
            Assert.Equal(new[] { (CalendarUnit)0, CalendarUnit.Day, CalendarUnit.Day, CalendarUnit.Day }, System.Array.ConvertAll(sent, n => n.repeatInterval));
            Engine.SendToAll("OnApplicationPause", false);
            // Resuming must leave no scheduled notification behind.
            Assert.Empty(NotificationServices.scheduledLocalNotifications);
        }

        [Fact]
        public void J08_AssetsLoaderReadsADownloadedBundleAndRefusesAnUnknownOne()
        {
            // Starts at the splash rather than the main scene, allowing up to 40 seconds to reach
            // the login button.
            game.StartAtSplash();
            Until(() => P.Find("Button_Login") != null, 40f);
            var loader = new GameObject("AssetsLoader").AddComponent<KAssetsLoader>();
            string text = null;
            // LoadAssetFile returns true on acceptance and delivers the asset later through the
            // callback, hence the wait for text.
            Assert.True(loader.LoadAssetFile("MiscData/char_surname.ab", o => text = ((TextAsset)o).text));
            Until(() => text != null, 5f);
            // The bundle's first comma-separated field must be one of the surnames the login
            // manager holds.
            Assert.Contains(text.Split(',')[0], KLoginManagerSurnames());
            // An unknown bundle is refused with false from the call itself.
            Assert.False(loader.LoadAssetFile("MiscData/no_such_file.ab", o => text = "loaded"));
        }

        /// <summary>
        /// Reads the surname array from whichever KLoginManager is found in the loaded scene.
        /// </summary>
        static string[] KLoginManagerSurnames() => ((KLoginManager)Object.FindObjectOfType(typeof(KLoginManager))).mRandom_Name_Surname;
    }
}
