/*
 * Lists one character per slot in a pop-up and turns each slot's button presses into events that
 * carry the slot's index in characterSlots. Awake subscribes to every slot and every expression
 * button, and OnDestroy undoes those subscriptions. SetCharactersData fills the slots from an
 * array that must match them in length, then UpdateSlotsRemovalAvailability disables removal while
 * only one filled slot remains. Choosing to change a slot's expression opens the expressions panel
 * for that slot. characterToChangeExpressionIndex and selectedExpressionIndex then hold the
 * current slot and expression button until the panel is hidden, which resets the slot to -1.
 */
using System;
using PrivaNia;
using PrivaNia.UI;
using UnityEngine;

namespace PrivaNia.UI
{
    public class AddCharacterPopUp : MonoBehaviour
    {
        [Header("Panels")]
        [SerializeField] private GameObject popUpPanel;
        [SerializeField] private GameObject expressionsPanel;
        
        [Header("UI References")]
        [SerializeField] private AddCharacterPopUpSlot[] characterSlots;
        /// <summary>
        /// Each expression has one button and one outline. A button's position in this array is the
        /// expression value passed on in OnExpressionSelected, and the outline at the same position
        /// marks it as chosen.
        /// </summary>
        [SerializeField] private UnityEngine.UI.Button[] expressionButtons = new UnityEngine.UI.Button[(int)CharacterExpression.COUNT];
        [SerializeField] private UnityEngine.UI.Outline[] expressionButtonsOutlines = new UnityEngine.UI.Outline[(int)CharacterExpression.COUNT];
        /// <summary>
        /// Indexed by slot: arrow i is shown while slot i's expression is being changed.
        /// </summary>
        [SerializeField] private GameObject[] expressionPanelArrows;
        [SerializeField] private UnityEngine.UI.Button dismissButton;
        
        public event Action<int> OnAddCharacterSelected;
        public event Action<int> OnCharacterFaceSelected;
        public event Action<int> OnEditCharacterSelected;
        public event Action<int> OnRemoveCharacterSelected;
        public event Action<int, bool> OnToggleCharacterVisibilitySelected;
        public event Action<int> OnChangeExpressionSelected;
        public event Action<int, int> OnExpressionSelected;

        /// <summary>
        /// Slot whose expression is being edited, or -1 while the expressions panel is closed.
        /// OnSelectExpression ignores clicks while this is -1.
        /// </summary>
        private int characterToChangeExpressionIndex = -1;
        /// <summary>
        /// Expression index whose outline is currently enabled.
        /// </summary>
        private int selectedExpressionIndex = -1;
        
        private void Awake()
        {
            dismissButton.onClick.AddListener(Hide);
            
            for (int i = 0; i < characterSlots.Length; i++)
            {
                characterSlots[i].OnAddCharacterSelected += OnSelectAddCharacter;
                characterSlots[i].OnCharacterFaceSelected += OnSelectCharacterFace;
                characterSlots[i].OnEditCharacterSelected += OnSelectEditCharacter;
                characterSlots[i].OnRemoveCharacterSelected += OnSelectRemoveCharacter;
                characterSlots[i].OnVisibilityToggled += OnToggleCharacterVisibility;
                characterSlots[i].OnChangeExpressionSelected += OnSelectChangeExpression;
            }

            for (int i = 0; i < expressionButtons.Length; i++)
            {
                // Copies the loop counter so each lambda keeps its own index. If the lambdas
                // captured i directly, every button would see the value i holds after the loop,
                // expressionButtons.Length.
                int expressionIndex = i;
                expressionButtons[i].onClick.AddListener(() => OnSelectExpression(expressionIndex));   
            }
        }

