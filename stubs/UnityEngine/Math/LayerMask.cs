// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers, and layer names to indices.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>The mask's bits; bit n stands for layer n.</summary>
        public int value;

        /// <summary>The layers that have names; every other index is unnamed.</summary>
        private static readonly Dictionary<string, int> layersByName = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "UI", 5 },
        };

        /// <summary>The index of the layer called layerName, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layerName != null && layersByName.TryGetValue(layerName, out int layer))
            {
                return layer;
            }
            return -1;
        }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.value = intVal;
            return mask;
        }
    }
}
