using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ETModel
{
    /// <summary>
    /// Plays the game's named clips. Each name gets one AudioSource of its own on this component's
    /// GameObject, so TryGetAudioSource hands back the very source TryPlay started and Pause or
    /// Stop act on it. Clips are loaded once through Addressables by their address (the name);
    /// all known clips are requested in Awake so they are ready before the menu music starts.
    /// Names starting with "Music" loop; every other clip plays once.
    /// </summary>
    public class AudioComponent : EtComponent
    {
        public const string HitSound = "PropHit";
        public const string EnegySliderSound = "EnegySlider";
        public const string StrengthSliderSound = "StrengthSlider";

        /// <summary>
        /// Every clip name the game plays, loaded in Awake.
        /// </summary>
        private static readonly string[] clipNames =
        {
            "MusicMenuBg", "MusicBg", "GameWin", "GameLose", "UI_Normal", "Item_Star", "BlackHoleHit",
            "GetStars", "NotGetStars", HitSound, EnegySliderSound, StrengthSliderSound,
        };

        private readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
        private readonly Dictionary<string, AsyncOperationHandle<AudioClip>> handles = new Dictionary<string, AsyncOperationHandle<AudioClip>>();
        /// <summary>
        /// Names whose clip could not be loaded; TryPlay returns false for them.
        /// </summary>
        private readonly HashSet<string> missing = new HashSet<string>();
        /// <summary>
        /// Names asked to play while their clip was still loading.
        /// </summary>
        private readonly HashSet<string> wanted = new HashSet<string>();

        public void Awake()
        {
            foreach (var clipName in clipNames)
            {
                GetSource(clipName);
            }
        }

        public override void Dispose()
        {
            foreach (var handle in handles.Values)
            {
                Game.AAComponent?.Release(handle);
            }
            handles.Clear();
            sources.Clear();
            missing.Clear();
            wanted.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Plays the named clip at the given pitch and volume. With restart true the clip starts
        /// over even if it is already playing (one-shot sounds, and the menu music, which begins
        /// again each time the menu opens). With restart false a clip that is playing carries on
        /// and a paused one resumes, so the level music runs on across retries and picks up where
        /// the menu paused it; a stopped one starts again. A clip still loading starts once it
        /// has loaded. Returns false only for a clip that could not be loaded.
        /// </summary>
        public bool TryPlay(string name, bool restart = true, float pitch = 1, float volume = 1)
        {
            if (missing.Contains(name))
            {
                return false;
            }

            var source = GetSource(name);
            source.pitch = pitch;
            source.volume = volume;
            if (source.clip == null)
            {
                // Played when the load completes; a later TryPlay before that only updates pitch
                // and volume.
                wanted.Add(name);
                return true;
            }

            Play(source, restart);
            return true;
        }

        /// <summary>
        /// The source kept for a known clip name, the one TryPlay plays on; false for an unknown name.
        /// </summary>
        public bool TryGetAudioSource(string name, out AudioSource audioSource)
        {
            return sources.TryGetValue(name, out audioSource) && audioSource;
        }

        /// <summary>
        /// Hit sound whose pitch climbs with the combo: 1 at combo 0, +0.05 per combo, at most 2
        /// (combo 20 and above).
        /// </summary>
        public void PlayHitSound(int combo)
        {
            TryPlay(HitSound, true, 1 + 0.05f * Mathf.Clamp(combo, 0, 20));
        }

        /// <summary>
        /// Energy slider tick whose pitch follows the fill ratio: 0.8 empty to 1.5 full.
        /// </summary>
        public void PlayEnegySliderSound(float ratio)
        {
            TryPlay(EnegySliderSound, true, Mathf.Lerp(0.8f, 1.5f, Mathf.Clamp01(ratio)));
        }

        /// <summary>
        /// Strength slider tick whose pitch follows the strength: 0.5 at 0 to 1.5 at 1.
        /// </summary>
        public void PlayStrengthSliderSound(float value)
        {
            TryPlay(StrengthSliderSound, true, Mathf.Lerp(0.5f, 1.5f, Mathf.Clamp01(value)));
        }

        private static void Play(AudioSource source, bool restart)
        {
            if (restart)
            {
                source.Stop();
                source.Play();
                return;
            }

            if (source.isPlaying)
            {
                return;
            }

            // Resumes a paused source; a stopped one does not resume and is started instead.
            source.UnPause();
            if (!source.isPlaying)
            {
                source.Play();
            }
        }

        /// <summary>
        /// The name's source, made (and its clip load started) on first use.
        /// </summary>
        private AudioSource GetSource(string name)
        {
            if (sources.TryGetValue(name, out var source))
            {
                return source;
            }

            source = GameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = name.StartsWith("Music");
            sources.Add(name, source);

            var handle = Game.AAComponent.LoadAsset<AudioClip>(name);
            handles.Add(name, handle);
            handle.Completed += x =>
            {
                if (!source)
                {
                    return;
                }

                if (x.Result == null)
                {
                    Log.Error($"AudioComponent: no clip \"{name}\"");
                    missing.Add(name);
                    wanted.Remove(name);
                    return;
                }

                source.clip = x.Result;
                if (wanted.Remove(name))
                {
                    Play(source, true);
                }
            };
            return source;
        }

        [ObjectSystem]
        private class AwakeSys : AwakeSystem<AudioComponent>
        {
            public override void Awake(AudioComponent self)
            {
                self.Awake();
            }
        }
    }
}
