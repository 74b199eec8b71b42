/*
 * Drives the story publish screen. The constructor fills the stage previews and a description from
 * the passed data. Each view event then either exports content through the platform exporter,
 * opens the sharing URL or finishes with an end message. StoryEditionOutput is the only output:
 * null after exit or share, a completed copy for viewing, and the input edition itself for
 * character download.
 */
using PrivaNia.DataHandling;
using PrivaNia.Common;
using PrivaNia.Communication;

namespace PrivaNia.Presentation
{
    public class StoryPublishPresenter : Presenter<StoryPublishView>
    {
        private IContentExporter contentExporter;
        private IUrlOpener urlOpener;
        private readonly StoryEdition storyEdition;

        public StoryEdition StoryEditionOutput { get; private set; }

        public StoryPublishPresenter(
            StoryPublishView view,
            User user,
            StoryEdition storyEdition,
            StoryNameEdition storyNameEdition,
            StageScenarios stageScenarios) : base(view)
        {
            contentExporter = ContentExporterCreator.GetContentExporter();
            urlOpener = UrlOpenerCreator.Create();
            this.storyEdition = storyEdition;
            // Either argument may be null, in which case the matching part of the screen is left
            // as it is.
            if(stageScenarios != null)
                view.SetStagesPreviews(stageScenarios.stageScreenshotsPerStage);
            if (storyNameEdition != null && user != null)
            {
                // For a story named "Luna" and a user code "AB12", this gives "Luna, por AB12".
                string description = $"{storyNameEdition.storyName}, por {user.nameCode}";
                view.SetStoryDescription(description);
            }
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnShareStorySelected += OnSelectShareStory;
            // The website event goes to the same handler as share, so both buttons open the
            // sharing URL and finish with Continued.
            view.OnGoToWebsiteSelected += OnSelectShareStory;
            view.OnViewStorySelected += OnSelectViewStory;
            view.OnExited += OnExit;
            view.OnDownloadContentSelected += OnSelectDownloadContent;
            view.OnDownloadElementsSelected += OnSelectDownloadElements;
            view.OnDownloadCharactersSelected += OnSelectDownloadCharacters;
            view.OnDownloadCharactersSheetsSelected += OnSelectDownloadCharactersSheets;
            view.OnDownloadStorySelected += OnSelectDownloadStory;
        }

        protected override void RemoveViewListeners()
        {
            view.OnShareStorySelected -= OnSelectShareStory;
            view.OnGoToWebsiteSelected -= OnSelectShareStory;
            view.OnViewStorySelected -= OnSelectViewStory;
            view.OnExited -= OnExit;
            view.OnDownloadContentSelected -= OnSelectDownloadContent;
            view.OnDownloadElementsSelected -= OnSelectDownloadElements;
            view.OnDownloadCharactersSelected -= OnSelectDownloadCharacters;
            view.OnDownloadCharactersSheetsSelected -= OnSelectDownloadCharactersSheets;
            view.OnDownloadStorySelected -= OnSelectDownloadStory;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryPublishScreen.StoryPublish);
        }

        private void OnExit()
        {
            // A null output makes the view clear the stored story edition on close.
            StoryEditionOutput = null;
            view.Finalize(StoryPublishEndMessage.Exited);
        }

        private void OnSelectShareStory()
        {
            string url = SingletonMonoBehaviour<UrlsManager>.Instance.GetUrl(UrlType.Sharing);
            // A missing sharing URL skips opening a page but still finishes the screen.
            if (url != null)
            {
                urlOpener.OpenUrl(url);
            }
            StoryEditionOutput = null;
            view.Finalize(StoryPublishEndMessage.Continued);
        }

        private void OnSelectViewStory()
        {
            // Builds a fresh edition marked complete and not new, starting at stage 0, with ids
            // and progress taken from the input edition.
            StoryEditionOutput = new StoryEdition
            {
                storyId = storyEdition.storyId,
                stageBeingEditedIndex = 0,
                lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                linkedActivityId = storyEdition.linkedActivityId,
                isNewStory = false,
                isComplete = true,
                stagesIds = storyEdition.stagesIds,
                stageImagesIds = storyEdition.stageImagesIds
            };
            view.Finalize(StoryPublishEndMessage.SelectedViewStory);
        }

        private void OnSelectDownloadContent()
        {
            view.ShowDownloadPopup();
        }

        private void OnSelectDownloadElements()
        {
            // The popup is hidden right after the export call returns, and the screen stays open.
            contentExporter.ExportStoryContent(storyEdition.storyId);
            view.HideDownloadPopup();
        }

        private void OnSelectDownloadCharacters()
        {
            // Passes the input edition object itself rather than a new one.
            StoryEditionOutput = storyEdition;
            view.Finalize(StoryPublishEndMessage.SelectedDownloadCharacters);
        }

        private void OnSelectDownloadCharactersSheets()
        {
            contentExporter.ExportCharacterSheets(storyEdition.storyId);
            view.HideDownloadPopup();
        }

        private void OnSelectDownloadStory()
        {
            contentExporter.ExportStoryText(storyEdition.storyId);
            view.HideDownloadPopup();
        }
    }
}
