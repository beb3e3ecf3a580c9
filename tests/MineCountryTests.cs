using System;
using System.Linq;
using System.Text.Json.Nodes;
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
        const string MINE = "UI Root/MainScene/Modules/Panel_MineArea_New(Clone)/";
        const string GROUND = "UI Root/MainScene/BG_UIRoot/17_Panel_MineArea_Map_New(Clone)/GroundComps/";
        const string COUNTRY = "UI Root/MainScene/Modules/SKWindowManager/CountryMain(Clone)/";
        readonly GameFixture game;
        readonly int flips;
        public MineCountryTests(GameFixture game)
        {
            this.game = game;
            flips = game.Server.Settings.SigninFlips;
            game.Server.Settings.SigninFlips = 0;
        }

        public void Dispose() => game.Server.Settings.SigninFlips = flips;

        static long Now => ServerState.Now();

        static string Refused(JsonObject ans) => Json.Int(ans["err_code"]) == ErrCode.NONE ? null : Json.Str(ans["err_message"]);

        JsonObject Battle(Character c, BattleType type, string fields) => Post(c, NetAction.GAME_BATTLE_START, "{\"battle_type\":" + (int)type + "," + fields + "}");

        Character NewChar(string acc, int level = 30, int gold = 50) => game.NewAccountWithChar(acc, acc, level: level, gold: gold);

        Character Enter(string acc, int level = 30, int gold = 50, Action<Character> setup = null)
        {
            var c = NewChar(acc, level, gold);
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
            Assert.Equal("3\n3\n      [f5ea28]1", Text(MINE + "Anchor/SelfExploit/Label_Data"));
            P.Click(MINE + "Anchor/Button_Exploit");
            Assert.StartsWith("锡矿\n", Text(MINE + "ExploitPanel/Label_Data"));
            // one refresh for 20 gold (pay confirm) makes an iron mine; the next costs 40
            P.Click(MINE + "ExploitPanel/Button_Refresh");
            P.Click(PAY_OK);
            Until(() => Text(MINE + "ExploitPanel/Label_CostGold") == "40");
            Assert.Equal("铁矿\n每次开采需要60分钟\n4200", Text(MINE + "ExploitPanel/Label_Data"));
            Assert.Equal((30, 1), (c.Gold, c.MineLevel));
            game.Server.Settings.MineExploitSeconds = 2;
            try
            {
                P.Click(MINE + "ExploitPanel/Button_StartExploit");
                Until(() => P.Find(TOAST) != null && Text(TOAST) == "开始开采！");
                Assert.Equal((1, 1), (c.MineExploitUsed, c.QuestCounts[(int)KDailyPanel.QuestType.MineExploit]));
                Assert.StartsWith("2\n", Text(MINE + "Anchor/SelfExploit/Label_Data"));
                // when the time is up the panel takes the yield: (level 20 + 1) x 100 x iron's 2
                System.Threading.Thread.Sleep(2500);
                Until(() => ValvaVio_Caches.sCharData.mMoney == 1000 + 4200);
                Assert.Equal((0L, 0, 5200), (c.MineEndTs, c.MineLevel, c.Money));
            }
            finally { game.Server.Settings.MineExploitSeconds = 0; }
        }

        [Fact]
        public void J56_RobAnotherMinersMineInABattle()
        {
            var b = NewChar("mine02b", level: 25);
            lock (game.Server.State.Lock) { b.MineEndTs = Now + 100000; b.MineLevel = 2; }
            var a = Enter("mine02a", level: 25);
            P.Click("Building_MineArea");
            Until(() => P.Find(MINE + "Anchor/SelfExploit/Label_Data") != null);
            UICamera.Click(Miner<KNewMineAreaCharData>(GROUND, d => d.mMineCharData.mChar_uid == b.CharUid));
            Until(() => P.Find(MINE + "RobPanel/Label_MineInfo") != null);
            // the miner's card: name, level, copper mine, 10 % of (25 + 1) x 100 x 3, robbed 0 of 5
            Assert.Equal("mine02b\n26\n铜矿\n       780银两\n       0/5", Text(MINE + "RobPanel/Label_MineInfo"));
            P.Click(MINE + "RobPanel/Button_Rob");
            bool won = PlayBattle() == SKBattleMain.WINNER_SELF;
            Assert.Equal((won ? 1780 : 1000, won ? 1 : 0, won ? 780 : 0), (a.Money, b.MineRobbed, b.MineLost));
            // the battle ends back in the mine area with one rob less
            Until(() => P.Find(MINE + "Anchor/SelfExploit/Label_Data") != null);
            Assert.Equal("3\n2\n      [f5ea28]1", Text(MINE + "Anchor/SelfExploit/Label_Data"));
        }

        [Fact]
        public void MineRobsAreCountedThenPaidThenRefused()
        {
            var a = NewChar("mine03a", gold: 25);
            var m = NewChar("mine03m");
            lock (game.Server.State.Lock) m.MineEndTs = Now + 600;
            string Rob(Character t) => Refused(Battle(a, BattleType.NEW_MINE_ROB, "\"op_uid\":" + t.CharUid + ",\"is_npc\":0,\"seed\":0,\"mine_index\":0"));
            Assert.Equal("不能掠夺自己的矿山", Rob(a));
            for (int i = 0; i < GameActions.MINE_ROB_TIMES; i++) Assert.Null(Rob(m));
            Assert.Equal(25, a.Gold);
            // then VIP level + 1 robs at 10 gold each
            Assert.Null(Rob(m));
            Assert.Equal((15, "今日掠夺次数已用完。"), (a.Gold, Rob(m)));
            lock (game.Server.State.Lock) { a.VipLevel = 1; a.Gold = 5; }
            Assert.Equal("元宝不足", Rob(m));
            lock (game.Server.State.Lock) a.Gold = 100;
            Assert.Null(Rob(m));
            Assert.Equal((90, "今日掠夺次数已用完。"), (a.Gold, Rob(m)));
        }

        [Fact]
        public void AMineIsRobbableOnlyWhileExploitedUndefendedAndNotRobbedOut()
        {
            var a = NewChar("mine04a", gold: 100);
            var m = NewChar("mine04m", gold: 100);
            string Rob() => Refused(Battle(a, BattleType.MINE_ROB, "\"op_uid\":" + m.CharUid));
            Assert.Equal("该矿山已结束开采", Rob());
            Assert.Null(Refused(Post(m, NetAction.NewMineArea_StartExploit, "{}")));
            Assert.Null(Refused(Post(m, NetAction.NewMineArea_AddBuff, "{}")));
            Assert.Equal((80, true), (m.Gold, m.MineBuffEndTs > Now));
            Assert.Equal("防护仍在生效中", Refused(Post(m, NetAction.NewMineArea_AddBuff, "{}")));
            Assert.Equal("该矿山处于防护中", Rob());
            lock (game.Server.State.Lock) { m.MineBuffEndTs = 0; m.MineRobbed = 5; }
            Assert.Equal("该矿山被掠夺次数已满", Rob());
            lock (game.Server.State.Lock) m.MineRobbed = 4;
            Assert.Null(Rob());
            // a won rob takes 10 % of the yield, which the miner then misses
            var start = Battle(a, BattleType.MINE_ROB, "\"op_uid\":" + m.CharUid);
            long seed = Json.Long(start["battle_data"]["seed"]);
            var result = Post(a, NetAction.GAME_BATTLE_RESULT, "{\"battle_type\":" + (int)BattleType.MINE_ROB + ",\"op_uid\":" + m.CharUid + ",\"seed\":" + seed + ",\"is_win\":1}");
            Assert.Equal(310, Json.Int(result["result_data"]["get_money"]));
            Assert.Equal((1310, 5, 310), (a.Money, m.MineRobbed, m.MineLost));
            Assert.Equal("开采尚未结束", Refused(Post(m, NetAction.NewMineArea_GetAward, "{}")));
            lock (game.Server.State.Lock) m.MineEndTs = Now - 1;
            var award = Post(m, NetAction.NewMineArea_GetAward, "{}");
            Assert.Equal(("矿区#0;2790", 3790), (Json.Str(award["award"]), m.Money));
            Assert.Equal("没有可领取的收益", Refused(Post(m, NetAction.NewMineArea_GetAward, "{}")));
        }

        [Fact]
        public void MineExploitsRefreshesAndNpcRobsFollowTheirRules()
        {
            var c = NewChar("mine05", level: 10, gold: 70);
            Assert.Null(Refused(Post(c, NetAction.NewMineArea_RefreshMine, "{}")));
            Assert.Null(Refused(Post(c, NetAction.NewMineArea_RefreshMine, "{}")));
            Assert.Equal((2, 2, 10), (c.MineLevel, c.MineRefreshUsed, c.Gold));
            Assert.Equal("元宝不足", Refused(Post(c, NetAction.NewMineArea_RefreshMine, "{}")));
            lock (game.Server.State.Lock) c.Gold = 20;
            Assert.Null(Refused(Post(c, NetAction.REFRESH_EXPLOT_LEVEL, "{\"max\":1}")));
            Assert.Equal((4, 0), (c.MineLevel, c.Gold));
            Assert.Equal("开采数量已达上限。", Refused(Post(c, NetAction.NewMineArea_RefreshMine, "{\"max\":1}")));
            for (int i = 0; i < GameActions.MINE_EXPLOIT_NUM; i++)
            {
                Assert.Null(Refused(Post(c, NetAction.START_EXPLOIT, "{}")));
                Assert.Equal("矿山正在开采中", Refused(Post(c, NetAction.START_EXPLOIT, "{}")));
                lock (game.Server.State.Lock) c.MineEndTs = Now - 1;
                Assert.Null(Refused(Post(c, NetAction.GET_EXPLOIT_MONEY, "{}")));
            }
            // gold mine (11 x 100 x 6), then tin twice; the day's exploits are then used up
            Assert.Equal(1000 + 6600 + 1100 + 1100, c.Money);
            Assert.Equal("今日开采次数已用完。", Refused(Post(c, NetAction.START_EXPLOIT, "{}")));
            // the new area deals NPC mines; robbing one fights its enemies and a win takes 10 % of its yield
            var area = Post(c, NetAction.Get_NewMineAreaData, "{}");
            var npc = area["area_other_mchar_data"].AsArray().Last().AsObject();
            Assert.Equal((0L, GameActions.NPC_MINES), (Json.Long(npc["char_uid"]), area["area_other_mchar_data"].AsArray().Count(n => Json.Long(n["char_uid"]) == 0)));
            var start = Battle(c, BattleType.NEW_MINE_ROB, "\"op_uid\":0,\"is_npc\":1,\"seed\":" + npc["seed"] + ",\"mine_index\":" + npc["mine_level"]);
            Assert.Equal(npc["hero_arr"].AsArray().Count, start["battle_data"]["op_list"]["hero_list"].AsArray().Count);
            var result = Post(c, NetAction.GAME_BATTLE_RESULT, "{\"battle_type\":" + (int)BattleType.NEW_MINE_ROB + ",\"is_npc\":1,\"seed\":" + Json.Long(start["battle_data"]["seed"]) + ",\"is_win\":1}");
            int level = Json.Int(npc["mine_level"]), npcLevel = Json.Int(npc["char_level"]);
            int[] ratio = { 1, 2, 3, 4, 6 };
            Assert.Equal((npcLevel + 1) * 100 * ratio[level] / 10, Json.Int(result["result_data"]["get_money"]));
            Assert.Equal(1, c.NpcMines.Single(m => m.Seed == Json.Long(npc["seed"])).Robbed);
        }
        #endregion

        #region the old mine area (J57)
        [Fact]
        public void J57_OldMineAreaOpensFromItsEntryAndRobsAMiner()
        {
            var b = NewChar("mine06b", level: 20);
            lock (game.Server.State.Lock) { b.MineEndTs = Now + 200000; b.MineLevel = 3; }
            var a = Enter("mine06a", level: 20);
            // what a scene button would do: the panel and its ground loaded as the new area's are, then its entry
            var panel = KMainSceneManager.sLoadPanelModulePrefab(KMainSceneManager.ExtraPanelModule.MineArea, KCoreManager.inst.mMainSceneManager.mAllModuleParentGO, -100f).GetComponent<KMineAreaPanel>();
            var ground = KMainSceneManager.sLoadPanelModulePrefab(KMainSceneManager.ExtraPanelModule.MineAreaMap, KCoreManager.inst.mMainSceneManager.mBGUIRoot, -100f).transform.FindChild("GroundComps");
            panel.mConnectPanel = KCoreManager.sGetConnectPanel();
            panel.mMineAreaComps = ground.parent.gameObject;
            panel.mSelfMineAreaCharData = ground.FindChild("AreaCharData_0_Self").GetComponent<KMineAreaCharData>();
            panel.mOBJ_MineArea = ground.FindChild("MineArea").gameObject;
            panel.OpenPanel(null);
            const string OLD = "UI Root/MainScene/Modules/Panel_MineArea(Clone)/";
            Until(() => P.Find(OLD + "Label_SelfExploitData") != null && Text(OLD + "Label_SelfExploitData") != "");
            Assert.Equal("3\n3\n      [f5ea28]1", Text(OLD + "Label_SelfExploitData"));
            Assert.Equal("Lv:" + KGameDefine.LABEL_COLOR_LEVEL + "21[-]", Text(OLD + "SimpleCharInfo/Label_LV"));
            UICamera.Click(Miner<KMineAreaCharData>("UI Root/MainScene/BG_UIRoot/16_Panel_MineArea_Map(Clone)/GroundComps/", d => d.mMineCharData.mChar_uid == b.CharUid));
            Until(() => P.Find(OLD + "SubPanel_Rob/Anchor/offset/Label_HintData") != null);
            Assert.Equal("mine06b\n21\n银矿\n       840\n       0/5", Text(OLD + "SubPanel_Rob/Anchor/offset/Label_HintData"));
            P.Click(OLD + "SubPanel_Rob/Anchor/offset/Button_Rob");
            bool won = PlayBattle() == SKBattleMain.WINNER_SELF;
            Assert.Equal((won ? 1840 : 1000, won ? 1 : 0, 1), (a.Money, b.MineRobbed, a.MineRobUsed));
        }
        #endregion

        #region the country war (J58)
        [Fact]
        public void J58_JoinACountryAndTakeATownInBattle()
        {
            var c = Enter("ctry01", level: 30);
            P.Click("Building_TrainingRoom");
            Until(() => P.Find(COUNTRY + "CountryStart/Button_Wu") != null);
            P.Click(COUNTRY + "CountryStart/Button_Wu");
            P.Click(DIALOG + "/OkButton");
            Until(() => P.Find(COUNTRY + "Label_Country") != null && Text(COUNTRY + "Label_Country") == "吴国势力");
            Assert.Equal(1, c.Country);
            // Wu's home Jianye borders Wu commandery (29): its towns are open to attack
            P.Click(COUNTRY + "Map/Area_29");
            Until(() => P.Find(COUNTRY + "AreaTown/TownSmall/Town1/Label_Info") != null);
            Assert.Equal("吴郡领土", Text(COUNTRY + "AreaTown/Label_Title"));
            P.Click(COUNTRY + "AreaTown/TownSmall/Town1");
            Until(() => P.Find(COUNTRY + "AreaTown/TownBattle/Button_Attack") != null);
            Assert.Equal("吴郡小城2", Text(COUNTRY + "AreaTown/TownBattle/Label_Title"));
            P.Click(COUNTRY + "AreaTown/TownBattle/Button_Attack");
            bool won = PlayBattle() == SKBattleMain.WINNER_SELF;
            var town = game.Server.Actions.CountryMap(c.ServerIndex)[29][1];
            Assert.Equal(won ? (1, c.CharUid) : (-1, -1L), (town.Country, town.CharUid));
            Assert.Equal((4, won ? 10 : 0, won ? 29 : -1), (c.AttCount, c.Feat, c.PosArea));
            // the war opens again with the map as the battle left it, the next battle waiting for the cool-down
            Until(() => P.Find(COUNTRY + "Label_PlayerBattle") != null && Text(COUNTRY + "Label_PlayerBattle").StartsWith("剩余征战次数: [ffff00]4"));
            Assert.Contains(won ? "我的城池:[ffff00]吴郡" : "我的城池:[ffff00]无", Text(COUNTRY + "Label_PlayerInfo"));
            Assert.StartsWith("(冷却中", Text(COUNTRY + "Label_BattleCD"));
            Assert.Equal(won ? 1 : -1, Sky_Caches.country.GetCountryAreaArr()[29].townArr[1].country_id);
            Assert.Single(c.CountryLogs);
        }

        [Fact]
        public void TownBattlesKeepToRoadsCountsAndCoolDown()
        {
            var a = NewChar("ctry02a");
            var b = NewChar("ctry02b");
            string Attack(Character c, int area, int town, bool repulse = false) =>
                Refused(Battle(c, BattleType.COUNTRY_TOWN, "\"area_id\":" + area + ",\"town_id\":" + town + ",\"seed\":7,\"is_repulse\":" + (repulse ? "true" : "false")));
            Assert.Equal("请先加入势力", Attack(a, 24, 0));
            Assert.Null(Refused(Post(a, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":0}")));
            Assert.Null(Refused(Post(b, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":0}")));
            Assert.Equal("道路阻断，无法攻打该领土", Attack(a, 0, 0));
            var map = game.Server.Actions.CountryMap(0);
            lock (game.Server.State.Lock) { map[18][2].Country = 0; map[18][2].CharUid = b.CharUid; b.PosArea = 18; b.PosTown = 2; }
            Assert.Equal("不能攻打本势力的城池", Attack(a, 18, 2));
            Assert.Equal("该城池没有守将", Attack(a, 24, 0, repulse: true));
            Assert.Null(Attack(a, 18, 0));
            Assert.Equal((4, "征战冷却中"), (a.AttCount, Attack(a, 18, 0)));
            lock (game.Server.State.Lock) { a.AttTime = 0; a.AttCount = 0; }
            Assert.Equal("征战次数不足", Attack(a, 18, 0));
            // buying battles and clearing the cool-down need VIP levels
            Assert.Equal("需要更高VIP等级才能购买", Refused(Post(a, NetAction.COUNTRY_BUY_COUNT, "{}")));
            Assert.Equal("VIP等级不足，不能购买！", Refused(Post(a, NetAction.COUNTRY_BUY_CLEAR, "{}")));
            lock (game.Server.State.Lock) { a.VipLevel = 2; a.AttTime = Now; }
            Assert.Null(Refused(Post(a, NetAction.COUNTRY_BUY_COUNT, "{}")));
            Assert.Null(Refused(Post(a, NetAction.COUNTRY_BUY_CLEAR, "{}")));
            Assert.Equal((1, 0L, 50 - 5 - 10), (a.AttCount, a.AttTime, a.Gold));
        }

        [Fact]
        public void TownOutcomesMoveOwnersControlFeatsAndLogs()
        {
            var a = NewChar("ctry03a");
            var b = NewChar("ctry03b");
            Post(a, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":2}");
            Post(b, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":3}");
            var map = game.Server.Actions.CountryMap(0);
            // Qun's b guards a town of Chenliu (15), next to Wei's home Xuchang
            lock (game.Server.State.Lock) { map[15][0].Country = 3; map[15][0].CharUid = b.CharUid; b.PosArea = 15; b.PosTown = 0; }
            JsonObject Fight(string fields, bool win)
            {
                lock (game.Server.State.Lock) a.AttTime = 0;
                var start = Battle(a, BattleType.COUNTRY_TOWN, fields);
                Assert.Null(Refused(start));
                return Post(a, NetAction.GAME_BATTLE_RESULT, "{\"battle_type\":" + (int)BattleType.COUNTRY_TOWN + "," + fields + ",\"seed\":" + Json.Long(start["battle_data"]["seed"]) + ",\"is_win\":" + (win ? 1 : 0) + "}");
            }
            Fight("\"area_id\":15,\"town_id\":0,\"is_repulse\":true", false);
            Assert.Equal((3, b.CharUid, 0), (map[15][0].Country, map[15][0].CharUid, a.Feat));
            // a won repulse leaves the town to its country, unguarded
            Fight("\"area_id\":15,\"town_id\":0,\"is_repulse\":true", true);
            Assert.Equal((3, 0L, -1, 10), (map[15][0].Country, map[15][0].CharUid, b.PosArea, a.Feat));
            Assert.Equal("ctry03a击退你驻守的陈留小城1，你失去了城池。", b.CountryLogs.Last().Content);
            // two won attacks: a guards the second town, gives the first up, and Wei holds 2 of Chenliu's 3 points
            var won = Fight("\"area_id\":15,\"town_id\":0,\"is_repulse\":false", true);
            Assert.Equal((10, 310), (Json.Int(won["result_data"]["add_feat"]), Json.Int(won["result_data"]["get_money"])));
            Fight("\"area_id\":15,\"town_id\":1,\"is_repulse\":false", true);
            Assert.Equal((2, 0L, 2, a.CharUid), (map[15][0].Country, map[15][0].CharUid, map[15][1].Country, map[15][1].CharUid));
            Assert.Equal((1, 30), (a.Official, a.Feat));
            var entrance = Post(a, NetAction.COUNTRY_ENTRANCE, "{}");
            Assert.Equal(2, Json.Int(entrance["map_data"][15]["country_id"]));
            Assert.Equal("2,0,1,0,2", Json.Str(entrance["country_area_status"][2]));
            Assert.Equal(15, Json.Int(entrance["user_data"]["pos_area_id"]));
            var logs = Post(a, NetAction.COUNTRY_SELF_OFFICIAL, "{}")["log_list"].AsArray();
            Assert.Equal(4, logs.Count);
            Assert.Equal("你攻打了陈留小城2，胜利！", Json.Str(logs[3]["content"]));
            Assert.Equal(game.Server.State.Replays.Count.ToString(), Json.Str(logs[3]["data"]));
            Assert.Equal(a.CharUid, Json.Long(Post(a, NetAction.COUNTRY_OFFICIAL_LIST, "{}")["official_list"][0]["char_uid"]));
            // an unguarded town of one's own country may be garrisoned
            Assert.Null(Refused(Post(a, NetAction.COUNTRY_TOWN_GARRISON, "{\"area_id\":15,\"town_id\":0}")));
            Assert.Equal((a.CharUid, 0L, 0), (map[15][0].CharUid, map[15][1].CharUid, a.PosTown));
        }

        [Fact]
        public void ChangingCountryCostsGoldWaitsAndBarsTheOldCountry()
        {
            var c = NewChar("ctry04", level: 4, gold: 100);
            Assert.Equal("势力不存在", Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":4}")));
            Assert.Null(Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":1}")));
            Assert.Equal("你已在该势力", Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":1}")));
            Assert.Equal("变更势力冷却中", Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":2}")));
            lock (game.Server.State.Lock) { c.EnterTime = 0; c.Official = 1; c.Feat = 25; }
            // a change costs the rank's change_cost_rate (20) x level, and drops rank and feats
            Assert.Null(Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":2}")));
            Assert.Equal((2, 1, 20, 0, 0), (c.Country, c.LastCountry, c.Gold, c.Official, c.Feat));
            lock (game.Server.State.Lock) c.EnterTime = 0;
            Assert.Equal("离开的势力在冷却时间内不能再加入", Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":1}")));
            lock (game.Server.State.Lock) c.Gold = 39;
            Assert.Equal("元宝不足", Refused(Post(c, NetAction.COUNTRY_SELECT_COUNTRY, "{\"country_id\":3}")));
        }

        [Fact]
        public void J58_TheOpenWarRefreshesItselfInTheBackground()
        {
            var c = Enter("ctry05", level: 30, setup: x => { x.Country = 0; x.EnterTime = Now; });
            P.Click("Building_TrainingRoom");
            Until(() => P.Find(COUNTRY + "Map/Area_18/name") != null);
            Assert.Equal("梓潼", Text(COUNTRY + "Map/Area_18/name"));
            var map = game.Server.Actions.CountryMap(c.ServerIndex);
            lock (game.Server.State.Lock) foreach (var t in map[18]) { t.Country = 0; t.CharUid = 0; }
            Until(() => Sky_Caches.country.GetCountryAreaArr()[18].GetControlCountryID() == 0, 40f);
            Assert.Equal("shu_f", P.Find(COUNTRY + "Map/Area_18/flag").GetComponent<UISprite>().spriteName);
            lock (game.Server.State.Lock) foreach (var t in map[18]) { t.Country = -1; t.CharUid = -1; }
        }
        #endregion
    }
}
