using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 16: AoYi treasures (J59), clips and robbing (J60), and the worn AoYi in battle (J44).
    public class TreasureTests : IClassFixture<GameFixture>
    {
        const string MAIN = "UI Root/MainScene/Modules/SKWindowManager/TreasureMain(Clone)/";
        const string INFO = MAIN + "TreasureInfo/";
        const string CLIPS = "UI Root/MainScene/Modules/SKWindowManager/TreasureClipMain(Clone)/";
        const int ELITE_ALL = 13, FIRE = 6, EARTH = 7, METAL = 3;
        readonly GameFixture game;
        public TreasureTests(GameFixture game) { this.game = game; }

        /// A label's text without its colour codes.
        static string Text(string path) => Plain(Ui.Text(path));

        /// A character past the treasure gates with the starting bag (a fire and a metal AoYi, two small stives,
        /// four of the five clips of the five-element spirit).
        Character NewChar(string acc, int money = 1000)
        {
            var c = game.NewAccountWithChar(acc, acc, level: 25);
            c.Money = money;
            game.Server.Actions.Bag(c);
            return c;
        }

        TreasureItem Trea(Character c, int listId) => c.Treasures.FirstOrDefault(t => t.ListId == listId);

        void OpenAoYi(Character c)
        {
            game.EnterMainScene(c);
            P.Click("Button_Aoyi");
            Until(() => P.Find(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid1") != null);
        }

        [Fact]
        public void J59_TheAoYiWindowEquipsAndAdvancesATreasure()
        {
            var c = NewChar("trea01", money: 5000);
            c.Treasures.Add(new TreasureItem { ListId = 4, TId = ELITE_ALL });
            OpenAoYi(c);
            P.Click(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid1");
            Until(() => P.Find(INFO + "Main/Label_Name") != null);
            Assert.Equal("火之奥义+0", Text(INFO + "Main/Label_Name"));
            Assert.Equal("装备", Text(INFO + "Main/Button_0/Label"));
            P.Click(INFO + "Main/Button_0");
            // worn in the fire slot of the five elements
            Until(() => P.Find(INFO + "Main/Label_Name") == null && Trea(c, -1)?.TId == FIRE);
            Assert.True(P.Find(MAIN + "FiveElement/0/Stone") != null && P.Find(MAIN + "FiveElement/1/Stone") == null);
            P.Click(MAIN + "FiveElement/0");
            Assert.Equal("卸下", Text(INFO + "Main/Button_0/Label"));

            // advance: the five-element spirit and 2000 money for +1
            P.Click(INFO + "Main/Button_2");
            Assert.Equal("1/1", Text(INFO + "Main/Materials/Material_0/BottomLabel/Label"));
            P.Click(INFO + "Main/Button_1");
            Until(() => Trea(c, -1).Grade == 1);
            Until(() => Text(INFO + "Main/Label_Grade") == "进阶: +1/+5");
            Assert.Null(Trea(c, 4));
            Assert.Equal(3000, c.Money);
            Assert.Equal("0/2", Text(INFO + "Main/Materials/Material_0/BottomLabel/Label"));
            // +2 wants two spirits
            P.Click(INFO + "Main/Button_1");
            Assert.Equal("材料不足。", Text(TOAST));
            Assert.Equal(1, Trea(c, -1).Grade);
        }

        [Fact]
        public void J59_IncreaseFeedsMaterialsByTheLevelTableUpToTheGradesCap()
        {
            // the card's increase frame has no button in the files: its entry is called as a button would
            var c = NewChar("trea02", money: 5000);
            OpenAoYi(c);
            P.Click(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid2");
            Until(() => P.Find(INFO + "Main/Label_Name") != null);
            P.Find(MAIN + "TreasureInfo").GetComponent<SKTreasureInfo>().InitIncreaseFrame();
            Until(() => P.Find(INFO + "Package/Button_OneKeyAdd") != null);
            P.Click(INFO + "Package/Button_OneKeyAdd");
            // the two small stives: 2 x 100 exp for 10 money each
            Assert.Equal("+200", Text(INFO + "Main/Label_ExpAdd"));
            Assert.Equal("2000", Text(INFO + "Main/MoneyCost/Label_Cost"));
            P.Click(INFO + "Package/Button_Increase");
            Until(() => Trea(c, 1).Level == 1);
            Assert.Equal(100, Trea(c, 1).Exp);
            Assert.Equal(3000, c.Money);
            Assert.Equal(2, c.Treasures.Count);

            // the rules: the cap of the grade, money, materials
            string Inc(params int[] mats) => Error(Post(c, NetAction.GET_TREASURE_INCREASE, "{\"list_id\":1,\"list_arr\":[" + string.Join(",", mats) + "]}"));
            c.Treasures.Add(new TreasureItem { ListId = 2, TId = ELITE_ALL });
            c.Money = 100;
            Assert.Equal("铜钱不足", Inc(2));
            Assert.Equal("材料错误", Inc(1));
            c.Money = 100000;
            Assert.Equal("", Inc(2));
            Assert.Equal(4, Trea(c, 1).Level);
            Assert.Equal(0, Trea(c, 1).Exp);
            c.Treasures.Add(new TreasureItem { ListId = 2, TId = 0 });
            Assert.Equal("已达到本阶等级上限，请先进阶。", Inc(2));
        }

        [Fact]
        public void J59_EquipSwapsBySlotAndSortOutRenumbersTheList()
        {
            var c = NewChar("trea03");
            c.Treasures.Add(new TreasureItem { ListId = 7, TId = FIRE, Grade = 2 });
            Assert.Equal("只有奥义可以装备", Error(Post(c, NetAction.GET_TREASURE_EQUIPT, "{\"list_id\":2}")));
            var a = Post(c, NetAction.GET_TREASURE_EQUIPT, "{\"list_id\":0}");
            Assert.Equal(-1, Json.Int(a["insert_id"]));
            // another fire AoYi takes the slot; the worn one goes to its place in the list
            Post(c, NetAction.GET_TREASURE_EQUIPT, "{\"list_id\":7}");
            Assert.Equal((2, 0), (Trea(c, -1).Grade, Trea(c, 7).Grade));
            // taking it off puts it at the first free place
            Assert.Equal(0, Json.Int(Post(c, NetAction.GET_TREASURE_EQUIPT, "{\"list_id\":-1}")["insert_id"]));

            var s = Post(c, NetAction.TREASURE_SORT_OUT);
            Assert.True(Json.Int(s["change"]) == 1);
            Assert.Equal(new[] { FIRE, FIRE, METAL, 0, 0 }, ((JsonArray)s["list"]).Select(t => Json.Int(t["t_id"])).ToArray());
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, c.Treasures.Select(t => t.ListId).OrderBy(i => i).ToArray());
            Assert.True(Json.Int(Post(c, NetAction.TREASURE_SORT_OUT)["change"]) == 0);
        }

        [Fact]
        public void J60_TheClipWindowRobsAnNpcThroughABattleAndCombines()
        {
            var c = NewChar("trea04");
            game.Server.Actions.Worn(c, 0, GameActions.PART_HERO).Level = 30;
            game.EnterMainScene(c);
            P.Click("Building_RobAoYiClip");
            Until(() => P.Find(CLIPS + "Treasure/Label_Name") != null && Text(CLIPS + "Treasure/Label_Name") == "五行精魄");
            Assert.Equal("0", Text(CLIPS + "Treasure/Clip_4/BottomLabel/Label"));
            P.Click(CLIPS + "Button_Combine");
            Assert.Equal("残卷尚未集齐，无法合成。", Text(TOAST));

            // the missing clip: rob it
            P.Click(CLIPS + "Treasure/Clip_4");
            Assert.Equal("五行精魄残卷五", Text("UI Root/ConnectPanel/Evdevan_GotInvenInfo/Anchor/GotInvenInfo/Frame/Label_Name"));
            P.Click("Button_OK");
            Until(() => P.Find(CLIPS + "Battle/List/Player_3/Button_Rob") != null);
            Assert.Equal("5/5", Text(CLIPS + "Battle/Label_ActionNum"));
            Assert.Equal("抢夺几率：极高", Text(CLIPS + "Battle/List/Player_0/Label_Rate"));
            P.Click(CLIPS + "Battle/List/Player_0/Button_Rob");
            Until(() => SKBattleDataManager.sGetInst().battleMain?.battleManager != null, 20f);
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 300f);
            Assert.NotNull(P.Find("ResultWin"));
            Assert.Equal(58, c.AP);
            Assert.Equal(1, c.Clips[40]);
            // back to the clip window, which combines now
            P.Click("UI Root/Battle/MenuResult/Menu/Button_OK");
            Until(() => P.Find(CLIPS + "Treasure/Clip_4/BottomLabel/Label") != null, 40f);
            Assert.Equal("1", Text(CLIPS + "Treasure/Clip_4/BottomLabel/Label"));
            P.Click(CLIPS + "Button_Combine");
            Until(() => Text(CLIPS + "Treasure/Clip_0/BottomLabel/Label") == "0");
            Assert.Contains(c.Treasures, t => t.TId == ELITE_ALL);
            Assert.Equal(0, c.Clips[36]);
        }

        [Fact]
        public void J60_AWonRobOfAPlayerMovesTheClipUnlessTheVictimIsProtected()
        {
            var robber = NewChar("trea05");
            var victim = NewChar("trea05v");
            victim.Clips[0] = 1;
            var list = (JsonArray)Post(robber, NetAction.GET_TREASURE_CLIP_BATTLE_LIST, "{\"clip_id\":0}")["list"];
            Assert.Equal(4, list.Count);
            Assert.Equal(victim.CharUid, Json.Long(list[0]["char_uid"]));
            Assert.True(list.Skip(1).All(n => Json.Int(n["is_npc"]) == 1));

            JsonObject Rob(Character op) => Post(robber, NetAction.GAME_BATTLE_START,
                "{\"battle_type\":12,\"clip_id\":0,\"is_npc\":false,\"seed\":0,\"op_uid\":" + op.CharUid + "}");
            JsonObject Result(JsonObject start, int win) => Post(robber, NetAction.GAME_BATTLE_RESULT,
                "{\"battle_type\":12,\"clip_id\":0,\"is_npc\":false,\"op_uid\":" + victim.CharUid + ",\"seed\":" + start["battle_data"]["seed"] + ",\"is_win\":" + win + "}");

            // protection: 20 gold, and robbers are turned away
            var poor = NewChar("trea05p");
            poor.Gold = 5;
            Assert.Equal("元宝不足", Error(Post(poor, NetAction.TREASURE_CLIP_SAFE_BUY)));
            Assert.True(Json.Long(Post(victim, NetAction.TREASURE_CLIP_SAFE_BUY)["safe_time"]) > ServerState.Now());
            Assert.Equal(30, victim.Gold);
            Assert.Equal("对方处于保护中，无法抢夺。", Error(Rob(victim)));

            // robbing a player ends the robber's own protection; a lost rob moves nothing, a won one the clip
            victim.TreaSafeTime = 0;
            robber.TreaSafeTime = ServerState.Now() + 100;
            var lost = (JsonObject)Result(Rob(victim), 0)["result_data"];
            Assert.Equal(0L, robber.TreaSafeTime);
            Assert.False(lost["success"].GetValue<bool>());
            Assert.Equal((1, 0), (victim.Clips[0], robber.Clips.GetValueOrDefault(0)));
            var won = (JsonObject)Result(Rob(victim), 1)["result_data"];
            Assert.True(won["success"].GetValue<bool>());
            Assert.Equal((0, 1), (victim.Clips[0], robber.Clips[0]));
            Assert.Equal("对方已没有这件残卷", Error(Rob(victim)));

            // five robs a day at VIP 0, each 2 AP at its result
            Assert.Equal(56, robber.AP);
            robber.Clips[0] = 0;
            victim.Clips[0] = 1;
            for (int i = 0; i < 3; i++) Assert.Equal("", Error(Rob(victim)));
            Assert.Equal("今日抢夺次数已用完。", Error(Rob(victim)));
        }

        [Fact]
        public void J44_TheWornAoYiShowOnTheAngerCloseUpAndTheOneTappedStrikes()
        {
            var me = NewChar("trea06");
            me.Treasures.Add(new TreasureItem { ListId = -1, TId = FIRE });
            me.Treasures.Add(new TreasureItem { ListId = -2, TId = EARTH });
            game.EnterMainScene(me);
            var op = game.NewAccountWithChar("trea06op", "trea06op", level: 30);
            var data = new JsonObject { ["seed"] = 44, ["self_list"] = game.Server.Actions.CharTeam(me), ["op_list"] = game.Server.Actions.CharTeam(op) };
            Assert.Equal(2, ((JsonArray)data["self_list"]["ay_list"]).Count);
            SKBattleDataManager.InitStart();
            SKBattleDataManager.battle_type = NetActionBattle.MISSION;
            SKBattleDataManager.NetGetStartCallBack(CYRORIA.JsonMapper.ToObject("{\"battle_data\":" + data.ToJsonString() + "}"));
            Until(() => SKBattleDataManager.sGetInst().battleMain?.battleManager != null, 20f);
            var b = SKBattleDataManager.sGetInst().battleMain;
            const string ANGER = "UI Root/Battle/UIMain/HeroLeft/Button_Anger", FIVE = "UI Root/Battle/ScreenAction/FiveElement/";
            Until(() => P.Find(ANGER) != null, 120f);
            P.Click(ANGER);
            // the fire and earth stones of the five show; earth is tapped and kept at the close-up's frame
            Until(() => P.Find(FIVE + "1") != null);
            Assert.NotNull(P.Find(FIVE + "0/Stone"));
            Assert.NotNull(P.Find(FIVE + "1/Stone"));
            Assert.Null(P.Find(FIVE + "2/Stone"));
            int frame = SKBattleScreenAction.sGetInst().curFrame;
            P.Click(FIVE + "1");
            Assert.Equal(1, b.actionData.GetData(frame));
            // the strike stuns the opponent (SKBuffYunXuan, the earth AoYi's buff)
            bool stunned = false;
            Until(() => (stunned |= b.opHero.IsExistBuff(2)) || b.state == SKBattleMain.STATE_END, 60f);
            Assert.True(stunned);
        }
    }
}
