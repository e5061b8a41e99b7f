// Stand-in for UnityEngine.AudioSource, AudioClip and AudioSettings (Unity engine, not available here): silent playback that lasts the clip's length in simulated time.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_time, m_delay;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float pan { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return m_time; } }
        public bool isPlaying { get { return m_playing; } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            m_playing = clip != null;
            m_time = 0f;
            m_delay = delay;
        }
        public void Stop() { m_playing = false; m_time = 0f; }

        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() { Stop(); }
        internal override bool Ticks { get { return true; } }

        internal override void Tick(float d)
        {
            if (!m_playing) return;
            if (m_delay > 0f)
            {
                m_delay -= d;
                if (m_delay > 0f) return;
                d = -m_delay;
                m_delay = 0f;
            }
            m_time += d * Math.Abs(pitch);
            float len = clip != null ? clip.length : 0f;
            if (m_time < len) return;
            if (loop && len > 0f) m_time %= len;
            else Stop();
        }
    }

    /// <summary>
    /// Here dspTime follows simulated frame time, and the sample rate and buffer sizes are fixed,
    /// unlike Unity, where they come from the audio output device.
    /// </summary>
    public static class AudioSettings
    {
        public static double dspTime { get { return EngineHost.s_time; } }
        public static int outputSampleRate { get { return 44100; } }
        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers) { bufferLength = 1024; numBuffers = 4; }
    }
}
