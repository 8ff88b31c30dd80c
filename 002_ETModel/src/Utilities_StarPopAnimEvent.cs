/*
 * Animation event handlers that play star sounds through the scene's AudioComponent. Both do
 * nothing while Mute is set or when the scene has no AudioComponent.
 */
using ETModel;
using UnityEngine;

namespace ETModel
{
    public class Utilities_StarPopAnimEvent : MonoBehaviour
    {
        public bool Mute { get; set; }

        public void PlayGood(int id)
        {
            if (Mute) return;

            if (Game.Scene.GetComponent<AudioComponent>(out var music))
            {
                // Pitch rises 0.3 per star: id 1 gives 0.7, id 2 gives 1.0 and id 3 gives 1.3.
                var pitch = 0.7f + (id - 1) * 0.3f;
                music.TryPlay("GetStars", pitch: pitch);
            }
        }
        
        public void PlayBad()
        {
            if (Mute) return;
            if (Game.Scene.GetComponent<AudioComponent>(out var music))
            {
                // A missed star always plays at the lowest pitch, 0.7.
                music.TryPlay("NotGetStars", pitch: 0.7f);
            }
        }
    }
}
