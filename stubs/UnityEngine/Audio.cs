// Stand-in of Unity's audio (AudioSource, AudioClip, AudioListener), written for this project: no sound output here,
// so a source keeps its state (clip, volume, loop) and plays for the clip's length in time, silently. A source given a
// clip in the scene plays it as it becomes active (Unity's default Play On Awake).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int samples;
        int frequency;

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [NonSerialized] bool playing;
        [NonSerialized] float playStart, oneShotEnd, oneShotScale;
        [NonSerialized] AudioClip oneShot;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        public bool isPlaying => ClipPlaying || Time.unscaledTime < oneShotEnd;

        bool ClipPlaying => playing && m_Clip != null && (m_Loop || Time.unscaledTime < playStart + m_Clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = true;
            playStart = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + clip.length);
            (oneShot, oneShotScale) = (clip, volumeScale);
        }

        internal void PlayOnAwake()
        {
            if (m_Clip != null)
                Play();
        }

        // What would reach the speakers now: each clip playing, at its volume times the listener's
        internal string Sounding()
        {
            List<string> sounds = new List<string>();
            if (ClipPlaying)
                sounds.Add(m_Clip.name + (m_Loop ? " (loop)" : "") + " at " + (m_Volume * AudioListener.volume).ToString("0.##", CultureInfo.InvariantCulture));
            if (Time.unscaledTime < oneShotEnd)
                sounds.Add(oneShot.name + " at " + (m_Volume * oneShotScale * AudioListener.volume).ToString("0.##", CultureInfo.InvariantCulture));
            return sounds.Count == 0 ? "silent" : "plays " + string.Join(", ", sounds);
        }
    }
}

namespace UnityStandIn
{
    // The host's ear: what an audio source sounds now
    public static class Speakers
    {
        public static string Sounding(UnityEngine.AudioSource source) => source.Sounding();
    }
}
