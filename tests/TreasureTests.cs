/*
 * Each test makes its own account on the shared GameFixture server and sets the server-side
 * Character directly (treasures, money, worn hero). It then drives the client by clicking
 * hierarchy paths and waiting with Until. Assertions check both the on-screen labels and the
 * server's Character, so a test passes only when the client view and the server state agree. The
 * battle test skips the network and hands battle data straight to SKBattleDataManager. It then
 * watches the running SKBattleMain.
 */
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
        /// <summary>
        /// These are full hierarchy paths under the cloned window roots, and INFO sits inside MAIN.
        /// If the prefab layout changes, every Find and Click below fails.
        /// </summary>
        const string MAIN = "UI Root/MainScene/Modules/SKWindowManager/TreasureMain(Clone)/";
        const string INFO = MAIN + "TreasureInfo/";
        const string CLIPS = "UI Root/MainScene/Modules/SKWindowManager/TreasureClipMain(Clone)/";
        /// <summary>
        /// These are compared with TreasureItem.TId. ELITE_ALL is what the advance consumes and
        /// what combining the clips produces.
        /// </summary>
        const int ELITE_ALL = 13, FIRE = 6, EARTH = 7, METAL = 3;
        /// <summary>
        /// IClassFixture shares one game between all tests in the class, so each test uses its own
        /// account name.
        /// </summary>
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

        /// <summary>
        /// ListId is a bag slot when positive and a worn slot when negative (fire is worn at -1).
        /// Returns null when there is none, so waits use ?. on the result.
        /// </summary>
        TreasureItem Trea(Character c, int listId) => c.Treasures.FirstOrDefault(t => t.ListId == listId);

        void OpenAoYi(Character c)
        {
            game.EnterMainScene(c);
            P.Click("Button_Aoyi");
            // Waits for the first cell so the list is filled before any test clicks in it.
            Until(() => P.Find(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid1") != null);
        }

        [Fact]
        public void J59_TheAoYiWindowEquipsAndAdvancesATreasure()
        {
            var c = NewChar("trea01", money: 5000);
            // This extra treasure at ListId 4 is the material the +1 advance uses up, which is why
            // Trea(c, 4) is null afterwards.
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
            // One spirit held of the one needed for +1.
            Assert.Equal("1/1", Text(INFO + "Main/Materials/Material_0/BottomLabel/Label"));
            P.Click(INFO + "Main/Button_1");
            // The server grade changes first and the label follows later, so each is waited for on
            // its own.
            Until(() => Trea(c, -1).Grade == 1);
            Until(() => Text(INFO + "Main/Label_Grade") == "进阶: +1/+5");
            Assert.Null(Trea(c, 4));
            // 5000 - 2000 for the advance = 3000.
            Assert.Equal(3000, c.Money);
            // The only spirit has been spent, and +2 needs two.
            Assert.Equal("0/2", Text(INFO + "Main/Materials/Material_0/BottomLabel/Label"));
            // +2 wants two spirits
            P.Click(INFO + "Main/Button_1");
            Assert.Equal("材料不足。", Text(TOAST));
            // The refusal leaves the server grade unchanged.
            Assert.Equal(1, Trea(c, -1).Grade);
        }

        [Fact]
        public void J59_SortOutAfterAChoiceOnTheSecondPageLeavesTheListChoosable()
        {
            var c = NewChar("trea05");
            c.Treasures.Add(new TreasureItem { ListId = 20, TId = ELITE_ALL });
            OpenAoYi(c);
            // Chooses a cell on the second page. After SortOut that cell is gone, and the test
            // checks that the first cell still opens its info.
            P.Click(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid9#2");
            Until(() => P.Find(INFO + "Main/Label_Name") != null);
            P.Click(MAIN + "Button_SortOut");
            Until(() => P.Find(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid9#2") == null);
            P.Click(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid1");
            Until(() => P.Find(INFO + "Main/Label_Name") != null && Text(INFO + "Main/Label_Name") == "火之奥义+0");
        }

        [Fact]
        public void J59_IncreaseFeedsMaterialsByTheLevelTable()
        {
            // the card's increase frame has no button in the files: its entry is called as a button would
            var c = NewChar("trea02", money: 5000);
            OpenAoYi(c);
            P.Click(MAIN + "List/Grid/InventGroup_base(Clone)/InventoryGrid2");
            Until(() => P.Find(INFO + "Main/Label_Name") != null);
            P.Find(MAIN + "TreasureInfo").GetComponent<SKTreasureInfo>().InitIncreaseFrame();
            Until(() => P.Find(INFO + "Package/Button_OneKeyAdd") != null);
            // 200 exp at 10 money each gives a cost of 2000.
            P.Click(INFO + "Package/Button_OneKeyAdd");
            // the two small stives: 2 x 100 exp for 10 money each
            Assert.Equal("+200", Text(INFO + "Main/Label_ExpAdd"));
            Assert.Equal("2000", Text(INFO + "Main/MoneyCost/Label_Cost"));
            P.Click(INFO + "Package/Button_Increase");
            // 5000 - 2000 = 3000, read from the client label once the server has answered.
            Until(() => Text(INFO + "Main/MoneyCost/Label_Money") == "3000");
            // The treasure opened from InventoryGrid2 is the one at ListId 1.
            Assert.Equal(1, Trea(c, 1).Level);
        }

        [Fact]
        public void J60_TheClipWindowRobsAnNpcThroughABattleAndCombines()
        {
            var c = NewChar("trea04");
            game.Server.Actions.Worn(c, 0, GameActions.PART_HERO).Level = 30;
            game.EnterMainScene(c);
            P.Click("Building_RobAoYiClip");
            // Waits for the label's text as well, so the clip window has shown the treasure before
            // the counts are read.
            Until(() => P.Find(CLIPS + "Treasure/Label_Name") != null && Text(CLIPS + "Treasure/Label_Name") == "五行精魄");
            Assert.Equal("0", Text(CLIPS + "Treasure/Clip_4/BottomLabel/Label"));
            P.Click(CLIPS + "Button_Combine");
            // Combining is refused while a clip count is 0.
            Assert.Equal("残卷尚未集齐，无法合成。", Text(TOAST));

            // the missing clip: rob it
            P.Click(CLIPS + "Treasure/Clip_4");
            Assert.Equal("五行精魄残卷五", Text("UI Root/ConnectPanel/Evdevan_GotInvenInfo/Anchor/GotInvenInfo/Frame/Label_Name"));
            P.Click("Button_OK");
            Until(() => P.Find(CLIPS + "Battle/List/Player_3/Button_Rob") != null);
            // The action count starts full before any rob.
            Assert.Equal("5/5", Text(CLIPS + "Battle/Label_ActionNum"));
            Assert.Equal("抢夺几率：极高", Text(CLIPS + "Battle/List/Player_0/Label_Rate"));
            P.Click(CLIPS + "Battle/List/Player_0/Button_Rob");
            // First waits for the battle to exist, then gives the fight up to 300 seconds to reach
            // a result.
            Until(() => SKBattleDataManager.sGetInst().battleMain?.battleManager != null, 20f);
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 300f);
            Assert.NotNull(P.Find("ResultWin"));
            // AP and clips are read from the server-side Character after the win.
            Assert.Equal(58, c.AP);
            Assert.Equal(1, c.Clips[40]);
            // back to the clip window, which combines now
            P.Click("UI Root/Battle/MenuResult/Menu/Button_OK");
            Until(() => P.Find(CLIPS + "Treasure/Clip_4/BottomLabel/Label") != null, 40f);
            Assert.Equal("1", Text(CLIPS + "Treasure/Clip_4/BottomLabel/Label"));
            P.Click(CLIPS + "Button_Combine");
            // Clip_0 dropping to 0 shows that combining spent the clips. The server then holds
            // ELITE_ALL and no clip 36.
            Until(() => Text(CLIPS + "Treasure/Clip_0/BottomLabel/Label") == "0");
            Assert.Contains(c.Treasures, t => t.TId == ELITE_ALL);
            Assert.Equal(0, c.Clips[36]);
        }

        [Fact]
        public void J44_TheWornAoYiShowOnTheAngerCloseUpAndTheOneTappedStrikes()
        {
            var me = NewChar("trea06");
            // Negative ListIds wear the items, so slots 0 and 1 hold stones and slot 2 stays
            // empty.
            me.Treasures.Add(new TreasureItem { ListId = -1, TId = FIRE });
            me.Treasures.Add(new TreasureItem { ListId = -2, TId = EARTH });
            game.EnterMainScene(me);
            var op = game.NewAccountWithChar("trea06op", "trea06op", level: 30);
            // Both teams come from the server's view of the two characters, with a fixed seed.
            var data = new JsonObject { ["seed"] = 44, ["self_list"] = game.Server.Actions.CharTeam(me), ["op_list"] = game.Server.Actions.CharTeam(op) };
            SKBattleDataManager.InitStart();
            SKBattleDataManager.battle_type = NetActionBattle.MISSION;
            // Wraps the data as the start callback expects it under battle_data, so the battle
            // starts without a network round trip.
            SKBattleDataManager.NetGetStartCallBack(LitJson.JsonMapper.ToObject("{\"battle_data\":" + data.ToJsonString() + "}"));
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
            // The frame is read before the tap, because the tap is recorded against the close-up's
            // frame.
            int frame = SKBattleScreenAction.sGetInst().curFrame;
            P.Click(FIVE + "1");
            // The recorded action is the tapped stone's index.
            Assert.Equal(1, b.actionData.GetData(frame));
            // the strike stuns the opponent (SKBuffYunXuan, the earth AoYi's buff)
            bool stunned = false;
            // The |= keeps the stun once seen. The battle ending also stops the wait, so a missing
            // stun fails the assert instead of timing out.
            Until(() => (stunned |= b.opHero.IsExistBuff(2)) || b.state == SKBattleMain.STATE_END, 60f);
            Assert.True(stunned);
        }
    }
}
