/*
 * Names the story namer screen and its two outcomes, continued or returned.
 */
namespace PrivaNia.Presentation
{
	public enum StoryNamerScreen
	{
		NONE = -1,

		StoryNamer,

		COUNT
	}

	public enum StoryNamerEndMessage
	{
		Continued,
		Returned
	}
}
