/*
 * Shows an activity's details next to a journal tab and keeps the journal answers in a serialized
 * data object. On initialization it builds the presenter from the activity data, and the presenter
 * fills the detail labels through LoadActivityDetails. It then restores the saved journal toggles
 * and input texts, but only when both arrays exist. On finalization it writes the current toggle
 * states and input texts back into that same data object, so they can be restored the next time
 * the view opens. Connection errors and return clicks are passed on as events for other components
 * to handle.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using PrivaNia.Audio;
using PrivaNia.Communication.Model;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// View for activity information and creating response with journal for the information.
    /// </summary>
    public class ActivityFullDetailsView : View<ActivityFullDetailsPresenter, ActivityFullDetailsScreen, ActivityFullDetailsEndMessage>,
		IThrowErrorView
    {
        [Header("Activity Full Details")]
        [SerializeField] private Button returnButton;

        [SerializeField] private GameObject journalTab;
		[SerializeField] private ActivityDetailsView activityDetailsView;
		[SerializeField] private JournalView journalView;

		[Header("Input Data")]
		[SerializeField] private ActivityData activityData;

		[Header("Input & Output Data")]
		[SerializeField] private JournalData journalData;

        [Header("Error Data")]
        [SerializeField] private ErrorData connectionErrorData;

        [Header("Music")]
        [SerializeField] private string musicName = "amb_introflutes";

        public event Action OnReturned;
        public event Action<ErrorData, string[]> OnErrorThrown;

        #region View Implementation

        protected override void OnInitialize()
		{
			presenter = new ActivityFullDetailsPresenter(this, activityData.data);
			// Both arrays must be non-null before anything is restored. An empty but non-null
			// array is still handed to the journal view.
			if(journalData != null && journalData.Steps != null && journalData.DifficultyExperience != null)
			{
				LoadJournalData();
			}
		}

		protected override void OnStart()
		{
            returnButton.onClick.AddListener(OnReturn);
            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
		}

		/// <summary>
		/// Saving happens on finalization rather than on each edit, so the journal data reflects
		/// the controls as they stand when the view closes.
		/// </summary>
		protected override void OnFinalize()
		{
			SaveJournalData();
		}

		protected override void OnDestruction()
		{
			returnButton.onClick.RemoveListener(OnReturn);
		}

		private void OnReturn()
		{
			OnReturned?.Invoke();
		}

		/// <summary>
		/// Passes a null argument array with the connection error data.
		/// </summary>
		public void ShowConnectionError()
		{
			OnErrorThrown?.Invoke(connectionErrorData, null);
		}

        #endregion // View Implementation

        #region Public Methods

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

			// Each flag enables one journal section. For example, has_tasks true with
			// has_indicators false shows the tab with only the story structure section.
			bool hasStoryStructureSection = Convert.ToBoolean(activity.has_tasks);
			bool hasDifficultySection = Convert.ToBoolean(activity.has_indicators);

			// The journal tab is hidden only when both sections are off, and the early return
			// leaves the section toggles untouched.
			if(!(hasStoryStructureSection || hasDifficultySection))
			{
				journalTab.SetActive(false);
				return;
			}

			journalTab.SetActive(true);
			journalView.ToggleStoryStructureSection(hasStoryStructureSection);
			journalView.ToggleDifficultySection(hasDifficultySection);
		}

		#endregion // Public Methods

		#region Journal Methods

		private void LoadJournalData()
		{
			journalView.SetToggles(journalData.Steps);
			journalView.SetInputFields(journalData.DifficultyExperience);
		}

		private void SaveJournalData()
		{
			if(journalData != null)
			{
				Toggle[] toggles = journalView.GetToggles();
				// A null or empty Steps array is replaced by one sized to the toggle count.
				// Otherwise the existing length is kept, and entry i takes the state of toggle i.
				// With four toggles and no saved steps, Steps becomes four flags read from those
				// toggles.
				if(journalData.Steps == null || journalData.Steps.Length == 0)
				{
					journalData.Steps = new bool[toggles.Length];
				}
				for(int i = 0; i < journalData.Steps.Length; ++i)
				{
					journalData.Steps[i] = toggles[i].isOn;
				}

				TMP_InputField[] inputFields = journalView.GetInputFields();
				// Same rule as for Steps, this time sized to the input field count, and entry i
				// takes input field i's text.
				if(journalData.DifficultyExperience == null || journalData.DifficultyExperience.Length == 0)
				{
					journalData.DifficultyExperience = new string[inputFields.Length];
				}
				for(int i = 0; i < journalData.DifficultyExperience.Length; ++i)
				{
					journalData.DifficultyExperience[i] = inputFields[i].text;
				}
			}
		}

		#endregion // Journal Methods
	}
}
