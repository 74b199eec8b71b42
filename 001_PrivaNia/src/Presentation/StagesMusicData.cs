/*
 * Keeps one music entry for each story stage. When asked, it queues each entry's item and content
 * references with the shared AddressableAssetsManager and releases them in one call.
 */
using UnityEngine;
using PrivaNia.Common;
using UnityEngine.AddressableAssets;

namespace PrivaNia.Presentation
{
    [CreateAssetMenuAttribute(fileName = "Stages Music Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Stages Music Data", order = 6)]
    public class StagesMusicData : ScriptableObject
    {
        public StagesMusic data;
    }

    public class StagesMusic
    {
        public StageMusic[] musicPerStage = new StageMusic[StoryData.StagesCount];

        /// <summary>
        /// Empty stage slots and missing references are skipped; the release runs only after every
        /// stage has been queued.
        /// </summary>
        public void ReleaseAssetReferences()
        {
            var addressableAssetsManager = Singleton<AddressableAssetsManager>.Instance;

            for(int i = 0; i < musicPerStage.Length; i++)
            {
                if(musicPerStage[i] != null)
                {
                    if(musicPerStage[i].ItemReference != null)
                        addressableAssetsManager.AddReferenceToRemove(musicPerStage[i].ItemReference);

                    if(musicPerStage[i].ContentReference != null)
                        addressableAssetsManager.AddReferenceToRemove(musicPerStage[i].ContentReference);
                }
            }

            addressableAssetsManager.ReleaseRemovedAssets();
        }
    }
}
