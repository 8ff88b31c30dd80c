/*
 * Circle-shaped prop that sizes its sprite and CircleCollider2D together. Once
 * PropP.InitBySettings succeeds, it can pick a random diameter, and it then sets the collider
 * radius to half the sprite width. The first collision grants the bonus and hides the reward UI,
 * and each collision and physics step is then passed to the attached mover.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 圆形道具
    /// </summary>
    [RequireComponent(typeof(CircleCollider2D))]
    public class CircleProp : PropP
    {
        [TabGroup("大小")]
        [PropertyTooltip("随机大小范围")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 randomSize = new Vector2(5, 12);

        private CircleCollider2D circleCollider;

        protected override void Awake()
        {
            base.Awake();
            circleCollider = GetComponent<CircleCollider2D>();
        }

        /// <summary>
        /// 碰撞到球体并不会立刻消失
        /// </summary>
        public override void OnCollided()
        {
            // The isCollided flag means repeated contacts grant the bonus only once.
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
                    // One value is used for both axes, so the sprite stays square; for example, 10
                    // gives a 10×10 sprite and, below, a radius of 5.
                    float val = Random.Range(randomSize.x, randomSize.y);
                    if (circleCollider)
                    {
                        spriteRenderer.size = new Vector2(val, val);
                    }
                }
                circleCollider.radius = spriteRenderer.size.x/2;
                return true;
            }
            return false;
        }
    }
}
