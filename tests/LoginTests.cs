/*
 * Exercises login, registration, request error handling, background requests and the settings
 * panel, and checks the Screen() dump and the server's account state. A test gets in one of two
 * ways: ToLoginPanel clears the saved login and waits for the login button, while ToMainScene
 * writes the saved login to PlayerPrefs so the splash logs in by itself. xUnit builds a new class
 * instance for each test and calls Dispose after it. Dispose erases those keys and resets
 * KCharInfo, because the fixture's server and client outlive every test. Static switches such as
 * the server address, zip compression and pauseToLogin are changed inside try/finally so later
 * tests see their usual values.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Areas 02 and 03: the server pipeline and its dialogs, login, account and settings (J09-J17).
    public class LoginTests : IClassFixture<GameFixture>, System.IDisposable
    {
        /// <summary>
        /// The shared fixture; its server and its booted client are the same for every test in the
        /// run.
        /// </summary>
        readonly GameFixture game;
        public LoginTests(GameFixture game) { this.game = game; }
        /// the saved login would take the next test's start straight into the main scene, and KCharInfo takes the
        /// tutorial step only from the first character of a session (KCoreManager.ClearData keeps it)
        public void Dispose()
        {
            ForgetLogin();
            ValvaVio_Caches.sKCharInfo = new KCharInfo();
        }

        /// <summary>
        /// The client's connect panel; tests call its Connect and BackgroundConnect directly to
        /// send requests without any UI.
        /// </summary>
        static KConnectPanel Panel => KCoreManager.inst.mConnectPanel;
        /// <summary>
        /// Joins names from the root down, e.g. an object Button under Root/Panel gives
        /// "Root/Panel/Button"; used to click the pay panel's OK button by its full path.
        /// </summary>
        static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        static void ForgetLogin()
        {
            // Deletes the same four keys LoginAs writes, through the same sGetPersistDataKey
            // mapping.
            foreach (var k in new[] { Local_Persist_Key.LOGIN_ACC, Local_Persist_Key.LOGIN_PASS, Local_Persist_Key.PREV_LOGIN_SERVER_ID, Local_Persist_Key.PREV_LOGIN_CHAR_ID })
                PlayerPrefs.DeleteKey(KCoreManager.sGetPersistDataKey(k));
            // Puts back the initial panel and the zip switch that EnterMainScene and the zip test
            // change.
            KLoginManager.sInitPanel = KLoginManager.InitPanel.CHECK_RES;
            KDebug.USE_ZIP_COMPRESS = false;
        }

        void ToLoginPanel()
        {
            game.StartAtSplash();
            // Cleared after the reset but before Until runs any frames, so the splash finds no
            // saved login and stops at the login panel.
            ForgetLogin();
            Until(() => P.Find("Button_Login") != null, 40f);
        }

        /// Logs the client in as that character without a scene (what the login scene leaves behind).
        static void LoginAs(Character c, string acc)
        {
            // The char uid from EncodeCharUid(uid, 0, 0) gives server 0 and char 0, matching the
            // saved server and char ids below.
            ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(c.CharUid);
            KCoreManager.inst.mLogin_Acc = acc;
            PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_ACC), acc);
            // "pass123" is the password NewAccountWithChar gives every account.
            PlayerPrefs.SetString(KCoreManager.sGetPersistDataKey(Local_Persist_Key.LOGIN_PASS), "pass123");
            PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), 0);
            PlayerPrefs.SetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_CHAR_ID), 0);
        }

        /// Auto-login (CHECK_USER_CHAR_EXIST) from the splash straight into the main scene.
        void ToMainScene(Character c, string acc)
        {
            game.StartAtSplash();
            ForgetLogin();
            LoginAs(c, acc);
            // Waiting for the main scene manager too, not just the scene name, means the HUD is
            // ready for clicks.
            Until(() => Application.loadedLevelName == "GameMainScene" && KCoreManager.inst.mMainSceneManager != null, 40f);
            Run(0.5f);
        }

        [Fact]
        public void J13_QuickRegisterCreatesACharacterThatPlaysIntoTheMainScene()
        {
            ToLoginPanel();
            P.Click("Button_QuickRegister");
            Run(0.5f);
            // The server makes up the account name, so it is read back from the client.
            string acc = KCoreManager.inst.mLogin_Acc;
            Assert.Contains("您的账号：" + acc, Screen());
            P.Click(DIALOG + "/OkButton");
            Run(1.5f);
            Assert.DoesNotContain("MessageDialog", Screen());
            Assert.Contains("Grid/0/Label \"[0]S1\"", Screen());

            // Clicks the first entry of the server list by its object name, "0".
            P.Click("0");
            Run(0.5f);
            Assert.Contains("HeroList/Grid/2/Label \"张飞\"", Screen());
            // Picks the second hero type; the created character's hero is the first entry of
            // StartHeroes()[1].
            P.Click("1");
            Assert.Contains("Label_CharType \"力量型\"", Screen());
            P.Click("Button_RandomName");
            Assert.NotEqual("", P.Find("Input_NickName").GetComponent<UIInput>().text);
            P.TypeText("Input_NickName", "关云长");
            P.Click("Button_Create");
            Until(() => Application.loadedLevelName == "OpenScene", 20f);
            Run(0.5f);
            Assert.Contains("Label_Start \"东汉末年", Screen());
            // Single also checks that exactly one character was made on server 0.
            var made = game.Server.State.CharsOf(game.Server.State.FindAccount(acc).Uid, 0).Single();
            Assert.Equal("关云长", made.NickName);
            Assert.Equal(game.Server.Resources.StartHeroes()[1][0], made.HeroId);

            // the opening's comic pages and scripted battle are another area's: the character is played from the list
            ToLoginPanel();
            P.TypeText("Input_Acc", acc);
            // The generated password is read from the server rather than from the screen.
            P.TypeText("Input_Pass", game.Server.State.FindAccount(acc).Pass);
            P.Click("Button_Login");
            Run(0.5f);
            Assert.Contains("Grid/0/NumLabel \"1\"", Screen());
            P.Click("0");
            Run(0.5f);
            Assert.Contains("Label_CharName \"关云长\"", Screen());
            P.Click("Button_PlayGame2");
            Until(() => Application.loadedLevelName == "GameMainScene" && KCoreManager.inst.mMainSceneManager != null, 30f);
            // The saved server id is 0; the default of -1 would show nothing was saved.
            Assert.Equal(0, PlayerPrefs.GetInt(KCoreManager.sGetPersistDataKey(Local_Persist_Key.PREV_LOGIN_SERVER_ID), -1));
        }

        [Fact]
        public void J13_RegisterChecksTheFormAndRefusesATakenAccount()
        {
            ToLoginPanel();
            P.Click("Button_Register");
            P.TypeText("Input_Acc", "zhaoyun");
            P.TypeText("Input_Pass", "pass123");
            P.TypeText("Input_Confirm_Pass", "pass124");
            P.Click("Button_Register");
            Assert.Contains("两次输入的密码不一致。", Screen());
            P.Click(DIALOG + "/CloseButton");
            // The 1.2 s wait lets the closing dialog leave the screen before the form is typed
            // into again.
            Run(1.2f);
            P.TypeText("Input_Confirm_Pass", "pass123");
            P.Click("Button_Register");
            Run(0.5f);
            Assert.Contains("注册成功！", Screen());
            // The server stores the account with its password as typed.
            Assert.Equal("pass123", game.Server.State.FindAccount("zhaoyun").Pass);

            P.Click(DIALOG + "/OkButton");
            Run(1.2f);
            P.Click("Button_Back");
            P.Click("Button_Register");
            P.TypeText("Input_Acc", "zhaoyun");
            P.TypeText("Input_Pass", "other12");
            P.TypeText("Input_Confirm_Pass", "other12");
            P.Click("Button_Register");
            Run(0.5f);
            // The same name again is refused by the server, not by the form check.
            Assert.Contains("账号已存在", Screen());
        }

        [Fact]
        public void J09_ServerErrorsOpenTheMessageBoxAndASecondRequestWaits()
        {
            ToLoginPanel();
            P.Click("Button_Login");
            // An empty form is refused on the client.
            Assert.Contains("请输入账号和密码。", Screen());
            P.Click(DIALOG + "/CloseButton");
            Run(1.2f);
            Assert.Null(P.Find("MessageDialog"));

            game.NewAccountWithChar("guanyu9", "关羽");
            P.TypeText("Input_Acc", "guanyu9");
            P.TypeText("Input_Pass", "wrong12");
            // Two clicks one frame apart: the second is turned away while the first is still
            // waiting, and the first's "wrong password" answer arrives afterwards.
            UICamera.Click(P.Find("Button_Login"));
            Run(Player.Game.FRAME);
            UICamera.Click(P.Find("Button_Login"));
            Assert.Contains("操作过于频繁，请稍候。", Screen());
            Run(0.5f);
            Assert.Contains("TextAreaLabel \"密码错误\"", Screen());
            P.Click(DIALOG + "/OkButton");
            Run(1.2f);

            string address = KPlatformConfig.SERVER_ADDRESS;
            try
            {
                // Nothing answers on port 1 of loopback, so the request fails to connect; the
                // finally restores the address so later tests reach the server again.
                KPlatformConfig.SERVER_ADDRESS = "http://127.0.0.1:1/";
                P.Click("Button_Login");
                Run(0.5f);
                Assert.Contains(KGameDefine.STR_HINT_CANNOT_CONNECT_TO_HOST, Screen());
            }
            finally { KPlatformConfig.SERVER_ADDRESS = address; }
            P.Click(DIALOG + "/OkButton");
            Run(1.2f);

            // RE_LOGIN: the box's OK logs out to the login scene
            ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(ServerState.EncodeCharUid(99999, 0, 0));
            // The success callback is left empty; only the error box matters here.
            Panel.Connect(NetAction.GET_CHARS_INFO, () => "{\"server_id\":0}", d => { });
            Run(0.3f);
            Assert.Contains("登录已失效,请重新登录", Screen());
            P.Click(DIALOG + "/OkButton");
            // The box's OK goes through LoadingScene and ends at the login panel.
            Until(() => Application.loadedLevelName == "LoadingScene", 5f);
            Until(() => P.Find("Button_Login") != null, 30f);
        }

        [Fact]
        public void J09_PackedRequestsAndAnswersWhenZipCompressIsOn()
        {
            ToLoginPanel();
            // Both the request and the answer are packed; the finally turns it off because the
            // switch is static.
            KDebug.USE_ZIP_COMPRESS = true;
            try
            {
                P.Click("Button_QuickRegister");
                Run(0.5f);
                string acc = KCoreManager.inst.mLogin_Acc;
                Assert.NotNull(game.Server.State.FindAccount(acc));
                Assert.Contains("您的账号：" + acc, Screen());
            }
            finally { KDebug.USE_ZIP_COMPRESS = false; }
        }

        [Fact]
        public void J10_BackgroundRequestsShowNothingAndWaitForTheForeground()
        {
            ToLoginPanel();
            LitJson.JsonData got = null, failed = null;
            // With a null body, the callback gets the new account's data, including its name under
            // "acc".
            Panel.BackgroundConnect(NetAction.QUICK_REGISTER, null, d => got = d);
            Run(0.3f);
            Assert.NotNull(game.Server.State.FindAccount(got["acc"].toString()));
            // The failure callback receives err_message, and neither the message box nor the
            // connect dialog opens.
            Panel.BackgroundConnect(NetAction.LOGIN, () => "{\"acc\":\"nobody\",\"pass\":\"x12\"}", d => got = null, d => failed = d);
            Run(0.3f);
            Assert.Equal("账号不存在", failed["err_message"].toString());
            Assert.Null(P.Find("MessageDialog"));
            Assert.Null(P.Find("ConnectDialog"));

            // Leaves a foreground quick register open before the background one is sent.
            P.Click("Button_QuickRegister");
            int before = game.Server.State.AccountsByName.Count;
            got = null;
            Panel.BackgroundConnect(NetAction.QUICK_REGISTER, null, d => got = d);
            Run(0.3f);
            // The background callback has not run and only one account has been added, so the
            // background request waits behind the foreground one.
            Assert.Null(got);
            Assert.Equal(before + 1, game.Server.State.AccountsByName.Count);
        }

        [Fact]
        public void J11_BackKeyAsksToQuitAndALongPauseGoesBackToLogin()
        {
            ToMainScene(game.NewAccountWithChar("zhangfei", "张飞"), "zhangfei");

            // Press and release of Escape, as the host would deliver them.
            Input.HostKey(KeyCode.Escape, true);
            Input.HostKey(KeyCode.Escape, false);
            Run(0.1f);
            Assert.Contains("确定要退出游戏吗？", Screen());
            P.Click(DIALOG + "/OkButton");
            Assert.True(Engine.QuitRequested);

            // Lowered to 1 so that the 2.1 s real-time sleep, with no frames running, counts as a
            // long pause; the finally restores it.
            int toLogin = KCoreManager.inst.pauseToLogin;
            try
            {
                KCoreManager.inst.pauseToLogin = 1;
                Engine.SendToAll("OnApplicationPause", true);
                System.Threading.Thread.Sleep(2100);
                Engine.SendToAll("OnApplicationPause", false);
                Until(() => Application.loadedLevelName == "LoginScene", 20f);
            }
            finally { KCoreManager.inst.pauseToLogin = toLogin; }
        }

        [Fact]
        public void J12_MessageBoxToastAndPayConfirm()
        {
            ToLoginPanel();
            int ok = 0;
            // The OK callback counts presses, so ok reaches 1 after one click.
            Panel.messageDialog.Show("提示一", () => ok++);
            Run(0.2f);
            Assert.Contains("TextAreaLabel \"提示一\"", Screen());
            P.Click(DIALOG + "/OkButton");
            Assert.Equal(1, ok);
            Run(1.2f);
            Assert.DoesNotContain("提示一", Screen());

            Panel.mSimpleMessageDialog.SimpleShow("提示二");
            // The toast is shown after one second and gone after two.
            Run(1f);
            Assert.Contains("提示二", Screen());
            Run(1f);
            Assert.DoesNotContain("提示二", Screen());

            var key = Local_Persist_Key.MONEY_TREE_PAY_CONFIRM;
            // Clears any saved "don't ask again" choice so the panel shows this time.
            KPayConfirmPanel.sCleanAllPayconfirm();
            var pay = Panel.GetPayConfirmPanel();
            pay.OpenOnce(key, "确定花费10元宝吗?", () => { ok++; Panel.GetPayConfirmPanel().Close(); });
            Assert.Contains("Content \"确定花费10元宝吗?\"", Screen());
            // Ticking the check box before OK saves the choice for this key.
            P.Click("CheckBox");
            P.Click(PathOf(pay.okButton.gameObject));
            Assert.Equal(2, ok);
            Run(0.1f);
            Assert.DoesNotContain("确定花费", Screen());
            // With the choice saved, OpenOnce runs the callback at once without showing the panel,
            // so ok goes from 2 to 3.
            Panel.GetPayConfirmPanel().OpenOnce(key, "确定花费10元宝吗?", () => ok++);
            Assert.Equal(3, ok);
            Assert.DoesNotContain("确定花费", Screen());
        }

        [Fact]
        public void J14_TheMainSceneAsksAQuickAccountToBindAndTheNewOneLogsIn()
        {
            int hintLevel = game.Server.Settings.RandAccHintLevel;
            // Set to 0 so the main scene asks this quick account (random flag 1) to bind at once;
            // the finally restores it.
            game.Server.Settings.RandAccHintLevel = 0;
            try { ToMainScene(game.NewAccountWithChar("k99990001", "马超", 1), "k99990001"); }
            finally { game.Server.Settings.RandAccHintLevel = hintLevel; }
            Assert.NotNull(P.Find("Button_Change"));
            // "ab" is refused by the account format check.
            P.TypeText("Input_Acc", "ab");
            P.Click("Button_Change");
            Assert.Contains("账号格式不正确", Screen());
            P.Click(DIALOG + "/CloseButton");
            Run(1.2f);
            P.TypeText("Input_Acc", "machao");
            P.TypeText("Input_Pass1", "newpass1");
            P.TypeText("Input_Pass2", "newpass2");
            P.Click("Button_Change");
            Assert.Contains("两次输入的密码不一致。", Screen());
            P.Click(DIALOG + "/CloseButton");
            Run(1.2f);
            P.TypeText("Input_Pass2", "newpass1");
            P.Click("Button_Change");
            Run(0.3f);
            Assert.Contains("账号绑定成功！", Screen());
            Assert.Null(P.Find("Button_Change"));
            // Binding renames the account: the generated name is gone and the new one has random
            // flag 2.
            Assert.Null(game.Server.State.FindAccount("k99990001"));
            Assert.Equal(2, game.Server.State.FindAccount("machao").RandomAccFlag);

            P.Click("Head");
            P.Click("Button_Setting");
            P.Click("7_Button_BackToLogin");
            Until(() => P.Find("Button_Login") != null, 30f);
            // Back at login, the new password is already in the field.
            Assert.Contains("Input_Pass [input] \"newpass1\"", Screen());
            P.Click("Button_Login");
            Run(0.5f);
            Assert.Contains("Grid/0/NumLabel \"1\"", Screen());
        }

        /// The settings as the HUD opens them: the head, the char-info panel, its setting button.
        void OpenSettings(Character c, string acc)
        {
            ToMainScene(c, acc);
            P.Click("Head");
            P.Click("Button_Setting");
        }

        [Fact]
        public void J15_SettingsSwitchSoundExchangeAGiftCodeAndChangeCharacter()
        {
            var c = game.NewAccountWithChar("huangzhong", "黄忠");
            OpenSettings(c, "huangzhong");
            bool sound = KCoreManager.inst.mSoundSwitch;
            Assert.Contains("声音：" + (sound ? "ON" : "OFF"), Screen());
            P.Click("6_Button_Sound_Switch");
            // The label and AudioListener.volume flip together; the second click sets the switch
            // back as it was.
            Assert.Contains("声音：" + (sound ? "OFF" : "ON"), Screen());
            Assert.Equal(sound ? 0f : 1f, AudioListener.volume);
            P.Click("6_Button_Sound_Switch");

            P.TypeText("Input", "ABC");
            P.Click("Button_Change");
            Assert.Contains("兑换码无效。", Screen());
            P.Click(DIALOG + "/CloseButton");
            Run(1.2f);
            P.TypeText("Input", game.Server.Settings.GiftCode);
            P.Click("Button_Change");
            Run(0.3f);
            Assert.Contains("兑换成功，礼品已放入", Screen());
            // The character starts with 50 gold, so the code adds exactly GiftCodeGold.
            Assert.Equal(50 + game.Server.Settings.GiftCodeGold, c.Gold);
            Run(1f);
            P.TypeText("Input", game.Server.Settings.GiftCode);
            P.Click("Button_Change");
            Run(0.3f);
            // A used code is refused on the second try.
            Assert.Contains("该兑换码已使用", Screen());
            P.Click(DIALOG + "/OkButton");
            Run(1.2f);

            P.Click("5_Button_ChangeChar");
            Until(() => P.Find("Button_PlayGame2") != null, 30f);
            Assert.Contains("Label_CharName \"黄忠\"", Screen());
        }

        [Fact]
        public void J15_BackToLoginShowsTheLoginPanel()
        {
            var c = game.NewAccountWithChar("weiyan", "魏延");
            OpenSettings(c, "weiyan");
            Assert.Contains("7_Button_BackToLogin/Label \"返回登录\"", Screen());
            P.Click("7_Button_BackToLogin");
            Until(() => Application.loadedLevelName == "LoginScene" && P.Find("Button_Login") != null, 30f);
            // The account saved by LoginAs is filled in on the login panel.
            Assert.Contains("Input_Acc [input] \"weiyan\"", Screen());
        }

        [Fact]
        public void J16_HelpListsTheTopicsAndShowsTheOneTapped()
        {
            var c = game.NewAccountWithChar("zhaoyun2", "赵云");
            OpenSettings(c, "zhaoyun2");
            P.Click("2_Button_Help");
            Assert.Contains("Label_Text \"帮助\"", Screen());
            // The screen dump writes line breaks as " / ", so the help text is compared in that
            // form.
            Assert.Contains("Label_Content \"" + KMulLanguage.sGetHelpContent(0).Replace("\n", " / ") + "\"", Screen());
            Assert.Contains("Label \"" + KMulLanguage.sGetHelpTitle(1) + "\"", Screen());
            // The table's child at index 2 is the entry for topic 1.
            UICamera.Click(((KHelpPanel)Object.FindObjectOfType(typeof(KHelpPanel))).mTable.transform.GetChild(2).gameObject);
            Assert.Equal(KMulLanguage.sGetHelpContent(1), P.Find("Label_Content").GetComponent<UILabel>().text);
        }

        [Fact]
        public void J17_BugReportNeedsTextAndReachesTheServer()
        {
            var c = game.NewAccountWithChar("pangtong", "庞统");
            OpenSettings(c, "pangtong");
            P.Click("4_Button_BugReport");
            P.Click("Button_Send");
            Assert.Contains("请输入内容。", Screen());
            P.Click(DIALOG + "/CloseButton");
            Run(1.2f);
            P.Click("Button_Type_Bug");
            P.TypeText("Input_Content", "战斗中卡住了");
            P.Click("Button_Send");
            Run(0.3f);
            Assert.Contains("感谢您的反馈！", Screen());
            Assert.Null(P.Find("Button_Send"));
            var report = game.Server.State.Reports.Last();
            // Choosing the bug type stores the report with type 1 along with the character and the
            // text.
            Assert.Equal((c.CharUid, 1, "战斗中卡住了"), (report.CharUid, report.Type, report.Msg));
        }
    }
}
