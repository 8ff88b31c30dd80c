/*
 * Fades a list of sprites in and out forever, each on its own staggered DOTween loop. Start hides
 * every sprite, waits delay seconds, then starts the loops. OnDestroy kills every sequence
 * recorded in sequenceList.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UniRx.Async;

namespace ETModel
{
    public class PropEndAnim : MonoBehaviour
    {
        public List<SpriteRenderer> spriteRendererList;
        public List<Sequence> sequenceList;
        public float delay = 0f;

        private void OnDestroy()
        {
            // Null entries are skipped; every other recorded sequence is killed so no tween keeps
            // driving destroyed renderers.
            foreach (Sequence sequence in sequenceList )
            {
                if (null == sequence) continue;
                TweenExtensions.Kill(sequence);
            }

            sequenceList.Clear();
        }
        
        public async void Start()
        {
            sequenceList = new List<Sequence>();
            foreach (var spriteRenderer in spriteRendererList )
            {
                spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
            }

            await UniTask.Delay(TimeSpan.FromSeconds(delay));
            // Destroyed while waiting: OnDestroy has already killed what there was.
            if (!this) return;

            // The list is walked from last to first, so the final sprite pulses first; each next
            // one starts 0.3 s later.
            for (var i = spriteRendererList.Count-1; i >= 0; i--)
            {
                var spriteRenderer = spriteRendererList[i];
                var sequence = DOTween.Sequence();
                
                sequenceList.Add(sequence);

                // One cycle is a 1.8 s fade to opaque plus 1.8 s back to clear, 3.6 s in all; -1
                // repeats it without end.
                sequence.Append(spriteRenderer.DOFade(1f , 1.8f))
                    .Append(spriteRenderer.DOFade(0f , 1.8f))
                    .SetLoops(-1);


                await UniTask.Delay(TimeSpan.FromSeconds(0.3f));
                // Stops adding sequences if the object was destroyed during the 0.3 s gap.
                if (!this) return;
            }

        }
        
    }
}
