/*
 * Keeps the prop spinning counter-clockwise at angularSpeed degrees per second while
 * ShouldTranslate allows it, after a small off-centre push at Start.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ETModel
{
    public class PropTranslate_Rotate : PropTranslate
    {
		[Range(0,360), BoxGroup("逆时针旋转速度"), GUIColor(0.5f, 1, 1, 1)]
		public float angularSpeed = 60;
        private void Start()
        {
			rb.AddForceAtPosition(Vector2.up * 10, Vector2.right);
		}

        public override void OnCollided()
        {
			if (isCollided)
			{
				return;
			}
			isCollided = true;
		}

		public override void OnFixedUpdate()
		{
			if (ShouldTranslate() && rb)
			{
				rb.angularVelocity = angularSpeed;
			}
		}
	}
}
