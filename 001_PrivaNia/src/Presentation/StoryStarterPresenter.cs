/*
 * Runs the start of a new story. The user may look up an activity by code through the server
 * communication manager. Starting then saves a new story and, on success, fills every output with
 * a fresh, empty set of data before finishing. chosenActivity is the state shared between the
 * lookup, change-activity and start steps, and an activity id of -1 stands for no linked activity.
 * All outputs stay null unless the save succeeds.
 */
using System;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Common;
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
    public class StoryStarterPresenter : Presenter<StoryStarterView>
    {
        private readonly IStorySaver storySaver;
        /// <summary>
        /// Set only by a successful lookup and cleared by OnSelectChangeActivity.
        /// </summary>
        private Activity chosenActivity;

        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryNameEdition StoryNameEditionOutput { get; private set; }
        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageScenarios StageScenariosOutput { get; private set; }
        public StageElements StageElementsOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }
        public StoryText StoryTextOutput { get; private set; }
        public LocalAchievementsStatus LocalAchievementsStatusOutput { get; private set; }
        public Activity ActivityOutput { get; private set; }

        public StoryStarterPresenter(StoryStarterView view) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnReturnedSelected += OnReturn;
            view.OnNewStoryStarted += OnStartNewStory;
            view.OnActivityChecked += OnCheckActivity;
            view.OnChangeActivitySelected += OnSelectChangeActivity;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturnedSelected -= OnReturn;
            view.OnNewStoryStarted -= OnStartNewStory;
            view.OnActivityChecked -= OnCheckActivity;
            view.OnChangeActivitySelected -= OnSelectChangeActivity;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryStarterScreen.Welcome);
        }

        private void OnReturn()
        {
            view.Finalize(StoryStarterEndMessage.Returned);
        }

        private void OnStartNewStory()
        {
            view.DisableWelcomeScreenButtons();
            // With no activity chosen, the story is saved with -1 as its activity id.
            int chosenActivityId = chosenActivity != null ? chosenActivity.id : -1;
            view.ResetJournalData();
            // The story is first created in storage with a fixed placeholder name. Only the
            // success callback builds the outputs and finishes; the failure callback just shows an
            // error.
            storySaver.SaveStory(
                "Nueva historia",
                chosenActivityId,
                (Story story) => { StartEditingNewStory(story); },
                () => { view.ShowStoryError(); }
            );
        }

        private void OnCheckActivity(string activityCode)
        {
            view.DisableWelcomeScreenButtons();
            // Empty or whitespace-only codes skip the server call and report the error straight
            // away, without the loading indicator.
            if (!string.IsNullOrEmpty(activityCode) && !string.IsNullOrWhiteSpace(activityCode))
            {
                view.SetActivityLoadingStatus(true);
                // There are three outcomes: a found activity moves to the details screen, a string
                // error is reported as a bad code, and an exception as a connection error. Each
                // one first clears the loading status.
                Singleton<ServerCommunicationManager>.Instance.SearchActivity(
                    activityCode,
                    (Activity activity) =>
                    {
                        chosenActivity = activity;
                        view.SetActivityLoadingStatus(false);
                        view.LoadActivityDetails(activity);
                        view.ShowScreen(StoryStarterScreen.ActivityDetails);
                    },
                    (string exception) => 
                    {
                        view.SetActivityLoadingStatus(false);
                        view.ShowActivityError(activityCode);
                    },
                    (Exception exception) => 
                    {
                        view.SetActivityLoadingStatus(false);
                        view.ShowConnectionError();
                    });
            }
            else
            {
                view.ShowActivityError(activityCode);
            }
        }

        private void OnSelectChangeActivity()
        {
            view.EnableWelcomeScreenButtons();
            chosenActivity = null;
            view.ShowScreen(StoryStarterScreen.Welcome);
        }

        private void StartEditingNewStory(Story story)
        {
            StoryEditionOutput = new StoryEdition
            {
                storyId = story.id,
                linkedActivityId = chosenActivity != null ? chosenActivity.id : -1,
                stageBeingEditedIndex = 0,
                lastCompletedStageIndex = -1,
                isNewStory = true
            };
            // Achievements are reset on the shared manager and also replaced locally by a new
            // status object.
            Common.SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.ResetAchievements();
            LocalAchievementsStatusOutput = new LocalAchievementsStatus();
            ActivityOutput = chosenActivity;
            StoryNameEditionOutput = new StoryNameEdition();
            StoryCharactersOutput = new StoryCharacters();
            StageScenariosOutput = new StageScenarios();
            StageElementsOutput = new StageElements();
            StagesMusicOutput = new StagesMusic();
            StoryTextOutput = new StoryText();
            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                // Gives each stage an int array of CharacterSlotsCount zeros; this relies on
                // phaseCharactersIdsPerStage already having at least StagesCount slots.
                StoryCharactersOutput.phaseCharactersIdsPerStage[i] = new int[StoryData.CharacterSlotsCount];
            }

            view.Finalize(StoryStarterEndMessage.StartedNewStory);
        }
    }
}
