/*
 * Edits a character sheet through five text fields and leaves the caller's sheet unchanged until
 * the edits are saved. SetCharacterData keeps the given sheet as the original, makes a separate
 * copy in EditingSheetData and writes its values into the fields. Each field edit writes into the
 * copy and raises OnFieldChanged with whether the copy is now complete enough. Finishing an edit
 * of the name raises OnNameUpdated, and SaveChanges copies the edited values back into the
 * original.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class CharacterSheet : MonoBehaviour
    {
        [Header("Input Fields")]
        [SerializeField] private TMP_InputField nameField;
        [SerializeField] private TMP_InputField ageField;
        [SerializeField] private TMP_InputField likesField;
        [SerializeField] private TMP_InputField dislikesField;
        [SerializeField] private TMP_InputField otherFeaturesField;
        
        [Header("Preview Images")]
        [SerializeField] private Image preview;
        
        /// <summary>
        /// The sheet passed to SetCharacterData, which SaveChanges writes into.
        /// </summary>
        private CharacterSheetData originalSheetData;
        
        public event System.Action<bool> OnFieldChanged;
        public event System.Action<string> OnNameUpdated;
        /// <summary>
        /// Working copy that the fields write to. It is null when no sheet is loaded, which makes
        /// every field handler return early.
        /// </summary>
        public CharacterSheetData EditingSheetData { get; private set; }

        /// <summary>
        /// Listeners are added here, so field changes made before Start are not written into the
        /// copy.
        /// </summary>
        private void Start()
        {
            nameField.onValueChanged.AddListener(OnUpdateName);
            nameField.onEndEdit.AddListener(OnFinishEditingName);
            ageField.onValueChanged.AddListener(OnUpdateAge);
            likesField.onValueChanged.AddListener(OnUpdateLikesDescription);
            dislikesField.onValueChanged.AddListener(OnUpdateDislikesDescription);
            otherFeaturesField.onValueChanged.AddListener(OnUpdateOtherFeaturesDescription);
            SetupInputfieldLimitations();
        }
        
        private void OnDestroy()
        {
            nameField.onValueChanged.RemoveListener(OnUpdateName);
            nameField.onEndEdit.RemoveListener(OnFinishEditingName);
            ageField.onValueChanged.RemoveListener(OnUpdateAge);
            likesField.onValueChanged.RemoveListener(OnUpdateLikesDescription);
            dislikesField.onValueChanged.RemoveListener(OnUpdateDislikesDescription);
            otherFeaturesField.onValueChanged.RemoveListener(OnUpdateOtherFeaturesDescription);
        }
        
        private void SetupInputfieldLimitations()
        {
            InputFieldLimitUtility.LimitCharactersInInputField(nameField);
            InputFieldLimitUtility.LimitCharactersInInputField(ageField);
            InputFieldLimitUtility.LimitCharactersInInputField(likesField);
            InputFieldLimitUtility.LimitCharactersInInputField(dislikesField);
            InputFieldLimitUtility.LimitCharactersInInputField(otherFeaturesField);
        }
        
        private void OnUpdateName(string input)
        {
            // Without a loaded sheet, the typed text goes nowhere and no event is raised.
            if (EditingSheetData == null) return;
            EditingSheetData.name = input;
            OnFieldChange();
        }
        
        private void OnUpdateAge(string input)
        {
            if (EditingSheetData == null) return;
            EditingSheetData.age = input;
            OnFieldChange();
        }
        
        private void OnUpdateLikesDescription(string input)
        {
            if (EditingSheetData == null) return;
            EditingSheetData.likesDescription = input;
            OnFieldChange();
        }
        
        private void OnUpdateDislikesDescription(string input)
        {
            if (EditingSheetData == null) return;
            EditingSheetData.dislikesDescription = input;
            OnFieldChange();
        }
        
        private void OnUpdateOtherFeaturesDescription(string input)
        {
            if (EditingSheetData == null) return;
            EditingSheetData.otherFeaturesDescription = input;
            OnFieldChange();
        }
        
        /// <summary>
        /// Fires once editing ends, with the final name. OnUpdateName, by contrast, runs on every
        /// change.
        /// </summary>
        private void OnFinishEditingName(string newName)
        {
            OnNameUpdated?.Invoke(newName);
        }
        
        /// <summary>
        /// Runs after every change, so listeners always get the completeness of the copy as it
        /// stands at that moment.
        /// </summary>
        private void OnFieldChange()
        {
            OnFieldChanged?.Invoke(IsSufficientlyComplete());
        }
        
        public void SetCharacterData(CharacterSheetData characterSheetData, Sprite sprite = null)
        {
            originalSheetData = characterSheetData;
            
            // Copies the sheet field by field, so edits to EditingSheetData never reach the
            // original before SaveChanges. It is assigned before the fields are written below, so
            // any value-changed callbacks from those writes update this copy and not a previous
            // one.
            EditingSheetData = originalSheetData == null ? null : new CharacterSheetData
            {
                name = originalSheetData.name,
                age = originalSheetData.age,
                likesDescription = originalSheetData.likesDescription,
                dislikesDescription = originalSheetData.dislikesDescription,
                otherFeaturesDescription = originalSheetData.otherFeaturesDescription,
            };
            
            if (characterSheetData != null)
            {
                // With a sheet but no sprite, the previous preview stays.
                if (sprite != null)
                {
                    preview.sprite = sprite;
                }
                nameField.text = characterSheetData.name;
                ageField.text = characterSheetData.age;
                likesField.text = characterSheetData.likesDescription;
                dislikesField.text = characterSheetData.dislikesDescription;
                otherFeaturesField.text = characterSheetData.otherFeaturesDescription;
            }
            else
            {
                // With no sheet, the preview and every field are cleared.
                preview.sprite = null;
                nameField.text = string.Empty;
                ageField.text = string.Empty;
                likesField.text = string.Empty;
                dislikesField.text = string.Empty;
                otherFeaturesField.text = string.Empty;
            }
        }

        /// <summary>
        /// Needs an earlier SetCharacterData call with a non-null sheet, because both the original
        /// and the copy are used directly. All five values are overwritten, including those that
        /// were not edited.
        /// </summary>
        public void SaveChanges()
        {
            originalSheetData.name = EditingSheetData.name;
            originalSheetData.age = EditingSheetData.age;
            originalSheetData.likesDescription = EditingSheetData.likesDescription;
            originalSheetData.dislikesDescription = EditingSheetData.dislikesDescription;
            originalSheetData.otherFeaturesDescription = EditingSheetData.otherFeaturesDescription;
        }
        
        /// <summary>
        /// Returns false while no sheet is loaded; otherwise the copy's own rule decides.
        /// </summary>
        public bool IsSufficientlyComplete()
        {
            return EditingSheetData != null && EditingSheetData.IsSufficientlyComplete();
        }
    } 
}
