/*
 * Fills a confirmation dialog from a ConfirmationData asset. GenericView calls ApplyData from
 * Start, which copies the title, the description, both button texts and both button actions into
 * the UI references. Awake hides the view's camera before that happens. Each button holds at most
 * the listener set last, because every behaviour setter clears the button first. OnDestruction
 * removes the listeners when the object is destroyed.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrivaNia.Common;

namespace PrivaNia.Presentation
{
    public class ConfirmationScreenView : GenericView
    {
        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData confirmationData;
        
        [Header("Confirmation References")]
        [SerializeField] private TMP_Text titleField;
        [SerializeField] private TMP_Text descriptionField;
        [SerializeField] private Button acceptButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private TMP_Text acceptButtonText;
        [SerializeField] private TMP_Text cancelButtonText;

        //Default methods

        private void Awake() => SetCameraActive(false);

        /// <summary>
        /// Reads the asset once, at Start, so later edits to the asset appear only if the setters
        /// below are called again.
        /// </summary>
        protected override void ApplyData()
        {
            SetTitle(confirmationData.title);
            SetDescription(confirmationData.description);
            SetAcceptButtonBehaviour(confirmationData.acceptAction);
            SetAcceptButtonText(confirmationData.acceptText);
            SetCancelButtonBehaviour(confirmationData.cancelAction);
            SetCancelButtonText(confirmationData.cancelText);
        }

        protected override void OnDestruction()
        {
            acceptButton.onClick.RemoveAllListeners();
            cancelButton.onClick.RemoveAllListeners();
        }

        //API methods

        public void SetTitle(string title) => titleField.SetText(title, true);

        public void SetDescription(string text) => descriptionField.SetText(text, true);

        public void SetAcceptButtonText(string text) => acceptButtonText.text = text;

        public void SetCancelButtonText(string text) => cancelButtonText.text = text;

        /// <summary>
        /// Clearing before adding keeps the button to one action, so calling this twice does not
        /// stack listeners.
        /// </summary>
        public void SetAcceptButtonBehaviour(UnityAction action)
        {
            acceptButton.onClick.RemoveAllListeners();
            acceptButton.onClick.AddListener(action);
        }

        public void SetCancelButtonBehaviour(UnityAction action)
        {
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(action);
        }
    }
}
