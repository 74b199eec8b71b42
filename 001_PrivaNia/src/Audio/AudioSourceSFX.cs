/*
 * Plays sound effects through three child AudioSources created in OnAwake, one each for the UI,
 * in-game and locutions mixer groups. UI clips use PlayOneShot and can overlap, and an in-game
 * clip replaces whatever that source was playing. Locutions go through a queue that a single
 * coroutine plays one after another. The coroutine handle doubles as a running flag: it is set
 * when playback starts and cleared by ForceStopSFXLocutionQueue, which the coroutine also calls
 * itself once the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Audio
{
    public class AudioSourceSFX : SingletonMonoBehaviour<AudioSourceSFX>
    {
        [SerializeField] private UnityEngine.Audio.AudioMixerGroup mixerGroupUI;
        [SerializeField] private UnityEngine.Audio.AudioMixerGroup mixerGroupInGame;
        [SerializeField] private UnityEngine.Audio.AudioMixerGroup mixerGroupLocutions;

        private AudioSource audioSourceUI;
        private AudioSource audioSourceInGame;
        private AudioSource audioSourceLocutions;
        private Queue<AudioClip> locutionQueue = new Queue<AudioClip>();
        private Coroutine locutionRoutine;

        /// <summary>
        /// Each source takes its mixer group from the Inspector fields only here; changing a field
        /// later does not reroute the source.
        /// </summary>
        protected override void OnAwake()
        {
            GameObject goAudioSourceUI = new GameObject("Audio Source UI");
            goAudioSourceUI.transform.SetParent(transform);
            audioSourceUI = goAudioSourceUI.AddComponent<AudioSource>();
            audioSourceUI.loop = false;
            audioSourceUI.playOnAwake = false;
            audioSourceUI.outputAudioMixerGroup = mixerGroupUI;

            GameObject goAudioSourceInGame = new GameObject("Audio Source InGame");
            goAudioSourceInGame.transform.SetParent(transform);
            audioSourceInGame = goAudioSourceInGame.AddComponent<AudioSource>();
            audioSourceInGame.loop = false;
            audioSourceInGame.playOnAwake = false;
            audioSourceInGame.outputAudioMixerGroup = mixerGroupInGame;

            GameObject goAudioSourceLocutions = new GameObject("Audio Source Locutions");
            goAudioSourceLocutions.transform.SetParent(transform);
            audioSourceLocutions = goAudioSourceLocutions.AddComponent<AudioSource>();
            audioSourceLocutions.loop = false;
            audioSourceLocutions.playOnAwake = false;
            audioSourceLocutions.outputAudioMixerGroup = mixerGroupLocutions;
        }

        public void PlaySFXUI(AudioClip clip)
        {
            audioSourceUI.PlayOneShot(clip);
        }

        public void PlaySFXInGame(AudioClip clip)
        {
            audioSourceInGame.clip = clip;
            audioSourceInGame.Play();
        }

        public void PlaySFXLocutionQueue(AudioClip clip)
        {
            locutionQueue.Enqueue(clip);

            // Only one queue coroutine runs at a time; while it runs, a new clip just waits in the
            // queue and is played after the current one ends.
            if (locutionRoutine == null)
            {
                locutionRoutine = StartCoroutine(PlayLocutionQueue());
            }
        }

        public void ForceStopSFXLocutionQueue()
        {
            if (locutionRoutine != null)
            {
                StopCoroutine(locutionRoutine);
                locutionRoutine = null;
            }

            // The clip playing and those still queued are dropped, so later narration starts alone.
            locutionQueue.Clear();
            audioSourceLocutions.Stop();
        }

        private IEnumerator PlayLocutionQueue()
        {
            // The do-while can dequeue before checking because the coroutine is only started right
            // after an Enqueue.
            do
            {
                audioSourceLocutions.clip = locutionQueue.Dequeue();
                audioSourceLocutions.Play();
                yield return new WaitForSeconds(audioSourceLocutions.clip.length);
            }
            while (locutionQueue.Count > 0);

            // Clearing the handle here lets the next PlaySFXLocutionQueue call start a fresh
            // coroutine.
            ForceStopSFXLocutionQueue();
        }
    }

}
