/*
 * Names the music catalog screen and its two end messages.
 */
namespace PrivaNia.Presentation
{
	public enum MusicCatalogScreen
	{
		MusicCatalog
	}

	public enum MusicCatalogEndMessage
	{
		Returned,
		SelectedMusic
	}
}
