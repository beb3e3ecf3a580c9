/*
 * Runs the client's activity screens against the fixture's server and checks both what the client
 * shows and what the server's Character then holds. Every test enters with its own account name
 * through Enter. Enter can take a setup callback that changes the server character before the
 * client enters the main scene, so the client starts from that state. Clicks go through P.Click,
 * UICamera or, in Force, the button's listener. Results are read from label text, enabled state
 * and the client's cached data. Gold reads the client's cache, while c.Gold, c.Money and the like
 * read the server's object.
 */
using System;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 19: the activities hub and its sub-activities, the event list, bonus-rate events, gift box, achievements,
    /// daily quests and the 30-day gift (J69-J74).
    public class ActivityTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// These are the root paths of the cloned panels. The tests append the rest of each path,
        /// so a change in a panel's hierarchy is made here once.
        /// </summary>
        const string ACT = "UI Root/MainScene/Modules/Panel_Activity(Clone)/Anchor/Main/";
        const string GIFT = "UI Root/MainScene/Modules/Panel_Gift(Clone)/Anchor/offset/Main/";
        const string DAILY = "UI Root/MainScene/Modules/Panel_DailyQuest(Clone)/Anchor/";
        readonly GameFixture game;
        public ActivityTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// This is the client's cached gold, not the server's c.Gold. Asserting on it shows that a
        /// server change has reached the client.
        /// </summary>
        static int Gold => ValvaVio_Caches.sCharData.mGold;

        /// Presses a button even when the client shows it disabled: the panel's own check answers.
        static void Force(string path)
        {
            var go = P.Find(path);
            // UIEventListener.Get returns the object's listener, adding one if it has none. Its
            // onClick is called with go as the sender, skipping whatever the normal click route
            // would check first.
            UIEventListener.Get(go).onClick(go);
        }

        /// <summary>
        /// Assert.Contains on strings passes when the message is a substring of the dialog's text,
        /// so the dialog may say more than the message.
        /// </summary>
        static void Dialog(string text) => Assert.Contains(text, DialogText());

        Character Enter(string acc, int level, int gold, Action<Character> setup = null)
        {
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold, ap: 10);
            // setup runs on the server character before EnterMainScene, so the client loads the
            // changed state on entry.
            setup?.Invoke(c);
            game.EnterMainScene(c);
            CloseNotices();
            return c;
        }

        /// The server's gold changes (as another area's action would); the background refresh brings it to the client.
        void ServerGold(Character c, int gold)
        {
            // The server's character is changed directly under the server state's lock, not
            // through a client request. The client therefore learns of it only from the background
            // refresh.
            lock (game.Server.State.Lock) c.Gold = gold;
            // The rate is set to 1 only for this wait, and the earlier value is put back
            // afterwards.
            var rate = KCoreManager.inst.mBackgroundAutoConnectRate;
            KCoreManager.inst.mBackgroundAutoConnectRate = 1;
            Until(() => Gold == gold);
            KCoreManager.inst.mBackgroundAutoConnectRate = rate;
        }

        /// The hub's button of a sub-activity (KActivity_MainPanel.ActivityType).
        void OpenActivity(int id, string shown)
        {
            // The hub is clicked open only when its title label is absent. A second OpenActivity
            // in the same test, as in the charge test, then just switches tabs.
            if (P.Find(ACT + "Title/Label") == null) P.Click("Button_ActivityMain");
            Until(() => P.Find(ACT + "Buttons/Grid") != null);
            // Every grid button whose mActivityID equals id is clicked. shown must be a path that
            // only the wanted tab has, since the method returns as soon as that path is found.
            foreach (var comp in P.Find(ACT + "Buttons/Grid").GetComponentsInChildren<KActivity_Button_Base_Comp>())
                if (comp.mActivityID == id) UICamera.Click(comp.mButton_Click.gameObject);
            Until(() => P.Find(ACT + shown) != null);
        }

        [Fact]
        public void J69_HubOpensTheActivityWithAwardsAndALevelGiftIsTakenOnce()
        {
            var c = Enter("act01", 10, 0);
            // at noon (GameFixture.HOUR) the hub opens on the AP recover; the level gifts are the next tab
            P.Click("Button_ActivityMain");
            Until(() => P.Find(ACT + "RecoverAP/Button_Recover") != null);
            OpenActivity(1, "LevelUp/Content_0/Label_Name");
            Until(() => Text(ACT + "LevelUp/Content_0/Label_Name") == "5级礼包");
            // At level 10 the second row is expected to be takable and the third not.
            Assert.True(Enabled(ACT + "LevelUp/Content_1/Button_Take"));
            Assert.False(Enabled(ACT + "LevelUp/Content_2/Button_Take"));
            P.Click(ACT + "LevelUp/Content_1/Button_Take");
            // The character entered with 0 gold, so 50 is exactly the gift's gold. The same button
            // must then read as taken and stay disabled.
            Until(() => Gold == 50);
            Assert.Equal("已领取", Text(ACT + "LevelUp/Content_1/Button_Take/Label"));
            Assert.False(Enabled(ACT + "LevelUp/Content_1/Button_Take"));
            Assert.EndsWith("50", Text("Label_Gold"));
        }

        [Fact]
        public void J69_SigninSignsTodayFixesAMissedDayForGoldAndTakesTheTotal()
        {
            // today is the day of the month counted from 0, which is the bit expected in
            // SigninFlags. On the 5th it is 4, and signing gives 1 << 4 = 16.
            int today = DateTime.Now.Day - 1;
            var c = Enter("act02", 5, 10);
            OpenActivity(3, "Signin/Button_Signin");
            Assert.Equal("累计签到2天", Text(ACT + "Signin/Award_2/Title"));
            P.Click(ACT + "Signin/Button_Signin");
            Until(() => !Enabled(ACT + "Signin/Button_Signin"));
            Assert.Equal(1 << today, c.SigninFlags);
            Assert.False(Enabled(ACT + "Signin/Award_2/Button_Take"));
            // On the 1st there is no earlier day to make up, so the fix button is expected to be
            // disabled and the test stops here.
            if (today == 0)
            {
                Assert.False(Enabled(ACT + "Signin/Button_Fixsignin"));
                return;
            }
            // a missed day costs 20 gold: 10 is too little, the client says so
            P.Click(ACT + "Signin/Button_Fixsignin");
            Dialog("元宝不足");
            // With 30 gold, the fix costing 20 can be paid and 10 remains. That 10 is the client
            // gold awaited after the dialog is confirmed.
            ServerGold(c, 30);
            P.Click(ACT + "Signin/Button_Fixsignin");
            Until(() => P.Find(DIALOG) != null);
            P.Click(DIALOG + "/OkButton");
            Until(() => Gold == 10);
            // The fixed day is expected at bit 0. On the 5th the flags go from 16 to 16 | 1 = 17,
            // which is two signed days, and the Award_2 take button is then expected to be
            // enabled.
            Assert.Equal(1 << today | 1, c.SigninFlags);
            Assert.True(Enabled(ACT + "Signin/Award_2/Button_Take"));
            P.Click(ACT + "Signin/Award_2/Button_Take");
            Assert.Equal("签到2天礼包", Text(ACT + "Signin/ChestDetailPanel/anchor/Objs/Label_Name"));
            P.Click(ACT + "Signin/ChestDetailPanel/anchor/Objs/Button_Take");
            Until(() => Text(ACT + "Signin/Award_2/Button_Take/Label") == "已领取");
            Assert.Equal(2000, c.Money);
            // Award_5 is out of reach with two signed days. Forcing its button past the client's
            // disabled state must leave no take button in the detail panel.
            Force(ACT + "Signin/Award_5/Button_Take");
            Assert.Null(P.Find(ACT + "Signin/ChestDetailPanel/anchor/Objs/Button_Take"));
        }

        [Fact]
        public void J69_SlotMachineNeedsGoldAndGivesSomeBack()
        {
            // The 5 gold is below the cost of 10 that the panel shows, so the first start is
            // refused with a dialog.
            var c = Enter("act03", 5, 5);
            OpenActivity(4, "LaoHuJi/Button_Start");
            Assert.Equal("10", Text(ACT + "LaoHuJi/Label_CostGold"));
            Assert.Equal("3", Text(ACT + "LaoHuJi/Label_RemainTimes"));
            P.Click(ACT + "LaoHuJi/Button_Start");
            Dialog("元宝不足");
            ServerGold(c, 100);
            P.Click(ACT + "LaoHuJi/Button_Start");
            Until(() => Text(ACT + "LaoHuJi/Label_RemainTimes") == "2");
            // From 100 gold the spin costs 10 and leaves 90 on the server, so anything above 90 is
            // the win. For example, digit labels 0, 1 and 5 join to 015, which parses to 15; that
            // must equal the gold above 90 and lie from 5 to 30.
            int got = c.Gold - 90;
            Assert.InRange(got, 5, 30);
            Assert.Equal(got, int.Parse(Text(ACT + "LaoHuJi/Nums/0") + Text(ACT + "LaoHuJi/Nums/1") + Text(ACT + "LaoHuJi/Nums/2")));
            Assert.Equal("20", Text(ACT + "LaoHuJi/Label_CostGold"));
        }

        [Fact]
        public void J69_LimitedGiftIsBoughtOnceWithGold()
        {
            var c = Enter("act04", 5, 50);
            // The count of item 0 is taken before the purchase, so the gift's five can be checked
            // as a difference.
            int tonics = Items(c, 0);
            OpenActivity(9, "LimitBuyGift/Main/AwardComps/0/Button");
            Assert.Equal("三十元宝礼包", Text(ACT + "LimitBuyGift/Main/AwardComps/0/Label_Title"));
            P.Click(ACT + "LimitBuyGift/Main/AwardComps/0/Button");
            // 50 gold less this gift's price is awaited as 20, so the gift costs 30.
            Until(() => Gold == 20);
            Assert.Equal("已购买", Text(ACT + "LimitBuyGift/Main/AwardComps/0/Button/Label"));
            Assert.Equal(1000 + 10000, c.Money);
            Assert.Equal(tonics + 5, Items(c, 0));
            // With 20 gold left, the second gift's button is expected to bring up the gold dialog.
            P.Click(ACT + "LimitBuyGift/Main/AwardComps/1/Button");
            Dialog("元宝不足");
        }

        [Fact]
        public void J69_InviteCodeOfAnotherCharacterCountsForTheInviter()
        {
            // The inviter only has to exist on the server. It never enters, and its invite count
            // is read from the server object at the end.
            var inviter = game.NewAccountWithChar("act05a", "act05a");
            var c = Enter("act05", 5, 0);
            OpenActivity(2, "InviteFriend/Button_Confirm");
            // The player's own code is the character's uid in uppercase hex, the same format used
            // when the inviter's code is typed in below.
            Assert.Equal(c.CharUid.ToString("X"), Text(ACT + "InviteFriend/Label_MyCode"));
            P.Click(ACT + "InviteFriend/Button_Confirm");
            Assert.Equal("请输入好友的邀请码", Text(TOAST));
            P.Find(ACT + "InviteFriend/Input_Code").GetComponent<UIInput>().text = "FFFF";
            P.Click(ACT + "InviteFriend/Button_Confirm");
            Dialog("邀请码不存在");
            P.Find(ACT + "InviteFriend/Input_Code").GetComponent<UIInput>().text = inviter.CharUid.ToString("X");
            P.Click(ACT + "InviteFriend/Button_Confirm");
            // A valid code raises the invitee's gold from 0 to 10 and disables the confirm button.
            Until(() => Gold == 10);
            Assert.False(Enabled(ACT + "InviteFriend/Button_Confirm"));
            Assert.Equal(1, inviter.InvitedNum);
        }

        [Fact]
        public void J69_ChargeActivitiesShowTheChargeAndTheGrowPlanWantsVip()
        {
            Enter("act06", 10, 1000);
            OpenActivity(7, "GoldCharge/Main/Labels/Label_ChargeValue");
            Assert.Equal("0", Text(ACT + "GoldCharge/Main/Labels/Label_ChargeValue"));
            Assert.False(Enabled(ACT + "GoldCharge/Main/List/Grid/AwardRow(Clone)/0"));
            OpenActivity(6, "GrowPlan/Button_Buy");
            Until(() => Text(ACT + "GrowPlan/Label_BuyGold") == "500");
            // 1000 gold covers the 500 shown, so the refusal checked next comes from the VIP level
            // and not from gold.
            P.Click(ACT + "GrowPlan/Button_Buy");
            Dialog("VIP2才能购买成长计划");
        }

        [Fact]
        public void J69_ApIsRecoveredOnceInTheNoonAndEveningWindows()
        {
            Enter("act07", 5, 0);
            OpenActivity(0, "RecoverAP/Button_Recover");
            // the tests run in the noon window (GameFixture.HOUR)
            Assert.True(Enabled(ACT + "RecoverAP/Button_Recover"));
            P.Click(ACT + "RecoverAP/Button_Recover");
            // Enter gives 10 AP, so 20 in the client's data means the recover added 10.
            Until(() => ValvaVio_Caches.sCharData.mAP == 20);
            Assert.False(Enabled(ACT + "RecoverAP/Button_Recover"));
        }

        [Fact]
        public void J70_EventListEntersTheActivityThatHasAwards()
        {
            // The setup sets Day30GiftFlag to 1 before entry. The list is then expected to have
            // row 10, which leads to the level gifts, and no row 6.
            Enter("evt01", 10, 0, c => c.Day30GiftFlag = 1);
            P.Click("Button_Event");
            const string ROW = "UI Root/MainScene/Panels/EventPanel/Hints/grid/HintRow(Clone)/";
            Until(() => P.Find(ROW + "10") != null);
            Assert.Null(P.Find(ROW + "6"));
            Assert.Contains("升级礼包!", Screen());
            P.Click(ROW + "10");
            Until(() => P.Find(ACT + "LevelUp/Content_0") != null);
            Assert.Null(P.Find("UI Root/MainScene/Panels/EventPanel/Button_Close"));
        }

        [Fact]
        public void J71_BonusRateEventsListTheRunningRates()
        {
            Enter("rat01", 9, 0);
            P.Click("Button_RatioActivity");
            const string ROW = "UI Root/MainScene/Panels/RatioActivity/Hints/HintRow(Clone)/";
            Until(() => P.Find(ROW + "1") != null);
            string screen = Screen();
            Assert.Contains("装备强化消耗减少25%", screen);
            Assert.Contains("关卡经验收益提升至1.5倍", screen);
            Assert.Contains("剩余时间：", screen);
            // The 25% cut is held as a factor: GetRatioForShow gives 0.75, and GetRatioValue
            // applies it, so 100 becomes 75.
            Assert.Equal(0.75f, ValvaVio_Caches.sRatioActivityManager.GetRatioForShow(RatioActivtyType.EquipUpMoneyRatio));
            Assert.Equal(75, ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.EquipUpMoneyRatio, 100));
            P.Click("UI Root/MainScene/Panels/RatioActivity/Button_Close");
            Assert.Null(P.Find(ROW + "1"));
        }

        [Fact]
        public void J72_GiftBoxTakesOneGiftThenAllTheRest()
        {
            var c = Enter("gft01", 0, 0);
            P.Click("Button_Gift");
            Until(() => P.Find(GIFT + "List/Grid/GiftRow(Clone)/TakeButton") != null);
            Assert.Equal("开服礼包", Text(GIFT + "List/Grid/GiftRow(Clone)/Label"));
            P.Click(GIFT + "List/Grid/GiftRow(Clone)/TakeButton");
            const string DETAIL = "UI Root/MainScene/Modules/Panel_Gift(Clone)/ChestDetailPanel/anchor/Objs/";
            Assert.Equal("开服礼包", Text(DETAIL + "Label_Name"));
            P.Click(DETAIL + "Button_Take");
            // From 0 gold, the first gift alone is expected to give 20 gold and 6000 money.
            Until(() => Gold == 20);
            Assert.Equal(6000, c.Money);
            Assert.Equal("体力礼包", Text(GIFT + "List/Grid/GiftRow(Clone)/Label"));
            P.Click(GIFT + "Button_TakeAll");
            Until(() => P.Find(GIFT + "List/Grid/GiftRow(Clone)") == null);
            Assert.Equal("礼包已全部领取。", Text(TOAST));
            // Enter gives 10 AP, so 40 means the remaining gifts together gave 30.
            Assert.Equal(10 + 30, c.AP);
            Assert.Empty(c.Gifts);
        }

        [Fact]
        public void J73_AchievementReachedIsTakenOnce()
        {
            // The achievement is noted on the server before entry, so the client's count of
            // takable achievements starts at 1 and must fall to 0 after the take.
            Enter("ach01", 0, 0, x => game.Server.Actions.NoteAchievement(x, 1, 1));
            Assert.Equal(1, ValvaVio_Caches.sAchievementAllowTakeNum);
            P.Click("Button_Achievement");
            const string ROW = "UI Root/MainScene/Modules/Panel_Achievement(Clone)/Anchor/List/Grid/Row(Clone)/";
            Until(() => P.Find(ROW + "Button_Take") != null);
            Assert.Equal("百战百胜", Text(ROW + "Label_Name"));
            Assert.Equal("领取", Text(ROW + "Button_Take/Label"));
            Assert.Contains("前往", Screen());
            P.Click(ROW + "Button_Take");
            Until(() => Gold == 20);
            Assert.Equal("已领取", Text(ROW + "Button_Take/Label"));
            Assert.Equal(0, ValvaVio_Caches.sAchievementAllowTakeNum);
        }

        [Fact]
        public void J74_DailyQuestPointsOpenTheChests()
        {
            // With these counts noted before entry, the panel is expected to show 10 of 100
            // points, quest 0 done and quest 12 at 2 of 3.
            var c = Enter("day01", 5, 0, x => { game.Server.Actions.CountDailyQuest(x, 0, 5); game.Server.Actions.CountDailyQuest(x, 12, 2); });
            P.Click("Button_DailyQuest");
            Until(() => P.Find(DAILY + "Label_Point") != null);
            Assert.Equal("当前积分：10/100", Text(DAILY + "Label_Point"));
            Assert.Contains("通关普通关卡 已完成", Screen());
            Assert.Contains("挑战精英关卡 (2/3)", Screen());
            Assert.False(Enabled(DAILY + "Button_TakeAward_Small"));
            // One more count of quest 12 is noted on the server. The panel is then closed and
            // reopened, and the small chest's button is awaited until it is enabled.
            game.Server.Actions.CountDailyQuest(c, 12);
            P.Click(DAILY + "Button_Close");
            P.Click("Button_DailyQuest");
            Until(() => P.Find(DAILY + "Button_TakeAward_Small") != null && Enabled(DAILY + "Button_TakeAward_Small"));
            P.Click(DAILY + "Button_TakeAward_Small");
            Until(() => Text(DAILY + "Button_TakeAward_Small/Label") == "已领取");
            Assert.Equal(1000 + 2000, c.Money);
        }

        [Fact]
        public void J74_ThirtyDayGiftGivesTheDaysReached()
        {
            var c = Enter("d30", 0, 0);
            P.Click("Button_30DayGift");
            const string ROW = "UI Root/MainScene/Modules/Panel_30Day(Clone)/Anchor/List/Grid/DayRow(Clone)/";
            Until(() => P.Find(ROW + "0") != null);
            // A new character is on day 1 of the 7 shown, so row 0 can be taken and row 1 is
            // expected to be disabled.
            Assert.Equal("1/7", Text("UI Root/MainScene/Modules/Panel_30Day(Clone)/Anchor/Label_Days"));
            Assert.False(Enabled(ROW + "1"));
            P.Click(ROW + "0");
            Until(() => Text(ROW + "0/Label") == "已领取");
            Assert.Equal(2000, c.Money);
        }
    }
}
