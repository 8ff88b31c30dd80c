/*
 * Rectangle prop that, after the shared PropP setup succeeds, gives its sprite and BoxCollider2D
 * the same width and height. Collisions are handled once: the reward UI is hidden first, then the
 * bonus is granted and the mover is notified.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 矩形道具
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class RectangleProp : PropP
    {
        [TabGroup("大小")]
        [PropertyTooltip("随机大小宽度范围")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 randomWidth = new Vector2(5, 12);
        [TabGroup("大小")]
        [PropertyTooltip("随机大小高度范围")]
        [GUIColor(0.5f, 1f, 1f, 1f)]
        public Vector2 randomHeight = new Vector2(3, 5);


        private BoxCollider2D boxCollider;

        protected override void Awake()
        {
            base.Awake();
            boxCollider = GetComponent<BoxCollider2D>();
        }

        public override bool InitBySettings()
        {
            if (base.InitBySettings())
            {
                //假设默认为横向(宽大高小)
                if (isRndSize)
                {
                    // Width and height are drawn independently; for example, 8 and 4 give an 8×4
                    // sprite and an 8×4 box.
                    float valX = Random.Range(randomWidth.x, randomWidth.y);
                    float valY = Random.Range(randomHeight.x, randomHeight.y);
                    if (boxCollider)
                    {
                        spriteRenderer.size = new Vector2(valX, valY);
                        boxCollider.size = new Vector2(valX, valY);
                    }
                }
                else
                {
                    // Without random size, the box still takes the sprite's authored size, so the
                    // hit area matches what is drawn.
                    boxCollider.size = spriteRenderer.size;
                }
                return true;
            }
            return false;
        }

        public override void OnCollided()
        {
            // isCollided stops later contacts from repeating the bonus.
            if (isCollided)
            {
                return;
            }
            isCollided = true;
            canvas?.gameObject.SetActive(false);
            moveSprite?.gameObject.SetActive(false);
            GetBonus();
            moveType.OnCollided();
        }

        public override void OnFixedUpdate()
        {
            moveType.OnFixedUpdate();
        }
    }
}
