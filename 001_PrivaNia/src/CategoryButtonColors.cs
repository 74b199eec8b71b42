using System;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Colours a category button takes when selected and deselected; the extra icon arrays are
    /// optional and follow the button's order of other icons.
    /// </summary>
    [Serializable]
    public class CategoryButtonColors
    {
        public Color selectedButtonColor;
        public Color selectedIconColor;
        public Color selectedTextColor;
        public Color[] otherIconsSelectedColors;

        public Color deselectedButtonColor;
        public Color deselectedIconColor;
        public Color deselectedTextColor;
        public Color[] otherIconsDeselectedColors;
    }
}
