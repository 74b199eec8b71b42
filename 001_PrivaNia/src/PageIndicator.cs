/*
 * Shows which page of a paged view is current, either as a row of bullet icons with one filled or
 * as current and total numbers in text. SetUpIndicator picks the style for a page count and resets
 * to the first page. It must run before UpdateCurrentPage, which then only moves the filled bullet
 * or rewrites the current number.
 */
using System;
using UnityEngine;
using TMPro;

namespace PrivaNia {
    [Serializable]
    public class PageIndicator {
        [Serializable]
        private struct BulletIcon {
            public GameObject icon;
            public GameObject fill;
        }

        private enum PageIndicatorType {
            Bullet,
            Text,
            None
        }

        [Header("UI References")]
        [SerializeField]
        private GameObject bulletsPanel;
        [SerializeField]
        private GameObject textPanel;
        [SerializeField]
        private BulletIcon[] pageBullets;
        [SerializeField]
        private TMP_Text currentPageText;
        [SerializeField]
        private TMP_Text totalPagesText;
        [Header("Settings")]
        [SerializeField]
        private PageIndicatorType preferedIndicatorType;
        [SerializeField]
        private bool hideIndicatorOnSinglePage = true;

        private PageIndicatorType pageIndicatorTypeInUse;
        private int currentPageIndex;

        public void SetUpIndicator(int totalPages) {
            currentPageIndex = 0;
            bulletsPanel.SetActive(false);
            textPanel.SetActive(false);
            // Nothing is shown when the preferred style is None, or when hideIndicatorOnSinglePage
            // is on and there are zero pages or one.
            if (preferedIndicatorType == PageIndicatorType.None || (totalPages <= 1 && hideIndicatorOnSinglePage)) {
                pageIndicatorTypeInUse = PageIndicatorType.None;
            }
            else {
                // Bullets are used only if there are enough of them; with 5 pages and 4 bullets
                // the indicator falls back to text. Bullets beyond the page count are hidden.
                if (preferedIndicatorType == PageIndicatorType.Bullet && pageBullets.Length >= totalPages) {
                    pageIndicatorTypeInUse = PageIndicatorType.Bullet;
                    bulletsPanel.SetActive(true);
                    for (int i = 0; i < pageBullets.Length; i++) {
                        pageBullets[i].icon.SetActive(i < totalPages);
                        pageBullets[i].fill.SetActive(i == currentPageIndex);
                    }
                }
                else {
                    pageIndicatorTypeInUse = PageIndicatorType.Text;
                    textPanel.SetActive(true);
                    // Pages are numbered from one on screen, so index 0 reads as 1.
                    currentPageText.text = (currentPageIndex + 1).ToString();
                    totalPagesText.text = totalPages.ToString();
                }
            }
        }

        public void UpdateCurrentPage(int newPageIndex) {
            switch (pageIndicatorTypeInUse) {
                case PageIndicatorType.Bullet:
                    pageBullets[currentPageIndex].fill.SetActive(false);
                    pageBullets[newPageIndex].fill.SetActive(true);
                    break;
                case PageIndicatorType.Text:
                    currentPageText.text = (newPageIndex + 1).ToString();
                    break;
            }

            // The index is stored in every mode, None included, so the next bullet update knows
            // which fill to clear; in bullet mode newPageIndex must be within the bullet array.
            currentPageIndex = newPageIndex;
        }
    }
}
