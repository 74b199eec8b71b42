/*
 * Presenter for the help screen. It shows the HelpCenter screen on construction and finishes with
 * Returned when the view reports a return, keeping the story edition it was given.
 */
namespace PrivaNia.Presentation
{
    public class HelpPresenter : Presenter<HelpView>
    {
        private readonly StoryEdition storyEdition;

        public HelpPresenter(HelpView view, StoryEdition storyEdition) : base(view)
        {
            this.storyEdition = storyEdition;
            SetInitialScreen();
        }

        protected override void AddViewListeners()
        {
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(HelpScreen.HelpCenter);
        }

        private void OnReturn()
        {
            view.Finalize(HelpEndMessage.Returned);
        }
    }
}
