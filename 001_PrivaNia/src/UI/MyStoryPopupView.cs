using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    /// <summary>
    /// Three-stage story editor. Only one stage is editable, and the tabs for stages after the
    /// furthest one reached are hidden.
    /// </summary>
    public class MyStoryPopupView : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private TMP_InputField[] storyInputFields = new TMP_InputField[StoryData.StagesCount];
        [SerializeField] private TMP_Text[] storyStageTitleTexts = new TMP_Text[StoryData.StagesCount];
        [SerializeField] private TMP_Text[] storyPlaceholderTexts = new TMP_Text[StoryData.StagesCount];
        [SerializeField] private Toggle[] stageTabToggles = new Toggle[StoryData.StagesCount];
        [SerializeField] private TabModifier[] tabModifiers = new TabModifier[StoryData.StagesCount];
        [SerializeField] private GameObject[] tabPanels = new GameObject[4];

        [SerializeField] private Transform wordListContainer;
        [SerializeField] private GameObject wordChipPrefab;

        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData;
        
        // This is used to determine which stage is being showed to the user and
        // is editable by him.
        private int stageBeingEditedIndex = -1;

        public event Action<string> OnStoryTextUpdated;

        private void Start()
        {
            for (int i = 0; i < storyInputFields.Length; i++)
            {
                InputFieldLimitUtility.LimitCharactersInInputField(storyInputFields[i]);
            }

            for (int i = 0; i < storyStageTitleTexts.Length; i++)
            {
                // Requires stagesInfoData.stageTitles to have at least as many entries as there
                // are title texts.
                storyStageTitleTexts[i].text = stagesInfoData.stageTitles[i];
            }
        }

        private void OnDestroy()
        {
            if (stageBeingEditedIndex != -1)
            {
                storyInputFields[stageBeingEditedIndex].onValueChanged.RemoveListener(OnUpdateStoryText);
            }
        }

        private void OnUpdateStoryText(string text)
        {
            // On value changed, this method is called sending
            // the new text to be show in the add/edit popup
            OnStoryTextUpdated?.Invoke(text);
        }

        /**
         * Function used for both create and edit popup. It defines which
         * input field allows the interaction. If we are creating a new story
         * then we disable the edit for all stages except the last activated one.
         * if we are editing a story, then we disable the edit for all but the stage
         * that the user clicked on to edit.
         * 
         * The visibility of others tabs is dependent on if they were already completed (turned true).
         */
        public void SetUpTextsFields(string[] storyTexts, int stageBeingEditedIndex, int lastCompletedStageIndex)
        {
            // Each input field is indexed by stage, so exactly three texts are required.
            if (storyTexts.Length != StoryData.StagesCount)
            {
                Debug.LogError($"The array of texts must have a length of {StoryData.StagesCount}.", gameObject);
                return;
            }

            // The listener of an earlier setup is removed before the texts are set, so it neither
            // fires for them nor stays on a stage no longer edited.
            if (this.stageBeingEditedIndex != -1)
            {
                storyInputFields[this.stageBeingEditedIndex].onValueChanged.RemoveListener(OnUpdateStoryText);
            }

            // Defines which stage we are editing now
            this.stageBeingEditedIndex = stageBeingEditedIndex;

            // Clearing all toggle states
            foreach (var tabToggle in stageTabToggles)
            {
                tabToggle.SetIsOnWithoutNotify(false);
            }

            // Turn on only the toggle of the stage being editted now
            stageTabToggles[stageBeingEditedIndex].SetIsOnWithoutNotify(true);

            // Turn off all tab modifier (since tabModifier is a MonoBehaviour)
            foreach (var tabModifier in tabModifiers)
            {
                tabModifier.TurnOff();
            }

            // Turn on only the tab modifier of the stage being edited now
            tabModifiers[stageBeingEditedIndex].TurnOn();
            
            // Clearing all tab panel states
            foreach (var tabPanel in tabPanels)
            {
                tabPanel.gameObject.SetActive(false);
            }

            // Turn on only the tab panel n the stage being edited now
            tabPanels[stageBeingEditedIndex].gameObject.SetActive(true);

            for (int i = 0; i < storyInputFields.Length; i++)
            {
                // A stage is shown when its index is at or below both the edited stage and the
                // last completed stage. For example, editing 0 with 1 completed shows stages 0 and
                // 1 and hides 2.
                bool stageBeingEditedExceedsLastCompletedStage = i > Mathf.Max(stageBeingEditedIndex, lastCompletedStageIndex);
                stageTabToggles[i].gameObject.SetActive(!stageBeingEditedExceedsLastCompletedStage);
                if (!stageBeingEditedExceedsLastCompletedStage)
                {
                    bool isInputActive = i == stageBeingEditedIndex;
                    // Visible stages other than the edited one stay readable but cannot be
                    // changed.
                    storyInputFields[i].readOnly = !isInputActive;
                    storyInputFields[i].text = storyTexts[i];
                    if (isInputActive)
                    {
                        // Removed again by the next setup or by OnDestroy.
                        storyInputFields[i].onValueChanged.AddListener(OnUpdateStoryText);
                    }
                }
            }
        }

        public void AddWordToList(string word)
        {
            TMP_Text wordChipText = Instantiate(wordChipPrefab, wordListContainer)
                .GetComponentInChildren<TMP_Text>(true);
            wordChipText.SetText(word);
        }

        public void SetStoryPlaceholderText(string text, int stageIndex)
        {
            // An out-of-range stage index is ignored.
            if (stageIndex < 0 || stageIndex >= storyPlaceholderTexts.Length)
            {
                return;
            }
            
            storyPlaceholderTexts[stageIndex].text = text;
        }
    }
}
