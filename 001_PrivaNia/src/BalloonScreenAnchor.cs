/*
 * Checks whether a balloon reaches past a screen edge and, if it does, moves its tail to an x of
 * minus or plus the balloon's width. The balloon is measured as half its width on each side of its
 * position. That position is read as screen pixels and converted to a main-camera viewport x,
 * where 0 and 1 are the edges. cycles goes from 0 to 1 on the first LateUpdate and then stays at
 * 1, so CheckBounds runs on that frame and on every later LateUpdate.
 */
using UnityEngine;

public class BalloonScreenAnchor : MonoBehaviour
{
    [SerializeField] private RectTransform tail;
    private RectTransform rectTransform;

    private int cycles;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (cycles < 1)
        {
            cycles++;
        }

        if (cycles == 1)
        {
            CheckBounds();
        }
    }

    void CheckBounds()
    {
        // The left edge is tested first, so a balloon wider than the screen, crossing both edges,
        // always takes FlipRight.
        if (SurpassesScreenLeftEdge())
        {
            FlipRight();
        }
        else if (SurpassesScreenRightEdge())
        {
            FlipLeft();
        }
    }

    bool SurpassesScreenRightEdge()
    {
        // Example: x 1900 and width 200 on a camera 1920 pixels wide give (1900 + 100) / 1920 ≈
        // 1.04, which is over 1.
        if (Camera.main.ScreenToViewportPoint(new Vector3(transform.position.x + rectTransform.rect.width / 2, transform.position.y, transform.position.z)).x > 1)
            return true;

        return false;
    }

    bool SurpassesScreenLeftEdge()
    {
        if (Camera.main.ScreenToViewportPoint(new Vector3(transform.position.x - rectTransform.rect.width / 2, transform.position.y, transform.position.z)).x < 0)
            return true;

        return false;
    }

    void FlipRight()
    {
        var savedMinAnchor = tail.anchorMin;
        var savedMaxAnchor = tail.anchorMax;

        // Set tail anchor to center so that the flip can happen with respect to the center of the parent
        tail.anchorMin = new Vector2(0.5f, 0.5f);
        tail.anchorMax = new Vector2(0.5f, 0.5f);

        var width = rectTransform.rect.width;
        // Only x is replaced, and by the whole balloon width rather than an offset from the old
        // value, so repeating this every frame lands on the same spot.
        tail.localPosition = new Vector3(-width, tail.localPosition.y, tail.localPosition.z); ;

        // Restore anchors
        tail.anchorMin = savedMinAnchor;
        tail.anchorMax = savedMaxAnchor;
    }

    void FlipLeft()
    {
        var savedMinAnchor = tail.anchorMin;
        var savedMaxAnchor = tail.anchorMax;

        // Set tail anchor to center so that the flip can happen with respect to the center of the parent
        tail.anchorMin = new Vector2(0.5f, 0.5f);
        tail.anchorMax = new Vector2(0.5f, 0.5f);

        var width = rectTransform.rect.width;
        tail.localPosition = new Vector3(width, tail.localPosition.y, tail.localPosition.z); ;

        // Restore anchors
        tail.anchorMin = savedMinAnchor;
        tail.anchorMax = savedMaxAnchor;
    }
}
