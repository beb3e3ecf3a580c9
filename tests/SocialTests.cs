/*
 * UI tests of the social features, in which several characters share one server. One character is
 * entered in the client and acts through clicks. Later another is entered in the same client to
 * see what arrived. Relations are set directly in the server characters' Relations dictionaries
 * under the state lock, using GameActions codes. This lets tests start from friends, pending
 * requests or black-list states without the UI. Asserts read toasts and dialogs for the client's
 * answer, and the server Character's Relations and Mails for what was stored.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 21: friends, mailbox, messages, mail to the GM, global chat (J78-J82). Two characters on one server:
    /// what one sends through its client, the other's client receives through the server.
    public class SocialTests : IClassFixture<GameFixture>
    {
        const string FRIENDS = "UI Root/MainScene/Modules/Panel_Friends(Clone)";
        const string MAILBOX = "UI Root/MainScene/Modules/Panel_MailBox(Clone)";
        const string CHAT_BAR = "UI Root/MainScene/HUD/GlobalChatBar/ChatInputBar/Label";
        const string GM_PANEL = "UI Root/MainScene/HUD/SendEmailToGM";
        /// <summary>
        /// Shared by all tests in the class, so every test uses its own character names.
        /// </summary>
        readonly GameFixture game;
        public SocialTests(GameFixture game) { this.game = game; }

        /// Level 0 keeps the sign-in panel shut; the chat needs CHAT_TALK_LEVEL.
        Character NewChar(string name, int level = 0) => game.NewAccountWithChar(name, name, level: level);

        /// <summary>
        /// Entering a second character later in a test switches the client over to it.
        /// </summary>
        void Enter(Character c) => game.EnterMainScene(c);

        void MakeFriends(Character a, Character b)
        {
            // Both sides are set so the relation is the same in each direction, under the lock the
            // server also holds.
            lock (game.Server.State.Lock) { a.Relations[b.CharUid] = GameActions.IS_FRIEND; b.Relations[a.CharUid] = GameActions.IS_FRIEND; }
        }

        /// The friend panel's tab, then the first row's option menu.
        static void OpenRow(string tab)
        {
            Click(tab);
            // Row "0" is the first entry of whatever list the tab shows.
            Click(FRIENDS + "/Anchor/Main/FriendList/Grid/0");
        }

        [Fact]
        public void J78_FriendRequestSentByOnePlayerIsAcceptedByTheOther()
        {
            var a = NewChar("soc_a0");
            var b = NewChar("soc_b0");
            Enter(a);
            Click("Button_Friends");
            Click("03_Button_Tag_Search_And_Random");
            P.TypeText("Input_Search", "soc_b0");
            Click("Button_Search");
            Assert.Equal("soc_b0", Text(FRIENDS + "/Anchor/Main/FriendList/Grid/0/Label_Name"));
            Click(FRIENDS + "/Anchor/Main/FriendList/Grid/0");
            Click("1_Button_SendFriendRequest");
            Assert.Equal("好友申请已发送。", Text(TOAST));
            OpenRow("04_Button_Tag_MyFriendRequest");
            // The cancel button in a's outgoing list shows the request is pending on a's side.
            Assert.NotNull(P.Find("0_Button_CancleFriendRequest"));

            Enter(b);
            var main = (KMainSceneManager)Object.FindObjectOfType(typeof(KMainSceneManager));
            // The main scene's friend hint counts the one incoming request.
            Assert.Equal(1, main.mKHintLabel_Friend.mNumber);
            Click("Button_Friends");
            Assert.Equal("1", Text(FRIENDS + "/Anchor/Main/TopTags/01_Button_Tag_FriendRequest/RequestHint/Label"));
            OpenRow("01_Button_Tag_FriendRequest");
            Assert.Equal("soc_a0", Text(FRIENDS + "/Anchor/Main/FriendList/Grid/0/Label_Name"));
            Click("1_Button_AcceptFriendRequest");
            Assert.Equal("已接受好友申请。", Text(TOAST));
            Assert.Null(P.Find(FRIENDS + "/Anchor/Main/TopTags/01_Button_Tag_FriendRequest/RequestHint"));
            OpenRow("00_Button_Tag_MyFriends");
            Assert.Equal("soc_a0", Text(FRIENDS + "/Anchor/Main/FriendList/Grid/0/Label_Name"));
            Assert.NotNull(P.Find("3_Button_PK"));
            // Accepting on b's client also updated a's relation on the server.
            Assert.Equal(GameActions.IS_FRIEND, a.Relations[b.CharUid]);
        }

        [Fact]
        public void J78_SearchAnswersAnUnknownNameAndRefusesYourselfAndAFriend()
        {
            var a = NewChar("soc_a2");
            var b = NewChar("soc_b2");
            MakeFriends(a, b);
            Enter(a);
            Click("Button_Friends");
            var input = P.Find("Input_Search").GetComponent<UIInput>();
            // Each case answers with a dialog; after Ok the search input goes back to its default
            // text.
            foreach (var (name, answer) in new[] { ("无此人名", "找不到该玩家。"), ("soc_a2", "不能搜索自己。"), ("" + b.CharUid, "soc_b2已是你的好友") })
            {
                P.TypeText("Input_Search", name);
                Click("Button_Search");
                Assert.Equal(answer, Text(DIALOG + "/TextAreaLabel"));
                Ok();
                Assert.Equal(input.defaultText, input.text);
            }
            P.TypeText("Input_Search", "" + a.CharUid);
            // The client's cached encoded uid is set to the plain uid, so a search by that number
            // matches the character itself.
            ValvaVio_Caches.sEncodedCharUID = "" + a.CharUid;
            Click("Button_Search");
            Assert.Equal("不能搜索自己。", Text(DIALOG + "/TextAreaLabel"));
        }

        [Fact]
        public void J78_AcceptAllAndRefuseAllTakeEveryRequest()
        {
            var b = NewChar("soc_b3");
            var askers = new[] { NewChar("soc_c3"), NewChar("soc_d3"), NewChar("soc_e3"), NewChar("soc_f3") };
            lock (game.Server.State.Lock)
                foreach (var c in askers) { c.Relations[b.CharUid] = GameActions.SELF_REQUEST; b.Relations[c.CharUid] = GameActions.OPPOSITE_REQUEST; }
            Enter(b);
            Click("Button_Friends");
            Click("01_Button_Tag_FriendRequest");
            Click("Button_AcceptAll");
            Assert.All(askers, c => Assert.Equal(GameActions.IS_FRIEND, c.Relations[b.CharUid]));
            Assert.Equal(4, b.Relations.Values.Count(s => s == GameActions.IS_FRIEND));
            // With no requests left, Accept All is disabled.
            Assert.False(P.Find("Button_AcceptAll").GetComponent<UIButton>().isEnabled);
            // delete one friend, put one into the black list, take one out again
            OpenRow("00_Button_Tag_MyFriends");
            Click("6_Button_Delete");
            Assert.Equal("已删除好友。", Text(TOAST));
            Run(2f);
            OpenRow("00_Button_Tag_MyFriends");
            Click("7_Button_SetFriendToBlackList");
            Assert.Equal("已加入黑名单。", Text(TOAST));
            OpenRow("05_Button_Tag_MyBlackList");
            Click("7_Button_SetFriendOutBlackList");
            // Four friends, less one deleted and one black-listed then taken out again, leaves 2,
            // so taking someone out of the black list drops the relation entirely.
            Assert.Equal(2, b.Relations.Count);
            lock (game.Server.State.Lock)
                foreach (var c in askers.Where(c => !b.Relations.ContainsKey(c.CharUid))) { c.Relations[b.CharUid] = GameActions.SELF_REQUEST; b.Relations[c.CharUid] = GameActions.OPPOSITE_REQUEST; }
            Click("Button_Close");
            // The panel is reopened so the list loads the new requests.
            Click("Button_Friends");
            Click("01_Button_Tag_FriendRequest");
            Click("Button_RefuseAll");
            // Refuse All removes both requests, leaving the two friends.
            Assert.Equal(2, b.Relations.Count);
            Assert.All(b.Relations.Values, s => Assert.Equal(GameActions.IS_FRIEND, s));
        }

        [Fact]
        public void J79_MailboxShowsReadsAndDeletesMailAndClearsTheBadge()
        {
            var a = NewChar("soc_a4");
            var b = NewChar("soc_b4");
            MakeFriends(a, b);
            lock (game.Server.State.Lock)
                foreach (var m in new[] { "第一封", "第二封" })
                    game.Server.Actions.AddMail(b, GameActions.MAIL_FRIEND, GameActions.KIND_NORMAL, m, a.CharUid, a.NickName, "");
            Enter(b);
            var main = (KMainSceneManager)Object.FindObjectOfType(typeof(KMainSceneManager));
            // The count of 3 is the two friend mails plus the GM greeting shown first.
            Assert.Equal(3, ValvaVio_Caches.sCounterCache.mMailBox);
            Assert.True(main.mKHintLabel_MailBox.gameObject.activeSelf);
            Click("Button_MailBox");
            Assert.Contains("[GM来信]", Text("Label_Title"));
            Assert.Equal(game.Server.Settings.GmGreeting, Text("Label_Content"));
            Click("Button_Tag_Friend");
            // The friend tab lists only the two friend mails.
            Assert.Equal(2, P.Find(MAILBOX + "/Anchor/Main/MailList/Grid").transform.childCount);
            Assert.Equal("soc_a4", Text("Label_Title"));
            Click("Button_DeleteMessage");
            Assert.Single(b.Mails, m => m.Type == GameActions.MAIL_FRIEND);
            Click("Button_DeleteAllMessage");
            Assert.DoesNotContain(b.Mails, m => m.Type == GameActions.MAIL_FRIEND);
            Assert.Null(P.Find("Button_DeleteAllMessage"));
            // With every friend mail gone, the delete-all button disappears and the content is
            // blank.
            Assert.Equal("", Text("Label_Content"));
            Click(MAILBOX + "/Anchor/Main/Button_Close");
            // Closing the mailbox resets the counter and hides the badge.
            Assert.Equal(0, ValvaVio_Caches.sCounterCache.mMailBox);
            Assert.False(main.mKHintLabel_MailBox.gameObject.activeSelf);
            // the system mail is still there on the next opening
            Click("Button_MailBox");
            Assert.Equal(game.Server.Settings.GmGreeting, Text("Label_Content"));
        }

        [Fact]
        public void J80_MessageToAFriendArrivesInTheirMailbox()
        {
            var a = NewChar("soc_a1");
            var b = NewChar("soc_b1");
            MakeFriends(a, b);
            Enter(a);
            Click("Button_Friends");
            Click(FRIENDS + "/Anchor/Main/FriendList/Grid/0");
            Click("4_Button_Send_email");
            Assert.Equal("soc_b1", Text("Label_SendWho"));
            Click(FRIENDS + "/SendFriendMessage/Anchor/Button_Send");
            // An empty message is refused with a dialog, and nothing is sent.
            Assert.Equal(KMulLanguage.sGetText("S_PLZ_INPUT_VALID_DATA"), Text(DIALOG + "/TextAreaLabel"));
            Click(DIALOG + "/CloseButton");
            P.TypeText("Input_Message", "明日共饮");
            Click(FRIENDS + "/SendFriendMessage/Anchor/Button_Send");
            Ok();
            Assert.Null(P.Find(FRIENDS + "/SendFriendMessage"));
            Assert.Contains(b.Mails, m => m.Message == "明日共饮" && m.SenderName == "soc_a1" && m.Type == GameActions.MAIL_FRIEND);
        }

        [Fact]
        public void J80_ReplyToSomeoneWhoBlackListedYouIsRefused()
        {
            var a = NewChar("soc_a5");
            var b = NewChar("soc_b5");
            lock (game.Server.State.Lock)
            {
                // Each side holds its own black-list code, so a is the one that b put on its list.
                a.Relations[b.CharUid] = GameActions.IN_OPPOSITE_BLACK_LIST;
                b.Relations[a.CharUid] = GameActions.IN_SELF_BLACK_LIST;
                game.Server.Actions.AddMail(a, GameActions.MAIL_FRIEND, GameActions.KIND_NORMAL, "旧信", b.CharUid, b.NickName, "");
            }
            Enter(a);
            Click("Button_MailBox");
            Click("Button_Tag_Friend");
            Click("Button_ReplyMessage");
            P.TypeText("Input_Message", "为何拉黑我");
            Click(MAILBOX + "/SendFriendMessage/Anchor/Button_Send");
            Assert.Equal("对方已将你加入黑名单", Text(DIALOG + "/TextAreaLabel"));
            // b may have no mail list at all, so an empty list is used in its place.
            Assert.DoesNotContain(b.Mails ?? new System.Collections.Generic.List<Mail>(), m => m.Message == "为何拉黑我");
        }

        [Fact]
        public void J81_MailToTheGmFromAGmMailAndFromAGmChatLine()
        {
            var a = NewChar("soc_a6", 30);
            Enter(a);
            Click("Button_MailBox");
            Click("Button_ReplyMessage");
            // 51 characters are refused while the short text below is sent.
            P.TypeText(GM_PANEL + "/Input_Message", new string('长', 51));
            Click(GM_PANEL + "/Button_Send");
            Assert.Equal("输入无效！", Text(DIALOG + "/TextAreaLabel"));
            Click(DIALOG + "/CloseButton");
            P.TypeText(GM_PANEL + "/Input_Message", "如何获得元宝");
            Click(GM_PANEL + "/Button_Send");
            Assert.Equal("信息已发送!", Text(TOAST));
            Assert.Null(P.Find(GM_PANEL));
            // The message is stored on the server's GM inbox with the sender's uid.
            Assert.Contains(game.Server.State.GmInbox, m => m.SendCharUid == a.CharUid && m.Message == "如何获得元宝");
            // the GM's line in the chat room opens the same panel
            Click(MAILBOX + "/Anchor/Main/Button_Close");
            Click("ChatInputBar");
            var gmLine = Object.FindObjectOfType(typeof(KChatRoomManager)) is KChatRoomManager room
                ? room.mChatContentModules.First(m => m._mChatContent.getChatType() == KGameDefine.GlobalChatType.GM_LV_1) : null;
            UICamera.Click(gmLine.label_DateAndNickName.gameObject);
            Run(0.5f);
            Assert.NotNull(P.Find(GM_PANEL + "/Button_Send"));
        }

        [Fact]
        public void J82_ChatLineReachesTheOtherPlayer()
        {
            var a = NewChar("soc_a7", 30);
            var b = NewChar("soc_b7", 30);
            const string ROOM = "UI Root/MainScene/ChatRoom";
            Enter(a);
            Click("ChatInputBar");
            Click(ROOM + "/Button_Send");
            // An empty chat line is refused with this dialog.
            Assert.Equal("内容格式不正确。", Text(DIALOG + "/TextAreaLabel"));
            Click(DIALOG + "/CloseButton");
            P.TypeText(ROOM + "/Input_Chat", "诸位幸会");
            Click(ROOM + "/Button_Send");
            // The bar shows the sender's name in color, then the message.
            Assert.Equal("[00ffff]soc_a7:[-]诸位幸会", Text(CHAT_BAR));
            Assert.Equal("", P.Find(ROOM + "/Input_Chat").GetComponent<UIInput>().text);
            P.TypeText(ROOM + "/Input_Chat", "再说一句");
            Click(ROOM + "/Button_Send");
            // A second line right after the first is refused, and the input keeps its text, so the
            // send after the wait posts it without retyping.
            Assert.Equal("发言太快了，请稍后再试。", Text(TOAST));
            Run(4f);
            Click(ROOM + "/Button_Send");
            Assert.Equal("[00ffff]soc_a7:[-]再说一句", Text(CHAT_BAR));

            Enter(b);
            // b's bar shows the latest line as soon as b enters.
            Assert.Equal("[00ffff]soc_a7:[-]再说一句", Text(CHAT_BAR));
            Click("ChatInputBar");
            // The earlier line is found in the chat room's screen dump.
            Assert.Contains("ChatLine(Clone)/Label_Message \"诸位幸会\"", Screen());
            // a line that ends in a bracket is cut before it on the bar
            P.TypeText(ROOM + "/Input_Chat", "告辞[ab]");
            Click(ROOM + "/Button_Send");
            Assert.Equal("[00ffff]soc_b7:[-]告辞", Text(CHAT_BAR));
        }

        [Fact]
        public void J83_ViewAFriendsHeroesAndEquipmentAndAskAPlayerFromTheChat()
        {
            const string VIEW = "UI Root/MainScene/HUD/EquipView/Frame";
            var a = NewChar("soc_a8", 30);
            var b = NewChar("soc_b8", 30);
            var d = NewChar("soc_d8", 30);
            MakeFriends(a, b);
            lock (game.Server.State.Lock) game.Server.State.GlobalChat.Add(new ChatMessage { CharUid = d.CharUid, NickName = d.NickName, Msg = "求组队", DateTs = (int)ServerState.Now() + 100 });
            // b's weapon worn in slot 0, compared later with the view's weapon grid.
            var weapon = game.Server.Actions.Worn(b, 0, GameActions.PART_WEAPON);
            Enter(a);
            Click("Button_Friends");
            Click(FRIENDS + "/Anchor/Main/FriendList/Grid/0");
            Click("0_Button_ViewChar");
            Assert.Equal("soc_b8", Text(VIEW + "/Info/NameValue"));
            // b is stored at level 30 and shown as 31; the same plus one turns 12 into 13 on the
            // card below.
            Assert.Equal("31", Text(VIEW + "/Info/LevelValue"));
            Assert.Equal("" + b.CharUid, Text(VIEW + "/Info/IDValue"));
            Assert.Contains(KMulLanguage.sGetHeroName(b.HeroId), Text(VIEW + "/Info/Hero"));
            Assert.Equal("切磋", Text(VIEW + "/Button/Label"));
            var grid = P.Find(VIEW + "/EquipButtons/Weapon").GetComponent<InventoryGrid>();
            Assert.Equal(weapon.Id, grid.id);
            Click(VIEW + "/Button_Close");
            Click(FRIENDS + "/Anchor/Main/Button_Close");

            // a player's line in the chat room: the view offers to ask them for friendship
            Click("ChatInputBar");
            var room = (KChatRoomManager)Object.FindObjectOfType(typeof(KChatRoomManager));
            // The last line sent by d; clicking its name opens the equipment view for d.
            UICamera.Click(room.mChatContentModules.Last(m => m._mChatContent.char_uid == d.CharUid).label_DateAndNickName.gameObject);
            Until(() => P.Find(VIEW + "/Info/NameValue") != null);
            Assert.Equal("soc_d8", Text(VIEW + "/Info/NameValue"));
            Assert.Equal("加为好友", Text(VIEW + "/Button/Label"));
            Click(VIEW + "/Button");
            Assert.Equal("好友申请已发送。", Text(TOAST));
            Assert.Null(P.Find(VIEW));
            // d's side records the incoming request from a.
            Assert.Equal(GameActions.OPPOSITE_REQUEST, d.Relations[a.CharUid]);
        }

        /// <summary>
        /// Creates a named child object under the parent and adds the component; the names are what
        /// Text later finds by path.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        /// Nothing opens the net-friend card: it is built here with the parts its code binds and opened as a button would.
        [Fact]
        public void J84_NetFriendCardShowsTheLeadHeroAndAsksForFriendship()
        {
            var a = NewChar("soc_a9");
            var b = NewChar("soc_b9", 12);
            Enter(a);
            var go = new GameObject("NetFriendCard");
            // Created inactive like a closed panel; after the friend request the card is inactive
            // again.
            go.SetActive(false);
            var card = go.AddComponent<KNetFriendCharInfoSubPanel>();
            card.mButton_Close = Child<UIButton>(go, "Button_Close");
            card.mButton_PK = Child<UIButton>(go, "Button_PK");
            Child<UILabel>(card.mButton_PK.gameObject, "Label");
            card.mLabel_R_NameData = Child<UILabel>(go, "Label_Name");
            card.mLabel_R1Data = Child<UILabel>(go, "Label_R1");
            card.mLabel_R2Data = Child<UILabel>(go, "Label_R2");
            card.mCharPos = new GameObject("CharPos");
            card.mCharPos.transform.parent = go.transform;
            card.mConnectPanel = KCoreManager.sGetConnectPanel();
            bool opened = false;
            // The callback sets the flag once the card has loaded b's data.
            card.OpenPanel(b.CharUid, () => opened = true, KNetFriendCharInfoSubPanel.ButtonType.AddFriend);
            Until(() => opened);
            string name = Text("NetFriendCard/Label_Name");
            Assert.Contains("" + b.CharUid, name);
            Assert.Contains("soc_b9", name);
            Assert.Contains("13", name);
            // The first stats label starts with the lead hero's hp in the attribute color.
            Assert.StartsWith(KGameDefine.LABEL_COLOR_ATTR_DATA + card.mSKHeroData.hp + "\n", Text("NetFriendCard/Label_R1"));
            Assert.Equal("加为好友", Text("NetFriendCard/Button_PK/Label"));
            Click("NetFriendCard/Button_PK");
            Assert.Equal(KMulLanguage.sGetText("S_K_FRIEND_PANEL_HINT_7"), Text(TOAST));
            Assert.False(go.activeSelf);
            // The request is stored as outgoing on a's side.
            Assert.Equal(GameActions.SELF_REQUEST, a.Relations[b.CharUid]);
        }

        [Fact]
        public void J78_J79_FightAFriendThenTheFriendWatchesTheReplayFromTheMailbox()
        {
            var a = NewChar("soc_a10");
            var b = NewChar("soc_b10");
            MakeFriends(a, b);
            Enter(a);
            Click("Button_Friends");
            Click(FRIENDS + "/Anchor/Main/FriendList/Grid/0");
            Click("3_Button_PK");
            // PlayBattle returns the winner, which decides the wording of b's replay mail.
            int winner = PlayBattle();
            // EndBattle of a friend fight comes back to the friend list
            Assert.NotNull(P.Find(FRIENDS + "/Anchor/Main/FriendList/Grid/0/Label_Name"));
            var mail = Assert.Single(b.Mails, m => m.Kind == GameActions.KIND_REPLAY);
            // The message is worded from b's side, so a win for a reads as a loss for b.
            Assert.Equal(winner == SKBattleMain.WINNER_SELF ? "soc_a10与你切磋，你输了。" : "soc_a10与你切磋，你赢了。", mail.Message);

            Enter(b);
            Click("Button_MailBox");
            // The replay mail is the one record whose sender label is the system name.
            var record = P.Find(MAILBOX + "/Anchor/Main/MailList/Grid").GetComponentsInChildren<KMailBoxRecordSender>().Single(m => m.mLabelName.text == KMulLanguage.sGetText("S_SYSTEM_INFO"));
            UICamera.Click(record.gameObject);
            Run(0.5f);
            Assert.Equal(mail.Message, Text("Label_Content"));
            Click("Button_PlayReplay");
            // the same fight again, and back to the mailbox
            Assert.Equal(winner, PlayBattle());
            Assert.NotNull(P.Find(MAILBOX + "/Anchor/Main/Button_ToFriendPanel"));
        }
    }
}
