using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using System;
using System.IO;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
    /// <summary>
    /// Responsible for saving stories while in offline mode.
    /// </summary>
    public class StorySaverOffline : OfflineDataHandler, IStorySaver
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName"> The name of the user. This will be the name of the folder where the student's stories will be stored. </param>
        public StorySaverOffline(string userName) : base(userName)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ids come from a counter kept in PlayerPrefs under the given key. With a stored value of
        /// 4 this returns 5 and stores 5; with no stored value it returns 1.
        /// </summary>
        private int GetNextId(string prefKey)
        {
            int id = PlayerPrefs.GetInt(prefKey, 0) + 1;
            PlayerPrefs.SetInt(prefKey, id);
            // Saving right away keeps an issued id from being handed out again if the app stops
            // before PlayerPrefs would otherwise be saved.
            PlayerPrefs.Save();
            return id;
        }

        /// <summary>
        /// Rewrites the story JSON with the given changes. Every argument left at its default
        /// (null, or -1 for the deleted character) leaves that part unchanged. Returns false only
        /// when the story file cannot be read.
        /// </summary>
        private bool UpdateStoryFile(int storyId, string newName = null, Phase newPhase = null, StoryCharacter newCharacter = null, 
            StoryObjective newObjective = null, int deletedCharacterId = -1, string thumbnailUrl = null)
        {
            bool success = false;
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string storyPath = Path.Combine(baseSavePath, storyFolderName);
            string storyFileContent = reader.ReadJson(storyPath, StoryFileName);
            if (storyFileContent != null)
            {
                Story story = JsonUtility.FromJson<Story>(storyFileContent);
                if (!string.IsNullOrEmpty(newName))
                {
                    story.name = newName;
                }
                if (newPhase != null)
                {
                    // Phases, characters and objectives are matched by id, so saving one that is
                    // already listed replaces it in place and a new one is appended. The story
                    // file holds the latest copy of each.
                    int phaseIndex = story.story_phase.FindIndex(p => p.id == newPhase.id);
                    if (phaseIndex != -1)
                    {
                        story.story_phase[phaseIndex] = newPhase;
                    }
                    else
                    {
                        story.story_phase.Add(newPhase);
                    }
                }
                if (newCharacter != null)
                {
                    int characterIndex = story.story_characters.FindIndex(c => c.id == newCharacter.id);
                    if (characterIndex != -1)
                    {
                        story.story_characters[characterIndex] = newCharacter;
                    }
                    else
                    {
                        story.story_characters.Add(newCharacter);
                    }
                }
                // Minus one means no character is removed. An id not found in the list is ignored,
                // so a repeated delete is harmless here.
                if (deletedCharacterId != -1)
                {
                    int characterIndex = story.story_characters.FindIndex(c => c.id == deletedCharacterId);
                    if (characterIndex != -1)
                    {
                        story.story_characters.RemoveAt(characterIndex);
                    }
                }
                if (newObjective != null)
                {
                    int objectiveIndex = story.story_objectives.FindIndex(o => o.id == newObjective.id);
                    if (objectiveIndex != -1)
                    {
                        story.story_objectives[objectiveIndex] = newObjective;
                    }
                    else
                    {
                        story.story_objectives.Add(newObjective);
                    }
                }
                // An empty or null thumbnail keeps the current one, so a thumbnail is only ever
                // replaced and never cleared here.
                if (!string.IsNullOrEmpty(thumbnailUrl))
                {
                    story.thumbnail_url = thumbnailUrl;
                }
                // The JSON is written indented, and the whole file is overwritten with the merged
                // story.
                storyFileContent = JsonUtility.ToJson(story, true);
                writer.WriteJson(storyFileContent, storyPath, StoryFileName);
                success = true;
            }
            else
            {
                Debug.LogError("Cannot update the story file because it doesn't exist.");
            }
            return success;
        }

        /// <summary>
        /// Loads a phase, applies the request fields and/or a new image, writes the phase file,
        /// then copies the result into its story file. The out value is set only when both writes
        /// succeed.
        /// </summary>
        private bool UpdatePhaseFile(int phaseId, int storyId, out Phase updatedPhase, PhaseRequest phaseRequest = null, PhaseImage phaseImage = null)
        {
            bool success = false;
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId.ToString());
            string phasePath = Path.Combine(baseSavePath, storyFolderName, phaseFolderName);
            string phaseFileContent = reader.ReadJson(phasePath, PhaseFileName);
            if (phaseFileContent != null)
            {
                Phase phase = JsonUtility.FromJson<Phase>(phaseFileContent);
                string thumbnailUrl = null;
                if (phaseRequest != null)
                {
                    // Every stored field is overwritten from the request, not only the fields that
                    // changed. The stage is kept only as an id reference.
                    phase.story_id = phaseRequest.story_id;
                    phase.stage = new Stage() { id = phaseRequest.stage_id };
                    phase.music_asset_id = phaseRequest.music_asset_id;
                    phase.phase_status_id = phaseRequest.phase_status_id;
                    phase.order = phaseRequest.order;
                    phase.text = phaseRequest.text;
                    phase.annotations = phaseRequest.annotations;
                    phase.key_words = phaseRequest.key_words;
                    phase.stage_position_x = phaseRequest.stage_position_x;
                    phase.is_finished = phaseRequest.is_finished;
                    phase.is_day = phaseRequest.is_day;
                    phase.assets = phaseRequest.assets;
                    phase.characters = phaseRequest.characters;
                }
                if (phaseImage != null)
                {
                    // A phase keeps a single image: the new one replaces the whole array rather
                    // than being added to it.
                    phase.images = new PhaseImage[] { phaseImage };
                    // Only the phase with order 0 supplies its image as the story thumbnail.
                    if (phase.order == 0)
                    {
                        thumbnailUrl = phaseImage.file_url;
                    }
                }
                phaseFileContent = JsonUtility.ToJson(phase, true);
                writer.WriteJson(phaseFileContent, phasePath, PhaseFileName);
                // The story is looked up by the phase's own story_id, which the request may have
                // just changed, and not by the storyId argument used to find the phase folder.
                success = UpdateStoryFile(phase.story_id, null, phase, null, null, -1, thumbnailUrl);
                updatedPhase = success ? phase : null;
            }
            else
            {
                updatedPhase = null;
                Debug.LogError("Cannot update the phase file because it doesn't exist.");
            }
            return success;
        }

        /// <summary>
        /// Removes the image files listed in the phase, then the phase folder itself. A phase whose
        /// file cannot be read is only logged and left in place.
        /// </summary>
        private void DeletePhaseFile(int phaseId, int storyId)
        {
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId.ToString());
            string phasePath = Path.Combine(baseSavePath, storyFolderName, phaseFolderName);
            string phaseFileContent = reader.ReadJson(phasePath, PhaseFileName);
            if (phaseFileContent != null)
            {
                Phase phase = JsonUtility.FromJson<Phase>(phaseFileContent);
                // Image files are stored in a shared images folder outside the phase folder, so
                // they must be deleted one by one before the folder goes.
                for (int i = 0; i < phase.images.Length; i++)
                {
                    DeleteFile(phase.images[i].file_url);
                }
                DeleteDirectory(phasePath);
            }
            else
            {
                Debug.Log("Cannot delete the phase file because it doesn't exist.");
            }
        }

        /// <summary>
        /// Creates the target folder if needed. Writing the bytes overwrites any existing file with
        /// the same name, and the full path is returned for use as the file url.
        /// </summary>
        private string SaveImage(byte[] image, string savePath, string fileName)
        {
            string finalPath = Path.Combine(savePath, fileName);
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            File.WriteAllBytes(finalPath, image);
            return finalPath;
        }

        private void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        private void DeleteDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                Directory.Delete(directoryPath, true);
            }
        }

        /// <summary>
        /// Copies the request fields onto the character. The body parts and the asset are set from
        /// the request's asset_id: minus one means a character built from head, face, body and
        /// expression ids, any other value means an asset-based one.
        /// </summary>
        private void UpdateCharacter(StoryCharacter storyCharacter, StoryCharacterRequest storyCharacterRequest, string thumbUrl, string iconUrl)
        {
            storyCharacter.name = storyCharacterRequest.name;
            storyCharacter.age = storyCharacterRequest.age;
            storyCharacter.likes = storyCharacterRequest.likes;
            storyCharacter.dislikes = storyCharacterRequest.dislikes;
            storyCharacter.other = storyCharacterRequest.other;
            storyCharacter.thumb_url = thumbUrl;
            storyCharacter.icon_url = iconUrl;
            storyCharacter.skin_color = storyCharacterRequest.skin_color;
            storyCharacter.hair_color = storyCharacterRequest.hair_color;
            // The slot index is stored as text, so the number is converted to a string here.
            storyCharacter.slot_index = storyCharacterRequest.slot_index.ToString();
            storyCharacter.character_contexture_id = storyCharacterRequest.character_contexture_id;
            // In each branch the other kind of field is left as it was, so a character that
            // switches kind keeps its old values there.
            if (storyCharacterRequest.asset_id == -1)
            {
                storyCharacter.character_head = new CharacterBodyPart() { id = storyCharacterRequest.character_head_id };
                storyCharacter.character_face = new CharacterBodyPart() { id = storyCharacterRequest.character_face_id };
                storyCharacter.character_body = new CharacterBodyPart() { id = storyCharacterRequest.character_body_id };
                storyCharacter.character_expression = new CharacterBodyPart() { id = storyCharacterRequest.character_expression_id };
            }
            else
            {
                storyCharacter.asset = new Asset() { id = storyCharacterRequest.asset_id };
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Posts a story.
        /// </summary>
        /// <param name="storyName"> The name of the story. </param>
        /// <param name="activityId"> The id of the activity that the story was made for. </param>
        /// <param name="output"> The action to perform after posting the story. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput)
        {
            // Minus one means no activity. Any other id is only warned about and is not stored
            // offline.
            if (activityId != -1)
            {
                Debug.LogWarning("Cannot link an activity to a story with the offline version.");
            }
            Story story = new Story()
            {
                id = GetNextId(LastStoryIdKey),
                name = storyName,
            };
            string storyFileContent = JsonUtility.ToJson(story, true);
            string storyFolderName = string.Format(StoryFolderNameFormat, story.id.ToString());
            string storyPath = Path.Combine(baseSavePath, storyFolderName);
            // The story file is written directly, and the output callback always runs, even though
            // errorOutput exists in the signature.
            writer.WriteJson(storyFileContent, storyPath, StoryFileName);

            output?.Invoke(story);
        }

        /// <summary>
        /// Updates a story.
        /// </summary>
        /// <param name="storyId"> The id of the story to update. </param>
        /// <param name="newName"> The new name of the story. </param>
        /// <param name="output"> The action to perform after updating the story. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void UpdateStory(int storyId, string newName, Action output, Action errorOutput)
        {
            bool success = UpdateStoryFile(storyId, newName);
            if (success)
            {
                output?.Invoke();
            }
            else
            {
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Deletes a story.
        /// </summary>
        /// <param name="storyId"> The id of the story to delete. </param>
        /// <param name="output"> The action to perform after deleting the story. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void DeleteStory(int storyId, Action output, Action errorOutput)
        {
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string storyPath = Path.Combine(baseSavePath, storyFolderName);
            string storyFileContent = reader.ReadJson(storyPath, StoryFileName);
            if (storyFileContent != null)
            {
                Story story = JsonUtility.FromJson<Story>(storyFileContent);
                // Phases and characters are removed through their own helpers first, because their
                // image files live outside the story folder and would otherwise be left behind.
                for (int i = 0; i < story.story_phase.Count; i++)
                {
                    DeletePhaseFile(story.story_phase[i].id, story.id);
                }
                for (int i = 0; i < story.story_characters.Count; i++)
                {
                    // The callbacks are null here. Each call also rewrites the story file to drop
                    // that character, while this loop iterates the copy already loaded in memory.
                    DeleteStoryCharacter(story.story_characters[i].id, story.id, null, null);
                }
                // The whole story folder, with objectives and anything left inside, is removed
                // recursively at the end.
                DeleteDirectory(storyPath);
                output?.Invoke();
            }
            else
            {
                Debug.Log("Cannot delete the story file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Posts a phase.
        /// </summary>
        /// <param name="phaseRequest"> The phase information. </param>
        /// <param name="output"> The action to perform after posting the phase. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void SavePhase(PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            // The phase gets a fresh local id, and the other fields are copied from the request.
            Phase phase = new Phase()
            {
                id = GetNextId(LastPhaseIdKey),
                story_id = phaseRequest.story_id,
                stage = new Stage() { id = phaseRequest.stage_id },
                music_asset_id = phaseRequest.music_asset_id,
                phase_status_id = phaseRequest.phase_status_id,
                order = phaseRequest.order,
                text = phaseRequest.text,
                annotations = phaseRequest.annotations,
                key_words = phaseRequest.key_words,
                stage_position_x = phaseRequest.stage_position_x,
                is_finished = phaseRequest.is_finished,
                is_day = phaseRequest.is_day,
                assets = phaseRequest.assets,
                characters = phaseRequest.characters,
            };
            string phaseFileContent = JsonUtility.ToJson(phase, true);
            // The phase folder sits inside its story's folder, so the story must already exist for
            // the phase to be reachable later.
            string storyFolderName = string.Format(StoryFolderNameFormat, phaseRequest.story_id.ToString());
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phase.id.ToString());
            string phasePath = Path.Combine(baseSavePath, storyFolderName, phaseFolderName);
            writer.WriteJson(phaseFileContent, phasePath, PhaseFileName);
            // If the story file cannot be read, the phase file is already written but the error
            // callback runs.
            bool success = UpdateStoryFile(phase.story_id, null, phase, null, null);
            if (success)
            {
                output?.Invoke(phase);
            }
            else
            {
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Updates a phase.
        /// </summary>
        /// <param name="phaseId"> The id of the phase to update. </param>
        /// <param name="phaseRequest"> The new phase information. </param>
        /// <param name="output"> The action to perform after updating the phase. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void UpdatePhase(int phaseId, PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            bool success = UpdatePhaseFile(phaseId, phaseRequest.story_id, out Phase updatedPhase, phaseRequest);
            if (success)
            {
                output?.Invoke(updatedPhase);
            }
            else
            {
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Posts a phase image.
        /// </summary>
        /// <param name="storyId"> The id of the story the phase belongs to. </param>
        /// <param name="phaseId"> The id of the phase to post the image to. </param>
        /// <param name="image"> The image bytes. </param>
        /// <param name="fileName"> The image's file name (should include its extension). </param>
        /// <param name="output"> The action to perform after posting the phase image. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void SavePhaseImage(int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            // All phase images share one folder, so two images saved with the same file name
            // overwrite each other.
            string phaseImagesPath = Path.Combine(baseSavePath, ImagesFolderName, PhaseImagesFolderName);
            string finalPath = SaveImage(image, phaseImagesPath, fileName);
            // The image record gets a new id and points at the full local path of the saved file.
            PhaseImage phaseImage = new PhaseImage()
            {
                id = GetNextId(LastPhaseImageIdKey),
                file_url = finalPath,
            };
            string imageFileContent = JsonUtility.ToJson(phaseImage, true);
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId.ToString());
            string phaseImageFolderName = string.Format(PhaseImageFolderNameFormat, phaseImage.id.ToString());
            // The image record is stored in its own folder inside the phase folder, separate from
            // the image bytes.
            string phaseImagePath = Path.Combine(baseSavePath, storyFolderName, phaseFolderName, phaseImageFolderName);
            writer.WriteJson(imageFileContent, phaseImagePath, PhaseImageFileName);
            // Registers the image on the phase, which also refreshes the story thumbnail when the
            // phase has order 0.
            bool success = UpdatePhaseFile(phaseId, storyId, out _, null, phaseImage);
            if (success)
            {
                output?.Invoke(phaseImage);
            }
            else
            {
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Updates a phase image.
        /// </summary>
        /// <param name="phaseImageId"> The id of the phase image to update. </param>
        /// <param name="storyId"> The id of the story the phase belongs to. </param>
        /// <param name="phaseId"> The id of the phase to post the image to. </param>
        /// <param name="image"> The image bytes. </param>
        /// <param name="fileName"> The image's file name (should include its extension). </param>
        /// <param name="output"> The action to perform after updating the phase image. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void UpdatePhaseImage(int phaseImageId, int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string phaseFolderName = string.Format(PhaseFolderNameFormat, phaseId.ToString());
            string phaseImageFolderName = string.Format(PhaseImageFolderNameFormat, phaseImageId.ToString());
            string phaseImagePath = Path.Combine(baseSavePath, storyFolderName, phaseFolderName, phaseImageFolderName);
            string phaseImageFileContent = reader.ReadJson(phaseImagePath, PhaseImageFileName);
            if (phaseImageFileContent != null)
            {
                PhaseImage phaseImage = JsonUtility.FromJson<PhaseImage>(phaseImageFileContent);
                string phaseImagesPath = Path.Combine(baseSavePath, ImagesFolderName, PhaseImagesFolderName);
                // The new bytes go into the shared folder under the given name, and the record
                // keeps its id but points at the new path. The old file is left on disk.
                string finalPath = SaveImage(image, phaseImagesPath, fileName);
                phaseImage.file_url = finalPath;
                phaseImageFileContent = JsonUtility.ToJson(phaseImage, true);
                writer.WriteJson(phaseImageFileContent, phaseImagePath, PhaseImageFileName);
                bool success = UpdatePhaseFile(phaseId, storyId, out _, null, phaseImage);
                if (success)
                {
                    output?.Invoke(phaseImage);
                }
                else
                {
                    errorOutput?.Invoke();
                }
            }
            else
            {
                Debug.Log("Cannot update the phase image file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Posts a story character.
        /// </summary>
        /// <param name="storyCharacterRequest"> The story character's information. </param>
        /// <param name="storyId"> The id of the story the phase belongs to. </param>
        /// <param name="output"> The action to perform after posting the story character. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void SaveStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput)
        {
            // Thumbnail and icon are written before the character exists, so an exception later on
            // leaves these files behind.
            string characterImagesPath = Path.Combine(baseSavePath, ImagesFolderName, CharacterImagesFolderName);
            string thumbUrl = SaveImage(storyCharacterRequest.thumb, characterImagesPath, storyCharacterRequest.thumb_file_name);
            string iconUrl = SaveImage(storyCharacterRequest.icon, characterImagesPath, storyCharacterRequest.icon_file_name);
            StoryCharacter storyCharacter = new StoryCharacter()
            {
                id = GetNextId(LastStoryCharacterIdKey),
            };
            UpdateCharacter(storyCharacter, storyCharacterRequest, thumbUrl, iconUrl);
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string characterFolderName = string.Format(StoryCharacterFolderNameFormat, storyCharacter.id.ToString());
            string characterFileContent = JsonUtility.ToJson(storyCharacter, true);
            string characterFolderPath = Path.Combine(baseSavePath, storyFolderName, characterFolderName);
            writer.WriteJson(characterFileContent, characterFolderPath, StoryCharacterFileName);
            // The story file keeps a copy of the character, matched by id, alongside the
            // character's own file.
            bool success = UpdateStoryFile(storyId, null, null, storyCharacter, null);
            if (success)
            {
                output?.Invoke(storyCharacter);
            }
            else
            {
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Updates a story character.
        /// </summary>
        /// <param name="characterId"> The id of the story character to update. </param>
        /// <param name="storyCharacterRequest"> The new story character information. </param>
        /// <param name="storyId"> The id of the story the phase belongs to. </param>
        /// <param name="output"> The action to perform after updating the story character. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void UpdateStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action errorOutput)
        {
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string characterFolderName = string.Format(StoryCharacterFolderNameFormat, characterId.ToString());
            string characterFolderPath = Path.Combine(baseSavePath, storyFolderName, characterFolderName);
            string storyCharacterFileContent = reader.ReadJson(characterFolderPath, StoryCharacterFileName);
            if (storyCharacterFileContent != null)
            {
                StoryCharacter storyCharacter = JsonUtility.FromJson<StoryCharacter>(storyCharacterFileContent);
                string characterImagesPath = Path.Combine(baseSavePath, ImagesFolderName, CharacterImagesFolderName);
                // Both images are always rewritten from the request, so the request must carry
                // thumb and icon bytes and file names even if only text changed.
                string thumbUrl = SaveImage(storyCharacterRequest.thumb, characterImagesPath, storyCharacterRequest.thumb_file_name);
                string iconUrl = SaveImage(storyCharacterRequest.icon, characterImagesPath, storyCharacterRequest.icon_file_name);
                UpdateCharacter(storyCharacter, storyCharacterRequest, thumbUrl, iconUrl);
                storyCharacterFileContent = JsonUtility.ToJson(storyCharacter, true);
                writer.WriteJson(storyCharacterFileContent, characterFolderPath, StoryCharacterFileName);
                bool success = UpdateStoryFile(storyId, null, null, storyCharacter, null);
                if (success)
                {
                    output?.Invoke();
                }
                else
                {
                    errorOutput?.Invoke();
                }
            }
            else
            {
                Debug.Log("Cannot update the story character file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Deletes a story character.
        /// </summary>
        /// <param name="characterId"> The id of the story character to delete. </param>
        /// <param name="storyId"> The id of the story the phase belongs to. </param>
        /// <param name="output"> The action to perform after deleting the story character. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void DeleteStoryCharacter(int characterId, int storyId, Action output, Action errorOutput)
        {
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string characterFolderName = string.Format(StoryCharacterFolderNameFormat, characterId.ToString());
            string characterFolderPath = Path.Combine(baseSavePath, storyFolderName, characterFolderName);
            string storyCharacterFileContent = reader.ReadJson(characterFolderPath, StoryCharacterFileName);
            if (storyCharacterFileContent != null)
            {
                StoryCharacter storyCharacter = JsonUtility.FromJson<StoryCharacter>(storyCharacterFileContent);
                // The image files are deleted by the stored paths before the folder that holds the
                // record is removed.
                DeleteFile(storyCharacter.thumb_url);
                DeleteFile(storyCharacter.icon_url);
                DeleteDirectory(characterFolderPath);

                // The character is dropped from the story's list only after its files are gone. If
                // the story file is unreadable, the files are still deleted and the error callback
                // runs.
                bool success = UpdateStoryFile(storyId, null, null, null, null, characterId);
                if (success)
                {
                    output?.Invoke();
                }
                else
                {
                    errorOutput?.Invoke();
                }
            }
            else
            {
                Debug.Log("Cannot delete the story character file because it doesn't exist.");
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Posts a story objective.
        /// </summary>
        /// <param name="storyId"> The id of the story the objective is for. </param>
        /// <param name="objectiveId"> The id of the objective itself. </param>
        /// <param name="output"> The action to perform after posting the story objective. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void SaveStoryObjective(int storyId, int objectiveId, Action output, Action errorOutput)
        {
            StoryObjective storyObjective = new StoryObjective()
            {
                id = GetNextId(LastStoryObjectiveIdKey),
                objective_id = objectiveId,
                story_id = storyId,
                created_at = DateTime.Now.ToString("o"),
            };
            string storyFolderName = string.Format(StoryFolderNameFormat, storyId.ToString());
            string objectiveFolderName = string.Format(StoryObjectiveFolderNameFormat, storyObjective.id.ToString());
            string storyObjectiveFileContent = JsonUtility.ToJson(storyObjective, true);
            string storyObjectivePath = Path.Combine(baseSavePath, storyFolderName, objectiveFolderName);
            writer.WriteJson(storyObjectiveFileContent, storyObjectivePath, StoryObjectiveFileName);
            // The objective is appended to the story unless an objective with the same local id is
            // already listed.
            bool success = UpdateStoryFile(storyId, null, null, null, storyObjective);
            if (success)
            {
                output?.Invoke();
            }
            else
            {
                errorOutput?.Invoke();
            }
        }

        #endregion
    }
}
