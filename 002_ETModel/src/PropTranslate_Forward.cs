/*
 * Drives a prop in a straight line at localAngle from its own x axis, turned by the prop's current
 * rotation, for duration seconds while ShouldTranslate allows it.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ETModel
{
    public class PropTranslate_Forward : PropTranslate
    {
		[Range(0,360), BoxGroup("相对x轴角度"), GUIColor(0.5f, 1, 1, 1)]
		public float localAngle;
		[Range(0,20), BoxGroup("持续时间"), GUIColor(0.5f, 1, 1, 1)]
		public float duration;
		private float timer;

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
			if (ShouldTranslate() && rb && timer < duration)
			{
				timer += Time.deltaTime;
				var dir = new Vector2(Mathf.Cos(localAngle * Mathf.Deg2Rad), Mathf.Sin(localAngle * Mathf.Deg2Rad)).normalized;
				Debug.DrawLine(transform.position, (Vector2)transform.position + 3 * dir);
				dir = transform.rotation * dir;
				// Speed is given per fixed step: speed 50 with a 0.02 s step gives a velocity of 1
				// unit per second.
				rb.velocity = dir * speed * Time.fixedDeltaTime;
			}
		}

		[Range(0, 500), BoxGroup("速度"), GUIColor(0.5f, 1, 1, 1)]
		public float speed = 50;
	}
}
