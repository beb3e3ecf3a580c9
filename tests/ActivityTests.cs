using System;
using System.Linq;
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
        const string ACT = "UI Root/MainScene/Modules/Panel_Activity(Clone)/Anchor/Main/";
        const string GIFT = "UI Root/MainScene/Modules/Panel_Gift(Clone)/Anchor/offset/Main/";
        const string DAILY = "UI Root/MainScene/Modules/Panel_DailyQuest(Clone)/Anchor/";
        readonly GameFixture game;
        public ActivityTests(GameFixture game) { this.game = game; }

        static int Gold => ValvaVio_Caches.sCharData.mGold;

        /// Presses a button even when the client shows it disabled: the server's rule is what answers.
        static void Force(string path)
        {
            var go = P.Find(path);
            UIEventListener.Get(go).onClick(go);
        }

        static void Dialog(string text) => Assert.Contains(text, DialogText());

        Character Enter(string acc, int level, int gold, Action<Character> setup = null)
        {
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold, ap: 10);
            setup?.Invoke(c);
            game.EnterMainScene(c);
            CloseNotices();
            return c;
        }

        /// The server's gold changes (as another area's action would); the background refresh brings it to the client.
        void ServerGold(Character c, int gold)
        {
            lock (game.Server.State.Lock) c.Gold = gold;
            var rate = KCoreManager.inst.mBackgroundAutoConnectRate;
            KCoreManager.inst.mBackgroundAutoConnectRate = 1;
            Until(() => Gold == gold);
            KCoreManager.inst.mBackgroundAutoConnectRate = rate;
        }

        /// The hub's button of a sub-activity (KActivity_MainPanel.ActivityType).
        void OpenActivity(int id, string shown)
        {
            if (P.Find(ACT + "Title/Label") == null) P.Click("Button_ActivityMain");
            Until(() => P.Find(ACT + "Buttons/Grid") != null);
            foreach (var comp in P.Find(ACT + "Buttons/Grid").GetComponentsInChildren<KActivity_Button_Base_Comp>())
                if (comp.mActivityID == id) UICamera.Click(comp.mButton_Click.gameObject);
            Until(() => P.Find(ACT + shown) != null);
        }

        [Fact]
        public void J69_HubOpensTheActivityWithAwardsAndALevelGiftIsTakenOnce()
        {
            var c = Enter("act01", 10, 0);
            P.Click("Button_ActivityMain");
            Until(() => P.Find(ACT + "LevelUp/Content_0/Label_Name")?.GetComponent<UILabel>().text == "5级礼包");
            Assert.True(Enabled(ACT + "LevelUp/Content_1/Button_Take"));
            Assert.False(Enabled(ACT + "LevelUp/Content_2/Button_Take"));
            P.Click(ACT + "LevelUp/Content_1/Button_Take");
            Until(() => Gold == 50);
            Assert.Equal("已领取", Text(ACT + "LevelUp/Content_1/Button_Take/Label"));
            Assert.False(Enabled(ACT + "LevelUp/Content_1/Button_Take"));
            Assert.EndsWith("50", Text("Label_Gold"));
            Force(ACT + "LevelUp/Content_1/Button_Take");
            Dialog("奖励已领取");
            Force(ACT + "LevelUp/Content_2/Button_Take");
            Dialog("等级不足");
            Assert.Equal(50, c.Gold);
        }

        [Fact]
        public void J69_SigninSignsTodayFixesAMissedDayForGoldAndTakesTheTotal()
        {
            int today = DateTime.Now.Day - 1;
            var c = Enter("act02", 5, 10);
            OpenActivity(3, "Signin/Button_Signin");
            Assert.Equal("累计签到2天", Text(ACT + "Signin/Award_2/Title"));
            P.Click(ACT + "Signin/Button_Signin");
            Until(() => !Enabled(ACT + "Signin/Button_Signin"));
            Assert.Equal(1 << today, c.SigninFlags);
            Assert.False(Enabled(ACT + "Signin/Award_2/Button_Take"));
            if (today == 0)
            {
                Assert.False(Enabled(ACT + "Signin/Button_Fixsignin"));
                return;
            }
            // a missed day costs 20 gold: 10 is too little, the client says so
            P.Click(ACT + "Signin/Button_Fixsignin");
            Dialog("元宝不足");
            ServerGold(c, 30);
            P.Click(ACT + "Signin/Button_Fixsignin");
            Until(() => P.Find(DIALOG) != null);
            P.Click(DIALOG + "/OkButton");
            Until(() => Gold == 10);
            Assert.Equal(1 << today | 1, c.SigninFlags);
            Assert.True(Enabled(ACT + "Signin/Award_2/Button_Take"));
            P.Click(ACT + "Signin/Award_2/Button_Take");
            Assert.Equal("签到2天礼包", Text(ACT + "Signin/ChestDetailPanel/anchor/Objs/Label_Name"));
            P.Click(ACT + "Signin/ChestDetailPanel/anchor/Objs/Button_Take");
            Until(() => Text(ACT + "Signin/Award_2/Button_Take/Label") == "已领取");
            Assert.Equal(2000, c.Money);
            Force(ACT + "Signin/Award_5/Button_Take");
            Assert.Null(P.Find(ACT + "Signin/ChestDetailPanel/anchor/Objs/Button_Take"));
            Assert.Contains("签到天数不足", Send(c, NetAction.ACTIVITY_SIGNIN_TAKE, "{\"take_id\":1}"));
        }

        [Fact]
        public void J69_SlotMachineNeedsGoldAndGivesSomeBack()
        {
            var c = Enter("act03", 5, 5);
            OpenActivity(4, "LaoHuJi/Button_Start");
            Assert.Equal("10", Text(ACT + "LaoHuJi/Label_CostGold"));
            Assert.Equal("3", Text(ACT + "LaoHuJi/Label_RemainTimes"));
            P.Click(ACT + "LaoHuJi/Button_Start");
            Dialog("元宝不足");
            ServerGold(c, 100);
            P.Click(ACT + "LaoHuJi/Button_Start");
            Until(() => Text(ACT + "LaoHuJi/Label_RemainTimes") == "2");
            int got = c.Gold - 90;
            Assert.InRange(got, 5, 30);
            Assert.Equal(got, int.Parse(Text(ACT + "LaoHuJi/Nums/0") + Text(ACT + "LaoHuJi/Nums/1") + Text(ACT + "LaoHuJi/Nums/2")));
            Assert.Equal("20", Text(ACT + "LaoHuJi/Label_CostGold"));
            Assert.Equal(10, c.GoldConsumed);
        }

        [Fact]
        public void J69_LimitedGiftIsBoughtOnceWithGold()
        {
            var c = Enter("act04", 5, 50);
            int tonics = Items(c, 0);
            OpenActivity(9, "LimitBuyGift/Main/AwardComps/0/Button");
            Assert.Equal("三十元宝礼包", Text(ACT + "LimitBuyGift/Main/AwardComps/0/Label_Title"));
            P.Click(ACT + "LimitBuyGift/Main/AwardComps/0/Button");
            Until(() => Gold == 20);
            Assert.Equal("已购买", Text(ACT + "LimitBuyGift/Main/AwardComps/0/Button/Label"));
            Assert.Equal(1000 + 10000, c.Money);
            Assert.Equal(tonics + 5, Items(c, 0));
            P.Click(ACT + "LimitBuyGift/Main/AwardComps/1/Button");
            Dialog("元宝不足");
            Assert.Contains("已经购买过了", Send(c, NetAction.ACTIVITY_BUY_LIMIT_GIFT, "{\"buy_id\":0}"));
            // the second gift holds a piece of equipment: with no free slot nothing is bought
            lock (game.Server.State.Lock) { c.Gold = 200; c.PackageNum = game.Server.Actions.Bag(c).Count(i => i.Slot >= 0); }
            Assert.Contains("背包已满", Send(c, NetAction.ACTIVITY_BUY_LIMIT_GIFT, "{\"buy_id\":1}"));
            Assert.Equal(200, c.Gold);
            Assert.Equal(1, c.LimitBuyFlags);
        }

        [Fact]
        public void J69_InviteCodeOfAnotherCharacterCountsForTheInviter()
        {
            var inviter = game.NewAccountWithChar("act05a", "act05a");
            var c = Enter("act05", 5, 0);
            OpenActivity(2, "InviteFriend/Button_Confirm");
            Assert.Equal(c.CharUid.ToString("X"), Text(ACT + "InviteFriend/Label_MyCode"));
            P.Click(ACT + "InviteFriend/Button_Confirm");
            Assert.Equal("请输入好友的邀请码", Text(TOAST));
            P.Find(ACT + "InviteFriend/Input_Code").GetComponent<UIInput>().text = "FFFF";
            P.Click(ACT + "InviteFriend/Button_Confirm");
            Dialog("邀请码不存在");
            P.Find(ACT + "InviteFriend/Input_Code").GetComponent<UIInput>().text = inviter.CharUid.ToString("X");
            P.Click(ACT + "InviteFriend/Button_Confirm");
            Until(() => Gold == 10);
            Assert.False(Enabled(ACT + "InviteFriend/Button_Confirm"));
            Assert.Equal(1, inviter.InvitedNum);
            Assert.Contains("已经输入过邀请码", Send(c, NetAction.ACTIVITY_INVITE_FRIEND_CONFIRM_CODE, "{\"code\":\"" + inviter.CharUid.ToString("X") + "\"}"));
            Assert.Contains("邀请人数不足", Send(c, NetAction.ACTIVITY_INVITE_FRIEND_TAKE, "{\"take_id\":0}"));
            Assert.Contains("\"take_flag\":1", Send(inviter, NetAction.ACTIVITY_INVITE_FRIEND_TAKE, "{\"take_id\":0}"));
            Assert.Equal(20, inviter.Gold - 50);
        }

        [Fact]
        public void J69_ChargeActivitiesCountOnlyPaidCharges()
        {
            var c = Enter("act06", 10, 1000);
            OpenActivity(7, "GoldCharge/Main/Labels/Label_ChargeValue");
            Assert.Equal("0", Text(ACT + "GoldCharge/Main/Labels/Label_ChargeValue"));
            Assert.False(Enabled(ACT + "GoldCharge/Main/List/Grid/AwardRow(Clone)/0"));
            Force(ACT + "GoldCharge/Main/List/Grid/AwardRow(Clone)/0");
            Dialog("还未达到领取条件");
            OpenActivity(6, "GrowPlan/Button_Buy");
            Until(() => Text(ACT + "GrowPlan/Label_BuyGold") == "500");
            P.Click(ACT + "GrowPlan/Button_Buy");
            Dialog("VIP2才能购买成长计划");
            Assert.False(c.GrowPlanBought);
            // a charge that the billing did credit (issue 19's) counts from then on
            lock (game.Server.State.Lock) c.ChargeTotal += 100000;
            Assert.Contains("\"take_flag\":1", Send(c, NetAction.ACTIVITY_GOLD_CHARGE_TAKE, "{\"id\":0}"));
            Assert.Contains("\"self_rank\":1", Send(c, NetAction.ACTIVITY_GET_CHARGE_RANK_DATA, "{}"));
        }

        [Fact]
        public void J69_ApIsRecoveredOnceInTheNoonAndEveningWindows()
        {
            var c = Enter("act07", 5, 0);
            OpenActivity(0, "RecoverAP/Button_Recover");
            int hour = KDateUtil.sGetNowHourByTS(ValvaVio_Caches.sGetServerTS());
            bool inWindow = hour == 12 || hour == 13 || hour == 18 || hour == 19;
            Assert.Equal(inWindow, Enabled(ACT + "RecoverAP/Button_Recover"));
            Force(ACT + "RecoverAP/Button_Recover");
            if (!inWindow)
            {
                Dialog("现在不是领取体力的时间");
                return;
            }
            Until(() => c.AP == 20);
            Assert.False(Enabled(ACT + "RecoverAP/Button_Recover"));
            Force(ACT + "RecoverAP/Button_Recover");
            Dialog("奖励已领取");
        }

        [Fact]
        public void J70_EventListEntersTheActivityThatHasAwards()
        {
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
            Assert.Equal(0.75f, ValvaVio_Caches.sRatioActivityManager.GetRatioForShow(RatioActivtyType.EquipUpMoneyRatio));
            Assert.Equal(75, ValvaVio_Caches.sRatioActivityManager.GetRatioValue(RatioActivtyType.EquipUpMoneyRatio, 100));
            Assert.Equal(0.75f, game.Server.Actions.RatioOf((int)RatioActivtyType.EquipUpMoneyRatio));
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
            Until(() => Gold == 20);
            Assert.Equal(6000, c.Money);
            Assert.Equal("体力礼包", Text(GIFT + "List/Grid/GiftRow(Clone)/Label"));
            Assert.Contains("礼包不存在", Send(c, NetAction.TAKE_GIFT, "{\"gift_id\":" + c.Gifts[0].Id + "9}"));
            P.Click(GIFT + "Button_TakeAll");
            Until(() => P.Find(GIFT + "List/Grid/GiftRow(Clone)") == null);
            Assert.Equal("礼包已全部领取。", Text(TOAST));
            Assert.Equal(10 + 30, c.AP);
            Assert.Empty(c.Gifts);
            Assert.Contains("没有可以领取的礼包", Send(c, NetAction.TAKE_ALL_GIFT, "{}"));
        }

        [Fact]
        public void J73_AchievementReachedIsTakenOnce()
        {
            var c = Enter("ach01", 0, 0, x => game.Server.Actions.NoteAchievement(x, 1, 1));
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
            Assert.Contains("奖励已领取", Send(c, NetAction.TAKE_ACHIEVEMENT_AWARD, "{\"type_id\":1}"));
            Assert.Contains("成就还未达成", Send(c, NetAction.TAKE_ACHIEVEMENT_AWARD, "{\"type_id\":0}"));
        }

        [Fact]
        public void J74_DailyQuestPointsOpenTheChestsAndTheLevelGateStands()
        {
            var c = Enter("day01", 5, 0, x => { game.Server.Actions.CountDailyQuest(x, 0, 5); game.Server.Actions.CountDailyQuest(x, 12, 2); });
            P.Click("Button_DailyQuest");
            Until(() => P.Find(DAILY + "Label_Point") != null);
            Assert.Equal("当前积分：10/100", Text(DAILY + "Label_Point"));
            Assert.Contains("通关普通关卡 已完成", Screen());
            Assert.Contains("挑战精英关卡 (2/3)", Screen());
            Assert.False(Enabled(DAILY + "Button_TakeAward_Small"));
            game.Server.Actions.CountDailyQuest(c, 12);
            P.Click(DAILY + "Button_Close");
            P.Click("Button_DailyQuest");
            Until(() => P.Find(DAILY + "Button_TakeAward_Small") != null && Enabled(DAILY + "Button_TakeAward_Small"));
            P.Click(DAILY + "Button_TakeAward_Small");
            Until(() => Text(DAILY + "Button_TakeAward_Small/Label") == "已领取");
            Assert.Equal(1000 + 2000, c.Money);
            Assert.Contains("积分不足", Send(c, NetAction.TAKE_DAILY_QUEST_AWARD, "{\"type\":1}"));
            Assert.Contains("奖励已领取", Send(c, NetAction.TAKE_DAILY_QUEST_AWARD, "{\"type\":0}"));
        }

        [Fact]
        public void J74_ThirtyDayGiftGivesTheDaysReached()
        {
            var c = Enter("d30", 0, 0);
            P.Click("Button_30DayGift");
            const string ROW = "UI Root/MainScene/Modules/Panel_30Day(Clone)/Anchor/List/Grid/DayRow(Clone)/";
            Until(() => P.Find(ROW + "0") != null);
            Assert.Equal("1/7", Text("UI Root/MainScene/Modules/Panel_30Day(Clone)/Anchor/Label_Days"));
            Assert.False(Enabled(ROW + "1"));
            P.Click(ROW + "0");
            Until(() => Text(ROW + "0/Label") == "已领取");
            Assert.Equal(2000, c.Money);
            Force(ROW + "1");
            Dialog("还未到领取的日子");
        }

        [Fact]
        public void ANewDayResetsTheDailyCountersAndAddsAThirtyDayGiftDay()
        {
            var c = game.NewAccountWithChar("newday", "newday");
            Assert.Contains("等级不足", Send(c, NetAction.GET_DAILY_QUEST_DATA, "{}"));
            lock (game.Server.State.Lock) c.Level = 3;
            game.Server.Actions.CountDailyQuest(c, 0, 5);
            game.Server.Actions.CountDailyQuest(c, 12, 3);
            Assert.Contains("\"take_flag\":1", Send(c, NetAction.TAKE_DAILY_QUEST_AWARD, "{\"type\":0}"));
            Assert.Contains("\"day_30_gift_days\":1", Send(c, NetAction.TAKE_30_DAY_GIFT, "{\"take_id\":0}"));
            lock (game.Server.State.Lock) c.ActDay--;
            string quests = Send(c, NetAction.GET_DAILY_QUEST_DATA, "{}");
            Assert.Contains("\"point\":0", quests);
            Assert.Contains("\"take_flag\":0", quests);
            Assert.Contains("\"day_30_gift_days\":2", Send(c, NetAction.TAKE_30_DAY_GIFT, "{\"take_id\":1}"));
        }
    }
}
