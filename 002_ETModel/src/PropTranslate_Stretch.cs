/*
 * Grows and shrinks a sprite through a looped list of target sizes, tweening spriteRenderer.size
 * to each over duration seconds and waiting delay seconds once it is within 0.05 of the target.
 * The box collider follows the sprite each late update, with its left edge on the pivot so the
 * shape extends to the right.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
	[RequireComponent(typeof(RectangleProp))]
	[RequireComponent(typeof(BoxCollider2D))]
	public class PropTranslate_Stretch : PropTranslate
    {
		[BoxGroup("目标数组"), GUIColor(0.5f, 1, 1, 1)]
		public Vector2[] pathArr;
		public int currentIndex = 0;
		public SpriteRenderer spriteRenderer;
		public BoxCollider2D boxCollider;
		
		private Tween _tween;
		[Range(0, 3), BoxGroup("停滞时间"), GUIColor(0.5f, 1, 1, 1)]
		public float delay = 0.5f;
		[BoxGroup("持续时间"), GUIColor(0.5f, 1, 1, 1)]
		[Range(0, 5)]
		public float duration = 2;

		public Vector2 Size {
			get{
				return spriteRenderer.size;
			}
		}
		private void Start()
		{
			currentIndex = 0;
			spriteRenderer = GetComponent<SpriteRenderer>();
			boxCollider = GetComponent<BoxCollider2D>();
			StartCoroutine(Tween());
		}

        private void LateUpdate()
        {
			boxCollider.size = Size;
			// Half the width as offset puts the box from x 0 to x width: width 6 gives an offset
			// of 3.
			boxCollider.offset = new Vector2(Size.x / 2, 0);
		}

        IEnumerator Tween()
        {
			bool shouldNext = true;
            // The loop ends for good once ShouldTranslate is false or the body is missing, since
            // Start runs it only once.
            while (ShouldTranslate() && rb)
            {
				var dest = pathArr[currentIndex];
				if (shouldNext)
                {
					shouldNext = false;
					_tween?.Kill();
                    _tween = DOTween.To(() => Size,
						x => spriteRenderer.size = x,
						dest, duration);
				}
                if ((Size - dest).magnitude < 0.05f)
                {
					currentIndex += 1;
					if (currentIndex > pathArr.Length - 1)
                    {
						currentIndex = 0;
					}
					dest = pathArr[currentIndex];
					rb.velocity = Vector2.zero;
					shouldNext = true;
					yield return new WaitForSeconds(delay);
				}
				yield return null;
			}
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
		}
	}
}
