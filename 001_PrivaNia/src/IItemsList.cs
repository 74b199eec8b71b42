/*
 * A list of addressable asset references to a set of items.
 */
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public interface IItemsList
    {
        List<AssetReference> Items { get; }
    }
}
