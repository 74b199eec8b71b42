// Stand-in for UnityEngine.AudioClip and AudioType (Unity engine): a clip of a number of samples per
// channel at a frequency, which gives its length; its sample data (silence until set) is kept in memory.
using System;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        AIFF = 2,
        MPEG = 13,
        OGGVORBIS = 14,
        WAV = 20,
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] private int m_Samples;
        [SerializeField] private int m_Channels = 1;
        [SerializeField] private int m_Frequency = 44100;
        /// <summary>Interleaved samples; null while the clip is silent, so long blank clips cost nothing.</summary>
        [SerializeField] private float[] m_Data;

        private AudioClip()
        {
            name = "";
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                m_Samples = lengthSamples,
                m_Channels = channels,
                m_Frequency = frequency,
            };
        }

        /// <summary>The length in seconds: samples per channel over frequency.</summary>
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

        /// <summary>The number of samples per channel.</summary>
        public int samples => m_Samples;

        public int channels => m_Channels;

        public int frequency => m_Frequency;

        /// <summary>Fills data with interleaved samples from the sample frame offsetSamples on; zeros past the end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * m_Channels;
            int total = m_Samples * m_Channels;
            for (int i = 0; i < data.Length; i++)
            {
                int source = start + i;
                data[i] = m_Data != null && source < total ? m_Data[source] : 0f;
            }
            return true;
        }

        /// <summary>Writes interleaved samples from the sample frame offsetSamples on, as far as the clip goes.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            int total = m_Samples * m_Channels;
            if (m_Data == null) m_Data = new float[total];
            int start = offsetSamples * m_Channels;
            int count = Math.Max(0, Math.Min(data.Length, total - start));
            Array.Copy(data, 0, m_Data, start, count);
            return true;
        }
    }
}
