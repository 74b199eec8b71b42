/*
 * Names the story summary screen and end messages for moving on, exiting or editing a stage.
 */
namespace PrivaNia.Presentation
{
	public enum StorySummaryScreen
	{
		NONE = -1,

		StorySummary,

		COUNT
	}

	public enum StorySummaryEndMessage
	{
		ContinuedToSecondStage,
		ContinuedToThirdStage,
		Exited,
		SelectedEditFirstStage,
		SelectedEditSecondStage,
		SelectedEditThirdStage
	}
}
