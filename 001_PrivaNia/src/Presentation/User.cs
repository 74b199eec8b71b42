/*
 * Holds a user's name code and a first-story flag, true by default.
 */
namespace PrivaNia.Presentation
{
	public class User
	{
		public string nameCode;
		public bool isFirstStory = true;
	}
}
