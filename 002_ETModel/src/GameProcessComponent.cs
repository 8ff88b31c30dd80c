/*
 * Drives the game's flow between main menu, level play and the win or lose ending, and records the
 * current phase in gameProcess. StartGame reuses or builds the player unit, creates a death area,
 * picks the level config, rolls the per-level event stats, switches music and opens the in-game
 * panels. GameWinOrLose settles a round once, saving progress and showing the end panel. GameEnd
 * removes the panels, the death area and the player unit, then by default reloads the map and
 * calls GotoMainMenu, which builds a fresh unit that the next StartGame reuses.
 */
using System.Linq;
using UniRx.Async;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;


namespace ETModel
{
    public class GameProcessComponent : EtComponent
    {
        /// <summary>
        /// Moves None, then MainMenu or Game, then End; GameWinOrLose reads it to reject repeated
        /// calls.
        /// </summary>
        public EGameProcess gameProcess;

        public GameProcessComponent()
        {
            gameProcess = EGameProcess.None;
        }


        #region 游戏流程

        public async UniTask StartGame()
        {
            Time.timeScale = 1;
            UIComponent uiComponent = Game.Scene.GetComponent<UIComponent>();
            // The null-conditional calls let this run when no start panel is open.
            uiComponent.Get<StartGamePanel>()?.GetComponent<StartGamePanel>()?.RemoveSelf();

            //生成人物,摄像机,死亡区域
            PlayerUnitEt playerUnitEt = Game.Scene.GetComponent<UnitComponent>().GetEntity<PlayerUnitEt>();
            PlayerEt player = Game.Scene.GetComponent<UnitComponent>().GetEntity<PlayerEt>();
            // A unit built by GotoMainMenu is reused as is; otherwise the map scene is loaded and
            // a unit is instantiated, registered and given the camera target here.
            if (playerUnitEt != null)
            {
                playerUnitEt.OnGameStart();
            }
            else
            {
                await Game.AAComponent.LoadScene("Scene_Map").ToEtTask();
                var playerUnitGo = await Game.AAComponent.InstantiateDontDestroy("PlayerUnit").ToEtTask();
                playerUnitEt = ComponentFactory.Create<PlayerUnitEt, GameObject>(playerUnitGo);
                Game.Scene.GetComponent<UnitComponent>().AddEntity(playerUnitEt);
                playerUnitEt.OnGameStart();
                Game.UnitComponent.GetEntity<TargetFollowEt>().target = playerUnitEt.hinge;
            }
            // A new death area is made on every start, and GameEnd removes it, so the two must
            // stay paired.
            var diedAreaGo = await Game.AAComponent.InstantiateDontDestroy("DiedArea").ToEtTask();
            DiedAreaEt diedAreaEt = ComponentFactory.Create<DiedAreaEt, GameObject>(diedAreaGo);
            Game.UnitComponent.AddEntity(diedAreaEt);

            //genlevelconfig
            if (player != null && player)
            {
                // Levels up to the highest configured one load their own config. Past that, a
                // random config id from highestLevelLowRnd to highestLevel is used; the +1 is
                // needed because the int Random.Range excludes its maximum. For example, with low
                // 8, highest 10 and levelThis 12, the id is 8, 9 or 10. First throws if no config
                // has that id.
                if (player.commonCfg.highestLevel >= player.playerDt.levelThis)
                {
                    player.levelCfg = (Common.LevelConfig)Game.Scene.GetComponent<ConfigComponent>().GetAll<Common.LevelConfig>().First(x => x.Id == player.playerDt.levelThis);
                }
                else
                {
                    int rnd = Random.Range(player.commonCfg.highestLevelLowRnd, player.commonCfg.highestLevel + 1);
                    player.levelCfg = (Common.LevelConfig)Game.Scene.GetComponent<ConfigComponent>().GetAll<Common.LevelConfig>().First(x => x.Id == rnd);
                }

                // The previous round's stats move to lastlevelEventStats before a cloned template
                // becomes this round's record, with start and end both set to the current real
                // time.
                player.lastlevelEventStats = player.thislevelEventStats;
                player.thislevelEventStats = JsonHelper.Clone(Game.Scene.GetComponent<ConfigComponent>()?.GetOne<Common.LevelEventStats>());
                player.thislevelEventStats.level = player.playerDt.levelThis;
                player.thislevelEventStats.timeStart = Time.realtimeSinceStartup;
                player.thislevelEventStats.timeEnd = Time.realtimeSinceStartup;
                // A repeat of the same level counts attempts up; for example, a third try at level
                // 5 gives timesTried 3. A different level resets the count to 1.
                if (player.lastlevelEventStats.level == player.playerDt.levelThis)
                {
                    player.thislevelEventStats.timesTried = player.lastlevelEventStats.timesTried + 1;
                }
                else
                {
                    player.thislevelEventStats.timesTried = 1;
                }
            }


            // Gameplay music starts and menu music pauses; GotoMainMenu does the reverse.
            Game.Scene.GetComponent<AudioComponent>().TryPlay("MusicBg", false, 1, 0.3f);
            if (Game.Scene.GetComponent<AudioComponent>().TryGetAudioSource("MusicMenuBg", out var menuBgAudio))
            {
                menuBgAudio.Pause();
            }

            await uiComponent.Create<PlayerDataPanel>(EWindowLayer.Top);
            await uiComponent.Create<LevelDataPanel>(EWindowLayer.Top);
            await uiComponent.Create<InputPanel>(EWindowLayer.Low);
            // The start event fires only after the panels exist, and the phase becomes Game last.
            Game.DelegateComponent.FireAction(EventIdType.OnGameStart);
            gameProcess = EGameProcess.Game;
            Log.DebugRed(" EGameProcess.Game");

            if (Game.Scene.GetComponent<FaceBookComponent>(out var fb))
            {
                fb.LogAppEvent(FBEventsKey.fb_mobile_level_start, parameters: ("fb_level", player.playerDt.levelThis));
            }
        }

