using System;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;

namespace Tests
{
    /// What the tests read on the player's screen and do there (with `using static Tests.Ui`), and the actions they
    /// post to the server as the client would.
    public static class Ui
    {
        public const string TOAST = "UI Root/ConnectPanel/SimpleMessageDialog/Label";
        public const string DIALOG = "UI Root/ConnectPanel/MessageDialog";
        public const string PAY_OK = "UI Root/ConnectPanel/PayConfirmPanel(Clone)/OkButton";

        public static void Run(float s) => Player.Game.Run(s);
        public static string Screen() => P.Screen();
        /// <summary>
        /// A missing label throws with the screen dump rather than a null reference.
        /// </summary>
        public static string Text(string path) => (P.Find(path) ?? throw new Exception(path + " not on screen:\n" + Screen())).GetComponent<UILabel>().text;
        /// A text without NGUI's colour codes.
        public static string Plain(string text) => System.Text.RegularExpressions.Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
        public static bool Enabled(string path) => P.Find(path).GetComponent<UIButton>().isEnabled;
        /// <summary>
        /// The screen dump becomes the failure message; the default wait is 10 seconds of game
        /// time.
        /// </summary>
        public static void Until(Func<bool> done, float s = 10f) => Assert.True(Player.Game.RunUntil(done, s), Screen());
        /// <summary>
        /// Half a second of play after each click lets the UI react before the next check.
        /// </summary>
        public static void Click(string path) { P.Click(path); Run(0.5f); }

        /// The message dialog's OK, once it shows (after its text, when given, is checked).
        public static void Ok(string text = null)
        {
            Until(() => P.Find(DIALOG + "/OkButton") != null);
            if (text != null) Assert.Contains(text, Text(DIALOG + "/TextAreaLabel"));
            Click(DIALOG + "/OkButton");
        }

        /// The message dialog's text once it shows; it is closed (its close button, else OK).
        public static string DialogText()
        {
            Until(() => P.Find(DIALOG) != null);
            // The dialog is let settle before its text is read.
            Run(0.5f);
            string text = Text(DIALOG + "/TextAreaLabel");
            P.Click(DIALOG + (P.Find(DIALOG + "/CloseButton") != null ? "/CloseButton" : "/OkButton"));
            // The wait for the close keeps the next dialog lookup from finding this one.
            Until(() => P.Find(DIALOG) == null);
            return text;
        }

        /// The sign-in and notice board closed, where the login day shows it.
        public static void CloseNotices()
        {
            const string NOTICES = "UI Root/MainScene/Panels/SigninAndNotice/Button_NoticeClose";
            // Without the board this does nothing.
            if (P.Find(NOTICES) != null) P.Click(NOTICES);
        }

        /// Plays the battle that the client started to its result, leaves it by OK back to the main scene; the winner.
        public static int PlayBattle()
        {
            Until(() => Application.loadedLevelName == "GameBattleScene" && SKBattleDataManager.sGetInst().battleMain != null, 20f);
            var battle = SKBattleDataManager.sGetInst().battleMain;
            // The battle's end alone is not enough; the result and its OK button must both be on
            // screen before the click.
            Until(() => battle.state == SKBattleMain.STATE_END && (P.Find("ResultWin") ?? P.Find("ResultLose")) != null && P.Find("Button_OK") != null, 300f);
            Run(1f);
            Click("Button_OK");
            Until(() => Application.loadedLevelName == "GameMainScene" && P.Find("Button_ToBattle") != null, 40f);
            Run(1f);
            // The battle object is kept from before the scene change, so its winner can still be
            // read.
            return battle.winner;
        }

        /// One action of the character as the client posts it (to set a state up): the server's answer, parsed.
        public static JsonObject Post(Character c, NetAction action, string data = "{}")
        {
            var head = "{\"_nid\":" + (int)action + ",\"_char_uid\":" + c.CharUid + ",\"data\":" + data + "}";
            // The server's state is shared, so the action is handled under the same lock the
            // server holds.
            lock (GameFixture.sServer.State.Lock) return JsonNode.Parse(GameFixture.sServer.Actions.Handle(head)).AsObject();
        }

        /// How many of an item (or of another kind) the server's bag holds.
        public static int Items(Character c, int id, int type = InvenType.ITEM)
        {
            lock (GameFixture.sServer.State.Lock) return GameFixture.sServer.Actions.Bag(c).Where(i => i.Type == type && i.Id == id).Sum(i => i.Num);
        }
    }
}
