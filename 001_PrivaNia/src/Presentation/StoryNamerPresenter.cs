/*
 * Keeps the name typed on the story naming screen and, on continue, saves it to the current story
 * through the platform story saver before finishing. On return it asks for confirmation and then
 * finishes with an empty name edition. The view's OnFinalize copies StoryNameEditionOutput only
 * when it is non-null.
 */
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
    public class StoryNamerPresenter : Presenter<StoryNamerView>
    {
        private readonly IStorySaver storySaver;

        private readonly StoryEdition storyEdition;

        /// <summary>
        /// Stays null until the view reports a change, so continuing without typing uses the
        /// default name.
        /// </summary>
        private string nameChosen;

        private const string defaultStoryName = "(historia sin título)";

        public StoryNameEdition StoryNameEditionOutput { get; private set; }

        public StoryNamerPresenter(StoryNamerView view, StoryEdition storyEdition, bool firstStory) : base(view) 
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            this.storyEdition = storyEdition;
            if (firstStory)
                view.EnableAchievementsTutorial();
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnStoryNameChanged += OnChangeStoryName;
            view.OnContinued += OnContinue;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnStoryNameChanged -= OnChangeStoryName;
            view.OnContinued -= OnContinue;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(StoryNamerScreen.StoryNamer);
        }

        private void OnChangeStoryName(string newName)
        {
            nameChosen = newName;
        }

        private void OnContinue()
        {
            // Null, empty and whitespace-only input all fall back to defaultStoryName; for example
            // "   " is replaced.
            if (string.IsNullOrEmpty(nameChosen) || string.IsNullOrWhiteSpace(nameChosen))
            {
                nameChosen = defaultStoryName;
            }

            // The output is set before saving, so it holds the chosen name even when the update
            // fails. The error path does not finalize, which leaves the screen open to try again.
            StoryNameEditionOutput = new StoryNameEdition
            {
                storyName = nameChosen
            };

            view.ShowLoading();
            storySaver.UpdateStory(
                storyEdition.storyId,
                nameChosen,
                () =>
                {
                    view.HideLoading();
                    view.Finalize(StoryNamerEndMessage.Continued);
                },
                () =>
                {
                    view.HideLoading();
                    view.ShowStoryUpdateError();
                });
        }

        private void OnReturn()
        {
            view.ShowLoseChangesConfirmation(OnConfirmReturn);
        }

        private void OnConfirmReturn()
        {
            // An empty edition rather than null, so the view's null check still lets it overwrite
            // the stored name edition.
            StoryNameEditionOutput = new StoryNameEdition();
            view.Finalize(StoryNamerEndMessage.Returned);
        }
    }
}
