/*
 * Moves a physics area that chases the player's current weapon downward once the first input
 * arrives, using speeds read then from the level config. Each fixed step it is pushed down, harder
 * when it sits more than 25 units above the weapon, while quick combos and far hits kick it back
 * up with impulses. Event subscriptions are made in Awake and dropped in Dispose, and a win holds
 * it still.
 */
using ETModel;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace ETModel
{
	[Serializable]
	[HideInHierarchy]
	public class DiedAreaEt : EtEntity
	{
		private bool thisLevelClicked = false;
		private bool isWin = false;
		private Rigidbody2D rb;
		private PlayerUnitEt playerUnit;
		private PlayerWeaponEt playerUnitCurWeapon => playerUnit.CurWeapon;
		private PolygonCollider2D col;
		private float speedFar;
		private float speedClose;
		public override void Dispose()
		{
			Game.DelegateComponent.UnSubAll(InstanceId);
			playerUnit = null;
			Game.DestroyUnityObject(col);
			Game.DestroyUnityObject(rb);
			rb = null;
			col = null;
			base.Dispose();
		}

        private void Awake(GameObject go)
        {
			SetHierachyGo(go);
			rb = GameObject.GetComponent<Rigidbody2D>();
			col = GameObject.GetComponent<PolygonCollider2D>();
			playerUnit = Game.UnitComponent.GetEntity<PlayerUnitEt>();

			Game.DelegateComponent.Sub<InputBuffer>(InstanceId, PlayerDataChange, "OnChange");
			Game.DelegateComponent.Sub<int>(InstanceId, OnQuickCombo, "OnQuickCombo");
			Game.DelegateComponent.SubAcion(InstanceId, OnFarHit, "OnFarHit");
			Game.DelegateComponent.SubAcion(InstanceId, OnGameWin, nameof(OnGameWin));
		}

        private void FixedUpdate()
        {
            if (isWin)
            {
				rb.velocity = Vector2.zero;
				return;
			}
            if (thisLevelClicked)
            {
				// Only height above the weapon counts; below it deltaY is 0 and the flat push
				// applies.
				var deltaY = Mathf.Max(0, GameObject.transform.position.y - playerUnitCurWeapon.GameObject.transform.position.y);

                if (deltaY > 25)
                {
					// Multiplying by mass turns the push into an acceleration, here scaled by
					// Root(deltaY, 3) - 1.9 instead of the flat speedClose.
					rb.AddForce(rb.mass * new Vector2(0, -this.speedClose * (-1.9f + MathfHelper.Root(deltaY, 3))));
				}
                else
                {
					rb.AddForce(rb.mass * new Vector2(0, -this.speedClose));
				}
			}
		}

		void PlayerDataChange(InputBuffer dt)
		{
            if (isWin)
            {
				return;
            }
            if (!thisLevelClicked)
            {
				thisLevelClicked = true;
				// Speeds load once, on the first input; until then, or when the body or player is
				// missing, they stay 0 and every push is zero.
				if (rb && Game.UnitComponent.GetEntity<PlayerEt>(out var player))
				{
					speedFar = player.levelCfg.diedAreaFollowSpeed[0];
					speedClose = player.levelCfg.diedAreaFollowSpeed[1];
				}
			}
		}

		void OnQuickCombo(int count)
        {
			rb.AddForce(rb.mass * Vector2.up * (MathfHelper.Root(count * 10, 5) * 0.4f * speedClose), ForceMode2D.Impulse);
		}

		void OnFarHit()
        {
			// Same impulse OnQuickCombo gives for a count of 1.
			rb.AddForce(rb.mass * Vector2.up * (MathfHelper.Root(10, 5) * 0.4f * speedClose), ForceMode2D.Impulse);
		}

		public void OnGameWin()
        {
			isWin = true;
		}

		[ObjectSystem]
		private class AwakeSys : AwakeSystem<DiedAreaEt, GameObject>
		{
			public override void Awake(DiedAreaEt self, GameObject go)
			{
				self.Awake(go);
			}

		}
		[ObjectSystem]
		private class FixedUpdateSys : FixedUpdateSystem<DiedAreaEt>
		{
			public override void FixedUpdate(DiedAreaEt self)
			{
				self.FixedUpdate();
			}

		}
	}
}
