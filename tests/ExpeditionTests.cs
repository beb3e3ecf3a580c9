/*
 * These tests drive the expedition module opened from the Building_Purgatory hub building and
 * compare its labels with the server's c.Expedition state. OpenExpedition creates a level-30
 * character, clears pay confirmations with KPayConfirmPanel.sCleanAllPayconfirm, and waits for the
 * remaining-runs label as the sign that the module has loaded. Tests change server state directly
 * under game.Server.State.Lock, for example CharLevel, Coin or Restarts, and then reopen a panel
 * or click so the client reads the new values. Fights run the real battle scene and wait up to 300
 * seconds for its result menu.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 14: the expedition (J55) from the hub's purgatory building: levels, attribute points, main hero, skills,
    /// fights and the way back, chests, restarts and the coin shop.
    public class ExpeditionTests : IClassFixture<GameFixture>
    {
        const string EXP = "UI Root/MainScene/Modules/15_Panel_Expedition(Clone)";
        const string LEVEL = EXP + "/LevelPanel/Offset";
        const string ATTR = EXP + "/LevelPanel/AttrPanel";
        const string SHOP = EXP + "/ExchangeWindow";
        /// <summary>
        /// The map lives under BG_UIRoot, not Modules, and the result menu belongs to the battle
        /// scene's UI Root.
        /// </summary>
        const string MAP = "UI Root/MainScene/BG_UIRoot/15_Panel_Expedition_Map(Clone)/Anchor/StageArea";
        const string RESULT = "UI Root/Battle/MenuResult/Menu/";
        readonly GameFixture game;
        public ExpeditionTests(GameFixture game) { this.game = game; }

        /// A character past the tower's level gate in the main scene, with the expedition open.
        Character OpenExpedition(string acc, int gold = 50)
        {
            // Level 30 is the level used here to pass the tower's gate.
            var c = game.NewAccountWithChar(acc, acc, level: 30, gold: gold);
            game.EnterMainScene(c);
            KPayConfirmPanel.sCleanAllPayconfirm();
            P.Click("Building_Purgatory");
            Until(() => P.Find(EXP + "/Offset/Main/Label_RemainTime") != null);
            return c;
        }

        [Fact]
        public void J55_PointsAFightWonAndItsChestOpenTheNextLevel()
        {
            var c = OpenExpedition("exp01");
            // A new character starts with five runs for the day.
            Assert.Equal("今日剩余次数:5", Text(EXP + "/Offset/Main/Label_RemainTime"));
            P.Click(MAP + "/Stage_1");
            // While the level is 0, clicking Stage_1 opens no level panel.
            Assert.Null(P.Find(LEVEL));
            P.Click(MAP + "/Stage_0");
            Assert.Equal("小兵", Text(LEVEL + "/InnerComps/EnemyComps/Name/Label"));
            Assert.Equal("关羽", Text(LEVEL + "/InnerComps/SelfComps/Name/Label"));
            P.Click(LEVEL + "/Button_EnemyDetail");
            Assert.Equal("小兵", Text("UI Root/MainScene/HUD/EquipView/Frame/Info/NameValue"));
            P.Click("UI Root/MainScene/HUD/EquipView/Frame/Button_Close");
            // QIANLI_ATT points: two on HP, a third is refused
            P.Click(LEVEL + "/Button_SetAttr");
            // Two attribute points are available at the start.
            Assert.Equal("2", Text(ATTR + "/HintArea/remain_Num"));
            P.Click(ATTR + "/AttrSetGrid/10/Buttons/UpButton");
            P.Click(ATTR + "/AttrSetGrid/10/Buttons/UpButton");
            P.Click(ATTR + "/AttrSetGrid/3/Buttons/UpButton");
            Assert.Equal("属性点已用完!", Text(TOAST));
            // Two points on attribute 10 show 3.1%, and a third click on attribute 3 is refused
            // with a toast.
            Assert.Equal("3.1%", Text(ATTR + "/AttrSetGrid/10/AttrNumber/AttrName"));
            P.Click(ATTR + "/Button_Close");
            Until(() => P.Find(ATTR) == null);
            // Attr is indexed by the position of word 10 in EXPEDITION_ATTR_WORDS, not by 10
            // itself.
            Assert.Equal(2, c.Expedition.Attr[System.Array.IndexOf(GameActions.EXPEDITION_ATTR_WORDS, 10)]);

            // against a far stronger enemy the fight is lost and may be retried; against a level-0 one it is won,
            // and the result's OK goes back to the expedition
            lock (game.Server.State.Lock) c.Expedition.CharLevel = 200;
            P.Click(LEVEL + "/Button_StartBattle");
            Until(() => P.Find(RESULT + "ResultLose") != null, 300f);
            // A lost fight leaves Level at 0.
            Assert.Equal(0, c.Expedition.Level);
            lock (game.Server.State.Lock) c.Expedition.CharLevel = 0;
            // Button_Next retries the same level, now with CharLevel set to 0.
            P.Click(RESULT + "Button_Next");
            Until(() => P.Find(RESULT + "ResultWin") != null, 300f);
            // The win reward lists one attribute point.
            Assert.Contains("属性点", Text(RESULT + "ResultList/ResultData(Clone)/Label_Left"));
            Assert.Equal("+1", Text(RESULT + "ResultList/ResultData(Clone)/Label_Right"));
            P.Click(RESULT + "Button_OK");
            // OK reloads GameMainScene and reopens the expedition, with up to 60 seconds allowed.
            Until(() => Application.loadedLevelName == "GameMainScene" && P.Find(EXP + "/Offset/Main/Label_RemainTime") != null, 60f);
            Assert.Equal(1, c.Expedition.Level);

            // the next level waits for the chest; an unreached chest shows what it holds
            P.Click(MAP + "/Stage_1");
            Assert.Equal("请先领取过关宝箱！", Text(TOAST));
            P.Click(MAP + "/Treasure_1");
            // Treasure_1 is not yet reached, so clicking it only shows what it holds.
            Assert.StartsWith("1500", Text(EXP + "/ChestInfo/Word"));
            P.Click(MAP + "/Treasure_0");
            Until(() => P.Find(EXP + "/ChestDetailPanel/anchor/Objs/Label_Name") != null);
            Assert.Equal("银两1000", Text(EXP + "/ChestDetailPanel/anchor/Objs/Drag/ChestContain/Grid/Contain0/Word"));
            Assert.Equal("试炼币+10", Text(EXP + "/ChestDetailPanel/anchor/Objs/Drag/ChestContain/Grid/Contain1/Word"));
            // The chest's 1000 money (1000 → 2000) and its 10 coins are already on the server when
            // its detail opens, before Button_Take is pressed.
            Assert.Equal(2000, c.Money);
            Assert.Equal(10, c.Expedition.Coin);
            P.Click(EXP + "/ChestDetailPanel/anchor/Objs/Button_Take");
            P.Click(MAP + "/Stage_1");
            Assert.NotNull(P.Find(LEVEL + "/Button_StartBattle"));
            // the level won gave a point more, not used yet
            Assert.NotNull(P.Find(LEVEL + "/Button_SetAttr/Hint"));
        }

        [Fact]
        public void J55_MainHeroAndTheCoinShop()
        {
            var c = game.NewAccountWithChar("exp02", "exp02", level: 30, gold: 50);
            // Hero id 3 is placed in the worn hero slot for position 1 before the scene is
            // entered, so the client loads it along with the rest of the bag.
            lock (game.Server.State.Lock)
                game.Server.Actions.Bag(c).Add(new InvenItem { Slot = GameActions.WornSlot(1, GameActions.PART_HERO), Type = InvenType.HERO, Id = 3, Data = "0" });
            game.EnterMainScene(c);
            KPayConfirmPanel.sCleanAllPayconfirm();
            P.Click("Building_Purgatory");
            Until(() => P.Find(EXP + "/Offset/Main/Label_RemainTime") != null);
            P.Click(MAP + "/Stage_0");
            P.Click(LEVEL + "/Button_SetHero");
            const string HEROES = EXP + "/LevelPanel/HeroSetPanel/Offset";
            // Hero4 is locked until level 40.
            Assert.Equal("LV40", Text(HEROES + "/Heros/Hero4/LimitWord"));
            // an empty place is refused by the server; the second hero is taken
            P.Click(HEROES + "/Heros/Hero2");
            P.Click(HEROES + "/Button_SetHeroPos");
            Until(() => P.Find(DIALOG) != null);
            Assert.Contains("该位置没有武将", Text(DIALOG + "/TextAreaLabel"));
            P.Click(DIALOG + "/OkButton");
            P.Click(HEROES + "/Heros/Hero1");
            // Hero1 is the hero added above, so selecting it names that hero.
            Assert.EndsWith("黄忠", Text(HEROES + "/NowUseHeroLabel"));
            P.Click(HEROES + "/Button_SetHeroPos");
            Until(() => P.Find(HEROES) == null);
            Assert.Equal("武将已设置！", Text(TOAST));
            Assert.Equal("黄忠", Text(LEVEL + "/InnerComps/SelfComps/Name/Label"));
            // HeroAt records position 1.
            Assert.Equal(1, c.Expedition.HeroAt);
            P.Click(LEVEL + "/Button_Close");

            // the shop: no coins yet, then coins from chests buy one of the goods; a refresh costs gold
            P.Click(EXP + "/Offset/Main/Button_Shop");
            Until(() => P.Find(SHOP + "/Grid/000/0") != null);
            // The shop opens with no coins, so buying is refused with a shortage toast.
            Assert.Equal("试炼币:0", Text(SHOP + "/Label_Currency"));
            P.Click(SHOP + "/Grid/000/0");
            Assert.Contains("不足", Text(TOAST));
            // Coins are set on the server, and the shop is reopened so the client fetches 200.
            lock (game.Server.State.Lock) c.Expedition.Coin = 200;
            P.Click(EXP + "/Offset/Main/Button_Shop");
            Until(() => Text(SHOP + "/Label_Currency") == "试炼币:200");
            // The test reads a goods row as type at [0], id at [1] and price at [4].
            var goods = c.Expedition.Shop.Goods[0];
            P.Click(SHOP + "/Grid/000/0");
            // The coin label must drop by exactly that price.
            Until(() => Text(SHOP + "/Label_Currency") == "试炼币:" + (200 - goods[4]));
            Assert.Equal("已兑换", Text(SHOP + "/Grid/000/0/Label"));
            Assert.Equal(200 - goods[4], c.Expedition.Coin);
            // The bought item must appear in the bag at a non-negative slot.
            Assert.Contains(game.Server.Actions.Bag(c), i => i.Slot >= 0 && i.Type == goods[0] && i.Id == goods[1]);
            Assert.Equal("10", Text(SHOP + "/Label_RefreshGold"));
            P.Click(SHOP + "/Button_Refresh");
            P.Click(PAY_OK);
            // A refresh costs 10 gold (50 → 40) and raises the next refresh price to 20.
            Until(() => Text(SHOP + "/Label_RefreshGold") == "20");
            Assert.Equal(40, c.Gold);
            // After the refresh the first slot can be exchanged again.
            Assert.Equal("兑换", Text(SHOP + "/Grid/000/0/Label"));
        }

        [Fact]
        public void J55_RestartBeginsANewRunWhileTheDaysRestartsLast()
        {
            var c = OpenExpedition("exp03");
            // Level 1 with coins makes the run unfinished, which brings up the confirmation
            // dialog.
            lock (game.Server.State.Lock) { c.Expedition.Level = 1; c.Expedition.Coin = 30; }
            P.Click(EXP + "/Offset/Main/Button_Restart");
            Assert.Equal("本次挑战尚未通关，是否确定重置?", Text(DIALOG + "/TextAreaLabel"));
            P.Click(DIALOG + "/OkButton");
            // The restart uses one of the day's five runs.
            Until(() => Text(EXP + "/Offset/Main/Label_RemainTime") == "今日剩余次数:4");
            Assert.Equal("千里走单骑已重置！", Text(TOAST));
            // A restart sets Level back to 0 and keeps the 30 coins.
            Assert.Equal((0, 30), (c.Expedition.Level, c.Expedition.Coin));
            // the day's restarts used up: below QIANLI_FIGHT_VIP the panel asks for VIP instead
            lock (game.Server.State.Lock) c.Expedition.Restarts = 5;
            P.Click("Building_Purgatory");
            // Reopening the building fetches the used-up count, so the label shows 0.
            Until(() => Text(EXP + "/Offset/Main/Label_RemainTime") == "今日剩余次数:0");
            P.Click(EXP + "/Offset/Main/Button_Restart");
            Assert.Contains("才有多次的挑战机会", Text(DIALOG + "/TextAreaLabel"));
            // The refused restart leaves Restarts unchanged.
            Assert.Equal(5, c.Expedition.Restarts);
        }

        [Fact]
        public void J55_SkillsOfTheRunAreSetAndRaisedTogether()
        {
            var c = OpenExpedition("exp06");
            const string SK = EXP + "/LevelPanel/SkillSetPanel/";
            const string SELF = LEVEL + "/InnerComps/SelfComps/SkillComps/SkillGrids/";
            P.Click(MAP + "/Stage_0");
            P.Click(LEVEL + "/Button_SetSkill");
            Until(() => P.Find(SK + "BG/CloseButton") != null);
            // Raising the skills costs 310 money, the label read here.
            Assert.Equal("310", Text(SK + "SkillLayout/SkillSlotBar/RefreshButtonComps/FreeInfo/Word"));
            // the third skill dragged onto the second slot (screen points of the window's layout), kept on closing
            P.Drag(new[] { "280", "520", "320", "120" });
            P.Click(SK + "BG/CloseButton");
            Until(() => P.Find(SK + "BG/CloseButton") == null);
            // The first two slots hold skills 0 and 2 after the drag.
            Assert.Equal(new[] { 0, 2 }, c.Expedition.SetSkill.Take(2));
            // The run's own skill grid on the level panel shows the same skill in slot 1.
            Assert.Equal(SkillGrid.GetSpriteName(2), P.Find(SELF + "1").GetComponent<SkillGrid>().SkillImg.spriteName);
            // all skills one level up for money; to the top only from VIP QIANLI_VIP_SKILL
            P.Click(LEVEL + "/Button_SetSkill");
            P.Click(SK + "SkillLayout/SkillSlotBar/ToMaxSkillButtonComps/RefreshButton");
            // Raising straight to the top is refused below VIP10.
            Assert.Contains("VIP10", Text(DIALOG + "/TextAreaLabel"));
            P.Click(DIALOG + "/CloseButton");
            P.Click(SK + "SkillLayout/SkillSlotBar/RefreshButtonComps/RefreshButton");
            Until(() => P.Find(TOAST) != null && Text(TOAST) == "恭喜，全技能等级已提升到2级！");
            Assert.Equal("LV2", Text(SK + "SkillLayout/SkillGrid/SkillBox40/LevelLabel"));
            // Both the skill window and the level panel's grid show LV2.
            Assert.Equal("LV2", Text(SELF + "1/LevelLabel"));
            // a third slot bought as the skill window buys it (GAME_SKILL_EXPAND) opens in the run too
            var lock3 = P.Find(SK + "SkillLayout/SkillSlotBar/Locks/Lock3").GetComponent<UISprite>();
            // An alpha of 1 on the lock sprite means slot 3 is still locked, and 0 means it has
            // opened.
            Assert.Equal(1f, lock3.alpha);
            P.Click(SK + "SkillLayout/SkillSlotBar/Slots/Slot3");
            P.Click(DIALOG + "/OkButton");
            Until(() => lock3.alpha == 0f && P.Find(DIALOG) == null);
            P.Click(SK + "SkillLayout/SkillGrid/SkillBox3");
            Assert.Equal("LV2", Text(SK + "SkillInfo/SkillBox/LevelLabel"));
            // The expected description is built with SKSkill.CreateSkill, so it follows the skill
            // table's text rather than a fixed string.
            Assert.Equal(SKSkill.CreateSkill(2, 1, new[] { 0, 0, 0, 0 }).GetSkillDesc(), Text(SK + "SkillInfo/InfoLabel"));
            // Across the whole test, money fell only by the 310 of the level-up.
            Assert.Equal(1000 - 310, c.Money);
        }
    }
}
