// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener) and UnityEngine.Audio (AudioMixer,
// AudioMixerGroup, AudioMixerSnapshot), headless: nothing sounds. The components keep what is set on them;
// AudioSource plays for its clip's length (and on becoming active when playOnAwake) (until Stop when the clip has no length or loops) and keeps a
// record of what it was asked to play (Played: not a Unity API) for tests to check.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{



    public sealed class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency = 44100;
        int m_Channels = 1;
        float[] m_Data;

        public float length { get { return m_Frequency == 0 ? 0f : (float)m_Samples / m_Frequency; } }
        public int samples { get { return m_Samples; } }
        public int frequency { get { return m_Frequency; } }
        public int channels { get { return m_Channels; } }


        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, m_Data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) m_Data = new float[m_Samples * m_Channels];
            Array.Copy(data, 0, m_Data, offsetSamples * m_Channels, Math.Min(data.Length, m_Data.Length - offsetSamples * m_Channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) return false;
            Array.Copy(m_Data, offsetSamples * m_Channels, data, 0, Math.Min(data.Length, m_Data.Length - offsetSamples * m_Channels));
            return true;
        }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public sealed class AudioSource : AudioBehaviour
    {
        /// <summary>What a play call asked for (not a Unity API): the clip, whether as a one-shot, and when.</summary>
        public struct PlayRecord
        {
            public AudioClip clip;
            public bool oneShot;
            public float volume;
            public float time;
        }

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool bypassEffects;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public int priority = 128;
        public float panStereo;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] float m_Start;
        [NonSerialized] float m_PausedAt;
        [NonSerialized] public readonly List<PlayRecord> Played = new List<PlayRecord>();

        float Now { get { return Time.unscaledTime; } }

        /// <summary>True from Play until Stop, or until the clip's length has passed (a looped clip plays on).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                // A source with no clip counts as playing here until Stop, while Unity does not
                // start playback when Play is called without a clip.
                if (loop || clip == null || clip.length <= 0f) return true;
                if ((Now - m_Start) * Math.Abs(pitch) >= clip.length)
                {
                    m_Playing = false;
                    return false;
                }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = ((m_Paused ? m_PausedAt : Now) - m_Start) * Math.Abs(pitch);
                return clip != null && clip.length > 0f && loop ? t % clip.length : t;
            }
            set { m_Start = Now - value / Math.Max(Math.Abs(pitch), 1e-6f); }
        }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(time * clip.frequency); }
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        /// <summary>Plays the clip when the source comes alive or is enabled (playOnAwake); stops when disabled, as Unity does.</summary>
        internal override void OnHostEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        internal override void OnHostDisable() { Stop(); }

        public void Play() { PlayAt(0f); }
        public void Play(ulong delay) { PlayAt(delay / 44100f); }
        public void PlayDelayed(float delay) { PlayAt(delay); }

        void PlayAt(float delay)
        {
            m_Playing = true;
            m_Paused = false;
            m_Start = Now + delay;
            Played.Add(new PlayRecord { clip = clip, oneShot = false, volume = volume, time = Now });
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Played.Add(new PlayRecord { clip = clip, oneShot = true, volume = volume * volumeScale, time = Now });
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Now;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start += Now - m_PausedAt;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip == null ? 0f : clip.length);
        }
    }

}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();
        readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        /// <summary>The snapshot last transitioned to (not a Unity API).</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        /// <summary>
        /// Any name is stored and accepted with true, whereas Unity returns false for a parameter
        /// the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_Params[name] = value;
            return true;
        }

        /// <summary>The value last set; false for a parameter never set (none is exposed headless).</summary>
        public bool GetFloat(string name, out float value)
        {
            return m_Params.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name) { return m_Params.Remove(name); }

        /// <summary>
        /// An unknown name makes and keeps a new snapshot, so this never returns null, unlike
        /// Unity, which returns null when the mixer has no snapshot of that name.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot s;
            if (!m_Snapshots.TryGetValue(name, out s))
            {
                s = new AudioMixerSnapshot { name = name, audioMixer = this };
                m_Snapshots[name] = s;
            }
            return s;
        }

        /// <summary>
        /// Always returns exactly one group, made and kept on first request, even for a path that
        /// matches nothing; Unity returns only the groups whose path matches, which can be an empty
        /// array.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = subPath ?? "";
            AudioMixerGroup g;
            if (!m_Groups.TryGetValue(key, out g))
            {
                g = new AudioMixerGroup { name = key.Length == 0 ? "Master" : key.Substring(key.LastIndexOf('/') + 1), audioMixer = this };
                m_Groups[key] = g;
            }
            return new[] { g };
        }

        /// <summary>Headless, the heaviest-weighted snapshot becomes the current one at once.</summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            int best = -1;
            for (int i = 0; i < snapshots.Length; i++)
            {
                if (best < 0 || weights[i] > weights[best]) best = i;
            }
            if (best >= 0) CurrentSnapshot = snapshots[best];
        }
    }

    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>
        /// The snapshot becomes current at once and timeToReach is ignored, unlike Unity, which
        /// blends toward it over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.CurrentSnapshot = this;
        }
    }
}
