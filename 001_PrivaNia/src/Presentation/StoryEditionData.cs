/*
 * Keeps the editing state of a story as a shared asset: which stage is being edited, the story and
 * activity it links to, its progress, and per-stage ids.
 */
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Story Edition Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Story Edition Data", order = 1)]
    public class StoryEditionData : ScriptableObject
    {
        public StoryEdition data; 
    }

    public class StoryEdition
    {
        public int stageBeingEditedIndex;
        /// <summary>
        /// Starts at -1 until code sets it, while stageBeingEditedIndex starts at stage 0.
        /// </summary>
        public int storyId = -1;
        public int linkedActivityId = -1;
        public int lastCompletedStageIndex = -1;
        public bool isNewStory;
        public bool isComplete;
        /// <summary>
        /// Both id arrays have one entry per stage and start filled with zeros.
        /// </summary>
        public int[] stagesIds = new int[StoryData.StagesCount];
        public int[] stageImagesIds = new int[StoryData.StagesCount];
    }
}
