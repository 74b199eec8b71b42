/*
 * The add-character view's screens between NONE (-1) and COUNT, and its end messages.
 */
namespace PrivaNia.Presentation
{
	public enum AddCharacterScreen
	{
		NONE = -1,

		AddCharacter,

		COUNT
	}

	public enum AddCharacterEndMessage
	{
		Continued,
		SelectedCharacterSlot,
		Returned
	}
}
