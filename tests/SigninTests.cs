using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;

namespace Tests
{
    /// Area 20: the daily flip-card and the notice board, the ticker and the marquee, the newbie tutorial (J75-J77).
    public class SigninTests : IClassFixture<GameFixture>, System.IDisposable
    {
        const string PANEL = "UI Root/MainScene/Panels/SigninAndNotice";
        const string CARDS = PANEL + "/Signin/Cards/";
        const string CLOSE = PANEL + "/Button_NoticeClose";
        const string TITLE = PANEL + "/BG_Layer/title/Label";
        const string DIALOG = "UI Root/ConnectPanel/MessageDialog";
        const string TICKER = "UI Root/ConnectPanel/RealTimeNotice/Label_RealTimeNotice";
        const string TEACH = "UI Root/ConnectPanel/NewbieTeachBase/NewbieTeach";
        const string HIGHLIGHT = "/HighlightAnchor/HighlightPanel/Highlight/";
        readonly GameFixture game;
        public SigninTests(GameFixture game) { this.game = game; }
        public void Dispose() => ValvaVio_Caches.sKCharInfo = new KCharInfo();

        static bool Until(System.Func<bool> done, float s = 10f) => Player.Game.RunUntil(done, s);
        static string Screen() => P.Screen();
        static string Text(string path) => P.Find(path).GetComponent<UILabel>().text;

        /// Into the main scene as KLoginManager goes (fromLogin: record_login_server) or as a return from a battle goes.
        Character EnterMainScene(string acc, int level = 8, int step = 160, bool fromLogin = true, Character c = null)
        {
            game.StartAtSplash();
            KLoginManager.sInitPanel = KLoginManager.InitPanel.CHECK_RES;
            KDebug.USE_ZIP_COMPRESS = false;
            Assert.True(Until(() => P.Find("Button_Login") != null, 40f), Screen());
            c = c ?? game.NewAccountWithChar(acc, acc, level: level, step: step);
            ValvaVio_Caches.sKCharInfo = new KCharInfo();
            ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(c.CharUid);
            KCoreManager.inst.mLogin_Acc = acc;
            KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene { mRecordLoginServer = fromLogin });
            Assert.True(Until(() => Application.loadedLevelName == "GameMainScene" && P.Find("Button_ToBattle") != null, 40f), Screen());
            Player.Game.Run(0.5f);
            return c;
        }

        /// The notice board's titles, top down.
        static string[] NoticeTitles() => KCoreManager.inst.mMainSceneManager.mSigninAndNoticeCtrlPanel.mNoticePanel.mTableObj
            .GetComponentsInChildren<KNoticeVisibleItem>().Select(i => i.mLabel_Title.text).ToArray();

        int Held(Character c, SigninCard card) => game.Server.Actions.Bag(c).Where(i => i.Type == card.Type && i.Id == card.Id).Sum(i => i.Num);

        static void Flip(Character c, int idx)
        {
            P.Click(CARDS + idx);
            Assert.True(Until(() => c.SigninCards[idx].Taken && P.Find(CARDS + idx + "/Front/Taked") != null), Screen());
        }

        [Fact]
        public void J75_FlippedCardsGiveTheirAwardsThenTheNoticeBoardShowsTheLiveNotices()
        {
            var c = EnterMainScene("sign01");
            Assert.Equal("每日翻牌", Text(TITLE));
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
            Assert.True(Until(() => P.Find(CLOSE) != null), Screen());
            Assert.NotNull(P.Find(CARDS + "8/Front/Label_Name"));
            Assert.Null(P.Find(CARDS + "8/Front/Taked"));
            Assert.Contains(game.Server.State.Brags, b => b.Message.StartsWith("【sign01】"));
            P.Click(CARDS + "8");
            Player.Game.Run(1f);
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
            EnterMainScene("sign02", level: 0);
            Assert.Null(P.Find(PANEL));
            var c = EnterMainScene("sign03", fromLogin: false);
            Assert.Equal("公告", Text(TITLE));
            EnterMainScene("sign03", c: c);
            Assert.Equal("每日翻牌", Text(TITLE));

            // with a full bag the server refuses the card: it turns back and the cards can be tapped again
            int packageNum = c.PackageNum;
            lock (game.Server.State.Lock)
            {
                c.SigninCards[2] = new SigninCard { Type = InvenType.EQUIP, Id = 0, Num = 1 };
                c.PackageNum = game.Server.Actions.Bag(c).Count(i => i.Slot >= 0);
            }
            P.Click(CARDS + "2");
            Assert.True(Until(() => P.Find(DIALOG) != null), Screen());
            Assert.Contains("背包已满", Text(DIALOG + "/TextAreaLabel"));
            Assert.False(c.SigninCards[2].Taken);
            c.PackageNum = packageNum;
            Player.Game.Run(0.5f);
            P.Click(DIALOG + "/OkButton");
            Assert.True(Until(() => P.Find(PANEL + "/Signin/Collider") == null), Screen());
            Flip(c, 2);
            Flip(c, 4);
            Assert.True(Until(() => P.Find(CLOSE) != null), Screen());

            // with no flip left the next login shows the notice board
            EnterMainScene("sign03", c: c);
            Assert.Equal("公告", Text(TITLE));
        }

