using System.Collections;
using UnityEngine;

namespace PrivaNia.Audio
{
    /// <summary>
    /// Crossfades background music between two child AudioSources. Only one manager is kept per
    /// scene, and a persistent one wins over a newly loaded one.
    /// </summary>
    public class BGMusicSceneManager : MonoBehaviour
    {
        // Exposes a Singleton only for this scene
        public static BGMusicSceneManager sceneInstance;

        [SerializeField] private bool isScenePersistance = false;
        [SerializeField] private AudioSceneSettings bgMusicSceneSettings;
        [SerializeField] private AudioClipList musicList;

        private AudioSource currentTrack;
        private AudioSource nextTrack;

        private void Awake()
        {
            // A second manager is resolved here: the one marked persistent survives, otherwise the
            // newest one replaces the old one.
            if (sceneInstance != null && sceneInstance != this)
            {
                if (sceneInstance.isScenePersistance)
                {
                    // If the one that exists is persistent, then destroy this one
                    Destroy(gameObject);
                    return;
                }
                else
                {
                    // If the one that exists is not persistent, then destroy that one
                    // immediately and replace it by this one
                    DestroyImmediate(sceneInstance.gameObject);
                    sceneInstance = this;
                    if (isScenePersistance)
                    {
                        DontDestroyOnLoad(gameObject);
                    }
                }
            }
            else
            {
                sceneInstance = this;

                if (isScenePersistance)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }

            // Both sources start at volume zero and looping. The crossfade raises the next one
            // from silence, and a scene track keeps repeating until it is replaced.
            if (!currentTrack)
            {
                GameObject source = new GameObject("Current Track");

                currentTrack = source.AddComponent<AudioSource>();
                currentTrack.volume = 0.0f;
                currentTrack.playOnAwake = false;
                currentTrack.loop = true;
                currentTrack.outputAudioMixerGroup = bgMusicSceneSettings.AudioMixerGroup;

                // Parenting the sources under this object means they follow it through
                // DontDestroyOnLoad or get destroyed along with it.
                source.transform.SetParent(transform);
            }

            if (!nextTrack)
            {
                GameObject source = new GameObject("Next Track");

                nextTrack = source.AddComponent<AudioSource>();
                nextTrack.volume = 0.0f;
                nextTrack.playOnAwake = false;
                nextTrack.loop = true;
                nextTrack.outputAudioMixerGroup = bgMusicSceneSettings.AudioMixerGroup;

                source.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// Starts a crossfade to the clip named trackName from musicList. An unknown or empty name
        /// fades to silence, which is what StopTrack relies on.
        /// </summary>
        public void PlayTrack(string trackName, bool syncMusicTime = false)
        {
            // Try to find the track in the list of musics
            var clip = musicList.Clips.Find(x => x && x.name == trackName);
            if (clip)
            {
                // If the track of that name is already playing, no need to
                // assign the audio clip again to the next track; a fade still
                // running away from it is stopped
                if (currentTrack.isPlaying && currentTrack.clip.name == clip.name)
                {
                    StopAllCoroutines();
                    currentTrack.volume = 1.0f;
                    nextTrack.Stop();
                    return;
                }

                nextTrack.clip = clip;
                nextTrack.volume = 0.0f;

                if (syncMusicTime)
                {
                    // Time is carried over only when the two clips have the same length (within
                    // 0.001 s). Otherwise the start position could fall past the end of the new
                    // clip.
                    if (currentTrack.isPlaying && System.Math.Abs(currentTrack.clip.length - nextTrack.clip.length) < 0.001d)
                    {
                        nextTrack.time = currentTrack.time;
                    }
                    else
                    {
                        nextTrack.time = 0.0f;
                    }
                }
                else
                {
                    nextTrack.time = 0.0f;
                }

                nextTrack.Play();

                // Stopping any running fade first keeps two coroutines from writing the same
                // volumes at once. A new request restarts the fade from its beginning.
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
            else
            {
                // track do not exist, playing silence
                nextTrack.clip = null;
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
        }

        public void StopTrack()
        {
            // An empty name matches no clip, so this fades the current track out to silence.
            PlayTrack("", false);
        }

        /// <summary>
        /// Fades the next track in and the current one out over CrossFadeDuration seconds, shaped
        /// by the two settings curves. The curves receive 0→1 and 1→0 respectively. For example,
        /// with a 2 s duration, 0.5 s in passes 0.25 to the fade-in curve and 0.75 to the fade-out
        /// curve.
        /// </summary>
        private IEnumerator CrossFade()
        {
            var time = 0.0f;

            // With a duration of zero or less the loop is skipped and the swap happens at once.
            while (time < bgMusicSceneSettings.CrossFadeDuration)
            {
                time += Time.deltaTime;

                nextTrack.volume = bgMusicSceneSettings.CrossFadeInBehaviour.Evaluate(Mathf.Lerp(0.0f, 1.0f, time / bgMusicSceneSettings.CrossFadeDuration));
                currentTrack.volume = bgMusicSceneSettings.CrossFadeOutBehaviour.Evaluate(Mathf.Lerp(1.0f, 0.0f, time / bgMusicSceneSettings.CrossFadeDuration));

                yield return null;
            }

            // cross fade complete, setting next track to current track

            currentTrack.Stop();
            // The current source takes over the next source's clip and play position, so the
            // audible track carries on without a jump after the fade.
            currentTrack.clip = nextTrack.clip;
            currentTrack.time = nextTrack.time;
            currentTrack.volume = 1.0f;

            // if assigned track is not null, then play it
            if (currentTrack.clip)
            {
                // When the clip is null (silence was requested), the current source stays stopped.
                currentTrack.Play();
            }

            // The next source is left stopped and silent, ready for the following request.
            nextTrack.Stop();
            nextTrack.volume = 0.0f;
        }
    }
}
