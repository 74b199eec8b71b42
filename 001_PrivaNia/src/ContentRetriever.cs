/*
 * Loads item and content assets through Addressables, optionally for a fixed item list, and
 * records each successfully loaded reference so that Dispose can release it. Every request goes
 * through LoadAsset, which starts a load, waits on one already in flight, or answers at once from
 * a finished handle. Completed loads are routed through OnCompleteLoadAsset. On Dispose, any
 * reference that AddressableAssetsManager still lists as active is skipped, so an asset shared
 * with other owners stays loaded. Results and failures reach callers only through callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace PrivaNia
{
    //Used for loading assets via the Addressable asset system in async within the game.
    public class ContentRetriever<IT, CT> : IDisposable where IT : ItemData where CT : ScriptableObject
    {
        /// <summary>
        /// This is null when the parameterless constructor is used, and GetItems and
        /// GetItemReference then only log a warning.
        /// </summary>
        private readonly ItemList<IT> itemsList;

        /// <summary>
        /// Holds the references loaded by this retriever, each at most once, so that Dispose
        /// releases them.
        /// </summary>
        private List<AssetReference> itemReferencesToRelease = new List<AssetReference>();
        private List<AssetReference> contentReferencesToRelease = new List<AssetReference>(); 

        public ContentRetriever()
        {
            this.itemsList = null;
        }

        public ContentRetriever(ItemList<IT> itemsList)
        {
            this.itemsList = itemsList;
        }
       
        /// <summary>
        /// Items and contents are released the same way, and both lists are emptied afterwards, so
        /// a second Dispose finds nothing to release.
        /// </summary>
        public void Dispose()
        {
            ReleaseAssetReferences(itemReferencesToRelease);
            ReleaseAssetReferences(contentReferencesToRelease);
        }

        /// <summary>
        /// A null reference reports an error. If the reference has no valid handle, a load starts.
        /// If its handle is unfinished, a completion listener is added. If its handle is finished,
        /// the result is answered at once, or onError runs when Result is null.
        /// </summary>
        private void LoadAsset<T>(AssetReference assetReference, Action<T> onRetrieved, Action onError)
        {
            

            if(assetReference != null )
            {

                // The handle is valid once this reference has started loading and has not been
                // released, whichever caller started it.
                if(!assetReference.OperationHandle.IsValid())
                {
                    AsyncOperationHandle<T> loadAssetHandle = assetReference.LoadAssetAsync<T>();

                    loadAssetHandle.Completed += (handle) =>
                    {
                        OnCompleteLoadAsset(assetReference, onRetrieved, onError);
                    };
                }
                else
                {
                    if(!assetReference.OperationHandle.IsDone)
                    {
                        //Add a listener for when it's complete.
                        assetReference.OperationHandle.Completed += (handle) =>
                        {
                            OnCompleteLoadAsset(assetReference, onRetrieved, onError);
                        };
                    }
                    else if(assetReference.OperationHandle.Result != null)
                    {
                        // The cast assumes that the earlier load produced something compatible
                        // with T.
                        onRetrieved?.Invoke((T)assetReference.OperationHandle.Result);
                    }
                    else
                    {
                        onError?.Invoke();
                    }
                }
            }
            else
            {
                onError?.Invoke();
            }
        }

        /// <summary>
        /// Reads the reference's own handle rather than the handle passed to the completion event,
        /// so a fresh load and a joined load resolve in the same way.
        /// </summary>
        private void OnCompleteLoadAsset<T>(AssetReference assetReference, Action<T> onRetrieved, Action onError)
        {
            if (assetReference.OperationHandle.IsValid() && assetReference.OperationHandle.Status == AsyncOperationStatus.Succeeded)
            {
                onRetrieved?.Invoke((T)assetReference.OperationHandle.Result);
            }
            else
            {
                // A failed load is released, so the next request for this reference loads it
                // again.
                if (assetReference.OperationHandle.IsValid())
                {
                    assetReference.ReleaseAsset();
                }
                onError?.Invoke();
            }
        }

        /// <summary>
        /// Uses the manager singleton, so AddressableAssetsManager.Instance must be available when
        /// this runs.
        /// </summary>
        private void ReleaseAssetReferences(List<AssetReference> references)
		{
			AddressableAssetsManager manager = AddressableAssetsManager.Instance;

			foreach (AssetReference reference in references)
			{
				// Skipped references are still dropped from the list by the Clear below, so this
				// retriever never tries to release them again.
				if(!manager.IsReferenceUsed(reference) && reference.IsValid())
				{
					reference.ReleaseAsset();
				}
			}

            references.Clear();
		}

		#region Getters
		#region Items

		/// <summary>
		/// Loads every listed item at once and keeps list order by writing each result into its own
		/// array slot. For example, with 3 items where item 2 loads first, the array is [null,
		/// null, x] until the other two arrive.
		/// </summary>
		public void GetItems(Action<List<IT>> onRetrieved, Action onError)
        {
            if(itemsList == null)
            {
                Debug.LogWarning("This content retriever wasn't assigned a list of item references");
                return;
            }

            IT[] items = new IT[itemsList.items.Count];
            // Counts only successful loads.
            int itemsRetrievedCount = 0; //If this is equal to the amount of items list, invoke the callback.

            for (int i = 0; i < itemsList.items.Count; ++i)
            {
                //Store the current index of the references so that 
                //the callback retrieves the right index.

                int itemIndex = i;

                // Each item that fails calls onError once. onRetrieved then never fires, because
                // the counter stays below the list size.
                LoadAsset<IT>(itemsList.items[i], (IT item) => 
                    {
                        if(!itemReferencesToRelease.Contains(itemsList.items[itemIndex]))
                        {
                            itemReferencesToRelease.Add(itemsList.items[itemIndex]);
                        }
                    
                        items[itemIndex] = item;
                        
                        // With 3 items, the callback fires on the third success, whatever order
                        // the loads complete in.
                        if(++itemsRetrievedCount == itemsList.items.Count)
                        {                   
                            onRetrieved?.Invoke(items.ToList());
                        }
                    }, 
                    () => {
                        onError?.Invoke();
                    });
            }
        }

		/// <summary>
		/// Unlike GetItems, this accepts any reference and does not need itemsList.
		/// </summary>
		public void GetItem(AssetReference itemReference, Action<IT> onRetrieved, Action onError)
        {
            LoadAsset<IT>(itemReference, (IT item) =>
                {
                    if(!itemReferencesToRelease.Contains(itemReference))
                    {
                        itemReferencesToRelease.Add(itemReference);
                    }

                    onRetrieved?.Invoke(item);
                },
                () =>
                {
                    onError?.Invoke();
                });
        }

        #endregion
        #region Contents

        /// <summary>
        /// Loaded content references are tracked separately from item references, but Dispose
        /// releases both lists in the same way.
        /// </summary>
        public void GetContent(AssetReference contentReference, Action<CT> onRetrieved, Action onError)
        {
            LoadAsset<CT>(contentReference, (CT content) =>
                {
                    if(!contentReferencesToRelease.Contains(contentReference))
                    {
                        contentReferencesToRelease.Add(contentReference);
                    }
                    
                    onRetrieved?.Invoke(content);
                },
                () =>
                {
                    onError?.Invoke();
                });
        }

		#endregion

        /// <summary>
        /// Returns null and logs a warning when there is no list or the index is outside 0 to
        /// Count-1. For example, index 3 in a 3-item list returns null.
        /// </summary>
        public AssetReference GetItemReference(int itemIndex)
		{
            if(itemsList == null)
			{
                Debug.LogWarning("This content retriever wasn't assigned a list of item references");
                return null;
			}

            if(itemIndex < 0 || itemIndex >= itemsList.items.Count)
			{
                Debug.LogWarning($"The list of items doesn't contain an index of {itemIndex}.");
                return null;
			}
            
            return itemsList.items[itemIndex];
		}

		#endregion
	}
}
