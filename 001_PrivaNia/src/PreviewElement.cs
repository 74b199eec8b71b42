/*
 * A menu item that can grow into a highlighted preview. StartHighlighting stores a target width,
 * icon scale and optional alpha, then applies them at once or animates toward them in a coroutine.
 * Only one such coroutine runs at a time, because a running one is stopped first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia {
    [RequireComponent(typeof(LayoutElement))]
    public class PreviewElement : MenuItem {
        [Header("UI References")]
        [SerializeField]
        private GameObject previewPanel;
        [SerializeField]
        private CanvasGroup canvasGroup;

        public Vector3 PreviewLocalScale => itemIcon.transform.localScale;

        private Coroutine highlighting;
        private LayoutElement layoutElement;

        private Vector3 targetPreviewScale;
        private float targetWidth;
        private float targetAlpha;

        private void Awake() {
            layoutElement = GetComponent<LayoutElement>();
        }

        private IEnumerator Highlighting(float duration) {
            Vector3 currentPreviewScale = itemIcon.transform.localScale;
            // The width is driven through LayoutElement.preferredWidth so the parent layout
            // resizes the element; the starting width is read from sizeDelta.
            float currentWidth = (transform as RectTransform).sizeDelta.x;
            float currentAlpha = canvasGroup ? canvasGroup.alpha : 1;
            float timer = 0;

            while (timer < duration) {
                float percentage = timer / duration;
                layoutElement.preferredWidth = Mathf.Lerp(currentWidth, targetWidth, percentage);
                itemIcon.transform.localScale = Vector3.Slerp(currentPreviewScale, targetPreviewScale, percentage);
                // A negative targetAlpha, the default -1, leaves the canvas group's alpha
                // untouched; the same check guards the final snap.
                if (canvasGroup && targetAlpha >= 0) {
                    canvasGroup.alpha = Mathf.Lerp(currentAlpha, targetAlpha, percentage);
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // The loop ends with the percentage below 1, so the exact targets are applied here
            // before the handle is cleared.
            SetTargetHighlightValues();

            highlighting = null;
        }

        private void StopHighlighting() {
            if (highlighting != null) {
                StopCoroutine(highlighting);
                SetTargetHighlightValues();
                highlighting = null;
            }
        }

        private void SetTargetHighlightValues() {
            layoutElement.preferredWidth = targetWidth;
            itemIcon.transform.localScale = targetPreviewScale;
            if (canvasGroup && targetAlpha >= 0) {
                canvasGroup.alpha = targetAlpha;
            }
        }

        public void SetPreviewActive(bool activate) {
            previewPanel.SetActive(activate);
        }

        public void StartHighlighting(float targetWidth, float targetScaleFactor, float duration, float targetAlpha = -1) {
            this.targetWidth = targetWidth;
            this.targetPreviewScale = Vector3.one * targetScaleFactor;
            this.targetAlpha = targetAlpha;
            StopHighlighting();
            if (duration > 0) {
                // A duration of zero or less skips the coroutine and applies the targets
                // immediately.
                highlighting = StartCoroutine(Highlighting(duration));
            }
            else {
                SetTargetHighlightValues();
            }
        }
    }
}
