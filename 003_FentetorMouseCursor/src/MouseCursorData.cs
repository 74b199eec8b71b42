/*
 * Bundles the texture, hot spot and mode passed to Cursor.SetCursor.
 */
using UnityEngine;

namespace Fentetor.MouseCursor
{
    public class MouseCursorData : ScriptableObject
    {
        public Texture2D texture;
        public Vector2 hotSpot;
        public CursorMode mode;
    }
}
