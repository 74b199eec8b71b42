/*
 * Singleton that shows and hides the audio pop-up's GameObject, and hides it again when the pop-up
 * raises its dismiss event.
 */
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Audio
{
    public class AudioControlPopUpManager : SingletonMonoBehaviour<AudioControlPopUpManager>
    {
        [Header("Audio Control Pop Up")]
        [SerializeField] private AudioControlPopup audioControlPopup;

        private void OnEnable()
        {
            // Hidden whenever this manager is enabled, so the pop-up starts closed.
            HideAudioControls();
        }

        private void Start()
        {
            // Saved volumes are applied at start, before the pop-up is ever opened.
            audioControlPopup.LoadData();
            audioControlPopup.OnPopUpDismissed += HideAudioControls;
        }

        private void OnDestroy()
        {
            audioControlPopup.OnPopUpDismissed -= HideAudioControls;
        }

        public void ShowAudioControls()
        {
            audioControlPopup.gameObject.SetActive(true);
        }

        public void HideAudioControls()
        {
            audioControlPopup.gameObject.SetActive(false);
        }
    }
}
