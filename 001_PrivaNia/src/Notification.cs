/*
 * Runs one on-screen notice through show and dismiss animations using Animator triggers. Its
 * buttons are enabled half a second after showing starts and disabled as soon as dismissal starts.
 * After about half a second of dismissal, the notice marks itself hidden and asks
 * NotificationManager to drop it. It then returns its object to the pool through the PoolObject
 * component. The manager reads the hidden flag to decide which listed notices still need starting.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using PrivaNia.Audio;

namespace PrivaNia
{
    [RequireComponent(typeof(Animator))]
    public class Notification : MonoBehaviour
    {
        #region Attributes
        #region Editor
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button audioButton;
        #endregion

        private Animator animController;
        /// <summary>
        /// Starts true so a fresh or recycled notice counts as waiting to be shown; false once it
        /// starts showing.
        /// </summary>
        private bool hidden = true;

        private ButtonSFX buttonSfx;

        private PoolObject poolObject;
        #endregion

        private void Awake()
        {
            animController = GetComponent<Animator>();
            buttonSfx = GetComponentInChildren<ButtonSFX>();
        }

        public void Init(string title, string description, AudioClip audioClip = null)
        {
            titleText.text = title;
            descriptionText.text = description;

            if (audioClip != null)
            {
                // Without a clip no call is made, so the button sound component is left as it was,
                // also on a recycled notice.
                buttonSfx.SetClickAudioSFX(audioClip);
            }
        }

        public void StartNotification ()
        {


            if (audioButton != null)
            {
                // Fires the audio button's listeners as if it had been clicked, so they run as the
                // notice appears.
                audioButton.onClick?.Invoke();
            }

            animController.SetTrigger("ShowTrigger");
            // Once this is false, Notify and RemoveNotification no longer start this notice while
            // it is on screen.
            hidden = false;

            StartCoroutine(ShowCR());
        }

        IEnumerator ShowCR()
        {
            yield return new WaitForSeconds(.5f);

            EnableButtons();
        }

        public void Dismiss()
        {
            animController.SetTrigger("DismissTrigger");
            DisableButtons();

            StartCoroutine(DismissCR());
        }

        IEnumerator DismissCR()
        {
            yield return new WaitForSeconds(0.508f);

            // The component is looked up on the first dismissal and cached for later cycles.
            if (!poolObject)
            {
                poolObject = GetComponent<PoolObject>();
            }

            // Reset so that the object counts as waiting the next time the pool spawns it.
            hidden = true;


            // Removal comes before Recycle deactivates the object, and it also starts any waiting
            // notices that now fall under the cap.
            NotificationManager.instance.RemoveNotification(this);
            poolObject.Recycle();
        }
        
        void EnableButtons()
        {
            closeButton.enabled = true;
            if (audioButton)
            {
                audioButton.enabled = true;
            }
        }

        void DisableButtons()
        {
            closeButton.enabled = false;
            if (audioButton)
            {
                audioButton.enabled = false;
            }
        }

        public bool IsHidden()
        {
            return hidden;
        }
    }
}
