/*
 * Connects the story end screen's buttons, name field and stage pop-ups to a StoryEndPresenter,
 * and passes each user action to it as a C# event. OnInitialize builds the presenter from seven
 * shared data assets. OnFinalize writes back only the story edition and the story name edition, so
 * the other five assets serve as inputs here. OnStart adds listeners and OnDestruction removes
 * them. The presenter drives the display through the public setters: previews, name field,
 * activity button visibility, stage details and the update error.
 */
using System;
using PrivaNia.Common;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryEndView : View<StoryEndPresenter, StoryEndScreen, StoryEndEndMessage>,
        IThrowErrorView
    {
        [Header("Story End")]
        [SerializeField] private Button activityButton = default;
        [SerializeField] private Button continueButton = default;
        [SerializeField] private Button exitButton = default;
        /// <summary>
        /// Both arrays default to StoryData.StagesCount elements, but the inspector can serialize
        /// another length. The edit-button loops follow the serialized button count, while
        /// SetStagesPreviews assumes at least StagesCount previews.
        /// </summary>
        [SerializeField] private Button[] stageEditButtons = new Button[StoryData.StagesCount];
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private TMPro.TMP_InputField storyNameField = default; 
        [SerializeField] private StorySummaryPopupsController storySummaryPopupsController = default;
        [SerializeField] private StageDetailsPopUp stageDetailsPopUp = default;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = default;
        [SerializeField] private StoryNameEditionData storyNameEditionData = default;
        [SerializeField] private StoryCharactersData storyCharactersData = default;
        [SerializeField] private StageScenariosData stageScenariosData = default;
        [SerializeField] private StageElementsData stageElementsData = default;
        [SerializeField] private StagesMusicData stagesMusicData = default;
        [SerializeField] private StoryTextData storyTextData = default;

        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData = default;

        [Header("Error Data")]
        [SerializeField] private ErrorData storyUpdateErrorData = default;
        
        public event Action OnShowActivitySelected;
        public event Action OnContinued;
        public event Action OnExited;
        public event Action<string> OnStoryNameEdited;

        public event Action<int> OnEditPreviousStageSelected;
        public event Action<int> OnStageDetailsSelected;

        public event Action<ErrorData, string[]> OnErrorThrown;
        
        // Views must initialize their presenter.
        protected override void OnInitialize()
        {
            // Passes the current .data of every input asset; the presenter's outputs are read back
            // in OnFinalize.
            presenter = new StoryEndPresenter(
                this,
                storyEditionData.data,
                storyNameEditionData.data,
                storyCharactersData.data,
                stageScenariosData.data,
                stageElementsData.data,
                stagesMusicData.data,
                storyTextData.data);
        }

        // Views output necessary data when closing.
        protected override void OnFinalize()
        {
            // These two assets take the presenter's outputs as they are, null included; the other
            // five input assets are left unchanged.
            storyEditionData.data = presenter.StoryEditionOutput;
            storyNameEditionData.data = presenter.StoryNameEditionOutput;
        }

        // Add all necessary event listeners when starting.
        protected override void OnStart()
        {
            // The stage details request comes from the pop-ups controller's own C# event rather
            // than from a button, so it is subscribed with += and must be unsubscribed in
            // OnDestruction.
            storySummaryPopupsController.OnStageDetailsSelected += OnSelectStageDetails;
            activityButton.onClick.AddListener(OnSelectShowActivity);
            continueButton.onClick.AddListener(OnContinue);
            exitButton.onClick.AddListener(OnExit);
            // onValueChanged fires on every edit, so the presenter receives each intermediate
            // name, not only the final one.
            storyNameField.onValueChanged.AddListener(OnEditStoryName);
            AddEditButtonsListeners();
        }

        // Remove all event listeners when setting destruction.
        protected override void OnDestruction()
        {
            storySummaryPopupsController.OnStageDetailsSelected -= OnSelectStageDetails;
            activityButton.onClick.RemoveListener(OnSelectShowActivity);
            continueButton.onClick.RemoveListener(OnContinue);
            exitButton.onClick.RemoveListener(OnExit);
            storyNameField.onValueChanged.RemoveListener(OnEditStoryName);
            RemoveEditButtonsListeners();
        }

        private void AddEditButtonsListeners()
        {
            for(int i = 0; i < stageEditButtons.Length; i++)
            {
                // Copying the loop counter is needed because a lambda captures the variable
                // itself. Without the copy, every button would report the counter's final value,
                // stageEditButtons.Length.
                int stageIndex = i;
                stageEditButtons[i].onClick.AddListener(() => { OnSelectEditPreviousStage(stageIndex); });
            }
        }

        private void RemoveEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; i++)
            {
                // RemoveAllListeners is used because the anonymous delegates added in
                // AddEditButtonsListeners cannot be referenced. It also drops any other runtime
                // listeners on these buttons.
                stageEditButtons[i].onClick.RemoveAllListeners();
            }
        }

        private void OnSelectShowActivity()
        {
            OnShowActivitySelected?.Invoke();
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        private void OnExit()
        {
            OnExited?.Invoke();
        }

        private void OnEditStoryName(string input)
        {
            OnStoryNameEdited?.Invoke(input);
        }

        private void OnSelectEditPreviousStage(int stageIndex)
        {
            OnEditPreviousStageSelected?.Invoke(stageIndex);
        }

        private void OnSelectStageDetails(int stageIndex)
        {
            OnStageDetailsSelected?.Invoke(stageIndex);
        }

        /// <summary>
        /// Initialize the story sumary pop-ups controller.
        /// </summary>
        /// <param name="lastCompletedStageIndex">The last completed stage index.</param>
        public void InitializeStoryDetailsPopUp(int lastCompletedStageIndex)
        {
            // The controller raises OnStageDetailsSelected back to this view, which was subscribed
            // in OnStart.
            storySummaryPopupsController.Initialize(stageDetailsPopUp, lastCompletedStageIndex);
        }

        /// <summary>
        /// Set the previews of the stage scenarios.
        /// </summary>
        /// <param name="stageCaptures"></param>
        public void SetStagesPreviews(Sprite[] stageCaptures)
        {
            // Indexes both arrays up to StoryData.StagesCount, so stageCaptures and stagePreviews
            // must each hold at least that many entries or an IndexOutOfRangeException is thrown.
            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                stagePreviews[i].sprite = stageCaptures[i];
            }
        }

        /// <summary>
        /// Show the name of the story.
        /// </summary>
        /// <param name="storyName">The name of the story to show.</param>
        public void SetStoryName(string storyName)
        {
            storyNameField.text = storyName;
        }

        /// <summary>
        /// Sets whether or not the activity button is available.
        /// </summary>
        /// <param name="isAvailable">The status to set.</param>
        public void SetActivityButtonAvailable(bool isAvailable)
        {
            // Switches the whole button object on or off instead of toggling interactability, so
            // an unavailable button is not shown at all.
            activityButton.gameObject.SetActive(isAvailable);
        }

        /// <summary>
        /// Show the details of a phase.
        /// </summary>
        /// <param name="stageIndex">The stage index.</param>
        /// <param name="story">The story to show.</param>
        /// <param name="preview">The preview capture for the story.</param>
        public void ShowStageDetails(int stageIndex, string story, Sprite preview)
        {
            // stageIndex must be a valid index into stagesInfoData.stageTitles. The title comes
            // from this view's data, while the story text and preview come from the caller.
            string stageTitle = stagesInfoData.stageTitles[stageIndex];
            storySummaryPopupsController.ShowStageDetails(stageTitle, story, preview);
        }

        /// <summary>
        /// Show the error when the story is unable to finish being updated.
        /// </summary>
        public void ShowStoryUpdateError()
        {
            // Raises the error event with the stored error data and no message arguments; what
            // appears depends on whoever listens to OnErrorThrown.
            OnErrorThrown?.Invoke(storyUpdateErrorData, null);
        }
    }
}
