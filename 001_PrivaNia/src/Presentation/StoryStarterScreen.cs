/*
 * Lists the story starter's two screens, so COUNT equals 2, and its two end messages.
 */
namespace PrivaNia.Presentation
{
	public enum StoryStarterScreen
	{
		NONE = -1,

		Welcome,
		ActivityDetails,

		COUNT
	}

	public enum StoryStarterEndMessage
	{
		StartedNewStory,
		Returned,
	}
}
