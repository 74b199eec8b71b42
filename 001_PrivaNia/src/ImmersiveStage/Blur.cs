/*
 * Puts this object's SpriteRenderer one sorting step below SpriteTransformer.topSortingOrder,
 * fetching and caching the renderer on first call.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class Blur : MonoBehaviour
    {
        private SpriteRenderer blurRenderer;

        public void SetSortingOrder()
        {
            if (blurRenderer == null)
            {
                blurRenderer = GetComponent<SpriteRenderer>();
            }

            blurRenderer.sortingOrder = SpriteTransformer.topSortingOrder - 1;
        }
    }
}
