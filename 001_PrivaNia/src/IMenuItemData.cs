using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// What a menu item shows for one entry: its sprite, its text and whether it is marked new.
    /// </summary>
    public interface IMenuItemData
    {
        Sprite GetItemSprite();
        string GetItemText();
        bool IsNew();
    }
}
