/*
 * Runs the end-of-story screen. The constructor shows stage previews, the story name, the details
 * pop-up and the activity button from the inputs. Handlers build StoryEdition and StoryNameEdition
 * outputs and finalize with a message. A name typed on this screen replaces the input name
 * whenever it is non-empty. Continuing is the only path that saves, through
 * storySaver.UpdateStory, and it finalizes only after the save succeeds.
 */
using UnityEngine;
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
    public class StoryEndPresenter : Presenter<StoryEndView>
    {
        public StoryEdition StoryEditionOutput { get; private set; }
        public StoryNameEdition StoryNameEditionOutput { get; private set; }

        /// <summary>
        /// Used only to save the story name when continuing.
        /// </summary>
        private readonly IStorySaver storySaver;

        private readonly StoryEdition storyEdition;
        private readonly StoryNameEdition storyNameEdition;

        private readonly StoryCharacters storyCharacters;
        private readonly StageScenarios stageScenarios;
        private readonly StageElements stageElements;
        private readonly StagesMusic stagesMusic;

        private readonly StoryText storyText;

        /// <summary>
        /// Name typed on this screen; null or empty means the input name is kept.
        /// </summary>
        private string updatedStoryName;

        public StoryEndPresenter(StoryEndView view, StoryEdition storyEdition, StoryNameEdition storyNameEdition,
                                 StoryCharacters storyCharacters, StageScenarios stageScenarios,
                                 StageElements stageElements, StagesMusic stagesMusic,
                                 StoryText storyText) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.storyEdition = storyEdition;
            this.storyNameEdition = storyNameEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stageElements = stageElements;
            this.stagesMusic = stagesMusic;
            this.storyText = storyText;

            // -1 means no linked activity, which disables the activity button.
            int linkedActivityId = -1;

            if (storyEdition != null)
            {
                linkedActivityId = storyEdition.linkedActivityId;

                // Receives the index of the last completed stage to set up the details pop-up.
                view.InitializeStoryDetailsPopUp(storyEdition.lastCompletedStageIndex);
            }

            if (stageScenarios != null)
                view.SetStagesPreviews(stageScenarios.stageScreenshotsPerStage);

            if (storyEdition != null)
                view.SetStoryName(storyNameEdition.storyName);

            // The button is available only when a linked activity id was read.
            view.SetActivityButtonAvailable(linkedActivityId != -1);
            SetInitialScreen();
        }


        protected override void AddViewListeners()
        {
            view.OnShowActivitySelected += OnSelectShowActivity;
            view.OnContinued += OnContinue;
            view.OnExited += OnExit;
            view.OnStoryNameEdited += OnEditStoryName;
            view.OnEditPreviousStageSelected += OnSelectEditPreviousStage;
            view.OnStageDetailsSelected += OnSelectStageDetails;
        }

        protected override void RemoveViewListeners()
        {
            view.OnShowActivitySelected -= OnSelectShowActivity;
            view.OnContinued -= OnContinue;
            view.OnExited -= OnExit;
            view.OnStoryNameEdited -= OnEditStoryName;
            view.OnEditPreviousStageSelected -= OnSelectEditPreviousStage;
            view.OnStageDetailsSelected -= OnSelectStageDetails;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryEndScreen.StoryEnd);
        }

        private void OnSelectShowActivity()
        {
            // Passes the input edition object on unchanged; only the name output is rebuilt.
            StoryEditionOutput = storyEdition;
            StoryNameEditionOutput = new StoryNameEdition
            {
                storyName = !string.IsNullOrEmpty(updatedStoryName) ? updatedStoryName : storyNameEdition.storyName
            };

            view.Finalize(StoryEndEndMessage.SelectedShowActivity);
        }

        private void OnContinue()
        {
            // Copies the input but marks the story complete and sets stageBeingEditedIndex to -1,
            // since no stage is being edited after this.
            StoryEditionOutput = new StoryEdition
            {
                storyId = storyEdition.storyId,
                linkedActivityId = storyEdition.linkedActivityId,
                stageBeingEditedIndex = -1,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                isNewStory = storyEdition.isNewStory,
                isComplete = true,

                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };

            StoryNameEditionOutput = new StoryNameEdition
            {
                storyName = !string.IsNullOrEmpty(updatedStoryName) ? updatedStoryName : storyNameEdition.storyName
            };

            view.ShowLoading();

            // Finalizes only in the success callback. On failure loading is hidden and an error is
            // shown, while the outputs already set stay in place.
            storySaver.UpdateStory(storyEdition.storyId, StoryNameEditionOutput.storyName,
                delegate
                {
                    view.HideLoading();
                    view.Finalize(StoryEndEndMessage.Continued);
                },
                delegate
                {
                    view.HideLoading();
                    view.ShowStoryUpdateError();
                });
        }

        private void OnExit()
        {
            // Both outputs are null, so nothing is handed on.
            StoryEditionOutput = null;
            StoryNameEditionOutput = null;

            view.Finalize(StoryEndEndMessage.Exited);
        }

        private void OnEditStoryName(string newName)
        {
            updatedStoryName = newName;
        }

        private void OnSelectEditPreviousStage(int stageIndex)
        {
            // Points the edition at the chosen stage; isComplete is left at its default because it
            // is not set here.
            StoryEditionOutput = new StoryEdition
            {
                storyId = storyEdition.storyId,
                stageBeingEditedIndex = stageIndex,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                linkedActivityId = storyEdition.linkedActivityId,
                isNewStory = storyEdition.isNewStory,

                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };

            StoryNameEditionOutput = new StoryNameEdition
            {
                storyName = !string.IsNullOrEmpty(updatedStoryName) ? updatedStoryName : storyNameEdition.storyName
            };

            StoryEndEndMessage message;

            // Stages 1 and 2 get their own messages; 0 and any other value use the first-stage
            // message. For example, index 5 gives SelectedEditFirstStage while
            // stageBeingEditedIndex stays 5.
            switch (stageIndex)
            {
                case 0:
                default:
                    message = StoryEndEndMessage.SelectedEditFirstStage;
                    break;

                case 1:
                    message = StoryEndEndMessage.SelectedEditSecondStage;
                    break;

                case 2:
                    message = StoryEndEndMessage.SelectedEditThirdStage;
                    break;
            }

            view.Finalize(message);
        }

        private void OnSelectStageDetails(int stageIndex)
        {
            // The text and the screenshot are read with the same stage index.
            string stageText = storyText.textsPerStage[stageIndex];
            Sprite screenshot = stageScenarios.stageScreenshotsPerStage[stageIndex];

            view.ShowStageDetails(stageIndex, stageText, screenshot);
        }
    }
}
