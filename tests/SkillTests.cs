using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using P = Player.Program;
using static Tests.Ui;

namespace Tests
{
    /// Area 08: skills (J33), the pet house (J34) and the level-up popup (J35).
    public class SkillTests : IClassFixture<GameFixture>
    {
        const string SKILL = "UI Root/MainScene/Modules/SkillWindow(Clone)/Window/";
        const string PET = "UI Root/MainScene/Modules/PetWindow(Clone)/Window/";
        readonly GameFixture game;
        public SkillTests(GameFixture game) { this.game = game; }

        Character EnterMainScene(string acc, int level = 10, int gold = 50)
        {
            var c = game.NewAccountWithChar(acc, acc, level: level, gold: gold);
            game.EnterMainScene(c);
            return c;
        }

        static int Points(int[] table) => table.Where(lv => lv >= 0).Sum(lv => lv + 1);

        [Fact]
        public void J33_SkillDraggedIntoASlotIsWhatTheBattleReads()
        {
            var c = EnterMainScene("skl01");
            P.Click("Button_Skill");
            Until(() => P.Find(SKILL + "BG/CloseButton") != null);
            Assert.Equal("LV" + (c.SkillTable[0] + 1), Text(SKILL + "SkillLayout/SkillGrid/SkillBox1/LevelLabel"));
            // SkillBox1 (skill 0) onto Slot1, SkillBox2 (skill 1) onto Slot2: screen points of the window's layout
            P.Drag(new[] { "120", "520", "240", "120" });
            P.Drag(new[] { "200", "520", "320", "120" });
            Assert.Equal("LV" + (c.SkillTable[1] + 1), Text(SKILL + "SkillLayout/SkillSlotBar/SlotsData/SkillBox2/LevelLabel"));
            P.Click(SKILL + "BG/CloseButton");
            Until(() => P.Find(SKILL + "BG/CloseButton") == null);
            string skills = "0," + c.SkillTable[0] + ";1," + c.SkillTable[1];
            Assert.Equal(skills, c.HeroSkill[0]);
            lock (game.Server.State.Lock) Assert.Equal(skills, (string)game.Server.Actions.CharTeam(c)["hero_list"][0]["skill"]);
        }

        [Fact]
        public void J33_SlotsTakeOnlyLearnedSkillsOnceInOpenSlots()
        {
            var c = game.NewAccountWithChar("skl02", "skl02", level: 3);
            Assert.Equal(0, Post(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"0;1\"}]}")["err_code"].GetValue<int>());
            int unlearned = System.Array.IndexOf(c.SkillTable, -1);
            Assert.Contains("未领悟", Post(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"" + unlearned + "\"}]}")["err_message"].ToString());
            Assert.Contains("相同", Post(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"0;0\"}]}")["err_message"].ToString());
            Assert.Contains("未开启", Post(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"-1;-1;0\"}]}")["err_message"].ToString());
            Assert.Equal("0," + c.SkillTable[0] + ";1," + c.SkillTable[1], c.HeroSkill[0]);
            // a third slot for gold, up to the VIP level's skill_slot
            Assert.Equal(3, Post(c, NetAction.GAME_SKILL_EXPAND)["slot_num"].GetValue<int>());
            Assert.Equal(30, c.Gold);
            Assert.Contains("VIP", Post(c, NetAction.GAME_SKILL_EXPAND)["err_message"].ToString());
        }

        [Fact]
        public void J33_ReRollKeepsTheLevelsFreeThenForGoldAndEmptiesTheSlots()
        {
            var c = game.NewAccountWithChar("skl03", "skl03", level: 7, gold: 25);
            Assert.Contains("等级不足", Post(c, NetAction.GAME_SKILL_REFRESH)["err_message"].ToString());
            c.Level = 12;
            c.SkillTable = null;
            Post(c, NetAction.GAME_SKILL_CHANGE_SLOT, "{\"update_skill\":[{\"index\":0,\"skill\":\"0\"}]}");
            var levels = c.SkillTable.Where(lv => lv >= 0).OrderBy(lv => lv).ToList();
            var free = Post(c, NetAction.GAME_SKILL_REFRESH);
            Assert.Equal(1, free["free_num"].GetValue<int>());
            Assert.Equal(25, c.Gold);
            Assert.Equal(levels, c.SkillTempTable.Where(lv => lv >= 0).OrderBy(lv => lv).ToList());
            Post(c, NetAction.GAME_SKILL_REFRESH);
            Assert.Equal(5, c.Gold);
            Assert.Contains("元宝不足", Post(c, NetAction.GAME_SKILL_REFRESH)["err_message"].ToString());
            var set = Post(c, NetAction.GAME_REFRESH_SKILL_SET);
            Assert.Equal(levels, c.SkillTable.Where(lv => lv >= 0).OrderBy(lv => lv).ToList());
            Assert.Equal("-1,-1;-1,-1", c.HeroSkill[0]);
            Assert.Equal(set["skill_table"].ToString().Split(';').Length, levels.Count);
            Assert.Contains("没有", Post(c, NetAction.GAME_REFRESH_SKILL_SET)["err_message"].ToString());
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
                // the skill of level 2 goes into the lead hero's empty slot
                Assert.StartsWith(ups[1]["skill_id"] + ",", c.HeroSkill[0]);
                Assert.Equal(GameActions.TableString(c.SkillTable), up["skill_data"]["skill_table"].ToString());
            }
        }

