/*
 * A notebook pop-up that shows read-only activity notes next to editable user notes. Show fills
 * both fields and opens the panel. The close button reports the user's text through OnClosed, then
 * Hide clears both fields and closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.UI
{
    public class NotebookPopUp : MonoBehaviour
    {
        [Header("Main References")]
        [SerializeField] private GameObject mainPanel;
        [SerializeField] private TMP_InputField activityAnnotationsField;
        [SerializeField] private TMP_InputField userAnnotationsField;

        [Header("Options' Buttons")]
        [SerializeField] private Button closeButton;

        public event Action<string> OnClosed;

        private void Start()
        {
            closeButton.onClick.AddListener(OnClose);
        }

        private void OnDestroy()
        {
            closeButton.onClick.RemoveListener(OnClose);
        }

        private void OnClose()
        {
            // Must run before Hide, because Hide empties userAnnotationsField and listeners would
            // otherwise always receive an empty string.
            OnClosed?.Invoke(userAnnotationsField.text);
            Hide();
        }

        public void Show(string activityAnnotations, string userAnnotations)
        {
            activityAnnotationsField.text = activityAnnotations;
            userAnnotationsField.text = userAnnotations;
            mainPanel.SetActive(true);
        }

        /// <summary>
        /// Calling Hide directly closes the pop-up without raising OnClosed, so the user's edits
        /// are discarded.
        /// </summary>
        public void Hide()
        {
            activityAnnotationsField.text = string.Empty;
            userAnnotationsField.text = string.Empty;
            mainPanel.SetActive(false);
        }
    }
}
