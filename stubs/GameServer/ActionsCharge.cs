// The server's charge, VIP, first-charge and monthly-card actions (J65-J67). A charge is credited only for an order
// that PRE_CHARGE opened, with a receipt that the payment stand-in handed out (GHallTotalPay.CheckReceipt); it gives none itself.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// Open orders: trade_id -> charge_type.
        public Dictionary<int, int> ChargeOrders = new Dictionary<int, int>();
        public int MonthRestDay;
        public long MonthTakeDay = -1;
    }

    public sealed partial class ServerState
    {
        public int NextTradeId = 1;
    }

    public sealed partial class GameActions
    {
        /// The charge packs as the client's XSPurchaseConfig lists them: gold bought and gold given on top; 6 is the monthly card.
        static readonly int[] sPackGold = { 100, 300, 500, 1000, 2000, 5000, 300 };
        static readonly int[] sPackExtraGold = { 10, 30, 60, 150, 350, 1000, 0 };
        public const int MONTHLY_CARD_TYPE = 6;
        const int MONTHLY_CARD_DAYS = 30;
        /// MonthlyGoldScript.MONTH_GOT_GOLD.
        const int MONTHLY_DAILY_GOLD = 150;
        /// KCharInfo.FIRST_CHARGE_CHARGED / FIRST_CHARGE_GIFT_TAKED_IDX: bits of first_charge beside the packs' own.
        const int FIRST_CHARGE_CHARGED = 30;
        const int FIRST_CHARGE_GIFT_TAKED = 31;

        void RegisterCharge()
        {
            mHandlers[NetAction.PRE_CHARGE] = PreCharge;
            mHandlers[NetAction.CHARGE] = Charge;
            mHandlers[NetAction.GET_NOW_GOLD] = (r, ans) => PutCharData(CharOfRequest(r), ans);
            mHandlers[NetAction.TAKE_VIP_AWARD] = TakeVipAward;
            mHandlers[NetAction.TAKE_FIRST_CHARGE_AWARD] = TakeFirstChargeAward;
            mHandlers[NetAction.GAME_MONTH] = (r, ans) => PutMonth(CharOfRequest(r), ans);
            mHandlers[NetAction.GAME_MONTH_GET_GOLD] = MonthGetGold;
        }

        static bool Bit(int flags, int idx) => ((flags >> idx) & 1) != 0;

        void PreCharge(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int type = DataInt(r, "charge_type", -1);
            if (type < 0 || type >= sPackGold.Length) Fail("充值档位不存在");
            int trade = mState.NextTradeId++;
            c.ChargeOrders[trade] = type;
            ans["trade_id"] = trade;
            ans["charge_type"] = type;
        }

        void Charge(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int trade = DataInt(r, "trade_id", -1), type = DataInt(r, "charge_type", -1);
            string receipt = DataStr(r, "receipt");
            if (!c.ChargeOrders.TryGetValue(trade, out int orderType) || orderType != type) Fail("订单不存在");
            if (!GHallTotalPay.CheckReceipt(receipt)) Fail("支付未完成");
            c.ChargeOrders.Remove(trade);

            int gold = sPackGold[type];
            if (type == MONTHLY_CARD_TYPE) { c.MonthRestDay += MONTHLY_CARD_DAYS; c.Gold += gold; }
            else if (!Bit(c.FirstCharge, type)) c.Gold += gold * mRes.StaticValue("RECHARGE_FIRST_RATIO", 2);
            else c.Gold += gold + sPackExtraGold[type];
            c.FirstCharge |= (1 << type) | (1 << FIRST_CHARGE_CHARGED);
            AddVipExp(c, gold);
            Console.WriteLine("GameServer: " + c.NickName + " charged pack " + type + " (trade " + trade + "), gold " + c.Gold + ", vip " + c.VipLevel);
            PutMonth(c, ans);
        }

        /// vip_data[v].vip_gold_exp: the charge that takes VIP v to v + 1; charge_exp counts within the level.
        void AddVipExp(Character c, int gold)
        {
            c.ChargeTotal += gold;
            c.ChargeExp += gold;
            while (true)
            {
                int need = mRes.VipValue(c.VipLevel, "vip_gold_exp", 0);
                if (need <= 0 || mRes.VipValue(c.VipLevel + 1, "vip_gold_exp", -1) < 0 || c.ChargeExp < need) break;
                c.ChargeExp -= need;
                c.VipLevel++;
            }
        }

        void TakeVipAward(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            int id = DataInt(r, "take_id", -1);
            if (id < 0 || id >= c.VipLevel) Fail("VIP等级不足");
            if (Bit(c.ChargeGiftFlag, id)) Fail("该VIP礼包已领取");
            string award = CustomGiftAward("VIP_" + (id + 1) + "_GIFT");
            c.ChargeGiftFlag |= 1 << id;
            GiveCustomAward(c, award);
            ans["award"] = award;
            PutCharData(c, ans);
        }

        void TakeFirstChargeAward(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            if (!Bit(c.FirstCharge, FIRST_CHARGE_CHARGED)) Fail("首次充值后才能领取");
            if (Bit(c.FirstCharge, FIRST_CHARGE_GIFT_TAKED)) Fail("首充礼包已领取");
            c.FirstCharge |= 1 << FIRST_CHARGE_GIFT_TAKED;
            GiveCustomAward(c, CustomGiftAward("FIRST_GIFT"));
            PutCharData(c, ans);
        }

        /// 1 when the monthly card's gold of today can be taken (GAME_MONTH hasGot, the main scene's _monthly_card_take).
        static int MonthAllowTake(Character c) => c.MonthRestDay > 0 && c.MonthTakeDay != ServerState.Now() / 86400 ? 1 : 0;

        void PutMonth(Character c, JsonObject ans)
        {
            ans["rest_day"] = c.MonthRestDay;
            ans["hasGot"] = MonthAllowTake(c);
            PutCharData(c, ans);
        }

        void MonthGetGold(Request r, JsonObject ans)
        {
            var c = CharOfRequest(r);
            if (c.MonthRestDay <= 0) Fail("尚未购买月卡");
            if (MonthAllowTake(c) == 0) Fail("今日已领取");
            c.MonthTakeDay = ServerState.Now() / 86400;
            c.MonthRestDay--;
            c.Gold += MONTHLY_DAILY_GOLD;
            ans["add"] = MONTHLY_DAILY_GOLD;
            PutMonth(c, ans);
        }

        string CustomGiftAward(string key)
        {
            string award = Json.Str(mRes.DataAll()?["custom_gift_data"]?[key]?["award"]);
            if (string.IsNullOrEmpty(award)) Fail("礼包不存在");
            return award;
        }

        /// A custom award ("head#type;..#type;..": ChestContainScript drops the head) into the character's holdings.
        void GiveCustomAward(Character c, string award)
        {
            GiveAward(c, award.Substring(award.IndexOf('#') + 1), new List<InvenItem>());
        }
    }
}
