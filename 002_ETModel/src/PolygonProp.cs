/*
 * Polygon-shaped prop whose collision response and per-physics-step work go through the attached
 * PropTranslate mover. Setup reuses PropP.InitBySettings. When isRndSize is set, it then gives the
 * sprite a random square size, while the PolygonCollider2D shape is left as authored.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 多边形道具
    /// </summary>
    [RequireComponent(typeof(PolygonCollider2D))]
    public class PolygonProp : PropP
    {
        [TabGroup("大小")]
        [PropertyTooltip("随机大小范围")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 randomSize = new Vector2(5, 12);

        private PolygonCollider2D polygonCollider;

        protected override void Awake()
        {
            base.Awake();
            polygonCollider = GetComponent<PolygonCollider2D>();
        }

        /// <summary>
        /// 碰撞到球体并不会立刻消失
        /// </summary>
        public override void OnCollided()
        {
            // This guard on isCollided means the bonus, the UI hiding and the mover's collision
            // response run only for the first contact.
            if (isCollided)
            {
                return;
            }
            isCollided = true;
            GetBonus();
            canvas?.gameObject.SetActive(false);
            moveSprite?.gameObject.SetActive(false);
            moveType.OnCollided();
        }

        public override void OnFixedUpdate()
        {
            moveType.OnFixedUpdate();
        }

        public override bool InitBySettings()
        {
            if (base.InitBySettings())
            {
                if (isRndSize)
                {
                    // A value drawn between randomSize.x and randomSize.y is used for both width
                    // and height.
                    float val = Random.Range(randomSize.x, randomSize.y);
                    if (polygonCollider)
                    {
                        spriteRenderer.size = new Vector2(val, val);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
