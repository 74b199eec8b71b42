using System;

namespace PrivaNia.UI
{
    /// <summary>
    /// Settings of one humanoid editor category: whether it has an item selector, whether its
    /// items can be tinted, and its palette, which is null for a category without colours.
    /// </summary>
    [Serializable]
    public class EditorCategorySettings
    {
        public bool hasMainSelector;
        public bool canBeTinted;
        public CharacterColors standardColors;
    }
}
