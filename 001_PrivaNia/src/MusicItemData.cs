/*
 * A menu item for music. The menu shows the asset's name as its text, there is no sprite, and the
 * item is never marked new.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Music Item Data", menuName = "ScriptableObjects/Items/Audio/Music Item Data")]
    public class MusicItemData : ItemData, IMenuItemData
    {
        public Sprite GetItemSprite()
        {
            return null;
        }

        public string GetItemText()
        {
            return this.name;
        }

        public bool IsNew()
        {
            return false;
        }
    }
}
