/*
 * Extends the paged item viewer so that one item across all pages can be selected. It tracks the
 * selected item both as a button and as its absolute index into the data. Every button on both
 * pages reports clicks through OnSelected. LoadItemsInPage re-derives the highlighted button each
 * time a page is filled, so the selection survives page changes. Selecting by index from code
 * jumps to the item's page, rebuilds the layout, waits until the end of the frame, then highlights
 * the matching button and raises the selection change.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    public class ItemSelectorMenu : ItemViewerMenu
    {
        [Header("Selector Settings")]
        [SerializeField] private ItemSelectionSettings itemsSelectionSettings;

        private SelectorItemButton currentlySelectedButton = null;
        private int currentlySelectedIndex = 0;

        private void Awake()
        {
            // SetUp has to run first, because it creates the following page whose buttons are
            // wired next.
            SetUp();
            SetUpPageButtons(currentPageItems.OfType<SelectorItemButton>().ToArray());
            SetUpPageButtons(followingPageItems.OfType<SelectorItemButton>().ToArray());
        }

        private IEnumerator SettingCurrentlySelected(int dataIndex, System.Action onFinish)
        {
            // Making sure that the page on which the element being selected is, is displayed.
            int pageIndex = Mathf.FloorToInt(Mathf.Lerp(0, totalPages - 1, (float)dataIndex / (pageItemsCount * Mathf.Max(totalPages - 1, 1))));
            MoveToPage(pageIndex);

            LayoutRebuilder.ForceRebuildLayoutImmediate(currentPageContainer);
            LayoutRebuilder.ForceRebuildLayoutImmediate(followingPageContainer);

            yield return new WaitForEndOfFrame();

            // The index is set only after the wait, so the LoadItemsInPage run by MoveToPage above
            // still highlights by the previous index.
            currentlySelectedIndex = dataIndex;

            if (currentlySelectedButton)
            {
                currentlySelectedButton.SetSelectionState(false);
                currentlySelectedButton = null;
            }

            // Only the current page is searched. If no button matches, the index and the selection
            // event still change.
            SelectorItemButton newSelectedButton = System.Array.Find(currentPageItems.OfType<SelectorItemButton>().ToArray(), pageItem => pageItem.ItemIndex == currentlySelectedIndex);
            if (newSelectedButton)
            {
                currentlySelectedButton = newSelectedButton;
                currentlySelectedButton.SetSelectionState(true);
            }
            OnChangeSelection(itemsData[currentlySelectedIndex]);
            onFinish?.Invoke();
        }

        private void SetUpPageButtons(SelectorItemButton[] pageItems)
        {
            for (int i = 0; i < pageItems.Length; i++)
            {
                pageItems[i].OnSelected += OnSelectNewItem;
                pageItems[i].SelectionSettings = itemsSelectionSettings;
                // Placeholder is set to the button's parent as it is at setup time.
                pageItems[i].Placeholder = pageItems[i].transform.parent;
                pageItems[i].SetSelectionState(false);
            }
        }

        private void OnSelectNewItem(SelectorItemButton newButton)
        {
            currentlySelectedButton?.SetSelectionState(false);
            currentlySelectedButton = newButton;
            currentlySelectedIndex = newButton.ItemIndex;
            currentlySelectedButton.SetSelectionState(true);
            OnChangeSelection(itemsData[currentlySelectedIndex]);
        }

        protected override void OnLoadItems(int highlightedIndex)
        {
            // With -1, the base load's LoadItemsInPage highlights no button. A highlightedIndex
            // outside the list, such as the default -1, then leaves nothing selected.
            currentlySelectedIndex = -1;
            base.OnLoadItems(highlightedIndex);

            SetCurrentlySelected(highlightedIndex);
        }

        protected override void LoadItemsInPage(MenuItem[] menuItems)
        {
            SelectorItemButton[] selectorItems = menuItems.OfType<SelectorItemButton>().ToArray();
            IMenuItemData[] itemsDataRemainingInCurrentPage = itemsData.Skip(currentStartIndex).Take(pageItemsCount).ToArray();

            if (currentlySelectedButton)
            {
                currentlySelectedButton.SetSelectionState(false);
                currentlySelectedButton = null;
            }

            for (int j = 0; j < selectorItems.Length; j++)
            {
                bool thereIsData = j < itemsDataRemainingInCurrentPage.Length;
                selectorItems[j].gameObject.SetActive(thereIsData);
                if (thereIsData)
                {
                    int itemIndex = currentStartIndex + j;
                    // ItemIndex is the absolute index into itemsData, not the position on the
                    // page, which is what selection matches against.
                    selectorItems[j].ItemIndex = itemIndex;
                    selectorItems[j].SetMenuItemData(itemsDataRemainingInCurrentPage[j]);
                    if (currentlySelectedIndex == itemIndex)
                    {
                        currentlySelectedButton = selectorItems[j];
                        currentlySelectedButton.SetSelectionState(true);
                    }
                }
            }
        }

        public void SetCurrentlySelected(int dataIndex)
        {
            if (itemsData == null || dataIndex < 0 || dataIndex >= itemsData.Count)
            {
                return;
            }

            bool activeInHierarchy = gameObject.activeInHierarchy;
            bool originalActive = gameObject.activeSelf;
            Transform originalParent = transform.parent;
            Vector3 originalPosition = transform.position;

            // Unity can't start a coroutine on an inactive object. The menu is moved to the scene
            // root so that activating it makes it active even under an inactive parent.
            if (!activeInHierarchy)
            {
                transform.SetParent(null);
                gameObject.SetActive(true);
            }

            StartCoroutine(SettingCurrentlySelected(dataIndex, () => {
                if (!activeInHierarchy)
                {
                    // After the coroutine, the original parent, world position and active state
                    // are restored.
                    transform.SetParent(originalParent);
                    transform.position = originalPosition;
                    gameObject.SetActive(originalActive);
                }
            }));
        }

        public void SetCurrentlySelected(IMenuItemData menuItemData)
        {
            if (itemsData == null)
            {
                return;
            }
            // IndexOf gives -1 for data not in the list, and the index overload then ignores it.
            SetCurrentlySelected(itemsData.IndexOf(menuItemData));
        }
    }
}
