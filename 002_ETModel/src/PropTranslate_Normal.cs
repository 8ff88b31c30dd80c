/*
 * Records the first collision only and adds no movement of its own.
 */
using UnityEngine;

namespace ETModel
{
    public class PropTranslate_Normal : PropTranslate
    {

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
		}
	}
}
