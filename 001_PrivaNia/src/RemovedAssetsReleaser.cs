using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    /// <summary>
    /// A non-MonoBehaviour class that adds assets to a list and then releases
    /// these through the addressable assets system.
    /// </summary>
    public class RemovedAssetsReleaser
    {
        private readonly List<AssetReference> referencesToRemove;

        public RemovedAssetsReleaser()
        {
            referencesToRemove = new List<AssetReference>();
        }

        /// <summary>
        /// Null references are dropped here.
        /// </summary>
        public void AddAssetToRemove(AssetReference assetReference)
        {
            if(assetReference != null)
            {
                referencesToRemove.Add(assetReference);
            }
        }

        public void ReleaseRemovedAssets()
        {
            AddressableAssetsManager addressablesManagerInstance = AddressableAssetsManager.Instance;
            // Queued with the manager before clearing; the manager drops any reference it is not
            // tracking.
            addressablesManagerInstance.AddReferencesToRemove(referencesToRemove);
            referencesToRemove.Clear();
            addressablesManagerInstance.ReleaseRemovedAssets();
        }

    } 
}
