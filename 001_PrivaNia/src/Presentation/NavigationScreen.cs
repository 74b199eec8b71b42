/*
 * Enumerates navigation screens and the end messages that start, edit or continue a story.
 */
namespace PrivaNia.Presentation
{
	public enum NavigationScreen
	{
		NONE = -1,

		Gallery,
		StoryInterrupted,
		StoryView,

		/// <summary>
		/// Since NONE is -1 and Gallery is 0, COUNT equals 3.
		/// </summary>
		COUNT
	}

	public enum NavigationEndMessage
	{
		StartedNewStory,
		ContinuedInterruptedStory,

		EditedExistingStoryFirstStage,
		EditedExistingStorySecondStage,
		EditedExistingStoryThirdStage,

		ContinuedFromFirstStage,
		ContinuedFromSecondStage,
		ContinuedFromThirdStage,
		ContinuedCompletedStory
	}
}
