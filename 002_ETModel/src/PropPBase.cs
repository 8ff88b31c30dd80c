/*
 * Abstract base for props. It holds the shared UI, rarity and mover references and declares the
 * collision, per-step and removal hooks that subclasses fill in. A trigger contact with an object
 * tagged BlackHole asks the scene's PropComponent to remove the prop.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel
{
    /// <summary>
    /// 道具
    /// </summary>
    public abstract class PropPBase : MonoBehaviour
    {
        [BoxGroup("触发类型配置")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public ETriggerType triggerType;

        public abstract Color     mainColor      { get; }
        public          Canvas    canvas;
        public          Text      bonusAmountText;
        public          SpriteRenderer moveSprite;
        public EItemRarityType generatedRarityType;
        public PropTranslate moveType;
        public GameObject              followItem;
        public bool                    toRemove;

        public abstract void OnFixedUpdate();

        public abstract void OnCollided();

        public abstract void OnRemoveFromLast();

        /// <summary>
        /// Adds no reward itself; it only makes the player's current weapon refresh its data. It
        /// does nothing when there is no PlayerEt or no current weapon.
        /// </summary>
        protected virtual void GetBonus()
        {
            var playerEt = Game.UnitComponent.GetEntity<PlayerEt>();
            if (playerEt)
            {
                var playerUnit = PlayerUnitEt.instance;
                var weapon     = playerUnit.CurWeapon;
                if (weapon)
                {
                    weapon.OnWeaponUnitDataChange();
                }
            }
        }

        protected virtual void FixedUpdate()
        {
            // Places the canvas on the prop, or 2 units to its right when the mover is a
            // stretching one.
            if (!(moveType is PropTranslate_Stretch))
            {
                canvas.transform.position = this.transform.position;
            }
            else
            {
                canvas.transform.position = this.transform.position + new Vector3(2, 0, 0);
            }
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            PropComponent propComponent;
            if (collision.CompareTag("BlackHole") && Game.Scene.GetComponent(out propComponent))
            {
                propComponent.RemoveProp(this);
            }
        }
    }
}