        private void OnDestroy()
        {
            dismissButton.onClick.RemoveListener(Hide);
            
            for (int i = 0; i < characterSlots.Length; i++)
            {
                characterSlots[i].OnAddCharacterSelected -= OnSelectAddCharacter;
                characterSlots[i].OnCharacterFaceSelected -= OnSelectCharacterFace;
                characterSlots[i].OnEditCharacterSelected -= OnSelectEditCharacter;
                characterSlots[i].OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
                characterSlots[i].OnVisibilityToggled -= OnToggleCharacterVisibility;
                characterSlots[i].OnChangeExpressionSelected -= OnSelectChangeExpression;
            }
            
            for (int i = 0; i < expressionButtons.Length; i++)
            {
                // The lambdas added in Awake are not stored, so they cannot be removed one by one.
                // This clears every listener on these buttons.
                expressionButtons[i].onClick.RemoveAllListeners();
            }
        }
        
        /// <summary>
        /// Keeps at least one character in the pop-up. When exactly one slot is filled, its remove
        /// button is disabled; with two or more filled, every filled slot's remove button is
        /// enabled. Empty slots are left as they are, and nothing changes when no slot is filled.
        /// For example, filled slots 0 and 2 are both removable, but after slot 2 is emptied, slot
        /// 0 is alone and loses its remove option.
        /// </summary>
        private void UpdateSlotsRemovalAvailability()
        {
            // Holds only the filled slots. This local hides the field of the same name, so the
            // field is reached through this.
            AddCharacterPopUpSlot[] characterSlots = 
                Array.FindAll(this.characterSlots, (slot) => slot.HasCharacter);
            
            if (characterSlots != null)
            {
                if (characterSlots.Length == 1)
                {
                    characterSlots[0].SetRemoveAvailability(false);    
                }
                else
                {
                    for (int i = 0; i < characterSlots.Length; i++)
                    {
                        characterSlots[i].SetRemoveAvailability(true);   
                    }
                }
            }
        }

        private void ShowExpressionsPopUp(int slotIndex)
        {
            characterToChangeExpressionIndex = slotIndex;
            // Preselects the slot's current expression. Opening the panel for a character whose
            // expression value is 3 outlines button 3 and no other.
            selectedExpressionIndex = (int)characterSlots[characterToChangeExpressionIndex].CharacterExpression;
            
            // Each arrow's position matches a slot, so opening the panel for slot 1 shows arrow 1
            // and hides the rest.
            for (int i = 0; i < expressionPanelArrows.Length; i++)
            {
                expressionPanelArrows[i].SetActive(i == characterToChangeExpressionIndex);
            }

            for (int i = 0; i < expressionButtonsOutlines.Length; i++)
            {
                expressionButtonsOutlines[i].enabled = i == selectedExpressionIndex;
            }
            
            expressionsPanel.SetActive(true);
        }
        
        private void HideExpressionsPopUp()
        {
            // Clearing the slot turns later expression clicks into no-ops until the panel opens
            // again. selectedExpressionIndex is left as is and is set again on the next opening.
            characterToChangeExpressionIndex = -1;
            expressionsPanel.SetActive(false);
        }
        
        private void OnSelectAddCharacter(AddCharacterPopUpSlot slot)
        {
            // Turns the sending slot into its array position, which is the index every outward
            // event carries.
            int index = Array.IndexOf(characterSlots, slot);
            OnAddCharacterSelected?.Invoke(index);
        }
        
        private void OnSelectCharacterFace(AddCharacterPopUpSlot slot)
        {
            int index = Array.IndexOf(characterSlots, slot);
            OnCharacterFaceSelected?.Invoke(index);
        }

        private void OnSelectEditCharacter(AddCharacterPopUpSlot slot)
        {
            int index = Array.IndexOf(characterSlots, slot);
            OnEditCharacterSelected?.Invoke(index);
        }
        
        private void OnSelectRemoveCharacter(AddCharacterPopUpSlot slot)
        {
            int index = Array.IndexOf(characterSlots, slot);
            OnRemoveCharacterSelected?.Invoke(index);
        }
        
