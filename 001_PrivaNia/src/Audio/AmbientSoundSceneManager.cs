/*
 * Keeps one ambient-sound manager per scene, or across scenes when marked persistent, and plays
 * looping clips through two child AudioSources routed to the mixer group from the settings asset.
 * The current source holds what is heard, and the next source is loaded with an incoming clip at
 * zero volume. The CrossFade coroutine shapes both volumes by the settings' curves, then hands the
 * clip and play position back to the current source. Every public play or stop call stops any
 * running fade first, so only one fade drives the volumes at a time.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.Audio
{
    public class AmbientSoundSceneManager : MonoBehaviour
    {
        /// <summary>
        /// Static slot through which other code reaches this manager; Awake decides which instance
        /// keeps it when a scene brings a second one.
        /// </summary>
        public static AmbientSoundSceneManager sceneInstance;

        /// <summary>
        /// When true, the holder of the slot survives scene loads and any later manager is dropped
        /// in Awake; when false, a later manager replaces it.
        /// </summary>
        [SerializeField] private bool isScenePersistance = false;
        [SerializeField] private AudioSceneSettings ambientSoundSceneSettings;

        /// <summary>
        /// Created in Awake as children of this object, so they move and are destroyed with it.
        /// </summary>
        private AudioSource currentAmbient, nextAmbient;

        private void Awake()
        {
            // Another manager already holds the slot: a persistent holder wins, otherwise the old
            // one is destroyed at once so the newcomer can take over.
            if (sceneInstance != null && sceneInstance != this)
            {
                if (sceneInstance.isScenePersistance)
                {
                    Destroy(gameObject);
                    return;
                }
                else
                {
                    // DestroyImmediate removes the old manager and its child sources during this
                    // Awake rather than at the end of the frame.
                    DestroyImmediate(sceneInstance.gameObject);
                    sceneInstance = this;

                    if (isScenePersistance)
                    {
                        DontDestroyOnLoad(gameObject);
                    }
                }
            } else {
                sceneInstance = this;

                if (isScenePersistance)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }

            // Guarded so the sources are built once per object; both start silent, looping and not
            // playing on awake.
            if (!currentAmbient)
            {
                GameObject currentAmbientGameobject = new GameObject("Current Ambient");
                currentAmbient = currentAmbientGameobject.AddComponent<AudioSource>();
                currentAmbient.volume = 0;
                currentAmbient.playOnAwake = false;
                currentAmbient.loop = true;
                // ambientSoundSceneSettings must be assigned, since it is read here during Awake.
                currentAmbient.outputAudioMixerGroup = ambientSoundSceneSettings.AudioMixerGroup;
                currentAmbientGameobject.transform.SetParent(transform);
            }
            if (!nextAmbient)
            {
                GameObject nextAmbientGameobject = new GameObject("Next Ambient");
                nextAmbient = nextAmbientGameobject.AddComponent<AudioSource>();
                nextAmbient.volume = 0;
                nextAmbient.playOnAwake = false;
                nextAmbient.loop = true;
                nextAmbient.outputAudioMixerGroup = ambientSoundSceneSettings.AudioMixerGroup;
                nextAmbientGameobject.transform.SetParent(transform);
            }
        }

        private void Start()
        {
            // Claim the static slot in Start only while no manager holds it; a newcomer dropped in
            // Awake must not take it from the persistent manager.
            if (!sceneInstance)
                sceneInstance = this;
        }

        /// <summary>
        /// Hard switch with no fade. Example: a call with null stops both sources and leaves the
        /// current one with no clip at volume 0, which is how StopAmbientSound(false) silences the
        /// scene.
        /// </summary>
        public void PlayAmbientSound(AudioClip clip)
        {
            StopAllCoroutines();

            if (currentAmbient.isPlaying)
                currentAmbient.Stop();

            if (nextAmbient.isPlaying)
                nextAmbient.Stop();

            currentAmbient.clip = clip;
            currentAmbient.volume = (clip != null) ? 1 : 0;
            nextAmbient.clip = null;
            nextAmbient.volume = 0;
            if (clip != null)
                currentAmbient.Play();
        }

        /// <summary>
        /// A null clip fades to silence, because the fade ends by copying the next source's empty
        /// clip into the current source.
        /// </summary>
        public void PlayAmbientSoundWithCrossFade(AudioClip clip)
        {
            if (clip)
            {
                // Same clip already playing: it does not restart, and a fade still running away
                // from it is stopped; a playing source with a null clip would throw here.
                if (currentAmbient.isPlaying && currentAmbient.clip.name == clip.name)
                {
                    StopAllCoroutines();
                    currentAmbient.volume = 1;
                    nextAmbient.Stop();
                    return;
                }

                // The incoming clip starts playing silently now, so its position has advanced by
                // the time the fade copies it to the current source.
                nextAmbient.clip = clip;
                nextAmbient.volume = 0;
                nextAmbient.Play();

                // Restarting the fade resets its timer to zero, even if an earlier fade was
                // halfway done.
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
            else
            {
                nextAmbient.clip = null;
                StopAllCoroutines();
                StartCoroutine(CrossFade());
            }
        }

        public void StopAmbientSound(bool fadeOut = true)
        {
            if (fadeOut)
            {
                PlayAmbientSoundWithCrossFade(null);
            }
            else
            {
                PlayAmbientSound(null);
            }
        }

        /// <summary>
        /// During a cross-fade this still returns the outgoing clip, because the current source
        /// takes the new clip only when the fade finishes.
        /// </summary>
        public AudioClip GetCurrentAmbient()
        {
            if (currentAmbient && currentAmbient.clip)
            {
                return currentAmbient.clip;
            }

            return null;
        }

        IEnumerator CrossFade()
        {
            // With a duration of zero or less, the loop never runs and the swap happens on the
            // coroutine's first step.
            float time = 0;

            while (time < ambientSoundSceneSettings.CrossFadeDuration)
            {
                time += Time.deltaTime;

                // Normalised time t = time / duration feeds the fade-in curve directly and the
                // fade-out curve as 1 - t; Lerp clamps t, so an overshooting last frame still
                // reads the curve ends. Example: a 2 s duration at 0.5 s gives t 0.25, so the
                // in-curve is read at 0.25 and the out-curve at 0.75.
                nextAmbient.volume = ambientSoundSceneSettings.CrossFadeInBehaviour.Evaluate(Mathf.Lerp(0, 1, time / ambientSoundSceneSettings.CrossFadeDuration));
                currentAmbient.volume = ambientSoundSceneSettings.CrossFadeOutBehaviour.Evaluate(Mathf.Lerp(1, 0, time / ambientSoundSceneSettings.CrossFadeDuration));

                yield return null;
            }

            // Copying the time as well as the clip lets the faded-in track continue instead of
            // restarting; with a null clip, the current source ends stopped and silent at volume
            // 1.
            currentAmbient.Stop();
            currentAmbient.clip = nextAmbient.clip;
            currentAmbient.time = nextAmbient.time;
            currentAmbient.volume = 1;
            if (currentAmbient.clip)
            {
                currentAmbient.Play();
            }

            nextAmbient.Stop();
            nextAmbient.volume = 0;
        }
    }
}
