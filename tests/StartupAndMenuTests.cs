/*
 * Drives startup and the main menu in a booted game, using the `Run` script commands and scene
 * lookups from `GameFixture`. `CrashExplainTests` hands the base constructor a setup delegate that
 * copies the assets to a temporary project without the main camera prefab and points
 * `UNITY_PROJECT_PATH` there. Its `Dispose` restores that variable and deletes the copy.
 * `LevelSelectTests` adds a listener to the star animation and steps the level arrows.
 * `StartLevelTests` taps the menu and then checks the level config, HUD panels, fragments, camera
 * bound, stars and star targets, or edits a level config before the tap.
 */
using System;
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // A startup that has not finished within 210 frames loads Crash_Explain. The boot runs
    // on a copy of the assets without the main camera, so startup fails half way.
    public class CrashExplainTests : GameFixture
    {
        /// <summary>
        /// A GUID per run gives each copy its own folder under the temp path, so runs never copy
        /// into an existing tree.
        /// </summary>
        static readonly string project = Path.Combine(Path.GetTempPath(), "game-tests", "broken-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read once so that `Dispose` can put the variable back to its earlier value, or to null
        /// if it was unset.
        /// </summary>
        static readonly string projectBefore = Environment.GetEnvironmentVariable("UNITY_PROJECT_PATH");

        public CrashExplainTests() : base(() =>
        {
            // Every file under `Application.dataPath` is copied, at any depth.
            foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath), "*", SearchOption.AllDirectories))
            {
                // Each copy keeps its path relative to the data folder, so the copy's `Assets`
                // folder mirrors the real one.
                string copy = Path.Combine(project, "Assets", Path.GetRelativePath(Application.dataPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Only this prefab is removed, so everything startup needs before the main camera is
            // still there.
            File.Delete(Path.Combine(project, "Assets", "Prefabs", "MainCamera.prefab"));
            Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", project);
        })
        {
        }

        [Fact]
        public void Unfinished_startup_loads_Crash_Explain()
        {
            // Both the flag and the boot log show startup stopped before the model finished
            // initialising.
            Assert.False(Game.isInited);
            Assert.DoesNotContain("Model Init Completed", bootLog);
            Assert.Equal("Crash_Explain", SceneManager.GetActiveScene().name);
        }

        public override void Dispose()
        {
            base.Dispose();
            // This runs after `base.Dispose` so that the game is torn down before the variable is
            // reset and its asset copy is deleted.
            Environment.SetEnvironmentVariable("UNITY_PROJECT_PATH", projectBefore);
            Directory.Delete(project, true);
        }
    }

    // The menu arrows step levelThis within 1..levelHighest, with the level text, the
    // level's saved stars and the arrows' dimming following.
    public class LevelSelectTests : GameFixture
    {
        // Hears the star animation's events, as the star pop sounds do.
        class StarEvents : MonoBehaviour
        {
            /// <summary>
            /// Records the order of calls. Animation events reach these private methods by name,
            /// because Unity finds them on the components of the animated object.
            /// </summary>
            public string heard = "";
            void PlayGood(int id) => heard += "+";
            void PlayBad() => heard += "-";
        }

        [Fact]
        public void Arrows_step_the_level_between_1_and_the_highest()
        {
            PlayerData data = Entity<PlayerEt>().playerDt;
            // Limits the arrows to levels 1 to 3.
            data.levelHighest = 3;
            // Saves 2 stars for level 2, so stepping to level 2 should replay two good pops.
            Game.SaveComponent.SaveInt("sCount_2", 2);
            StarEvents stars = GameObject.Find("starPopAnim").AddComponent<StarEvents>();
            Text level = GameObject.Find("levelText").GetComponent<Text>();
            Image minus = GameObject.Find("mLevelMinus").GetComponent<Image>();
            Image plus = GameObject.Find("mLevelPlus").GetComponent<Image>();

            // At level 1 the minus arrow does nothing, and plus moves to 2. "++-" is two good pops
            // for the 2 saved stars, then one bad pop.
            Run("click mLevelMinus", "click mLevelPlus", "wait 1.3s");
            Assert.Equal(2, data.levelThis);
            Assert.Equal("Level 2", level.text);
            Assert.Equal("++-", stars.heard);
            // At level 2 neither end is reached, so the minus arrow is fully opaque.
            Assert.Equal(1f, minus.color.a, 2);

            // From 2, the first plus reaches 3 and the second is held at the highest level, so
            // plus dims to 0.2.
            Run("click mLevelPlus", "click mLevelPlus", "wait 1s");
            Assert.Equal(3, data.levelThis);
            Assert.Equal("Level 3", level.text);
            Assert.Equal(0.2f, plus.color.a, 2);

            // From 3, the taps go to 2, then to 1, and the third is held at 1.
            Run("click mLevelMinus", "click mLevelMinus", "click mLevelMinus", "wait 1s");
            Assert.Equal(1, data.levelThis);
            Assert.Equal("Level 1", level.text);
            Assert.Equal(0.2f, minus.color.a, 2);
            Assert.Equal(1f, plus.color.a, 2);
        }
    }

    // A tap on the menu, once 1.5 s have passed, starts the selected level.
    public class StartLevelTests : GameFixture
    {
        [Fact]
        public void Tap_starts_the_level_with_its_config_HUD_layout_and_analytics()
        {
            using LogCapture log = new LogCapture();
            // No level was chosen beforehand, so the tap starts level 1.
            Run("click mTapArea", "wait 1.5s");
            PlayerEt player = Entity<PlayerEt>();
            PropComponent props = Game.Scene.GetComponent<PropComponent>();

            Assert.Equal(EGameProcess.Game, Game.Scene.GetComponent<GameProcessComponent>().gameProcess);
            Assert.Equal(1, player.levelCfg.Id);
            Assert.Equal(1, player.thislevelEventStats.level);
            Assert.Equal(1, player.thislevelEventStats.timesTried);
            // A level starts with half of the maximum energy.
            Assert.Equal(0.5f * player.playerUnitDt.maxEnegy, player.playerUnitDt.curEnegy);
            Assert.Contains("[FB] fb_mobile_level_start {fb_level=1}", log.ToString());

            Assert.True(Game.Scene.GetComponent<AudioComponent>().TryGetAudioSource("MusicBg", out AudioSource music) && music.isPlaying);
            Assert.Null(Game.UIComponent.Get<StartGamePanel>());
            Assert.NotNull(Game.UIComponent.Get<PlayerDataPanel>());
            Assert.NotNull(Game.UIComponent.Get<LevelDataPanel>());
            Assert.NotNull(Game.UIComponent.Get<InputPanel>());
            Assert.NotNull(Entity<DiedAreaEt>());

            // Level 1: a circle fragment, 4 scattered props, a rect fragment, the end fragment.
            Assert.Equal(new[] { "Frag_Circle(Clone)", "Frag_End(Clone)", "Frag_Rect(Clone)" },
                props.fragSet.Select(f => f.gameObject.name).Where(n => n.StartsWith("Frag")).OrderBy(n => n));
            // "frag : 4" is the fragment holding the scattered props, and it must hold at least
            // one `PropP`.
            Assert.NotEmpty(props.fragSet.Single(f => f.gameObject.name == "frag : 4").gameObject.GetComponentsInChildren<PropP>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PropPBase>(), p => p.CompareTag("EndGame"));
            // The camera's bound (80 x 80 on the menu) grew down to the last fragment.
            float bottom = Entity<CameraBoundEt>().GameObject.GetComponent<PolygonCollider2D>().points.Min(p => p.y);
            // The bound reaches at least 35 units below the end position and no higher than -200.
            Assert.InRange(bottom, player.playerUnitDt.endPosYCoord - 35, -200);
            // One star per 100 units of depth, rounded up. For example, `endPosYCoord` -250 gives
            // `CeilToInt(2.5)` = 3 stars.
            Assert.Equal(Mathf.CeilToInt(-player.playerUnitDt.endPosYCoord / 100), props.starSet.Count);
            Assert.NotEmpty(props.starBgSet);
            // Star targets: 12 %, 30 % and 60 % of the props to combo.
            int count = props.propPSet.Count;
            // Integer division, with a floor of 1. With 20 props, 20 * 12 / 100 = 2. With 5 props
            // it gives 0, so `Max` makes it 1.
            Assert.Equal(Mathf.Max(1, count * 12 / 100).ToString(), GameObject.Find("target1Text").GetComponent<Text>().text);
            // The third target has no floor, so with fewer than 2 props it reads "0".
            Assert.Equal((count * 60 / 100).ToString(), GameObject.Find("target3Text").GetComponent<Text>().text);
        }

        [Fact]
        public void Level_props_take_the_levels_rarity_the_folder_of_their_roll_band_and_need_no_bonus_text()
        {
            // Level 2, whose scattered props all roll into the second band.
            LevelConfig level = Game.Scene.GetComponent<ConfigComponent>().GetAll<LevelConfig>().Cast<LevelConfig>().First(c => c.Id == 2);
            // The config object is changed before the tap, so the level is built from the edited
            // ratios.
            level.edgeRatioArr = new[] { 99, -1, -1, -1, -1 };
            Entity<PlayerEt>().playerDt.levelThis = 2;
            // The level is set directly, with no arrow taps, before starting.
            Run("click mTapArea", "wait 2s");

            PropP[] scattered = GameObject.Find("frag : 5").GetComponentsInChildren<PropP>();
            Assert.True(scattered.Length > 5);
            // Every scattered prop has a 3-point polygon collider. The `?.` turns a missing
            // collider into null, which fails the equality instead of throwing.
            Assert.All(scattered, p => Assert.Equal(3, p.GetComponent<PolygonCollider2D>()?.points.Length));
            // Every `PropP` in the scene, not only the scattered ones, takes the level's rarity
            // weights in order.
            Assert.All(UnityEngine.Object.FindObjectsOfType<PropP>(), p => Assert.Equal(level.rarityWeightArr, p.rarityTypeArr.Select(r => r.weight)));
            // `Single` also checks that exactly one sprite-shape prop is in the scene.
            SpriteShapePropP shape = UnityEngine.Object.FindObjectsOfType<SpriteShapePropP>().Single();
            Assert.Equal(level.rarityWeightArr, shape.rarityTypeArr.Select(r => r.weight));

            // A prop without its bonus text still sets up its look.
            shape.bonusAmountText = null;
            // `InitBySettings` still reports success with `bonusAmountText` null.
            Assert.True(shape.InitBySettings());
        }
    }
}
