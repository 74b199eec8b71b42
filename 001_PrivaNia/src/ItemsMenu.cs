/*
 * Base class for the paged and carousel menus. It holds the loaded item list, wires the previous
 * and next buttons to OnMoveForward and OnMoveBackwards, and raises events when the menu moves or
 * the selection changes. Subclasses supply the position checks, the move itself and the reaction
 * to newly loaded items. A move is refused at either end unless Loop is on. After a move, the
 * button toward the end just reached is limited and the opposite one restored, in the way set by
 * the limit type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    public abstract class ItemsMenu : MonoBehaviour
    {

        [Header("Base UI References")]
        [SerializeField] protected Button previousButton = null;
        [SerializeField] protected Button nextButton = null;

        [Header("Navigation Settings")]
        [SerializeField] private NavigationLimitType navigationLimitType;
        [SerializeField] private bool loop = false;

        public event Action<IMenuItemData> OnSelectionChanged;
        public event Action OnMenuNavigated;

        /// <summary>
        /// This is set only through OnChangeSelection, which also raises OnSelectionChanged.
        /// </summary>
        public IMenuItemData CurrentSelection { get; private set; }
        /// <summary>
        /// Gives -1 when no list is loaded or the selection isn't in it.
        /// </summary>
        public int CurrentSelectionIndex { get { return itemsData == null ? -1 : itemsData.IndexOf(CurrentSelection); } }
        public int ItemsDataCount { get { return itemsData.Count; } }

        /// <summary>
        /// Loop is read at every move, so changing it takes effect on the next one.
        /// </summary>
        public bool Loop { get { return loop; } set { loop = value; } }

        protected List<IMenuItemData> itemsData = null;
        private bool isNavigationAvailable = true;

        protected abstract bool IsInFirstPosition();

        protected abstract bool IsInLastPosition();

        protected abstract void OnLoadItems(int highlightedIndex);

        protected abstract void MoveMenu(bool advance);

        public abstract MenuItem[] GetMenuItems();

        private void Start()
        {
            SetUpNavigationButtons();
        }

        protected void SetUpNavigationButtons()
        {
            // Without loaded items, both buttons start limited until a subclass's OnLoadItems
            // updates them.
            if (itemsData == null)
            {
                SetNavigationButtonActive(nextButton, false);
                SetNavigationButtonActive(previousButton, false);
            }
            nextButton.onClick.AddListener(() => OnMoveForward());
            previousButton.onClick.AddListener(() => OnMoveBackwards());
        }

        protected void SetNavigationButtonActive(Button button, bool activate)
        {
            // Any other limit type leaves the button unchanged.
            switch (navigationLimitType)
            {
                case NavigationLimitType.GrayOut:
                    button.interactable = activate;
                    break;
                case NavigationLimitType.Deactivate:
                    button.gameObject.SetActive(activate);
                    break;
            }
        }

        protected void OnMoveForward()
        {
            if (!loop && IsInLastPosition())
            {
                return;
            }

            MoveMenu(true);
            // After the move, the next button is limited if the move reached the last position and
            // Loop is off.
            if (!loop && IsInLastPosition())
            {
                SetNavigationButtonActive(nextButton, false);
            }

            if (isNavigationAvailable)
            {
                // While navigation is unavailable, a move doesn't restore the opposite button, so
                // a button limited by SetNavigationAvailable stays limited.
                if (!previousButton.interactable || !previousButton.gameObject.activeInHierarchy)
                {
                    SetNavigationButtonActive(previousButton, true);
                }
            }

            OnMenuNavigated?.Invoke();
        }

        protected void OnMoveBackwards()
        {
            if (!loop && IsInFirstPosition())
            {
                return;
            }

            MoveMenu(false);
            if (!loop && IsInFirstPosition())
            {
                SetNavigationButtonActive(previousButton, false);
            }

            if (isNavigationAvailable)
            {
                if (!nextButton.interactable || !nextButton.gameObject.activeInHierarchy)
                {
                    SetNavigationButtonActive(nextButton, true);
                }
            }

            OnMenuNavigated?.Invoke();
        }

        protected void OnChangeSelection(IMenuItemData newSelection)
        {
            CurrentSelection = newSelection;
            OnSelectionChanged?.Invoke(newSelection);
        }

        /// <summary>
        /// A null list is only logged, and the previous items stay loaded.
        /// </summary>
        public void LoadItems<T>(List<T> itemsData, int highlightedIndex = -1) where T : IMenuItemData
        {
            if (itemsData == null)
            {
                Debug.LogWarning($"The list of items provided is null", gameObject);
                return;
            }

            // ConvertAll builds a new list of the interface type, so later changes to the caller's
            // list are not seen.
            this.itemsData = itemsData.ConvertAll(item => (IMenuItemData)item);
            OnLoadItems(highlightedIndex);
        }

        public void SetNavigationAvailable(bool makeAvailable)
        {
            // The flag only controls whether later moves restore buttons. Both buttons are
            // switched at once here, whatever the position.
            isNavigationAvailable = makeAvailable;
            SetNavigationButtonActive(previousButton, makeAvailable);
            SetNavigationButtonActive(nextButton, makeAvailable);
        }

        public void RemoveAllNavigationListeners()
        {
            // Only OnMenuNavigated subscribers are removed. OnSelectionChanged keeps its
            // subscribers.
            OnMenuNavigated = null;
        }
    }

}
