/*
 * The activity details view's screens between NONE (-1) and COUNT, and its end message.
 */
namespace PrivaNia.Presentation
{
	public enum ActivityFullDetailsScreen
	{
		NONE = -1,

		ActivityFullDetails,

		COUNT
	}

	public enum ActivityFullDetailsEndMessage
	{
		Returned
	}
}
