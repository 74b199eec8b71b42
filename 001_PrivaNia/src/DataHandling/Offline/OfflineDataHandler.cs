/*
 * Base class for the offline data handlers. It holds the JSON reader and writer, the user's save
 * folder and the shared key, file and folder names. The constructor sets baseSavePath to the
 * persistent data path plus the user name, and creates that folder on first use, so every subclass
 * starts with an existing per-user root. Subclasses combine baseSavePath with the format strings;
 * for example StoryFolderNameFormat with 7 gives "story_7", and the story JSON inside it is
 * "story.json".
 */
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using System.IO;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
	public abstract class OfflineDataHandler
	{
		// Handlers
		protected JsonFileWriter writer;
		protected JsonFileReader reader;

		// Paths and names
		protected string baseSavePath;
		protected const string LastStoryIdKey = "lastStoryId";
		protected const string LastPhaseIdKey = "lastPhaseId";
		protected const string LastPhaseImageIdKey = "lastPhaseImageId";
		protected const string LastStoryCharacterIdKey = "lastStoryCharacterId";
		protected const string LastStoryObjectiveIdKey = "lastStoryObjectiveId";
		protected const string StoryFileName = "story";
		protected const string PhaseFileName = "phase";
		protected const string PhaseImageFileName = "phase_image";
		protected const string StoryCharacterFileName = "story_character";
		protected const string StoryObjectiveFileName = "story_objective";
		/// <summary>
		/// The {0} placeholder takes the numeric id as a string, as in
		/// string.Format(StoryFolderNameFormat, id.ToString()).
		/// </summary>
		protected const string StoryFolderNameFormat = "story_{0}";
		protected const string PhaseFolderNameFormat = "phase_{0}";
		protected const string PhaseImageFolderNameFormat = "phase_image_{0}";
		protected const string StoryCharacterFolderNameFormat = "story_character_{0}";
		protected const string StoryObjectiveFolderNameFormat = "story_objective_{0}";
		protected const string ImagesFolderName = "images";
		protected const string PhaseImagesFolderName = "phases";
		protected const string CharacterImagesFolderName = "characters";
		
        public OfflineDataHandler(string userName)
		{
			writer = new JsonFileWriter();
			reader = new JsonFileReader();

			// Prepare folder for user data.
			baseSavePath = Path.Combine(Application.persistentDataPath, userName);
			if (!Directory.Exists(baseSavePath))
			{
				Directory.CreateDirectory(baseSavePath);
			}
		}
	}
}
