/*
 * Binds the story naming screen's input field and buttons to a StoryNamerPresenter, forwarding
 * text changes, continue and return as events. It exposes error, confirmation and tutorial
 * displays for the presenter to call. The presenter is built from the stored story edition and the
 * user's first-story flag. On close, the view copies the presenter's name edition into
 * storyNameEditionData only if one was produced.
 */
using System;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryNamerView : View<StoryNamerPresenter, StoryNamerScreen, StoryNamerEndMessage>,
        IThrowErrorView,
        IThrowConfirmationView
    {
        [Header("Story Namer")]
        [SerializeField] private Button continueButton = default;
        [SerializeField] private Button returnButton = default; 
        [SerializeField] private TMPro.TMP_InputField nameInputField = default;

        // Achievements
        [SerializeField] private GameObject achievementsTutorial = default;

        [Header("Input & Output Data")]
        [SerializeField] private UserData userData = default;
        [SerializeField] private StoryEditionData storyEditionData = default;
        [SerializeField] private StoryNameEditionData storyNameEditionData = default;

        [Header("Music Setting")]
        [SerializeField] private string musicName = "amb_introclean";
        
        [Header("Error Data")]
        [SerializeField] private ErrorData storyUpdateErrorData = default;

        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData loseChangesConfirmationData = default;

        public event Action<string> OnStoryNameChanged;
        public event Action OnContinued;
        public event Action OnReturned;

        public event Action<ErrorData, string[]> OnErrorThrown;

        /// <summary>
        /// The confirmation data carries its own accept action, which is set just before this event
        /// is raised.
        /// </summary>
        public event Action<ConfirmationData> OnConfirmationThrown;

        // Presenter.
        protected override void OnInitialize()
        {
            // userData.data.isFirstStory decides whether the presenter turns on the achievements
            // tutorial.
            presenter = new StoryNamerPresenter(this, storyEditionData.data, userData.data.isFirstStory);
        }

        protected override void OnFinalize()
        {
            // A null output leaves the previously stored name edition untouched.
            if(presenter.StoryNameEditionOutput != null)
            {
                storyNameEditionData.data = presenter.StoryNameEditionOutput;
            }
        }

        // Buttons
        protected override void OnStart()
        {
            PrivaNia.Audio.BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
            continueButton.onClick.AddListener(OnContinue);
            returnButton.onClick.AddListener(OnReturn);
            nameInputField.onValueChanged.AddListener(OnChangeStoryName);
            // The per-change and end-of-edit callbacks feed the same handler, so the presenter
            // ends up with the field's latest text either way.
            nameInputField.onEndEdit.AddListener(OnChangeStoryName);
            InputFieldLimitUtility.LimitCharactersInInputField(nameInputField);
        }

        protected override void OnDestruction()
        {
            continueButton.onClick.RemoveListener(OnContinue);
            returnButton.onClick.RemoveListener(OnReturn);
            nameInputField.onValueChanged.RemoveListener(OnChangeStoryName);
            nameInputField.onEndEdit.RemoveListener(OnChangeStoryName);
        }

        private void OnChangeStoryName(string name)
        {
            OnStoryNameChanged?.Invoke(name);
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        /// <summary>
        /// Show the error when the story is unable to finish being updated.
        /// </summary>
        public void ShowStoryUpdateError()
        {
            OnErrorThrown?.Invoke(storyUpdateErrorData, null);
        }

        /// <summary>
        /// Shows the popup to confirm that the user wishes to return and lose unsaved changes.
        /// </summary>
        /// <param name="onAccept">The action to invoke when the confirmation is accepted.</param>
        public void ShowLoseChangesConfirmation(Action onAccept)
        {
            // Each call replaces acceptAction on the shared confirmation data, so only the latest
            // callback runs; the null-conditional makes a null onAccept do nothing.
            loseChangesConfirmationData.acceptAction = () => { onAccept?.Invoke(); };
            OnConfirmationThrown?.Invoke(loseChangesConfirmationData);
        }

        public void EnableAchievementsTutorial()
        {
            // Only ever switched on; nothing in this view hides the tutorial again.
            achievementsTutorial.SetActive(true);
        }
    }
}
