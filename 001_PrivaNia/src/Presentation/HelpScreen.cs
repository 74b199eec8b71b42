/*
 * The help view's screens between NONE (-1) and COUNT, and its end message.
 */
namespace PrivaNia.Presentation
{
	public enum HelpScreen
	{
		NONE = -1,

		HelpCenter,

		COUNT
	}

	public enum HelpEndMessage
	{
		Returned
	}
}
