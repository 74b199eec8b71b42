// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): plays a URL's video as play state and a
// clock that advances with the frames, raising started, seekCompleted, loopPointReached and errorReceived;
// no picture or sound is made. A local MP4's length is read from its header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        [SerializeField] private string m_Url = "";
        [SerializeField] private bool m_Looping;
        private double videoLength;
        private double clock;
        private bool playing;
        private bool startPending;
        private bool seekPending;
        private readonly Dictionary<ushort, bool> mutedTracks = new Dictionary<ushort, bool>();

        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;

        public string url
        {
            get => m_Url;
            set => m_Url = value;
        }

        /// <summary>
        /// The video's length in seconds. The player's part: the length of a URL video whose file
        /// is not a readable local MP4 (a remote one) is what is set here; 0 means not known, and
        /// such a video plays on without an end.
        /// </summary>
        public double length
        {
            get => videoLength;
            set => videoLength = value;
        }

        public bool isPlaying => playing;

        /// <summary>The play position in seconds; setting it seeks, and seekCompleted follows on the next frame.</summary>
        public double time
        {
            get => clock;
            set
            {
                clock = Math.Max(0.0, videoLength > 0 ? Math.Min(value, videoLength) : value);
                seekPending = true;
            }
        }

        public double clockTime => clock;

        /// <summary>
        /// Opens the URL and plays; started follows on the next frame. A local file that cannot be
        /// read raises errorReceived instead.
        /// </summary>
        public void Play()
        {
            if (string.IsNullOrEmpty(m_Url) || playing) return;
            string path = LocalPath(m_Url);
            if (path != null)
            {
                if (!File.Exists(path))
                {
                    errorReceived?.Invoke(this, "Cannot read file " + m_Url);
                    return;
                }
                double fileLength = Mp4Length(path);
                if (fileLength > 0) videoLength = fileLength;
            }
            if (videoLength > 0 && clock >= videoLength) clock = 0.0;
            playing = true;
            startPending = true;
        }

        public void Pause()
        {
            playing = false;
            startPending = false;
        }

        public void Stop()
        {
            playing = false;
            startPending = false;
            seekPending = false;
            clock = 0.0;
        }

        public bool GetDirectAudioMute(ushort trackIndex) => mutedTracks.TryGetValue(trackIndex, out bool muted) && muted;

        public void SetDirectAudioMute(ushort trackIndex, bool mute) => mutedTracks[trackIndex] = mute;

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (seekPending)
            {
                seekPending = false;
                seekCompleted?.Invoke(this);
            }
            if (!playing) return;
            if (startPending)
            {
                startPending = false;
                started?.Invoke(this);
                return;
            }
            clock += Time.unscaledDeltaTime;
            if (videoLength > 0 && clock >= videoLength)
            {
                if (m_Looping)
                {
                    clock %= videoLength;
                }
                else
                {
                    clock = videoLength;
                    playing = false;
                }
                loopPointReached?.Invoke(this);
            }
        }

        /// <summary>The file a URL names on this machine (a path or a file: URL); null for other URLs.</summary>
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            return url.Contains("://") ? null : url;
        }

        /// <summary>The duration in the MP4 movie header (moov/mvhd), or 0 when the file has none.</summary>
        private static double Mp4Length(string path)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    long end = reader.BaseStream.Length;
                    while (reader.BaseStream.Position + 8 <= end)
                    {
                        long start = reader.BaseStream.Position;
                        long size = ReadUInt32(reader);
                        string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        if (size == 1) size = (long)ReadUInt64(reader);
                        else if (size == 0) size = end - start;
                        if (type == "moov")
                        {
                            // Step into the movie box, whose children follow its header.
                            end = start + size;
                            continue;
                        }
                        if (type == "mvhd")
                        {
                            int version = reader.ReadByte();
                            reader.ReadBytes(3);
                            reader.ReadBytes(version == 1 ? 16 : 8);
                            uint timescale = ReadUInt32(reader);
                            double duration = version == 1 ? ReadUInt64(reader) : ReadUInt32(reader);
                            return timescale > 0 ? duration / timescale : 0.0;
                        }
                        if (size < 8) return 0.0;
                        reader.BaseStream.Position = start + size;
                    }
                }
            }
            catch (IOException)
            {
            }
            return 0.0;
        }

        private static uint ReadUInt32(BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(4);
            return b.Length < 4 ? 0u : (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }

        private static ulong ReadUInt64(BinaryReader reader) => (ulong)ReadUInt32(reader) << 32 | ReadUInt32(reader);
    }
}