        [Fact]
        public void J34_FeedThenLearnThenLockAPetSkill()
        {
            var c = EnterMainScene("pet01", gold: 100);
            P.Click("Button_Pet");
            Until(() => P.Find(PET + "Others/BG/CloseButton") != null);
            P.Click(PET + "Others/PetInfo/SkillButton");
            Assert.Equal(KMulLanguage.sGetText("S_PET_NO_SELECT"), Text(TOAST));
            // the best food for gold, fed: the feed degree goes up and the bowl cools down
            P.Click(PET + "Others/RightContent/FoodGrid/Food1");
            P.Click(PET + "FoodInfo/MaxButton");
            Until(() => Text(PET + "FoodInfo/VipPlus") == "喂食经验:5");
            Assert.Equal(80, c.Gold);
            P.Click(PET + "FoodInfo/FeedButton");
            Until(() => Text(PET + "Others/PetInfo/FoodInfo/Word") == "5");
            Assert.True(P.Find(PET + "Others/RightContent/FoodGrid/Food1/Label") != null);
            Assert.Equal(1, c.QuestCounts[11]);
            // the bag's pet chosen, it learns a skill for the feed
            P.Click(PET + "Others/PetInfo/PetGrid");
            P.Click(PET + "PetSelect/EquipContent/Grids/EquipmentGrid1/InventoryGrid1");
            P.Click(PET + "PetSelect/StretchPart/FilteredEquipment/OperateBtns/ShowBtn");
            P.Click(PET + "Others/PetInfo/SkillButton");
            Until(() => P.Find("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/Label") != null);
            InvenItem pet;
            lock (game.Server.State.Lock) pet = game.Server.Actions.Bag(c).First(i => i.Type == InvenType.PET);
            int skill = int.Parse(pet.Data.Split('#')[1].Split(',')[0]);
            Assert.Contains(KMulLanguage.sGetPetSkillName(skill), Text("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/Label"));
            Assert.Equal(0, c.FoodExp);
            // locked
            P.Click("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/CloseButton");
            P.Click(PET + "Others/SkillContent/SkillGrid/Skill1");
            Until(() => P.Find("UI Root/ConnectPanel/ConnectDialog") == null);
            P.Click(PET + "SkillInfo/LockButton");
            Assert.True(Player.Game.RunUntil(() => pet.Data.EndsWith(skill + ",1"), 10f), pet.Data + Screen());
            Until(() => Text(PET + "Others/SkillContent/LockCost/LockNum") == "锁定消耗：1");
        }

        [Fact]
        public void J34_BowlsFeedOnceACooldownAndLearningKeepsLockedSkillsForLockItems()
        {
            var c = game.NewAccountWithChar("pet02", "pet02", level: 10, gold: 45);
            var get = Post(c, NetAction.GAME_PET, "{\"inven\":1,\"pet\":1}");
            Assert.Equal(GameActions.PET_BOWL_INIT, get["foodArray"].AsArray().Count);
            InvenItem pet;
            lock (game.Server.State.Lock) pet = game.Server.Actions.Bag(c).First(i => i.Type == InvenType.PET);
            Assert.Equal("#-1", pet.Data);
            string learn = "{\"pet_at\":" + pet.Slot + "}";
            Assert.Contains("饱食度不足", Post(c, NetAction.GAME_PET_SKILL_REFRESH, learn)["err_message"].ToString());
            // PET_FOOD_LV1 times the VIP level's pet_feed, then the bowl waits
            Assert.Equal(1, Post(c, NetAction.GAME_PET_FEED, "{\"food_at\":0}")["foodExp"].GetValue<int>());
            Assert.Contains("冷却", Post(c, NetAction.GAME_PET_FEED, "{\"food_at\":0}")["err_message"].ToString());
            Post(c, NetAction.GAME_PET_RESET_CD, "{\"food_at\":0}");
            Assert.Equal(25, c.Gold);
            c.FoodExp = 10;
            Assert.Equal(5, Post(c, NetAction.GAME_PET_SKILL_REFRESH, learn)["foodExp"].GetValue<int>());
            int skill = int.Parse(pet.Data.Split('#')[1].Split(',')[0]);
            Post(c, NetAction.GAME_PET_SKILL_LOCK, "{\"pet_at\":" + pet.Slot + ",\"skill_at\":0}");
            Assert.Contains("锁定道具不足", Post(c, NetAction.GAME_PET_SKILL_REFRESH, learn)["err_message"].ToString());
            lock (game.Server.State.Lock) game.Server.Actions.GiveItem(c, InvenType.ITEM, GameActions.PET_LOCK_ITEM, 2, 0, null, new System.Collections.Generic.List<InvenItem>());
            var learnt = Post(c, NetAction.GAME_PET_SKILL_REFRESH, learn);
            Assert.Equal(1, learnt["reduce_num"].GetValue<int>());
            Assert.Equal("#" + skill + ",1", pet.Data);
            Assert.Equal(0, c.FoodExp);
            // a third bowl is free, the fourth needs VIP1; feeding all needs VIP1 too
            Assert.Equal(3, Post(c, NetAction.GAME_PET_FOOD_ADD)["foodArray"].AsArray().Count);
            Assert.Contains("VIP", Post(c, NetAction.GAME_PET_FOOD_ADD)["err_message"].ToString());
            Assert.Contains("VIP", Post(c, NetAction.GAME_PET_FEED_ALL, "{\"inven\":0}")["err_message"].ToString());
        }

