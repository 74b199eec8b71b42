/*
 * The achievements view's screens between NONE (-1) and COUNT, and its end message.
 */
namespace PrivaNia.Presentation
{
	public enum AchievementsScreen
	{
		NONE = -1,

		Achievements,

		COUNT
	}

	public enum AchievementsEndMessage
	{
		Returned
	}
}
