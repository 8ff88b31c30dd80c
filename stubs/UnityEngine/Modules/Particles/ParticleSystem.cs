// Stand-in for Unity's ParticleSystem (UnityEngine): emits nothing; it keeps whether it plays,
// on the scaled clock. After Play it is alive for `duration` seconds; Stop ends it at once.
// With playOnAwake it starts when its object becomes active. The `withChildren` forms include
// the particle systems of the children, as in Unity.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Seconds one play lasts.
        public float duration = 5;

        public bool playOnAwake = true;

        [NonSerialized]
        private bool _playing;

        [NonSerialized]
        private float _playStart;

        // The colour new particles start with.
        public Color startColor { get; set; } = Color.white;

        public bool isPlaying
        {
            get { return _playing && Time.time - _playStart < duration; }
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (system.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = true;
                system._playStart = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system._playing = false;
            }
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play(false);
            }
        }

        // Deactivating the object clears its particles.
        private void OnDisable()
        {
            _playing = false;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }
}
