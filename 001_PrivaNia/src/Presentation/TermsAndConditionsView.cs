/*
 * Shows the terms text taken from a text asset and relays its close and print button clicks as C#
 * events, which LoginView uses to hide the overlay and to open the terms file.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace PrivaNia.Presentation
{
    public class TermsAndConditionsView : MonoBehaviour
    {
        [SerializeField] private TextAsset termsAndConditionsAsset;
        [SerializeField] private TMP_Text termsAndConditionsText;
        [SerializeField] private Button closeTermsButton;
        [SerializeField] private Button printTermsButton;

        public event Action OnPrintButtonPressed;
        public event Action OnCloseButtonPressed;

        private void Start() {
            // The text is copied once in Start. Later changes to the asset do not reach the label.
            termsAndConditionsText.text = termsAndConditionsAsset.text;
            AddListeners();
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void AddListeners()
        {
            // These handlers are anonymous lambdas and cannot be removed one by one.
            // RemoveListeners therefore clears every listener added from script on these buttons.
            closeTermsButton.onClick.AddListener(() => OnCloseButtonPressed?.Invoke() );
            printTermsButton.onClick.AddListener(() => OnPrintButtonPressed?.Invoke() );
        }

        private void RemoveListeners()
        {
            closeTermsButton.onClick.RemoveAllListeners();
            printTermsButton.onClick.RemoveAllListeners();
        }
    }


}
