using System;

namespace PrivaNia.Presentation
{
	/// <summary>
	/// A view with its own screens and end messages, driven by a presenter.
	/// </summary>
	public interface ISpecificView : IView
	{
		/// <summary>
		/// Raised with the view's end message, passed on as a plain Enum.
		/// </summary>
		event Action<Enum> OnFinished;

		void Initialize();
	}
}
