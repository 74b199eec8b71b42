using System;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    ///     Sets different sprites to diferent sprite renderers.
    /// </summary>
    public class ParallaxSpritesSetter: MonoBehaviour
    {
        [Header("Sprite Renderers")]
        [SerializeField] private ParallaxLayerSpriteRenderers[] rendererLayers;

        /// <summary>
        ///     Sets an array of parallax renderers to an array of parallax sprites.
        /// </summary>
        /// <param name="spriteLayers">
        ///     The number of sprite layers has to match the number of layer renderers and inside a layer the
        ///     number of sprites per layer has to match the number of sprite renderers per layer.
        /// </param>
        public void SetSprites(ParallaxLayerSprites[] spriteLayers)
        {
            try
            {
                // Null arrays are reported by the same message as a length mismatch.
                if (rendererLayers == null || spriteLayers == null || rendererLayers.Length != spriteLayers.Length)
                {
                    throw new Exception("The number of renderer layers has to match the number of sprite layers.");
                }

                for (var i = 0; i < rendererLayers.Length; i++)
                {
                    // A null layer entry throws a NullReferenceException here, which the catch
                    // also logs.
                    if (rendererLayers[i].Length != spriteLayers[i].Length)
                    {
                        throw new Exception("The number of renderers per layer has to match the number" +
                                            " of sprites per layer.");
                    }

                    for (var j = 0; j < rendererLayers[i].Length; j++)
                    {
                        rendererLayers[i][j].sprite = spriteLayers[i][j];
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("There was en error setting the sprites: " + exception.Message);
            }
        }
    }
}
