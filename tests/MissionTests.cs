using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 09: the stage map (J36, J37), the mission / elite fight dialog (J38) and the trial battles (J39).
    public class MissionTests : IClassFixture<GameFixture>
    {
        const string DIALOG_TEXT = DIALOG + "/TextAreaLabel";
        const string STAGE = "UI Root/Mission/StageWindow/StagePanel/StageBtns/";
        const string GRID = "UI Root/Mission/MissionWindow/MissionScroll/MissionGrid/";
        const string ELITE = "UI Root/Mission/EliteWindow/";
        const string AC = "UI Root/MainScene/Modules/ACBattleWindow(Clone)/Window/";
        readonly GameFixture game;
        public MissionTests(GameFixture game) { this.game = game; }

        /// A character past the level gates, with the progress given, in the main scene.
        Character EnterMainScene(string acc, int maxStage = 0, int maxMission = 0, int ap = 60)
        {
            var c = game.NewAccountWithChar(acc, acc, level: 30, ap: ap);
            c.MaxStage = maxStage;
            c.MaxMission = maxMission;
            game.EnterMainScene(c);
            return c;
        }

        static void ToStageMap()
        {
            P.Click("Button_ToBattle");
            Until(() => Application.loadedLevelName == "StageScene" && P.Find(STAGE + "Stage1") != null, 20f);
        }

        static void OpenStage(string stage)
        {
            P.Click(stage);
            Until(() => P.Find("UI Root/Mission/MissionWindow/StarReward/StarInfo/NowNum") != null, 20f);
        }

        /// The fight as the dialog's button starts it, played out; whether it was won; then back where the battle returns.
        static bool FightAndReturn(string scene)
        {
            P.Click("FightButton");
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 300f);
            bool win = P.Find("ResultWin") != null;
            Run(2f);
            P.Click("Button_OK");
            Until(() => Application.loadedLevelName == scene && P.Find("UI Root/ConnectPanel/ConnectDialog") == null, 40f);
            Run(1f);
            return win;
        }

        /// A battle started and its result sent as the client would; the result's answer, or the start's when refused.
        JsonObject Fight(Character c, string start, bool win = true)
        {
            var s = Post(c, NetAction.GAME_BATTLE_START, start);
            if (Json.Int(s["err_code"]) != ErrCode.NONE) return s;
            var req = JsonNode.Parse(start).AsObject();
            req["seed"] = s["battle_data"]["seed"].DeepClone();
            req["is_win"] = win ? 1 : 0;
            return Post(c, NetAction.GAME_BATTLE_RESULT, req.ToJsonString());
        }

        static string Mission(int stage, int m, int diff = 0) => "{\"battle_type\":3,\"stage\":" + stage + ",\"m_id\":" + m + ",\"diff\":" + diff + "}";
        static int Int(JsonNode n) => Json.Int(n);

        [Fact]
        public void J36_ToBattleShowsTheStagesAndStarsTheServerKeepsAndBackReturns()
        {
            var c = EnterMainScene("mis01", maxStage: 1, maxMission: 2);
            ToStageMap();
            Assert.Equal("4 / 12", Text(STAGE + "Stage1/StarChest/Num"));
            Assert.Equal("2 / 12", Text(STAGE + "Stage2/StarChest/Num"));
            Assert.True(P.Find(STAGE + "Stage2").GetComponent<UIButton>().isEnabled);
            OpenStage("Stage2");
            Assert.Equal("2", Text("UI Root/Mission/MissionWindow/StarReward/StarInfo/NowNum"));
            Assert.NotNull(P.Find(GRID + "MissionSprite3/NowMission"));
            P.Click("Button_Back");
            Until(() => Application.loadedLevelName == "GameMainScene" && P.Find("Button_ToBattle") != null, 40f);
        }

        [Fact]
        public void J37_AMissionWonKeepsItsStarAPAndFirstClearRewardAndTooLittleAPIsRefused()
        {
            var c = EnterMainScene("mis02");
            ToStageMap();
            Assert.Equal("0 / 12", Text(STAGE + "Stage1/StarChest/Num"));
            Assert.False(P.Find(STAGE + "Stage2").GetComponent<UIButton>().isEnabled);
            OpenStage("Stage1");
            P.Click(GRID + "MissionSprite1");
            Assert.Equal("黄巾兵", Text(ELITE + "Enemies/Grid/Unit1/HeroName/Label"));
            Assert.Equal("随机1级装备", Text(ELITE + "Rewards/Grid/Unit1/Name/Label"));
            Assert.Equal("5", Text(ELITE + "ApValue"));
            int money = c.Money;
            Assert.True(FightAndReturn("StageScene"));
            Assert.Equal("1 / 12", Text(STAGE + "Stage1/StarChest/Num"));
            Assert.Equal((55, 1, money + 100), (c.AP, c.MaxMission, c.Money));
            Assert.Equal(1, c.QuestCounts[0]);
            // its first-clear reward, once
            OpenStage("Stage1");
            P.Click(GRID + "MissionSprite1/RewardButton");
            Assert.Equal("银两100", Text("UI Root/Mission/RewardInfoWindow/DragInfo/ChestContain/Grid/Contain0/Word"));
            P.Click("GetButton");
            Until(() => Text(GRID + "MissionSprite1/RewardButton/Label") == "已领取", 20f);
            Assert.Equal(money + 200, c.Money);
            // the next mission with too little AP: the server refuses it and the client offers AP
            c.AP = 3;
            P.Click(GRID + "MissionSprite2");
            P.Click("FightButton");
            Until(() => P.Find(DIALOG_TEXT) != null, 20f);
            Assert.Equal("体力不足\n是否购买体力?", Text(DIALOG_TEXT));
            Assert.Equal("StageScene", Application.loadedLevelName);
        }

        [Fact]
        public void J37_SweepRepeatsAClearedMissionAndAddsUpItsGains()
        {
            var c = EnterMainScene("mis03", maxMission: 1);
            ToStageMap();
            OpenStage("Stage1");
            P.Click(GRID + "MissionSprite2");
            Assert.Null(P.Find(ELITE + "RobPart"));
            P.Click(ELITE + "MissionPanel/BGPanel/CloseButton");
            P.Click(GRID + "MissionSprite1");
            P.Click("PlusButton");
            Assert.Equal("2", Text(ELITE + "RobPart/RobNum/NumLabel"));
            P.Click("MultiButton");
            const string BOARD = "UI Root/Mission/RobProcWindow/RobProcPanel/CtrlBoard/";
            Until(() => Text(BOARD + "StopButton/Word") == "关闭", 10f);
            Assert.Equal("扫荡0次，获得经验40，银两200", Text(BOARD + "RobExpMoney/WordLabel"));
            Assert.Equal(50, c.AP);
            Assert.Equal(2, c.QuestCounts[0]);
        }

        [Fact]
        public void J46_TheEquipHintOfALostMissionOpensTheBagOverAWorkingStageMap()
        {
            var c = EnterMainScene("mis12", maxStage: 1, maxMission: 3);
            c.Level = 0;
            ToStageMap();
            OpenStage("Stage2");
            P.Click(GRID + "MissionSprite4");
            P.Click("FightButton");
            Until(() => P.Find("UI Root/Battle/MenuResult/Menu/ResultLose/Left/Button") != null, 300f);
            P.Click("UI Root/Battle/MenuResult/Menu/ResultLose/Left/Button");
            Until(() => Application.loadedLevelName == "StageScene" && P.Find("UI Root/Modules/AttributeWindow/Window/Inventory") != null, 40f);
            P.Click("UI Root/Modules/AttributeWindow/Window/BGPanel/CloseButton");
            OpenStage("Stage1");
        }

        [Fact]
        public void J38_EliteStageFightsCountAndReturnToTheEliteMap()
        {
            var c = EnterMainScene("mis04", maxStage: 1);
            ToStageMap();
            P.Click("Button_Elite");
            P.Click("Stage2");
            Assert.Equal("请先通关精英黄巾之乱。", Text(TOAST));
            P.Click("Stage1");
            Assert.Equal("今日挑战次数:3\nvip挑战购买剩余0次", Plain(Text(ELITE + "Challenge/NumLabel")));
            Assert.Equal("随机1级装备", Text(ELITE + "Rewards/Grid/Unit1/Name/Label"));
            bool win = FightAndReturn("StageScene");
            Assert.Equal(1, c.Stages[0].EliteFights);
            Assert.Equal(win ? 1 : 0, c.MaxEliteStage);
            Assert.Equal(MissionScript.StageMode.ELITE, MissionScript.stage_mode);
            P.Click("Stage1");
            Assert.Equal("今日挑战次数:2\nvip挑战购买剩余0次", Plain(Text(ELITE + "Challenge/NumLabel")));
        }

        [Fact]
        public void J39_TrialFromThePetBuildingFightsAStageAndComesBackToItsWindow()
        {
            var c = EnterMainScene("mis05");
            P.Click("Building_Pet");
            Until(() => P.Find(AC + "BattleBtns/AnimalButton") != null, 20f);
            P.Click("AnimalButton");
            Until(() => P.Find(AC + "BattleInfo/Stages/MissionSprite0") != null, 20f);
            Assert.Equal("今日挑战次数:3", Text(AC + "BattleInfo/RestNum/ChallengeNum"));
            Assert.Equal("Lv25", Text(AC + "BattleInfo/Stages/MissionSprite1/HeroName/Label"));
            P.Click(AC + "BattleInfo/Stages/MissionSprite0");
            Assert.Equal("生肖大战", Text(AC + "BattleWindow/StageName/NameLabel"));
            bool win = FightAndReturn("GameMainScene");
            Until(() => P.Find(AC + "BattleInfo/RestNum/ChallengeNum") != null, 20f);
            Assert.Equal("今日挑战次数:2", Text(AC + "BattleInfo/RestNum/ChallengeNum"));
            Assert.Equal(win ? 1 : 0, c.AcLevel[0]);
            // the other trial opens on its open_weekday only; on other days its notice tells them and its title reward
            int today = System.DateTime.Now.DayOfWeek == System.DayOfWeek.Sunday ? 7 : (int)System.DateTime.Now.DayOfWeek;
            P.Click(AC + "BattleInfo/BGPanel/CloseButton");
            P.Click("ChipButton");
            if (today % 2 == 0 && today < 7) Until(() => P.Find(AC + "BattleInfo/RestNum/ChallengeNum") != null, 20f);
            else
            {
                Assert.Equal("每周二、四、六开启", Plain(Text(AC + "BattleNotice/OpenTime")));
                Assert.Equal("随机宝石", Text(AC + "BattleNotice/Reward/Unit1/Name/Label"));
            }
        }

        [Fact]
        public void MissionsOpenInOrderMoveTheProgressOnAndHardOnesNeedTheLevelAndTheNormalClear()
        {
            var c = game.NewAccountWithChar("mis06", "mis06", level: 30, ap: 100);
            Assert.Equal("关卡尚未开启", Error(Fight(c, Mission(0, 1))));
            var r = Fight(c, Mission(0, 0))["result_data"];
            Assert.Equal((100, 5, 30, 100), (Int(r["ap"]), Int(r["cost_ap"]), Int(r["add_exp"]), Int(r["money"])));
            Assert.Equal("[0,1,0]", r["next_mission"].ToJsonString());
            // a loss costs nothing and moves nothing
            r = Fight(c, Mission(0, 1), win: false)["result_data"];
            Assert.False(r.AsObject().ContainsKey("cost_ap"));
            Assert.Equal((95, 1), (c.AP, c.MaxMission));
            foreach (int m in new[] { 1, 2, 3 }) r = Fight(c, Mission(0, m))["result_data"];
            Assert.Equal((1, 0), (c.MaxStage, c.MaxMission));
            Assert.Equal("[1,0,0]", r["next_mission"].ToJsonString());
            Assert.Equal(1, c.AchievementCounts[0]);
            // hard: not before the normal clear nor under FB_HARD_LEVEL; a win marks it and adds two stars
            Assert.Equal("完成简单难度才可以进入困难哦", Error(Fight(c, Mission(1, 0, 1))));
            c.Level = 10;
            Assert.StartsWith("开启困难难度", Error(Fight(c, Mission(0, 0, 1))));
            c.Level = 30;
            Assert.Equal(10, Int(Fight(c, Mission(0, 0, 1))["result_data"]["cost_ap"]));
            var map = Post(c, NetAction.GAME_MISSION);
            var s0 = map["star_data"][0];
            Assert.Equal((6, "1000"), (Int(s0["star_num"]), Json.Str(s0["hard_mark"])));
            Assert.Equal((1, 0), (Int(map["stage"]), Int(map["mission"])));
            c.AP = 4;
            Assert.Equal(ErrCode.NO_AP, Int(Fight(c, Mission(1, 0))["err_code"]));
        }

        [Fact]
        public void RewardsAreTakenOnceWhenEarnedAndTheRankingOrdersByProgress()
        {
            var c = game.NewAccountWithChar("mis07", "mis07", level: 30);
            c.MaxMission = 3;
            Assert.Equal("通关后才可以领取", Error(Post(c, NetAction.GAME_MISSION_GET_REWARD, "{\"reward_id\":3}")));
            int money = c.Money;
            var got = Post(c, NetAction.GAME_MISSION_GET_REWARD, "{\"reward_id\":2}");
            Assert.Equal((1, "2", money + 200), (Int(got["reward_type"]), Json.Str(got["reward_data"]), c.Money));
            Assert.Equal("已经领取过", Error(Post(c, NetAction.GAME_MISSION_GET_REWARD, "{\"reward_id\":2}")));
            // the first star chest needs 4 stars: 3 normal clears are short, a hard clear more is enough
            Assert.StartsWith("本关卡星数不足", Error(Post(c, NetAction.GAME_STAR_RWARD_GET, "{\"stage\":0,\"reward_id\":0}")));
            c.Stages[0] = new StageRecord { HardMark = "0100" };
            Post(c, NetAction.GAME_STAR_RWARD_GET, "{\"stage\":0,\"reward_id\":0}");
            Assert.Equal((money + 1200, 1), (c.Money, c.Stages[0].RewardFlags));
            Assert.Equal("已经领取过", Error(Post(c, NetAction.GAME_STAR_RWARD_GET, "{\"stage\":0,\"reward_id\":0}")));
            Assert.StartsWith("本关卡星数不足", Error(Post(c, NetAction.GAME_STAR_RWARD_GET, "{\"stage\":0,\"reward_id\":1}")));

            var behind = game.NewAccountWithChar("mis08", "mis08");
            behind.MaxMission = 1;
            var rank = Post(c, NetAction.GAME_MISSION_VIEW)["rank_data"].AsArray();
            int at = rank.ToList().FindIndex(row => Json.Long(row["char_uid"]) == c.CharUid);
            int after = rank.ToList().FindIndex(row => Json.Long(row["char_uid"]) == behind.CharUid);
            Assert.True(at >= 0 && at < after, rank.ToJsonString());
            Assert.Equal((0, 2, at + 1), (Int(rank[at]["stage"]), Int(rank[at]["mission"]), Int(rank[at]["rank"])));
        }

        [Fact]
        public void SweepNeedsTheLevelTheClearTheHardMarkAndTheAP()
        {
            var c = game.NewAccountWithChar("mis09", "mis09", level: 8, ap: 14);
            string Rob(int m, int diff = 0) => Error(Post(c, NetAction.GAME_MISSION_ROB, "{\"stage\":0,\"mission\":" + m + ",\"diff\":" + diff + "}"));
            c.MaxMission = 2;
            Assert.StartsWith("等级不足", Rob(0));
            c.Level = 20;
            Assert.Equal("通关后才可以扫荡", Rob(2));
            Assert.StartsWith("困难难度通过了", Rob(0, 1));
            Assert.Equal("", Rob(1));
            Assert.Equal(9, c.AP);
            c.Stages[0] = new StageRecord { HardMark = "1000" };
            Assert.Equal(ErrCode.NO_AP, Int(Post(c, NetAction.GAME_MISSION_ROB, "{\"stage\":0,\"mission\":0,\"diff\":1}")["err_code"]));
            Assert.Equal(1, c.QuestCounts[0]);
        }

        [Fact]
        public void EliteFightsAreFreeUpToTheVipsCountThenBoughtWithGoldAndOpenStageByStage()
        {
            var c = game.NewAccountWithChar("mis10", "mis10", level: 30, gold: 50, ap: 100);
            c.MaxStage = 1;
            string Elite(int stage) => "{\"battle_type\":11,\"stage\":" + stage + "}";
            Assert.Equal("请先通关前面的关卡", Error(Fight(c, Elite(1))));
            Fight(c, Elite(0), win: false);
            Fight(c, Elite(0), win: false);
            var won = Fight(c, Elite(0))["result_data"];
            Assert.Equal((1, 10, 90), (c.MaxEliteStage, Int(won["cost_ap"]), c.AP));
            Assert.True(won["reward"].AsArray().Count >= 2);
            Assert.Equal("本关精英副本今日挑战次数已用完", Error(Fight(c, Elite(0))));
            // VIP 1 buys a fourth for ELITE_VIP_COST[0]
            c.VipLevel = 1;
            Fight(c, Elite(0), win: false);
            Assert.Equal(10, c.Gold);
            Assert.Equal("本关精英副本今日挑战次数已用完", Error(Fight(c, Elite(0))));
            Assert.Equal(4, Int(Post(c, NetAction.GAME_MISSION)["star_data"][0]["elite_num"]));
        }

        [Fact]
        public void TrialStagesOpenOneByOneWithinTheLevelAndTheDaysFights()
        {
            var c = game.NewAccountWithChar("mis11", "mis11", level: 13);
            string Trial(int stage) => "{\"battle_type\":14,\"type\":0,\"stage\":" + stage + "}";
            Assert.Equal(1, Int(Post(c, NetAction.GAME_ENTER_AC_BATTLE)["animal"]));
            Assert.StartsWith("挑战该副本,人物等级必须达到15", Error(Fight(c, Trial(0))));
            c.Level = 14;
            Assert.Equal("请先通关前面的关卡", Error(Fight(c, Trial(1))));
            Fight(c, Trial(0), win: false);
            Fight(c, Trial(0));
            var info = Post(c, NetAction.GAME_ENTER_ACTIVITY_BATTLE, "{\"type\":0}");
            Assert.Equal((1, 1), (Int(info["battle_level"]), Int(info["challenge_num"])));
            Assert.StartsWith("挑战该副本,人物等级必须达到25", Error(Fight(c, Trial(1))));
            c.Level = 30;
            Fight(c, Trial(1), win: false);
            Assert.Equal("今日的挑战次数已经用完", Error(Fight(c, Trial(1))));
            Assert.Equal(3, c.QuestCounts[15]);
        }
    }
}
