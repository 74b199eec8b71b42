// Stand-in for UnityEngine.Networking.DownloadHandlerAudioClip and UnityWebRequestMultimedia (Unity engine):
// a received WAV file becomes an AudioClip with the file's channels, frequency, length and samples.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string url;
        private readonly AudioType audioType;
        private AudioClip clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            this.url = url;
            this.audioType = audioType;
        }

        /// <summary>The received sound as a clip, or null (with an error logged) when it cannot be read.</summary>
        public AudioClip audioClip
        {
            get
            {
                if (clip == null && data != null) clip = Decode();
                return clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;

        private AudioClip Decode()
        {
            string name = Path.GetFileNameWithoutExtension(url);
            // Only WAV data is decoded in this stub, and only as PCM or 32-bit float. Unity also
            // decodes other audio types, such as OGG Vorbis and MP3.
            if (audioType == AudioType.WAV)
            {
                AudioClip wav = ReadWav(data, name);
                if (wav != null) return wav;
            }
            Debug.LogError($"Error: Cannot create FMOD::Sound instance for clip \"{url}\" (the data is not a {audioType} file this stand-in reads)");
            return null;
        }

        /// <summary>Reads a RIFF WAVE file of PCM (8, 16, 24 or 32 bits) or 32-bit float samples.</summary>
        private static AudioClip ReadWav(byte[] bytes, string name)
        {
            if (bytes.Length < 12 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF" || Encoding.ASCII.GetString(bytes, 8, 4) != "WAVE")
            {
                return null;
            }
            int format = 0, channels = 0, frequency = 0, bits = 0;
            int pos = 12;
            while (pos + 8 <= bytes.Length)
            {
                string id = Encoding.ASCII.GetString(bytes, pos, 4);
                int size = BitConverter.ToInt32(bytes, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 16 <= bytes.Length)
                {
                    format = BitConverter.ToUInt16(bytes, body);
                    channels = BitConverter.ToUInt16(bytes, body + 2);
                    frequency = BitConverter.ToInt32(bytes, body + 4);
                    bits = BitConverter.ToUInt16(bytes, body + 14);
                    if (format == 0xFFFE && body + 26 <= bytes.Length) format = BitConverter.ToUInt16(bytes, body + 24);
                }
                else if (id == "data")
                {
                    if (channels <= 0 || frequency <= 0 || bits % 8 != 0 || bits == 0 || bits > 32) return null;
                    if (format != 1 && !(format == 3 && bits == 32)) return null;
                    int width = bits / 8;
                    int available = Math.Min(size < 0 ? int.MaxValue : size, bytes.Length - body);
                    int frames = available / (width * channels);
                    var samples = new float[frames * channels];
                    for (int i = 0; i < samples.Length; i++) samples[i] = Sample(bytes, body + i * width, width, format);
                    AudioClip result = AudioClip.Create(name, frames, channels, frequency, false);
                    result.SetData(samples, 0);
                    return result;
                }
                pos = body + size + (size & 1);
            }
            return null;
        }

        private static float Sample(byte[] bytes, int at, int width, int format)
        {
            switch (width)
            {
                case 1:
                    return (bytes[at] - 128) / 128f;
                case 2:
                    return BitConverter.ToInt16(bytes, at) / 32768f;
                case 3:
                    return ((bytes[at] | bytes[at + 1] << 8 | (sbyte)bytes[at + 2] << 16)) / 8388608f;
                default:
                    return format == 3 ? BitConverter.ToSingle(bytes, at) : BitConverter.ToInt32(bytes, at) / 2147483648f;
            }
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType));
    }
}
