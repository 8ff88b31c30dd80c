using System.Linq;
using ETModel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The tests that play a level start it as the player does, from the menu.</summary>
    public abstract class LevelFixture : GameFixture
    {
        protected static PlayerEt Player => Entity<PlayerEt>();
        protected static PlayerUnitEt Unit => Entity<PlayerUnitEt>();
        protected static GameProcessComponent Process => Game.Scene.GetComponent<GameProcessComponent>();
        protected static PropComponent Props => Game.Scene.GetComponent<PropComponent>();
        protected static Transform BlackHole => Entity<DiedAreaEt>().GameObject.transform;

        /// <summary>Taps the menu at the given unlocked level; from level 4 on, input is taken at once.</summary>
        protected void StartLevel(int level = 4)
        {
            Player.playerDt.levelHighest = Player.playerDt.levelThis = level;
            Run("click mTapArea", "wait 1.5s");
        }

        /// <summary>Two taps, each landing the fired weapon on the next prop: Group0's, then Group1's.</summary>
        protected void HitFirstTwoProps()
        {
            Run("down inputImg", "wait 0.1s", "collide weapon2 Group0/Prop", "wait 0.5s",
                "down inputImg", "wait 0.1s", "collide weapon1 Group1/Prop", "wait 0.5s");
        }

        protected static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    }

    // A tap on the input area (or Space) fires the free weapon; a shot that hits nothing
    // ends as a miss; the black hole starts chasing with the first input; the aim line follows.
    public class FireTests : LevelFixture
    {
        [Fact]
        public void Tap_fires_the_free_weapon_and_a_shot_without_hit_misses()
        {
            StartLevel();
            Transform anchor = Unit.weapon1, free = Unit.weapon2;
            Vector3 aim = free.position + (free.position - anchor.position).normalized;
            Assert.Equal(aim, GameObject.Find("inputDotLine").GetComponent<LineRenderer>().GetPosition(0));
            Run("wait 0.5s");
            Assert.Equal(70, BlackHole.position.y, 3);

            using LogCapture log = new LogCapture();
            Run("down inputImg", "down inputImg");
            Assert.Equal(1, Player.thislevelEventStats.fireAmount);
            Assert.True(Unit.bChangeWeaponLock);
            Assert.True(Vector2.Dot(Unit.weaponEtList[1].rb.velocity, free.position - anchor.position) > 0);

            Run("wait 2s");
            Assert.Contains("没打中", log.ToString());
            Assert.False(Unit.bChangeWeaponLock);
            Assert.Equal(0, Unit.curIndex);
            Assert.True(BlackHole.position.y < 69);

            Run("key Space");
            Assert.Equal(2, Player.thislevelEventStats.fireAmount);
            Run("down inputImg", "down inputImg", "down inputImg", "down inputImg");
            Assert.Contains("连续点击", log.ToString());
        }
    }

    // A fired weapon hitting a prop anchors there; hits within 2 s grow the combo, give
    // energy 250 ms later, chain the props with link lines, fill the HUD stars at the targets and
    // push the black hole back.
    public class HitPropTests : LevelFixture
    {
        [Fact]
        public void Hits_anchor_the_weapon_grow_the_combo_and_chain_the_props()
        {
            StartLevel(1);
            Transform prop = GameObject.Find("Group0/Prop").transform;
            Run("wait 3s", "keydown Space", "wait 0.1s", "collide weapon2 Group0/Prop", "keyup Space", "wait 0.5s");
            Assert.Equal(1, Unit.curIndex);
            Assert.Equal(1, Player.thislevelEventStats.hitAmount);
            Assert.Equal(1 + prop.GetComponent<CircleCollider2D>().radius, (Unit.weapon2.position - prop.position).magnitude, 3);
            Assert.Equal(0, Player.playerUnitDt.comboCount);
            Assert.Equal("Combo 0", Text("weapon1/Canvas/uI_ComboInfo/comboInfoText"));
            Assert.Equal(RigidbodyType2D.Static, Unit.weaponEtList[1].rb.bodyType);

            Rigidbody2D hole = BlackHole.GetComponent<Rigidbody2D>();
            float pull = hole.velocity.y;
            Run("down inputImg", "wait 0.1s", "collide weapon1 Group1/Prop");
            Assert.True(hole.velocity.y > pull + 1);
            Assert.Equal(1, Player.playerUnitDt.comboCount);
            Assert.Equal(0, Player.playerUnitDt.enegyCollect);

            Run("wait 0.5s");
            Assert.Equal(0, Unit.curIndex);
            Assert.Equal(5 + 2 * 1, Player.playerUnitDt.enegyCollect);
            Assert.Equal("+7", Text("mAddComboText"));
            Assert.Equal("7", Text("weapon1/Canvas/collectText"));
            Assert.Equal("Quick x1", Text("weapon2/Canvas/uI_ComboInfo/comboInfoText"));
            Assert.Equal(new[] { "Group0", "Group1" }, Props.propPLastSet.Select(p => p.transform.parent.name));
            Assert.Single(Props.lineList);
            Assert.Equal(1, Player.playerUnitDt.starCount);
            Assert.Equal("mainMenu_Star", GameObject.Find("starImg1").GetComponent<Image>().sprite.name);
        }
    }

    // A star touched by the flying weapon pays its bonus, grows that weapon and spares the
    // combo from the miss that follows.
    public class StarPickupTests : LevelFixture
    {
        [Fact]
        public void Star_pays_a_bonus_grows_the_weapon_and_spares_the_combo()
        {
            StartLevel();
            HitFirstTwoProps();
            Assert.Equal(1, Player.playerUnitDt.comboCount);
            int energy = Player.playerUnitDt.enegyCollect;
            GameObject star = Host.GameHost.Find("Item_Star(Clone)");

            Run("down inputImg", "wait 1s", "trigger Item_Star(Clone) weapon2");
            Assert.Equal(1, Player.thislevelEventStats.starsCollect);
            Assert.Equal(energy + 2, Player.playerUnitDt.enegyCollect);
            Run("wait 1s");
            Assert.Equal("Star!", Text("weapon2/Canvas/uI_ComboInfo/comboInfoText"));
            Assert.Equal(new Vector3(3, 3, 1), Unit.weapon2.localScale);
            Assert.False(Unit.bChangeWeaponLock);
            Assert.Equal(1, Player.playerUnitDt.comboCount);
            Run("wait 0.5s");
            Assert.False(star);
        }
    }

    // Hitting the EndGame prop wins: the HUD goes, the camera pulls back, stars and
    // distance are saved, the level goes up and the win panel leads home to the next level.
    // Level 1 keeps its far props shown for 4 s, long enough to touch the end one.
    public class WinTests : LevelFixture
    {
        [Fact]
        public void EndGame_prop_wins_saves_and_leads_home_to_the_next_level()
        {
            StartLevel(1);
            Player.playerUnitDt.starCount = 2;
            float depth = -Player.playerUnitDt.endPosYCoord * 10;
            Run("collide weapon2 EndGame", "wait 1.3s");
            Assert.Equal(EGameProcess.End, Process.gameProcess);
            Assert.Null(Game.UIComponent.Get<InputPanel>());
            Assert.Null(Game.UIComponent.Get<PlayerDataPanel>());
            Assert.NotNull(Game.UIComponent.Get<EndGamePanel>());
            Assert.Equal(85, Entity<MainCameraEt>().camera.orthographicSize, 1);
            Assert.Equal(2, PlayerPrefs.GetInt("sCount_1"));
            Assert.Equal((1, 2, 2), (Player.playerDt.levelLast, Player.playerDt.levelThis, Player.playerDt.levelHighest));
            Assert.Contains("\"levelHighest\" : 2", PlayerPrefs.GetString("ETModel.Common.PlayerData_"));
            Assert.Equal("Level 1 cleared!", Text("mWinText"));

            Run("wait 2s", "click mHomeBtn", "wait 1s");
            Assert.Equal(EGameProcess.MainMenu, Process.gameProcess);
            Assert.Equal("Level 2", Text("levelText"));
            Assert.Equal(MathfHelper.KMFormart2Vriant(depth) + "m", Text("travelDistanceText"));
        }
    }

    // Touching the black hole loses: the weapon bursts, the lose panel shows, and retry
    // plays the same level again as one more try.
    public class LoseTests : LevelFixture
    {
        [Fact]
        public void Black_hole_loses_and_retry_counts_another_try()
        {
            StartLevel();
            using LogCapture log = new LogCapture();
            Run("trigger weapon2 BlackHole", "wait 0.2s");
            Assert.NotNull(Host.GameHost.Find("Particle_ColorExplodeInBlackHole(Clone)"));
            Assert.False(Unit.weapon2.gameObject.activeSelf);
            Run("wait 1s");
            Assert.Equal(EGameProcess.End, Process.gameProcess);
            Assert.False(Unit.hinge.gameObject.activeSelf);
            Assert.Null(Game.UIComponent.Get<InputPanel>());
            Assert.NotNull(Game.UIComponent.Get<EndGamePanel>());
            Assert.Contains("fb_description=能量耗尽失败", log.ToString());
            Assert.Equal((4, 4), (Player.playerDt.levelLast, Player.playerDt.levelThis));

            Run("click mRetryBtn", "wait 1s");
            Assert.Equal(EGameProcess.Game, Process.gameProcess);
            Assert.Null(Game.UIComponent.Get<EndGamePanel>());
            Assert.Equal(4, Player.thislevelEventStats.level);
            Assert.Equal(2, Player.thislevelEventStats.timesTried);
        }
    }

    // The back button pauses at time scale 0.3; resume, a background tap, restart and
    // home leave the pause.
    public class PauseTests : LevelFixture
    {
        [Fact]
        public void Back_button_pauses_and_each_way_out_leaves_the_pause()
        {
            StartLevel();
            Run("click mBackBtn", "wait 2");
            Assert.NotNull(Game.UIComponent.Get<BackPanel>());
            Assert.Equal(0.3f, Time.timeScale);
            Run("click mResumeBtn", "wait 2");
            Assert.Null(Game.UIComponent.Get<BackPanel>());
            Assert.Equal(1f, Time.timeScale);

            Run("click mBackBtn", "wait 2", "click mBg", "wait 2");
            Assert.Null(Game.UIComponent.Get<BackPanel>());
            Assert.Equal(1f, Time.timeScale);

            Run("down inputImg", "wait 0.1s", "click mBackBtn", "wait 2", "click mReStartBtn", "wait 1s");
            Assert.Equal(EGameProcess.Game, Process.gameProcess);
            Assert.Equal(0, Player.thislevelEventStats.fireAmount);
            Assert.Equal(1f, Time.timeScale);

            Run("click mBackBtn", "wait 2", "click mHomeBtn", "wait 1s");
            Assert.Equal(EGameProcess.MainMenu, Process.gameProcess);
            Assert.NotNull(Game.UIComponent.Get<StartGamePanel>());
            Assert.Null(Game.UIComponent.Get<InputPanel>());
            Assert.Null(Entity<DiedAreaEt>());
        }
    }

    // A prop the black hole reaches bursts and leaves the level; a chained one takes its
    // link line with it.
    public class SwallowTests : LevelFixture
    {
        [Fact]
        public void Black_hole_swallows_props_and_trims_the_chain()
        {
            StartLevel();
            HitFirstTwoProps();
            PropPBase first = Props.propPLastSet.First.Value, loose = GameObject.Find("Group2/Prop").GetComponent<PropPBase>();
            Assert.Single(Props.lineList);

            Run("trigger Group0/Prop BlackHole", "trigger Group2/Prop BlackHole", "wait 0.2s");
            Assert.False(first);
            Assert.False(loose);
            Assert.DoesNotContain(loose, Props.propPSet);
            Assert.Equal(new[] { "Group1" }, Props.propPLastSet.Select(p => p.transform.parent.name));
            Assert.Empty(Props.lineList);
            Assert.Equal(2, Props.GameObject.GetComponentsInChildren<ParticleSystem>().Count(p => p.name.StartsWith("Particle_ColorExplodeInBlackHole")));
        }
    }
}

