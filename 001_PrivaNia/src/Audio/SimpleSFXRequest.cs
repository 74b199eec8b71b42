/*
 * Plays one clip set in the Inspector on request, and can also play it on its own a set delay
 * after each enable.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.Audio
{
    public class SimpleSFXRequest : BaseSFXTrigger
    {
        [SerializeField] private bool autoStarPlay = false;
        [SerializeField] private float autoStartDelay = 3.0f; 
        [SerializeField] private AudioClip audioClip;

        private void OnEnable()
        {
            if (autoStarPlay)
            {
                StartCoroutine(AutoStartProcess(autoStartDelay));
            }
        }

        public void PlaySfxRequest()
        {
            // Only the UI and INGAME types are handled here; with LOCUTIONS selected the request
            // plays nothing.
            switch (playSfxType)
            {
                case PlaySfxType.UI:
                    PlaySFXUI(audioClip);
                    break;
                case PlaySfxType.INGAME:
                    PlaySFXInGame(audioClip);
                    break;
            }
        }

        private IEnumerator AutoStartProcess(float delay)
        {
            // WaitForSeconds counts scaled game time, so the delay stretches when Time.timeScale
            // is below 1.
            yield return new WaitForSeconds(delay);
            PlaySfxRequest();
        }
    }
}
