/*
 * Create-menu asset holding addressable references to expression items for listing.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Expressions Items List", menuName = "ScriptableObjects/Content/Characters/Lists/Expressions List")]
    public class CharacterExpressionItemDataList : ItemList<CharacterExpressionItemData>
    {

    }
}