        public async UniTask LoadSceneMap()
        {
            await Game.AAComponent.LoadScene("Scene_Map").ToEtTask();
        }

        /// <summary>
        /// Builds a new player unit on each call, so any earlier unit must already be removed, as
        /// GameEnd does before calling this.
        /// </summary>
        public async UniTask GotoMainMenu()
        {
            Time.timeScale = 1;
            gameProcess = EGameProcess.MainMenu;

            //生成UI
            await Game.Scene.GetComponent<UIComponent>().Create<StartGamePanel>(EWindowLayer.Top);

            //生成静态player
            var playerUnitGo = await Game.AAComponent.InstantiateDontDestroy("PlayerUnit").ToEtTask();
            var playerUnitEt = ComponentFactory.Create<PlayerUnitEt, GameObject>(playerUnitGo);
            Game.Scene.GetComponent<UnitComponent>().AddEntity(playerUnitEt);
            Game.UnitComponent.GetEntity<TargetFollowEt>().target = playerUnitEt.hinge;

            //音乐播放
            Game.Scene.GetComponent<AudioComponent>().TryPlay("MusicMenuBg",true,1,0.6f);
            if (Game.Scene.GetComponent<AudioComponent>().TryGetAudioSource("MusicBg", out var bgAudio))
            {
                bgAudio.Pause();
            }


            Game.DelegateComponent.FireAction(EventIdType.OnGotoMenu);
            Log.DebugRed(" EGameProcess.MainMenu");
        }


