using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// The item and colour chosen for one humanoid editor category; an itemId of -1 means no
    /// item, and a null colour means none was chosen.
    /// </summary>
    public struct CharacterEditorItemSetUp
    {
        public int itemId;
        public Color? itemColor;
    }
}
