/*
 * Presenter for the export tool screen: it shows the ExportTool screen when created and finishes
 * the view with Returned when the view reports a return.
 */
namespace PrivaNia.Presentation
{

    public class ExportToolPresenter : Presenter<ExportToolView>
    {
        public ExportToolPresenter(ExportToolView view) : base(view)
        {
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
            view.ShowScreen(ExportToolScreen.ExportTool);
        }

        #region Action

        private void OnReturn()
        {
            view.Finalize(ExportToolEndMessage.Returned);
        }

        #endregion
    }

}
