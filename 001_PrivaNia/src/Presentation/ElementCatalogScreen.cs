/*
 * The element catalog view's screens between NONE (-1) and COUNT, and its end messages.
 */
namespace PrivaNia.Presentation
{
	public enum ElementCatalogScreen
	{
		NONE = -1,

		ElementCatalog,

		COUNT
	}

	public enum ElementCatalogEndMessage
	{
		Returned,
		SelectedElement
	}
}
