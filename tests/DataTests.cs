/*
 * These tests check the global static-data load and the shared data helpers. ToLoginPanel starts
 * the game at the splash and waits for the login panel, by which point KLoadManager's global data
 * loader has run. Tests clear chosen static tables first, so a non-null table afterwards shows
 * that this run loaded it. Other tests feed hand-written JSON to the caches and call the text, day
 * and label utilities directly, using ValvaVio_Caches.sServerTS as the server clock.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Xunit;
using static Tests.Ui;

namespace Tests
{
    /// J03 (the global static data load) and J85 (shared data, caches, localization, utilities).
    public class DataTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;
        public DataTests(GameFixture game) { this.game = game; }

        void ToLoginPanel()
        {
            // The wait allows up to 60 seconds for the resource check and the static-data load.
            game.StartAtSplash();
            Until(() => Player.Program.Find("Panel_Login") != null, 60f);
        }

        [Fact]
        public void ResourceCheckLoadsTheStaticDataBeforeTheLoginPanel()
        {
            // The old loader is kept so the test can prove that a new one was created.
            var before = KLoadManager._s_GlobalDataLoader;
            // These tables are set to null so that a non-empty table afterwards proves it was
            // reloaded.
            KGameData.sJsData_PetUseData = null;
            KMulLanguageData.loadingHint = null;
            ToLoginPanel();

            var loader = KLoadManager._s_GlobalDataLoader;
            Assert.NotSame(before, loader);
            Assert.True(loader.IsFinished());
            Assert.Equal(98, loader.GetLoadPercent()); // 7 steps of 14
            Assert.True(KGameData.sJsData_PetUseData.Count > 0);
            // The maximum action points in KCoreManager come from the CHAR_ACTION_LIMIT static
            // value.
            Assert.Equal(KGameData.sJsObjData_GameStaticValues["CHAR_ACTION_LIMIT"].toInt(), KCoreManager.inst.mMaxAP);
            Assert.True(KMulLanguageData.loadingHint.Count > 0);
            Assert.Equal("赵云", KMulLanguage.sGetHeroName(0));
            Assert.NotEmpty(KInvenroyTextureManager.sArrTexture_Icon);

            // the dirty-word filter handed to the login panel, checked as BtnCallback_CreateChar does
            var login = (KLoginManager)Object.FindObjectOfType(typeof(KLoginManager));
            // A name that contains a listed word matches the filter, and a plain hero name does
            // not.
            Assert.True(KUtil.RegexCheck("管理员小乔", login.mDirtyWordRegex));
            Assert.False(KUtil.RegexCheck("赵子龙", login.mDirtyWordRegex));
        }

        [Fact]
        public void LoadingSceneStartsTheLoaderWhenTheGameIsEnteredBeforeItFinished()
        {
            ToLoginPanel();
            // A fresh, unstarted loader and a null hero table stand for a game that was entered
            // before loading finished.
            KLoadManager._s_GlobalDataLoader = new KGlobalDataLoader();
            KGameData.sJSData_HeroData = null;
            KCoreManager.inst.mCurScene = XS_Scene.GAME_MAIN; // e.g. the main scene reloaded after a long pause
            KLoadManager.GoSceneWithLoading(XS_Scene.GAME_MAIN);

            // shown collects each distinct label text in the order it first appears.
            var shown = new List<string>();
            // RunUntil gives false if 30 seconds pass first, and the failure message then lists
            // the texts seen.
            Assert.True(Player.Game.RunUntil(() =>
            {
                var label = Player.Program.Find("Label_DynamicData");
                var text = label == null ? "" : label.GetComponent<UILabel>().text;
                if (text != "" && !shown.Contains(text)) shown.Add(text);
                return KLoadManager._s_GlobalDataLoader.IsFinished();
            }, 30f), string.Join(", ", shown));
            // One more frame lets the label draw the final percentage.
            Run(Player.Game.FRAME);
            shown.Add(Player.Program.Find("Label_DynamicData").GetComponent<UILabel>().text);

            // The first text is 0% and the last is 98%, the same finished percentage the first
            // test reads from the loader.
            Assert.Equal("DynamicLoad:0%", shown[0]);
            Assert.Equal("DynamicLoad:98%", shown[shown.Count - 1]);
            // More than three distinct texts means progress was shown between the start and the
            // end.
            Assert.True(shown.Count > 3, string.Join(", ", shown));
            Assert.True(KGameData.sJSData_HeroData.Count > 0);
        }

        [Fact]
        public void TextPoolFillsVariablesAndNamesComeFromTheLanguageTable()
        {
            ToLoginPanel();
            // The arguments fill the template's variables in order.
            Assert.Equal("第3名 张飞\n等级 20", KMulLanguage.sGetText("M_ARENA_ENEMY", 3, "张飞", 20));
            Assert.Equal("声音：ON", KMulLanguage.sGetText("S_SOUND_SWITCH", "ON"));
            // A missing key gives the marker text "_abc_" instead of throwing.
            Assert.Equal("_abc_", KMulLanguage.sGetText("S_NO_SUCH_KEY"));
            Assert.Equal("小狼", KMulLanguage.sGetPetName(0));
            // An index equal to the table count is one past the end and gives the same marker.
            Assert.Equal("_abc_", KMulLanguage.sGetPetName(KGameData.sJSData_PetData.Count));
        }

        [Fact]
        public void CachesFillFromServerAnswersAndKCacheManagerResetsThem()
        {
            ToLoginPanel();
            // 30-day gift: taken flags are bits, days reached count against the shipped table
            var charData = ValvaVio_Caches.sCharData;
            // GetLevelForShow reports level 4 as 5. With flag 1 and three days reached,
            // Get30DayGiftTakeNum gives 2.
            charData.InitByJsonData(JsonMapper.ToObject("{\"level\":4,\"gold\":120,\"day_30_gift_flag\":1,\"day_30_gift_days\":3}"));
            Assert.Equal(5, charData.GetLevelForShow());
            Assert.Equal(120, charData.mGold);
            Assert.Equal(2, charData.Get30DayGiftTakeNum());
            int allTaken = 0;
            // Bit i is set for every row of the 30-day table, so every gift counts as taken.
            for (int i = 0; i < KGameData.sJsData_30DayGiftData.Count; i++) allTaken = KDataUtil.sEncodingIntData(allTaken, i, true);
            charData.InitByJsonData(JsonMapper.ToObject("{\"day_30_gift_flag\":" + allTaken + "}"));
            Assert.True(charData.Check30DayAllTaked());
            // The second JSON has no gold, and mGold stays 120, so a missing key leaves the field
            // as it was.
            Assert.Equal(120, charData.mGold);

            // pet food slots and the pet tables
            var pets = Summer_Cache.petCache;
            // Two foodArray entries give two enabled slots, and slot 0 takes its cd_time of 30.
            pets.InitPet(JsonMapper.ToObject("{\"foodExp\":12,\"foodArray\":[{\"food_id\":0,\"cd_time\":30,\"selected_food\":2},{\"food_id\":2}]}"));
            Assert.Equal(2, pets.GetEnableSlotsNum());
            Assert.Equal(30, pets.GetFeedCDTime(0));
            Assert.False(pets.mReloadFlag);
            // The pet is built from inventory JSON at level 1, so its learn degree is read from
            // row 1 of the use table.
            var pet = new InventoryPet(new InventoryBase(JsonMapper.ToObject("{\"id\":1,\"type\":5,\"level\":1,\"data\":\"#0,1;-1,0\"}")));
            // rows by pet level and by the number of locked skills
            Assert.Equal(KGameData.sJsData_PetUseData[1]["learn_degree"].toInt(), pet.GetLearnDegree());
            Assert.Equal(KGameData.sJsData_PetLockData[1]["lock_num"].toInt(), pet.getLockItemNum());
            Assert.Equal(KGameData.sJsData_PetLockData[0]["lock_num"].toInt(), pet.getTotalLockNum());

            // Adding the component registers it with the global chat cache, which the Same check
            // shows.
            var chatRoom = new GameObject("ChatRoom").AddComponent<KChatRoomManager>();
            Assert.Same(chatRoom, ValvaVio_Caches.sGlobalChatChannelCache.mChatRoomManager);
            // Clearing the cache objects drops that reference, and the reload notice sets the pet
            // cache's reload flag.
            KCacheManager.GetInst().ClearAllCacheGameObject();
            Assert.Null(ValvaVio_Caches.sGlobalChatChannelCache.mChatRoomManager);
            KCacheManager.GetInst().NotifyAllCacheToReload();
            Assert.True(pets.mReloadFlag);
        }

        [Fact]
        public void DayAndLabelRulesUseTheServerClockAndSkipColourTags()
        {
            // Server time is day 20000 plus one hour, in seconds.
            ValvaVio_Caches.sServerTS = 20000 * 86400 + 3600;
            // The start of the same day is not another day, while one second earlier belongs to
            // the day before.
            Assert.False(XSGameUtil.sIsAnotherDay(20000 * 86400));
            Assert.True(XSGameUtil.sIsAnotherDay(20000 * 86400 - 1));
            Assert.Equal(1, XSGameUtil.sGetIntervalDay(19999 * 86400));

            // The limit of 3 counts only visible characters. Colour tags pass through, and the
            // suffix is appended after the third character.
            Assert.Equal("[ff0000]赵云[-]关…", XSGameUtil.sGetLimitedLabelText("[ff0000]赵云[-]关羽张飞", 3, "…"));
            Assert.Equal(new[] { 4, 11 }, XSGameUtil.sGetEncodedLabelTextLength("[ff0000]赵云[-]关羽"));
            // Only #1 is replaced, by the first argument, and "#a" is left as written.
            Assert.Equal("#a 2", KTextUtil.sGetTextWithVar("#a #1", new object[] { 2 }, '#'));
        }
    }
}
