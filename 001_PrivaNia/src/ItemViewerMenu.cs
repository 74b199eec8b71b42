/*
 * Shows items a page at a time in a set of MenuItem slots, using two page containers: the one on
 * screen, and a clone made at setup that receives a page's data before a transition. A move
 * updates the page and start indices, fills the off-screen page, and hands both containers to the
 * page transitioner. When the slide ends, the two references swap, so the filled page becomes the
 * current one. The page size is the number of MenuItem children under the current container,
 * inactive ones included. SetUp has to run before items load, since loading reads the page size
 * and both item arrays.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    public class ItemViewerMenu : ItemsMenu
    {

        [Header("Selector UI References")]
        [SerializeField] protected RectTransform currentPageContainer = null;

        [Header("Viewer Settings")]
        [SerializeField] private bool hideNavigationOnSinglePage = true;

        [Header("Helpers")]
        [SerializeField] private PageTransitioner pageTransitioner = null;
        [SerializeField] private PageIndicator pageIndicator = null;

        public RectTransform CurrentPageContainer { get { return currentPageContainer; } }
        public RectTransform FollowingPageContainer { get { return followingPageContainer; } }

        /// <summary>
        /// This container is created at runtime by CreateFollowingPage, not assigned in the
        /// inspector.
        /// </summary>
        protected RectTransform followingPageContainer = null;
        private Coroutine pagesDisplacing = null;
        private int currentPageIndex = 0;
        protected MenuItem[] currentPageItems = null;
        protected MenuItem[] followingPageItems = null;
        /// <summary>
        /// This is the absolute data index of the first slot on the current page, kept equal to
        /// currentPageIndex * pageItemsCount.
        /// </summary>
        protected int currentStartIndex = 0;
        protected int pageItemsCount = 0;
        protected int totalPages = 0;

        private void Awake()
        {
            SetUp();
        }

        private void CreateFollowingPage()
        {
            // The clone shares the original's parent and starts inactive.
            GameObject followingContainer = Instantiate(currentPageContainer.gameObject, currentPageContainer.parent);
            followingPageContainer = followingContainer.transform as RectTransform;
            followingContainer.SetActive(false);
        }

        private void SwapPages()
        {
            // Swaps both the containers and their item arrays, so each item array still matches
            // its container.
            RectTransform originalCurrentContainer = currentPageContainer;
            MenuItem[] originalCurrentItems = currentPageItems;

            currentPageContainer = followingPageContainer;
            followingPageContainer = originalCurrentContainer;
            currentPageItems = followingPageItems;
            followingPageItems = originalCurrentItems;
        }

        private void MoveIndicesForward()
        {
            if (!IsInLastPosition())
            {
                // Past the last page, the indices wrap to the first page. ItemsMenu only lets a
                // move reach the wrap when Loop is on.
                currentPageIndex++;
                currentStartIndex += pageItemsCount;
            }
            else
            {
                currentPageIndex = 0;
                currentStartIndex = 0;
            }
        }

        private void MoveIndicesBackwards()
        {
            if (!IsInFirstPosition())
            {
                currentPageIndex--;
                currentStartIndex -= pageItemsCount;
            }
            else
            {
                currentPageIndex = totalPages - 1;
                // For example, with 3 pages of 6, wrapping backward lands on page 2 starting at
                // index 12.
                currentStartIndex = currentPageIndex * pageItemsCount;
            }
        }

        private void DetermineNavigationAvailability()
        {
            // With hideNavigationOnSinglePage set, a single page hides both buttons through
            // SetActive, whatever limit type is chosen.
            bool navigationAvailable = totalPages > 1 || !hideNavigationOnSinglePage;
            nextButton.gameObject.SetActive(navigationAvailable);
            previousButton.gameObject.SetActive(navigationAvailable);
            if (navigationAvailable)
            {
                SetNavigationButtonActive(previousButton, Loop || currentPageIndex > 0);
                SetNavigationButtonActive(nextButton, Loop || currentPageIndex < (totalPages - 1));
            }
        }

        private void StartDisplacing(bool advance)
        {
            // The completion callback clears the running reference and swaps the pages, so the
            // page just filled becomes current.
            pagesDisplacing = StartCoroutine(pageTransitioner.StartDisplacing(currentPageContainer, followingPageContainer, advance, () => {
                 pagesDisplacing = null;
                 SwapPages();
            }));
        }

        private void StopDisplacing()
        {
            if (pagesDisplacing != null)
            {
                StopCoroutine(pagesDisplacing);
                pageTransitioner.ForceStop();
                pagesDisplacing = null;
            }
        }

        protected override bool IsInLastPosition()
        {
            return currentPageIndex == (totalPages - 1);
        }

        protected override bool IsInFirstPosition()
        {
            return currentPageIndex == 0;
        }

        protected override void OnLoadItems(int highlightedIndex)
        {
            // For example, 13 items with 6 per page make 3 pages.
            totalPages = Mathf.CeilToInt((float)itemsData.Count / pageItemsCount);
            currentPageIndex = 0;
            currentStartIndex = 0;
            pageIndicator.SetUpIndicator(totalPages);

            // Loading always starts at the first page. highlightedIndex isn't used here.
            LoadItemsInPage(currentPageItems);
            DetermineNavigationAvailability();
        }

        protected override void MoveMenu(bool advance)
        {
            if (advance)
            {
                // The indices move first so that the following page is filled from the new start
                // index. Any old slide is stopped before that page is reused.
                MoveIndicesForward();
            }
            else
            {
                MoveIndicesBackwards();
            }

            StopDisplacing();
            pageIndicator.UpdateCurrentPage(currentPageIndex);
            LoadItemsInPage(followingPageItems);
            StartDisplacing(advance);
        }

        protected void SetUp()
        {
            CreateFollowingPage();

            currentPageItems = currentPageContainer.GetComponentsInChildren<MenuItem>(true);
            followingPageItems = followingPageContainer.GetComponentsInChildren<MenuItem>(true);
            // The page size comes from the slot count, so both containers must hold the same
            // number of MenuItem children.
            pageItemsCount = currentPageItems.Length;
        }

        protected virtual void LoadItemsInPage(MenuItem[] items)
        {
            // Slots beyond the remaining data are deactivated, which leaves the last page partly
            // empty.
            IMenuItemData[] itemsDataRemainingInCurrentPage = itemsData.Skip(currentStartIndex).Take(pageItemsCount).ToArray();

            for (int j = 0; j < items.Length; j++)
            {
                bool thereIsData = j < itemsDataRemainingInCurrentPage.Length;
                items[j].gameObject.SetActive(thereIsData);
                if (thereIsData)
                {
                    items[j].SetMenuItemData(itemsDataRemainingInCurrentPage[j]);
                }
            }
        }

        public override MenuItem[] GetMenuItems()
        {
            MenuItem[] items = null;
            if (currentPageItems != null && followingPageItems != null)
            {
                // Only searching in the containers that exists in the basic viewer component since extended components like the ItemSelectorMenu use this for its pages.
                items = currentPageItems.Concat(followingPageItems).ToArray();
            }
            return items;
        }

        // This can be used by other classes to directly display a specific page.
        public void MoveToPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex > (totalPages - 1))
            {
                return;
            }

            currentPageIndex = pageIndex;
            currentStartIndex = currentPageIndex * pageItemsCount;
            // A slide still running is finished first, so the page loaded below is the one on
            // screen and not the one sliding out.
            StopDisplacing();
            pageIndicator.UpdateCurrentPage(currentPageIndex);
            LoadItemsInPage(currentPageItems);
            DetermineNavigationAvailability();
        }

        public void GetCurrentPageDisplayRange(out int startIndex, out int count)
        {
            startIndex = currentStartIndex;
            // For example, 13 items with 6 per page and a start index of 12 give a count of 1.
            count = Mathf.Min(ItemsDataCount - startIndex, pageItemsCount);
        }
    }
}
