using UnityEngine;
using UnityEngine.EventSystems;

namespace Fentetor.MouseCursor
{
    /// <summary>
    /// Shows the cursor settings' image while the pointer is over this object.
    /// </summary>
    public partial class MouseCursorChanger : IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private MouseCursorData cursor;
    }
}
