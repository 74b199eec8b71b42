/*
 * Create-menu asset holding addressable references to body items for listing.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Body Items List", menuName = "ScriptableObjects/Content/Characters/Lists/Bodies List")]
    public class CharacterBodyItemDataList : ItemList<CharacterBodyItemData>
    {

    }
}
