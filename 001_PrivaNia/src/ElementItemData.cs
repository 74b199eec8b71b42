/*
 * Menu-facing element item: an ItemData that adds a category and the thumbnail shown in menus,
 * with its text coming from the name in the base class. IsNew holds for ids 200 through 220
 * inclusive, so id 220 counts as new and 221 does not.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Element Item Data", menuName = "ScriptableObjects/Items/Elements/Element Item Data")]
    public class ElementItemData : ItemData, IMenuItemData
    {
        public ElementCategory category;

        public Sprite thumbnailSprite;

        public Sprite GetItemSprite() { return thumbnailSprite; }
        public string GetItemText() { return name; }
        public bool IsNew()
        {
            return id >= 200 && id <= 220;
        }
    }
}
