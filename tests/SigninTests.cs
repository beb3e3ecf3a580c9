using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 20: the daily flip-card and the notice board, the ticker and the marquee, the newbie tutorial (J75-J77).
    public class SigninTests : IClassFixture<GameFixture>, System.IDisposable
    {
        const string PANEL = "UI Root/MainScene/Panels/SigninAndNotice";
        const string CARDS = PANEL + "/Signin/Cards/";
        const string CLOSE = PANEL + "/Button_NoticeClose";
        const string TITLE = PANEL + "/BG_Layer/title/Label";
        const string TICKER = "UI Root/ConnectPanel/RealTimeNotice/Label_RealTimeNotice";
        const string TEACH = "UI Root/ConnectPanel/NewbieTeachBase/NewbieTeach";
        const string HIGHLIGHT = "/HighlightAnchor/HighlightPanel/Highlight/";
        readonly GameFixture game;
        public SigninTests(GameFixture game) { this.game = game; }
        /// <summary>
        /// xUnit makes and disposes an instance per test, so this clears the client's char info
        /// after each test and no step carries into the next one.
        /// </summary>
        public void Dispose() => ValvaVio_Caches.sKCharInfo = new KCharInfo();

        /// Into the main scene as KLoginManager goes (fromLogin: record_login_server) or as a return from a battle goes.
        Character EnterMainScene(string acc, int level = 8, int step = 160, bool fromLogin = true, Character c = null)
        {
            c = c ?? game.NewAccountWithChar(acc, acc, level: level, step: step);
            // A fresh char info before entering, so the step and flags come from this entry only.
            ValvaVio_Caches.sKCharInfo = new KCharInfo();
            game.EnterMainScene(c, fromLogin);
            return c;
        }

        /// The notice board's titles, top down.
        static string[] NoticeTitles() => KCoreManager.inst.mMainSceneManager.mSigninAndNoticeCtrlPanel.mNoticePanel.mTableObj
            .GetComponentsInChildren<KNoticeVisibleItem>().Select(i => i.mLabel_Title.text).ToArray();

        int Held(Character c, SigninCard card) => Items(c, card.Id, card.Type);

        static void Flip(Character c, int idx)
        {
            P.Click(CARDS + idx);
            // Waits for both the server's Taken flag and the client's stamp.
            Until(() => c.SigninCards[idx].Taken && P.Find(CARDS + idx + "/Front/Taked") != null);
        }

        [Fact]
        public void J75_FlippedCardsGiveTheirAwardsThenTheNoticeBoardShowsTheLiveNotices()
        {
            var c = EnterMainScene("sign01");
            Assert.Equal("每日翻牌", Text(TITLE));
            // The level-8 character gets two flips. The close button appears only once both are
            // used.
            Assert.Equal("今日还可翻牌2次", Text(PANEL + "/Signin/Label_Top"));
            Assert.Null(P.Find(CLOSE));
            var card = c.SigninCards[3];
            int had = Held(c, card);
            Flip(c, 3);
            Assert.Equal("今日还可翻牌1次", Text(PANEL + "/Signin/Label_Top"));
            Assert.Equal(had + card.Num, Held(c, card));
            Assert.Equal(CharInventoryData.sGetInventoryItemName((KGameDefine.InventoryType)card.Type, card.Id), Text(CARDS + "3/Front/Label_Name"));
            Assert.Null(P.Find(CARDS + "5/Front"));
            Flip(c, 5);
            // the last flip shows every card's award, the untaken ones unstamped, and lets the panel close
            Until(() => P.Find(CLOSE) != null);
            Assert.NotNull(P.Find(CARDS + "8/Front/Label_Name"));
            Assert.Null(P.Find(CARDS + "8/Front/Taked"));
            // After the last flip an untaken card shows its award but gives nothing when tapped.
            P.Click(CARDS + "8");
            Run(1f);
            Assert.False(c.SigninCards[8].Taken);

            P.Click(CLOSE);
            Assert.Equal("公告", Text(TITLE));
            Assert.Equal(new[] { "版本更新", "新服开启" }, NoticeTitles());
            P.Click(CLOSE);
            Assert.Null(P.Find(PANEL));
        }

        [Fact]
        public void J75_SigninOpensOnLoginWhileFlipsRemainAndARefusedFlipTurnsTheCardBack()
        {
            // Level 0 is under the gate, so no panel opens.
            EnterMainScene("sign02", level: 0);
            Assert.Null(P.Find(PANEL));
            // Not from login, so the board opens on the notices rather than the flip-card.
            var c = EnterMainScene("sign03", fromLogin: false);
            Assert.Equal("公告", Text(TITLE));
            EnterMainScene("sign03", c: c);
            Assert.Equal("每日翻牌", Text(TITLE));

            // with a full bag the server refuses the card: it turns back and the cards can be tapped again
            int packageNum = c.PackageNum;
            lock (game.Server.State.Lock)
            {
                // An equip card needs a free bag slot. Setting PackageNum to the count already in
                // the bag leaves none.
                c.SigninCards[2] = new SigninCard { Type = InvenType.EQUIP, Id = 0, Num = 1 };
                c.PackageNum = game.Server.Actions.Bag(c).Count(i => i.Slot >= 0);
            }
            P.Click(CARDS + "2");
            Until(() => P.Find(DIALOG) != null);
            Assert.Contains("背包已满", Text(DIALOG + "/TextAreaLabel"));
            Assert.False(c.SigninCards[2].Taken);
            // Restored before the dialog's OK, so the flips below are not refused again.
            c.PackageNum = packageNum;
            Run(0.5f);
            P.Click(DIALOG + "/OkButton");
            // The collider over the cards goes once the card has turned back.
            Until(() => P.Find(PANEL + "/Signin/Collider") == null);
            Flip(c, 2);
            Flip(c, 4);
            Until(() => P.Find(CLOSE) != null);

            // with no flip left the next login shows the notice board
            EnterMainScene("sign03", c: c);
            Assert.Equal("公告", Text(TITLE));
        }

        [Fact]
        public void J76_TickerAndNewNoticesComeWithTheBackgroundUpdateAndTheMarqueeFollowsTheServer()
        {
            var state = game.Server.State;
            // The temp notice, the notices and the connect rate are shared state. The finally puts
            // them back even if a step fails.
            string temp = state.TempNotice;
            try
            {
                EnterMainScene("sign04", fromLogin: false);
                Assert.Equal(temp, Text("UI Root/ConnectPanel/TempNoticePanel/Clip/Label_TempNotice"));
                state.AddBrag("【张翼德】在每日翻牌中获得了红宝石×2");
                lock (state.Lock) state.Notices.Add(new Notice { Title = "停服补偿", Content = "补偿已发放。", DateTs = (int)ServerState.Now() });
                // 1 instead of the 15 restored below, so the background update comes sooner.
                KCoreManager.inst.mBackgroundAutoConnectRate = 1;
                var ticker = KCoreManager.inst.mConnectPanel.mRealTimeNoticeComp;
                Until(() => ticker.mIsShow);
                // the open notice board pauses the ticker until it closes
                Assert.Null(P.Find(TICKER));
                P.Click(CLOSE);
                Assert.NotNull(P.Find(TICKER));
                // Allows up to 200 seconds, since the ticker may show other messages before this
                // one.
                Until(() => P.Find(TICKER) != null && Text(TICKER) == "【张翼德】在每日翻牌中获得了红宝石×2", 200f);

                // Reopened to see the notice the update brought, at the top.
                KCoreManager.inst.mMainSceneManager.mSigninAndNoticeCtrlPanel.OpenPanel(null, false);
                Assert.Equal("停服补偿", NoticeTitles()[0]);
                lock (state.Lock) state.TempNotice = null;
                // Clearing the temp notice on the server removes its label at the next update.
                Until(() => P.Find("Label_TempNotice") == null);
            }
            finally
            {
                lock (state.Lock) { state.TempNotice = temp; state.Notices.RemoveAll(n => n.Title == "停服补偿"); }
                KCoreManager.inst.mBackgroundAutoConnectRate = 15;
            }
        }

        /// Taps the buttons that the tutorial layer holds up, one a step ("~": past a hint, "Name*": the one so named,
        /// "Name/Part": a part of it).
        static void Walk(string buttons)
        {
            foreach (string name in buttons.Split(' '))
            {
                // The step before the tap. A named tap must move it on within 3 seconds; "~" is
                // not checked.
                int step = ValvaVio_Caches.sKCharInfo.mStep;
                if (name == "~")
                {
                    Assert.True(Player.Game.RunUntil(() => P.Find("Label_TeachHint") != null, 60f), "step " + step + ": no hint");
                    // A press and release anywhere gets past the hint.
                    Input.HostMouseButton(0, true);
                    Run(0.1f);
                    Input.HostMouseButton(0, false);
                    Run(0.1f);
                    continue;
                }
                GameObject held = null;
                string[] part = name.Split('/');
                Assert.True(Player.Game.RunUntil(() => (held = Held(part[0])) != null, 3f), "step " + step + ": " + name + " is not held up\n" + Screen());
                // "Name/Part" taps the child, named by the part, of the held object.
                UICamera.Click(part.Length > 1 ? held.transform.FindChild(part[1]).gameObject : held);
                Assert.True(Player.Game.RunUntil(() => ValvaVio_Caches.sKCharInfo.mStep != step, 3f), "step " + step + ": " + name + " did not go on");
                Run(0.5f);
            }
        }

        /// <summary>
        /// A held object is a direct child of an object named "Highlight". A trailing "*" matches
        /// by prefix, the first match wins, and the result is null when nothing is held.
        /// </summary>
        static GameObject Held(string name) => Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>())
            .FirstOrDefault(t => t.parent != null && t.parent.name == "Highlight" && (t.name == name || name.EndsWith("*") && t.name.StartsWith(name.TrimEnd('*'))))?.gameObject;

        static void AtStageMap() => Until(() => Application.loadedLevelName == "StageScene" && P.Find("Stage1") != null, 40f);

        static void ToStageMap()
        {
            P.Click("Button_ToBattle");
            AtStageMap();
        }

        static void FightUntilTheResult() => Until(() => P.Find("ResultWin") != null || P.Find("ResultLose") != null, 300f);

        /// A held button that starts a fight (the step goes on after it).
        static void TapHeldToFight(string name)
        {
            Until(() => Held(name) != null);
            UICamera.Click(Held(name));
            FightUntilTheResult();
        }

        /// A new start of the game (the client's step from the server's), past the notice board.
        void Restart(Character c)
        {
            // Not from login, so only the notice board can be open, and it is closed if it is
            // there.
            EnterMainScene(c.NickName, fromLogin: false, c: c);
            if (P.Find("Button_NoticeClose") != null) P.Click("Button_NoticeClose");
        }

        [Fact]
        public void J77_TheTutorialRunsFromTheFirstGiftThroughTheChainsOfTheJoinedAreasAndRestartsResume()
        {
            var c = EnterMainScene("teach01", level: 0, step: GameActions.STEP_TAKE_FIRST_GIFT);
            Walk("FirstGift Building_Lottery Button_Hero_Free");
            Assert.Equal("RightTop", KCoreManager.inst.mMainSceneManager.mFirstGiftObj.transform.parent.name);
            // the draw kept: a restart skips the lottery's OK and close and resumes at the lead hero's change
            Restart(c);
            Walk("Button_Inventory Avator EquipBtn CloseButton Building_BlackMarket Button_Buy Button_GoInventory Weapon InventoryGrid* EquipBtn CloseButton");
            var weapon = game.Server.Actions.Worn(c, 0, GameActions.PART_WEAPON);
            Assert.Equal(KGameData.sJSData_HeroData[c.HeroId]["weapon_type"].toInt(), weapon.Kind);
            Assert.NotNull(Held("Button_ToBattle"));
            // the next chain waits for the level that opens its module
            Restart(c);
            Assert.Equal(66, c.Step);
            // the levels and the first mission that the fights leading there would bring
            lock (game.Server.State.Lock) { c.Level = 29; c.MaxMission = 1; }
            Restart(c);
            // a skill dragged into a slot as the finger shows, then the stage map's second mission, whose fight raises
            // the level: the level-up's OK leads to the next fight and its guides
            P.Click("Button_Skill");
            Walk("~");
            P.Drag(new[] { "120", "520", "240", "120" });
            Walk("CloseButton");
            ToStageMap();
            P.Click("Stage1");
            Walk("MissionSprite2");
            // One exp short of the next level, so the mission's fight raises the level.
            lock (game.Server.State.Lock) c.Exp = KGameData.sGetLevelUpExp(c.Level) - 1;
            TapHeldToFight("FightButton");
            const string LEVEL_UP_OK = "UI Root/ConnectPanel/Evdevan_LevelUpFrame/Anchor/LevelupFrame/Frame/Window/Button";
            Until(() => P.Find(LEVEL_UP_OK) != null);
            P.Click(LEVEL_UP_OK);
            Walk("Button_Next ~ Button_Property");
            FightUntilTheResult();
            Restart(c);
            // an AoYi put on, then a mission's fight with the AoYi's guide: the hero's anger full once the fight runs,
            // so that its first turn strikes, whatever the fight
            Walk("Button_Aoyi ~ InventoryGrid* Button_0 Button_Close ~ Button_ToBattle");
            AtStageMap();
            P.Click("Stage1");
            Until(() => P.Find("MissionSprite2") != null);
            P.Click("MissionSprite2");
            P.Click("FightButton");
            // battleMain may be null before the battle starts, hence the null-conditional.
            Until(() => SKBattleDataManager.sGetInst().battleMain?.state == SKBattleMain.STATE_MAIN, 20f);
            SKBattleDataManager.sGetInst().battleMain.selfHero.anger = SKHero.ANGER_MAX;
            Walk("~ Button_Anger ~ 0");
            FightUntilTheResult();
            Restart(c);
            Walk("Button_Event 10 Button_Take Button_Close");
            game.Server.Actions.GiveItem(c, InvenType.HERO, c.HeroId, 1, 0, null, new System.Collections.Generic.List<InvenItem>());
            Restart(c);
            Walk("Button_Inventory ~ InventoryBox* SellButton Avator EquipedForgeButton ~ UpButton ~ CloseButton");
            // hard mode's hints on the stage map; then a clip robbed from an NPC in a battle, combined, and the worn AoYi advanced
            Restart(c);
            ToStageMap();
            Walk("~ Stage1 ~ ~");
            Restart(c);
            game.Server.Actions.Worn(c, 0, GameActions.PART_HERO).Level = 30;
            Walk("Building_RobAoYiClip ~ InventoryGrid* Clip_4 Button_OK");
            TapHeldToFight("Button_Rob");
            P.Click("UI Root/Battle/MenuResult/Menu/Button_OK");
            Walk("Button_Combine CloseButton Button_ToAy ~ 0 Button_2 Button_1 Button_Close");
            Restart(c);
            Walk("Building_Forge ~ Weapon MultiUpButton CloseButton");
            Restart(c);
            Walk("Building_Lottery Button_Pet_Free Button_OK Button_Close Button_Inventory Pet InventoryGrid* EquipBtn CloseButton");
            Restart(c);
            int gold = c.Gold;
            Walk("Button_Pet ~ ~ Food1 ~ MaxButton FeedButton ~ PetGrid InventoryGrid* ShowBtn SkillButton CloseButton CloseButton");
            // The tutorial's feeding costs no gold.
            Assert.Equal(gold, c.Gold);
            // the mine; the skill refresh and an elite fight from the stage map, an arena fight
            Restart(c);
            Walk("Building_MineArea");
            Restart(c);
            ToStageMap();
            Walk("~ Button_Skill ~ ~");
            Restart(c);
            ToStageMap();
            Walk("~ Button_Elite ~ Stage1");
            TapHeldToFight("FightButton");
            Restart(c);
            Walk("Building_Arena ~ ~ ChallengeBtn/Challenge");
            FightUntilTheResult();
            Restart(c);
            Walk("Button_Inventory ~ ~ Hero2 ~ Avator");
            Restart(c);
            gold = c.Gold;
            Walk("Button_MoneyTree ~ Button_Shake");
            // The tutorial's shake costs no gold either, unlike the paid shakes in J63.
            Assert.Equal(gold, c.Gold);
            Restart(c);
            Walk("Building_Forge ~ EquipRefresh Weapon RefreshButton ~ AddButton CloseButton");
            Restart(c);
            Walk("Building_Purgatory ~ ~");
            // The last chain ends the tutorial.
            Assert.Equal(GameActions.STEP_TEACH_END, c.Step);
        }

        [Fact]
        public void J77_AHintWaitsForATapBeforeTheButtonIsLifted()
        {
            EnterMainScene("teach02", level: 0, step: (int)KNewbieTeachManager.KNewbieTeach.New_ClickStageIcon);
            Assert.Equal(KMulLanguage.sGetText("S_K_MAINSCENE_NEWBIE_TEACH_HINT2"), Text(TEACH + "/Guide/TextArea/Label_TeachHint"));
            // While the hint shows, Button_ToBattle is not lifted into the highlight.
            Assert.Null(P.Find(TEACH + HIGHLIGHT + "Button_ToBattle"));
            Input.HostMouseButton(0, true);
            Run(0.1f);
            Input.HostMouseButton(0, false);
            Run(0.1f);
            // The tap lifts the button, and the guide with its hint is gone.
            Assert.NotNull(P.Find(TEACH + HIGHLIGHT + "Button_ToBattle"));
            Assert.Null(P.Find(TEACH + "/Guide"));
        }
    }
}
