/*
 * Lists the stage summary screen and the four ways it can end.
 */
namespace PrivaNia.Presentation
{
	public enum StageSummaryScreen
	{
		NONE = -1,

		StageSummary,

		COUNT
	}

	public enum StageSummaryEndMessage
	{
		ContinuedToNextStage,
		ContinuedToFinish,
		Returned,
		SelectedHelp
	}
}
