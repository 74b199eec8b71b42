/*
 * Names the story publish screen and the four messages that can end it.
 */
namespace PrivaNia.Presentation
{
	public enum StoryPublishScreen
	{
		NONE = -1,

			StoryPublish,

		COUNT
	}

	public enum StoryPublishEndMessage
	{
		SelectedViewStory,
		SelectedDownloadCharacters,
		Exited,
		Continued
	}
}
