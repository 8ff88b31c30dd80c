// One test each, run through the booted game as Host drives it: props and culling, language,
// saving, quitting, analytics, cooldowns, UI windows, effects, the camera and the boot redirect.
using System;
using System.IO;
using System.Linq;
using Cinemachine;
using ETModel;
using Host;
using UnityEngine;
using UnityEngine.Experimental.VFX;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Each test drives a freshly booted game through Host input lines, as a player would, and
    /// checks what shows up in the scene, PlayerPrefs or the console.
    /// </summary>
    public class GameSystemsTests : GameFixture
    {
        /// <summary>
        /// Reads the UI Text of the scene object with that name.
        /// </summary>
        static string Text(string name) => GameHost.Find(name).GetComponent<Text>().text;

        /// <summary>
        /// Console output is captured only while act runs. Disposing the capture puts the old
        /// Console.Out back even if act throws.
        /// </summary>
        static string Log(Action act)
        {
            using (var log = new LogCapture())
            {
                act();
                return log.ToString();
            }
        }

        /// <summary>
        /// Gives null rather than an empty string for a missing key, so absence can be checked with
        /// Assert.Null.
        /// </summary>
        static string Pref(string key) => PlayerPrefs.GetString(key, null);

        [Fact]
        public void Prop_movers_move_the_end_prop_glows_fade_in_and_props_far_below_are_hidden()
        {
            // Saved progress at level 4, which culls from its start, and a layout holding every
            // kind of mover near the top.
            Entity<PlayerEt>().playerDt.levelThis = 4;
            // Reseeds Random before the click so the level's random layout comes out the same on
            // every run.
            UnityEngine.Random.InitState(30);
            Run("click mTapArea", "wait 0.5s");
            PropComponent props = Game.Scene.GetComponent<PropComponent>();
            float weaponY = PlayerUnitEt.instance.CurWeapon.GameObject.transform.position.y;
            // Near props are those less than 100 units below the weapon, or anywhere above it.
            var near = props.propPSet.Where(p => p.transform.position.y - weaponY > -100).ToArray();
            // A snapshot of each near prop's position, z angle and sprite size, taken before two
            // seconds of play.
            var before = near.ToDictionary(p => p, p => (p.transform.position, p.transform.eulerAngles.z, p.GetComponent<SpriteRenderer>().size));
            Run("wait 2s");
            var glow = Object.FindObjectsOfType<PropEndAnim>().Single().spriteRendererList;

            foreach (PropPBase p in near)
            {
                var (pos, angle, size) = before[p];
                bool moved = (p.transform.position - pos).magnitude > 0.5f;
                // The angle change is wrapped into -180..180, so 359 to 1 degree counts as 2:
                // Repeat(1 - 359 + 180, 360) is 182, minus 180 gives 2.
                bool turned = Mathf.Abs(Mathf.Repeat(p.transform.eulerAngles.z - angle + 180, 360) - 180) > 10;
                bool stretched = (p.GetComponent<SpriteRenderer>().size - size).magnitude > 0.5f;
                // Each mover kind must show exactly one kind of change. Any other kind must show
                // none.
                var expected = p.moveType switch
                {
                    PropTranslate_Forward _ or PropTranslate_Patrol _ => (true, false, false),
                    PropTranslate_Rotate _ => (false, true, false),
                    PropTranslate_Stretch _ => (false, false, true),
                    _ => (false, false, false),
                };
                // On failure the message names the mover type and the observed tuple.
                Assert.True(expected == (moved, turned, stretched), $"{p.moveType.GetType().Name}: {(moved, turned, stretched)}");
            }
            // Five different mover types among the near props, so every expected case above is
            // exercised.
            Assert.Equal(5, near.Select(p => p.moveType.GetType()).Distinct().Count());
            // The end prop's glows fade in from transparent.
            Assert.All(glow, g => Assert.True(g.color.a > 0.1f));
            // Props far below the weapon are hidden, the near ones shown.
            Assert.All(props.propPSet, p => Assert.Equal(p.transform.position.y - weaponY >= -120, p.transform.parent.gameObject.activeSelf));
            // At least one prop must be hidden, so the check above tests the culling at all.
            Assert.Contains(props.propPSet, p => !p.transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void Y_toggles_the_language_of_the_shown_and_cached_strings()
        {
            Assert.Equal("Tap to start", Text("tapText"));
            Assert.Equal("Level 1", Text("levelText"));
            LocalizationComponent loc = Game.Scene.GetComponent<LocalizationComponent>();
            string combo = null;
            // Local async helper that stores the lookup of string 11 in combo once the lookup
            // finishes.
            async ETVoid Combo() => combo = await loc.ExcelIDGetLocalizedString(11, LocalEditorHelperType.RuntimeString);
            Combo().Coroutine();
            Run("wait 5", "key Y", "wait 5");
            Assert.Equal("点击开始", Text("tapText"));
            Assert.Equal("第1关", Text("levelText"));
            // The lookup started before the switch still ends in English.
            Assert.Equal("Combo {0}", combo);
            Combo().Coroutine();
            Run("wait 5");
            Assert.Equal("连击 {0}", combo);
            // String 11 is now cached twice, once per language, keyed by the language and the id.
            Assert.Equal(2, loc.stringCaches.Count(c => c.Key.Item3 == 11));
            Run("key Y", "wait 5");
            Assert.Equal("Tap to start", Text("tapText"));

            // Two lookups of one string at once both get it, and a switch while they wait
            // keeps it under the language it was asked in.
            string[] both = new string[2];
            // Both lookups of string 9 start before any frame runs, so the second one finds the
            // first still pending.
            async ETVoid Both(int i) => both[i] = await loc.ExcelIDGetLocalizedString(9, LocalEditorHelperType.RuntimeString);
            Both(0).Coroutine();
            Both(1).Coroutine();
            Run("key Y", "wait 5");
            Assert.NotNull(both[1]);
            Assert.Equal(both[0], both[1]);
            // Only one cache entry exists for string 9, under "en", the language in force when
            // both were asked.
            Assert.Equal(("en", both[0]), loc.stringCaches.Where(c => c.Key.Item3 == 9).Select(c => (c.Key.Item1.name, c.Value)).Single());
        }

        [Fact]
        public void Saves_on_input_win_and_quit_encrypt_the_weapons_and_are_read_back_at_start()
        {
            // The default slot name is empty, so the key ends in the underscore.
            const string playerKey = "ETModel.Common.PlayerData_";
            Assert.Null(Pref(playerKey));
            Assert.Equal(1, Entity<PlayerEt>().playerDt.levelHighest);   // config default
            // Starting the level and pressing Space is enough to write the player data.
            Run("click mTapArea", "wait 3.2s", "key Space");
            Assert.Contains("\"levelThis\" : 1", Pref(playerKey));
            // Colliding weapon1 with EndGame wins level 1, which saves levelHighest 2.
            Run("collide weapon1 EndGame", "wait 3s");
            Assert.Contains("\"levelHighest\" : 2", Pref(playerKey));
            // Quitting saves weapons 0 and 1 encrypted: the field name is hidden until AESDecrypt
            // reads it.
            host.Quit();
            for (int i = 0; i < 2; i++)
            {
                string weapon = Pref("ETModel.Common.WeaponUnitData_" + i);
                Assert.DoesNotContain("radius", weapon);
                Assert.Contains("radius", EncryptHelper.AESDecrypt(weapon));
            }

            // The next start reads the saves back.
            Engine.Reset();
            Scene_Prefab.IsLoaded = false;
            GameHost again = GameHost.Boot();
            try
            {
                again.Execute("wait 3s");
                Assert.Equal(2, Entity<PlayerEt>().playerDt.levelThis);
                Assert.Equal("Level 2", Text("levelText"));
            }
            finally
            {
                // The second host is stopped even if an assert fails. Dispose only quits the first
                // host.
                again.Stop();
            }
        }

        [Fact]
        public void Quit_in_a_level_logs_its_stats_saves_and_closes_the_game()
        {
            Run("click mTapArea", "wait 7s");
            // Quit is run inside the capture, so the level-end event it logs during shutdown is
            // caught.
            string log = Log(host.Quit);
            Assert.Contains("[FB] fb_mobile_level_end {fb_level=1, fb_description=退出", log);
            Assert.NotNull(Pref("ETModel.Common.PlayerData_"));
            Assert.NotNull(Pref("ETModel.Common.WeaponUnitData_0"));
            // After Quit the game reports not initialised, the unit component is gone and the
            // scene no longer has a process component.
            Assert.False(Game.isInited);
            Assert.Null(Game.UnitComponent);
            Assert.False(Game.Scene.GetComponent<GameProcessComponent>(out _));
        }

        [Fact]
        public void Level_end_is_sent_to_analytics_with_its_stats_buckets()
        {
            // The two Space presses are counted as fires. BlackHole then ends the level as a loss
            // after about five seconds, under the first 10 s bucket, and with no hits accuracy is
            // 0.
            string log = Log(() => Run("click mTapArea", "wait 1s", "key Space", "wait 1.2s", "key Space", "wait 1s",
                "trigger weapon1 BlackHole", "wait 2s"));
            Assert.Contains("[FB] fb_mobile_level_end {fb_level=1, fb_description=能量耗尽失败, fb_time_section=0, fb_accuracy_section=0, "
                + "fb_high_combo=0, fb_high_quick_combo=0, fb_times_tried=1, fb_stars_collect=0, fb_level_comp_stars=0, "
                + "LS_fire_amount_section=0, LS_hit_amount_section=0}", log);
            Assert.Equal(2, Entity<PlayerEt>().thislevelEventStats.fireAmount);
        }

        [Fact]
        public void Cooldown_counters_are_run_by_the_game_loop()
        {
            CooldownCounterComponent counters = Game.Scene.GetComponent<CooldownCounterComponent>();
            int auto = 0, manual = 0;
            // By the asserts below, the auto counter fires twice on its own and is then removed.
            // The manual one fires only through TryFire, which hands its value 5 to the callback.
            counters.AddAuto(1, 0.5f, () => auto++, 2, "tick");
            counters.Add<int>(1, 1f, n => manual += n, -1, "shot");
            Run("wait 1.1s");
            // By 1.1 s the one-second cooldown of "shot" has run out, so TryFire succeeds.
            Assert.True(counters.TryFire(1, 5, "shot"));
            Run("wait 1s");
            Assert.Equal((2, 5), (auto, manual));
            Assert.Null(counters.GetGroup(1, "tick"));
        }

        [Fact]
        public void UI_windows_are_created_on_their_layers_shown_closed_and_removed()
        {
            UIComponent ui = Game.UIComponent;
            // Name of the layer canvas holding a window, or null when no window of that type
            // exists.
            string Layer<K>() where K : UIBaseComponent, new() => ui.Get<K>()?.GameObject.transform.parent.name;
            Assert.Equal("Top", Layer<StartGamePanel>());

            // Starting the level and then pressing back removes the menu window and leaves the
            // in-game windows.
            Run("click mTapArea", "wait 3.2s", "click mBackBtn", "wait 0.5s");
            Assert.Null(ui.Get<StartGamePanel>());
            Assert.Equal(("Top", "Top", "Low", "PopTop"), (Layer<PlayerDataPanel>(), Layer<LevelDataPanel>(), Layer<InputPanel>(), Layer<BackPanel>()));
            GameObject input = ui.Get<InputPanel>().GameObject;
            // Close and Show act before any frame runs: the layer changes are asserted straight
            // away without Run.
            ui.Close<InputPanel>().Coroutine();
            Assert.Equal("Hiden", Layer<InputPanel>());
            Assert.False(input.activeSelf);
            ui.Show<InputPanel>().Coroutine();
            Assert.Equal("Low", Layer<InputPanel>());
            ui.RemoveAll();
            // The GameObjects are only seen as destroyed after the wait, so the last assert comes
            // after it.
            Run("wait 2");
            Assert.Empty(ui.uiDict);
            Assert.False(input);
        }

        [Fact]
        public void Hit_particles_go_the_trail_follows_the_weapon_star_pops_sound_and_hints_show()
        {
            Game.Scene.GetComponent<AudioComponent>().TryGetAudioSource("NotGetStars", out AudioSource notGot);
            // A time of 0 means the source has not played during the menu.
            Assert.Equal(0, notGot.time);   // the menu's star pop is muted
            // The trail effect's TargetPosition VFX property, compared with the weapon's position.
            Vector3 trail() => GameHost.Find("Trail").GetComponent<VisualEffect>().GetVector3("TargetPosition");
            Assert.Equal(GameHost.Find("weapon1").transform.position, trail());

            Run("click mTapArea", "wait 3.6s");
            Assert.Equal("Hold", Text("mHoldText"));
            // A weapon hitting a prop spawns particles, and 2.5 s after the win they have
            // destroyed themselves.
            Run("collide weapon2 Prop", "wait 0.1s");
            Assert.NotNull(Object.FindObjectsOfType<Helper_PartcleAutoDestruct>().FirstOrDefault());
            Run("collide weapon1 EndGame", "wait 2.5s");
            Assert.Empty(Object.FindObjectsOfType<Helper_PartcleAutoDestruct>());
            Assert.True(notGot.time > 0);   // the win panel's star pop sounds
        }

        [Fact]
        public void Camera_follows_zooms_grows_its_bound_and_drops_post_processing_when_slow()
        {
            Camera camera = Entity<MainCameraEt>().camera;
            // xunit's precision here counts decimal places: one for the menu size 12, two for the
            // in-level sizes.
            Assert.Equal(12, camera.orthographicSize, 1);
            Run("click mTapArea", "wait 1s");
            Assert.Equal(40, camera.orthographicSize, 2);
            Vector3 target = GameHost.Find("TargetFollowEt").transform.position;
            // The positions are compared as formatted Vector2 text, so z is ignored and only the
            // shown digits must match.
            Assert.Equal(((Vector2)target).ToString(), ((Vector2)camera.transform.position).ToString());
            Run("key Space", "wait 0.3s");
            Vector2 offset = PlayerUnitEt.instance.cameraOffsetData.offset;
            Assert.True(offset.magnitude > 1);
            // The size grows with the weapon's camera offset: an offset of length 4 gives 36 + 2 =
            // 38.
            Assert.Equal(36 + offset.magnitude / 2, camera.orthographicSize, 2);
            var bound = Entity<CameraBoundEt>().GameObject.GetComponent<PolygonCollider2D>();
            // The Cinemachine confiner uses the CameraBoundEt collider, which has grown more than
            // 200 units below the origin.
            Assert.Same(bound, Object.FindObjectsOfType<CinemachineConfiner>().FirstOrDefault().m_BoundingShape2D);
            Assert.True(bound.points.Min(p => p.y) < -200);

            PostProcessVolume volume = Object.FindObjectsOfType<PostProcessVolume>().FirstOrDefault();
            Assert.True(volume.enabled);
            // Holding the frame rate at 20 for 9 s must turn the post-processing volume off.
            Application.targetFrameRate = 20;
            Run("wait 9s");
            Assert.False(volume.enabled);
        }
    }

    /// <summary>
    /// Boots from Scene_Map rather than BootStrap to check the redirect to the boot scene.
    /// </summary>
    public class BootRedirectTests : GameFixture
    {
        public BootRedirectTests() : base(true, "Scene_Map")
        {
        }

        [Fact]
        public void Another_scene_redirects_to_boot_and_its_buttons_take_screenshots()
        {
            Assert.True(Game.isInited);
            Assert.Equal(EGameProcess.MainMenu, Game.Scene.GetComponent<GameProcessComponent>().gameProcess);
            // No Scene_Prefab is left once the redirect has run.
            Assert.Null(Object.FindObjectsOfType<Scene_Prefab>().FirstOrDefault());
            string shot = Path.Combine(Application.streamingAssetsPath, "ScreenShot_0.png");
            foreach (string button in new[] { "CapruerScreen", "CaptureScreen" })
            {
                // Each scene but BootStrap holds the redirect, as Host lays it out.
                new GameObject("Scene_Prefab").AddComponent<Scene_Prefab>();
                // Both button names are tried, each on a new Scene_Prefab. The shot is deleted
                // afterwards, so the next button must write the file again.
                Run($"button Scene_Prefab {button}", "wait 1");
                Assert.True(new FileInfo(shot).Length > 0);
                File.Delete(shot);
            }
            Assert.Null(Object.FindObjectsOfType<Scene_Prefab>().FirstOrDefault());
            Assert.Equal(EGameProcess.MainMenu, Game.Scene.GetComponent<GameProcessComponent>().gameProcess);
        }
    }
}
