/*
 * Keeps the elements placed on each story stage, with placement state for the next element.
 * ReleaseAssetReferences queues every addressable content reference held by those elements with
 * the shared AddressableAssetsManager and then releases them all in one call.
 */
using System.Collections.Generic;
using PrivaNia.Common;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Stage Elements Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Stage Elements Data", order = 5)]
    public class StageElementsData : ScriptableObject
    {
        public StageElements data;
    }

    public class StageElements
    {
        /// <summary>
        /// Holds one list per stage; a list stays null until code creates it, so readers must check
        /// for null.
        /// </summary>
        public List<StageElement>[] elementsPerStage = new List<StageElement>[StoryData.StagesCount];
        public StageElement elementAddedThroughChanges;
        public float nextElementPositionX;
        public bool shouldReplaceFirstElement;

        /// <summary>
        /// References are queued first and released once after the loop; stages with no list and
        /// elements with no reference are skipped.
        /// </summary>
        public void ReleaseAssetReferences()
        {
            var addressableAssetsManager = Singleton<AddressableAssetsManager>.Instance;

            for(int i = 0; i < elementsPerStage.Length; i++)
            {
                if(elementsPerStage[i] != null)
                {
                    // Elements are not null-checked, so a list must not contain null entries.
                    for(int j = 0; j < elementsPerStage[i].Count; j++)
                    {
                        if(elementsPerStage[i][j].ContentReference != null)
                            addressableAssetsManager.AddReferenceToRemove(elementsPerStage[i][j].ContentReference);
                    }
                }
            }

            addressableAssetsManager.ReleaseRemovedAssets();
        }
    }
}
