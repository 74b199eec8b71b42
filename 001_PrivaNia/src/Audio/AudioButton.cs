/*
 * Opens the audio control pop-up through its manager's shared instance whenever the attached
 * Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Audio
{
    [RequireComponent(typeof(Button))]
    public class AudioButton : MonoBehaviour
    {
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
        }

        private void Start()
        {
            // The listener is added here and removed in OnDestroy, so a destroyed button leaves no
            // handler behind.
            button.onClick.AddListener(ShowAudioControls);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(ShowAudioControls);
        }

        private void ShowAudioControls()
        {
            AudioControlPopUpManager.Instance.ShowAudioControls();
        }
    }
}
