using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PrivaNia.DataHandling.Offline
{
    /// <summary>
    /// Responsible for loading stories and phases in the offline mode.
    /// </summary>
    public class StoryLoaderOffline : OfflineDataHandler, IStoryLoader
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="userName"> The name of the user. This will be the name of the folder where the student's stories will be stored. </param>
        public StoryLoaderOffline(string userName) : base(userName)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets all the stories of the student.
        /// </summary>
        /// <param name="output"> The action to perform after getting all the stories. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void GetStories(Action<List<Story>> output, Action errorOutput)
        {
            List<Story> stories = new List<Story>();
            // Only top-level folders whose names start with "story" count as stories, so other
            // folders under the base save path are skipped.
            string[] storyDirectories = Directory.GetDirectories(baseSavePath, "story*", SearchOption.TopDirectoryOnly);

            // Any one unreadable story file aborts the whole listing: the error callback runs once
            // and no partial list is returned.
            for (int i = 0; i < storyDirectories.Length; i++)
            {
                string storyFileContent = reader.ReadJson(storyDirectories[i], StoryFileName);
                if (storyFileContent != null)
                {
                    // Each story is rebuilt from its JSON file, including its phase, character and
                    // objective lists as stored there.
                    Story story = JsonUtility.FromJson<Story>(storyFileContent);
                    stories.Add(story);
                }
                else
                {
                    Debug.LogError("Could not read the story file.");
                    errorOutput?.Invoke();
                    return;
                }
            }

            // The output callback fires only when every story folder produced a story, so callers
            // get either the full list or the error callback.
            if (stories.Count == storyDirectories.Length)
            {
                output?.Invoke(stories);
            }
        }

        /// <summary>
        /// Gets a phase from the server information.
        /// </summary>
        /// <param name="phaseId"> The id of the phase. </param>
        /// <param name="output"> The action to perform after getting the phase. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void GetPhase(int phaseId, Action<Phase> output, Action errorOutput)
        {
            // The phase's folder name is built from its id, and the search covers every story
            // folder because the loader is not told which story owns the phase.
            string searchDirectory = string.Format(PhaseFolderNameFormat, phaseId.ToString());
            string[] directories = Directory.GetDirectories(baseSavePath, searchDirectory, SearchOption.AllDirectories);

            // Exactly one matching folder is required. Zero means the phase was never saved, and
            // more than one means the id cannot be resolved to a single phase.
            if (directories.Length == 1)
            {
                string phaseFileContent = reader.ReadJson(directories[0], PhaseFileName);
                if (phaseFileContent != null)
                {
                    Phase phase = JsonUtility.FromJson<Phase>(phaseFileContent);
                    output?.Invoke(phase);
                }
                else
                {
                    Debug.LogError("Could not read the phase file.");
                    errorOutput?.Invoke();
                }
            }
            else
            {
                if (directories.Length == 0)
                {
                    Debug.LogError("There are no directories for that phase.");
                }
                else
                {
                    Debug.LogError("There is more than one directory for that phase.");
                }
                // Both the missing and the ambiguous case report through the same error callback
                // after logging which one happened.
                errorOutput?.Invoke();
            }
        }

        /// <summary>
        /// Gets an offline activity.
        /// </summary>
        /// <param name="activityId"> The id of the activity to get. </param>
        /// <param name="output"> The action to perform after getting the activity. </param>
        /// <param name="errorOutput"> The action to perform if an error occurs. </param>
        public void GetActivity(int activityId, Action<Activity> output, Action errorOutput)
        {
            // Activities exist only online, so this always fails without touching the disk.
            Debug.LogWarning("Cannot get an activity in the offline version.");
            errorOutput?.Invoke();
        }

        #endregion
    }
}
