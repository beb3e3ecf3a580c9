/*
 * Drives the client through Player.Program clicks, drags and direct manager calls against the
 * fixture's in-process server, then checks both the rendered labels and the server-side Character
 * and bag. Tests make fresh accounts instead of resetting anything, because the fixture's server
 * and client persist across the whole run. Paths are built from the attribute window root W.
 * Server reads and edits happen inside State.Lock, the lock NewAccountWithChar also takes. Several
 * tests lean on the starting bag's layout: a hero in box 0, a weapon in 3, armor in 4, a potion
 * stack of five in 7, a chest of two in 9 and a fragment in 10.
 */
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Areas 05 and 06: the hero attribute and bag window, equipment picker, team, hero-point shop (J23-J26) and the
    /// item model and widgets (J27-J30), on the starting bag the server gives (Inventory.cs).
    public class InventoryTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// The one fixture instance for this class; its server is held in a static, so accounts
        /// made here stay visible to every other test class.
        /// </summary>
        readonly GameFixture game;
        public InventoryTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// NUDE and WORN are two detail panels under EquipInfo; which one a bag click fills depends
        /// on the item, e.g. the potion in box 7 uses NUDE while the hero in box 0 is sold through
        /// WORN.
        /// </summary>
        const string W = "UI Root/MainScene/Modules/AttributeWindow";
        const string NUDE = W + "/EquipInfo/NudeBody/InnerFrame";
        const string WORN = W + "/EquipInfo/EquipedBody/InnerFrame";

        /// <summary>
        /// Splits a multi-line attribute label so a test can pick one row, e.g. row 0 of
        /// SecondValue for HP or row 2 of SecondValue2 for defence.
        /// </summary>
        static string[] Lines(string path) => Plain(Text(path)).Split('\n');
        /// The bag box of a slot (pages of twelve).
        static string Box(int slot) => W + "/Window/Inventory/Drag/InvenSlot/InventoryGrid" + (slot / 12 + 1) + "/InventoryBox" + (slot % 12 + 1);
        /// <summary>
        /// Returns the server's item at that slot, or null when the slot is empty, as checked after
        /// a sale; worn slots are addressed with GameActions.WornSlot numbers.
        /// </summary>
        InvenItem Item(Character c, int slot) { lock (game.Server.State.Lock) return game.Server.Actions.FindBagItem(c, slot); }

        /// A character (hero 关羽 with its 青铜刀 worn, and the starting bag) in the main scene with its bag open.
        Character OpenBag(string acc, int level = 0, int vip = 0)
        {
            // The account name doubles as the nickname, so the tests' distinct names keep the
            // accounts apart.
            var c = game.NewAccountWithChar(acc, acc, level: level);
            // Set before EnterMainScene, so the client logs in with this VIP level; the
            // locked-page test depends on VIP 0 and VIP 1 giving different dialogs.
            c.VipLevel = vip;
            game.EnterMainScene(c);
            P.Click("Button_Inventory");
            // Box(0) exists only once the first bag page has been built.
            Until(() => P.Find(Box(0)) != null);
            return c;
        }

        [Fact]
        public void J23_BagShowsTheStartingBagAndSellsItems()
        {
            var c = OpenBag("bag01");
            Assert.Equal("行囊", Text(W + "/Window/BGPanel/Title/TitleText"));
            // Slot 7 maps to InventoryGrid1/InventoryBox8 (7 / 12 + 1 = 1, 7 % 12 + 1 = 8), the
            // potion stack of five.
            Assert.Equal("5", Text(Box(7) + "/BottomLabel/Label"));
            P.Click(Box(7));
            Assert.Equal("体力丹", Text(NUDE + "/ItemData/NameLabel"));
            P.Click(NUDE + "/SellButton");
            Until(() => P.Find(TOAST) != null);
            Assert.Equal("获得50银两。", Text(TOAST));
            // The character starts with 1000 money, so the 50 from the sale gives a label ending
            // in 1050.
            Assert.EndsWith("1050", Text("Label_Money"));
            // The whole stack leaves the server bag, and its count label goes with it.
            Assert.Null(Item(c, 7));
            Assert.Null(P.Find(Box(7) + "/BottomLabel/Label"));
            // a low hero is resolved into hero points at once
            P.Click(Box(0));
            P.Click(WORN + "/SellButton");
            // Waits on the client's cache first, then confirms the server agrees on 10 hero
            // points.
            Until(() => ValvaVio_Caches.sCharData.mHeroPoint == 10);
            Assert.Equal(10, c.HeroPoint);
        }

        [Fact]
        public void J23_EquipRaisesTheAttributesAndAWrongWeaponIsRefused()
        {
            var c = OpenBag("bag02");
            P.Click(Box(4));
            P.Click(NUDE + "/EquipButton");
            // Polls the client's copy until item id 3 shows at the worn slot
            // GameActions.WornSlot(0, 4) gives.
            Until(() => Summer_Cache.inventoryData.GetEquipedAt(GameActions.WornSlot(0, 4))?.id == 3);
            // This button toggles between the bag and the attribute view; it is pressed again
            // below to return to the bag.
            P.Click(W + "/Window/HeroBtn/InvOrAttrButton");
            // the armor's defence (first_value 30 at the white rate 50%) shows in the attributes
            Assert.Equal("15", Lines(W + "/Window/AtrributeData/Info/SecondValue2")[2]);
            P.Click(W + "/Window/HeroBtn/InvOrAttrButton");
            P.Click(Box(3));
            P.Click(WORN + "/EquipButton");
            Assert.Equal("武器类型与武将不符。", Text(TOAST));
            // The refused weapon is still in bag slot 3 on the server.
            Assert.Equal(3, Item(c, 3).Slot);
        }

        [Fact]
        public void J23_LockedPagesNeedTheVipLevelThenGold()
        {
            OpenBag("bag03");
            P.Click(W + "/Window/Inventory/Drag/InvenSlot/InventoryGrid3/PageLock");
            Until(() => P.Find(DIALOG) != null);
            // The first character has VIP 0, so page 3 is refused; the second account below has
            // VIP 1 and gets a price instead.
            Assert.Equal("开启第3页行囊需要VIP1。", Text(DIALOG + "/TextAreaLabel"));
            var c = OpenBag("bag04", vip: 1);
            P.Click(W + "/Window/Inventory/Drag/InvenSlot/InventoryGrid3/PageLock");
            Assert.Contains("20元宝", Text(DIALOG + "/TextAreaLabel"));
            P.Click(DIALOG + "/OkButton");
            Until(() => P.Find(W + "/Window/Inventory/Drag/InvenSlot/InventoryGrid3/PageLock") == null);
            // Three pages of twelve give 36 places, and 50 starting gold minus the 20 price leaves
            // 30.
            Assert.Equal(36, c.PackageNum);
            Assert.Equal(30, c.Gold);
            Assert.EndsWith("30", Text("Label_Gold"));
        }

        [Fact]
        public void J24_SlotPickerEquipsAndUnloads()
        {
            var c = OpenBag("bag05");
            // Tapping the helmet place opens the picker as a cloned EquipWindow.
            P.Click(W + "/Window/Hero/Helmet");
            const string EW = "UI Root/MainScene/Modules/EquipWindow(Clone)/Window";
            Until(() => P.Find(EW) != null);
            Assert.Equal("皮盔", Text(EW + "/StretchPart/SelectedData/EquipedItemData/NameLabel"));
            Assert.Equal("未装备头盔", Text(EW + "/OldDragInfo/Content/InfoLabel"));
            P.Click(EW + "/StretchPart/FilteredEquipment/OperateBtns/EquipBtn");
            Until(() => P.Find(W + "/Window/AtrributeData/Info/SecondValue") != null);
            // The server now holds the helmet in the worn slot for (0, 1).
            Assert.Equal(GameActions.WornSlot(0, 1), Item(c, GameActions.WornSlot(0, 1))?.Slot);
            // the worn helmet (20 at the white rate 50%) adds 10 HP before 关羽's stamina rate: (300 + 10) * 1.32
            Assert.Equal("409", Lines(W + "/Window/AtrributeData/Info/SecondValue")[0]);
            P.Click(W + "/Window/Hero/Helmet");
            Until(() => P.Find(EW + "/StretchPart/FilteredEquipment/OperateBtns/UnloadBtn") != null);
            P.Click(EW + "/StretchPart/FilteredEquipment/OperateBtns/UnloadBtn");
            // After unloading, the helmet (id 4) is back in the client's bag list at index 5.
            Until(() => Summer_Cache.inventoryData.inventoryList[5]?.id == 4);
            Assert.Null(Item(c, GameActions.WornSlot(0, 1)));
            Assert.Equal("未装备头盔", Text(EW + "/OldDragInfo/Content/InfoLabel"));
        }

        [Fact]
        public void J25_TeamWindowPutsABagHeroIntoAnOpenPlace()
        {
            var c = OpenBag("bag06", level: 10);
            ((AttributeManager)Object.FindObjectOfType(typeof(AttributeManager))).EnterWindow(AttributeManager.WindowStatus.WINDOW_MERCENARY);
            const string MW = "UI Root/MainScene/Modules/MercenaryWindow(Clone)/Window";
            Until(() => P.Find(MW + "/MercenaryLayout/Page/Word") != null);
            Assert.Equal("关羽", Text(MW + "/MercenaryLayout/MercenaryGrids/Mercenary1/MercenaryInfo"));
            // Screen() is the failure message, so a mismatch prints the whole screen dump.
            Assert.True(Text(MW + "/MercenaryLayout/FriendGrid/Hero1/MercenaryInfo") == "小兵", Screen());
            Run(0.5f);
            // the finger drags the bag's hero onto the second place
            var hero = P.Find(MW + "/MercenaryLayout/FriendGrid/Hero1");
            // Simulates the drag: press on the hero, move CursorSprite onto place 2, release; the
            // drop goes where the cursor sprite is.
            UIEventListener.Get(hero).onPress(hero, true);
            P.Find(MW + "/CursorSprite").transform.position = P.Find(MW + "/MercenaryLayout/MercenaryGrids/Mercenary2").transform.position;
            UIEventListener.Get(hero).onPress(hero, false);
            Assert.Equal("小兵", Text(MW + "/MercenaryLayout/MercenaryGrids/Mercenary2/MercenaryInfo"));
            P.Click(MW + "/BG/CloseButton");
            Until(() => P.Find(MW) == null);
            // The server puts hero id 4 in the worn slot for (1, 0), and the client's hero cache
            // index 1 follows once the bag reopens.
            Assert.Equal(4, Item(c, GameActions.WornSlot(1, 0)).Id);
            P.Click("Button_Inventory");
            Until(() => Sky_Caches.heroCache.GetHeroData(1)?.hero_id == 4);
        }

        [Fact]
        public void J23_AnEmptyTeamTabTakesABagHero()
        {
            var c = OpenBag("bag13", level: 10);
            var errors = new System.Collections.Generic.List<string>();
            // Collects exceptions logged while an empty team tab is tapped; the finally clears the
            // hook so later tests log normally.
            Debug.Hook = (type, text) => { if (type == LogType.Exception) errors.Add(text); };
            try { P.Click(W + "/Window/Heros/Hero2"); }
            finally { Debug.Hook = null; }
            Assert.Empty(errors);
            P.Click(Box(0));
            P.Click(NUDE + "/EquipButton");
            Until(() => Sky_Caches.heroCache.GetHeroData(1)?.hero_id == 4);
            Assert.Equal(4, Item(c, GameActions.WornSlot(1, 0)).Id);
        }

        [Fact]
        public void J23_DraggingATeamTabOntoAnotherSendsTheNewOrder()
        {
            var c = game.NewAccountWithChar("bag14", "bag14", level: 20);
            // Sets the team order on the server before login, so the client starts with 小兵 in
            // Hero2 and 关羽 in Hero1 as the drag below expects.
            Post(c, NetAction.GAME_MERCENARY_SET, "{\"update_mercenary\":[{\"id\":0,\"slot_id\":-1},{\"id\":-1,\"slot_id\":0}]}");
            game.EnterMainScene(c);
            P.Click("Button_Inventory");
            Until(() => P.Find(W + "/Window/Heros/Hero2") != null);
            // Hero2 (小兵) dragged onto Hero1 (关羽); the third place stays empty
            P.Drag(new[] { "180", "570", "80", "570" });
            // The server's first place becoming -1 shows the client sent the new order.
            Until(() => c.Mercenary[0] == -1);
            Assert.Equal(new[] { -1, 0, -2 }, Summer_Cache.inventoryData.mercinaryList);
            // a tap on the empty place after it moves nothing (the hidden cursor meets no tab)
            P.Click(W + "/Window/Heros/Hero3");
            Run(1f);
            Assert.Equal(new[] { -1, 0, -2 }, Summer_Cache.inventoryData.mercinaryList);
        }

        [Fact]
        public void J26_HeroPointShopExchangesHeroPointsForAHero()
        {
            var c = OpenBag("bag07");
            var attr = KCoreManager.inst.mMainSceneManager.mAttributeManager._attributeScript;
            // The hero-point shop is opened through the attribute script, bypassing its button.
            attr.hpwindow.EnterWindow(KCoreManager.inst.mConnectPanel);
            const string HW = W + "/HeroPointWindow";
            Until(() => P.Find(HW + "/HeroPoint/PriceWord") != null);
            Assert.Equal("0", Text(HW + "/HeroPoint/PriceWord"));
            P.Click(HW + "/Goods/Grids/Goods1/BuyButton");
            Assert.Equal("魂晶不足，分解武将可获得魂晶。", Text(TOAST));
            // The server gets 100 hero points directly; the refresh below makes the client read
            // them.
            lock (game.Server.State.Lock) c.HeroPoint = 100;
            P.Click(HW + "/RefreshCD/RefreshButton");
            // The refresh costs 20 gold (50 to 30) and brings the new point total into the label.
            Until(() => c.Gold == 30 && Text(HW + "/HeroPoint/PriceWord") == "100");
            // Keeps the hero id on offer in the first goods place to find it in the bag after
            // buying.
            int id = c.HeroPointGoods[0];
            Run(2f);
            P.Click(HW + "/Goods/Grids/Goods1/BuyButton");
            Until(() => P.Find(TOAST) != null && Text(TOAST) == "兑换成功！");
            // 100 minus the 20 the hero cost leaves 80.
            Assert.Equal(80, c.HeroPoint);
            Assert.Equal("-", Text(HW + "/Goods/Grids/Goods1/PriceWord"));
            // The bought hero appears in the client's bag at slot 11.
            Assert.Contains(Summer_Cache.inventoryData.inventoryList, i => i != null && i.type == KGameDefine.InventoryType.HERO && i.id == id && i.slot_id == 11);
        }

        [Fact]
        public void J27_SortJoinsTheBagAndEquipAllWearsTheBest()
        {
            var c = OpenBag("bag08");
            lock (game.Server.State.Lock)
            {
                // Moves the hero to slot 20 and puts a second stack of four of item 0 in slot 0,
                // on the server only, so the sort has work to do.
                game.Server.Actions.FindBagItem(c, 0).Slot = 20;
                game.Server.Actions.Bag(c).Add(new InvenItem { Slot = 0, Type = InvenType.ITEM, Id = 0, Num = 4 });
            }
            P.Click(W + "/Window/Inventory/SortButton");
            // heroes first, then pets, equipment ...; the two stacks of 体力丹 are one
            Until(() => Summer_Cache.inventoryData.inventoryList[7]?.num == 9);
            Assert.Equal(4, Item(c, 0).Id);
            Assert.Null(Item(c, 20));
            // The merged stacks free one place, so the fragment ends at index 10 and index 11 is
            // empty.
            Assert.Equal(KGameDefine.InventoryType.FRAGMENT, Summer_Cache.inventoryData.inventoryList[10].type);
            Assert.Null(Summer_Cache.inventoryData.inventoryList[11]);
            P.Click(W + "/Window/Inventory/AllEquipButton");
            Until(() => Summer_Cache.inventoryData.GetEquipedAt(GameActions.WornSlot(0, 1)) != null);
            // Equip-all wears the armor (id 3) and the helmet (id 4) at once.
            Assert.Equal(3, Item(c, GameActions.WornSlot(0, 4)).Id);
            Assert.Equal(4, Item(c, GameActions.WornSlot(0, 1)).Id);
            // A second press finds nothing better and answers with a dialog.
            P.Click(W + "/Window/Inventory/AllEquipButton");
            Until(() => P.Find(DIALOG) != null);
            Assert.Equal("没有可以更换的装备", Text(DIALOG + "/TextAreaLabel"));
        }

        [Fact]
        public void J28_J30_GridShowsLevelRarityCountAndIcon()
        {
            var c = OpenBag("bag09");
            lock (game.Server.State.Lock)
            {
                var e = game.Server.Actions.FindBagItem(c, 3);
                // Edits the weapon in slot 3 on the server; the sort makes the client reload the
                // bag and show the edit.
                e.Level = 3;
                e.Data = "9,10;19,2";
            }
            P.Click(W + "/Window/Inventory/SortButton");
            Until(() => P.Find(Box(3) + "/TopLabel/Label") != null);
            var grid = P.Find(Box(3)).GetComponent<InventoryGrid>();
            // The level of 3 set above shows as "+3".
            Assert.Equal("+3", Text(Box(3) + "/TopLabel/Label"));
            Assert.Equal("rare_1", grid.BGImg.spriteName);
            // The icon comes from EquipInfo row 2's texture_id.
            Assert.Equal("" + KGameData.sJSData_EquipInfo[2]["texture_id"].toInt(), grid.texutreSprite.mSprite.spriteName);
            // a chest shows its count; the hero's icon comes from the hero atlas
            Assert.Equal("2", Text(Box(9) + "/BottomLabel/Label"));
            Assert.Same(KInvenroyTextureManager.sArrTexture_Hero[0], P.Find(Box(0)).GetComponent<InventoryGrid>().texutreSprite.mSprite.atlas);
        }

        [Fact]
        public void J30_AFragmentsMarkComesFromTheCommonAtlas()
        {
            OpenBag("bag13");
            // Box 10 holds the fragment in the starting bag.
            var mark = P.Find(Box(10) + "/frag_gird").GetComponentInChildren<UISprite>();
            Assert.Equal("fragment", mark.spriteName);
            Assert.Equal("UI_Non_Battle_Comm_High", mark.atlas?.name);
        }

        [Fact]
        public void J29_ChestShowsItsContentsAndOpensIntoAwards()
        {
            var c = OpenBag("bag10");
            P.Click(Box(9));
            // The chest lists two contents, 1000 and 2000 money.
            Assert.Equal("银两1000", Text(W + "/EquipInfo/NudeBody/DragInfo/ChestContain/Grid/Contain0/Word"));
            Assert.Equal("银两2000", Text(W + "/EquipInfo/NudeBody/DragInfo/ChestContain/Grid/Contain1/Word"));
            P.Click(NUDE + "/EquipButton");
            const string AWARD = "UI Root/ConnectPanel/TempPanelNode/KAwardShowUnit(Clone)/ShowComps";
            Until(() => P.Find(AWARD) != null);
            // Opening one chest adds 1000 + 2000 = 3000 to the starting 1000, giving 4000, and its
            // count drops from 2 to 1.
            Assert.Equal(4000, c.Money);
            Assert.Equal("银两", Text(AWARD + "/Label_Name"));
            Assert.Equal("+3000", Text(AWARD + "/Label_Text"));
            Assert.Equal("1", Text(Box(9) + "/BottomLabel/Label"));
            Assert.EndsWith("4000", Text("Label_Money"));
            // the fragment exchange needs ten; the client says so before asking
            P.Click(Box(10));
            P.Click(NUDE + "/EquipButton");
            // Refused on the client, with no request sent.
            Assert.Equal("碎片数量需要达到[ff0000]10", Text(TOAST));
        }
    }
}
