/*
 * UI tests that drive the game client through the shop screens while a server fixture holds the
 * account state. Each test makes its own account through EnterMainScene, clicks through a panel by
 * scene path or object name, and waits with Until for the client to react. It then checks both the
 * client's cached character data and the server-side Character or bag. Gold and money are set on
 * the server character before entering, and each expected balance is worked out from those
 * starting values and from the client's game data tables.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 17: black market (J61), item store (J62), money tree (J63), lottery and the hero-point exchange (J64).
    public class ShopTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// Panel roots ending in (Clone) are instantiated modules, so these paths resolve only
        /// while that panel is open.
        /// </summary>
        const string DIALOG_TEXT = DIALOG + "/TextAreaLabel";
        const string MARKET = "UI Root/MainScene/Modules/Panel_BlackMarket(Clone)";
        const string STORE = "UI Root/MainScene/Modules/Panel_ItemStore(Clone)/Anchor/offset/CenterObjs";
        const string LOTTERY = "UI Root/MainScene/Modules/Panel_Lottery(Clone)";
        const string TREE = "UI Root/MainScene/Panels/MoneyTree/Anchor";
        /// <summary>
        /// Shared by every test in the class through IClassFixture, so each test keeps its state
        /// apart by using a distinct account name.
        /// </summary>
        readonly GameFixture game;
        public ShopTests(GameFixture game) { this.game = game; }

        /// A character past the level gates in the main scene, as KLoginManager enters it.
        Character EnterMainScene(string acc, int gold, int money = 1000)
        {
            var c = game.NewAccountWithChar(acc, acc, level: 30, gold: gold);
            // Set after creation but before entering, so the client loads this amount at entry.
            c.Money = money;
            game.EnterMainScene(c);
            // Without this reset, a confirm panel suppressed by an earlier test would not appear,
            // and the later clicks on PAY_OK would find nothing.
            KPayConfirmPanel.sCleanAllPayconfirm();  // other tests tick "don't ask again"
            return c;
        }

        /// <summary>
        /// Only entries with a non-negative slot count as in the bag; with no match it returns
        /// null, so reading Num from the result throws.
        /// </summary>
        InvenItem BagItem(Character c, int type, int id) => game.Server.Actions.Bag(c).FirstOrDefault(i => i.Slot >= 0 && i.Type == type && i.Id == id);

        [Fact]
        public void J61_BlackMarketSellsEquipmentWithWordsAndItemsIntoTheBag()
        {
            var c = EnterMainScene("shop01", gold: 100, money: 5000);
            // Fills the market on the server first, so the next line can overwrite slot 0 of the
            // item list before the client opens the panel.
            Post(c, NetAction.GET_BLACK_MARKET_DATA);
            c.MarketItem[0] = InvenType.ITEM + ":1";  // 500 money, 10% off
            P.Click("Building_BlackMarket");
            Until(() => P.Find(MARKET + "/Anchor/Layer_0/CenterObjs/Grids/Grid2") != null);
            // Read before buying, because the purchase sets this slot to -1, as the assert below
            // checks.
            int equip = c.MarketEquip[2];
            P.Click("Grid2");
            Assert.Equal(KMulLanguage.sGetEquipName(equip), Text(MARKET + "/Anchor/Layer_0/CenterObjs/InfoComps/NameFrame/Label_Name"));
            P.Click("Button_Buy");
            Until(() => P.Find(MARKET + "/EquipDescPopMenu") != null);
            Assert.Equal(-1, c.MarketEquip[2]);
            var bought = game.Server.Actions.FindBagItem(c, KBlackMarketPanelSlot());
            Assert.Equal(equip, bought.Id);
            // Counts the semicolon-separated parts before the first '#'; for example "a;b;c#x"
            // gives 3, and the detail popup must then show 3 lines that contain "(".
            int words = bought.Data.Split('#')[0].Split(';').Length;
            Assert.Equal(words, Text(MARKET + "/EquipDescPopMenu/Label_Detail").Split('\n').Count(l => l.Contains("(")));
            int buy = KGameData.sJSData_EquipInfo[equip]["buy_price"].toInt(), sell = KGameData.sJSData_EquipInfo[equip]["sell_price"].toInt();
            // The drop is the equipment table's buy_price, taken from a starting balance of 5000.
            Assert.Equal(5000 - buy, c.Money);
            // the card sells it back at once
            P.Click("Button_Sell");
            if (P.Find(DIALOG_TEXT) != null) P.Click(DIALOG + "/OkButton");  // a purple one asks first
            // Polls the client cache rather than the server, so the wait ends only once the sell
            // reply has reached the client.
            Until(() => ValvaVio_Caches.sCharData.mMoney == 5000 - buy + sell);
            Assert.Equal("出售成功，获得" + sell + "银两。", Text(TOAST));
            Assert.Null(game.Server.Actions.FindBagItem(c, bought.Slot));

            // an item at its discounted price, which the money just reaches
            P.Click("Button_Tag_Item");
            P.Click("Grid0");
            // 500 less 10% gives the 450 shown in the price label.
            Assert.StartsWith("售价:" + KGameDefine.LABEL_COLOR_MONEY + "450", Text(MARKET + "/Anchor/Layer_0/CenterObjs/BuyComps/Label_Price"));
            // Both the server and the client cache are set, so the client's own check lets the
            // purchase through and 450 - 450 leaves exactly 0.
            c.Money = ValvaVio_Caches.sCharData.mMoney = 450;
            P.Click("Button_Buy");
            Until(() => P.Find(TOAST) != null && Text(TOAST) == "物品已放入行囊。");
            Assert.NotNull(BagItem(c, InvenType.ITEM, 1));
            Assert.Equal(0, c.Money);
        }

        /// <summary>
        /// Slot in which the black-market panel recorded the equipment it just bought; the cast
        /// assumes the panel is open.
        /// </summary>
        int KBlackMarketPanelSlot() => ((KBlackMarketPanel)Object.FindObjectOfType(typeof(KBlackMarketPanel))).mBuyNewEquipSlotID;

        [Fact]
        public void J62_ItemStoreBuysAQuantityForGoldAndAnItemForMoney()
        {
            var c = EnterMainScene("shop02", gold: 100);
            // A new character's bag must already hold items 0 and 1, otherwise BagItem returns
            // null and this line throws.
            int pills = BagItem(c, InvenType.ITEM, 0).Num, stones = BagItem(c, InvenType.ITEM, 1).Num;
            P.Click("Button_ItemStore");
            Until(() => P.Find(STORE + "/Label_ItemName") != null);
            Assert.Equal("体力丹", Text(STORE + "/Label_ItemName"));
            P.Click("Button_Increase");
            P.Click("Button_Increase");
            // The count goes from 1 to 3 and the price reads 60, so one unit costs 20 gold; 100 -
            // 60 leaves the 40 awaited below.
            Assert.Equal("60", Text(STORE + "/BuyComps/Label_Price"));
            P.Click("Button_Buy");
            P.Click(PAY_OK);
            Until(() => ValvaVio_Caches.sCharData.mGold == 40);
            Assert.Equal(pills + 3, BagItem(c, InvenType.ITEM, 0).Num);
            Assert.EndsWith("40", Text("UI Root/MainScene/Modules/Panel_ItemStore(Clone)/Anchor/offset/Label_Gold"));

            P.Click("Button_Tag_Money");
            Until(() => Text(STORE + "/Label_ItemName") == "强化石");
            // the VIP good shows locked and cannot be bought
            P.Click("InventoryGrid#2");
            Assert.Equal("???", Text(STORE + "/BuyComps/Label_Price"));
            Assert.False(P.Find("Button_Buy").GetComponent<UIButton>().isEnabled);
            P.Click("InventoryGrid#1");
            P.Click("Button_Buy");
            // The default money of 1000 drops to 500, so the bought stone costs 500.
            Until(() => ValvaVio_Caches.sCharData.mMoney == 500);
            Assert.Equal(stones + 1, BagItem(c, InvenType.ITEM, 1).Num);
        }

        [Fact]
        public void J63_MoneyTreeShakesGoldIntoMoneyUntilTheGoldRunsOut()
        {
            var c = EnterMainScene("shop03", gold: 60);
            P.Click("Button_MoneyTree");
            // The shake count starts at 1; two increases raise it to 3.
            Assert.Equal("1", Text(TREE + "/Label_ChangeNum"));
            P.Click("Button_Increase");
            P.Click("Button_Increase");
            P.Click("Button_Shake");
            P.Click(PAY_OK);
            // Money per shake, indexed by the character's level of 30.
            int rate = KGameData.sjsData_MoneyTree_Data[30].toInt();
            Until(() => ValvaVio_Caches.sCharData.mMoney == 1000 + 3 * rate);
            // Gold spent comes from the server's own formula for 3 shakes, subtracted from the
            // starting 60.
            Assert.Equal(60 - GameActions.ShakeGold(3), c.Gold);
            Assert.Equal(3, c.MoneyTreeTime);
            Assert.Contains("7", Text(TREE + "/Label_Text"));
            Assert.EndsWith("" + (1000 + 3 * rate), Text("Label_Money"));
            // four more cost 20 + 20 + 40 + 40: more than the gold left
            for (int i = 0; i < 3; i++) P.Click("Button_Increase");
            P.Click("Button_Shake");
            Assert.Contains("元宝不足", Text(DIALOG_TEXT));
            // Refused on the client, so nothing reaches the server and the shake count stays at 3.
            Assert.Equal(3, c.MoneyTreeTime);
        }

        [Fact]
        public void J64_LotteryFreeGoldAndTenDrawsDecomposeAndTheHeroPointMarket()
        {
            var c = EnterMainScene("shop04", gold: 200);
            // Counts only heroes in real bag slots, so the checks below see draws and
            // decompositions.
            System.Func<int> heroes = () => game.Server.Actions.Bag(c).Count(i => i.Slot >= 0 && i.Type == InvenType.HERO);
            int before = heroes();
            P.Click("Building_Lottery");
            Until(() => P.Find(LOTTERY + "/Anchor/main/Label_Gold") != null);
            P.Click("Button_Hero_Free");
            Until(() => P.Find(LOTTERY + "/LotteryTake/Button_OK") != null);
            // The newest bag entry is taken as the hero just drawn.
            var drawn = game.Server.Actions.Bag(c).Last();
            Assert.Equal(before + 1, heroes());
            Assert.Equal(KGameData.sJSData_HeroData[drawn.Id]["name"].toString(), Text(LOTTERY + "/LotteryTake/Items/Grid/ItemBase(Clone)/Name"));
            P.Click("Button_OK");
            // the free draw cools down
            Assert.False(P.Find("Button_Hero_Free").GetComponent<UIButton>().isEnabled);
            Assert.EndsWith("后免费", Text(LOTTERY + "/Anchor/main/centerObjs/Lottery_Gold/Hero/Button_Hero_Free/Label"));

            P.Click("Button_Hero_10_Time");
            P.Click(PAY_OK);
            Until(() => P.Find(LOTTERY + "/LotteryTake/Button_OK") != null);
            // The free draw cost nothing, so 200 falling to 20 means ten draws cost 180.
            Assert.Equal(20, c.Gold);
            Assert.Equal(10, P.Find(LOTTERY + "/LotteryTake/Items/Grid").transform.childCount);
            Assert.Equal(before + 11, heroes());
            // the blue and lower ones of the ten go into hero points
            P.Click("Button_Decompose");
            Until(() => P.Find(LOTTERY + "/DecomposePanel/Label") != null);
            Assert.True(c.HeroPoint > 0);
            Assert.Equal("分解获得" + c.HeroPoint, Text(LOTTERY + "/DecomposePanel/Label"));
            // Decomposition removes some of the eleven new heroes from the bag.
            Assert.True(heroes() < before + 11);
            P.Click(LOTTERY + "/DecomposePanel/Button_OK");
            // ten more with the gold left: refused on the client
            P.Click("Button_Hero_10_Time");
            Assert.Contains("元宝不足", Text(DIALOG_TEXT));
            P.Click(DIALOG + "/CloseButton");

            // the hero-point market: its goods, bought with the decomposed points
            lock (game.Server.State.Lock) c.HeroPoint = 100;
            P.Click("Button_Fame_Tag");
            Until(() => P.Find(LOTTERY + "/Anchor/main/centerObjs/ExchangeWindow/Grid/000/0") != null);
            Assert.Equal("魂晶:100", Text("Label_Currency"));
            var goods = c.HeroPointExchange.Goods[0];
            P.Click(LOTTERY + "/Anchor/main/centerObjs/ExchangeWindow/Grid/000/0");
            // The good's fifth field is the amount the hero points drop by when it is bought.
            Until(() => ValvaVio_Caches.sCharData.mHeroPoint == 100 - goods[4]);
            Assert.Equal("已兑换", Text(LOTTERY + "/Anchor/main/centerObjs/ExchangeWindow/Grid/000/0/Label"));
            Assert.Equal("" + (100 - goods[4]), Text(LOTTERY + "/Anchor/main/Label_HeroPoint"));
        }
    }
}
