/*
 * Defines a view contract: activation, camera toggling, loading display and events around waiting
 * for a load.
 */
using System;

namespace PrivaNia.Presentation
{
	public interface IView
	{
		event Action OnWaitingForLoadStarted;
		event Action OnWaitingForLoadFinished;

		void SetActive(bool activate);
		void SetCameraActive(bool activate);
		void ShowLoading();
		void HideLoading();
	}
}
