using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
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
        const string ARENA = "UI Root/MainScene/Modules/ArenaWindow(Clone)/Window";
        const string MATCH = "UI Root/MainScene/Modules/SKWindowManager/MatchManager(Clone)";
        const string TOWER = "UI Root/MainScene/Modules/Panel_Purgatory(Clone)";
        const string TRAINING = "UI Root/MainScene/Modules/TrainingWindow(Clone)";
        readonly GameFixture game;
        public ArenaTests(GameFixture game) { this.game = game; }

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
            game.Server.Actions.Worn(c, 0, GameActions.PART_HERO).Level = heroLevel;
            int flips = game.Server.Settings.SigninFlips;
            game.Server.Settings.SigninFlips = 0;
            game.EnterMainScene(c);
            game.Server.Settings.SigninFlips = flips;
            KPayConfirmPanel.sCleanAllPayconfirm();
            return c;
        }

        List<long> Ladder(Character c) => game.Server.State.ArenaLadders[c.ServerIndex];

        [Fact]
        public void J51_ArenaChallengeTakesTheRankThenTheCooldownIsBoughtOff()
        {
            var op = NewChar("arena01b", level: 8);
            Post(op, NetAction.GAME_ARENA);
            var c = Enter("arena01", gold: 100);
            Click("Building_Arena");
            Until(() => P.Find(ARENA + "/UserInfo/RankValue") != null);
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
            Assert.Equal("" + opRank, Text(ARENA + "/UserInfo/RankValue"));
            Assert.Equal(rank, Ladder(op).IndexOf(op.CharUid) + 1);
            Assert.Equal(GameActions.ARENA_WIN_FAME, c.Fame);
            Assert.Equal(new[] { "arena01", "" + rank }, new[] { op.ArenaLogs[0].Name, "" + op.ArenaLogs[0].Rank });
            Assert.StartsWith("今日还可免费挑战" + KGameDefine.YELLOW_WORD + "9[-]次", Text(ARENA + "/UserInfo/PromotionInfo"));

            // the cooldown stops the next challenge until it is bought off with gold
            Click(ARENA + "/EnemyGroup/Enemy1/ChallengeBtn/Challenge");
            Assert.Equal(KMulLanguage.sGetText("S_ARENA_CD"), Text(TOAST));
            int gold = c.Gold;
            Click(ARENA + "/ZeroButton");
            Until(() => c.ArenaCdTs == 0);
            Assert.Equal(gold - KGameData.sJsObjData_GameStaticValues["ARENA_COOLDOWN_COST"].toInt(), ValvaVio_Caches.sCharData.mGold);
        }
        [Fact]
        public void J51_FameMarketSellsForFameAndRefusesWhatTheFameDoesNotReach()
        {
            var c = Enter("arena02");
            var goods = Post(c, NetAction.GAME_FAME_EXCHANGE_ENTER)["goods"].AsArray().Select(g => new[] { Json.Int(g["type"]), Json.Int(g["id"]), 1, 0, Json.Int(g["price"]) }).ToList();
            int cheap = goods.FindIndex(g => g[4] == goods.Min(o => o[4])), dear = goods.FindIndex(g => g[4] > goods[cheap][4]);
            c.Fame = goods[cheap][4];
            Click("Building_Arena");
            Click(ARENA + "/UserInfo/FameExchangeButton");
            Until(() => P.Find(ARENA + "/ExchangeWindow/Grid/000/Price/Label") != null);
            Assert.Equal("声望:" + c.Fame, Text(ARENA + "/ExchangeWindow/Label_Currency"));
            Click(ARENA + "/ExchangeWindow/Grid/00" + dear + "/" + dear);
            Assert.Equal("声望不足。", Text(TOAST));
            Click(ARENA + "/ExchangeWindow/Grid/00" + cheap + "/" + cheap);
            Until(() => c.Fame == 0);
            Assert.Equal("声望:" + c.Fame, Text(ARENA + "/ExchangeWindow/Label_Currency"));
            Assert.Contains(game.Server.Actions.Bag(c), i => i.Slot >= 0 && i.Type == goods[cheap][0] && i.Id == goods[cheap][1]);
            Assert.False(P.Find(ARENA + "/ExchangeWindow/Grid/00" + cheap + "/" + cheap).GetComponent<UIButton>().isEnabled);
        }

        [Fact]
        public void ArenaRewardsTheRankDailyChallengesPastTheFreeOnesCostGoldUpToTheVipLimitAndRevengeNeedsALoss()
        {
            var c = NewChar("arena03", gold: 100);
            Post(c, NetAction.GAME_ARENA);
            // the rank's reward of the day, once its hour passed since the last
            c.ArenaSettled -= 2 * 86400;
            Post(c, NetAction.GAME_ARENA);
            Post(c, NetAction.GAME_ARENA);
            var reward = Assert.Single(c.Gifts);
            var row = KGameData.sJSData_ArenaRewardData[Enumerable.Range(0, 3).First(i => Ladder(c).IndexOf(c.CharUid) < KGameData.sJSData_ArenaRewardData[i]["rank"].toInt())];
            Assert.EndsWith("名奖励#20;" + row["fame"].toInt() + "#1;" + row["gold"].toInt() + "#0;" + row["money"].toInt(), reward.Data);
            string Fight() => Error(Post(c, NetAction.GAME_BATTLE_START, "{\"battle_type\":" + (int)BattleType.ARENA + ",\"rank\":" + c.ArenaEnemies[0] + "}"));
            c.ArenaChallenges = 10;
            Assert.Equal("今日挑战次数已用完，提升VIP等级可增加次数。", Fight());
            c.VipLevel = 1;
            Assert.Equal("", Fight());
            Assert.Equal(90, c.Gold);
            Assert.Equal("冷却中，请稍后再挑战。", Fight());
            c.ArenaCdTs = 0;
            c.ArenaChallenges = 16;
            Assert.Equal("", Fight());
            Assert.Equal(70, c.Gold);
            c.ArenaCdTs = 0;
            c.ArenaChallenges = 22;
            Assert.Equal("今日挑战次数已用完，提升VIP等级可增加次数。", Fight());
            // a guard fights with the challenger's own team; revenge only on who took my rank
            c.ArenaChallenges = 0;
            c.ArenaEnemies = new List<int> { 1, 2, 3, 4 };
            c.ArenaEnemiesOf = Ladder(c).IndexOf(c.CharUid) + 1;
            Assert.Equal("", Fight());
            Assert.Equal(game.Server.Actions.CharTeam(c).ToJsonString(), c.CurBattle.Op.ToJsonString());
            c.ArenaCdTs = 0;
            var other = NewChar("arena03b");
            Assert.Equal("对手不存在", Error(Post(c, NetAction.GAME_BATTLE_START, "{\"battle_type\":" + (int)BattleType.ARENA_REVENGE + ",\"enemy_uid\":" + other.CharUid + "}")));
            c.ArenaLogs.Add(new ArenaLog { Name = other.NickName, Rank = 9, EnemyUid = other.CharUid });
            Assert.Equal("", Error(Post(c, NetAction.GAME_BATTLE_START, "{\"battle_type\":" + (int)BattleType.ARENA_REVENGE + ",\"enemy_uid\":" + other.CharUid + "}")));
        }

        WorldMatch Match(Character c) => game.Server.Actions.MatchOf(c);

        /// The match's next round begins now.
        void NextRound(Character c)
        {
            Match(c).NextTs = ServerState.Now();
            Match(c);
        }

        /// Rounds pass until a new draw.
        WorldMatch NewDraw(Character c)
        {
            do NextRound(c); while (Match(c).Round != 1);
            return Match(c);
        }

        void OpenMatch()
        {
            Click("Building_WorldMatch");
            Until(() => P.Find(MATCH + "/Main/Label_Explain") != null || P.Find(MATCH + "/Round/Label_Title") != null);
        }

        [Fact]
        public void J52_WorldMatchSignUpThenABetOnAPairIsPaidByTheRound()
        {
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
            P.TypeText(MATCH + "/BetInfo/Input_Bet", "5000");
            Click(MATCH + "/BetInfo/Button_OK");
            Assert.Equal("最少下注10000", Text(TOAST));
            P.TypeText(MATCH + "/BetInfo/Input_Bet", "20000");
            Click(MATCH + "/BetInfo/Button_OK");
            Until(() => P.Find(MATCH + "/BetInfo") == null);
            Assert.Equal(30000, c.Money);
            Assert.Equal("赔率：0.90", Text(MATCH + "/Round/Pairs/BattlePair(Clone)/Label_RateLeft"));

            // the round is fought: the bet is paid at its rate when its side won, and my battle has its replay
            NextRound(c);
            bool won = m.LeftWin[0] == 1;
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
        public void MatchBetsAreRefusedPastTheMoneyTheLimitAndTheRoundAndTheFinalGivesThePlacesGifts()
        {
            var players = Enumerable.Range(0, 8).Select(i => NewChar("match1" + i, level: 40 + i, money: 200000)).ToList();
            foreach (var p in players) Post(p, NetAction.MATCH_SIGN_UP);
            var poor = NewChar("match1p", money: 15000);
            var m = NewDraw(poor);
            string Bet(Character c, int battle, int left, int money) =>
                Error(Post(c, NetAction.MATCH_BET, "{\"battle_id\":" + battle + ",\"left_win\":" + left + ",\"money\":" + money + "}"));
            Assert.Equal("银两不足", Bet(poor, 0, 1, 20000));
            Assert.Equal("最少下注10000", Bet(poor, 0, 1, 9000));
            Assert.Equal("该场比赛不能下注", Bet(poor, 4, 1, 10000));
            Assert.Equal("", Bet(players[0], 1, 1, 60000));
            Assert.Equal("最多下注100000", Bet(players[0], 1, 1, 50000));
            Assert.Equal("", Bet(players[1], 1, 0, 30000));
            long[] before = players.Select(p => (long)p.Money).ToArray();
            NextRound(poor);
            bool leftWon = m.LeftWin[1] == 1;
            // less the round's reward of a player who won its battle
            int Paid(int i) => players[i].Money - (int)before[i] - (Enumerable.Range(0, 4).Any(b => GameActions.MatchWinner(m, b) == players[i].CharUid) ? 1000 : 0);
            Assert.Equal(leftWon ? 81000 : 0, Paid(0));
            Assert.Equal(leftWon ? 0 : 81000, Paid(1));
            while (m.Round < 4) NextRound(poor);
            var champion = game.Server.State.FindChar(GameActions.MatchWinner(m, 6));
            Assert.Equal("群雄争霸冠军#1;500", champion.Gifts.Last().Data);
        }

        [Fact]
        public void J53_TowerRunClimbsAFloorTakesItsExpAndRanksTheBestFloor()
        {
            var c = Enter("tower01", gold: 10, heroLevel: 60);
            KCoreManager.GetInst().mMainSceneManager.OpenSubPanel(KMainSceneManager.SubPanel.PURGATORY);
            Until(() => P.Find(TOWER + "/Anchor/SetStartLevel/Levels/Start0/Button_Enter") != null);
            Assert.Null(P.Find(TOWER + "/Anchor/SetStartLevel/Levels/Start1"));
            Click(TOWER + "/Anchor/SetStartLevel/Levels/Start0/Button_Enter");
            Until(() => P.Find(TOWER + "/Anchor/Inner/Label_Detail") != null);
            Assert.StartsWith("当前层数：1", Text(TOWER + "/Anchor/Inner/Label_Detail"));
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
            Assert.True(c.Level > level || c.Exp == exp + KGameData.sPurgatoryExp[0]);
            Click(TOWER + "/Anchor/Button_Rank");
            Until(() => P.Find(TOWER + "/RankList/Label_Title") != null);
            Assert.Equal("炼狱塔排行", Text(TOWER + "/RankList/Label_Title"));
            var row = P.Find(TOWER + "/RankList/List/Grid").GetComponentsInChildren<KRankUnit>().Single(u => u.mLabel_Name.text == "[ffff00]tower01[-]");
            Assert.Equal("第2层", row.mLabel_Level.text);
        }

        [Fact]
        public void TowerStartsSkipsAndAutoBattlesFollowTheCostsTheVipAndTheTeams()
        {
            var c = NewChar("tower02", gold: 100, money: 100);
            string Start(int i) => Error(Post(c, NetAction.PURGATORY_SET_START_LEVEL, "{\"challenge_index\":" + i + "}"));
            Assert.Equal("无法从该层开始", Start(1));
            c.PurgatoryBest = 10;
            Assert.Equal("", Start(2));
            Assert.Equal((10, 80), (c.PurgatoryFloor, c.Gold));
            Assert.Equal("正在挑战中", Start(0));
            Assert.Equal("今日跳过次数已用完", Error(Post(c, NetAction.PURGATORY_SKIP_LEVEL)));
            c.VipLevel = 1;
            Assert.Equal("", Error(Post(c, NetAction.PURGATORY_SKIP_LEVEL)));
            Assert.Equal(11, c.PurgatoryFloor);
            // the auto battle is bought once a run; the weaker team loses and keeps the replay
            string auto = "{\"battle_type\":" + (int)BattleType.PURGATORY_BATTLE_AUTO + "}";
            var ans = Post(c, NetAction.GAME_BATTLE_START, auto);
            Assert.Equal((1, 11, 60, 1), (Json.Int(ans["p_battle_failed"]), c.PurgatoryFloor, c.Gold, Json.Int(ans["p_auto_failed_flag"])));
            Assert.Equal(0, Json.Int(Post(c, NetAction.GAME_BATTLE_START, "{\"battle_type\":" + (int)BattleType.REPLAY + ",\"type\":1}")["result_data"]["is_win"]));
            game.Server.Actions.Worn(c, 0, GameActions.PART_HERO).Level = 60;
            ans = Post(c, NetAction.GAME_BATTLE_START, auto);
            Assert.Equal((0, 12, 60, 1), (Json.Int(ans["p_battle_failed"]), c.PurgatoryFloor, c.Gold, Json.Int(ans["p_auto_failed_flag"])));
            Assert.Equal("当前层无法挑战", Error(Post(c, NetAction.GAME_BATTLE_START, auto)));
            Post(c, NetAction.PURGATORY_TAKE_EXP_AWARD);
            Assert.Equal((0, 1), (c.PurgatoryFloor, c.PurgatoryRuns));
            c.VipLevel = 0;
            Assert.Equal("今日挑战次数已用完", Start(0));
        }

        [Fact]
        public void J54_TrainingWindowTrainsAloneAndTakesTheExpOfTheTimeTrained()
        {
            var c = Enter("train01");
            var am = KCoreManager.GetInst().mMainSceneManager.mAttributeManager;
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
            Assert.Equal("本次修炼获得" + 60 * 31 * 10 / 5 + "点" + KGameDefine.COLOR_SET_HINT_NAME + "经验[-]", Text(DIALOG + "/TextAreaLabel"));
            Assert.Equal(GameActions.TRAINING_NONE, c.TrainingType);
        }

        [Fact]
        public void TrainingSpotsAreHeldOnceAndRobbedForATenthOfTheExp()
        {
            var a = NewChar("train02");
            var b = NewChar("train03");
            string Occupy(Character c, int seat) => Error(Post(c, NetAction.GAME_TRAINING_OCCUPY, "{\"room_id\":9,\"spot_id\":" + seat + "}"));
            Assert.Equal("", Occupy(a, 0));
            Assert.Equal(GameActions.TRAINING_SPECIAL_ROOM, a.TrainingType);
            Assert.Equal("该位置已有人闭关", Occupy(b, 0));
            Assert.Equal("", Occupy(b, 3));
            Assert.Equal(GameActions.TRAINING_ROOM, b.TrainingType);
            var room = Post(b, NetAction.GAME_TRAINING_GET_ROOM, "{\"room_id\":9}")["room_info"].AsArray();
            Assert.Equal(new[] { "train02", null, null, "train03" }, room.Select(s => Json.Str(s["player_name"])).ToArray());
            a.TrainingStart -= 600;
            b.TrainingRobs = 0;
            string rob = "{\"battle_type\":" + (int)BattleType.TRAINING + ",\"spot_id\":36}";
            Assert.Equal("今日掠夺次数已用完。", Error(Post(b, NetAction.GAME_BATTLE_START, rob)));
            b.TrainingRobs = 1;
            Post(b, NetAction.GAME_BATTLE_START, rob);
            var result = Post(b, NetAction.GAME_BATTLE_RESULT, "{\"battle_type\":" + (int)BattleType.TRAINING + ",\"seed\":" + b.CurBattle.Seed + ",\"is_win\":1}");
            Assert.Equal(10 * 31 * 10 / 5 / 10, Json.Int(result["result_data"]["add_exp"]));
            Assert.Equal(0, b.TrainingRobs);
        }
    }
}
