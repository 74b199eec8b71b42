/*
 * Runs the welcome screen where a story is started either freely or from an activity code. UI
 * buttons and the code field are turned into plain C# events that the StoryStarterPresenter
 * subscribes to, and the presenter calls back into the public methods here to toggle buttons, show
 * loading, fill activity details or raise errors. OnStart wires the UI listeners and OnDestruction
 * unwires them. OnFinalize copies the presenter's output objects into the shared data assets, the
 * same asset types that StorySummaryView reads in its own OnInitialize.
 */
using System;
using PrivaNia.Communication.Model;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryStarterView : View<StoryStarterPresenter, StoryStarterScreen, StoryStarterEndMessage>,
        IThrowErrorView
    {
        /// <summary>
        /// Header only groups the serialized fields in the Unity inspector and has no runtime
        /// effect.
        /// </summary>
        [Header("Welcome Screen")] 
        [SerializeField] private Button backButton;
        [SerializeField] private Button startNewStoryButton;
        [SerializeField] private Button viewActivityButton;
        [SerializeField] private TMP_Text checkActivityButtonText;
        [SerializeField] private TMP_InputField activityCodeInputField;
        
        [Header("Activity Details")]
        [SerializeField] private Button useActivityButton;
        [SerializeField] private Button changeActivityButton;
        [SerializeField] private ActivityDetailsView activityDetailsView;

        [Header("Output Data")]
        [SerializeField] private StoryEditionData storyEditionData;
        [SerializeField] private StoryNameEditionData storyNameEditionData;
        [SerializeField] private StoryCharactersData storyCharactersData;
        [SerializeField] private StageScenariosData stageScenariosData;
        [SerializeField] private StageElementsData stageElementsData;
        [SerializeField] private StagesMusicData stagesMusicData;
        [SerializeField] private StoryTextData storyTextData;
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData;
        [SerializeField] private ActivityData activityData;
        [SerializeField] private JournalData journalData;
        
        /// <summary>
        /// The three ErrorData assets are never shown here; they are forwarded through
        /// OnErrorThrown so whoever subscribes decides how to display them.
        /// </summary>
        [Header("Errors Data")]
        [SerializeField] private ErrorData activityErrorData;
        [SerializeField] private ErrorData storyErrorData;
        [SerializeField] private ErrorData connectionErrorData;
        
        public event Action<string> OnActivityChecked;
        public event Action OnNewStoryStarted;
        public event Action OnChangeActivitySelected;
        public event Action OnReturnedSelected;
        public event Action<ErrorData, string[]> OnErrorThrown;
        
        protected override void OnInitialize()
        {
            // The presenter gets this view as its only input, so all data it needs arrives later
            // through the events below.
            presenter = new StoryStarterPresenter(this);
        }

        protected override void OnFinalize()
        {
            // Every output is overwritten, including with whatever the presenter holds when the
            // flow ended, so a null output clears the asset. journalData is not written here; it
            // is only cleared by ResetJournalData.
            storyEditionData.data = presenter.StoryEditionOutput;
            storyNameEditionData.data = presenter.StoryNameEditionOutput;
            storyCharactersData.data = presenter.StoryCharactersOutput;
            stageScenariosData.data = presenter.StageScenariosOutput;
            stageElementsData.data = presenter.StageElementsOutput;
            stagesMusicData.data = presenter.StagesMusicOutput;
            storyTextData.data = presenter.StoryTextOutput;
            localAchievementsStatusData.data = presenter.LocalAchievementsStatusOutput;
            activityData.data = presenter.ActivityOutput;
        }

        protected override void OnStart()
        {
            AddUIListeners();
            ResetWelcomeFields();
        }

        protected override void OnDestruction()
        {
            RemoveUIListeners();
        }

        /// <summary>
        /// Each handler is a method group, and delegates built from the same method on the same
        /// instance compare equal, which is what lets RemoveUIListeners detach them one by one.
        /// </summary>
        private void AddUIListeners()
        {
            backButton.onClick.AddListener(OnSelectReturn);
            activityCodeInputField.onValueChanged.AddListener(OnActivityCodeFill);
            startNewStoryButton.onClick.AddListener(OnStartNewStory);
            viewActivityButton.onClick.AddListener(OnCheckActivity);
            // Both the start button and the use-activity button raise OnNewStoryStarted, so the
            // view does not tell the presenter which of the two was pressed.
            useActivityButton.onClick.AddListener(OnStartNewStory);
            changeActivityButton.onClick.AddListener(OnSelectChangeActivity);
        }

        private void RemoveUIListeners()
        {
            backButton.onClick.RemoveListener(OnSelectReturn);
            activityCodeInputField.onValueChanged.RemoveListener(OnActivityCodeFill);
            startNewStoryButton.onClick.RemoveListener(OnStartNewStory);
            viewActivityButton.onClick.RemoveListener(OnCheckActivity);
            useActivityButton.onClick.RemoveListener(OnStartNewStory);
            changeActivityButton.onClick.RemoveListener(OnSelectChangeActivity);
        }

        /// <summary>
        /// Starts with an empty code, so the view button is disabled until OnActivityCodeFill sees
        /// real text.
        /// </summary>
        private void ResetWelcomeFields()
        {
            activityCodeInputField.text = string.Empty;
            viewActivityButton.interactable = false;
            checkActivityButtonText.text = "Ver actividad";
        }

        private void OnActivityCodeFill(string input)
        {
            // IsNullOrWhiteSpace already covers null and empty, so the button is enabled only when
            // the input has at least one non-whitespace character: "   " disables it, " ab1 "
            // enables it.
            viewActivityButton.interactable = !string.IsNullOrEmpty(input) && !string.IsNullOrWhiteSpace(input);
        }

        /// <summary>
        /// Sets both buttons without looking at the code field, so the view button can become
        /// clickable even while the field is empty.
        /// </summary>
        public void EnableWelcomeScreenButtons()
        {
            startNewStoryButton.interactable = true;
            viewActivityButton.interactable = true;
        }

        public void DisableWelcomeScreenButtons()
        {
            startNewStoryButton.interactable = false;
            viewActivityButton.interactable = false;
        }

        private void OnSelectReturn()
        {
            OnReturnedSelected?.Invoke();
        }

        private void OnStartNewStory()
        {
            OnNewStoryStarted?.Invoke();
        }

        private void OnCheckActivity()
        {
            // Sends the raw field text, untrimmed; any validation of the code happens in the
            // subscriber.
            OnActivityChecked?.Invoke(activityCodeInputField.text);
        }

        private void OnSelectChangeActivity()
        {
            OnChangeActivitySelected?.Invoke();
        }

        public void ShowActivityError(string incorrectCode)
        {
            // The rejected code is passed as a one-element argument array, while the story and
            // connection errors pass null for their arguments.
            OnErrorThrown?.Invoke(activityErrorData, new[] {incorrectCode});
        }

        public void ShowStoryError()
        {
            OnErrorThrown?.Invoke(storyErrorData, null);
        }
        
        public void ShowConnectionError()
        {
            OnErrorThrown?.Invoke(connectionErrorData, null);
        }

        public void SetActivityLoadingStatus(bool isLoading)
        {
            // Ending the load re-enables the button whatever the field holds, and the label goes
            // back to the same text ResetWelcomeFields sets.
            viewActivityButton.interactable = !isLoading;
            checkActivityButtonText.text = !isLoading ? "Ver actividad" : "Cargando...";
        }

        /// <summary>
        /// Copies twelve fields of the activity into the details panel one setter at a time; a null
        /// activity throws on the first access.
        /// </summary>
        public void LoadActivityDetails(Activity activity)
        {
            activityDetailsView.SetActivityTitle(activity.title);
            activityDetailsView.SetDueDate(activity.due_date);
            activityDetailsView.SetTeacherName(activity.teacher_name);
            activityDetailsView.SetTarget(activity.target); 
            activityDetailsView.SetMissionTitle(activity.mission_label);
            activityDetailsView.SetMissionDescription(activity.mission);
            activityDetailsView.SetBeforeStartTitle(activity.before_start_label);
            activityDetailsView.SetBeforeStartDescription(activity.before_start);
            activityDetailsView.SetRememberTitle(activity.remember_label);
            activityDetailsView.SetRememberDescription(activity.remember);
            activityDetailsView.SetCharactersDefinitionTitle(activity.characters_definition_label);
            activityDetailsView.SetCharactersDefinitionDescription(activity.characters_definition);
        }

        /// <summary>
        /// Clears only the journal's steps and difficulty experience; other fields of journalData
        /// are left as they were.
        /// </summary>
        public void ResetJournalData()
        {
            journalData.Steps = null;
            journalData.DifficultyExperience = null;
        }
    }
}
