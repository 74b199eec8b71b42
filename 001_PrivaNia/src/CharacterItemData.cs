using UnityEngine;

namespace PrivaNia
{
    public abstract class CharacterItemData : ItemData, IMenuItemData
    {
        public abstract BodyPart BodyPart { get; }
        public Sprite thumbnailSprite; //Separate sprite for representing the asset in the app

        public Sprite GetItemSprite() { return thumbnailSprite; }
        public string GetItemText() { return name; }
        /// <summary>
        /// Ids 200 to 209 inclusive are flagged as new.
        /// </summary>
        public bool IsNew()
        {
            return id >= 200 && id <= 209;
        }
    }
}
