/*
 * Exports a story that is saved on disk into folders the user picks, with no server involved.
 * Story and phase JSON are read from the per-user save folder set up by OfflineDataHandler, and a
 * save dialog from StandaloneFileBrowser chooses the target. Text and character sheets are written
 * at once. Stage content needs asynchronous lookups through DatabaseTranslationManager:
 * GetContentForStage gathers one stage, ExportStoryContent waits until every phase has reported,
 * then SaveContent copies the source images and audio from streaming assets. Audio clips load
 * through coroutines on a temporary MonoBehaviour, so WAV files are written after the methods that
 * request them have returned.
 */
using UnityEngine;
using System.IO;
using PrivaNia.Common;
using AssetBundleRequestOptions = UnityEngine.ResourceManagement.ResourceProviders.AssetBundleRequestOptions;
using System;
using System.Collections;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using SFB;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace PrivaNia.DataHandling.Offline
{
    public class ContentExporterOffline : OfflineDataHandler, IContentExporter
    {
        /// <summary>
        /// Source images and audio are read from this subfolder of the streaming assets folder, not
        /// from the user's save folder.
        /// </summary>
        private const string StandaloneFolderName = "Standalone";

        /// <summary>
        /// Output folder names for the three story parts, indexed by phase.order. SaveContent
        /// always loops over all three, so the stage arrays it receives need at least three
        /// entries.
        /// </summary>
        private readonly string[] storyPartsNames = new string[]
        {
            "1 - Aquí comienza", "2 - Algo sucede", "3 - Aquí termina"
        };

        public ContentExporterOffline(string userName) : base(userName)
        {
        }

        /// <summary>
        /// Creates the folder if needed, then writes text to fileName plus ".txt", replacing any
        /// file of that name.
        /// </summary>
        private void WriteTextFile(string text, string savePath, string fileName)
        {
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            string filePath = Path.Combine(savePath, fileName + ".txt");
            File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Same as WriteTextFile for raw bytes; for example ("Captura", "png") gives
        /// savePath/Captura.png.
        /// </summary>
        private void WriteBinaryFile(byte[] file, string savePath, string fileName, string extension)
        {
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            string filePath = Path.Combine(savePath, fileName + "." + extension);
            File.WriteAllBytes(filePath, file);
        }

        /// <summary>
        /// Builds streamingAssets/Standalone/subPath/textureName.extension and returns its bytes,
        /// or null when the file is missing, so callers can turn a null into their own error.
        /// </summary>
        private byte[] GetImageFileFromStreamingAssets(string textureName, string subPath, string extension)
        {
            byte[] file = null;
            string texturePath = Path.Combine(Application.streamingAssetsPath, StandaloneFolderName, subPath, textureName + "." + extension);
            Debug.Log(texturePath);
            if (File.Exists(texturePath))
            {
                file = File.ReadAllBytes(texturePath);
            }
            return file;
        }

        /// <summary>
        /// The file extension comes from the enum name in lower case, so AudioType.WAV looks for
        /// clipName.wav. The clip arrives through onRetrieved: later if the file exists, or
        /// straight away with null if it does not.
        /// </summary>
        private void GetAudioClipFromStreamingAssets(string clipName, string subPath, AudioType audioType, Action<AudioClip> onRetrieved)
        {
            string clipPath = Path.Combine(Application.streamingAssetsPath, StandaloneFolderName, subPath, clipName + "." + audioType.ToString().ToLower());
            Debug.Log(clipPath);
            if (File.Exists(clipPath))
            {
                // A temporary GameObject is created to host the coroutine, because this class is
                // not a MonoBehaviour; it is destroyed once the clip has arrived, even when the
                // callback throws.
                ClipRequester clipRequester = new GameObject("Clip Requester").AddComponent<ClipRequester>();
                // StartCoroutine runs GetClip up to its first yield, then resumes on later frames,
                // so onRetrieved runs after this method has returned.
                clipRequester.StartCoroutine(clipRequester.GetClip(clipPath, audioType,
                    (AudioClip clip) =>
                    {
                        // The helper object is destroyed before the callback runs, so it is
                        // removed even if the callback throws.
                        GameObject.Destroy(clipRequester.gameObject);
                        // clip is null when the request fails or the file cannot be read.
                        if (clip != null)
                        {
                            Debug.Log(clip.length);
                        }
                        onRetrieved?.Invoke(clip);
                    })
                );
            }
            else
            {
                // With no file there is no coroutine, and the callback runs synchronously with
                // null.
                onRetrieved?.Invoke(null);
            }
        }

        /// <summary>
        /// Starts three kinds of lookup at once (the scenario, the music and one element per phase
        /// asset), each stored in a local captured by its callback. Each callback checks whether
        /// the other pieces are already in place, so the piece that arrives last calls
        /// onAllContentFetched.
        /// </summary>
        private void GetContentForStage(Phase phase, Action<ScenarioItemData, List<StageElement>, StageMusic> onAllContentFetched)
        {
            ScenarioItemData scenarioItem = null;
            List<StageElement> stageElements = new List<StageElement>();
            StageMusic stageMusic = null;

            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.GetScenario(phase.stage.id,
                (scenario) =>
                {
                    scenarioItem = scenario.item;
                    // The scenario is complete only when the music is set and every asset's
                    // element has arrived. Only the last callback to finish sees all three
                    // conditions true.
                    if (stageMusic != null && stageElements.Count == phase.assets.Length)
                    {
                        onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
                    }
                });

            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.GetMusic(phase.music_asset_id,
                (music) =>
                {
                    stageMusic = new StageMusic { contentObject = music };
                    if (scenarioItem != null && stageElements.Count == phase.assets.Length)
                    {
                        onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
                    }
                });

            for (int i = 0; i < phase.assets.Length; i++)
            {
                SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.GetElement(phase.assets[i].asset_id,
                    (element) =>
                    {
                        // Elements are appended in arrival order, which need not match the order
                        // of phase.assets.
                        stageElements.Add(new StageElement { contentObject = element });
                        if (scenarioItem != null && stageMusic != null && stageElements.Count == phase.assets.Length)
                        {
                            onAllContentFetched?.Invoke(scenarioItem, stageElements, stageMusic);
                        }
                    });
            }
        }

        /// <summary>
        /// For each of the three story parts, creates "Escenario", "Objetos" and "Ambiente sonoro"
        /// folders under exportPath. It copies the scenario image, the stage music and, for each
        /// element, its image and sound. The arrays are indexed by story part, matching
        /// storyPartsNames. A missing image throws, is logged by the catch below, and stops the
        /// remaining stages.
        /// </summary>
        private void SaveContent(string exportPath, ScenarioItemData[] scenarios, List<StageElement>[] elementsPerStage, StageMusic[] music)
        {
            try
            {
                // Save all the files
                for (int contentIndex = 0; contentIndex < storyPartsNames.Length; contentIndex++)
                {
                    // Create required folders.
                    string stageContentPath = Path.Combine(exportPath, storyPartsNames[contentIndex]);
                    string scenarioExportPath = Path.Combine(stageContentPath, "Escenario");
                    string elementsExportPath = Path.Combine(stageContentPath, "Objetos");
                    string musicExportPath = Path.Combine(stageContentPath, "Ambiente sonoro");

                    Directory.CreateDirectory(stageContentPath);
                    Directory.CreateDirectory(scenarioExportPath);
                    Directory.CreateDirectory(elementsExportPath);
                    Directory.CreateDirectory(musicExportPath);

                    #region Export Scenario Files

                    // Get image file from the project.
                    string scenarioImageName = scenarios[contentIndex].thumbnailSprite.texture.name;
                    // The image is looked up by its texture's name under the "scenarios"
                    // subfolder, but saved under the scenario's own name.
                    byte[] scenarioTextureFile = GetImageFileFromStreamingAssets(scenarioImageName, "scenarios", "png");
                    if (scenarioTextureFile == null)
                    {
                        throw new FileNotFoundException("The scenario image named '" + scenarioImageName + "' was not found in streaming assets.");
                    }

                    // Write the file in disk.
                    WriteBinaryFile(scenarioTextureFile, scenarioExportPath, scenarios[contentIndex].name, "png");

                    #endregion

                    #region Export Music Files

                    // Get audio file from the project.
                    MusicContentData stageMusic = music[contentIndex].contentObject.content;
                    string musicClipName = stageMusic.audioClip.name;
                    // The WAV is saved inside the callback once the clip has loaded, so it is
                    // written after this loop has moved on. A missing clip throws from within that
                    // callback, not from this loop.
                    GetAudioClipFromStreamingAssets(musicClipName, "audio", AudioType.WAV,
                        (AudioClip musicClip) =>
                        {
                            if (musicClip == null)
                            {
                                throw new FileNotFoundException("The ambient sound named '" + musicClipName + "' was not found in streaming assets.");
                            }

                            // Write the files in disk.
                            SavWav.Save(Path.Combine(musicExportPath, stageMusic.name), musicClip);
                        });

                    #endregion

                    // Export the objects of this stage.
                    foreach (StageElement element in elementsPerStage[contentIndex])
                    {
                        #region Export Object Files

                        // Each element gets its own folder named after ObjectName, holding its PNG
                        // and its sound under that same name.
                        string elementName = element.ObjectName;
                        string elementPath = Path.Combine(elementsExportPath, elementName);

                        // Get image file from the project.
                        string elementImageName = element.contentObject.content.fullSprite.texture.name;
                        byte[] elementTextureFile = GetImageFileFromStreamingAssets(elementImageName, "elements/images", "png");
                        if (elementTextureFile == null)
                        {
                            throw new FileNotFoundException("The element image named '" + elementImageName + "' was not found in streaming assets.");
                        }

                        // Write the file in disk.
                        WriteBinaryFile(elementTextureFile, elementPath, elementName, "png");

                        // Get audio file from the project.
                        string elementClipName = element.contentObject.content.sound.name;
                        GetAudioClipFromStreamingAssets(elementClipName, "elements/sounds", AudioType.WAV,
                            (AudioClip elementClip) =>
                            {
                                if (elementClip == null)
                                {
                                    throw new FileNotFoundException("The element sound named '" + elementClipName + "' was not found in streaming assets.");
                                }

                                // Write the files in disk.
                                SavWav.Save(Path.Combine(elementPath, elementName), elementClip);
                            });

                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                // Only errors raised during the loop itself reach this catch; the message is
                // logged and no further files are written.
                Debug.LogError("Could not export the files: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the story JSON to name the suggestion in the save dialog, then loads every phase
        /// folder's JSON and fetches its stage content. Once every phase has reported, it saves the
        /// content, releases fetched assets and opens the export folder.
        /// </summary>
        public void ExportStoryContent(int storyId)
        {
            try
            {
                // Get the files to package based on the ID locally.
                string folderName = string.Format(StoryFolderNameFormat, storyId.ToString());
                string storyPath = Path.Combine(baseSavePath, folderName);

                // Get JSON
                string storyJson = reader.ReadJson(storyPath, StoryFileName);
                Story storyRetrieved = JsonUtility.FromJson<Story>(storyJson);

                // Ask the user where to save.
                string title = "Guardar elementos de la historia";
                string suggestedName = storyRetrieved.name + " - Elementos de la historia";
                // An empty path means the dialog was cancelled, and nothing is exported.
                string exportPath = StandaloneFileBrowser.SaveFilePanel(title, string.Empty, suggestedName, string.Empty);
                if (!string.IsNullOrEmpty(exportPath))
                {
                    string[] phaseDirectories = Directory.GetDirectories(storyPath, "phase*");

                    ScenarioItemData[] scenarios = new ScenarioItemData[phaseDirectories.Length];
                    List<StageElement>[] elementsPerStage = new List<StageElement>[phaseDirectories.Length];
                    StageMusic[] stagesMusic = new StageMusic[phaseDirectories.Length];
                    // Counts the phase callbacks that have completed. The callbacks share it
                    // through the closure below.
                    int phaseContentRetrievedCount = 0;

                    for (int phaseIndex = 0; phaseIndex < phaseDirectories.Length; phaseIndex++)
                    {
                        // Get JSON
                        string phasePath = phaseDirectories[phaseIndex];
                        string phaseJson = reader.ReadJson(phasePath, PhaseFileName);
                        Phase phase = JsonUtility.FromJson<Phase>(phaseJson);

                        GetContentForStage(phase,
                            (ScenarioItemData scenario, List<StageElement> elements, StageMusic music) =>
                            {
                                phaseContentRetrievedCount++;
                                // Results are stored by phase.order, not by directory position, so
                                // each stage lands in the slot that SaveContent pairs with
                                // storyPartsNames.
                                scenarios[phase.order] = scenario;
                                elementsPerStage[phase.order] = elements;
                                stagesMusic[phase.order] = music;

                                // Check if all the expected phase content was acquired.
                                if (phaseContentRetrievedCount == phaseDirectories.Length)
                                {
                                    // Export assets
                                    SaveContent(exportPath, scenarios, elementsPerStage, stagesMusic);
                                    // Runs after SaveContent has started its clip requests, but
                                    // before those clips have finished loading.
                                    SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.ReleaseUnusedFetchedAssets();

                                    // Open the folder.
                                    Application.OpenURL(exportPath);
                                }
                            }
                        );
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Writes each phase's text as "Texto.txt" and its first image as "Captura.png", inside a
        /// folder named after the phase's story part. The folder opens once every phase is written.
        /// </summary>
        public void ExportStoryText(int storyId)
        {
            try
            {
                // Get the files to package based on the ID locally.
                string folderName = string.Format(StoryFolderNameFormat, storyId.ToString());
                string storyPath = Path.Combine(baseSavePath, folderName);

                // Get JSON
                string storyJson = reader.ReadJson(storyPath, StoryFileName);
                Story storyRetrieved = JsonUtility.FromJson<Story>(storyJson);

                // Ask the user where to save.
                string title = "Guardar historia";
                string suggestedName = storyRetrieved.name + " - Historia";
                string exportPath = StandaloneFileBrowser.SaveFilePanel(title, string.Empty, suggestedName, string.Empty);
                if (!string.IsNullOrEmpty(exportPath))
                {
                    string[] phaseDirectories = Directory.GetDirectories(storyPath, "phase*");

                    // Save all the texts and images
                    for (int phaseIndex = 0; phaseIndex < phaseDirectories.Length; phaseIndex++)
                    {
                        // Get JSON
                        string phaseToFindPath = phaseDirectories[phaseIndex];
                        string phaseJson = reader.ReadJson(phaseToFindPath, PhaseFileName);
                        Phase phase = JsonUtility.FromJson<Phase>(phaseJson);

                        // Create the phase folders.
                        string phasePath = Path.Combine(exportPath, storyPartsNames[phase.order]);
                        Directory.CreateDirectory(phasePath);

                        // Get the image file from the path.
                        byte[] phaseImage = File.ReadAllBytes(phase.images[0].file_url);

                        // Write the text file in disk.
                        WriteTextFile(phase.text, phasePath, "Texto");

                        // Write the image file in disk.
                        WriteBinaryFile(phaseImage, phasePath, "Captura", "png");
                    }

                    // Open the folder.
                    Application.OpenURL(exportPath);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Writes one folder per story character, holding a plain-text sheet and the character's
        /// image, then opens the export folder.
        /// </summary>
        public void ExportCharacterSheets(int storyId)
        {
            try
            {
                // Get the files to package based on the ID locally.
                string folderName = string.Format(StoryFolderNameFormat, storyId.ToString());
                string storyPath = Path.Combine(baseSavePath, folderName);

                // Get JSON
                string storyJson = reader.ReadJson(storyPath, StoryFileName);
                Story storyRetrieved = JsonUtility.FromJson<Story>(storyJson);

                // Ask the user where to save.
                string title = "Guardar personajes";
                string suggestedName = storyRetrieved.name + " - Fichas de personajes";
                string exportPath = StandaloneFileBrowser.SaveFilePanel(title, string.Empty, suggestedName, string.Empty);
                if (!string.IsNullOrEmpty(exportPath))
                {
                    List<StoryCharacter> characters = storyRetrieved.story_characters;

                    // Save all the texts and images
                    for (int characterIndex = 0; characterIndex < characters.Count; characterIndex++)
                    {
                        // Create the character folders.
                        string folderNameForSlots = string.Format("{0} - {1}", characters[characterIndex].slot_index.ToString(), characters[characterIndex].name);
                        string characterPath = Path.Combine(exportPath, folderNameForSlots);
                        Directory.CreateDirectory(characterPath);

                        // Write the sheet.
                        StoryCharacter character = characters[characterIndex];
                        // thumb_url is read as a local path. Reading it before the sheet is built
                        // means a missing image aborts before anything is written for this
                        // character.
                        byte[] characterImage = File.ReadAllBytes(character.thumb_url);

                        StringBuilder characterSheetBuilder = new StringBuilder();

                        characterSheetBuilder.AppendLine("Ficha de personaje");
                        characterSheetBuilder.AppendLine();
                        characterSheetBuilder.AppendLine("- Nombre: " + character.name);
                        characterSheetBuilder.AppendLine("- Edad: " + character.age);
                        characterSheetBuilder.AppendLine("- Lo que le gusta: " + character.likes);
                        characterSheetBuilder.AppendLine("- Lo que no le gusta: " + character.dislikes);
                        characterSheetBuilder.AppendLine("- Otras características: " + character.other);

                        // Write the text file in disk.
                        WriteTextFile(characterSheetBuilder.ToString(), characterPath, "Ficha de personaje");

                        // Write the image file in disk.
                        WriteBinaryFile(characterImage, characterPath, character.name, "png");
                    }

                    // Open the folder.
                    Application.OpenURL(exportPath);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        /// <summary>
        /// Asks for a path with a png filter, writes the bytes there and opens the file. It returns
        /// false on any exception, including the one File.WriteAllBytes raises for the empty path
        /// of a cancelled dialog.
        /// </summary>
        public bool ExportCharacterImage(byte[] encodedPng, string fileName)
        {
            string filePath = StandaloneFileBrowser.SaveFilePanel("Guardar imagen", string.Empty, fileName, "png");

            try
            {
                File.WriteAllBytes(filePath, encodedPng);
                Application.OpenURL(filePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A minimal MonoBehaviour whose only job is to host the audio-loading coroutine for the
        /// non-MonoBehaviour exporter.
        /// </summary>
        private class ClipRequester : MonoBehaviour
        {
            public IEnumerator GetClip(string clipPath, AudioType audioType, Action<AudioClip> onRetrieved)
            {
                AudioClip audioClip = null;

                using UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(clipPath, audioType);
                yield return request.SendWebRequest();

                // Only network errors are checked; otherwise the downloaded clip is taken from the
                // request.
                if (request.isNetworkError == false)
                {
                    audioClip = DownloadHandlerAudioClip.GetContent(request);
                }

                onRetrieved?.Invoke(audioClip);
            }
        }
    }
}
