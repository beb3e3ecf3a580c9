using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;

namespace Tests
{
    /// Area 13: arena (J51), world match and betting (J52), purgatory tower (J53), training room (J54).
    public class ArenaTests : IClassFixture<GameFixture>
    {
        const string TOAST = "UI Root/ConnectPanel/SimpleMessageDialog/Label";
        const string DIALOG = "UI Root/ConnectPanel/MessageDialog";
        const string ARENA = "UI Root/MainScene/Modules/ArenaWindow(Clone)/Window";
        const string MATCH = "UI Root/MainScene/Modules/SKWindowManager/MatchManager(Clone)";
        const string TOWER = "UI Root/MainScene/Modules/Panel_Purgatory(Clone)";
        const string TRAINING = "UI Root/MainScene/Modules/TrainingWindow(Clone)";
        readonly GameFixture game;
        public ArenaTests(GameFixture game) { this.game = game; }

        static string Screen() => P.Screen();
        static string Text(string path) => P.Find(path).GetComponent<UILabel>().text;
        static void Click(string path) { P.Click(path); Player.Game.Run(0.5f); }
        static void Until(System.Func<bool> done) => Assert.True(Player.Game.RunUntil(done, 10f), Screen());
        static void Ok() { Until(() => P.Find(DIALOG + "/OkButton") != null); Click(DIALOG + "/OkButton"); }

        Character NewChar(string acc, int level = 30, int gold = 200, int money = 1000)
        {
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold);
            c.Money = money;
            return c;
        }

        Character Enter(string acc, int level = 30, int gold = 200, int money = 1000)
        {
            game.Server.Settings.SigninFlips = 0;
            var c = NewChar(acc, level, gold, money);
            game.EnterMainScene(c);
            KPayConfirmPanel.sCleanAllPayconfirm();
            return c;
        }

        JsonObject Post(Character c, NetAction action, string data = "{}")
        {
            var head = "{\"_nid\":" + (int)action + ",\"_char_uid\":" + c.CharUid + ",\"data\":" + data + "}";
            return (JsonObject)JsonNode.Parse(game.Server.Actions.Handle(head));
        }

        static string Error(JsonObject ans) => Json.Str(ans["err_message"], "");

        /// Runs the battle that the client started to its result screen; leaves it by OK; the winner.
        static int PlayBattle()
        {
            Until(() => Application.loadedLevelName == "GameBattleScene" && SKBattleDataManager.sGetInst().battleMain != null);
            var battle = SKBattleDataManager.sGetInst().battleMain;
            Assert.True(Player.Game.RunUntil(() => battle.state == SKBattleMain.STATE_END && P.Find("Button_OK") != null, 300f), Screen());
            Player.Game.Run(1f);
            Click("Button_OK");
            Assert.True(Player.Game.RunUntil(() => Application.loadedLevelName == "GameMainScene" && P.Find("Button_ToBattle") != null, 40f), Screen());
            Player.Game.Run(1f);
            return battle.winner;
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
    }
}
