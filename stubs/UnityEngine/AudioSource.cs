// Stand-in for UnityEngine.AudioSource (Unity engine): play state of a clip, its play time advancing
// with the frames until the clip's end (or round again when looping); no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        private bool playing;
        private float playTime;

        public AudioClip clip
        {
            get => m_audioClip;
            set
            {
                // Another clip ends what was playing.
                if (value == m_audioClip) return;
                m_audioClip = value;
                playing = false;
                playTime = 0f;
            }
        }

        /// <summary>Plays the clip whenever the source becomes enabled, as Unity does.</summary>
        public bool playOnAwake
        {
            get => m_PlayOnAwake;
            set => m_PlayOnAwake = value;
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        /// <summary>Kept within 0..1, as Unity keeps it.</summary>
        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get => m_OutputAudioMixerGroup;
            set => m_OutputAudioMixerGroup = value;
        }

        public bool isPlaying => playing && isActiveAndEnabled;

        /// <summary>The play position in seconds, within the clip.</summary>
        public float time
        {
            get => playTime;
            set => playTime = m_audioClip == null ? 0f : Mathf.Clamp(value, 0f, m_audioClip.length);
        }

        /// <summary>Not Unity's: the clip last given to PlayOneShot (one-shots do not change isPlaying).</summary>
        public AudioClip lastOneShotClip { get; private set; }

        /// <summary>Plays from the current time (the start after Stop or the end); a playing source starts over.</summary>
        public void Play()
        {
            if (m_audioClip == null || !isActiveAndEnabled) return;
            if (playing || playTime >= m_audioClip.length) playTime = 0f;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            playTime = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShotClip = clip;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (!playing) return;
            playTime += Time.unscaledDeltaTime;
            float length = m_audioClip.length;
            if (playTime < length) return;
            if (m_Loop && length > 0f)
            {
                playTime %= length;
            }
            else
            {
                Stop();
            }
        }
    }
}
