/*
 * Create-menu asset holding addressable references to face items.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Faces Items List", menuName = "ScriptableObjects/Content/Characters/Lists/Faces List")]
    public class CharacterFaceItemDataList : ItemList<CharacterFaceItemData>
    {

    }
}
