using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Areas 10-12: battle rules and objects (J47-J50), battle flow, scene, HUD and result (J40-J46), the opening (J05).
    public class BattleTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;
        public BattleTests(GameFixture game) { this.game = game; }

        /// A character in the main scene, as KLoginManager enters it.
        Character EnterMainScene(string acc, int level = 5, string skill = "-1")
        {
            var c = game.NewAccountWithChar(acc, acc, level: level);
            c.Skill = skill;
            game.EnterMainScene(c);
            return c;
        }

        const string CONSOLE = "UI Root/Battle/UIMain/Console/";
        const string RESULT = "UI Root/Battle/MenuResult/Menu/";

        /// A battle as the game starts it (GAME_BATTLE_START), up to the battle scene; the battle the client runs.
        static SKBattleMainEX StartBattle(System.Action start)
        {
            // The battle already in place is kept so that the wait below ends only when a
            // different battle object replaces it. Otherwise an earlier, finished battle would
            // satisfy the wait at once.
            var before = SKBattleDataManager.sGetInst().battleMain;
            start();
            // The wait also needs battleManager to be set, so the heroes and state can be read as
            // soon as this returns.
            Until(() => SKBattleDataManager.sGetInst().battleMain is SKBattleMainEX m && m != before && m.battleManager != null, 20f);
            return SKBattleDataManager.sGetInst().battleMain;
        }

        static void RunToResult(SKBattleMainEX b)
        {
            // The simulation reaches STATE_END before the result panel exists, so a second wait
            // covers either panel. A whole battle at normal speed may take up to 300 seconds.
            Until(() => b.state == SKBattleMain.STATE_END, 300f);
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 20f);
        }

        /// A battle of two characters' teams with a chosen seed, begun as the client begins one from GAME_BATTLE_START's
        /// answer, played to its end; its numbers: winner, both heroes' hp, battle frames, and what was seen on the way.
        (int winner, int selfHp, int opHp, int frames, bool opParalysed, string skillWords) RunSeededBattle(Character self, Character op, long seed)
        {
            // The battle data as the GAME_BATTLE_START answer carries it: the seed, and both teams
            // as the server builds them now, so any change to a character shows up in the next
            // call.
            var data = new System.Text.Json.Nodes.JsonObject
            {
                ["seed"] = seed, ["self_list"] = game.Server.Actions.CharTeam(self), ["op_list"] = game.Server.Actions.CharTeam(op),
            };
            // The manager is reset, then given the battle type, then fed the answer, the same
            // steps the client takes to start a battle. With is_win already in result_data, no
            // result request decides the winner.
            SKBattleDataManager.InitStart();
            SKBattleDataManager.battle_type = NetActionBattle.FRIEND;
            SKBattleDataManager.NetGetStartCallBack(LitJson.JsonMapper.ToObject("{\"battle_data\":" + data.ToJsonString() + ",\"result_data\":{\"is_win\":1}}"));
            Until(() => SKBattleDataManager.sGetInst().battleMain?.battleManager != null, 20f);
            var b = SKBattleDataManager.sGetInst().battleMain;
            bool paralysed = false;
            string words = "";
            // Paralysis and the skill words last only a few frames. They are therefore sampled on
            // every poll until the end, not checked once afterwards.
            Until(() =>
            {
                paralysed |= b.opHero.IsExistBuff(1);  // SKDefBuff.MA_BI
                var word = P.Find("UI Root/Battle/UIMain/HeroLeft/SkillWord/Label");
                // Each distinct word is added once, with a ';' after it. Repeated casts then leave
                // the string unchanged, and two runs with the same seed give equal strings.
                if (word != null && !words.Contains(word.GetComponent<UILabel>().text)) words += word.GetComponent<UILabel>().text + ";";
                return b.state == SKBattleMain.STATE_END;
            }, 300f);
            // The numbers are taken before the result panel appears, because the next
            // RunSeededBattle replaces this battle.
            var r = (b.winner, b.selfHero.hp, b.opHero.hp, b.GetFrameCount(), paralysed, words);
            // the result known at the start shows, and the next battle begins from here
            Until(() => P.Find("ResultWin") != null);
            return r;
        }

        [Fact]
        public void J50_SkillsAndBuffsChangeTheNumbersAndTheSeedFixesTheOutcome()
        {
            var me = EnterMainScene("bat01");
            var op = game.NewAccountWithChar("bat01op", "bat01op", level: 5);
            var plain = RunSeededBattle(me, op, 20240601);
            // The same seed and the same teams must give the same tuple, whatever the frame
            // timing.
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
    

        /// <summary>
        /// A tap is a press held for 0.1 s, then a release, then 0.5 s for the scene to react
        /// before the next wait.
        /// </summary>
        static void Tap()
        {
            Input.HostMouseButton(0, true);
            Run(0.1f);
            Input.HostMouseButton(0, false);
            Run(0.5f);
        }

        [Fact]
        public void J05_TheOpeningStoryPlaysItsBattleAndEndsInTheMainScene()
        {
            game.StartAtSplash();
            KLoginManager.sInitPanel = KLoginManager.InitPanel.CHECK_RES;
            KDebug.USE_ZIP_COMPRESS = false;
            Until(() => P.Find("Button_Login") != null, 40f);
            var c = game.NewAccountWithChar("open01", "open01", level: 0, step: 18);
            // The login state is set directly, as if the account had logged in, so the opening
            // scene can be entered without pressing login.
            ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(c.CharUid);
            KCoreManager.inst.mLogin_Acc = "open01";
            KLoadManager.GoSceneWithLoading(XS_Scene.OPENNING);
            Until(() => Application.loadedLevelName == "OpenScene" && P.Find("Label_Skip") != null, 30f);
            Tap();
            Until(() => P.Find("Comic_3") != null && P.Find("Label_Skip") != null, 20f);
            Tap();
            Until(() => SKBattleDataManager.sGetInst().battleMain?.battleManager != null, 20f);
            // J43: the story's lines are spoken over the heroes; the story battle has no console and jumps its result
            var b = SKBattleDataManager.sGetInst().battleMain;
            Assert.Null(P.Find("Button_Stop"));
            string words = "";
            Until(() =>
            {
                foreach (var side in new[] { "HeroLeft", "HeroRight" })
                {
                    var word = P.Find("UI Root/Battle/UIMain/" + side + "/WinWord/Label");
                    if (word != null && !words.Contains(word.GetComponent<UILabel>().text)) words += word.GetComponent<UILabel>().text + ";";
                }
                // The loop ends only when the story scene is loaded again, so words from both
                // sides are gathered over the whole battle.
                return Application.loadedLevelName == "OpenScene";
            }, 300f);
            Assert.Contains("苍天已死", words);
            Assert.Contains("吾乃吕布", words);
            // back in the story: the credits, the last words, then the main scene
            Until(() => P.Find("Label_Skip") != null, 20f);
            Tap();
            Until(() => P.Find("Label_End") != null && P.Find("Label_Skip") != null, 20f);
            Tap();
            Until(() => Application.loadedLevelName == "GameMainScene" && P.Find("Label_NickName") != null, 40f);
            Assert.Equal(0, game.Server.State.FindAccount("open01").RecentServer);
        }
    

        [Fact]
        public void J40_J46_TheResultIsKeptOnceAndShownWithItsRewardsAndHints()
        {
            var me = EnterMainScene("bat40", level: 30);
            var weak = game.NewAccountWithChar("bat40op", "bat40op", level: 0);
            var b = StartBattle(() => SKBattleDataManager.StartTest(KCoreManager.inst.mConnectPanel, weak.CharUid));
            Assert.Equal("bat40", Text("UI Root/Battle/UIMain/HeroLeft/Label_NickName"));
            Assert.Equal("bat40op", Text("UI Root/Battle/UIMain/HeroRight/Label_NickName"));
            // quick play from FIGHT_QUICK_PLAY on, kept for the next battles
            P.Click(CONSOLE + "Button_Play");
            // Quick play sets the global Time.timeScale, so later battles and waits in this test
            // run at that speed.
            Assert.Equal(SKTimeScale.TIME_QUICK, Time.timeScale);
            Assert.Equal("movie_quick", P.Find(CONSOLE + "Button_Play/Sprite").GetComponent<UISprite>().spriteName);
            RunToResult(b);
            // the simulation's winner went to the server, which kept the exp for the hero beaten
            Assert.Equal(SKBattleMain.WINNER_SELF, b.winner);
            Assert.Equal("胜利", Text(RESULT + "ResultWin/Label"));
            // Beating the level-0 hero gives 10 exp. Levels are shown one above the stored level,
            // so 30 shows as "31" (in the same way, GetLevelForShow turns 4 into 5).
            Assert.Equal(10, me.Exp);
            Assert.Equal("31", Text(RESULT + "ExpBar/Label_Level"));
            Assert.Equal("0/" + b.opHero.hpMax, Text("UI Root/Battle/UIMain/HeroRight/HP/Label_HP"));
            // the same battle's result again (a retried request) is refused and gives nothing
            SKBattleDataManager.SendBattleResult(KCoreManager.inst.mConnectPanel, null, null);
            Until(() => P.Find("UI Root/ConnectPanel/MessageDialog") != null);
            Assert.Contains("战斗已失效", Text(DIALOG + "/TextAreaLabel"));
            Assert.Equal(10, me.Exp);
            P.Click(DIALOG + "/OkButton");

            // a loss (the next battle started from here): no exp, and the hints of how to get stronger
            var strong = game.NewAccountWithChar("bat40op2", "bat40op2", level: 40);
            // The stored level is lowered on the server so that the battle against level 40 is
            // lost. A loss adds nothing to the 10 exp.
            me.Level = 0;
            b = StartBattle(() => SKBattleDataManager.StartTest(KCoreManager.inst.mConnectPanel, strong.CharUid));
            RunToResult(b);
            Assert.Equal("失败", Text(RESULT + "ResultLose/Label"));
            Assert.Equal(10, me.Exp);
            Assert.Contains("换上强力装备", Text(RESULT + "ResultLose/Left/Label_Explain"));
            Assert.Contains("技能", Text(RESULT + "ResultLose/Right/Label_Explain"));
        }

        [Fact]
        public void J42_ABattleSkippedWithVipIsDecidedFromTheTeamsAndKeepsTheWinsRewards()
        {
            var me = game.NewAccountWithChar("bat43", "bat43", level: 30);
            // With VIP 2, Button_Stop skips at once. At level 0 without VIP (J41), the same button
            // only shows a toast.
            me.VipLevel = 2;
            game.EnterMainScene(me);
            var weak = game.NewAccountWithChar("bat43op", "bat43op", level: 0);
            var b = StartBattle(() => SKBattleDataManager.StartTest(KCoreManager.inst.mConnectPanel, weak.CharUid));
            P.Click(CONSOLE + "Button_Stop");
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null);
            Assert.Equal("胜利", Text(RESULT + "ResultWin/Label"));
            Assert.Equal("31", Text(RESULT + "ExpBar/Label_Level"));
        }

        [Fact]
        public void J41_J42_PlaybackControlsAndTheirGates()
        {
            EnterMainScene("bat42", level: 0);
            var op = game.NewAccountWithChar("bat42op", "bat42op", level: 0);
            var b = StartBattle(() => SKBattleDataManager.StartTest(KCoreManager.inst.mConnectPanel, op.CharUid));
            // The label's lines are joined with " / " so that the six stat names compare as one
            // string.
            Assert.Equal("攻击 / 速度 / 命中 / 破防 / 穿透 / 暴击", Text("UI Root/Battle/UIMain/Info/Label_Info1_0").Replace("\n", " / "));
            // below FIGHT_QUICK_PLAY no quick play, and no skip before BATTLE_SKIP_TIME
            P.Click(CONSOLE + "Button_Play");
            Assert.Contains("级开启", Text(TOAST));
            Assert.Equal(SKTimeScale.TIME_NORMAL, Time.timeScale);
            P.Click(CONSOLE + "Button_Stop");
            Assert.Contains("VIP", Text(TOAST));
            // After both refused clicks, the battle is still running.
            Assert.NotEqual(SKBattleMain.STATE_END, b.state);
            RunToResult(b);

            // a replay plays the same battle (seed and teams) to the same end; in a replay the battle may be skipped
            var first = (b.winner, b.selfHero.hp, b.opHero.hp, b.GetFrameCount());
            P.Click(RESULT + "Button_Replay");
            Assert.True(SKBattleDataManager.sIsReplay());
            Assert.Null(P.Find("ResultWin") ?? P.Find("ResultLose"));
            RunToResult(b);
            Assert.Equal(first, (b.winner, b.selfHero.hp, b.opHero.hp, b.GetFrameCount()));
            P.Click(RESULT + "Button_Replay");
            // Skipping after one second of the replay ends it with fewer frames than the full run.
            Run(1f);
            P.Click(CONSOLE + "Button_Stop");
            Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null);
            Assert.True(b.GetFrameCount() < first.Item4);
        }
    

        [Fact]
        public void J44_J45_TheAngerButtonStrikesInBattlesWithQTE()
        {
            var me = EnterMainScene("bat44", level: 5);
            var op = game.NewAccountWithChar("bat44op", "bat44op", level: 20);
            var data = new System.Text.Json.Nodes.JsonObject
            {
                ["seed"] = 44, ["self_list"] = game.Server.Actions.CharTeam(me), ["op_list"] = game.Server.Actions.CharTeam(op),
            };
            SKBattleDataManager.InitStart();
            SKBattleDataManager.battle_type = NetActionBattle.MISSION;
            var b = StartBattle(() => SKBattleDataManager.NetGetStartCallBack(LitJson.JsonMapper.ToObject("{\"battle_data\":" + data.ToJsonString() + "}")));
            // the anger bar fills with actions and hits; when full, the button waits for the player's tap
            const string HUD = "UI Root/Battle/UIMain/HeroLeft/";
            Until(() => P.Find(HUD + "Button_Anger") != null, 120f);
            Assert.Equal(SKHero.ANGER_MAX, b.selfHero.anger);
            // After three more seconds, anger is still at ANGER_MAX, so the strike waits for the
            // tap and does not fire by itself.
            Run(3f);
            Assert.Equal(SKHero.ANGER_MAX, b.selfHero.anger);
            Assert.Equal(1f, P.Find(HUD + "Anger").GetComponent<UISprite>().fillAmount);
            // The number of recorded actions before the tap. The tap must add exactly one.
            int recorded = b.actionData.data.Count;
            P.Click(HUD + "Button_Anger");
            // the close-up: the HUD hides, the strike is recorded at its frame for the result and replays
            Until(() => P.Find("UI Root/Battle/UIMain") == null, 20f);
            Assert.Equal(recorded + 1, b.actionData.data.Count);
            Assert.Equal(0, b.selfHero.anger);
            Until(() => P.Find("UI Root/Battle/UIMain") != null, 20f);
        }
    }
}
