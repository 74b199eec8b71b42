/*
 * Connects a ColorSelector to a sample image. Selecting a color tints the image, and a button
 * loads the serialized color list into the selector, which rebuilds its toggles through the
 * StandardColors setter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class ColorSelectorTest : MonoBehaviour
    {
        [SerializeField]
        private ColorSelector colorSelector;
        [SerializeField]
        private Image testImage;

        [SerializeField]
        private Color[] externalColors;
        [SerializeField]
        private Button loadExternalColorsButton;

        // Start is called before the first frame update
        void Start()
        {
            colorSelector.OnColorSelected += (color) =>
            {
                testImage.color = color;
            };

            loadExternalColorsButton.onClick.AddListener(() =>
            {
                colorSelector.StandardColors = externalColors;
            });
        }
    }
}
