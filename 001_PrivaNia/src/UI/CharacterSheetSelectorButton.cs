/*
 * Selector button for one character sheet. SetCharacterData shows either a filled or an empty view
 * and makes the button clickable only when there is a sheet, and a click raises OnSelected with
 * the button itself. SetAsFinished, SetAsInProgress and SetAsPending set the background colour and
 * IsFinished, which becomes true only through SetAsFinished or for an empty slot.
 */
using PrivaNia.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    [RequireComponent(typeof(Button))]
    public class CharacterSheetSelectorButton : MonoBehaviour
    {
        [Header("Main Panels")]
        [SerializeField] private GameObject characterAddedPanel;
        [SerializeField] private GameObject characterNotAddedPanel;

        [Header("Images")]
        [SerializeField] private Image characterThumbnail;
        [SerializeField] private Image selectorBackground;

        [Header("Texts")]
        [SerializeField] private TMP_Text characterNameText;
        
        [Header("Color Settings")]
        [SerializeField] private Color editingFinishedColor;
        [SerializeField] private Color editingInProgressColor;
        [SerializeField] private Color editingPendingColor;
        
        private Button button;
        
        public event Action<CharacterSheetSelectorButton> OnSelected;
        
        public bool IsFinished { get; private set; }

        private void Awake()
        {
            // RequireComponent guarantees a Button on the same object, so this lookup finds one.
            button = GetComponent<Button>();
        }
        
        private void Start()
        {
            // Subscribed in Start, after Awake has fetched the button.
            button.onClick.AddListener(OnSelect);
        }
        
        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnSelect);
        }

        private void OnSelect()
        {
            OnSelected?.Invoke(this);
        }

        /// <summary>
        /// With a sheet, the panels switch to the filled view and the button becomes clickable.
        /// IsFinished and the colour are left to the state methods, and a null sprite keeps the
        /// previous thumbnail.
        /// </summary>
        public void SetCharacterData(CharacterSheetData characterSheetData, Sprite sprite)
        {
            bool hasData = characterSheetData != null;
            
            characterAddedPanel.SetActive(hasData);
            characterNotAddedPanel.SetActive(!hasData);
            button.interactable = hasData;
            
            if (hasData)
            {
                if (sprite != null)
                {
                    UpdateCharacterThumbnail(sprite);
                }

                UpdateCharacterName(characterSheetData.name);
            }
            else
            {
                // An empty slot cannot be selected and reports itself finished. Its thumbnail and
                // background colour are not changed.
                IsFinished = true;
                characterNameText.text = string.Empty;
            }
        }
        
        public void SetAsFinished()
        {
            IsFinished = true;
            selectorBackground.color = editingFinishedColor;
        }

        public void SetAsInProgress()
        {
            IsFinished = false;
            selectorBackground.color = editingInProgressColor;
        }

        public void SetAsPending()
        {
            IsFinished = false;
            selectorBackground.color = editingPendingColor;
        }

        public void UpdateCharacterThumbnail(Sprite thumbnailSprite)
        {
            characterThumbnail.sprite = thumbnailSprite;
        }

        public void UpdateCharacterName(string name)
        {
            characterNameText.text = name;
        }
    }
}
