using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// The sprites captured when a character is saved.
    /// </summary>
    public class CharacterPreviews
    {
        public Sprite fullBodySprite;
        public Sprite thumbnailSprite;
    }
}
