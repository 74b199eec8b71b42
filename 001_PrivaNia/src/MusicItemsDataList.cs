/*
 * An ItemList asset typed for music items, with no added members.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Music Items List", menuName = "ScriptableObjects/Items/Audio/Music Items List")]
    public class MusicItemsDataList : ItemList<MusicItemData>
    {
    } 
}
