using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using PrivaNia.Common;

namespace PrivaNia
{
    /// <summary>
    /// Counts each use of a reference as one list entry; an asset is released only when its last
    /// use is removed.
    /// </summary>
    public class AddressableAssetsManager : Singleton<AddressableAssetsManager>
    {
        private List<AssetReference> activeReferences = new List<AssetReference>();
        private List<AssetReference> referencesToRelease = new List<AssetReference>();

        public bool IsReferenceUsed(AssetReference assetReference)
		{
            return activeReferences.Contains(assetReference);
		}

        public void AddActiveReference(AssetReference assetReference)
        {
            if (assetReference != null)
            {
                // Duplicates are kept on purpose: each entry stands for one use.
                activeReferences.Add(assetReference);
            }
        }
        
        public void AddReferenceToRemove(AssetReference assetReference)
        {
            // Only references that are in use can be queued, so extra removals cannot release an
            // asset someone still holds.
            if(assetReference != null && activeReferences.Contains(assetReference))
            {
                referencesToRelease.Add(assetReference);
            }
        }

        public void AddReferencesToRemove(IEnumerable<AssetReference> assetReferences)
        {
            foreach(AssetReference reference in assetReferences)
            {
                AddReferenceToRemove(reference);
            }
        }

        /// <summary>
        /// Removes one use per queued entry and releases the asset when no use remains. A reference
        /// added twice and queued once stays loaded.
        /// </summary>
        public void ReleaseRemovedAssets()
        {
            for(int i = 0; i < referencesToRelease.Count; ++i)
            {
                activeReferences.Remove(referencesToRelease[i]);

                //If this reference IS NOT used by any other objects currently active...
                if(activeReferences.Find(assetRef => assetRef == referencesToRelease[i]) == null)
				{
                    //This method doesn't throw exceptions when we release single assets,
                    //however, it still could have been considerate of the fact of it
                    //_not_ having a runtimekey or being not valid, so I'll add the check.
                    if (referencesToRelease[i].IsValid())
					{
                        // IsValid confirms a load handle exists, so references that were never
                        // loaded are skipped.
                        referencesToRelease[i].ReleaseAsset();
					}
				}
            }

            // The queue is emptied even for entries that were not released.
            referencesToRelease.Clear();
        }

    } 
}
