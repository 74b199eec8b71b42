/*
 * Shows a list of colors on a fixed array of toggles, one color per toggle, and raises
 * OnColorSelected when a toggle turns on. Assigning StandardColors validates the count and
 * rebuilds the toggles. SetSelectedColor turns on the toggle whose color matches, which raises the
 * event through the same listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    public class ColorSelector : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField]
        private Toggle[] colorToggles;

        private Color[] standardColors;
        public Color[] StandardColors
        {
            set
            {
                standardColors = value;

                if (ValidateStandardColors())
                {
                    UpdateToggles();
                }                
            }
        }

        private bool ValidateStandardColors()
        {
            // Example: 5 toggles and 7 colors fails the check. The colors are cut to the first 5
            // and the toggles are refreshed here, and the false result keeps the setter from
            // refreshing again. Array.Resize puts a new array in the field, so the caller's array
            // keeps its length.
            bool isValid = standardColors.Length <= colorToggles.Length;

            if (!isValid)
            {
                Debug.LogWarning("The number of standard colors must be less than or equal to the toggles set.", gameObject);

                Array.Resize(ref standardColors, colorToggles.Length);
                UpdateToggles();
            }

            return isValid;
        }
        private void UpdateToggles()
        {
            for(int i = 0; i < colorToggles.Length; i++)
            {
                // With 5 toggles and 3 colors, toggles 0 to 2 show colors and toggles 3 and 4 are
                // hidden.
                bool isActive = i < standardColors.Length;

                colorToggles[i].gameObject.SetActive(isActive);

                if (isActive)
                {
                    // Copied to a local so each listener keeps its own color. The loop variable i
                    // is shared by all closures and would end at the array length.
                    Color standardColor = standardColors[i];

                    // Old listeners are removed first so reloading colors does not stack handlers.
                    // isOn is reset while none are attached, so the reset raises no event.
                    colorToggles[i].onValueChanged.RemoveAllListeners();
                    colorToggles[i].isOn = false;

                    colorToggles[i].targetGraphic.color = standardColors[i];

                    colorToggles[i].onValueChanged.AddListener
                        (
                            (isOn) =>
                            {
                                if(isOn)
                                {
                                    OnColorSelected?.Invoke(standardColor);
                                }
                            }
                        );
                }
            }
        }

        public event Action<Color> OnColorSelected;

        public void SetSelectedColor(Color color)
        {
            // Uses exact Color equality; a color not in the list selects nothing.
            int index = Array.IndexOf(standardColors, color);

            if (index != -1)
            {
                colorToggles[index].isOn = true;
            }
        }
    }
}
