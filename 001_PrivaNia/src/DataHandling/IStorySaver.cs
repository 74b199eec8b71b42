using System;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Saves, updates and deletes a user's stories, their phases, phase images, characters and
    /// objectives, reporting through callbacks.
    /// </summary>
    public interface IStorySaver
    {
        void SaveStory(string storyName, int activityId, Action<Story> output, Action errorOutput);
        void UpdateStory(int storyId, string newName, Action output, Action errorOutput);
        void DeleteStory(int storyId, Action output, Action errorOutput);

        void SavePhase(PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput);
        void UpdatePhase(int phaseId, PhaseRequest phaseRequest, Action<Phase> output, Action errorOutput);
        void SavePhaseImage(int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput);
        void UpdatePhaseImage(int phaseImageId, int storyId, int phaseId, byte[] image, string fileName, Action<PhaseImage> output, Action errorOutput);

        void SaveStoryCharacter(StoryCharacterRequest storyCharacterRequest, int storyId, Action<StoryCharacter> output, Action errorOutput);
        void UpdateStoryCharacter(int characterId, StoryCharacterRequest storyCharacterRequest, int storyId, Action output, Action errorHandler);
        /// <summary>
        /// Both callbacks are optional, so a deletion can be sent without waiting for its result.
        /// </summary>
        void DeleteStoryCharacter(int characterId, int storyId, Action onOpComplete = null, Action onError = null);

        void SaveStoryObjective(int storyId, int objectiveId, Action output, Action errorOutput);
    }
}
