/*
 * Builds an error screen from an ErrorData asset when GenericView's Start calls ApplyData.
 * errorOptions decides which of the two action buttons get their action and label and which are
 * shown; a button that is not selected is hidden, and its listeners and text are left as they
 * were. Image, title and description, along with its font size, are always applied. OnDestruction
 * clears both buttons' listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class ErrorScreenView : GenericView
    {
        [Header("Error Data")]
        [SerializeField] private ErrorData errorData;

        [Header("Error References")]
        [SerializeField] private Image image;
        [SerializeField] private TMP_Text titleField;
        [SerializeField] private TMP_Text descriptionField;
        [SerializeField] private Button positiveActionButton;
        [SerializeField] private TMP_Text positiveActionButtonText;
        [SerializeField] private Button negativeActionButton;
        [SerializeField] private TMP_Text negativeActionButtonText;

        //Drawer methods

        protected override void ApplyData()
        {
            // Both counts for each button, so the two flags below are true together only for Both.
            bool bothButtons = errorData.errorOptions == ErrorOptions.Both;
            
            // Example: PositiveOnly gives true here and false for the negative flag, so only the
            // positive button is filled and then shown.
            bool activatePositiveActionButton = errorData.errorOptions == ErrorOptions.PositiveOnly || bothButtons;
            bool activateNegativeActionButton = errorData.errorOptions == ErrorOptions.NegativeOnly || bothButtons;
            
            SetImage(errorData.image);
            SetTitle(errorData.title);
            SetDescription(errorData.description, errorData.descriptionFontSize);

            if(activatePositiveActionButton)
            {
                SetPositiveActionButtonBehaviour(errorData.positiveButtonAction);
                SetPositiveActionButtonText(errorData.positiveButtonText);
            }

            if(activateNegativeActionButton)
            {
                SetNegativeActionButtonBehaviour(errorData.negativeButtonAction);
                SetNegativeActionButtonText(errorData.negativeButtonText);
            }

            // Visibility is set after the content so a shown button already has its action and
            // text.
            positiveActionButton.gameObject.SetActive(activatePositiveActionButton);
            negativeActionButton.gameObject.SetActive(activateNegativeActionButton);
        }

        //Default methods

        protected override void OnDestruction()
        {
            positiveActionButton.onClick.RemoveAllListeners();
            negativeActionButton.onClick.RemoveAllListeners();
        }

        //API methods

        public void SetImage(Sprite imageSprite)
        {
            // SetNativeSize resizes the Image's rect to the sprite's pixel size, so the layout
            // follows each sprite's own dimensions.
            image.sprite = imageSprite;
            image.SetNativeSize();
        }

        public void SetTitle(string title)
        {
            titleField.SetText(title);
        }

        /// <summary>
        /// The font size is applied before the text, so the text is laid out at the new size.
        /// </summary>
        public void SetDescription(string text, float fontSize)
        {
            descriptionField.fontSize = fontSize;
            descriptionField.SetText(text);
        }

        public void SetPositiveActionButtonText(string text)
        {
            positiveActionButtonText.SetText(text);
        }

        public void SetPositiveActionButtonBehaviour(UnityEngine.Events.UnityAction action)
        {
            // Removing earlier listeners keeps exactly one handler from this method on the button.
            positiveActionButton.onClick.RemoveAllListeners();
            positiveActionButton.onClick.AddListener(action);
        }

        public void SetNegativeActionButtonText(string text)
        {
            negativeActionButtonText.SetText(text);
        }

        public void SetNegativeActionButtonBehaviour(UnityEngine.Events.UnityAction action)
        {
            negativeActionButton.onClick.RemoveAllListeners();
            negativeActionButton.onClick.AddListener(action);
        }
    }
}
