/*
 * Turns a RectTransform's four world-space corners into Rects: one in world space, one in screen
 * pixels through the main camera, and one in another RectTransform's local space. The
 * screen-space-camera variant builds on the screen rect: it rebuilds that rect's four corners and
 * maps each into the target rectangle with the given camera. The Rect position is always corner 0,
 * bottom-left, and the size is taken against corner 2 or 3.
 */
using UnityEngine;

public static class CustomRectTransformUtility
{
    // Gets world corners (Bottom-Left -> Top-Left -> Top-Right -> Bottom-Right)
    public static Rect GetWorldRect(RectTransform rectTransform)
    {
        var corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);

        // Width is bottom-right minus bottom-left and height is top-left minus bottom-left.
        // Corners (0,0), (0,5), (10,5), (10,0) give position (0,0) and size (10,5).
        var width = (corners[3] - corners[0]).x;
        var height = (corners[1] - corners[0]).y;

        Vector2 size = new Vector2(width, height);
        return new Rect(corners[0], size);
    }

    public static Rect GetScreenSpaceOverlayRect(Vector3[] worldCorners)
    {
        Rect screenSpaceRect = default(Rect);

        // A null array, or one not exactly four long, returns the default all-zero Rect without an
        // error.
        if (worldCorners != null && worldCorners.Length == 4)
        {
            Vector3[] screenCorners = new Vector3[4];
            for (int i = 0; i < worldCorners.Length; i++)
            {
                // Camera.main is used whatever camera the RectTransform's canvas itself has.
                screenCorners[i] = Camera.main.WorldToScreenPoint(worldCorners[i]);
            }

            var position = new Vector2(screenCorners[0].x, screenCorners[0].y);

            var size = new Vector2(screenCorners[2].x - screenCorners[0].x, screenCorners[2].y - screenCorners[0].y);

            screenSpaceRect = new Rect(position, size);
        }

        return screenSpaceRect;
    }

    /// <summary>
    /// As an extension method it can be called as rectTransform.GetScreenSpaceOverlayRect().
    /// </summary>
    public static Rect GetScreenSpaceOverlayRect(this RectTransform rectTransform)
    {
        var corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);

        return GetScreenSpaceOverlayRect(corners);
    }

    public static Rect GetScreenSpaceCameraRect(Vector3[] worldCorners, RectTransform rectangleTransform, Camera camera)
    {
        var screenOverlayRect = GetScreenSpaceOverlayRect(worldCorners);
        Vector2[] overlayCorners = new Vector2[]{
        new Vector2(screenOverlayRect.xMin, screenOverlayRect.yMin),
        new Vector2(screenOverlayRect.xMin, screenOverlayRect.yMax),
        new Vector2(screenOverlayRect.xMax, screenOverlayRect.yMax),
        new Vector2(screenOverlayRect.xMax, screenOverlayRect.yMin)
        };

        var localCorners = new Vector2[4];
        for (int i = 0; i < overlayCorners.Length; i++)
        {
            // Each screen corner is mapped into rectangleTransform's local space, so the result is
            // in that rectangle's units, relative to its pivot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectangleTransform, overlayCorners[i], camera, out localCorners[i]);
        }

        var position = new Vector2(localCorners[0].x, localCorners[0].y);
        var size = new Vector2(localCorners[2].x - localCorners[0].x, localCorners[2].y - localCorners[0].y);

        return new Rect(position, size);
    }
}
