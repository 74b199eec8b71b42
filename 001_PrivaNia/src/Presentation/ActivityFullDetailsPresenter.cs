/*
 * Presents one activity's full details. The constructor fills the view from the given activity, or
 * skips that step when it is null, and then shows the details screen. A return from the view
 * finalizes it with the returned end message.
 */
using UnityEngine;

using PrivaNia.Communication.Model;

namespace PrivaNia.Presentation
{
	public class ActivityFullDetailsPresenter : Presenter<ActivityFullDetailsView>
	{
		public ActivityFullDetailsPresenter(ActivityFullDetailsView view, Activity activity) : base(view)
		{
			if (activity != null)
			{
				view.LoadActivityDetails(activity);
			}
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
			view.ShowScreen(ActivityFullDetailsScreen.ActivityFullDetails);
		}

		private void OnReturn()
		{
			view.Finalize(ActivityFullDetailsEndMessage.Returned);
		}
	}
}
