/*
 * Drives the stage map, missions, elite stages and trial battles through the client and checks the
 * server character's progress, AP, money and counters afterwards. EnterMainScene makes a level-30
 * character with the given stage and mission progress; ToStageMap and OpenStage move into the
 * stage scene and one stage's missions. FightAndReturn starts a fight from the open dialog, waits
 * for the result, confirms it and waits until the target scene is loaded with no connect dialog
 * left. Battles can be won or lost, so fights other than the first mission's make their checks
 * depend on the result.
 */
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
        /// <summary>
        /// Paths of the stage buttons, the mission grid, the fight dialog and the trial window,
        /// joined with child names below.
        /// </summary>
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
            // Progress is set on the server character before the scene loads, so the stage map
            // already shows it.
            c.MaxStage = maxStage;
            c.MaxMission = maxMission;
            game.EnterMainScene(c);
            return c;
        }

        static void ToStageMap()
        {
            P.Click("Button_ToBattle");
            // Both the scene name and the first stage button are required, since the scene name
            // changes before its buttons exist.
            Until(() => Application.loadedLevelName == "StageScene" && P.Find(STAGE + "Stage1") != null, 20f);
        }

        static void OpenStage(string stage)
        {
            P.Click(stage);
            // The star count label marks the mission window as open.
            Until(() => P.Find("UI Root/Mission/MissionWindow/StarReward/StarInfo/NowNum") != null, 20f);
        }

        /// The fight as the dialog's button starts it, played out; whether it was won; then back where the battle returns.
        static bool FightAndReturn(string scene)
        {
            P.Click("FightButton");
            // A fight may take up to 300 seconds to play out.
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 300f);
            bool win = P.Find("ResultWin") != null;
            // Two seconds pass before Button_OK is clicked.
            Run(2f);
            P.Click("Button_OK");
            // The scene name alone is not enough: the connect dialog must be gone too before the
            // next clicks.
            Until(() => Application.loadedLevelName == scene && P.Find("UI Root/ConnectPanel/ConnectDialog") == null, 40f);
            Run(1f);
            return win;
        }

        [Fact]
        public void J36_ToBattleShowsTheStagesAndStarsTheServerKeepsAndBackReturns()
        {
            var c = EnterMainScene("mis01", maxStage: 1, maxMission: 2);
            ToStageMap();
            // maxStage 1 and maxMission 2 show 4 stars on the first stage and 2 on the second, out
            // of 12 each.
            Assert.Equal("4 / 12", Text(STAGE + "Stage1/StarChest/Num"));
            Assert.Equal("2 / 12", Text(STAGE + "Stage2/StarChest/Num"));
            // The second stage's button is enabled because maxStage is 1.
            Assert.True(P.Find(STAGE + "Stage2").GetComponent<UIButton>().isEnabled);
            OpenStage("Stage2");
            Assert.Equal("2", Text("UI Root/Mission/MissionWindow/StarReward/StarInfo/NowNum"));
            // The next mission to play, number 3, carries the NowMission marker.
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
            // The first mission costs 5 AP, which the win takes from the 60 given.
            Assert.Equal("5", Text(ELITE + "ApValue"));
            int money = c.Money;
            // The first mission is expected to be won.
            Assert.True(FightAndReturn("StageScene"));
            Assert.Equal("1 / 12", Text(STAGE + "Stage1/StarChest/Num"));
            // AP 60 - 5 = 55, one mission cleared and 100 money gained.
            Assert.Equal((55, 1, money + 100), (c.AP, c.MaxMission, c.Money));
            // its first-clear reward, once
            OpenStage("Stage1");
            P.Click(GRID + "MissionSprite1/RewardButton");
            Assert.Equal("银两100", Text("UI Root/Mission/RewardInfoWindow/DragInfo/ChestContain/Grid/Contain0/Word"));
            P.Click("GetButton");
            Until(() => Text(GRID + "MissionSprite1/RewardButton/Label") == "已领取", 20f);
            // The first-clear reward adds a second 100: money + 200.
            Assert.Equal(money + 200, c.Money);
            // the next mission with too little AP: the server refuses it and the client offers AP
            c.AP = 3;
            P.Click(GRID + "MissionSprite2");
            P.Click("FightButton");
            Until(() => P.Find(DIALOG_TEXT) != null, 20f);
            Assert.Equal("体力不足\n是否购买体力?", Text(DIALOG_TEXT));
            // The refusal keeps the client in the stage scene.
            Assert.Equal("StageScene", Application.loadedLevelName);
        }

        [Fact]
        public void J42_AFightOutOfRoundsGoesToTheSideWithMoreHeroesLeft()
        {
            var c = EnterMainScene("mis06", maxMission: 1);
            ToStageMap();
            OpenStage("Stage1");
            P.Click(GRID + "MissionSprite2");
            var before = SKBattleDataManager.sGetInst().battleMain;
            P.Click("FightButton");
            // Waits for a new battle object, not the one before the click, to reach its main
            // state.
            Until(() => SKBattleDataManager.sGetInst().battleMain is SKBattleMain m && m != before && m.state == SKBattleMain.STATE_MAIN, 30f);
            // the round limit reached while the hero stands against both enemies
            var b = SKBattleDataManager.sGetInst().battleMain;
            // Adding BATTLE_ROUND_MAX rounds at once puts the fight at its round limit.
            for (int i = 0; i < KGameData.sJsObjData_GameStaticValues["BATTLE_ROUND_MAX"].toInt(); i++) b.AddRoundCount();
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 60f);
            // With the hero alone against two enemies at the limit, the result must be a loss.
            Assert.NotNull(P.Find("ResultLose"));
        }

        [Fact]
        public void J37_SweepRepeatsAClearedMissionAndAddsUpItsGains()
        {
            var c = EnterMainScene("mis03", maxMission: 1);
            ToStageMap();
            OpenStage("Stage1");
            P.Click(GRID + "MissionSprite2");
            // Mission 2 is not cleared with maxMission 1, so it shows no sweep part.
            Assert.Null(P.Find(ELITE + "RobPart"));
            P.Click(ELITE + "MissionPanel/BGPanel/CloseButton");
            P.Click(GRID + "MissionSprite1");
            P.Click("PlusButton");
            // Pressing plus once raises the sweep count to 2.
            Assert.Equal("2", Text(ELITE + "RobPart/RobNum/NumLabel"));
            P.Click("MultiButton");
            const string BOARD = "UI Root/Mission/RobProcWindow/RobProcPanel/CtrlBoard/";
            Until(() => Text(BOARD + "StopButton/Word") == "关闭", 10f);
            // Two sweeps of the first mission give 40 EXP and 200 money in all, 20 and 100 each.
            Assert.Equal("扫荡0次，获得经验40，银两200", Text(BOARD + "RobExpMoney/WordLabel"));
            // Two sweeps of a 5-AP mission: 60 - 10 = 50.
            Assert.Equal(50, c.AP);
        }

        [Fact]
        public void J46_TheEquipHintOfALostMissionOpensTheBagOverAWorkingStageMap()
        {
            var c = EnterMainScene("mis12", maxStage: 1, maxMission: 3);
            // Level 0 is set after entering, so this fight at mission 4 should end in the lose
            // panel the test waits for.
            c.Level = 0;
            ToStageMap();
            OpenStage("Stage2");
            P.Click(GRID + "MissionSprite4");
            P.Click("FightButton");
            Until(() => P.Find("UI Root/Battle/MenuResult/Menu/ResultLose/Left/Button") != null, 300f);
            P.Click("UI Root/Battle/MenuResult/Menu/ResultLose/Left/Button");
            // The lose panel's left button opens the attribute window's inventory over the stage
            // scene.
            Until(() => Application.loadedLevelName == "StageScene" && P.Find("UI Root/Modules/AttributeWindow/Window/Inventory") != null, 40f);
            P.Click("UI Root/Modules/AttributeWindow/Window/BGPanel/CloseButton");
            // Opening another stage after closing the bag shows the stage map still responds.
            OpenStage("Stage1");
        }

        [Fact]
        public void J38_EliteStageFightsCountAndReturnToTheEliteMap()
        {
            var c = EnterMainScene("mis04", maxStage: 1);
            ToStageMap();
            P.Click("Button_Elite");
            // Stage 2 is locked until the first elite stage is cleared.
            P.Click("Stage2");
            Assert.Equal("请先通关精英黄巾之乱。", Text(TOAST));
            P.Click("Stage1");
            Assert.Equal("今日挑战次数:3\nvip挑战购买剩余0次", Plain(Text(ELITE + "Challenge/NumLabel")));
            Assert.Equal("随机1级装备", Text(ELITE + "Rewards/Grid/Unit1/Name/Label"));
            bool win = FightAndReturn("StageScene");
            // The fight is counted on stage 0's elite fights whether won or lost.
            Assert.Equal(1, c.Stages[0].EliteFights);
            // MaxEliteStage is 1 only after a win.
            Assert.Equal(win ? 1 : 0, c.MaxEliteStage);
            // Back on the map, the stage mode stays elite.
            Assert.Equal(MissionScript.StageMode.ELITE, MissionScript.stage_mode);
            P.Click("Stage1");
            // One challenge used: 3 becomes 2.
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
            // Three trial challenges a day before any fight.
            Assert.Equal("今日挑战次数:3", Text(AC + "BattleInfo/RestNum/ChallengeNum"));
            Assert.Equal("Lv25", Text(AC + "BattleInfo/Stages/MissionSprite1/HeroName/Label"));
            P.Click(AC + "BattleInfo/Stages/MissionSprite0");
            Assert.Equal("生肖大战", Text(AC + "BattleWindow/StageName/NameLabel"));
            // The trial returns to the main scene, where its window is awaited again.
            bool win = FightAndReturn("GameMainScene");
            Until(() => P.Find(AC + "BattleInfo/RestNum/ChallengeNum") != null, 20f);
            Assert.Equal("今日挑战次数:2", Text(AC + "BattleInfo/RestNum/ChallengeNum"));
            // A win raises the first trial's level to 1.
            Assert.Equal(win ? 1 : 0, c.AcLevel[0]);
            // the other trial opens on its open_weekday only; on other days its notice tells them and its title reward
            int today = System.DateTime.Now.DayOfWeek == System.DayOfWeek.Sunday ? 7 : (int)System.DateTime.Now.DayOfWeek;
            P.Click(AC + "BattleInfo/BGPanel/CloseButton");
            P.Click("ChipButton");
            // On those even days the trial itself opens; otherwise its notice gives the opening
            // days and the reward.
            if (today % 2 == 0 && today < 7) Until(() => P.Find(AC + "BattleInfo/RestNum/ChallengeNum") != null, 20f);
            else
            {
                Assert.Equal("每周二、四、六开启", Plain(Text(AC + "BattleNotice/OpenTime")));
                Assert.Equal("随机宝石", Text(AC + "BattleNotice/Reward/Unit1/Name/Label"));
            }
        }
    }
}
