/*
 * Pressing Space captures the container on the "Character" layer through SpriteCapturer, using the
 * serialized padding and pivot. It then writes the sprite as a PNG under the project's data folder
 * and opens it. Every capture writes the same path, so each one replaces the previous image.
 */
using System.IO;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class CharacterCaptureTest : MonoBehaviour
    {
        [SerializeField]
        private SpriteCapturer spriteCapturer;
        [SerializeField]
        private RectTransform container;

        [SerializeField]
        private CaptureOptions captureOptions;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                CaptureScreen();
            }
        }

        private void CaptureScreen()
        {
            // NameToLayer returns -1 when no layer has this name.
            int layer = LayerMask.NameToLayer("Character");

            spriteCapturer.CaptureSprite(container, layer, (sprite) =>
            {
                byte[] bytes = sprite.texture.EncodeToPNG();
                string directory = Application.dataPath + "/Test Images";
                string path = directory + "/image.png";

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                File.WriteAllBytes(path, bytes);
                Application.OpenURL(path);
            }, captureOptions);
        }
    }
}