        [Fact]
        public void J34_FeedFromAResolvedPetIsThePetHousesFeed()
        {
            EnterMainScene("pet03");
            const string BAG = "UI Root/MainScene/Modules/AttributeWindow";
            P.Click("Button_Inventory");
            Until(() => P.Find(BAG + "/Window/Inventory/Drag/InvenSlot/InventoryGrid1/InventoryBox2") != null);
            P.Click(BAG + "/Window/Inventory/Drag/InvenSlot/InventoryGrid1/InventoryBox2");
            P.Click(BAG + "/EquipInfo/NudeBody/InnerFrame/SellButton");
            Until(() => P.Find(TOAST) != null && Text(TOAST) == "获得饱食度:5");
            P.Click(BAG + "/Window/BGPanel/CloseButton");
            P.Click("Button_Pet");
            Until(() => P.Find(PET + "Others/RightContent/FoodGrid/Food1") != null);
            Assert.Equal("5", Text(PET + "Others/PetInfo/FoodInfo/Word"));
        }

        [Fact]
        public void J32_J34_AConvertedPetLearns()
        {
            var c = game.NewAccountWithChar("pet04", "pet04", level: 30);
            InvenItem pet;
            lock (game.Server.State.Lock) pet = game.Server.Actions.Bag(c).First(i => i.Type == InvenType.PET);
            Post(c, NetAction.GAME_HERO_REFRESH, "{\"slot_at\":" + pet.Slot + "}");
            c.FoodExp = 5;
            game.EnterMainScene(c);
            P.Click("Button_Pet");
            Until(() => P.Find(PET + "Others/BG/CloseButton") != null);
            P.Click(PET + "Others/PetInfo/PetGrid");
            P.Click(PET + "PetSelect/EquipContent/Grids/EquipmentGrid1/InventoryGrid1");
            P.Click(PET + "PetSelect/StretchPart/FilteredEquipment/OperateBtns/ShowBtn");
            P.Click(PET + "Others/PetInfo/SkillButton");
            Until(() => P.Find("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/Label") != null);
            Assert.StartsWith(KGameData.sJSData_PetData[pet.Id]["name"].toString() + "学会了", Text("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/Label"));
        }

        [Fact]
        public void J35_AChestsExpRaisesTheLevelAndThePopupShowsEachLevelsSkill()
        {
            var c = EnterMainScene("lvl02", level: 2);
            lock (game.Server.State.Lock) game.Server.Actions.GiveItem(c, InvenType.CHEST, 2, 1, 0, null, new System.Collections.Generic.List<InvenItem>());
            const string BAG = "UI Root/MainScene/Modules/AttributeWindow";
            const string FRAME = "UI Root/ConnectPanel/Evdevan_LevelUpFrame/Anchor/LevelupFrame/Frame/Window/";
            P.Click("Button_Inventory");
            Until(() => P.Find(BAG + "/Window/Inventory/Drag/InvenSlot/InventoryGrid1/InventoryBox12") != null);
            P.Click(BAG + "/Window/Inventory/Drag/InvenSlot/InventoryGrid1/InventoryBox12");
            P.Click(BAG + "/EquipInfo/NudeBody/InnerFrame/EquipButton");
            Until(() => P.Find(FRAME + "LevelWord") != null);
            // 1000 exp from level 3: two levels, each with its skill point, the popup one level at a time
            Assert.Equal(4, c.Level);
            Assert.Equal(c.Level + 1, Points(c.SkillTable));
            Assert.Equal("等级 4", Text(FRAME + "LevelWord"));
            var up = KCoreManager.inst.mConnectPanel.mLevelupFrame.messageList[0];
            Assert.Contains(KMulLanguage.sGetHeroSkillName(up.skill_id), Text(FRAME + "LevelInfo"));
            Assert.Contains("技能已自动装备", Text(FRAME + "LevelInfo"));
            Assert.Contains(up.skill_id + ",", c.HeroSkill[0]);
            // level 4 opens equipment strengthening: the popup holds its confirm and offers to go there
            Assert.Equal("装备强化已开放", Text(FRAME.Replace("Window/", "GuideInfo/Info")));
            Run(1.5f);
            P.Click(FRAME + "Button");
            Assert.Equal("等级 4", Text(FRAME + "LevelWord"));
            P.Click(FRAME.Replace("Window/", "GuideInfo/Button"));
            Until(() => P.Find(FRAME + "LevelWord") == null);
            Assert.Equal(4, ValvaVio_Caches.sCharData.mLevel);
        }
    }
}
