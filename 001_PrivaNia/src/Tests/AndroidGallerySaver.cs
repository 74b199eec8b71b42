/*
 * Saves the image's sprite texture as a PNG into a fixed gallery subfolder through NativeGallery.
 * When the save succeeds, it opens the saved file by its path.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class AndroidGallerySaver : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        public void SaveImageToGallery()
        {
            string subfolder = "Historias para armar/Personajes";
            string slugName = "Test_Image.png";

            // EncodeToPNG encodes the whole texture, which is larger than the sprite when the
            // sprite sits in an atlas, and it needs the texture to be readable.
            NativeGallery.SaveImageToGallery(image.sprite.texture.EncodeToPNG(), subfolder, slugName, (success, path) =>
            {
                if (success)
                {
                    AndroidContentOpenerWrapper.OpenContent(path);
                }
            });
        }
    }
}
