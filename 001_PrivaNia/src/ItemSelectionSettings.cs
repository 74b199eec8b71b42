using System;
using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Outline width and colour of a selector item button when selected and deselected, and its
    /// scale while selected.
    /// </summary>
    [Serializable]
    public class ItemSelectionSettings
    {
        public float selectedWidth;
        public Color selectedColor;
        public Vector3 selectedScale;

        public float deselectedWidth;
        public Color deselectedColor;
    }
}
