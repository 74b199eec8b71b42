/*
 * Keeps the camera's x position between limits set by edge anchor sprites and mirrors that
 * position on a minimap slider. SetAnchors stores the anchor arrays and records the initial
 * limits. AnchorCamera, which CameraMovement calls every frame, finds the innermost anchors again,
 * clamps the position and sets the slider. cameraHalfWidth is computed in Start and stays zero
 * until then, so limits taken earlier do not include the view width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class CameraAnchoring : MonoBehaviour
    {
        public float MinInitialCameraPosition { get; private set; }
        public float MaxInitialCameraPosition { get; private set; }

        [SerializeField] private Slider miniMap;
        private SpriteRenderer[] rightAnchors;
        private SpriteRenderer[] leftAnchors;
        private float leftAnchorPpu;
        private float rightAnchorPpu;
        private float cameraHalfWidth;
        private SpriteRenderer leftAnchor;
        private SpriteRenderer rightAnchor;

        private void Start()
        {
            // Half the visible width in world units, equal to orthographicSize times the aspect
            // ratio: size 5 at 1920x1080 gives about 8.89.
            cameraHalfWidth = Camera.main.orthographicSize * Screen.width / Screen.height;
        }

        public void AnchorCamera()
        {
            if (leftAnchors == null || rightAnchors == null)
            {
                return;
            }

            leftAnchor = GetLeftAnchor();
            rightAnchor = GetRightAnchor();

            // Aligns the camera's left edge with the anchor sprite's left edge, treating
            // transform.position as the sprite's centre. Example: an anchor at x 0 that is 1024 px
            // wide at 100 ppu (half width 5.12), with a half-width of 8.89, gives minX 3.77. If
            // the anchors are closer together than the screen width, minX exceeds maxX and the
            // second clamp leaves the camera at maxX.
            float minX = leftAnchor.transform.position.x - (leftAnchor.sprite.rect.width / leftAnchorPpu) / 2 + cameraHalfWidth;
            float maxX = rightAnchor.transform.position.x + (rightAnchor.sprite.rect.width / rightAnchorPpu) / 2 - cameraHalfWidth;

            if (transform.position.x < minX)
            {
                transform.position = new Vector3(minX, transform.position.y, transform.position.z);
            }

            if (transform.position.x > maxX)
            {
                transform.position = new Vector3(maxX, transform.position.y, transform.position.z);
            }

            // Normalises the clamped x to 0–1; with limits 3.77 and 20, x 11.885 gives 0.5.
            miniMap.value = Mathf.InverseLerp(minX, maxX, transform.position.x);
        }

        public float GetCameraMinPos()
        {
            leftAnchor = GetLeftAnchor();
            return leftAnchor.transform.position.x - (leftAnchor.sprite.rect.width / leftAnchorPpu) / 2 + cameraHalfWidth;
        }

        public float GetCameraMaxPos()
        {
            rightAnchor = GetRightAnchor();
            return rightAnchor.transform.position.x + (rightAnchor.sprite.rect.width / rightAnchorPpu) / 2 - cameraHalfWidth;
        }

        /// <summary>
        /// Picks the left anchor furthest to the right, so the innermost edge bounds the camera. It
        /// also caches that anchor's pixels per unit, which its callers read right after calling
        /// it. A non-null array must have at least one entry.
        /// </summary>
        private SpriteRenderer GetLeftAnchor()
        {
            SpriteRenderer anchor = null;

            if (leftAnchors != null)
            {
                anchor = leftAnchors[0];

                for (int i = 1; i < leftAnchors.Length; i++)
                {
                    if (leftAnchors[i].transform.position.x > anchor.transform.position.x)
                    {
                        anchor = leftAnchors[i];
                    }
                }

                leftAnchorPpu = anchor.sprite.pixelsPerUnit;
            }

            return anchor;
        }

        private SpriteRenderer GetRightAnchor()
        {
            SpriteRenderer anchor = null;

            if (rightAnchors != null)
            {
                anchor = rightAnchors[0];

                for (int i = 1; i < rightAnchors.Length; i++)
                {
                    if (rightAnchors[i].transform.position.x < anchor.transform.position.x)
                    {
                        anchor = rightAnchors[i];
                    }
                }

                rightAnchorPpu = anchor.sprite.pixelsPerUnit;
            }

            return anchor;
        }

        public void SetAnchors(SpriteRenderer[] leftAnchors, SpriteRenderer[] rightAnchors)
        {
            this.leftAnchors = leftAnchors;
            this.rightAnchors = rightAnchors;
            MinInitialCameraPosition = GetCameraMinPos();
            MaxInitialCameraPosition = GetCameraMaxPos();
        }
    }
}
