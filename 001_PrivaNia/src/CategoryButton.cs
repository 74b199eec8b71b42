/*
 * Turns a UI Button into one entry of a category selector. A click is only forwarded as an
 * OnSelected event carrying the button itself, and the button never changes its own look. The
 * listener decides what is selected and calls SetSelected back, which repaints the background, the
 * optional icon and text, and any extra icons from the shared colour set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia {
    [RequireComponent(typeof(Button))]
    public class CategoryButton : MonoBehaviour {
        [Header("Button References")]
        [SerializeField]
        private Image buttonIcon;

        [SerializeField]
        private TMP_Text buttonText;

        [SerializeField]
        private Image[] otherIcons;

        public CategoryButtonColors Colors { get; set; }

        public event Action<CategoryButton> OnSelected;

        private Button button;

        /// <summary>
        /// Cached in Awake so that SetSelected already works when another component calls it from
        /// its own Start.
        /// </summary>
        private void Awake() {
            button = GetComponent<Button>();
        }

        private void Start() {
            // Subscribed in Start and removed in OnDestroy, so the click listener lasts exactly as
            // long as this component.
            button.onClick.AddListener(OnSelect);
        }

        private void OnDestroy() {
            button.onClick.RemoveListener(OnSelect);
        }

        private void OnSelect() {
            OnSelected?.Invoke(this);
        }

        /// <summary>
        /// Colors must be set before this runs; the group assigns it in Awake. Extra icons beyond
        /// the colour array keep their current colour.
        /// </summary>
        public void SetSelected(bool isSelected) {

            if (isSelected) {
                button.image.color = Colors.selectedButtonColor;
                if (buttonIcon) {
                    buttonIcon.color = Colors.selectedIconColor;
                }

                if (buttonText) {
                    buttonText.color = Colors.selectedTextColor;
                }

                // A null icon array or a null colour array skips the extra icons entirely;
                // otherwise icon i takes colour i.
                if (otherIcons is not null && Colors.otherIconsSelectedColors is not null) {
                    for (int i = 0; i < otherIcons.Length; i++) {
                        if (i < Colors.otherIconsSelectedColors.Length) {
                            otherIcons[i].color = Colors.otherIconsSelectedColors[i];
                            continue;
                        }
                    }
                }
            }
            else {
                button.image.color = Colors.deselectedButtonColor;
                if (buttonIcon) {
                    buttonIcon.color = Colors.deselectedIconColor;
                }

                if (buttonText) {
                    buttonText.color = Colors.deselectedTextColor;
                }

                // Same pairing as the selected branch, but read from the deselected colour array.
                if (otherIcons is not null && Colors.otherIconsDeselectedColors is not null) {
                    for (int i = 0; i < otherIcons.Length; i++) {
                        if (i < Colors.otherIconsDeselectedColors.Length) {
                            otherIcons[i].color = Colors.otherIconsDeselectedColors[i];
                            continue;
                        }
                    }
                }
            }
        }
    }
}
