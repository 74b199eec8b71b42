/*
 * Lists the login flow's single screen and its two possible outcomes.
 */
namespace PrivaNia.Presentation
{
	public enum LoginScreen
	{
		Welcome,
	}

	public enum LoginEndMessage
	{
		Registered,
		LoggedIn,
	}
}
