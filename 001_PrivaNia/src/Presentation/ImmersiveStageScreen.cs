/*
 * Enumerates the immersive stage's screens and the messages with which it can end.
 */
namespace PrivaNia.Presentation
{
	public enum ImmersiveStageScreen
	{
		NONE = -1,

		ImmersiveStage,

		/// <summary>
		/// With NONE at -1 and the first screen at 0, COUNT equals 1.
		/// </summary>
		COUNT
	}

	public enum ImmersiveStageEndMessage
	{
		Returned,
		SelectedChangeScenario,
		SelectedAddMusic,
		SelectedAddElement,
		SelectedAddCharacter,
		SelectedEditCharacter,
		SelectedShowCharactersSheets,
		SelectedShowActivity,
		SelectedShowAchievements,
		SelectedShowHelp,
		Completed
	}
}
