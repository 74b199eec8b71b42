/*
 * Shows the summary of a story in progress and decides where the flow goes next. The constructor
 * receives the story objects read by StorySummaryView, pushes each non-null one into the view and
 * then shows the summary screen. Each user action sets StoryEditionOutput and ends the view with
 * an end message, which the view then writes back to its data asset. Stage details are the only
 * action that keeps the view open.
 */
namespace PrivaNia.Presentation
{
    public class StorySummaryPresenter : Presenter<StorySummaryView>
    {
        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;
        private readonly StageScenarios stageScenarios;
        private readonly StageElements stageElements;
        private readonly StagesMusic stagesMusic;
        private readonly StoryText storyText;
        
        public StoryEdition StoryEditionOutput { get; private set; }

        public StorySummaryPresenter(
            StorySummaryView view,
            StoryEdition storyEdition,
            StoryNameEdition storyNameEdition,
            StoryCharacters storyCharacters,
            StageScenarios stageScenarios,
            StageElements stageElements,
            StagesMusic stagesMusic,
            StoryText storyText) : base(view)
        {
            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;
            this.stageScenarios = stageScenarios;
            this.stageElements = stageElements;
            this.stagesMusic = stagesMusic;
            this.storyText = storyText;

            // Stays -1 when there is no storyEdition, and SetStagesPreviews treats i < -1 as false
            // for every stage, so all edit buttons are hidden and no preview sprite is set.
            var editedStageIndex = -1;

            if (storyEdition != null)
            {
                editedStageIndex = storyEdition.stageBeingEditedIndex;
                // The stage details popups are prepared only when a story edition exists.
                view.InitializeStoryDetailsPopUp(storyEdition.lastCompletedStageIndex);
            }
            
            if (stageScenarios != null)
                view.SetStagesPreviews(stageScenarios.stageScreenshotsPerStage, editedStageIndex);
            
            if (storyNameEdition != null)
                view.SetStoryName(storyNameEdition.storyName);
            
            if (storyCharacters != null)
                view.LoadCharacters(storyCharacters.addedCharacters);
            
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnContinued += OnContinue;
            view.OnExited += OnExit;
            view.OnEditPreviousStageSelected += OnSelectEditPreviousStage;
            view.OnStoryDetailSelected += OnSelectStoryDetail;
        }

        protected override void RemoveViewListeners()
        {
            view.OnContinued -= OnContinue;
            view.OnExited -= OnExit;
            view.OnEditPreviousStageSelected -= OnSelectEditPreviousStage;
            view.OnStoryDetailSelected -= OnSelectStoryDetail;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StorySummaryScreen.StorySummary);
        }

        /// <summary>
        /// Requires storyEdition to be non-null. A lastCompletedStageIndex of 0 continues to the
        /// second stage, and any other value to the third.
        /// </summary>
        private void OnContinue()
        {
            var endMessage = storyEdition.lastCompletedStageIndex == 0
                ? StorySummaryEndMessage.ContinuedToSecondStage
                : StorySummaryEndMessage.ContinuedToThirdStage;

            // Hands back the same instance it received, unchanged.
            StoryEditionOutput = storyEdition;
            
            view.Finalize(endMessage);
        }

        private void OnExit()
        {
            // A null output makes the view clear its story edition asset on finalize.
            StoryEditionOutput = null;
            
            view.Finalize(StorySummaryEndMessage.Exited);
        }

        private void OnSelectEditPreviousStage(int stageIndex)
        {
            // Builds a new object with every field of the current edition except
            // stageBeingEditedIndex, which becomes the chosen stage, so the received storyEdition
            // itself is not modified.
            StoryEditionOutput = new StoryEdition
            {
                storyId = storyEdition.storyId,
                linkedActivityId = storyEdition.linkedActivityId,
                stageBeingEditedIndex = stageIndex,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                isNewStory = storyEdition.isNewStory,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };

            // Indices outside 0 to 2 fall back to the first stage: 5 ends as
            // SelectedEditFirstStage.
            var endMessage = stageIndex switch
            {
                0 => StorySummaryEndMessage.SelectedEditFirstStage,
                1 => StorySummaryEndMessage.SelectedEditSecondStage,
                2 => StorySummaryEndMessage.SelectedEditThirdStage,
                _ => StorySummaryEndMessage.SelectedEditFirstStage
            };

            view.Finalize(endMessage);
        }
        
        private void OnSelectStoryDetail(int stageIndex)
        {
            // The local storyText shadows the field, hence this.storyText; stageIndex must be a
            // valid index for both the texts and the screenshots.
            var storyText = this.storyText.textsPerStage[stageIndex];
            var capture = stageScenarios.stageScreenshotsPerStage[stageIndex];
            view.ShowStageDetails(stageIndex, storyText, capture);
        }
    }
}
