// Stand-in for UnityEngine.Cursor and CursorMode (Unity engine): the pointer image the program asks for
// is printed, since there is no pointer to draw.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        /// <summary>Logs "SetCursor: NAME hotspot (x, y) MODE"; a null texture is the system's default pointer.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            string image = texture == null ? "default"
                : string.IsNullOrEmpty(texture.name) ? $"texture {texture.width}x{texture.height}" : texture.name;
            Debug.Log($"SetCursor: {image} hotspot {hotspot} {cursorMode}");
        }
    }
}
