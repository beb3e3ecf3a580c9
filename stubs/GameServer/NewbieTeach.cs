// Area 20 of the game's server stand-in: the newbie tutorial's step (J77). The client moves KCharInfo.mStep on by
// itself and sends no step; the server keeps the step that the client goes on to with each action it sees, so that
// the next entry (the answers' "step") resumes there. The steps run in chains, each of a module: the first gift
// leads into the first one; once a chain is done, the server moves the step to the next chain's first step when the
// character's level opens its module (KCharInfo takes only those steps from an answer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Character
    {
        /// The tutorial's chains that ran (their first steps).
        public HashSet<int> TeachChainsRun = new HashSet<int>();
    }

    public sealed partial class GameActions
    {
        /// KNewbieTeachManager.KNewbieTeach.New_LotteryKiss_Init (= New_ClickLotteryPanel).
        public const int STEP_LOTTERY_KISS_INIT = 49;
        /// KNewbieTeach.New_ClickBlackMarket.
        public const int STEP_CLICK_BLACK_MARKET = 57;
        /// KNewbieTeach.New_Teach_End.
        public const int STEP_TEACH_END = 160;

        /// (action, the character's step when it comes) -> the step that the client goes on to, where a restart resumes
        /// (a step that a main-scene button shows, or the chain's last).
        static readonly Dictionary<(NetAction, int), int> sTeachSteps = new Dictionary<(NetAction, int), int>
        {
            // KMainSceneManager.NCDCallback_FirstGift
            [(NetAction.TAKE_GIFT, STEP_TAKE_FIRST_GIFT)] = STEP_LOTTERY_KISS_INIT,
            // SkillScript: a skill put into a slot (the finger's drag); then the stage map's chain, New_SkillClickStage
            [(NetAction.GAME_SKILL_CHANGE_SLOT, 31)] = 34,
            // KMissionScript: the second mission's fight (then the next fight's guides up to New_Battle_PlayQuick_DONE)
            [(NetAction.GAME_BATTLE_START, 34)] = 40,
            // SKTreasureMain: an AoYi put on; closing leads to New_Treasure_AY_Battle
            [(NetAction.GET_TREASURE_EQUIPT, 41)] = 45,
            // SKHeroUI, SKBattleScreenAction: the mission's fight with the AoYi's guide started (New_Treasure_Use_Done)
            [(NetAction.GAME_BATTLE_START, 45)] = 48,
            // KLotteryPanel's free hero drawn: its OK and close lead to New_ClickLeftTopHead
            [(NetAction.LOTTERY, STEP_LOTTERY_KISS_INIT)] = 53,
            // EquipScript: the lead hero's equipment put on; closing leads to New_ClickBlackMarket
            [(NetAction.GAME_EQUIPMENT, 53)] = STEP_CLICK_BLACK_MARKET,
            // KBlackMarketPanel: the weapon bought; going to the bag is New_ClickLeftTopHead_FromBlackMarket
            [(NetAction.BLACK_MARKET_BUY, STEP_CLICK_BLACK_MARKET)] = 61,
            // EquipScript: the bought weapon put on (New_ChangeEquipDone)
            [(NetAction.GAME_EQUIPMENT, 61)] = 66,
            // KAcitvity_LevelUp_Content_Comp: the level-up gift taken; closing the activities is New2_ClickCloseActivityLevelUpDone
            [(NetAction.ACTIVITY_LEVEL_UP_TAKE, 71)] = 75,
            // ForgeScript: the lead hero's level up; closing the forge is New_HeroUpDone
            [(NetAction.GAME_HERO_UP, 76)] = 83,
            // KMissionScript: the stage map entered, where hard mode's hints show (New_HardModeDone)
            [(NetAction.GAME_MISSION, 84)] = 89,
            // SKTreasureBattle: the rob of a clip started (New_TreasureClip_Rob_Npc), which the clip window goes on from
            [(NetAction.GAME_BATTLE_START, 90)] = 94,
            // SKTreasureInfo: the worn AoYi advanced; closing it is New_AoyiClip_Done
            [(NetAction.GET_TREASURE_ADVANCE, 94)] = 102,
            // ForgeScript: the weapon strengthened; closing the forge is New_ForgeDone
            [(NetAction.GAME_MULTI_EQUIP_UP, 103)] = 107,
            // KLotteryPanel's free pet drawn: its OK and close lead to New_ClickLeftTopHead_FromLotteryFreePet
            [(NetAction.LOTTERY, 108)] = 112,
            // EquipScript: the pet put on the lead hero (New_PetTakeDone)
            [(NetAction.GAME_EQUIPMENT, 112)] = 117,
            // PetScript: the pet's skills learnt; closing their info and the pet house is New_PetDone
            [(NetAction.GAME_PET_SKILL_REFRESH, STEP_PET_MAX_REFRESH)] = 128,
            // KNewMineAreaPanel opened (its New_MineAreaShowDetail goes on only in the old mine panel, which nothing opens)
            [(NetAction.Get_NewMineAreaData, 129)] = 132,
            // SkillScript, opened from the stage map: its hints lead to New_RefreshSkillClickDone
            [(NetAction.GAME_SKILL, 133)] = 136,
            // EliteScript: the elite stage's fight started; the server ends the chain (New_EliteStageDone)
            [(NetAction.GAME_BATTLE_START, 137)] = 140,
            // ArenaScript: the fight of the tutorial's challenge started (New_ArenaDone)
            [(NetAction.GAME_BATTLE_START, 141)] = 143,
            // AttributeScript: the bag opened for the second hero; the rest of the chain (New_SecondHeroTeachDone) only shows
            [(NetAction.GAME_WHOLE_INVENTORY, 144)] = 147,
            // KMoneyTreePanel: the free shake (New2_ClickMoneyTreeDone)
            [(NetAction.MONEY_TREE_SHAKE, STEP_MONEY_TREE_SHAKE)] = 150,
            // ForgeScript: the re-rolled words kept; closing the forge is New_RefreshDone
            [(NetAction.GAME_FORGE_EQUIP_REFRESH_ADD, 151)] = 157,
            // KExpeditionPanel: its hints lead to New_Teach_End
            [(NetAction.GET_EXPEDITION_DATA, 158)] = STEP_TEACH_END,
        };

        /// The chains in the code's order: first step, the static value of the level that opens the module (none: the
        /// first level-up, whose popup holds the skill button), last step.
        static readonly (int start, string gate, int done)[] sTeachChains =
        {
            (31, "", 40), (41, "TREASURE_USE_LEVEL", 48), (STEP_LOTTERY_KISS_INIT, "REWARD_SOUL_LEVEL", 66), (71, "ACT_LEVEL_UP", 75), (76, "SYNTHESIS_LEVEL", 83),
            (84, "FB_HARD_LEVEL", 89), (90, "TREASURE_ROB_LEVEL", 102), (103, "STRENGTHEN_LEVEL", 107),
            (108, "REWARD_PET_LEVEL", 117), (118, "PET_LEVEL_LIMIT", 128), (129, "MINE_LV_LIMIT", 132),
            (133, "SKILL_REMOVE_LEVEL", 136), (137, "STAGE_ELITE_LV", 140), (141, "ARENA_LV_LIMIT", 143),
            (144, "MERCENARY_LV_LIMIT", 147), (148, "ROLL_OPEN_LEVEL", 150), (151, "FLASH_LEVEL", 157),
            (158, "TOWER_LV_LIMIT", 160),
        };

        /// The first equipment of the hero's weapon_type that the character's level wears (-1 when none).
        int TeachWeapon(Character c, int heroId) => Enumerable.Range(0, TableCount("equip_data")).Where(i =>
            Val(Row("equip_data", i), "equip_kind") == Val(Row("hero_data", heroId), "weapon_type")
            && Val(Row("equip_data", i), "level_require") <= c.Level).DefaultIfEmpty(-1).First();

        /// KNewbieTeach.New_ClickBlackMarket: the market's first goods are a weapon that the lead hero wears,
        /// which the next steps buy and put on (EquipScript looks for the hero's weapon_type).
        void TeachMarketWeapon(Character c)
        {
            if (c.Step != STEP_CLICK_BLACK_MARKET) return;
            MarketGoods(c);
            int weapon = TeachWeapon(c, c.HeroId), grid = Array.FindIndex(c.MarketEquip, id => id >= 0);
            if (weapon >= 0 && grid >= 0) c.MarketEquip[grid] = weapon;
        }

        /// After an action went through: the character's step moves on as the client's does, or on to the next chain.
        void SaveTeachStep(Request r, JsonObject ans)
        {
            var c = mState.FindChar(r.CharUid);
            if (c == null) return;
            c.Step = sTeachSteps.TryGetValue((r.Action, c.Step), out int next) ? next : NextTeachChain(c);
            if (ans.ContainsKey("step")) ans["step"] = c.Step;
        }

        /// Once a chain is done: the first step of the first chain in the code's order that has not run and whose
        /// module the character's level opens. New_Teach_End ends the tutorial.
        int NextTeachChain(Character c)
        {
            int done = Array.FindIndex(sTeachChains, t => t.done == c.Step);
            if (done < 0 || c.Step >= STEP_TEACH_END) return c.Step;
            c.TeachChainsRun.Add(sTeachChains[done].start);
            foreach (var t in sTeachChains)
                if (!c.TeachChainsRun.Contains(t.start) && c.Level >= Static(t.gate, 2) - 1) return t.start;
            return c.Step;
        }
    }
}
