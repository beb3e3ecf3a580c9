/*
 * These tests drive the game client through its charge screens against the test game server by
 * clicking UI paths and reading labels, then check both the shown text and the server's Character
 * record. Each test makes its own account through the shared GameFixture and enters the main scene
 * first. A paid charge is produced by setting GHallTotalPay.sTestReceipt around a single click in
 * PaidCharge; without it the tests expect the unfinished-payment dialog. Static settings changed
 * by a test are put back in finally blocks so a failed assertion cannot carry them into later
 * tests on the same fixture.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 18: charge and VIP (J65), first-charge gift (J66), monthly card (J67), platform SDK glue (J68).
    public class ChargeTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// A pack is addressed by appending its grid child name to PACKS, as in PACKS + "6".
        /// </summary>
        const string CHARGE = "UI Root/MainScene/Panels/Charge/Anchor/offset/All";
        const string PACKS = CHARGE + "/Frame_Charge/Packs/Grid/";
        /// <summary>
        /// Module windows are instantiated clones, hence "(Clone)" in the path, and exist only
        /// after their opening button has been clicked.
        /// </summary>
        const string MONTH = "UI Root/MainScene/Modules/MonthlyGoldWindow(Clone)/Window";
        const string FIRST = "UI Root/MainScene/Modules/Panel_FirstCharge(Clone)";
        readonly GameFixture game;
        public ChargeTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// The account and the character both take the name acc. The default of 50 gold is the base
        /// of the later totals, for example 50 + 200 + 110 = 360.
        /// </summary>
        Character EnterMainScene(string acc, int gold = 50)
        {
            var c = game.NewAccountWithChar(acc, acc, gold: gold);
            game.EnterMainScene(c);
            return c;
        }

        /// Clicks, then waits for the message dialog and gives its text, closing it.
        static string DialogAfter(string click)
        {
            P.Click(click);
            return DialogText();
        }

        /// A charge button pressed with the payment service set to pay, as the test's own call.
        static string PaidCharge(string button)
        {
            // The receipt is set just before the click and cleared in finally, so only this one
            // click is paid, even if the dialog wait throws.
            GHallTotalPay.sTestReceipt = "test-receipt";
            try { return DialogAfter(button); }
            finally { GHallTotalPay.sTestReceipt = null; }
        }

        [Fact]
        public void J65_PacksAndVipFromTheTablesAndAChosenPackIsNotPaid()
        {
            var c = EnterMainScene("chg01");
            P.Click("Button_Charge");
            // Pack 6 is the 100-gold pack for 10 yuan with a one-time bonus, and these are the
            // texts the tests read for it.
            Assert.Equal("100元宝", Text(PACKS + "6/GetGoldComp/Label_Charge_Value_1"));
            Assert.Equal("10元", Text(PACKS + "6/RMB_Label"));
            Assert.Equal("另赠送100元宝(限购1次)", Text(PACKS + "6/Hint_Label"));
            Assert.Equal("月卡", Text(PACKS + "0/GetGoldComp/Label_Charge_Value_1"));
            Assert.Equal("0", Text(CHARGE + "/Vip/Label_VipLevel"));
            Assert.Equal("再充值" + KGameDefine.LABEL_COLOR_GOLD + "100元宝[-]即可成为VIP1", Text(CHARGE + "/Vip/Label_ToNext"));
            // With no receipt set, the click ends in the unfinished-payment dialog.
            Assert.Equal("支付未完成", DialogAfter(PACKS + "6"));
            // the test server's fixed receipt was not handed out by the payment service
            XSConfig.sNowPlatform = XSPurchaseConfig.Platform.TestServer;
            try { Assert.Equal("支付未完成", DialogAfter(PACKS + "6")); }
            finally { XSConfig.sNowPlatform = XSPurchaseConfig.Platform.AnySDK; }
            // Nothing was credited: gold is still the starting 50, FirstCharge is still 0, and the
            // panel's gold label ends in 50.
            Assert.Equal(50, c.Gold);
            Assert.Equal(0, c.FirstCharge);
            Assert.EndsWith("50", Text(CHARGE + "/Vip/Label_Gold"));
        }

        [Fact]
        public void J65_PaidChargeIsCreditedAndRaisesTheVipLevelWhoseGiftIsTakenOnce()
        {
            var c = EnterMainScene("chg02");
            P.Click("Button_Charge");
            // first charge of a pack: doubled; the second time: the pack's extra gold
            Assert.Equal("充值成功\n已获得200元宝", PaidCharge(PACKS + "6"));
            Assert.Equal("充值成功\n已获得110元宝", PaidCharge(PACKS + "6"));
            // The starting 50, plus 200 for the doubled first charge, plus 110 for the second
            // charge, gives 360.
            Assert.Equal(360, c.Gold);
            Assert.Equal("1", Text(CHARGE + "/Vip/Label_VipLevel"));
            // The VIP total is 200, the two base amounts of 100, not the 310 credited, so bonus
            // gold does not count toward VIP. VIP2 needs 500.
            Assert.Equal("200/500", Text(CHARGE + "/Vip/Label_ChargeTotal"));
            // The remaining amount is 500 − 200 = 300.
            Assert.Equal("再充值" + KGameDefine.LABEL_COLOR_GOLD + "300元宝[-]即可成为VIP2", Text(CHARGE + "/Vip/Label_ToNext"));

            P.Click(CHARGE + "/Frame_Charge/ChargeGiftComps");
            string row = "UI Root/MainScene/Panels/Charge/VipAwardSubPanel/List/Grid/AwardOne(Clone)/";
            // Only the VIP1 gift can be taken, so the row for the next level stays disabled.
            Assert.False(Enabled(row + "2"));
            // This is the count of item id 1 before the gift, to compare against afterwards.
            int stones = Items(c, 1);
            P.Click(row + "1");
            // The test waits for the server flag and then runs half a second so the client can
            // apply the reply.
            Until(() => c.ChargeGiftFlag == 1);
            Run(0.5f);
            // The gift adds 50 gold (360 → 410), 10000 money on top of the 1000 start, and two of
            // item 1.
            Assert.Equal(410, c.Gold);
            Assert.Equal(11000, c.Money);
            Assert.Equal(stones + 2, Items(c, 1));
            Assert.False(Enabled(row + "1"));
            Assert.Equal("已领取", Text(row + "1/Label"));
        }

        [Fact]
        public void J65_SwipesTurnTheVipPagesWithinTheTable()
        {
            EnterMainScene("chg03");
            P.Click("Button_Charge");
            P.Click(CHARGE + "/Button_Switch");
            string page = CHARGE + "/VipInfo/Content/Label_InfoVipLevel";
            Assert.Equal("VIP1特权", Text(page));
            // Swipe presses at x1, moves to x2 and releases with y fixed at 320, running frames
            // between so the UI sees a separate press and release.
            void Swipe(float x1, float x2)
            {
                Input.mousePosition = new Vector3(x1, 320, 0);
                Input.HostMouseButton(0, true);
                Run(0.1f);
                Input.mousePosition = new Vector3(x2, 320, 0);
                Input.HostMouseButton(0, false);
                Run(0.5f);
            }
            // A rightward swipe on VIP1 does not turn the page, because there is no page before
            // it.
            Swipe(300, 700);
            Assert.Equal("VIP1特权", Text(page));
            Swipe(700, 300);
            Swipe(700, 300);
            // Two leftward swipes go from VIP1 to VIP2 to VIP3.
            Assert.Equal("VIP3特权", Text(page));
            Assert.Contains("累计充值" + KGameDefine.LABEL_COLOR_GOLD + "2000元宝", Text(CHARGE + "/VipInfo/Content/Label_VipOptionDesc"));
            Swipe(700, 300);
            // VIP3 is the last page, so one more leftward swipe leaves it there.
            Assert.Equal("VIP3特权", Text(page));
            // a swipe that starts off the VIP page does not turn it
            Swipe(60, 20);
            Assert.Equal("VIP3特权", Text(page));
        }

        [Fact]
        public void J66_FirstChargeGiftIsShutBeforeAChargeAndTakenOnceAfter()
        {
            var c = EnterMainScene("chg05");
            P.Click("Button_FirstCharge");
            Assert.Equal("100", Text(FIRST + "/Gift/Contain0/WordInner"));
            // Before any charge the take-award button is disabled.
            Assert.False(Enabled(FIRST + "/Button_TakeAward"));

            P.Click(FIRST + "/Button_Charge");
            // Pack 5 credits 600 gold, which brings the total to 650.
            Assert.Equal("充值成功\n已获得600元宝", PaidCharge(PACKS + "5"));
            P.Click(CHARGE + "/Button_Close");
            P.Click("Button_FirstCharge");
            Assert.True(Enabled(FIRST + "/Button_TakeAward"));
            int pills = Items(c, 0);
            P.Click(FIRST + "/Button_TakeAward");
            // The first-charge button leaves the scene once the gift is taken, and the test uses
            // that as the sign that the server has answered.
            Until(() => P.Find("Button_FirstCharge") == null);
            Assert.Equal(650 + 100, c.Gold);
            // The gift adds 5000 money to the starting 1000 and five of item 0.
            Assert.Equal(1000 + 5000, c.Money);
            Assert.Equal(pills + 5, Items(c, 0));
            Assert.False(Enabled(FIRST + "/Button_TakeAward"));
        }

        [Fact]
        public void J67_MonthlyCardBoughtThenTheDaysGoldTakenOnce()
        {
            var c = EnterMainScene("chg06");
            P.Click("Button_MonthlyGold");
            // The window is loaded asynchronously, so the test waits for its rest-days label
            // before reading it.
            Until(() => P.Find(MONTH + "/Rest/Value") != null);
            Assert.Equal("剩余0天", Text(MONTH + "/Rest/Value"));
            Assert.False(Enabled(MONTH + "/GetButton"));
            // An unpaid click buys nothing, so MonthRestDay stays 0.
            Assert.Equal("支付未完成", DialogAfter(MONTH + "/ChargeButton"));
            Assert.Equal(0, c.MonthRestDay);

            // A paid card credits 300 gold and 30 days.
            Assert.Equal("充值成功\n已获得300元宝", PaidCharge(MONTH + "/ChargeButton"));
            Assert.Equal("剩余30天", Text(MONTH + "/Rest/Value"));
            Assert.True(Enabled(MONTH + "/GetButton"));
            P.Click(MONTH + "/GetButton");
            // Taking the day's gold uses up one day, 30 → 29, and the take button then turns off.
            Until(() => Text(MONTH + "/Rest/Value") == "剩余29天");
            // The starting 50, plus 300 for the card, plus the day's 150, gives 500.
            Assert.Equal(50 + 300 + 150, c.Gold);
            Assert.False(Enabled(MONTH + "/GetButton"));
        }

        [Fact]
        public void J68_SdkLogoutMessageReturnsToLogin()
        {
            EnterMainScene("chg07");
            // The sLogout message goes to an AnySDKCallbackManager on a new GameObject named
            // "AnySDK", as the platform SDK would send it. RequireReceiver makes Unity report an
            // error if no method takes the message.
            new GameObject("AnySDK").AddComponent<AnySDKCallbackManager>().gameObject.SendMessage("sLogout", "channel", SendMessageOptions.RequireReceiver);
            // The wait runs up to 40 seconds, until the login scene is loaded and its login button
            // exists.
            Until(() => Application.loadedLevelName == "LoginScene" && P.Find("Button_Login") != null, 40f);
            Assert.True(AnySDKSDK.isSwitchAccount);
        }
    }
}
