/*
 * Writes stories, phases, phase images, characters and objectives to the server through the
 * ServerCommunicationManager singleton, matching the IStorySaver calls. Each method passes its
 * arguments on and adapts the result. Calls whose server response has a success flag check it and
 * send the returned object to output, or call errorOutput when the flag is false. Calls with a
 * parameterless success callback (updating a story, deleting a story or character, updating a
 * character) treat any completion as success. Every exception becomes a bare errorOutput call.
 */
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;
using PrivaNia.Common;
using System;

namespace PrivaNia.DataHandling.Online
{
    public class StorySaverOnline : IStorySaver
    {
        /// <summary>
        /// Creates a story under the given activity and returns the server's Story, which carries
        /// the id used by later calls.
        /// </summary>
        public void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PostStory(storyName, activityId,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.story);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Renames a story. The server callback carries no response, so there is no success flag to
        /// check.
        /// </summary>
        public void UpdateStory(int storyId, string newName, Action output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PutStory(storyId, newName,
                () =>
                {
                    output?.Invoke();
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Deletes a story by id. Only an exception reports failure.
        /// </summary>
        public void DeleteStory(int storyId, Action output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.DeleteStory(storyId,
                () =>
                {
                    output?.Invoke();
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Creates a phase from the request and returns the stored Phase from the response.
        /// </summary>
        public void SavePhase(PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PostPhase(phaseRequest,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.phase);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Same as SavePhase, sent as an update to the phase with phaseId.
        /// </summary>
        public void UpdatePhase(int phaseId, PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PutPhase(phaseId, phaseRequest,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.phase);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }
        /// <summary>
        /// Uploads the image bytes with a file name for the given phase and returns the created
        /// PhaseImage.
        /// </summary>
        public void SavePhaseImage(int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PostPhaseImage(phaseId, image, fileName,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.phase_image);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Replaces an existing phase image. The updated image is read from response.asset rather
        /// than from a phase_image field.
        /// </summary>
        public void UpdatePhaseImage(int phaseImageId, int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PutPhaseImage(phaseImageId, phaseId, image, fileName,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.asset);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Creates a character for the story and returns the stored StoryCharacter from the
        /// response.
        /// </summary>
        public void SaveStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PostStoryCharacter(storyCharacterRequest, storyId,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.story_character);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Updates a character; success is reported without returning the updated data.
        /// </summary>
        public void UpdateStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PutStoryCharacter(characterId, storyCharacterRequest, storyId,
                () =>
                {
                    output?.Invoke();
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Deletes a character by id; only an exception reports failure.
        /// </summary>
        public void DeleteStoryCharacter(int characterId, int storyId, Action output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.DeleteStoryCharacter(characterId,
                () =>
                {
                    output?.Invoke();
                },
                (exception) => errorOutput?.Invoke()
            );
        }

        /// <summary>
        /// Links an objective to a story. The response is checked for success, but no data is
        /// returned to the caller.
        /// </summary>
        public void SaveStoryObjective(int storyId, int objectiveId, Action output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.PostStoryObjective(storyId, objectiveId,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke();
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke()
            );
        }
    }
}
