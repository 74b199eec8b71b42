/*
 * Story character record: descriptive text, thumbnail and icon URLs, colours, an asset and four
 * body part records.
 */
using System;

namespace PrivaNia.Communication.Model
{
	[Serializable]
	public class StoryCharacter {
		public int id;
		public string name;
		public string age;
		public string likes;
		public string dislikes;
		public string other;
		public string thumb_url;
		public string icon_url;
		public string skin_color;
		public string hair_color;
		/// <summary>
		/// slot_index is a string here, while StoryCharacterRequest sends it as an int.
		/// </summary>
		public string slot_index;

		public Asset asset;

		public int character_contexture_id;

		public CharacterBodyPart character_face;
		public CharacterBodyPart character_head;
		public CharacterBodyPart character_body;
		public CharacterBodyPart character_expression;

	}
}
