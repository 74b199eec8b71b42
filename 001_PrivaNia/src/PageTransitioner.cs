/*
 * Slides one page out and the next one in horizontally, as a coroutine the caller runs.
 * StartDisplacing stores both pages in fields and computes start and end points from their world
 * widths. It then places and activates the incoming page and moves both pages each frame for
 * displacePageDuration. At the end it snaps them to their end points, hides the outgoing page and
 * calls the optional callback. ForceStop does that same ending at once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivaNia {
    [Serializable]
    public class PageTransitioner {
        [Header("Settings")]
        [SerializeField, Range(0.1f, 1f)]
        private float displacePageDuration = 0.2f;
        [SerializeField]
        private bool invertDisplacementDirection;

        private RectTransform currentPage;
        private RectTransform followingPage;
        private Action onEndDisplacement;

        private Vector3 currentPageOrigin;
        private Vector3 currentPageDestination;
        private Vector3 followingPageOrigin;
        private Vector3 followingPageDestination;

        /// <summary>
        /// The incoming page always ends where the outgoing one started. advance and
        /// invertDisplacementDirection act as an exclusive or: with advance true, no inversion and
        /// a width of 800, a page at x=0 moves to -800 while the next one comes in from 800.
        /// </summary>
        private void SetPageDisplacementPositions(Vector3 currentPagePos, Vector3 currentPageDelta, Vector3 followingPageDelta, bool advance) {
            currentPageOrigin = currentPagePos;
            followingPageDestination = currentPagePos;
            if (advance && !invertDisplacementDirection || !advance && invertDisplacementDirection) {
                currentPageDestination = currentPagePos - currentPageDelta;
                followingPageOrigin = currentPagePos + followingPageDelta;
            }
            else {
                currentPageDestination = currentPagePos + currentPageDelta;
                followingPageOrigin = currentPagePos - followingPageDelta;
            }
        }

        private void StartDisplacement() {
            followingPage.position = followingPageOrigin;
            followingPage.gameObject.SetActive(true);
        }

        /// <summary>
        /// The snap is needed because the loop stops with progress just below 1.
        /// </summary>
        private void EndDisplacement() {
            currentPage.position = currentPageDestination;
            followingPage.position = followingPageDestination;
            currentPage.gameObject.SetActive(false);
            onEndDisplacement?.Invoke();
        }

        private void ResetValues() {
            currentPage = null;
            followingPage = null;
            onEndDisplacement = null;
            currentPageOrigin = Vector3.zero;
            currentPageDestination = Vector3.zero;
            followingPageDestination = Vector3.zero;
            followingPageDestination = Vector3.zero;
        }

        /// <summary>
        /// The pages and callback are kept in fields because EndDisplacement and ForceStop read
        /// them; a second call while one is running overwrites them.
        /// </summary>
        public IEnumerator StartDisplacing(RectTransform currentPage, RectTransform followingPage, bool advance, Action onEndDisplacement = null) {
            this.currentPage = currentPage;
            this.followingPage = followingPage;
            this.onEndDisplacement = onEndDisplacement;
            Rect currentRect = CustomRectTransformUtility.GetWorldRect(currentPage);
            Rect followingRect = CustomRectTransformUtility.GetWorldRect(followingPage);
            Vector3 currentPageDelta = new Vector3(currentRect.width, 0,0);
            Vector3 followingPageDelta = new Vector3(followingRect.width, 0, 0);

            SetPageDisplacementPositions(currentPage.position, currentPageDelta, followingPageDelta, advance);

            StartDisplacement();
            float timer = 0;

            while (timer < displacePageDuration) {
                // Progress is elapsed time over the duration; a 0.2 s duration at 60 fps takes
                // about 12 steps.
                float progress = (timer / displacePageDuration);
                currentPage.position = Vector3.Lerp(currentPageOrigin, currentPageDestination, progress);
                followingPage.position = Vector3.Lerp(followingPageOrigin, followingPageDestination, progress);
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            EndDisplacement();
            ResetValues();
        }

        public void ForceStop() {
            EndDisplacement();
            ResetValues();
        }
    }
}
