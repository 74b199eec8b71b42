/*
 * The character editor's three screens between NONE (-1) and COUNT, and the ways it ends.
 */
namespace PrivaNia.Presentation
{
	public enum CharacterEditorScreen
	{
		NONE = -1,

		BodyType,
		HumanoidEditor,
		ObjectEditor,

		COUNT
	}

	public enum CharacterEditorEndMessage
	{
		AddedCharacter,
		EditedCompleteCharacter,
		EditedIncompleteCharacter,
		Returned
	}
}
