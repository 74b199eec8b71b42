/*
 * Moves, scales, flips, rotates and reorders a sprite-based stage object, working on the
 * axis-aligned world box that encloses all of its child SpriteRenderers. Awake caches those
 * renderers, the pixels-per-unit of the first sprite, the starting x/y world scale ratio and the
 * SortingGroup order. Every corner, center and extent query then recomputes the box from the
 * renderers' current bounds. Flip, Rotate and Move keep or clamp that box center, and Resize
 * measures from it and reads the flipped flag that Flip toggles. The hand and foot getters forward
 * to a CharacterBody found under the object.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// The required SortingGroup is what PutOnTop and ResetSortingOrder reorder, so all child
    /// renderers change draw order together.
    /// </summary>
    [RequireComponent(typeof(SortingGroup))]
    public class SpriteTransformer : MonoBehaviour
    {
        /// <summary>
        /// Lower limits, per axis, for the scale that Resize computes.
        /// </summary>
        [SerializeField]
        private float minScaleX = 0.1f;
        [SerializeField]
        private float minScaleY = 0.1f;
        /// <summary>
        /// Upper limits for Resize; a value of 0 switches off the upper clamp for that axis.
        /// </summary>
        [SerializeField]
        private float maxScaleX = 2f;
        [SerializeField]
        private float maxScaleY = 2f;

        /// <summary>
        /// Highest sorting order handed out so far, shared by all instances.
        /// </summary>
        public static int topSortingOrder;

        [SerializeField] private StageObjectType objectType;

        /// <summary>
        /// Includes inactive children; the four bound methods take their union, and element 0 must
        /// exist.
        /// </summary>
        private SpriteRenderer[] spriteRenderers;
        private CharacterBody characterBody;
        private SortingGroup sortingGroup;

        private float ppu;
        private float aspectRatio;

        private int originalSortingOrder;

        private bool flipped;

        private void Awake()
        {
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            characterBody = GetComponentInChildren<CharacterBody>(true);
            sortingGroup = GetComponent<SortingGroup>();

            // Read from the first sprite only and used as the pixels-per-unit for the whole
            // object.
            ppu = spriteRenderers[0].sprite.pixelsPerUnit;
            // World x/y scale ratio at Awake, including parent scale and any sign; Resize restores
            // it after clamping.
            aspectRatio = transform.lossyScale.x / transform.lossyScale.y;
            // Restored by ResetSortingOrder.
            originalSortingOrder = sortingGroup.sortingOrder;

            flipped = false;
        }

        private void Start()
        {
            // Moves the first child by minus the collider offset and then zeroes the offset, so
            // the body keeps its place relative to the collider while the collider becomes centred
            // on this object's origin. This needs a BoxCollider2D on this object and at least one
            // child. With offset (0.5, -0.2) and the child at (0, 0), the child ends at (-0.5,
            // 0.2).
            var spriteBoxCollider = GetComponent<BoxCollider2D>();
            var spriteBodyTransform = transform.GetChild(0);
            spriteBodyTransform.localPosition = new Vector3(
                spriteBodyTransform.localPosition.x - spriteBoxCollider.offset.x,
                spriteBodyTransform.localPosition.y - spriteBoxCollider.offset.y,
                spriteBodyTransform.localPosition.z
            );
            spriteBoxCollider.offset = Vector2.zero;
        }

        public void PutOnTop()
        {
            // Because the counter is static, each call gets a value above any earlier PutOnTop
            // result, starting at 1 from the default 0. ResetSortingOrder does not lower the
            // counter.
            topSortingOrder++;
            sortingGroup.sortingOrder = topSortingOrder;
        }

        public void ResetSortingOrder()
        {
            sortingGroup.sortingOrder = originalSortingOrder;
        }

        /// <summary>
        /// Scales the object so the dragged corner follows the cursor, given the current frame size
        /// in world units. Each axis computes (distance from the frame edge opposite the handle to
        /// the cursor) × current world scale / frame size. The value is then clamped, brought back
        /// to the Awake aspect ratio and given the flip sign again. The result is written to
        /// localScale although it is derived from lossyScale.
        /// </summary>
        public void Resize(Vector3 cursorWorldPos, SpriteControlPosition controlPosition, float frameWidth, float frameHeight)
        {
            // distance from middle to cursor position
            var cursorX = cursorWorldPos.x;
            var middleX = GetCenterWorldPos().x;
            // The flip's sign is left out here and put back at the end.
            var scaleFactorX = Mathf.Abs(transform.lossyScale.x);
            // imageWidth × scaleFactorX / ppu is frameWidth again, so the subtractions below yield
            // the frame edges, such as middleX − frameWidth / 2 for the left edge.
            var imageWidth = frameWidth * ppu / scaleFactorX;

            var cursorY = cursorWorldPos.y;
            var middleY = GetCenterWorldPos().y;
            var scaleFactorY = transform.lossyScale.y;
            var imageHeight = frameHeight * ppu / scaleFactorY;

            float scaleX;
            float scaleY;

            // TopRight measures x from the left edge and y from the bottom edge. For a frame 2
            // wide centred at x 0, world scale 1 and cursor x 2, scaleX is (2 − (−1)) × 1 / 2 =
            // 1.5.
            if (controlPosition == SpriteControlPosition.TopRight)
            {
                scaleX = ppu * (cursorX - (middleX - imageWidth * scaleFactorX
                    / 2f / ppu)) / imageWidth;
                scaleY = ppu * (cursorY - (middleY - imageHeight * scaleFactorY
                    / 2f / ppu)) / imageHeight;
            }
            else if (controlPosition == SpriteControlPosition.BottomRight)
            {
                // BottomRight: the negated y terms reduce to topEdge − cursorY, the height
                // measured downward from the top edge.
                scaleX = ppu * (cursorX - (middleX - imageWidth * scaleFactorX
                    / 2f / ppu)) / imageWidth;
                scaleY = ppu * (-cursorY - (-middleY - imageHeight * scaleFactorY
                    / 2f / ppu)) / imageHeight;
            }
            else if (controlPosition == SpriteControlPosition.BottomLeft)
            {
                // BottomLeft: x becomes rightEdge − cursorX and y becomes topEdge − cursorY.
                scaleX = ppu * (-cursorX - (-middleX - imageWidth * scaleFactorX
                    / 2f / ppu)) / imageWidth;
                scaleY = ppu * (-cursorY - (-middleY - imageHeight * scaleFactorY
                    / 2f / ppu)) / imageHeight;
            }
            else
            {
                // TopLeft, and any other enum value, lands here: x is measured from the right edge
                // and y from the bottom edge.
                scaleX = ppu * (-cursorX - (-middleX - imageWidth * scaleFactorX
                    / 2f / ppu)) / imageWidth;
                scaleY = ppu * (cursorY - (middleY - imageHeight * scaleFactorY
                    / 2f / ppu)) / imageHeight;
            }

            // Minimums are applied first, so if a minimum exceeds its maximum, the maximum wins. A
            // cursor past the opposite edge gives a negative raw scale, and these clamps lift it
            // to the minimum.
            if (scaleX < minScaleX)
            {
                scaleX = minScaleX;
            }
            if (scaleY < minScaleY)
            {
                scaleY = minScaleY;
            }
            if (scaleX > maxScaleX && maxScaleX != 0f)
            {
                scaleX = maxScaleX;
            }
            if (scaleY > maxScaleY && maxScaleY != 0f)
            {
                scaleY = maxScaleY;
            }

            // Keeps the x/y ratio captured in Awake by raising the smaller side. With aspectRatio
            // 2, scaleX 1 and scaleY 0.8, scaleX becomes 1.6. This runs after the clamps, so one axis can end
            // above its max.
            if (scaleX / scaleY < aspectRatio) scaleX = aspectRatio * scaleY;
            else scaleY = scaleX / aspectRatio;

            // Mathf.Abs dropped the sign above, so the flipped state set by Flip is put back here;
            // z scale is left as it was.
            if (flipped) scaleX = -scaleX;

            transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
        }

        /// <summary>
        /// Toggles the flip flag and negates x scale, then shifts the position by how far the box
        /// center moved. This makes the sprite mirror in place even when its origin is off center.
        /// </summary>
        public void Flip()
        {
            flipped = !flipped;

            var oldMiddle = GetCenterWorldPos();
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            var delta = oldMiddle - GetCenterWorldPos();
            transform.position = transform.position + delta;
        }

        /// <summary>
        /// Rotates about the world z axis through the current box center by rotationValue degrees,
        /// so the center stays put while the transform's position moves.
        /// </summary>
        public void Rotate(float rotationValue)
        {
            transform.RotateAround(GetCenterWorldPos(), Vector3.forward, rotationValue);
        }
        
        /// <summary>
        /// Sets world rotation to identity without moving the position, so the sprite turns back
        /// about its origin rather than its box center.
        /// </summary>
        public void ResetRotation()
        {
            transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Places the origin at the given x/y, keeping z. It then clamps the box center, per axis,
        /// to the main camera's view rectangle by shifting the origin by err, the center-to-origin
        /// offset. orthographicSize is used as the half-height, so the bounds match only an
        /// orthographic main camera.
        /// </summary>
        public void Move(Vector3 worldPosition)
        {
            transform.position = new Vector3(worldPosition.x, worldPosition.y, transform.position.z);
            var middle = GetCenterWorldPos();
            var err = middle - transform.position;

            // Half-width is half-height × screen aspect. With orthographicSize 5 on a 1920×1080
            // screen this is about 8.89. A center at x −10, with the camera at 0, puts the origin
            // at −8.89 − err.x, which lands the center on the left edge.
            var viewportHorizontalBound = Camera.main.orthographicSize * Screen.width / Screen.height;
            var viewportVerticalBound = Camera.main.orthographicSize;

            if (middle.x < Camera.main.transform.position.x - viewportHorizontalBound)
            {
                transform.position = new Vector3(Camera.main.transform.position.x - viewportHorizontalBound - err.x, transform.position.y, transform.position.z);
            }
            if (middle.x > Camera.main.transform.position.x + viewportHorizontalBound)
            {
                transform.position = new Vector3(Camera.main.transform.position.x + viewportHorizontalBound - err.x, transform.position.y, transform.position.z);
            }
            if (middle.y < Camera.main.transform.position.y - viewportVerticalBound)
            {
                transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y - viewportVerticalBound - err.y, transform.position.z);
            }
            if (middle.y > Camera.main.transform.position.y + viewportVerticalBound)
            {
                transform.position = new Vector3(transform.position.x, Camera.main.transform.position.y + viewportVerticalBound - err.y, transform.position.z);
            }
        }

        /// <summary>
        /// Turns the object around pivot so it follows the mouse during a rotation drag.
        /// startRotPos is a screen position and offset is a z angle, both taken at drag start. The
        /// target rotation is offset plus the angle swept since the start, and only the difference
        /// from the current rotation is applied.
        /// </summary>
        public void ApplyRotation(Vector3 pivot, Vector3 startRotPos, float offset)
        {
            // Debug lines drawn for one frame: red from the current mouse point and green from the
            // drag start, both to the origin.
            Debug.DrawLine(Camera.main.ScreenToWorldPoint(Input.mousePosition), transform.position, Color.red);
            Debug.DrawLine(Camera.main.ScreenToWorldPoint(startRotPos), transform.position, Color.green);

            // Signed angle in degrees, −180 to 180 and counterclockwise positive, from the start
            // direction to the current direction around pivot; the Vector2 conversion drops z.
            float angle = Vector2.SignedAngle(Camera.main.ScreenToWorldPoint(startRotPos) - pivot, Camera.main.ScreenToWorldPoint(Input.mousePosition) - pivot);

            // With offset 30, angle 45 and current z 50, delta is 25 and the object ends at 75.
            // eulerAngles.z lies in 0–360, which still works because a 360° difference is a full
            // turn.
            float deltaAngle = offset + angle - transform.eulerAngles.z;

            transform.RotateAround(pivot, Vector3.forward, deltaAngle);
        }

        /// <summary>
        /// Corners come from the axis-aligned world bounds of all renderers, so under rotation they
        /// are the enclosing box's corners, not the sprite's own; z is taken from the transform.
        /// </summary>
        public Vector3 GetTopRightVertexWorldPos()
        {
            return new Vector3(GetRightBound(), GetTopBound(), transform.position.z);
        }

        public Vector3 GetTopLeftVertexWorldPos()
        {
            return new Vector3(GetLeftBound(), GetTopBound(), transform.position.z);
        }

        public Vector3 GetBottomRightVertexWorldPos()
        {
            return new Vector3(GetRightBound(), GetBottomBound(), transform.position.z);
        }

        public Vector3 GetBottomLeftVertexWorldPos()
        {
            return new Vector3(GetLeftBound(), GetBottomBound(), transform.position.z);
        }

        public Vector3 GetCenterWorldPos()
        {
            return FindMiddlePoint(GetBottomLeftVertexWorldPos(), GetTopRightVertexWorldPos());
        }

        /// <summary>
        /// Half the box size on x and y, with z set to 0.
        /// </summary>
        public Vector3 GetBoundingBoxExtents()
        {
            var horizontalExtent = (GetRightBound() - GetLeftBound()) / 2;
            var verticalExtent = (GetTopBound() - GetBottomBound()) / 2;

            return new Vector3(horizontalExtent, verticalExtent, 0);
        }

        /// <summary>
        /// characterBody is null when no child carries a CharacterBody, and each of these getters
        /// then throws.
        /// </summary>
        public Transform GetRightHandJoint()
        {
            return characterBody.RightHandJoint;
        }

        public Transform GetRightHandTarget()
        {
            return characterBody.RightHandTarget;
        }

        public Transform GetLeftHandJoint()
        {
            return characterBody.LeftHandJoint;
        }

        public Transform GetLeftHandTarget()
        {
            return characterBody.LeftHandTarget;
        }

        public Transform GetRightFootJoint()
        {
            return characterBody.RightFootJoint;
        }

        public Transform GetRightFootTarget()
        {
            return characterBody.RightFootTarget;
        }

        public Transform GetLeftFootJoint()
        {
            return characterBody.LeftFootJoint;
        }

        public Transform GetLeftFootTarget()
        {
            return characterBody.LeftFootTarget;
        }

        public StageObjectType GetObjectType()
        {
            return objectType;
        }

        private Vector3 FindMiddlePoint(Vector3 from, Vector3 to)
        {
            return (to - from) / 2 + from;
        }
        /// <summary>
        /// Each bound scan starts from renderer 0 and keeps the extreme over the rest, so an empty
        /// renderer array throws here.
        /// </summary>
        private float GetRightBound()
        {
            var maxBound = spriteRenderers[0].bounds.max.x;

            for (int i = 1; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i].bounds.max.x > maxBound)
                {
                    maxBound = spriteRenderers[i].bounds.max.x;
                }
            }

            return maxBound;
        }

        private float GetTopBound()
        {
            var maxBound = spriteRenderers[0].bounds.max.y;

            for (int i = 1; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i].bounds.max.y > maxBound)
                {
                    maxBound = spriteRenderers[i].bounds.max.y;
                }
            }

            return maxBound;
        }

        private float GetLeftBound()
        {
            var minBound = spriteRenderers[0].bounds.min.x;

            for (int i = 1; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i].bounds.min.x < minBound)
                {
                    minBound = spriteRenderers[i].bounds.min.x;
                }
            }

            return minBound;
        }

        private float GetBottomBound()
        {
            var minBound = spriteRenderers[0].bounds.min.y;

            for (int i = 1; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i].bounds.min.y < minBound)
                {
                    minBound = spriteRenderers[i].bounds.min.y;
                }
            }

            return minBound;
        }

        /// <summary>
        /// Vector3 is a struct, so normalizing changes only the local copy. A near-zero direction
        /// normalizes to zero, and the origin comes back unchanged.
        /// </summary>
        private Vector3 DisplaceVector(Vector3 origin, Vector3 direction, float distance)
        {
            direction.Normalize();
            return direction * distance + origin;
        }

        public Vector3 GetLocalPosition()
        {
            return transform.localPosition;
        }

        /// <summary>
        /// Local z angle in degrees, reported in the 0–360 range by eulerAngles.
        /// </summary>
        public float GetLocalRotation()
        {
            return transform.localRotation.eulerAngles.z;
        }

        /// <summary>
        /// Reads y because only x carries the flip sign from Flip and Resize.
        /// </summary>
        public float GetScaleFactor()
        {
            return transform.localScale.y;
        }

        public bool IsFlipped()
        {
            return flipped;
        }
    }
}