        public async UniTask GameWinOrLose(bool isWin)
        {
            // Only the first win or lose call in a round has an effect; later calls return at
            // once.
            if (this.gameProcess == EGameProcess.End) return;
            this.gameProcess = EGameProcess.End;
            UIComponent uicomp = Game.Scene.GetComponent<UIComponent>();

            //取消相机跟随
            PlayerEt pl = Game.UnitComponent.GetEntity<PlayerEt>();
            Game.UnitComponent.GetEntity<TargetFollowEt>().target = null;
            //保存当前数据
            Game.Scene.GetComponent<LocalSaveComponent>().SaveData(pl.playerDt);

            if (isWin)
            {
                Game.DelegateComponent.FireAction(EventIdType.OnGameWin);
                if (Game.Scene.GetComponent<FaceBookComponent>(out var fb))
                {
                    pl.LogLevelStatsEvent(EGameEnd.胜利);
                }
                Game.Scene.GetComponent<AudioComponent>()?.TryPlay("GameWin", true, 1, 0.5f);
                if (Game.Scene.GetComponent<AudioComponent>().TryGetAudioSource("MusicBg", out var bgAudio))
                {
                    bgAudio.Stop();
                }
                // Keeps the best star count per level under the key "sCount_" plus the level
                // number and only overwrites a lower saved value.
                if (Game.Scene.GetComponent<LocalSaveComponent>(out var localSave))
                {
                    string starKey = string.Format("sCount_{0}", pl.playerDt.levelThis);
                    int savedStarCount = localSave.LoadInt(starKey, 0);
                    int starCount = pl.playerUnitDt.starCount;
                    if (starCount > savedStarCount)
                    {
                        localSave.SaveInt(starKey, starCount);
                    }
                }
                // Adds the size of the final Y coordinate times ten; an endPosYCoord of -12.5 adds
                // 125.
                pl.playerDt.totalTravelDis += Mathf.Abs(pl.playerUnitDt.endPosYCoord * 10f);
                pl.playerDt.levelLast = pl.playerDt.levelThis;
                // Only a win advances the level; a loss sets levelLast and leaves levelThis
                // unchanged, so the same level is played again.
                pl.playerDt.levelThis++;
                var winPanel = await uicomp.Create<EndGamePanel>(EWindowLayer.Top, "UI_EndGamePanelWin", null);
                winPanel.GetComponent<EndGamePanel>().OnWin().Coroutine();
            }
            else
            {
                //player死亡
                if (Game.Scene.GetComponent<FaceBookComponent>(out var fb))
                {
                    pl.LogLevelStatsEvent(EGameEnd.能量耗尽失败);
                }
                if (Game.UnitComponent.GetEntity<PlayerUnitEt>(out var playerUnitEt))
                {
                    playerUnitEt.OnGameLose();
                }
                Game.Scene.GetComponent<AudioComponent>()?.TryPlay("GameLose", true, 1, 1);
                Log.Warning("游戏失败");
                pl.playerDt.levelLast = pl.playerDt.levelThis;
                var losePanel = await uicomp.Create<EndGamePanel>(EWindowLayer.Top, "UI_EndGamePaneLose", null);
                losePanel.GetComponent<EndGamePanel>().OnLose().Coroutine();
            }
            // Taken after the increment, so a win on level 4 records a highest level of at least
            // 5.
            pl.playerDt.levelHighest = Mathf.Max(pl.playerDt.levelHighest, pl.playerDt.levelThis);
            pl.playerDt.highestComboCount = Mathf.Max(pl.playerDt.highestComboCount, pl.playerUnitDt.maxComboCount);
            pl.playerDt.highestEnegyCollect = Mathf.Max(pl.playerDt.highestEnegyCollect, pl.playerUnitDt.enegyCollect);
            // Saves again so the updated level and records are stored.
            Game.SaveComponent.SaveData(pl.playerDt);
            Log.DebugRed(" EGameProcess.WInOrLose");
        }


        /// <summary>
        /// With gotoMenu false, no player unit remains, so a later StartGame takes the branch that
        /// loads the scene and instantiates a new unit.
        /// </summary>
        public async UniTask GameEnd(bool gotoMenu = true)
        {
            Time.timeScale = 1;
            // This event fires before any panel or entity is removed.
            Game.DelegateComponent.FireAction(EventIdType.OnBeforeGameEnd);
            //隐藏ui界面
            UIComponent uicomp = Game.Scene.GetComponent<UIComponent>();
            await uicomp.Remove<BackPanel>();
            await uicomp.Remove<PlayerDataPanel>();
            await uicomp.Remove<LevelDataPanel>();
            await uicomp.Remove<InputPanel>();

            //取消相机跟随
            Game.UnitComponent.GetEntity<TargetFollowEt>().target = null;
            //移除player死亡区域
            Game.UnitComponent.RemoveEntity<DiedAreaEt>();
            // The unit is removed here so that GotoMainMenu, or a later StartGame, can create and
            // register a new one.
            Game.UnitComponent.RemoveEntity<PlayerUnitEt>();

            Log.DebugRed(" EGameProcess.GameEnd ");
            if (gotoMenu)
            {
                await LoadSceneMap();
                await GotoMainMenu();
            }
        }
        #endregion
    }
}
