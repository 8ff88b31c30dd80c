/*
 * Owns the player's run data: unit stats and event stats come from config through
 * JsonHelper.Clone, and the saved profile is loaded on construction and saved on every input event
 * and at app quit. Each game start reloads the unit stats and seeds them from levelCfg, which must
 * be assigned by then; each late update during play clamps energy to its range. At level end it
 * fills in the event stats and reports them as an app event when the Facebook component exists.
 */
using System;
using System.Linq;
using ETModel.Common;
using UniRx;
using UnityEngine;

namespace ETModel
{
    [Serializable]
    public class PlayerEt:EtEntity
	{
		private bool canEndGame = false;

		public InputBuffer inputDt;
		public PlayerData playerDt;
		public PlayerUnitData playerUnitDt;
		public LevelConfig levelCfg;
		public GameCommonConfig commonCfg;
		public LevelEventStats thislevelEventStats;
		public LevelEventStats lastlevelEventStats;
		private float accumulation;
		private bool thisLevelClicked;

		public override void Dispose()
		{
			Game.DelegateComponent?.UnSubAll(InstanceId);
			inputDt = null;
			playerDt = null;
			playerUnitDt = null;
			levelCfg = null;
			commonCfg = null;
			base.Dispose();
		}
        public PlayerEt()
        {
			playerUnitDt = JsonHelper.Clone(Game.Scene.GetComponent<ConfigComponent>().GetOne<PlayerUnitData>());
			commonCfg = Game.Scene.GetComponent<ConfigComponent>().GetOne<GameCommonConfig>();
			thislevelEventStats = JsonHelper.Clone(Game.Scene.GetComponent<ConfigComponent>()?.GetOne<LevelEventStats>());
			lastlevelEventStats = JsonHelper.Clone(Game.Scene.GetComponent<ConfigComponent>()?.GetOne<LevelEventStats>());

			playerDt = Game.SaveComponent.LoadData<PlayerData>();
			// The current level starts at the highest one saved.
			playerDt.levelThis = playerDt.levelHighest;
			Log.TestBlue(playerDt.ToString());

			Game.DelegateComponent.Sub<InputBuffer>(InstanceId, PlayerDataChange, "OnChange");
			Game.DelegateComponent.SubAcion(InstanceId,OnGameStart, EventIdType.OnGameStart);
			Game.DelegateComponent.SubAcion(InstanceId, OnGotoMenu, EventIdType.OnGotoMenu);
            Game.DelegateComponent.SubAcion(InstanceId, OnAppQuit, EventIdType.OnAppQuit);
        }

        void OnAppQuit()
        {
            Game.SaveComponent.SaveData(playerDt);
        }

        void OnGotoMenu()
		{
			thisLevelClicked = false;
		}

		public void LogLevelStatsEvent(EGameEnd eGameEnd)
		{
			thislevelEventStats.eGameEnd = eGameEnd;
			thislevelEventStats.timeEnd = Time.realtimeSinceStartup;
			thislevelEventStats.highCombo = playerUnitDt.maxComboCount;
			// Play time in 10-second buckets: 47.3 seconds gives floor(4.73) × 10 = 40, and a
			// negative span counts as 0.
			thislevelEventStats.timeSection = Mathf.FloorToInt(Mathf.Max(0, thislevelEventStats.timeEnd - thislevelEventStats.timeStart) / 10) * 10;
			// Accuracy in 20% steps: 7 hits from 10 shots gives floor(3.5) × 20 = 60; no shots give 0.
			thislevelEventStats.accuracy = thislevelEventStats.fireAmount == 0 ? 0 : Mathf.FloorToInt((float)thislevelEventStats.hitAmount / thislevelEventStats.fireAmount * 5) * 20;
			// Fire and hit counts are sent in buckets of 10, so 27 shots go out as 20.
			if (Game.Scene.GetComponent<FaceBookComponent>(out var fb))
			{
				fb.LogAppEvent("fb_mobile_level_end", null,
					new (string key, object value)[]
					{
					("fb_level", thislevelEventStats.level),
					("fb_description",thislevelEventStats.eGameEnd),
					("fb_time_section",thislevelEventStats.timeSection),
					("fb_accuracy_section",thislevelEventStats.accuracy),
					("fb_high_combo",thislevelEventStats.highCombo),
					("fb_high_quick_combo",thislevelEventStats.highQuickCombo),
					("fb_times_tried",thislevelEventStats.timesTried),
					("fb_stars_collect",thislevelEventStats.starsCollect),
					("fb_level_comp_stars",playerUnitDt.starCount),
					("LS_fire_amount_section",Mathf.FloorToInt((float)thislevelEventStats.fireAmount / 10)*10),
					("LS_hit_amount_section",Mathf.FloorToInt((float)thislevelEventStats.hitAmount / 10)*10),
					});
			}
		}
		void OnGameStart()
		{
            try
            {
				thisLevelClicked = false;
				// Reloads the unit stats from config, then zeroes the run counters and applies the
				// level's gravity, distance and starting energy.
				playerUnitDt = JsonHelper.Clone(Game.Scene.GetComponent<ConfigComponent>().GetOne<PlayerUnitData>());

				canEndGame = true;
				playerUnitDt.enegyCollect = 0;
				playerUnitDt.levelScore = 0;
				playerUnitDt.travelDis = 0;
				playerUnitDt.propCount = 0;
				playerUnitDt.maxComboCount = 0;
				playerUnitDt.gravityScale = levelCfg.gravityScale;
				playerUnitDt.distance = levelCfg.distance;

				// Starting energy is a share of the maximum: ratio 0.5 with maxEnegy 100 gives 50.
				playerUnitDt.curEnegy = levelCfg.initEnegyRatio * playerUnitDt.maxEnegy;
			}
			catch(Exception ex) { Log.Error(ex.Message); }
		}
		public void LateUpdate()
        {
			// Clamping runs only in the Game process state: energy 130 with max 100 becomes 100,
			// and -5 becomes 0.
			if (Game.Scene.GetComponent<GameProcessComponent>().gameProcess == EGameProcess.Game)
			{
				if (Game.UnitComponent.GetEntity<PlayerUnitEt>(out var playerUnit))
				{
				}
				playerUnitDt.curEnegy = Mathf.Clamp(playerUnitDt.curEnegy, 0, playerUnitDt.maxEnegy);
			}
		}

		void PlayerDataChange(InputBuffer dt)
        {
			thisLevelClicked = true;
			inputDt = dt;
			Game.SaveComponent.SaveData(playerDt);
		}
		[ObjectSystem]
		class LateUpdateSys : LateUpdateSystem<PlayerEt>
        {
			public override void LateUpdate(PlayerEt self)
            {
				self.LateUpdate();
            }
        }
	}
}
