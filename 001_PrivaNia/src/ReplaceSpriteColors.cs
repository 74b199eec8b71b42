/*
 * Sets a mask texture and skin and hair tints on a material of the object's own, for either a
 * Renderer or a UI Image. The material is cached lazily on the first SetMask or ReplaceColors
 * call. ResetCachedMaterials puts the original back, so the next call caches again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia {
    public class ReplaceSpriteColors : MonoBehaviour {
        private Material currentMaterial;
        private Material originalMaterial;

        private void CacheMaterials() {
            Renderer renderer = GetComponent<Renderer>();
            Image image = GetComponent<Image>();
            // A Renderer takes priority over an Image. Reading renderer.material gives the
            // renderer its own material instance, while the Image needs an explicit copy. With
            // neither component nothing is cached, and later calls do nothing.
            if (renderer != null) {
                originalMaterial = renderer.sharedMaterial;
                currentMaterial = renderer.material;
            }
            else if (image != null) {
                originalMaterial = image.material;
                currentMaterial = Instantiate(image.material);
                image.material = currentMaterial;
            }
        }

        public void SetMask(Sprite mask) {
            if (!currentMaterial) {
                CacheMaterials();
            }

            if (currentMaterial) {
                currentMaterial.SetTexture("_MaskTex", mask ? mask.texture : null);
            }
        }

        /// <summary>
        /// A null tint stays as it was, which is how skin-only changes keep the hair colour.
        /// </summary>
        public void ReplaceColors(Color? skinColor, Color? hairColor) {
            if (!currentMaterial) {
                CacheMaterials();
            }

            if (currentMaterial) {
                if (skinColor.HasValue) {
                    currentMaterial.SetColor("_SkinTint", skinColor.Value);
                }

                if (hairColor.HasValue) {
                    currentMaterial.SetColor("_HairTint", hairColor.Value);
                }
            }
        }

        public void ResetCachedMaterials() {
            if (!originalMaterial) {
                return;
            }

            Renderer renderer = GetComponent<Renderer>();
            Image image = GetComponent<Image>();
            if (renderer != null) {
                renderer.material = originalMaterial;
            }
            else if (image != null) {
                image.material = originalMaterial;
                // The copy made when caching is no longer used by anything.
                Destroy(currentMaterial);
            }

            originalMaterial = null;
            currentMaterial = null;
        }
    }
}
