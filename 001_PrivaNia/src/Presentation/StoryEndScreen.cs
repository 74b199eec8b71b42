/*
 * Names the story end screen and its end messages, including editing any of three stages.
 */
namespace PrivaNia.Presentation
{
	public enum StoryEndScreen
	{
		NONE = -1,

		StoryEnd,

		COUNT
	}

	public enum StoryEndEndMessage
	{
		SelectedShowActivity,
		Continued,
		Exited,
		SelectedEditFirstStage,
		SelectedEditSecondStage,
		SelectedEditThirdStage
	}
}