        private void OnToggleCharacterVisibility(AddCharacterPopUpSlot slot, bool isOn)
        {
            int index = Array.IndexOf(characterSlots, slot);
            OnToggleCharacterVisibilitySelected?.Invoke(index, isOn);
        }

        private void OnSelectChangeExpression(AddCharacterPopUpSlot slot)
        {
            // The panel is opened and its state set before listeners hear of the request.
            int index = Array.IndexOf(characterSlots, slot);
            ShowExpressionsPopUp(index);
            OnChangeExpressionSelected?.Invoke(index);
        }

        private void OnSelectExpression(int expressionIndex)
        {
            // Ignores clicks while no slot is being edited.
            if (characterToChangeExpressionIndex == -1) return;

            // Clicking the expression that is already outlined changes nothing and raises no
            // event. Otherwise the outline moves from the old button to the new one, for example
            // from 1 to 4, and listeners receive (slot, 4).
            if (selectedExpressionIndex != expressionIndex)
            {
                expressionButtonsOutlines[selectedExpressionIndex].enabled = false;
                selectedExpressionIndex = expressionIndex;
                expressionButtonsOutlines[selectedExpressionIndex].enabled = true;
                OnExpressionSelected?.Invoke(characterToChangeExpressionIndex, expressionIndex);
            }
        }

        /// <summary>
        /// Fills each slot from the element at the same position, and a null element empties that
        /// slot. stageIndex selects which entry of each character's per-stage Expressions and
        /// IsHidden arrays applies.
        /// </summary>
        public void SetCharactersData(CharacterData[] charactersData, int stageIndex)
        {
            if (charactersData == null)
            {
                Debug.LogError("Character data is null.", gameObject);
                return;
            }
            
            // On mismatched lengths, every slot is left untouched. For example, 3 characters for 4
            // slots logs the error and returns.
            if (charactersData.Length != characterSlots.Length)
            {
                Debug.LogError("The size of the characters has to be equal to the number of slots.", gameObject);
                return;
            }

            for (int i = 0; i < characterSlots.Length; i++)
            {
                if (charactersData[i] != null)
                {
                    string characterName = charactersData[i].sheetData.name;
                    Sprite thumbnail = charactersData[i].thumbnailSprite;
                    // Abstract body types get CharacterExpression.None, which makes the slot hide
                    // its change-expression button.
                    CharacterExpression expression = charactersData[i].bodyType != BodyType.Abstract
                        ? charactersData[i].Expressions[stageIndex]
                        : CharacterExpression.None;
                    // IsHidden is stored per stage, and the slot takes its opposite: whether the
                    // character is shown.
                    bool isVisible = !charactersData[i].IsHidden[stageIndex];
                    
                    characterSlots[i].SetCharacterData(characterName, thumbnail, expression, isVisible);
                }
                else
                {
                    characterSlots[i].SetAsEmpty();
                }
            }
            
            // Recomputed after filling, because the number of filled slots may have changed.
            UpdateSlotsRemovalAvailability();
        }

        /// <summary>
        /// Empties only the slot view and recomputes removal; no event is raised here. Indices
        /// outside 0 to Length-1 are logged and ignored.
        /// </summary>
        public void RemoveCharacterFromSlot(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= characterSlots.Length)
            {
                Debug.Log($"Cannot remove a character slot with an index of {slotIndex}.", gameObject);
                return;
            }
            
            characterSlots[slotIndex].SetAsEmpty();
            
            UpdateSlotsRemovalAvailability();
        }
        
        public void HideAllCharacters()
        {
            for (int i = 0; i < characterSlots.Length; i++)
            {
                // A slot switches off only if it has a character and its toggle is on.
                characterSlots[i].TurnOffVisibility();
            }
        }

        public void Show()
        {
            popUpPanel.SetActive(true);
            // The pop-up always opens with the expressions panel closed and no slot selected for
            // editing.
            HideExpressionsPopUp();
        }

        public void Hide()
        {
            popUpPanel.SetActive(false);
        }
    }
}
