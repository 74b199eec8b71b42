/*
 * Sizes another sprite renderer to this object's sprite bounds, scaled per axis by an offset. It
 * switches that renderer to sliced drawing because a SpriteRenderer's size only takes effect in
 * sliced or tiled mode.
 */
using UnityEngine;

namespace PrivaNia.Tests
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteBoundsAdapter : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer targetSpriteRenderer;
        [SerializeField]
        private Vector2 boundSizeOffset = Vector2.one;
        private SpriteRenderer originalSpriteRenderer;

        // Start is called before the first frame update
        private void Start()
        {
            originalSpriteRenderer = GetComponent<SpriteRenderer>();
            targetSpriteRenderer.drawMode = SpriteDrawMode.Sliced;

            // The bounds are in world space, and the Vector3 becomes a Vector2. For example,
            // bounds of 2 by 3 with an offset of (1.2, 1) give a size of 2.4 by 3.
            targetSpriteRenderer.size = originalSpriteRenderer.bounds.size * boundSizeOffset;
        }

        public void SetBoundSizeOffset(Vector2 value)
        {
            boundSizeOffset = value;
            // Relies on the renderer cached in Start.
            targetSpriteRenderer.size = originalSpriteRenderer.bounds.size * boundSizeOffset;
        }
    }
}