        [Fact]
        public void J76_TickerAndNewNoticesComeWithTheBackgroundUpdateAndTheMarqueeFollowsTheServer()
        {
            var state = game.Server.State;
            string temp = state.TempNotice;
            try
            {
                EnterMainScene("sign04", fromLogin: false);
                Assert.Equal(temp, Text("UI Root/ConnectPanel/TempNoticePanel/Clip/Label_TempNotice"));
                state.AddBrag("【张翼德】在每日翻牌中获得了红宝石×2");
                lock (state.Lock) state.Notices.Add(new Notice { Title = "停服补偿", Content = "补偿已发放。", DateTs = (int)ServerState.Now() });
                KCoreManager.inst.mBackgroundAutoConnectRate = 1;
                var ticker = KCoreManager.inst.mConnectPanel.mRealTimeNoticeComp;
                Assert.True(Until(() => ticker.mIsShow), Screen());
                // the open notice board pauses the ticker until it closes
                Assert.Null(P.Find(TICKER));
                P.Click(CLOSE);
                Assert.NotNull(P.Find(TICKER));
                Assert.True(Until(() => P.Find(TICKER) != null && Text(TICKER) == "【张翼德】在每日翻牌中获得了红宝石×2", 200f), Screen());

                KCoreManager.inst.mMainSceneManager.mSigninAndNoticeCtrlPanel.OpenPanel(null, false);
                Assert.Equal("停服补偿", NoticeTitles()[0]);
                lock (state.Lock) state.TempNotice = null;
                Assert.True(Until(() => P.Find("Label_TempNotice") == null), Screen());
            }
            finally
            {
                lock (state.Lock) { state.TempNotice = temp; state.Notices.RemoveAll(n => n.Title == "停服补偿"); }
                KCoreManager.inst.mBackgroundAutoConnectRate = 15;
            }
        }

        [Fact]
        public void J77_FirstGiftStepGoesOnToTheLotteryAndTheServerKeepsTheStep()
        {
            var c = EnterMainScene("teach01", level: 0, step: GameActions.STEP_TAKE_FIRST_GIFT);
            Assert.NotNull(P.Find(TEACH + HIGHLIGHT + "FirstGift"));
            P.Click("FirstGift");
            string lottery = "UI Root/MainScene/BG_UIRoot/NewbieTeach" + HIGHLIGHT + "Building_Lottery";
            Assert.True(Until(() => P.Find(lottery) != null), Screen());
            Assert.Equal(GameActions.STEP_LOTTERY_KISS_INIT, ValvaVio_Caches.sKCharInfo.mStep);
            Assert.Equal(GameActions.STEP_LOTTERY_KISS_INIT, c.Step);
            Assert.Equal("RightTop", KCoreManager.inst.mMainSceneManager.mFirstGiftObj.transform.parent.name);

            EnterMainScene("teach01", c: c);
            Assert.NotNull(P.Find(lottery));
            Assert.Null(P.Find("FirstGift"));
        }

        [Fact]
        public void J77_AHintWaitsForATapBeforeTheButtonIsLifted()
        {
            EnterMainScene("teach02", level: 0, step: (int)KNewbieTeachManager.KNewbieTeach.New_ClickStageIcon);
            Assert.Equal(KMulLanguage.sGetText("S_K_MAINSCENE_NEWBIE_TEACH_HINT2"), Text(TEACH + "/Guide/TextArea/Label_TeachHint"));
            Assert.Null(P.Find(TEACH + HIGHLIGHT + "Button_ToBattle"));
            Input.HostMouseButton(0, true);
            Player.Game.Run(0.1f);
            Input.HostMouseButton(0, false);
            Player.Game.Run(0.1f);
            Assert.NotNull(P.Find(TEACH + HIGHLIGHT + "Button_ToBattle"));
            Assert.Null(P.Find(TEACH + "/Guide"));
        }
    }
}
