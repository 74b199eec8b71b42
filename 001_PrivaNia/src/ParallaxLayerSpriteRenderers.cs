/*
 * A serializable wrapper that exposes a serialized array of sprite renderers by index and by
 * length, with no bounds checks of its own.
 */
using UnityEngine;
using System;

namespace PrivaNia
{
    [Serializable]
    public struct ParallaxLayerSpriteRenderers
    {
        [SerializeField]
        private SpriteRenderer[] layerRenderers;

        public SpriteRenderer this[int index]
        {
            get
            {
                return layerRenderers[index];
            }

            set
            {
                layerRenderers[index] = value;
            }
        }

        public int Length => layerRenderers.Length;
    }
}
