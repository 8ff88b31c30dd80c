/*
 * Collectible star that reacts to its first contact with a Player-tagged object. It plays a sound,
 * credits energy and score, updates the weapons and the data panel, disables itself and destroys
 * its GameObject 1.5 seconds later. Trigger and collision contacts share one guard flag, so only
 * one of them can fire the reward.
 */
using UnityEngine;
using UniRx;
using System;

namespace ETModel
{
    public class Stars : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer         _spriteRenderer;
        [SerializeField]
        private ParticleSystem _one;

        [SerializeField]
        private ParticleSystem _two;
        [SerializeField]
        private CircleCollider2D       _col;
        [SerializeField]
        private Rigidbody2D            _rb;
        [SerializeField]
        private bool                   isCol;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // isCol is set before Bonus runs, so even when no PlayerUnitEt is found the star does
            // not react again.
            if (isCol)
            {
                return;
            }
            if (collision.gameObject.tag == "Player")
            {
                isCol = true;
                Bonus();
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (isCol)
            {
                return;
            }
            if (collision.gameObject.tag == "Player")
            {
                isCol = true;
                Bonus();
            }
        }

        private void Bonus()
        {
            if (Game.UnitComponent.GetEntity<PlayerUnitEt>(out var playerUnit))
            { 
                if (Game.Scene.GetComponent<AudioComponent>(out var audioComponent))
                {
                    audioComponent.TryPlay("Item_Star", true);
                }
                // 1 - curIndex picks the other weapon slot; for example, index 1 when curIndex is
                // 0.
                playerUnit.weaponEtList[1 - playerUnit.curIndex].OnHitStar();
                // Hiding the sprite, swapping the particle systems, disabling the collider and
                // freezing the body leave only the effect visible until destruction.
                _spriteRenderer.enabled = false;
                _one.Stop();
                _two.Play();
                _col.enabled            = false;
                _rb.bodyType            = RigidbodyType2D.Static;
                var bonusAmount = 1;
                var playerEt    = Game.UnitComponent.GetEntity<PlayerEt>();
                if (playerEt)
                {
                    playerEt.thislevelEventStats.starsCollect++;
                    // With a ratio of 2.5, enegyCollect and levelScore each gain 2 (floored),
                    // curEnegy gains the unfloored 2.5, enegyThreshold is set to 2.5 rather than
                    // added to, and addEnergyCache holds 2.
                    playerEt.playerUnitDt.enegyCollect += Mathf.FloorToInt(bonusAmount * playerEt.levelCfg.propEnegyRatio);
                    playerEt.playerUnitDt.levelScore  += Mathf.FloorToInt(bonusAmount * playerEt.levelCfg.propEnegyRatio);
                    playerEt.playerUnitDt.enegyThreshold  = bonusAmount * playerEt.levelCfg.propEnegyRatio;
                    playerEt.playerUnitDt.curEnegy += bonusAmount * playerEt.levelCfg.propEnegyRatio;
                    playerEt.playerUnitDt.addEnergyCache = Mathf.FloorToInt(bonusAmount * playerEt.levelCfg.propEnegyRatio);
                    var weapon = PlayerUnitEt.instance.CurWeapon;
                    if (weapon)
                    {
                        weapon.OnWeaponUnitDataChange();
                    }
                    var playerDataPanelEt = Game.UIComponent.Get<PlayerDataPanel>()?.GetComponent<PlayerDataPanel>();
                    if (playerDataPanelEt)
                    {
                        // The cache is cleared only after the panel has shown it; without a panel,
                        // it keeps the amount.
                        playerDataPanelEt.PlayAddEnergyAnim(playerEt.playerUnitDt.addEnergyCache);
                        playerEt.playerUnitDt.addEnergyCache = 0;
                    }
                }
                var player = Game.UnitComponent.GetEntity<PlayerUnitEt>();
                if (player)
                {
                    player.OnWeaponBack(true, true);
                    var weapon = player.weaponEtList[1 - player.curIndex];
                    weapon?.GetComponent<PlayerWeaponViewComponent>()?.ShowComboInfo(0, 0,  false,  false, true).Coroutine();
                }
                // AddTo(this) ties the subscription to this object, so it is disposed if the star
                // is destroyed sooner.
                Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe
                (
                    (_) =>
                    {
                        Game.Destroy(this.gameObject);
                    }
                ).AddTo(this);
            }
        }
    }
}
