/*
 * Base for list assets; T ties each subclass to its item type, while the entries are addressable
 * references.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public abstract class ItemList<T> : ScriptableObject, IItemsList  where T: ItemData
    {
        public List<AssetReference> items;

        public List<AssetReference> Items => items;
    }
}
