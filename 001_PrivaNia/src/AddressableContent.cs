/*
 * Pairs an item reference with its loaded item and content objects. The content reference is read
 * from the loaded item, so item must be set before ContentReference is read.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public class AddressableContent<CT, IT> where CT : ScriptableObject where IT : ItemData
    {
        public AssetReference itemReference;
        public CT content;
        public IT item;

        public AssetReference ItemReference
        {
            get
            {
                return itemReference;
            }
        }

        public AssetReference ContentReference
        {
            get
            {
                return item.contentReference;
            }
        }
    }
}
