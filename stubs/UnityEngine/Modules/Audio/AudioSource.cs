// Stand-in for Unity's AudioSource (UnityEngine): plays clips on a clock of its own, with no
// sound. The clock runs in unscaled time times `pitch` while the source is not paused; a clip
// that does not loop ends after its length on that clock (length / pitch seconds). isPlaying is
// true while the clip is still sounding. With playOnAwake the clip starts when the source is
// enabled.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private float m_Pitch = 1;

        [SerializeField]
        private float m_Volume = 1;

        // The source's playback clock: seconds of sound played, held while paused.
        [NonSerialized]
        private float _clockBase;

        [NonSerialized]
        private float _runningSince = float.NaN;

        [NonSerialized]
        private bool _paused;

        // Clock reading when the clip started (NaN when the clip is not playing).
        [NonSerialized]
        private float _clipStart = float.NaN;

        public AudioClip clip { get; set; }

        // Plays the clip when the source is enabled.
        public bool playOnAwake { get; set; } = true;

        public bool loop { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                Rebase();
                m_Pitch = value;
            }
        }

        // Seconds into the clip.
        public float time
        {
            get
            {
                if (float.IsNaN(_clipStart) || clip == null)
                {
                    return 0;
                }
                float t = Clock() - _clipStart;
                if (loop)
                {
                    return clip.length > 0 ? t % clip.length : 0;
                }
                return Mathf.Min(t, clip.length);
            }
        }

        public bool isPlaying
        {
            get
            {
                if (_paused)
                {
                    return false;
                }
                return ClipSounding(Clock());
            }
        }

        // Starts the clip from its beginning.
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            Run();
            _clipStart = Clock();
        }

        public void Pause()
        {
            Rebase();
            _runningSince = float.NaN;
            _paused = true;
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _runningSince = Time.realtimeSinceStartup;
            }
        }

        public void Stop()
        {
            _clipStart = float.NaN;
            _paused = false;
            Rebase();
            _runningSince = float.NaN;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        private bool ClipSounding(float now)
        {
            if (float.IsNaN(_clipStart) || clip == null)
            {
                return false;
            }
            return loop || now - _clipStart < clip.length;
        }

        // Makes the clock run (a paused source resumes).
        private void Run()
        {
            _paused = false;
            if (float.IsNaN(_runningSince))
            {
                _runningSince = Time.realtimeSinceStartup;
            }
        }

        private float Clock()
        {
            if (float.IsNaN(_runningSince))
            {
                return _clockBase;
            }
            return _clockBase + (Time.realtimeSinceStartup - _runningSince) * Mathf.Abs(m_Pitch);
        }

        // Folds the time run so far into the base, so a pitch change applies from now on.
        private void Rebase()
        {
            if (!float.IsNaN(_runningSince))
            {
                _clockBase = Clock();
                _runningSince = Time.realtimeSinceStartup;
            }
        }
    }
}
