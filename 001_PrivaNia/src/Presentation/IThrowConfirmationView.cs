using System;

namespace PrivaNia.Presentation
{
	public interface IThrowConfirmationView
	{
		/// <summary>
		/// Raised with the confirmation to show over the view.
		/// </summary>
		event Action<ConfirmationData> OnConfirmationThrown;
	}
}
