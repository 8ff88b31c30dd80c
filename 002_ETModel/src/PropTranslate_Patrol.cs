/*
 * Pushes a prop around a looped list of points taken from transforms at Start, pausing delay
 * seconds at each one; a point counts as reached within 0.3 units, which also stops the body and
 * restarts the pause.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ETModel
{
    public class PropTranslate_Patrol : PropTranslate
    {
        public int currentIndex = 0;
		[BoxGroup("目标数组"), GUIColor(0.5f, 1, 1, 1)]
		public Transform[] initPathArr;
		public Vector3[] pathArr;
		[Range(0, 3), BoxGroup("停滞时间"), GUIColor(0.5f, 1, 1, 1)]
		public float delay = 0.5f;
		[BoxGroup("力的大小"), GUIColor(0.5f, 1, 1, 1)]
		[Range(0, 500)]
		public float force = 10;
		private float timer;
		private void Start()
		{
			// Empty slots in initPathArr leave their point at the zero vector.
			pathArr = new Vector3[initPathArr.Length];
			for (int i = 0; i < initPathArr.Length; i++)
			{
				if (initPathArr[i])
				{
					pathArr[i] = initPathArr[i].position;
				}
			}
			currentIndex = 0;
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
			timer += Time.fixedDeltaTime;
			if (ShouldTranslate() && rb && pathArr.Length != 0 && timer > this.delay)
			{
				var dest = pathArr[currentIndex];
				if ((dest - transform.position).magnitude <  0.3f)
				{
					currentIndex += 1;
					if (currentIndex > pathArr.Length - 1)
					{
						currentIndex = 0;
					}
					dest = pathArr[currentIndex];
					rb.velocity = Vector2.zero;
					timer = 0;
				}
				var dir = (dest - transform.position).normalized;
				// The push fades as speed nears force: with force 10, mass 1, step 0.02 and speed
				// 4, it is 10 × 0.02 × 6 = 1.2 toward the point.
				rb.AddForce(dir* rb.mass * this.force * Time.fixedDeltaTime * (this.force - rb.velocity.magnitude));
			}
		}
	}
}
