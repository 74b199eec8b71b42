// Stand-in for UnityEngine.AddressableAssets.AssetReference (the Addressables package): a serialized name
// of an asset; LoadAssetAsync completes on the next frame with the asset the player resolves for that name.
using System;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        /// <summary>The asset's name in the asset data (Unity keeps a GUID here).</summary>
        [SerializeField]
        private string m_AssetGUID = "";

        [NonSerialized]
        private AssetOperation operation;

        public AssetReference() { }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        /// <summary>Set by the player: the asset data by name (given the name and the requested type).</summary>
        public static Func<string, Type, Object> AssetResolver { get; set; }

        /// <summary>The handle of the current load; invalid before a load and after ReleaseAsset.</summary>
        public AsyncOperationHandle OperationHandle => new AsyncOperationHandle(operation);

        public bool IsValid() => OperationHandle.IsValid();

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (operation != null)
            {
                Debug.LogError($"Attempting to load AssetReference that has already been loaded. Handle is exposed through property OperationHandle ({m_AssetGUID}).");
                return new AsyncOperationHandle<TObject>(operation);
            }
            var load = new AssetOperation();
            operation = load;
            string key = m_AssetGUID;
            BackgroundWork.Add(() => true, () =>
            {
                Object asset = string.IsNullOrEmpty(key) ? null : AssetResolver?.Invoke(key, typeof(TObject));
                if (asset is TObject)
                {
                    load.Finish(asset, AsyncOperationStatus.Succeeded);
                }
                else
                {
                    Debug.LogError($"Addressables: no asset '{key}' of type {typeof(TObject).Name}.");
                    load.Finish(null, AsyncOperationStatus.Failed);
                }
            });
            return new AsyncOperationHandle<TObject>(load);
        }

        public void ReleaseAsset()
        {
            if (operation == null)
            {
                Debug.LogWarning("Cannot release a null or unloaded asset.");
                return;
            }
            operation.released = true;
            operation = null;
        }
    }
}
