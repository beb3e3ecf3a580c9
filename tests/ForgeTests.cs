/*
 * These tests drive the forge window and the convert room opened from hub buildings, comparing
 * labels with the server's inventory and character. Costs are worked out with Ratio, which applies
 * the server's running bonus-rate event to a base cost, so the expected numbers follow whatever
 * events are active. OpenForge enters the main scene, waits for the tab buttons and then selects a
 * tab. Most checks click a button, wait for the label that carries the server's answer, and then
 * compare the server's InvenItem or Character values.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 07: the forge (J31) and the hero/pet convert (J32), from the hub's buildings.
    public class ForgeTests : IClassFixture<GameFixture>
    {
        const string FORGE = "UI Root/MainScene/Modules/ForgeWindow/Window";
        const string RIGHT = FORGE + "/RightContent";
        const string CONVERT = "UI Root/MainScene/Modules/TranslateWindow(Clone)/Window";
        readonly GameFixture game;
        public ForgeTests(GameFixture game) { this.game = game; }

        /// A cost as the running bonus-rate events change it (the server's and the client's rule).
        int Ratio(RatioActivtyType type, int cost) => (int)(game.Server.Actions.RatioOf((int)type) * 100f) * cost / 100;

        Character NewChar(string acc, int level = 30)
        {
            var c = game.NewAccountWithChar(acc, acc, level: level);
            game.Server.Actions.Bag(c);
            return c;
        }

        void OpenForge(Character c, string tab)
        {
            game.EnterMainScene(c);
            Click("Building_Forge");
            // The tab button appearing is the sign that the forge window is ready.
            Until(() => P.Find(RIGHT + "/SubStatus/" + tab) != null);
            Click(RIGHT + "/SubStatus/" + tab);
        }

        [Fact]
        public void J31_StrengthenTakesStonesThenMoneyAndIsRefusedWhenTheMoneyIsShort()
        {
            var c = NewChar("forge01");
            // a level paid in money: STRENGTHEN_LV1_COST (20) as a running bonus-rate event changes it; money for one and a half
            int cost = Ratio(RatioActivtyType.EquipUpMoneyRatio, 20);
            // With cost 20 this is 30, enough for one paid level but not two.
            c.Money = cost * 3 / 2;
            var weapon = game.Server.Actions.Worn(c, 0, GameActions.PART_WEAPON);
            OpenForge(c, "EquipUp");
            Click("Weapon");
            Assert.Equal("未强化", Text(RIGHT + "/EquipUp/BeforeValue"));
            // The first level is paid in stones, since money stays unchanged.
            Click(RIGHT + "/EquipUp/UpButton");
            // the level the answer gives, and the main word it makes: level × power_grow (5) × the white rate (50%)
            Until(() => Text(RIGHT + "/EquipUp/UpEquipment/TopLabel/Label") == "+1");
            // At level 1 this is 1 × 5 × 0.5 = 2.5, shown as +2. At level 6 it is 6 × 5 × 0.5 =
            // 15.
            Assert.Equal("攻击: +2", Text(RIGHT + "/EquipUp/LaterValue"));
            Assert.Equal(cost * 3 / 2, c.Money);
            // one key: the four stones left, then one level for money
            Click(RIGHT + "/EquipUp/MultiUpButton");
            Until(() => Text(RIGHT + "/EquipUp/UpEquipment/TopLabel/Label") == "+6");
            Assert.Equal("攻击: +15", Text(RIGHT + "/EquipUp/LaterValue"));
            // Money left after one paid level is cost × 3 / 2 − cost, for example 30 − 20 = 10.
            Assert.Equal("" + (cost * 3 / 2 - cost), Text(RIGHT + "/CostPanel/Money/MoneyWord"));
            Assert.Equal("" + cost, Text(RIGHT + "/EquipUp/CostWord"));
            // The next level costs 20 but only 10 is left, so the server refuses it and the level
            // stays at 6.
            Click(RIGHT + "/EquipUp/UpButton");
            Until(() => P.Find(DIALOG) != null);
            Assert.Contains("银两不足", Text(DIALOG + "/TextAreaLabel"));
            Assert.Equal(6, weapon.Level);
            Assert.Equal(cost * 3 / 2 - cost, c.Money);
        }

        [Fact]
        public void J31_OneKeyStrengthenCountsOffEveryStoneItUses()
        {
            var c = NewChar("forge03");
            // With no money, only stones can pay for levels.
            c.Money = 0;
            // Fifteen of stone item 0 give exactly 15 levels.
            game.Server.Actions.Bag(c).First(i => i.Type == InvenType.ITEM && i.Id == 0).Num = 15;
            OpenForge(c, "EquipUp");
            Click("Weapon");
            Click(RIGHT + "/EquipUp/MultiUpButton");
            Until(() => Text(RIGHT + "/EquipUp/UpEquipment/TopLabel/Label") == "+15");
            // no stone is left, so the next level costs money
            Assert.Equal("" + Ratio(RatioActivtyType.EquipUpMoneyRatio, 20), Text(RIGHT + "/EquipUp/CostWord"));
        }

        [Fact]
        public void J32_ConvertRoomTurnsThePetIntoAnotherOfItsRarity()
        {
            var c = NewChar("convert01");
            var pet = game.Server.Actions.Bag(c).Single(i => i.Type == InvenType.PET);
            game.EnterMainScene(c);
            Click("Building_ConvertRoom");
            Until(() => P.Find(CONVERT + "/Inventory/HeroPet/Grid0") != null);
            Assert.Equal("小狼", Text(CONVERT + "/Inventory/HeroPet/Grid0/Name"));
            Click(CONVERT + "/Inventory/HeroPet/Grid0");
            // The first conversion of the day uses base cost 20.
            int cost = Ratio(RatioActivtyType.TranslateMoneyRatio, 20);
            Assert.Equal("" + cost, Text(CONVERT + "/RightContent/CostWord"));
            // the pet it already is: refused before any request
            Click(CONVERT + "/RightContent/AutoTarget");
            Click(CONVERT + "/TargetSelect/Content/Grid/Target0");
            Click(CONVERT + "/TargetSelect/ConfirmButton");
            Click(CONVERT + "/RightContent/RefreshButton");
            Assert.Equal("已转换为小狼！", Text(TOAST));
            // The refused conversion leaves the money at 1000.
            Assert.Equal(1000, c.Money);
            Click(CONVERT + "/RightContent/AutoTarget");
            Assert.Equal("野猪", Text(CONVERT + "/TargetSelect/Content/Grid/Target1/Name"));
            Click(CONVERT + "/TargetSelect/Content/Grid/Target1");
            Click(CONVERT + "/TargetSelect/ConfirmButton");
            Click(CONVERT + "/RightContent/RefreshButton");
            // The cost goes through the pay confirmation before the request is sent.
            Click(PAY_OK);
            Until(() => Text(CONVERT + "/Inventory/HeroPet/Grid0/Name") == "野猪");
            // On the server the pet now has id 6.
            Assert.Equal(6, pet.Id);
            Assert.Equal("" + (1000 - cost), Text(CONVERT + "/MoneyWord"));
            // each conversion of the day costs more
            Assert.Equal("" + Ratio(RatioActivtyType.TranslateMoneyRatio, 40), Text(CONVERT + "/RightContent/CostWord"));
        }

        [Fact]
        public void J31_MergeAndStarUpTakeTheirMaterialsHeroPointsAndMoney()
        {
            var c = NewChar("forge02");
            c.HeroPoint = 100;
            // Two more heroes of id 4 are given, making three unmerged heroes.
            game.Server.Actions.GiveItem(c, InvenType.HERO, 4, 2, 0, null, new List<InvenItem>());
            var soldiers = game.Server.Actions.Bag(c).Where(i => i.Type == InvenType.HERO && i.Slot >= 0).ToList();
            Assert.Equal(3, soldiers.Count);
            OpenForge(c, "HeroUp");
            Click(FORGE + "/BG/ChangeButton");
            Click(FORGE + "/Inventory/Drag/InvenSlot/EquipmentGrid1/InventoryGrid1");
            // The material line ends with the soul-crystal cost of 10, which takes hero points
            // from 100 to 90.
            Assert.EndsWith("魂晶[-][f5ea28]×10", Text(RIGHT + "/HeroUp/Materials/mat0/Name"));
            Click(RIGHT + "/HeroUp/UpButton");
            Until(() => Text(RIGHT + "/HeroUp/ResultLabel") == "升级成功");
            Run(1.5f);
            Assert.Equal(1, soldiers[0].Level);
            Assert.DoesNotContain(soldiers[1], game.Server.Actions.Bag(c));
            // Money falls by the merge cost at base 20, and the next merge uses base 40.
            Assert.Equal((90, 1000 - Ratio(RatioActivtyType.CombineRatio, 20)), (c.HeroPoint, c.Money));
            Assert.Equal("" + Ratio(RatioActivtyType.CombineRatio, 40), Text(RIGHT + "/HeroUp/CostMoney/CostWord"));
            // a star takes grade + 1 unmerged heroes of its kind: one now, then two, which the bag no longer holds
            Click(RIGHT + "/SubStatus/GradeUp");
            Click(FORGE + "/Inventory/Drag/InvenSlot/EquipmentGrid1/InventoryGrid1");
            Click(RIGHT + "/GradeUp/UpButton");
            Until(() => Text(RIGHT + "/GradeUp/ResultLabel") == "升级成功");
            Run(1.5f);
            // Data "1" is the new star grade after the first star-up used one hero.
            Assert.Equal("1", soldiers[0].Data);
            Assert.DoesNotContain(soldiers[2], game.Server.Actions.Bag(c));
            Click(RIGHT + "/GradeUp/UpButton");
            // The second star needs two heroes but none are left, so the missing-material panel
            // opens without a request.
            Assert.NotNull(P.Find(FORGE + "/MatNotEnough"));
            Assert.Contains("小兵", Text(FORGE + "/MatNotEnough/Name"));
        }

        [Fact]
        public void J31_ReRollIsKeptOnlyWhenSavedAndGemsGoInAndOutOfOpenedHoles()
        {
            var c = NewChar("forge03");
            var weapon = game.Server.Actions.Worn(c, 0, GameActions.PART_WEAPON);
            var gems = game.Server.Actions.Bag(c).Single(i => i.Type == InvenType.GEM);
            // The weapon's data before any reroll is "#2".
            Assert.Equal("#2", weapon.Data);
            OpenForge(c, "EquipRefresh");
            Click("Weapon");
            Click(RIGHT + "/EquipRefresh/RefreshButton");
            Until(() => Text(RIGHT + "/EquipRefresh/LaterValue") != "");
            string rolled = Text(RIGHT + "/EquipRefresh/LaterValue");
            // The rolled values are only shown, and the weapon data stays unchanged until the
            // values are saved.
            Assert.Equal("#2", weapon.Data);
            // The reroll costs 20 money, 1000 → 980.
            Assert.Equal(980, c.Money);
            Click(RIGHT + "/EquipRefresh/AddButton");
            Until(() => Text(RIGHT + "/EquipRefresh/BeforeValue") == rolled);
            // Saving writes two rolled numbers in front of "#2".
            Assert.Matches(@"^\d+,\d+#2$", weapon.Data);

            Click(RIGHT + "/SubStatus/Gem");
            Click(RIGHT + "/Gem/GemInfo/Gem1/ActionButton");
            // Opening hole 1 costs 10 gold, 50 → 40.
            Ok("10元宝");
            Until(() => P.Find(RIGHT + "/Gem/GemInfo/Gem1/SelectButton") != null);
            Assert.Equal(40, c.Gold);
            Click(RIGHT + "/Gem/GemInfo/Gem1/SelectButton");
            Click(RIGHT + "/Gem/GemSelect/EquipContent/Grids/EquipmentGrid1/InventoryGrid1");
            Click(RIGHT + "/Gem/GemSelect/StretchPart/FilteredEquipment/OperateBtns/ShowBtn");
            Until(() => Text(RIGHT + "/Gem/GemInfo/Gem1/WordValue") == "攻击+10");
            // Gem 0 now sits in the hole as "@0,0", and one of the two gems is left.
            Assert.EndsWith("#2@0,0", weapon.Data);
            Assert.Equal(1, gems.Num);
            Click(RIGHT + "/Gem/GemInfo/Gem1/ActionButton");
            Ok("20银两");
            Until(() => P.Find(RIGHT + "/Gem/GemInfo/Gem1/SelectButton") != null);
            // Removing the gem costs 20 money (980 → 960), returns the gem (1 → 2) and marks the
            // hole as "-1".
            Assert.EndsWith("#2@-1,0", weapon.Data);
            Assert.Equal((2, 960), (gems.Num, c.Money));

            // enchanting has no tab button: its entry, as a button would call it
            ((AttributeManager)UnityEngine.Object.FindObjectOfType(typeof(AttributeManager))).EnterForgeWindow(ForgeScript.SubType.FORGE_EQUIP_MAGIC, weapon.Slot);
            Until(() => P.Find(RIGHT + "/EquipMagic/RefreshButton") != null);
            Click(RIGHT + "/EquipMagic/RefreshButton");
            // Enchanting costs 10 gold (40 → 30) and adds a third #-separated section to the data.
            Ok("10");
            Until(() => Text(RIGHT + "/EquipMagic/AfterValue") != "");
            Assert.Contains("最高", Text(RIGHT + "/EquipMagic/AfterValue"));
            Assert.Equal(3, weapon.Data.Split('#').Length);
            Assert.Equal(30, c.Gold);
        }

        [Fact]
        public void J31_J32_LevelGatesKeepTabsAndTheConvertRoomClosed()
        {
            var c = NewChar("forge04", level: 5);
            game.EnterMainScene(c);
            Click("Building_ConvertRoom");
            // The convert room is refused below CHANGE_LV_LIMIT, and the toast names that level.
            Assert.Contains(KGameData.sJsObjData_GameStaticValues["CHANGE_LV_LIMIT"].toInt() + "级", Text(TOAST));
            Run(2f);
            Click("Building_Forge");
            Until(() => P.Find(RIGHT + "/SubStatus/HeroUp") != null);
            Click(RIGHT + "/SubStatus/HeroUp");
            // The merge tab is refused below SYNTHESIS_LEVEL, and the strengthen tab stays shown.
            Assert.Contains("" + KGameData.sJsObjData_GameStaticValues["SYNTHESIS_LEVEL"].toInt(), Text(TOAST));
            Assert.NotNull(P.Find(RIGHT + "/EquipUp/UpButton"));
        }
    }
}
