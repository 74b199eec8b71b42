/*
 * Factory that returns a new UnityDefaultUrlOpener on each call wherever an IUrlOpener is needed.
 */
namespace PrivaNia
{
	public static class UrlOpenerCreator
	{
		public static IUrlOpener Create()
		{
			return new UnityDefaultUrlOpener();
		}
	}
}
