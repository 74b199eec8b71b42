/*
 * Looks up one item by database id and loads its addressable content, reporting the result through
 * callbacks. FetchContent asks ContentRetriever for the item list and finds the item whose id
 * equals the app id that DatabaseIdProxy derives from the database id. It then asks the retriever
 * to load that item's content reference. On success it bundles the item's asset reference, the
 * loaded content and the item into an AddressableContent. Each failure path calls onError if one
 * was given: a failed list load, a null list, no matching item, or a failed content load.
 * DisposeUnusedAssets hands cleanup to the same retriever.
 */
using System;
using UnityEngine.AddressableAssets;
using UnityEngine;

namespace PrivaNia.DataHandling
{
    public class AddressableContentFetcher<IT, CT> where IT : ItemData where CT : ScriptableObject
    {
        private readonly DatabaseIdProxy databaseIdProxy;
        private readonly ContentRetriever<IT, CT> contentRetriever;

        public AddressableContentFetcher(ItemList<IT> itemsList, DatabaseIdProxy databaseIdProxy)
        {
            this.databaseIdProxy = databaseIdProxy;
            contentRetriever = new ContentRetriever<IT, CT>(itemsList);
        }
        
        public void FetchContent(int databaseId, Action<AddressableContent<CT, IT>> onFetched, Action onError)
        {
            AddressableContent<CT, IT> addressableContent = null;
            contentRetriever.GetItems(items =>
            {
                if (items != null)
                {
                    // Find runs the id conversion once for each element it inspects, and the first
                    // element whose id matches is returned.
                    IT itemData = 
                        items.Find(item => item.id == databaseIdProxy.GetAppIdFromDatabaseId(databaseId));
                    // When no item matches, Find returns the default, and that value fails this
                    // test.
                    if (itemData)
                    {
                        contentRetriever.GetContent(itemData.contentReference, 
                            content =>
                            {
                                // GetItemReference takes the item's position in the list this
                                // callback received, not its id.
                                int itemIndex = items.IndexOf(itemData);
                                AssetReference itemReference = contentRetriever.GetItemReference(itemIndex);
                                addressableContent = new AddressableContent<CT, IT>
                                {
                                    itemReference = itemReference,
                                    content = content,
                                    item = itemData
                                };
                                onFetched?.Invoke(addressableContent);
                            }, 
                            () =>
                            {
                                onError?.Invoke();
                            });
                    }
                    else
                    {
                        onError?.Invoke();
                    }
                }
                else
                {
                    onError?.Invoke();
                }
            }, 
            () =>
            {
                onError?.Invoke();
            });
        }

        /// <summary>
        /// Disposal is delegated entirely to the retriever that loaded the content.
        /// </summary>
        public void DisposeUnusedAssets()
        {
            contentRetriever.Dispose();
        }
    }
}
