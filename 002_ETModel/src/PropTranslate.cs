/*
 * Abstract mover that sits on the same GameObject as a prop. It reads the trigger mode from the
 * prop found in Awake and gives subclasses a per-step check of whether to move.
 */
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 道具移动组件
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class PropTranslate:MonoBehaviour
    {
        public ETriggerType triggerType
        {
            get
            {
                // Needs prop, which Awake takes from the same GameObject.
                return prop.triggerType;
            }
        }

        public Rigidbody2D        rb;
        public PropPBase   prop;
        public bool            isCollided;

        protected virtual void Awake()
        {
            prop = GetComponent<PropPBase>();
            rb = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// 被触碰的时候调用的
        /// </summary>
        public abstract void OnCollided();

        protected bool ShouldTranslate()
        {
            // 一直 always moves, 默认触发 moves until collided and 默认不触发 moves only after a collision;
            // any other value stops movement.
            switch (triggerType)
            {
                case ETriggerType.一直:
                    return true;
                case ETriggerType.默认触发:
                    return !isCollided;
                case ETriggerType.默认不触发:
                    return isCollided;
            }
            return false;
        }

        public abstract void OnFixedUpdate();
    }
}
