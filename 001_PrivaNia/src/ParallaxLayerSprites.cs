/*
 * A serializable wrapper that exposes a serialized array of sprites by index and by length, with
 * no bounds checks of its own.
 */
using UnityEngine;
using System;

namespace PrivaNia
{
    [Serializable]
    public struct ParallaxLayerSprites
    {
        [SerializeField]
        private Sprite[] layerSprites;

        public Sprite this[int index]
        {
            get
            {
                return layerSprites[index];
            }

            set
            {
                layerSprites[index] = value;
            }
        }

        public int Length => layerSprites.Length;
    }
}
