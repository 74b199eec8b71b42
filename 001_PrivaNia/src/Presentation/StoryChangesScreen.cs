/*
 * Lists the story changes screen and the five messages it can end with.
 */
namespace PrivaNia.Presentation
{
	public enum StoryChangesScreen
	{
		NONE = -1,

		StoryChanges,

		COUNT
	}

	public enum StoryChangesEndMessage
	{
		Continued,
		WentSomewhere,
		FoundSomeone,
		FoundSomething,
		Returned
	}
}
