/*
 * Drives the achievements screen. Construction shows the single achievements screen, and the
 * view's return event finalizes the view with the returned end message.
 */
using UnityEngine;

namespace PrivaNia.Presentation
{
	public class AchievementsPresenter : Presenter<AchievementsView>
	{
		#region Constructor

		public AchievementsPresenter(AchievementsView view) : base(view)
		{
			SetInitialScreen();
		}

		#endregion // Constructor

		#region Presenter Implementation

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
			view.ShowScreen(AchievementsScreen.Achievements);
		}

		#endregion // Presenter Implementation

		#region Private Methods

		private void OnReturn()
		{
			// Finalizing hands control back with a fixed end message; no data is produced here.
			view.Finalize(AchievementsEndMessage.Returned);
		}

		#endregion // Private Methods

	}
}
