/*
 * Keeps one of its child CategoryButtons selected at a time and reports the choice as an array
 * index. Awake collects the children and gives them the shared colours, and Start subscribes to
 * each click and paints the initial state. Every selection goes through SetSelectedButton, which
 * deselects the old button before selecting the new one.
 */
using System;
using UnityEngine;

namespace PrivaNia {
    public class CategoryButtonGroup : MonoBehaviour {
        [Header("Settings")]
        [SerializeField]
        private CategoryButtonColors buttonColors;
        [SerializeField]
        private bool forceSelected = true;

        private CategoryButton[] categoryButtons;
        private CategoryButton selectedButton;

        public event Action<int> OnSelectionChanged;
        private void Awake() {
            categoryButtons = GetComponentsInChildren<CategoryButton>();
            for (int i = 0; i < categoryButtons.Length; i++) {
                categoryButtons[i].Colors = buttonColors;
            }
        }

        private void Start() {
            for (int i = 0; i < categoryButtons.Length; i++) {
                categoryButtons[i].OnSelected += OnChangeSelection;
                // selectedButton is still null here unless ChangeSelection ran between Awake and
                // Start, so normally every button starts deselected.
                categoryButtons[i].SetSelected(categoryButtons[i] == selectedButton);
            }

            // With forceSelected, the first child found is selected and OnSelectionChanged fires
            // with index 0.
            if(forceSelected && selectedButton == null) {
                OnChangeSelection(categoryButtons[0]);
            }
        }

        private void OnDestroy() {
            for (int i = 0; i < categoryButtons.Length; i++) {
                categoryButtons[i].OnSelected -= OnChangeSelection;
            }
        }

        private void SetSelectedButton(CategoryButton newButton) {
            selectedButton?.SetSelected(false);
            selectedButton = newButton;
            selectedButton.SetSelected(true);
        }

        private void OnChangeSelection(CategoryButton newButton) {
            SetSelectedButton(newButton);
            // Picking the button that is already selected repaints it and still raises the event.
            OnSelectionChanged?.Invoke(Array.IndexOf(categoryButtons, newButton));
        }

        public void ChangeSelection(int index, bool throwEvent = true) {
            if(index < 0 || index >= categoryButtons.Length) {
                Debug.LogWarning("Incorrect index provided for the button group.", gameObject);
                return;
            }

            // With throwEvent false only the visuals change, and listeners are not told.
            if (throwEvent) {
                OnChangeSelection(categoryButtons[index]);
            }
            else {
                SetSelectedButton(categoryButtons[index]);
            }
        }
    }
}
