/*
 * The character sheets view's screens between NONE (-1) and COUNT, and its end messages.
 */
namespace PrivaNia.Presentation
{
	public enum CharacterSheetsScreen
	{
		NONE = -1,

		CharacterSheet,

		COUNT
	}

	public enum CharacterSheetsEndMessage
	{
		Continued,
		ContinuedFromSingleSheet,
		Returned
	}
}
