/*
 * A menu item button that is lifted out of its placeholder slot when selected. Selected, it moves
 * next to the placeholder at its position, is drawn last and scaled up; deselected, it returns
 * under the placeholder at normal scale. Placeholder and SelectionSettings must be set before
 * SetSelectionState runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia {
    [RequireComponent(typeof(Button), typeof(LayoutElement))]
    public class SelectorItemButton : MenuItem {
        [Header("UI References")]
        [SerializeField]
        private GameObject selectedPanel;

        [SerializeField]
        private Outline selectionOutline;

        public Transform Placeholder { get; set; }
        public ItemSelectionSettings SelectionSettings { get; set; }
        public int ItemIndex { get; set; }

        public event Action<SelectorItemButton> OnSelected;
        public event Action<bool> OnSelectedStateChange;

        private Button button;

        private void Awake() {
            button = GetComponent<Button>();
        }

        private void Start() {
            // ignoreLayout keeps a parent layout group from positioning this button, so its
            // placement comes from the placeholder.
            GetComponent<LayoutElement>().ignoreLayout = true;
            button.onClick.AddListener(OnSelect);
        }

        private void OnDestroy() {
            button.onClick.RemoveListener(OnSelect);
        }

        private void OnSelect() {
            OnSelected?.Invoke(this);
        }

        public void SetSelectionState(bool isSelected) {
            if (selectedPanel) {
                selectedPanel.SetActive(isSelected);
            }

            if (isSelected) {
                // The outline is offset right and down by the width; a width of 2 gives an effect
                // distance of (2, -2).
                selectionOutline.effectDistance = new Vector2(SelectionSettings.selectedWidth, -SelectionSettings.selectedWidth);
                selectionOutline.effectColor = SelectionSettings.selectedColor;
                transform.SetParent(Placeholder.parent);
                transform.SetPositionAndRotation(Placeholder.position, Quaternion.identity);
                // As the last sibling it draws above the other children of the same parent.
                transform.SetAsLastSibling();
                transform.localScale = SelectionSettings.selectedScale;
            }
            else {
                selectionOutline.effectDistance = new Vector2(SelectionSettings.deselectedWidth, -SelectionSettings.deselectedWidth);
                selectionOutline.effectColor = SelectionSettings.deselectedColor;
                // SetParent keeps the world position by default, so the button stays where it is
                // on screen while becoming the placeholder's child.
                transform.SetParent(Placeholder);
                transform.localScale = Vector3.one;
            }

            OnSelectedStateChange?.Invoke(isSelected);
        }
    }
}
