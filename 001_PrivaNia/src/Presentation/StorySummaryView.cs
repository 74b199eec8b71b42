/*
 * Displays a story summary: stage previews, edit buttons, the story name and character slots.
 * OnInitialize reads the current story data assets, hands them to a new StorySummaryPresenter,
 * which fills the UI through the public setters, and resets the tutorial notification flag. Button
 * clicks and popup selections are relayed as events to the presenter. OnFinalize stores the
 * presenter's StoryEditionOutput back into storyEditionData, which is the only asset this view
 * writes.
 */
using System;
using PrivaNia.Communication.Model;
using PrivaNia.ImmersiveStage.Tutorial;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StorySummaryView : View<StorySummaryPresenter, StorySummaryScreen, StorySummaryEndMessage>
    {
        [Header("Story Summary")]
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private Button[] stageEditButtons = new Button[StoryData.StagesCount];
        [SerializeField] private Button continueButton;
        [SerializeField] private Button exitButton;
        [SerializeField] private TMP_Text storyNameText;
        /// <summary>
        /// LoadCharacters indexes these slots by character position, so there must be at least as
        /// many slots as characters passed in.
        /// </summary>
        [SerializeField] private StoryCharacterElement[] characterSlots = new StoryCharacterElement[StoryData.CharacterSlotsCount];
        [SerializeField] private StorySummaryPopupsController storySummaryPopupsController;
        [SerializeField] private StageDetailsPopUp stageDetailsPopUp;
        
        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData;
        [SerializeField] private StoryNameEditionData storyNameEditionData;
        [SerializeField] private StageScenariosData stageScenariosData;
        [SerializeField] private StoryCharactersData storyCharactersData;
        [SerializeField] private StageElementsData stageElementsData;
        [SerializeField] private StagesMusicData stagesMusicData;
        [SerializeField] private StoryTextData storyTextData;
        [SerializeField] private TutorialStateData bigNotificationState;
        
        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData;
        
        public event Action OnContinued;
        public event Action OnExited;
        public event Action<int> OnEditPreviousStageSelected;
        public event Action<int> OnStoryDetailSelected;

        protected override void OnInitialize()
        {
            presenter = new StorySummaryPresenter(
                this,
                storyEditionData.data,
                storyNameEditionData.data,
                storyCharactersData.data,
                stageScenariosData.data,
                stageElementsData.data,
                stagesMusicData.data,
                storyTextData.data);

            // Runs on every initialization, so the notification state is marked not completed each
            // time the summary opens.
            bigNotificationState.Completed = false;
        }

        protected override void OnFinalize()
        {
            // Writes null when the presenter ended by exiting.
            storyEditionData.data = presenter.StoryEditionOutput;
        }

        protected override void OnStart() 
        {
            storySummaryPopupsController.OnStageDetailsSelected += OnSelectStoryDetail;

            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnExit);
            AddEditButtonsListeners();
        }

        protected override void OnDestruction()
        {
            storySummaryPopupsController.OnStageDetailsSelected -= OnSelectStoryDetail;
            
            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnExit);
            RemoveEditButtonsListeners();
        }

        private void AddEditButtonsListeners()
        {
            for (var i = 0; i < stageEditButtons.Length; i++)
            {
                // A for loop shares one variable across iterations, so without this copy every
                // lambda would see its final value: with three buttons each click would pass 3
                // instead of 0, 1 or 2.
                var stageIndex = i;
                stageEditButtons[i].onClick.AddListener(() => { OnSelectEditPreviousStage(stageIndex); });
            }
        }

        private void RemoveEditButtonsListeners()
        {
            for (var i = 0; i < stageEditButtons.Length; i++)
            {
                // The lambdas are not kept, so they cannot be removed one by one; this also
                // removes any other listener on these buttons.
                stageEditButtons[i].onClick.RemoveAllListeners();
            }
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        private void OnExit()
        {
            OnExited?.Invoke();
        }

        private void OnSelectEditPreviousStage(int stageIndex)
        {
            OnEditPreviousStageSelected?.Invoke(stageIndex);
        }

        private void OnSelectStoryDetail(int stageIndex)
        {
            OnStoryDetailSelected?.Invoke(stageIndex);
        }

        public void InitializeStoryDetailsPopUp(int lastCompletedStageIndex)
        {
            storySummaryPopupsController.Initialize(stageDetailsPopUp, lastCompletedStageIndex);
        }

        public void SetStagesPreviews(Sprite[] stageCaptures, int stageBeingEditedIndex)
        {
            for (var i = 0; i < StoryData.StagesCount; i++)
            {
                // Only stages before the one being edited get a preview and an edit button: with
                // index 2, stages 0 and 1 show their capture and button, stage 2 has its button
                // hidden and its sprite left as it was.
                var isEditableStage = i < stageBeingEditedIndex;
                
                if (isEditableStage)
                    stagePreviews[i].sprite = stageCaptures[i];
                
                stageEditButtons[i].gameObject.SetActive(isEditableStage);
            }
        }

        public void ShowStageDetails(int stageIndex, string story, Sprite preview)
        {
            // The title is looked up by the same stage index used for the text and capture.
            var stageTitle = stagesInfoData.stageTitles[stageIndex];
            storySummaryPopupsController.ShowStageDetails(stageTitle, story, preview);
        }

        public void SetStoryName(string storyName)
        {
            storyNameText.text = storyName;
        }

        public void LoadCharacters(CharacterData[] addedCharacters)
        {
            // Loops over the characters given, not the slots, so slots past the end of
            // addedCharacters keep their previous content; a null entry shows an empty slot.
            for (int i = 0; i < addedCharacters.Length; i++)
            {
                if (addedCharacters[i] != null)
                {
                    var characterName = addedCharacters[i].sheetData.name;
                    var bodyType = addedCharacters[i].bodyType;
                    var characterSprite = addedCharacters[i].thumbnailSprite;
                    characterSlots[i].SetCharacterPreview(characterName, bodyType, characterSprite, null);
                }
                else
                    characterSlots[i].SetPreviewEmpty();
            }
        }
    }
}
