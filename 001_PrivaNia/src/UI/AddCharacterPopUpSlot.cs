/*
 * Shows one character slot in one of two views: a filled view with name, thumbnail, visibility
 * toggle and action buttons, or an empty view with an add button. Each button or toggle press is
 * passed on as an event that carries the slot itself, so the owner can tell slots apart.
 * SetCharacterData and SetAsEmpty set HasCharacter and switch between the two panels.
 * CharacterExpression keeps the expression last given, so the owner can read it back. Only the
 * face button is required; Awake and OnDestroy skip the other buttons and the toggle when they are
 * left unassigned.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class AddCharacterPopUpSlot : MonoBehaviour
    {
        [Header("Main Panels")]
        [SerializeField] private GameObject characterAddedPanel;
        [SerializeField] private GameObject characterNotAddedPanel;
        
        [Header("UI References")]
        [SerializeField] private Image characterThumbnail;
        [SerializeField] private TMP_Text characterNameText;
        [SerializeField] private Button characterFaceButton;
        [SerializeField] private Button addNewButton;
        [SerializeField] private Button editCharacterButton;
        [SerializeField] private Button removeCharacterButton;
        [SerializeField] private Button changeExpressionButton;
        [SerializeField] private ToggleButton visibilityToggle;
        
        public event Action<AddCharacterPopUpSlot> OnAddCharacterSelected;
        public event Action<AddCharacterPopUpSlot> OnCharacterFaceSelected;
        public event Action<AddCharacterPopUpSlot> OnEditCharacterSelected;
        public event Action<AddCharacterPopUpSlot> OnRemoveCharacterSelected;
        public event Action<AddCharacterPopUpSlot> OnChangeExpressionSelected;
        public event Action<AddCharacterPopUpSlot, bool> OnVisibilityToggled;
        
        /// <summary>
        /// Last expression passed to SetCharacterData. SetAsEmpty does not reset it.
        /// </summary>
        public CharacterExpression CharacterExpression { get; private set; }
        /// <summary>
        /// True after SetCharacterData and false after SetAsEmpty. It starts false, so a slot that
        /// was never filled counts as empty.
        /// </summary>
        public bool HasCharacter { get; private set; }

        private void Awake()
        {
            // Subscribed without a null check, so this button must be assigned.
            characterFaceButton.onClick.AddListener(OnSelectCharacterFace);
            
            if (addNewButton != null)
            {
                addNewButton.onClick.AddListener(OnSelectAddCharacter);   
            }
            
            if (editCharacterButton != null)
            {
                editCharacterButton.onClick.AddListener(OnSelectEditCharacter);
            }

            if (removeCharacterButton != null)
            {
                removeCharacterButton.onClick.AddListener(OnSelectRemoveCharacter);
            }

            if (changeExpressionButton != null)
            {
                changeExpressionButton.onClick.AddListener(OnSelectChangeExpression);
            }
            
            if (visibilityToggle != null)
            {
                visibilityToggle.OnToggled += OnToggleVisibility;
            }
        }

        private void OnDestroy()
        {
            characterFaceButton.onClick.RemoveListener(OnSelectCharacterFace);

            if (addNewButton != null)
            {
                addNewButton.onClick.RemoveListener(OnSelectAddCharacter);
            }

            if (editCharacterButton != null)
            {
                editCharacterButton.onClick.RemoveListener(OnSelectEditCharacter);
            }
            
            if (removeCharacterButton != null)
            {
                removeCharacterButton.onClick.RemoveListener(OnSelectRemoveCharacter);
            }
            
            if (changeExpressionButton != null)
            {
                changeExpressionButton.onClick.RemoveListener(OnSelectChangeExpression);
            }
            
            if (visibilityToggle != null)
            {
                visibilityToggle.OnToggled -= OnToggleVisibility;
            }
        }
        
        /// <summary>
        /// Exactly one of the two panels is active, chosen by HasCharacter.
        /// </summary>
        private void UpdateState()
        {
            characterAddedPanel.SetActive(HasCharacter);
            characterNotAddedPanel.SetActive(!HasCharacter);
        }
        
        private void OnSelectAddCharacter()
        {
            OnAddCharacterSelected?.Invoke(this);
        }

        private void OnSelectCharacterFace()
        {
            OnCharacterFaceSelected?.Invoke(this);
        }

        private void OnSelectEditCharacter()
        {
            OnEditCharacterSelected?.Invoke(this);
        }

        private void OnSelectRemoveCharacter()
        {
            OnRemoveCharacterSelected?.Invoke(this);
        }

        private void OnSelectChangeExpression()
        {
            OnChangeExpressionSelected?.Invoke(this);
        }
        
        private void OnToggleVisibility(bool isOn)
        {
            OnVisibilityToggled?.Invoke(this, isOn);
        }

        /// <summary>
        /// Marks the slot filled and shows the given character; the name always replaces the old
        /// text.
        /// </summary>
        public void SetCharacterData(string characterName, Sprite thumbnailSprite, 
            CharacterExpression expression, bool isVisible)
        {
            HasCharacter = true;
            
            CharacterExpression = expression;
            characterNameText.text = characterName;
            
            // A null thumbnail keeps whatever sprite the slot showed before.
            if (thumbnailSprite)
            {
                characterThumbnail.sprite = thumbnailSprite;
            }
            
            // The toggle follows the character's visibility, so a reused slot shows the new
            // character's state.
            if (!isVisible)
            {
                TurnOffVisibility();
            }
            else if (visibilityToggle != null && !visibilityToggle.IsOn)
            {
                // ToggleState flips the toggle, so it is called only when the toggle is off and
                // has to become on.
                visibilityToggle.ToggleState();
            }
            
            if (changeExpressionButton)
            {
                // An expression of None, as given for abstract characters, hides the
                // change-expression button.
                changeExpressionButton.gameObject.SetActive(CharacterExpression != CharacterExpression.None);
            }
            
            UpdateState();
        }

        /// <summary>
        /// Only the flag and the panels change. The name, thumbnail, expression and toggle keep
        /// their last values until the next SetCharacterData replaces them.
        /// </summary>
        public void SetAsEmpty()
        {
            HasCharacter = false;
            UpdateState();
        }

        /// <summary>
        /// Only interactability changes; the button stays visible.
        /// </summary>
        public void SetRemoveAvailability(bool isAvailable)
        {
            removeCharacterButton.interactable = isAvailable;
        }
        
        public void TurnOffVisibility()
        {
            // Toggling only from on to off keeps repeated calls from switching a hidden character
            // back on. Slots without a toggle have nothing to switch.
            if (HasCharacter && visibilityToggle != null && visibilityToggle.IsOn)
            {
                visibilityToggle.ToggleState();
            }
        }
    }
}
