/*
 * Names the scenario catalog screen, bounded by NONE and COUNT, and its end messages.
 */
namespace PrivaNia.Presentation
{
	public enum ScenarioCatalogScreen
	{
		NONE = -1,
		ScenarioCatalog,

		COUNT
	}

	public enum ScenarioCatalogEndMessage
	{
		Returned,
		SelectedScenario
	}
}
