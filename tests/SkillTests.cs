/*
 * UI tests for the skill window, the pet house and the level-up popup. Each test makes a fresh
 * account and compares client labels with the server Character or bag. Actions go through clicks,
 * drags at screen points and waits with Until. Bag contents are read or given under
 * game.Server.State.Lock. Level and gold are chosen per test so that the feature under test is
 * open and the costs come out to the asserted numbers.
 */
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
        /// <summary>
        /// Both prefixes end in a slash, so child paths are appended without one.
        /// </summary>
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

        [Fact]
        public void J33_SkillDraggedIntoASlotIsSavedOnClosing()
        {
            var c = EnterMainScene("skl01");
            P.Click("Button_Skill");
            Until(() => P.Find(SKILL + "BG/CloseButton") != null);
            // The label shows the stored skill value plus one; a value of 0 reads "LV1".
            Assert.Equal("LV" + (c.SkillTable[0] + 1), Text(SKILL + "SkillLayout/SkillGrid/SkillBox1/LevelLabel"));
            // SkillBox1 (skill 0) onto Slot1, SkillBox2 (skill 1) onto Slot2: screen points of the window's layout
            P.Drag(new[] { "120", "520", "240", "120" });
            P.Drag(new[] { "200", "520", "320", "120" });
            Assert.Equal("LV" + (c.SkillTable[1] + 1), Text(SKILL + "SkillLayout/SkillSlotBar/SlotsData/SkillBox2/LevelLabel"));
            P.Click(SKILL + "BG/CloseButton");
            // Waiting for the window to close ensures the slot layout has been saved before the
            // server character is read.
            Until(() => P.Find(SKILL + "BG/CloseButton") == null);
            // Entries pair an index with that skill's SkillTable value, joined by ';'; table
            // values 0 and 2 give "0,0;1,2".
            Assert.Equal("0," + c.SkillTable[0] + ";1," + c.SkillTable[1], c.HeroSkill[0]);
        }

        [Fact]
        public void J34_FeedThenLearnThenLockAPetSkill()
        {
            var c = EnterMainScene("pet01", gold: 100);
            P.Click("Button_Pet");
            Until(() => P.Find(PET + "Others/BG/CloseButton") != null);
            P.Click(PET + "Others/PetInfo/SkillButton");
            // With no pet selected, the skill button only shows a toast.
            Assert.Equal(KMulLanguage.sGetText("S_PET_NO_SELECT"), Text(TOAST));
            // the best food for gold, fed: the feed degree goes up and the bowl cools down
            P.Click(PET + "Others/RightContent/FoodGrid/Food1");
            P.Click(PET + "FoodInfo/MaxButton");
            Until(() => Text(PET + "FoodInfo/VipPlus") == "喂食经验:5");
            // Gold has already gone from 100 to 80 on the server, so the chosen food costs 20.
            Assert.Equal(80, c.Gold);
            P.Click(PET + "FoodInfo/FeedButton");
            Until(() => Text(PET + "Others/PetInfo/FoodInfo/Word") == "5");
            Assert.True(P.Find(PET + "Others/RightContent/FoodGrid/Food1/Label") != null);
            // the bag's pet chosen, it learns a skill for the feed
            P.Click(PET + "Others/PetInfo/PetGrid");
            P.Click(PET + "PetSelect/EquipContent/Grids/EquipmentGrid1/InventoryGrid1");
            P.Click(PET + "PetSelect/StretchPart/FilteredEquipment/OperateBtns/ShowBtn");
            P.Click(PET + "Others/PetInfo/SkillButton");
            Until(() => P.Find("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/Label") != null);
            InvenItem pet;
            lock (game.Server.State.Lock) pet = game.Server.Actions.Bag(c).First(i => i.Type == InvenType.PET);
            // The new skill's id is the first comma part of the second '#' field of the pet's
            // data.
            int skill = int.Parse(pet.Data.Split('#')[1].Split(',')[0]);
            Assert.Contains(KMulLanguage.sGetPetSkillName(skill), Text("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/Label"));
            // Learning uses up the whole feed, so FoodExp returns to 0.
            Assert.Equal(0, c.FoodExp);
            // locked
            P.Click("UI Root/MainScene/Modules/PetWindow(Clone)/NewSkill/CloseButton");
            P.Click(PET + "Others/SkillContent/SkillGrid/Skill1");
            // Waits until the connect dialog is gone, so the skill request has finished before the
            // lock button is pressed.
            Until(() => P.Find("UI Root/ConnectPanel/ConnectDialog") == null);
            P.Click(PET + "SkillInfo/LockButton");
            // Polls the pet's data for up to 10 seconds until the skill entry ends in ",1"; on
            // failure the message carries the data and a screen dump.
            Assert.True(Player.Game.RunUntil(() => pet.Data.EndsWith(skill + ",1"), 10f), pet.Data + Screen());
            Until(() => Text(PET + "Others/SkillContent/LockCost/LockNum") == "锁定消耗：1");
        }

        [Fact]
        public void J34_FeedFromAResolvedPetIsThePetHousesFeed()
        {
            // This character's second bag box is expected to hold a pet whose resolve gives 5
            // feed.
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
            // The 5 from the resolve shows in the pet house's feed, so both draw on one value.
            Assert.Equal("5", Text(PET + "Others/PetInfo/FoodInfo/Word"));
        }

        [Fact]
        public void J32_J34_AConvertedPetLearns()
        {
            var c = game.NewAccountWithChar("pet04", "pet04", level: 30);
            InvenItem pet;
            lock (game.Server.State.Lock) pet = game.Server.Actions.Bag(c).First(i => i.Type == InvenType.PET);
            // The pet is refreshed on the server before entering, so the client loads the
            // converted pet.
            Post(c, NetAction.GAME_HERO_REFRESH, "{\"slot_at\":" + pet.Slot + "}");
            // A feed of 5 is enough to learn, as in the feed test.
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
            // The chest is given under the server's lock before the bag is opened, so the bag
            // shows it at InventoryBox12.
            lock (game.Server.State.Lock) game.Server.Actions.GiveItem(c, InvenType.CHEST, 2, 1, 0, null, new System.Collections.Generic.List<InvenItem>());
            const string BAG = "UI Root/MainScene/Modules/AttributeWindow";
            const string FRAME = "UI Root/ConnectPanel/Evdevan_LevelUpFrame/Anchor/LevelupFrame/Frame/Window/";
            P.Click("Button_Inventory");
            Until(() => P.Find(BAG + "/Window/Inventory/Drag/InvenSlot/InventoryGrid1/InventoryBox12") != null);
            P.Click(BAG + "/Window/Inventory/Drag/InvenSlot/InventoryGrid1/InventoryBox12");
            P.Click(BAG + "/EquipInfo/NudeBody/InnerFrame/EquipButton");
            Until(() => P.Find(FRAME + "LevelWord") != null);
            // 1000 exp from level 3: two levels, the popup one level at a time
            Assert.Equal("等级 4", Text(FRAME + "LevelWord"));
            // The first queued level-up entry, which belongs to the level now shown.
            var up = KCoreManager.inst.mConnectPanel.mLevelupFrame.messageList[0];
            Assert.Contains(KMulLanguage.sGetHeroSkillName(up.skill_id), Text(FRAME + "LevelInfo"));
            Assert.Contains("技能已自动装备", Text(FRAME + "LevelInfo"));
            // level 4 opens equipment strengthening: the popup holds its confirm and offers to go there
            Assert.Equal("装备强化已开放", Text(FRAME.Replace("Window/", "GuideInfo/Info")));
            Run(1.5f);
            P.Click(FRAME + "Button");
            // The confirm is held while the guide info is shown, so the popup still reads level 4.
            Assert.Equal("等级 4", Text(FRAME + "LevelWord"));
            P.Click(FRAME.Replace("Window/", "GuideInfo/Button"));
            Until(() => P.Find(FRAME + "LevelWord") == null);
            // The client cache confirms the level after the popup closes.
            Assert.Equal(4, ValvaVio_Caches.sCharData.mLevel);
        }
    }
}
