/*
 * Keeps each stage's scenario, screenshot and optional camera position in fixed arrays with one
 * slot per stage. GetEncodedStageScreenshot turns a stage's screenshot into PNG bytes and a file
 * name. ReleaseAssetReferences queues both the item reference and the content reference of every
 * scenario and then releases them together.
 */
using UnityEngine;
using PrivaNia.Common;
using UnityEngine.AddressableAssets;

namespace PrivaNia.Presentation
{
    [CreateAssetMenuAttribute(fileName = "Stage Scenarios Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Stage Scenarios Data", order = 4)]
    public class StageScenariosData : ScriptableObject
    {
        public StageScenarios data;
    }

    public class StageScenarios
    {
        public StageScenario[] scenariosPerStage = new StageScenario[StoryData.StagesCount];
        public Sprite[] stageScreenshotsPerStage = new Sprite[StoryData.StagesCount];
        /// <summary>
        /// Nullable, so a stage with no stored camera position can be told apart from a position at
        /// the origin.
        /// </summary>
        public Vector3?[] cameraPositionsPerStage = new Vector3?[StoryData.StagesCount];

        /// <summary>
        /// Returns null with a null fileName when the index is out of range or the stage has no
        /// screenshot; example: storyId 12 and stageIndex 2 give "12_2.png".
        /// </summary>
        public byte[] GetEncodedStageScreenshot(int stageIndex, int storyId, out string fileName)
        {
            byte[] result = null;
            fileName = null;

            if(stageIndex >= 0 && stageIndex < StoryData.StagesCount && stageScreenshotsPerStage[stageIndex] != null)
            {
                // Encodes the sprite's whole backing texture, not only the sprite's rectangle.
                result = stageScreenshotsPerStage[stageIndex].texture.EncodeToPNG();
                fileName = storyId + "_" + stageIndex + ".png";
            }

            return result;
        }

        /// <summary>
        /// Null scenarios and null references are skipped; one ReleaseRemovedAssets call after the
        /// loop releases everything queued.
        /// </summary>
        public void ReleaseAssetReferences()
        {
            var addressableAssetsManager = Singleton<AddressableAssetsManager>.Instance;

            for(int i = 0; i < scenariosPerStage.Length; i++)
            {
                if(scenariosPerStage[i] != null)
                {
                    if(scenariosPerStage[i].ItemReference != null)
                        addressableAssetsManager.AddReferenceToRemove(scenariosPerStage[i].ItemReference);
                    
                    if(scenariosPerStage[i].ContentReference != null)
                        addressableAssetsManager.AddReferenceToRemove(scenariosPerStage[i].ContentReference);
                }
            }

            addressableAssetsManager.ReleaseRemovedAssets();
        }
    }
}
