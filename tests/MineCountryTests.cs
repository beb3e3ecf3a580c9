/*
 * Plays the mine area, new and old, and the country war through the client against the in-process
 * server, checking labels and the server's Character fields. Enter makes a level-30 character by
 * default, lets an optional setup change it before the main scene loads, then closes the opening
 * notices. A second character, made with NewChar and never entered, serves as the rival: its mine
 * is raised directly under the server lock. Battles are played out with PlayBattle, and because
 * either side can win, each assertion gives both outcomes. The constructor and Dispose wrap every
 * test so sign-in flips are off while it runs.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 15: the mine area, new (J56) and old (J57), and the country war (J58).
    public class MineCountryTests : IClassFixture<GameFixture>, IDisposable
    {
        /// <summary>
        /// Scene paths of the new mine panel, its ground and the country window; labels are read by
        /// joining child paths onto them.
        /// </summary>
        const string MINE = "UI Root/MainScene/Modules/Panel_MineArea_New(Clone)/";
        const string GROUND = "UI Root/MainScene/BG_UIRoot/17_Panel_MineArea_Map_New(Clone)/GroundComps/";
        const string COUNTRY = "UI Root/MainScene/Modules/SKWindowManager/CountryMain(Clone)/";
        readonly GameFixture game;
        readonly int flips;
        public MineCountryTests(GameFixture game)
        {
            this.game = game;
            // xUnit builds a new instance for each test and calls Dispose after it, so the shared
            // setting is saved here and restored there each time.
            flips = game.Server.Settings.SigninFlips;
            // With no sign-in flips, that feature does not get in the way of the panels these
            // tests open.
            game.Server.Settings.SigninFlips = 0;
        }

        public void Dispose() => game.Server.Settings.SigninFlips = flips;

        static long Now => ServerState.Now();

        /// <summary>
        /// Default gold 50 and level 30; the money checks below assume the fixture's starting money
        /// of 1000.
        /// </summary>
        Character NewChar(string acc, int level = 30, int gold = 50) => game.NewAccountWithChar(acc, acc, level: level, gold: gold);

        Character Enter(string acc, int level = 30, int gold = 50, Action<Character> setup = null)
        {
            var c = NewChar(acc, level, gold);
            // setup runs on the server's character before the client enters, so the first load
            // already sees the change.
            setup?.Invoke(c);
            game.EnterMainScene(c);
            CloseNotices();
            return c;
        }

        /// The miner's place on the mine area's ground (other tests' miners may be there too).
        static GameObject Miner<T>(string ground, Func<T, bool> whose) where T : Component =>
            P.Find(ground + "MineArea").GetComponentsInChildren<T>().First(whose).gameObject;

        #region the new mine area (J56)
        [Fact]
        public void J56_ExploitARaisedMineAndTakeItsYield()
        {
            var c = Enter("mine01", level: 20);
            P.Click("Building_MineArea");
            Until(() => P.Find(MINE + "Anchor/SelfExploit/Label_Data") != null);
            // Each line of this label is checked as a whole; the middle value is the one that
            // drops from 3 to 2 after a rob later on.
            Assert.Equal("3\n3\n      [f5ea28]1", Text(MINE + "Anchor/SelfExploit/Label_Data"));
            P.Click(MINE + "Anchor/Button_Exploit");
            Assert.StartsWith("锡矿\n", Text(MINE + "ExploitPanel/Label_Data"));
            // one refresh for 20 gold (pay confirm) makes an iron mine; the next costs 40
            P.Click(MINE + "ExploitPanel/Button_Refresh");
            P.Click(PAY_OK);
            // The cost label turning to 40 marks the first refresh as done.
            Until(() => Text(MINE + "ExploitPanel/Label_CostGold") == "40");
            Assert.Equal("铁矿\n每次开采需要60分钟\n4200", Text(MINE + "ExploitPanel/Label_Data"));
            // 50 gold - 20 for the refresh = 30, and the mine is now level 1, the iron mine.
            Assert.Equal((30, 1), (c.Gold, c.MineLevel));
            // A two-second exploit keeps the test short; the finally block sets it back to 0 for
            // the other tests.
            game.Server.Settings.MineExploitSeconds = 2;
            try
            {
                P.Click(MINE + "ExploitPanel/Button_StartExploit");
                // Checks that a toast exists before reading it, since Until polls from the moment
                // of the click.
                Until(() => P.Find(TOAST) != null && Text(TOAST) == "开始开采！");
                Assert.StartsWith("2\n", Text(MINE + "Anchor/SelfExploit/Label_Data"));
                // when the time is up the panel takes the yield: (level 20 + 1) x 100 x iron's 2
                System.Threading.Thread.Sleep(2500);
                Until(() => ValvaVio_Caches.sCharData.mMoney == 1000 + 4200);
                // Taking the yield clears the end time and the mine level on the server: 1000 +
                // 4200 = 5200.
                Assert.Equal((0L, 0, 5200), (c.MineEndTs, c.MineLevel, c.Money));
            }
            finally { game.Server.Settings.MineExploitSeconds = 0; }
        }

        [Fact]
        public void J56_RobAnotherMinersMineInABattle()
        {
            var b = NewChar("mine02b", level: 25);
            // b is never entered; its mine runs 100000 past now at level 2, so it shows on a's
            // ground as a copper mine.
            lock (game.Server.State.Lock) { b.MineEndTs = Now + 100000; b.MineLevel = 2; }
            var a = Enter("mine02a", level: 25);
            P.Click("Building_MineArea");
            Until(() => P.Find(MINE + "Anchor/SelfExploit/Label_Data") != null);
            // Picks b's miner out of all miners on the shared ground by its character uid.
            UICamera.Click(Miner<KNewMineAreaCharData>(GROUND, d => d.mMineCharData.mChar_uid == b.CharUid));
            Until(() => P.Find(MINE + "RobPanel/Label_MineInfo") != null);
            // the miner's card: name, level, copper mine, 10 % of (25 + 1) x 100 x 3, robbed 0 of 5
            Assert.Equal("mine02b\n26\n铜矿\n       780银两\n       0/5", Text(MINE + "RobPanel/Label_MineInfo"));
            P.Click(MINE + "RobPanel/Button_Rob");
            bool won = PlayBattle() == SKBattleMain.WINNER_SELF;
            // A win gives a 1000 + 780 = 1780 and counts one rob and 780 lost on b; a loss changes
            // none of them.
            Assert.Equal((won ? 1780 : 1000, won ? 1 : 0, won ? 780 : 0), (a.Money, b.MineRobbed, b.MineLost));
            // the battle ends back in the mine area with one rob less
            Until(() => P.Find(MINE + "Anchor/SelfExploit/Label_Data") != null);
            // The middle value drops from 3 to 2 whether the battle was won or lost.
            Assert.Equal("3\n2\n      [f5ea28]1", Text(MINE + "Anchor/SelfExploit/Label_Data"));
        }
        #endregion

        #region the old mine area (J57)
        [Fact]
        public void J57_OldMineAreaOpensFromItsEntryAndRobsAMiner()
        {
            var b = NewChar("mine06b", level: 20);
            // Level 3 mine, shown below as the silver mine; 840 is 10 % of (20 + 1) x 100 x 4.
            lock (game.Server.State.Lock) { b.MineEndTs = Now + 200000; b.MineLevel = 3; }
            var a = Enter("mine06a", level: 20);
            // what a scene button would do: the panel and its ground loaded as the new area's are, then its entry
            var panel = KMainSceneManager.sLoadPanelModulePrefab(KMainSceneManager.ExtraPanelModule.MineArea, KCoreManager.inst.mMainSceneManager.mAllModuleParentGO, -100f).GetComponent<KMineAreaPanel>();
            var ground = KMainSceneManager.sLoadPanelModulePrefab(KMainSceneManager.ExtraPanelModule.MineAreaMap, KCoreManager.inst.mMainSceneManager.mBGUIRoot, -100f).transform.FindChild("GroundComps");
            // These fields are set by hand before OpenPanel, since it uses the connect panel, the
            // ground and the self miner wired here.
            panel.mConnectPanel = KCoreManager.sGetConnectPanel();
            panel.mMineAreaComps = ground.parent.gameObject;
            panel.mSelfMineAreaCharData = ground.FindChild("AreaCharData_0_Self").GetComponent<KMineAreaCharData>();
            panel.mOBJ_MineArea = ground.FindChild("MineArea").gameObject;
            panel.OpenPanel(null);
            const string OLD = "UI Root/MainScene/Modules/Panel_MineArea(Clone)/";
            // Waits until the label exists and is filled, since it appears before its text
            // arrives.
            Until(() => P.Find(OLD + "Label_SelfExploitData") != null && Text(OLD + "Label_SelfExploitData") != "");
            Assert.Equal("3\n3\n      [f5ea28]1", Text(OLD + "Label_SelfExploitData"));
            // Level 20 is shown as 21, wrapped in the level colour code.
            Assert.Equal("Lv:" + KGameDefine.LABEL_COLOR_LEVEL + "21[-]", Text(OLD + "SimpleCharInfo/Label_LV"));
            UICamera.Click(Miner<KMineAreaCharData>("UI Root/MainScene/BG_UIRoot/16_Panel_MineArea_Map(Clone)/GroundComps/", d => d.mMineCharData.mChar_uid == b.CharUid));
            Until(() => P.Find(OLD + "SubPanel_Rob/Anchor/offset/Label_HintData") != null);
            Assert.Equal("mine06b\n21\n银矿\n       840\n       0/5", Text(OLD + "SubPanel_Rob/Anchor/offset/Label_HintData"));
            P.Click(OLD + "SubPanel_Rob/Anchor/offset/Button_Rob");
            bool won = PlayBattle() == SKBattleMain.WINNER_SELF;
            // A rob use is counted whatever the outcome; money and b's rob count change only on a
            // win.
            Assert.Equal((won ? 1840 : 1000, won ? 1 : 0, 1), (a.Money, b.MineRobbed, a.MineRobUsed));
        }
        #endregion

        #region the country war (J58)
        [Fact]
        public void J58_JoinACountryAndTakeATownInBattle()
        {
            var c = Enter("ctry01", level: 30);
            P.Click("Building_TrainingRoom");
            // A character with no country first sees the country choice.
            Until(() => P.Find(COUNTRY + "CountryStart/Button_Wu") != null);
            P.Click(COUNTRY + "CountryStart/Button_Wu");
            P.Click(DIALOG + "/OkButton");
            Until(() => P.Find(COUNTRY + "Label_Country") != null && Text(COUNTRY + "Label_Country") == "吴国势力");
            // Choosing Wu stores country 1 on the server.
            Assert.Equal(1, c.Country);
            // Wu's home Jianye borders Wu commandery (29): its towns are open to attack
            P.Click(COUNTRY + "Map/Area_29");
            Until(() => P.Find(COUNTRY + "AreaTown/TownSmall/Town1/Label_Info") != null);
            Assert.Equal("吴郡领土", Text(COUNTRY + "AreaTown/Label_Title"));
            P.Click(COUNTRY + "AreaTown/TownSmall/Town1");
            Until(() => P.Find(COUNTRY + "AreaTown/TownBattle/Button_Attack") != null);
            // The clicked Town1 is titled with 2, and index 1 of area 29's towns below: the
            // display counts from 1.
            Assert.Equal("吴郡小城2", Text(COUNTRY + "AreaTown/TownBattle/Label_Title"));
            P.Click(COUNTRY + "AreaTown/TownBattle/Button_Attack");
            bool won = PlayBattle() == SKBattleMain.WINNER_SELF;
            // Area 29, town index 1 on the server map, the town attacked above.
            var town = game.Server.Actions.CountryMap(c.ServerIndex)[29][1];
            // A win gives the town to country 1 and this character; a loss leaves it at -1,
            // unowned.
            Assert.Equal(won ? (1, c.CharUid) : (-1, -1L), (town.Country, town.CharUid));
            // One attack is spent, leaving 4; a win adds 10 feat and sets the position to area 29.
            Assert.Equal((4, won ? 10 : 0, won ? 29 : -1), (c.AttCount, c.Feat, c.PosArea));
            // the war opens again with the map as the battle left it, the next battle waiting for the cool-down
            Until(() => P.Find(COUNTRY + "Label_PlayerBattle") != null && Text(COUNTRY + "Label_PlayerBattle").StartsWith("剩余征战次数: [ffff00]4"));
            Assert.Contains(won ? "我的城池:[ffff00]吴郡" : "我的城池:[ffff00]无", Text(COUNTRY + "Label_PlayerInfo"));
            Assert.StartsWith("(冷却中", Text(COUNTRY + "Label_BattleCD"));
            // The client's cached map must agree with the server's town owner.
            Assert.Equal(won ? 1 : -1, Sky_Caches.country.GetCountryAreaArr()[29].townArr[1].country_id);
            // One war log entry is kept after the battle, won or lost.
            Assert.Single(c.CountryLogs);
        }

        [Fact]
        public void J58_TheOpenWarRefreshesItselfInTheBackground()
        {
            // Already in country 0 with its entry time set to now, so the window opens on the map
            // and not the choice.
            var c = Enter("ctry05", level: 30, setup: x => { x.Country = 0; x.EnterTime = Now; });
            P.Click("Building_TrainingRoom");
            Until(() => P.Find(COUNTRY + "Map/Area_18/name") != null);
            Assert.Equal("梓潼", Text(COUNTRY + "Map/Area_18/name"));
            var map = game.Server.Actions.CountryMap(c.ServerIndex);
            // Area 18's towns go to country 0 on the server only; the client must pick this up
            // without any click.
            lock (game.Server.State.Lock) foreach (var t in map[18]) { t.Country = 0; t.CharUid = 0; }
            // Up to 40 seconds for the open window's own refresh to bring the change in.
            Until(() => Sky_Caches.country.GetCountryAreaArr()[18].GetControlCountryID() == 0, 40f);
            // Country 0's flag sprite is shu_f.
            Assert.Equal("shu_f", P.Find(COUNTRY + "Map/Area_18/flag").GetComponent<UISprite>().spriteName);
            // The towns go back to -1 so the shared map is as other tests expect.
            lock (game.Server.State.Lock) foreach (var t in map[18]) { t.Country = -1; t.CharUid = -1; }
        }
        #endregion
    }
}
