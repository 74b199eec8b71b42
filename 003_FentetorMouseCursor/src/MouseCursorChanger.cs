/*
 * Sets the system cursor to the texture, hot spot and mode in cursor when the pointer enters, and
 * back to the default on exit and at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fentetor.MouseCursor
{
    public partial class MouseCursorChanger : MonoBehaviour
    {
        void Start()
        {
            DisableCustomCursor();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            EnableCustomCursor();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            DisableCustomCursor();
        }

        void EnableCustomCursor()
        {
            Cursor.SetCursor(cursor.texture, cursor.hotSpot, cursor.mode);
        }

        void DisableCustomCursor()
        {
            // A null texture restores the default system cursor, so the hot spot is ignored.
            Cursor.SetCursor(null, Vector2.zero, cursor.mode);
        }
    }
}
