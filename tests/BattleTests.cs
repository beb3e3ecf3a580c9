using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;

namespace Tests
{
    /// Areas 10-12: battle rules and objects (J47-J50), battle flow, scene, HUD and result (J40-J46), the opening (J05).
    public class BattleTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;
        public BattleTests(GameFixture game) { this.game = game; }

        static string Screen() => P.Screen();

        /// A character in the main scene, as KLoginManager enters it.
        Character EnterMainScene(string acc, int level = 5, string skill = "-1")
        {
            var c = game.NewAccountWithChar(acc, acc, level: level);
            c.Skill = skill;
            game.EnterMainScene(c, acc);
            return c;
        }

        /// The test battle against another character, played to its end; the battle as the client ran it.
        SKBattleMainEX RunTestBattle(Character op)
        {
            SKBattleDataManager.StartTest(KCoreManager.inst.mConnectPanel, op.CharUid);
            Assert.True(Player.Game.RunUntil(() => Application.loadedLevelName == "GameBattleScene", 20f), Screen());
            var battle = SKBattleDataManager.sGetInst().battleMain;
            Assert.True(Player.Game.RunUntil(() => battle.state == SKBattleMain.STATE_END, 300f), Screen());
            return battle;
        }

        /// A battle of two characters' teams with a chosen seed, begun as the client begins one from GAME_BATTLE_START's
        /// answer, played to its end; its numbers: winner, both heroes' hp, battle frames, and what was seen on the way.
        (int winner, int selfHp, int opHp, int frames, bool opParalysed, string skillWords) RunSeededBattle(Character self, Character op, long seed)
        {
            var data = new System.Text.Json.Nodes.JsonObject
            {
                ["seed"] = seed, ["self_list"] = game.Server.Actions.CharTeam(self), ["op_list"] = game.Server.Actions.CharTeam(op),
            };
            SKBattleDataManager.InitStart();
            SKBattleDataManager.battle_type = NetActionBattle.FRIEND;
            SKBattleDataManager.NetGetStartCallBack(CYRORIA.JsonMapper.ToObject("{\"battle_data\":" + data.ToJsonString() + ",\"result_data\":{\"is_win\":1}}"));
            Assert.True(Player.Game.RunUntil(() => SKBattleDataManager.sGetInst().battleMain?.battleManager != null, 20f), Screen());
            var b = SKBattleDataManager.sGetInst().battleMain;
            bool paralysed = false;
            string words = "";
            Assert.True(Player.Game.RunUntil(() =>
            {
                paralysed |= b.opHero.IsExistBuff(1);  // SKDefBuff.MA_BI
                var word = P.Find("UI Root/Battle/UIMain/HeroLeft/SkillWord/Label");
                if (word != null && !words.Contains(word.GetComponent<UILabel>().text)) words += word.GetComponent<UILabel>().text + ";";
                return b.state == SKBattleMain.STATE_END;
            }, 300f), Screen());
            var r = (b.winner, b.selfHero.hp, b.opHero.hp, b.GetFrameCount(), paralysed, words);
            // the result known at the start shows, and the next battle begins from here
            Assert.True(Player.Game.RunUntil(() => P.Find("ResultWin") != null, 10f), Screen());
            return r;
        }

        [Fact]
        public void J50_SkillsAndBuffsChangeTheNumbersAndTheSeedFixesTheOutcome()
        {
            var me = EnterMainScene("bat01");
            var op = game.NewAccountWithChar("bat01op", "bat01op", level: 5);
            var plain = RunSeededBattle(me, op, 20240601);
            Assert.Equal(plain, RunSeededBattle(me, op, 20240601));
            Assert.False(plain.opParalysed);
            Assert.Equal("", plain.skillWords);

            // the thunder palm: its hits paralyse (a buff that makes the opponent lose his turns)
            me.Skill = "1,0";
            var skilled = RunSeededBattle(me, op, 20240601);
            Assert.True(skilled.opParalysed);
            Assert.Contains("霹雳掌", skilled.skillWords);
            Assert.NotEqual((plain.selfHp, plain.opHp), (skilled.selfHp, skilled.opHp));
        }
    }
}
