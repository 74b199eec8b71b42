/*
 * Create-menu asset holding addressable references to element items.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Element Items Data List", menuName = "ScriptableObjects/Items/Elements/Element Items Data List")]
    public class ElementItemsDataList : ItemList<ElementItemData>
    {

    }
}
