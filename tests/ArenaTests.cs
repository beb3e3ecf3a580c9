/*
 * Xunit tests that drive the game client's arena, world match, purgatory tower and training
 * windows against the fixture's in-process server. Each test creates characters through the shared
 * GameFixture, enters the main scene, clicks UI paths and checks both the shown text and the
 * server's own state: character fields, ladders, matches and bags. Server state is also changed
 * directly to skip waiting, for example match timestamps and training start times. All tests share
 * one fixture instance, so each test uses its own account names.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 13: arena (J51), world match and betting (J52), purgatory tower (J53), training room (J54).
    public class ArenaTests : IClassFixture<GameFixture>
    {
        /// <summary>
        /// These are the roots of the four windows' UI hierarchies; each checked path is one of
        /// them with child names appended.
        /// </summary>
        const string ARENA = "UI Root/MainScene/Modules/ArenaWindow(Clone)/Window";
        const string MATCH = "UI Root/MainScene/Modules/SKWindowManager/MatchManager(Clone)";
        const string TOWER = "UI Root/MainScene/Modules/Panel_Purgatory(Clone)";
        const string TRAINING = "UI Root/MainScene/Modules/TrainingWindow(Clone)";
        readonly GameFixture game;
        public ArenaTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// The account and the character get the same name. Money is set on the returned server
        /// character after it is created.
        /// </summary>
        Character NewChar(string acc, int level = 30, int gold = 200, int money = 1000)
        {
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold);
            c.Money = money;
            return c;
        }

        /// A character in the main scene; heroLevel: its hero's (the tower's enemies take a trained hero).
        Character Enter(string acc, int level = 30, int gold = 200, int money = 1000, int heroLevel = 0)
        {
            var c = NewChar(acc, level, gold, money);
            // The hero is set on the server before entering, so the client loads the scene with
            // the hero already at this level.
            game.Server.Actions.Worn(c, 0, GameActions.PART_HERO).Level = heroLevel;
            // Sign-in flips are set to zero only while entering the scene. The old value is
            // restored because other tests share this fixture's server settings.
            int flips = game.Server.Settings.SigninFlips;
            game.Server.Settings.SigninFlips = 0;
            game.EnterMainScene(c);
            game.Server.Settings.SigninFlips = flips;
            // Pay-confirm panels are cleared once the scene is up, before any test clicks.
            KPayConfirmPanel.sCleanAllPayconfirm();
            return c;
        }

        /// <summary>
        /// The ladder is a list of character uids for the character's server, so a rank is its
        /// index plus one.
        /// </summary>
        List<long> Ladder(Character c) => game.Server.State.ArenaLadders[c.ServerIndex];

        [Fact]
        public void J51_ArenaChallengeTakesTheRankThenTheCooldownIsBoughtOff()
        {
            // The opponent opens the arena first, so it holds the ladder place just above the
            // character who enters later. The rank checks below rely on this order.
            var op = NewChar("arena01b", level: 8);
            Post(op, NetAction.GAME_ARENA);
            var c = Enter("arena01", gold: 100);
            Click("Building_Arena");
            Until(() => P.Find(ARENA + "/UserInfo/RankValue") != null);
            // The shown rank is 1-based. With rank 5, opRank is 4, and the opponent sits at ladder
            // index 3.
            int rank = int.Parse(Text(ARENA + "/UserInfo/RankValue")), opRank = rank - 1;
            Assert.Equal(Ladder(c).IndexOf(c.CharUid) + 1, rank);
            Assert.Equal(op.CharUid, Ladder(c)[opRank - 1]);
            // other opponents until the one just above shows, as its client shows it
            for (int i = 0; i < 30 && !c.ArenaEnemies.Contains(opRank); i++) Click(ARENA + "/UserInfo/ChangeButton");
            int slot = c.ArenaEnemies.IndexOf(opRank);
            Assert.Equal("第" + opRank + "名 arena01b\n等级 8", Text(ARENA + "/EnemyGroup/Enemy" + (slot + 1) + "/EnemyInfo"));
            Click(ARENA + "/EnemyGroup/Enemy" + (slot + 1) + "/ChallengeBtn/Challenge");
            Assert.Equal(SKBattleMain.WINNER_SELF, PlayBattle());
            // back in the arena at the opponent's rank, the opponent at mine with a log line to take revenge
            Until(() => P.Find(ARENA + "/UserInfo/RankValue") != null);
            // After the win the two characters swap ranks on both the client and the server
            // ladder.
            Assert.Equal("" + opRank, Text(ARENA + "/UserInfo/RankValue"));
            Assert.Equal(rank, Ladder(op).IndexOf(op.CharUid) + 1);
            Assert.Equal(GameActions.ARENA_WIN_FAME, c.Fame);
            // The opponent's first log line names the challenger and the rank the challenger held
            // before the swap.
            Assert.Equal(new[] { "arena01", "" + rank }, new[] { op.ArenaLogs[0].Name, "" + op.ArenaLogs[0].Rank });
            Assert.StartsWith("今日还可免费挑战" + KGameDefine.YELLOW_WORD + "9[-]次", Text(ARENA + "/UserInfo/PromotionInfo"));

            // the cooldown stops the next challenge until it is bought off with gold
            Click(ARENA + "/EnemyGroup/Enemy1/ChallengeBtn/Challenge");
            Assert.Equal(KMulLanguage.sGetText("S_ARENA_CD"), Text(TOAST));
            int gold = c.Gold;
            // A log entry is added straight on the server, so the log view can be checked after
            // the cooldown is bought.
            c.ArenaLogs.Add(new ArenaLog { Name = "arena01c", Time = (int)ServerState.Now() });
            Click(ARENA + "/ZeroButton");
            Until(() => c.ArenaCdTs == 0);
            // The client's cached gold must equal the server's earlier gold minus the static
            // ARENA_COOLDOWN_COST.
            Assert.Equal(gold - KGameData.sJsObjData_GameStaticValues["ARENA_COOLDOWN_COST"].toInt(), ValvaVio_Caches.sCharData.mGold);
            // the battle log still shows its lines after the cooldown was bought
            Click(ARENA + "/UserInfo/LogButton");
            Assert.Contains("arena01c", Text(ARENA + "/BattleInfo/LogGrid/Grid/LogGrid1/LogLabel"));
        }
        [Fact]
        public void J51_FameMarketSellsForFameAndRefusesWhatTheFameDoesNotReach()
        {
            var c = Enter("arena02");
            // Each good becomes an array in which index 0 is its type, index 1 its id and index 4
            // its price.
            var goods = Post(c, NetAction.GAME_FAME_EXCHANGE_ENTER)["goods"].AsArray().Select(g => new[] { Json.Int(g["type"]), Json.Int(g["id"]), 1, 0, Json.Int(g["price"]) }).ToList();
            // cheap is the first good at the lowest price and dear is the first good costing more.
            // FindIndex gives -1 if every price is equal.
            int cheap = goods.FindIndex(g => g[4] == goods.Min(o => o[4])), dear = goods.FindIndex(g => g[4] > goods[cheap][4]);
            // Fame is set to exactly the cheap price, so the dear good is out of reach and buying
            // the cheap one leaves zero.
            c.Fame = goods[cheap][4];
            Click("Building_Arena");
            Click(ARENA + "/UserInfo/FameExchangeButton");
            Until(() => P.Find(ARENA + "/ExchangeWindow/Grid/000/Price/Label") != null);
            Assert.Equal("声望:" + c.Fame, Text(ARENA + "/ExchangeWindow/Label_Currency"));
            // Grid children are named "00" plus the index, so this path matches only single-digit
            // indexes.
            Click(ARENA + "/ExchangeWindow/Grid/00" + dear + "/" + dear);
            Assert.Equal("声望不足。", Text(TOAST));
            Click(ARENA + "/ExchangeWindow/Grid/00" + cheap + "/" + cheap);
            Until(() => c.Fame == 0);
            Assert.Equal("声望:" + c.Fame, Text(ARENA + "/ExchangeWindow/Label_Currency"));
            Assert.Contains(game.Server.Actions.Bag(c), i => i.Slot >= 0 && i.Type == goods[cheap][0] && i.Id == goods[cheap][1]);
            // Once bought, the good's button is disabled.
            Assert.False(P.Find(ARENA + "/ExchangeWindow/Grid/00" + cheap + "/" + cheap).GetComponent<UIButton>().isEnabled);
        }

        WorldMatch Match(Character c) => game.Server.Actions.MatchOf(c);

        /// The match's next round begins now.
        void NextRound(Character c)
        {
            // Setting NextTs to now makes the round due. The match is then fetched again, so
            // whatever MatchOf does with a due round has happened before the caller reads it.
            Match(c).NextTs = ServerState.Now();
            Match(c);
        }

        /// Rounds pass until a new draw.
        WorldMatch NewDraw(Character c)
        {
            // The loop advances at least once and stops when round 1 comes back, which marks a
            // fresh draw.
            do NextRound(c); while (Match(c).Round != 1);
            return Match(c);
        }

        void OpenMatch()
        {
            Click("Building_WorldMatch");
            // The window shows either its main view or a round view, depending on the match's
            // state.
            Until(() => P.Find(MATCH + "/Main/Label_Explain") != null || P.Find(MATCH + "/Round/Label_Title") != null);
        }

        [Fact]
        public void J52_WorldMatchSignUpThenABetOnAPairIsPaidByTheRound()
        {
            // These are eight sign-ups at levels 10 to 17, all below the level-60 character.
            for (int i = 0; i < 8; i++) NewChar("match0" + i, level: 10 + i);
            var c = Enter("match01", level: 60, money: 50000);
            while (Match(c).Round is > 0 and < 4) NextRound(c);
            OpenMatch();
            Assert.Equal("报名", Text(MATCH + "/Main/Button_SignUp/Label"));
            Click(MATCH + "/Main/Button_SignUp");
            Until(() => Text(MATCH + "/Main/Button_SignUp/Label") == "刷新");
            Click(MATCH + "/Main/Button_MyBet");
            Assert.Equal("暂无下注。", Text(TOAST));

            // the draw: the strongest signed-up character is the first seed
            var m = NewDraw(c);
            Assert.Equal(c.CharUid, m.Players[0]);
            Click(MATCH + "/Main/Button_Close");
            OpenMatch();
            Assert.Equal("四强赛", Text(MATCH + "/Round/Label_Title"));
            Assert.Equal("match01", Text(MATCH + "/Round/Pairs/BattlePair(Clone)/Left/Label_Name"));
            Click(MATCH + "/Round/Pairs/BattlePair(Clone)/Button_BetLeft");
            Until(() => P.Find(MATCH + "/BetInfo/Input_Bet") != null);
            // 5000 is below the 10000 minimum, so the bet is refused with a toast.
            P.TypeText(MATCH + "/BetInfo/Input_Bet", "5000");
            Click(MATCH + "/BetInfo/Button_OK");
            Assert.Equal("最少下注10000", Text(TOAST));
            P.TypeText(MATCH + "/BetInfo/Input_Bet", "20000");
            Click(MATCH + "/BetInfo/Button_OK");
            Until(() => P.Find(MATCH + "/BetInfo") == null);
            // 50000 minus the 20000 bet leaves 30000.
            Assert.Equal(30000, c.Money);
            Assert.Equal("赔率：0.90", Text(MATCH + "/Round/Pairs/BattlePair(Clone)/Label_RateLeft"));

            // the round is fought: the bet is paid at its rate when its side won, and my battle has its replay
            NextRound(c);
            // The character is the left side of the first pair, so LeftWin[0] tells whether the
            // bet won.
            bool won = m.LeftWin[0] == 1;
            // A won bet adds 18000 (20000 at the 0.90 rate) plus 1000 more. A lost bet adds
            // nothing.
            Assert.Equal(30000 + (won ? 18000 + 1000 : 0), c.Money);
            Click(MATCH + "/Round/Button_Close");
            OpenMatch();
            Assert.Equal("半决赛", Text(MATCH + "/Round/Label_Title"));
            Click(MATCH + "/Round/Button_MyBet");
            Until(() => P.Find(MATCH + "/MyBet/Logs/BetLog(Clone)/Label_Reward") != null);
            Assert.EndsWith(won ? "成功:奖励银两18000" : "下注失败", Text(MATCH + "/MyBet/Logs/BetLog(Clone)/Label_Reward"));
            Click(MATCH + "/MyBet/Button_Close");
            Click(MATCH + "/Round/Button_MyBattle");
            Until(() => P.Find(MATCH + "/MyBattle/Replays/BattleReplay(Clone)/Button_Replay") != null);
            Click(MATCH + "/MyBattle/Replays/BattleReplay(Clone)/Button_Replay");
            PlayBattle();
            Until(() => P.Find(MATCH + "/MyBattle/Replays/BattleReplay(Clone)/Label_Left") != null);
            Assert.Equal("match01", Text(MATCH + "/MyBattle/Replays/BattleReplay(Clone)/Label_Left"));
        }

        [Fact]
        public void J53_TowerRunClimbsAFloorTakesItsExpAndRanksTheBestFloor()
        {
            // 10 gold is below the 20 the auto battle costs. The level-60 hero lets the character
            // win the first floor.
            var c = Enter("tower01", gold: 10, heroLevel: 60);
            KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.PURGATORY);
            Until(() => P.Find(TOWER + "/Anchor/SetStartLevel/Levels/Start0/Button_Enter") != null);
            // A new character is offered only the first starting floor.
            Assert.Null(P.Find(TOWER + "/Anchor/SetStartLevel/Levels/Start1"));
            Click(TOWER + "/Anchor/SetStartLevel/Levels/Start0/Button_Enter");
            Until(() => P.Find(TOWER + "/Anchor/Inner/Label_Detail") != null);
            Assert.StartsWith("当前层数：1", Text(TOWER + "/Anchor/Inner/Label_Detail"));
            // Entering the tower costs TOWER_INIT_COST money from the starting 1000.
            Assert.Equal(1000 - KGameData.sJsObjData_GameStaticValues["TOWER_INIT_COST"].toInt(), c.Money);
            // the auto battle costs more gold than the character has
            Click(TOWER + "/Anchor/Inner/Button_AutoBattle");
            Assert.Contains("开启自动挑战需要花费20元宝", Text(DIALOG + "/TextAreaLabel"));
            Click(DIALOG + "/CloseButton");
            Click(TOWER + "/Anchor/Inner/Button_StartBattle");
            Assert.Equal(SKBattleMain.WINNER_SELF, PlayBattle());
            Until(() => P.Find(TOWER + "/Anchor/Inner/Label_Detail") != null);
            Assert.StartsWith("当前层数：2", Text(TOWER + "/Anchor/Inner/Label_Detail"));
            int exp = c.Exp, level = c.Level;
            Click(TOWER + "/Anchor/Inner/Button_TakeAward");
            Ok();
            Until(() => P.Find(TOWER + "/Anchor/SetStartLevel/Levels/Start0") != null);
            // The exp either rose by the first floor's award, or it rolled into a level-up, in
            // which case only the level check holds.
            Assert.True(c.Level > level || c.Exp == exp + KGameData.sPurgatoryExp[0]);
            Click(TOWER + "/Anchor/Button_Rank");
            Until(() => P.Find(TOWER + "/RankList/Label_Title") != null);
            Assert.Equal("炼狱塔排行", Text(TOWER + "/RankList/Label_Title"));
            // Names in the rank list carry colour markup. Single fails unless exactly one row
            // matches.
            var row = P.Find(TOWER + "/RankList/List/Grid").GetComponentsInChildren<KRankUnit>().Single(u => u.mLabel_Name.text == "[ffff00]tower01[-]");
            // The best floor ranked is 2, the floor reached after winning floor 1.
            Assert.Equal("第2层", row.mLabel_Level.text);
        }

        [Fact]
        public void J54_TrainingWindowTrainsAloneAndTakesTheExpOfTheTimeTrained()
        {
            var c = Enter("train01");
            var am = KCoreManager.GetInst().mMainSceneManager.mAttributeManager;
            // The window is built from its resource and placed beside the attribute manager, then
            // initialised with that manager's panels before training is entered.
            var window = (GameObject)Object.Instantiate(Resources.Load("Modules/SummerModules/TrainingWindow"));
            window.transform.parent = am.transform.parent;
            var training = window.GetComponent<TrainingScript>();
            training.InitModule(am, am.connectPanel, am.charInfoPanelManager);
            training.EnterTraining();
            Until(() => P.Find(TRAINING + "/Window/Hall/Personal") != null);
            Assert.Equal("个人闭关", Text(TRAINING + "/Window/Hall/PersonalText"));
            Click(TRAINING + "/Window/Hall/Personal");
            Until(() => P.Find(TRAINING + "/RoomWindow/SpotContent/Grids/MySpot/TrainButton/Label") != null);
            Assert.Equal("闭关", Text(TRAINING + "/RoomWindow/SpotContent/Grids/MySpot/TrainButton/Label"));
            Click(TRAINING + "/RoomWindow/SpotContent/Grids/MySpot/TrainButton");
            Until(() => c.TrainingType == GameActions.TRAINING_PERSONAL && P.Find(TRAINING + "/RoomWindow/SpotContent/Grids/MySpot/Name") != null);
            Assert.Equal("停止闭关", Text(TRAINING + "/RoomWindow/SpotContent/Grids/MySpot/TrainButton/Label"));
            // an hour later the training is stopped from the hall
            c.TrainingStart -= 3600;
            Click(TRAINING + "/RoomWindow/BGPanel/CloseButton");
            Click(TRAINING + "/Window/UserInfo/ProtectButton");
            Click(PAY_OK);
            Until(() => P.Find(DIALOG + "/TextAreaLabel") != null);
            // The expected exp is 60 * 31 * 10 / 5, evaluated left to right as 1860, then 18600,
            // then 3720.
            Assert.Equal("本次修炼获得" + 60 * 31 * 10 / 5 + "点" + KGameDefine.COLOR_SET_HINT_NAME + "经验[-]", Text(DIALOG + "/TextAreaLabel"));
            Assert.Equal(GameActions.TRAINING_NONE, c.TrainingType);
        }
    }
}
