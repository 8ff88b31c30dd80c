// Rules of the booted game's parts: the UI window cache and layers, saving, the config tables,
// the level-end statistics, the level choice and the star saving at a win.
using System;
using System.Linq;
using ETModel;
using ETModel.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test gets a newly booted BootStrap game from the base constructor, because xunit makes
    /// a new instance for every test, so no test sees another's saves, windows or level state.
    /// </summary>
    public class GameRulesTests : GameFixture
    {
        /// <summary>Runs frames until the task is done (at most 10 s), then its result.</summary>
        T Await<T>(ETTask<T> task)
        {
            // Each pass runs one Host "wait 1" line so the game loop can move the task on. The
            // loop ends as soon as IsCompleted is true, or after 900 passes, and then the result
            // is read.
            for (int i = 0; i < 900 && !task.IsCompleted; i++) Run("wait 1");
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same frame loop for tasks with no result, such as Close, Show, Remove and Load below.
        /// </summary>
        void Await(ETTask task)
        {
            for (int i = 0; i < 900 && !task.IsCompleted; i++) Run("wait 1");
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Looked up again through Entity&lt;T&gt; on every read, so it always gives the unit
        /// component's current PlayerEt.
        /// </summary>
        static PlayerEt Player => Entity<PlayerEt>();

        [Fact]
        public void UI_has_six_layer_canvases_ordered_by_tens_with_the_hidden_one_unclickable()
        {
            UIComponent ui = Game.Scene.GetComponent<UIComponent>();
            // Sorting orders climb by ten from -10 for Hiden up to 40 for PopTop, and the first
            // three share the Default sorting layer.
            var expected = new (EWindowLayer layer, int order, string sorting)[]
            {
                (EWindowLayer.Hiden, -10, "Default"), (EWindowLayer.Low, 0, "Default"), (EWindowLayer.Default, 10, "Default"),
                (EWindowLayer.Pop, 20, "Pop"), (EWindowLayer.Top, 30, "Top"), (EWindowLayer.PopTop, 40, "PopTop"),
            };
            Assert.Equal(6, ui.layersDict.Count);
            foreach (var (layer, order, sorting) in expected)
            {
                GameObject go = ui.layersDict[(int)layer];
                Canvas canvas = go.GetComponent<Canvas>();
                // Name, order and sorting layer are compared as one tuple, so a failure shows all
                // three values together.
                Assert.Equal((layer.ToString(), order, sorting), (go.name, canvas.sortingOrder, canvas.sortingLayerName));
                Assert.Same(ui.Root.transform, go.transform.parent);
                bool hidden = layer == EWindowLayer.Hiden;
                // Only the Hiden canvas has its GraphicRaycaster turned off, and only it sits on
                // the "Hidden" object layer. The rest sit on "UI".
                Assert.Equal(!hidden, go.GetComponent<GraphicRaycaster>().enabled);
                Assert.Equal(LayerMask.NameToLayer(hidden ? "Hidden" : "UI"), go.layer);
                Assert.Equal(1f, go.GetComponent<CanvasScaler>().matchWidthOrHeight);
            }
        }

        [Fact]
        public void UI_windows_are_cached_by_type_moved_between_layers_and_removed()
        {
            UIComponent ui = Game.Scene.GetComponent<UIComponent>();
            UI menu = ui.Get<StartGamePanel>();
            Assert.NotNull(menu);
            // A baseline count of UI components that have a ComponentView. It is compared again
            // below to show that the second Create made no second window.
            int copies = UnityEngine.Object.FindObjectsOfType<ComponentView>().Count(v => v.Component is UI);

            // Creating a cached type again reuses it and puts it on the asked layer.
            Assert.Same(menu, Await(ui.Create<StartGamePanel>(EWindowLayer.Pop)));
            // The count is unchanged, so the cached StartGamePanel was reused rather than
            // instantiated again.
            Assert.Equal(copies, UnityEngine.Object.FindObjectsOfType<ComponentView>().Count(v => v.Component is UI));
            Assert.Same(ui.layersDict[(int)EWindowLayer.Pop].transform, menu.GameObject.transform.parent);

            // Close parks it hidden; Show brings it back on its default layer.
            Await(ui.Close<StartGamePanel>());
            // Both must be false: the object is inactive and the component no longer counts itself
            // as shown.
            Assert.False(menu.GameObject.activeSelf || menu.UiComponent.IsInShow);
            Assert.Same(ui.layersDict[(int)EWindowLayer.Hiden].transform, menu.GameObject.transform.parent);
            Await(ui.Show<StartGamePanel>());
            Assert.True(menu.GameObject.activeSelf);
            // Show put it on Top, not on Pop where the last Create had moved it.
            Assert.Equal(EWindowLayer.Top, menu.UiComponent.currentLayer);

            // Unknown windows: Close ignores, Show and Get give null.
            Await(ui.Close("NoSuchPanel"));
            Assert.Null(Await(ui.Show("NoSuchPanel")));
            Assert.Null(ui.Get("NoSuchPanel"));

            // BackPanel is created so that something is still left for RemoveAll after
            // StartGamePanel is removed on its own.
            UI back = Await(ui.Create<BackPanel>(EWindowLayer.Pop));
            Await(ui.Remove<StartGamePanel>());
            Assert.True(menu.IsDisposed);
            Assert.Null(ui.Get<StartGamePanel>());
            Assert.Same(back, ui.Get("BackPanel"));
            // RemoveAll empties uiDict and disposes each window at once, but the GameObject only
            // reads as destroyed after a further frame runs.
            ui.RemoveAll();
            Assert.Empty(ui.uiDict);
            Assert.True(back.IsDisposed);
            Run("wait 1");
            Assert.False(back.GameObject);
        }

        [Fact]
        public void Saved_data_falls_back_to_config_round_trips_encrypted_and_LoadInt_stores_its_default()
        {
            LocalSaveComponent save = Game.SaveComponent;
            // PlayerPrefs keys are the type's full name, an underscore and the slot name.
            string key = typeof(PlayerData) + "_slot";
            PlayerData fresh = save.LoadData<PlayerData>("slot");
            // No key is saved yet, so LoadData builds the data from the config row and writes
            // nothing to PlayerPrefs.
            Assert.Equal(1, fresh.levelHighest); // the config row
            Assert.False(PlayerPrefs.HasKey(key));

            fresh.levelHighest = 4;
            save.SaveData(fresh, "slot", useEncoding: true);
            // The encrypted text no longer shows the field name. Reading it back needs useDecoding
            // to match.
            Assert.DoesNotContain("levelHighest", PlayerPrefs.GetString(key));
            Assert.Equal(4, save.LoadData<PlayerData>("slot", useDecoding: true).levelHighest);
            // With no encoding flag the JSON is stored readable, so the field name shows in it.
            save.SaveData(fresh, "plain");
            Assert.Contains("levelHighest", PlayerPrefs.GetString(typeof(PlayerData) + "_plain"));

            // The first call finds no key, stores 7 and returns it. The later call with 9 finds
            // the stored 7 and keeps it.
            Assert.Equal(7, save.LoadInt("ints", 7));
            Assert.Equal(7, PlayerPrefs.GetInt("ints"));
            Assert.Equal(7, save.LoadInt("ints", 9));
        }

        [Fact]
        public void Config_tables_are_loaded_by_row_type_and_the_none_marked_one_is_not()
        {
            ConfigComponent config = Game.Scene.GetComponent<ConfigComponent>();
            // The five LevelConfig rows come back in Id order.
            Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, config.GetAll<LevelConfig>().Select(r => r.Id));
            Assert.Equal(5, config.GetOne<GameCommonConfig>().highestLevel);
            // The LevelConfig type of the same name in ETHotfix.Common gets no table.
            Assert.Null(config.GetOne<ETHotfix.Common.LevelConfig>());

            // A fresh load skips StringLocalizationConfig entirely: no file asked for, no table.
            ConfigComponent reload = ComponentFactory.CreateWithParent<ConfigComponent>(Game.Scene);
            string log;
            using (LogCapture capture = new LogCapture())
            {
                Await(reload.Load());
                Assert.Empty(reload.GetAll<StringLocalizationConfig>());
                log = capture.ToString();
            }
            Assert.Contains("has no StringLocalizationConfig table", log);
            Assert.DoesNotContain("config not found", log);
            // The other tables still load in this fresh component: LevelFragmentConfig has four
            // rows.
            Assert.Equal(4, reload.GetAll<LevelFragmentConfig>().Length);
        }

        [Fact]
        public void Level_end_stats_fall_in_ten_second_and_twenty_percent_buckets()
        {
            PlayerEt player = Player;
            LevelEventStats stats = player.thislevelEventStats;
            // 37.4 s played falls in the 30 bucket. 7 hits from 10 shots is 70%, which falls in
            // the 60 bucket. The combo of 4 is copied as it is.
            stats.timeStart = Time.realtimeSinceStartup - 37.4f;
            stats.fireAmount = 10;
            stats.hitAmount = 7;
            player.playerUnitDt.maxComboCount = 4;
            string log;
            using (LogCapture capture = new LogCapture())
            {
                player.LogLevelStatsEvent(EGameEnd.胜利);
                log = capture.ToString();
            }
            Assert.Equal((30, 60, 4), (stats.timeSection, stats.accuracy, stats.highCombo));
            Assert.Contains("fb_mobile_level_end", log);
            Assert.Contains("fb_time_section=30, fb_accuracy_section=60", log);
            // Counts go in tens: 10 shots give 10 and 7 hits give 0.
            Assert.Contains("LS_fire_amount_section=10, LS_hit_amount_section=0", log);

            // A start after the end counts as no time.
            stats.timeStart = Time.realtimeSinceStartup + 100;
            player.LogLevelStatsEvent(EGameEnd.胜利);
            Assert.Equal(0, stats.timeSection);
        }

        /// <summary>
        /// Rows: level 2 differs from the last level 9, so the count resets to 1. Level 9 repeats
        /// the last one, so the count of 4 becomes 5.
        /// </summary>
        [Theory]
        [InlineData(2, 9, 1)] // a level of its own, not the last one played: first try
        [InlineData(9, 9, 5)] // past highestLevel, the same level again: fifth try
        public void Level_start_picks_the_config_and_counts_tries(int level, int lastLevel, int tries)
        {
            PlayerEt player = Player;
            player.playerDt.levelThis = level;
            player.thislevelEventStats.level = lastLevel;
            player.thislevelEventStats.timesTried = 4;
            // Clicking the tap area starts the saved level. Two seconds let the game reach its
            // Game state.
            Run("click mTapArea", "wait 2s");

            Assert.Equal(EGameProcess.Game, Game.Scene.GetComponent<GameProcessComponent>().gameProcess);
            Assert.Equal((level, tries), (player.thislevelEventStats.level, player.thislevelEventStats.timesTried));
            // highestLevel is 5 in config. Level 2 uses its own row, but level 9 gets a random row
            // between highestLevelLowRnd and highestLevel.
            if (level <= player.commonCfg.highestLevel)
            {
                Assert.Equal(level, player.levelCfg.Id);
            }
            else
            {
                Assert.InRange(player.levelCfg.Id, player.commonCfg.highestLevelLowRnd, player.commonCfg.highestLevel);
            }
        }

        [Theory]
        [InlineData(3, 3)]
        [InlineData(1, 2)]
        public void A_win_raises_the_levels_saved_stars_but_never_lowers_them(int earned, int kept)
        {
            // Level 1 already holds 2 saved stars. Earning 3 raises the count to 3, but earning 1
            // leaves the 2.
            PlayerPrefs.SetInt("sCount_1", 2);
            Run("click mTapArea", "wait 2s");
            PlayerEt player = Player;
            player.playerUnitDt.starCount = earned;
            GameProcessComponent process = Game.Scene.GetComponent<GameProcessComponent>();
            process.GameWinOrLose(true);
            // A second result for a round that is already over must change nothing.
            process.GameWinOrLose(true); // the round has ended: ignored
            Run("wait 1s");

            Assert.Equal(kept, PlayerPrefs.GetInt("sCount_1"));
            // Winning level 1 makes 1 the last level, 2 the current level and 2 the highest.
            Assert.Equal((1, 2, 2), (player.playerDt.levelLast, player.playerDt.levelThis, player.playerDt.levelHighest));
            // The default slot's saved PlayerData already holds the new highest level, not only
            // the in-memory copy.
            Assert.Equal(2, Game.SaveComponent.LoadData<PlayerData>().levelHighest);
        }
    }
}
