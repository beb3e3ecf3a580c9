using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;

namespace Tests
{
    /// Area 08: skills (J33), the pet house (J34) and the level-up popup (J35).
    public class SkillTests : IClassFixture<GameFixture>
    {
        const string SKILL = "UI Root/MainScene/Modules/SkillWindow(Clone)/Window/";
        readonly GameFixture game;
        public SkillTests(GameFixture game) { this.game = game; }

        static string Screen() => P.Screen();
        static string Text(string path) => P.Find(path).GetComponent<UILabel>().text;

        Character EnterMainScene(string acc, int level = 10, int gold = 50)
        {
            game.StartAtSplash();
            KLoginManager.sInitPanel = KLoginManager.InitPanel.CHECK_RES;
            KDebug.USE_ZIP_COMPRESS = false;
            Assert.True(Player.Game.RunUntil(() => P.Find("Button_Login") != null, 40f), Screen());
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold);
            ValvaVio_Caches.sLoginCharInfo = KLoginCharInfo.DecodeInfo(c.CharUid);
            KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN, null, new KNetLoader_ToMainScene());
            Assert.True(Player.Game.RunUntil(() => Application.loadedLevelName == "GameMainScene" && P.Find("Button_ToBattle") != null, 40f), Screen());
            Player.Game.Run(0.5f);
            return c;
        }

        /// Posts one action as the client does and gives the answer.
        System.Text.Json.Nodes.JsonObject Act(Character c, NetAction a, string data = "{}")
        {
            var d = "{\"_nid\":" + (int)a + ",\"_char_uid\":" + c.CharUid + ",\"data\":" + data + "}";
            return (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(game.Server.Actions.Handle(d));
        }

        static int Points(int[] table) => table.Where(lv => lv >= 0).Sum(lv => lv + 1);

        [Fact]
        public void J33_SkillDraggedIntoASlotIsWhatTheBattleReads()
        {
            var c = EnterMainScene("skl01");
            P.Click("Button_Skill");
            Assert.True(Player.Game.RunUntil(() => P.Find(SKILL + "BG/CloseButton") != null, 10f), Screen());
            Assert.Equal("LV" + (c.SkillTable[0] + 1), Text(SKILL + "SkillLayout/SkillGrid/SkillBox1/LevelLabel"));
            // SkillBox1 (skill 0) onto Slot1, SkillBox2 (skill 1) onto Slot2: screen points of the window's layout
            P.Drag(new[] { "120", "520", "240", "120" });
            P.Drag(new[] { "200", "520", "320", "120" });
            Assert.Equal("LV" + (c.SkillTable[1] + 1), Text(SKILL + "SkillLayout/SkillSlotBar/SlotsData/SkillBox2/LevelLabel"));
            P.Click(SKILL + "BG/CloseButton");
            Assert.True(Player.Game.RunUntil(() => P.Find(SKILL + "BG/CloseButton") == null, 10f), Screen());
            string skills = "0," + c.SkillTable[0] + ";1," + c.SkillTable[1];
            Assert.Equal(skills, c.HeroSkill[0]);
            lock (game.Server.State.Lock) Assert.Equal(skills, (string)game.Server.Actions.CharTeam(c)["hero_list"][0]["skill"]);
        }

        [Fact]
        public void J33_SlotsTakeOnlyLearnedSkillsOnceInOpenSlots()
        {
            var c = game.NewAccountWithChar("skl02", "skl02", level: 3);
            Assert.Equal(0, Act(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"0;1\"}]}")["err_code"].GetValue<int>());
            int unlearned = System.Array.IndexOf(c.SkillTable, -1);
            Assert.Contains("未领悟", Act(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"" + unlearned + "\"}]}")["err_message"].ToString());
            Assert.Contains("相同", Act(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"0;0\"}]}")["err_message"].ToString());
            Assert.Contains("未开启", Act(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"-1;-1;0\"}]}")["err_message"].ToString());
            Assert.Equal("0," + c.SkillTable[0] + ";1," + c.SkillTable[1], c.HeroSkill[0]);
            // a third slot for gold, up to the VIP level's skill_slot
            Assert.Equal(3, Act(c, NetAction.GAME_SKILL_EXPAND)["slot_num"].GetValue<int>());
            Assert.Equal(30, c.Gold);
            Assert.Contains("VIP", Act(c, NetAction.GAME_SKILL_EXPAND)["err_message"].ToString());
        }

        [Fact]
        public void J33_ReRollKeepsTheLevelsFreeThenForGoldAndEmptiesTheSlots()
        {
            var c = game.NewAccountWithChar("skl03", "skl03", level: 7, gold: 25);
            Assert.Contains("等级不足", Act(c, NetAction.GAME_SKILL_REFRESH)["err_message"].ToString());
            c.Level = 12;
            c.SkillTable = null;
            Act(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"0\"}]}");
            var levels = c.SkillTable.Where(lv => lv >= 0).OrderBy(lv => lv).ToList();
            var free = Act(c, NetAction.GAME_SKILL_REFRESH);
            Assert.Equal(1, free["free_num"].GetValue<int>());
            Assert.Equal(25, c.Gold);
            Assert.Equal(levels, c.SkillTempTable.Where(lv => lv >= 0).OrderBy(lv => lv).ToList());
            Act(c, NetAction.GAME_SKILL_REFRESH);
            Assert.Equal(5, c.Gold);
            Assert.Contains("元宝不足", Act(c, NetAction.GAME_SKILL_REFRESH)["err_message"].ToString());
            var set = Act(c, NetAction.GAME_REFRESH_SKILL_SET);
            Assert.Equal(levels, c.SkillTable.Where(lv => lv >= 0).OrderBy(lv => lv).ToList());
            Assert.Equal("-1,-1;-1,-1", c.HeroSkill[0]);
            Assert.Equal(set["skill_table"].ToString().Split(';').Length, levels.Count);
            Assert.Contains("没有", Act(c, NetAction.GAME_REFRESH_SKILL_SET)["err_message"].ToString());
        }

        [Fact]
        public void J35_EachLevelGainedTeachesOneSkillPointAndEarlyLevelsEquipIt()
        {
            var c = game.NewAccountWithChar("lvl01", "lvl01", level: 0);
            lock (game.Server.State.Lock)
            {
                var actions = game.Server.Actions;
                Assert.Equal(1, Points(actions.Skills(c)));
                Assert.Null(actions.GainExp(c, 1));
                var up = actions.GainExp(c, 100000);
                var ups = up["up_data"].AsArray();
                Assert.Equal(c.Level, ups.Count);
                Assert.Equal(c.Level + 1, Points(c.SkillTable));
                Assert.Equal(Enumerable.Range(1, c.Level), ups.Select(u => u["to_level"].GetValue<int>()));
                // the skills of levels 2-5 go into the lead hero's open slots
                Assert.DoesNotContain("-1", c.HeroSkill[0]);
                Assert.Equal(GameActions.TableString(c.SkillTable), up["skill_data"]["skill_table"].ToString());
            }
        }
    }
}
