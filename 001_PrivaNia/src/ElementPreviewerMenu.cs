/*
 * Shows a carousel of item previews: a main element in the center with a row of previous and a row
 * of next elements beside it, each row showing the items before or after the current index. A move
 * first animates every element toward the width, scale and alpha of its neighbouring slot while
 * the container slides. When the slide ends or is cut short, FinishDisplacement snaps the
 * container back, resets every element to its resting look and reloads the data for the new index.
 * The apparent scrolling is therefore a short animation followed by relabelling fixed slots. Two
 * invisible extra elements at the ends of the container also take part in the width animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    public class ElementPreviewerMenu : ItemsMenu
    {
        [Header("Previewer UI References")]
        [SerializeField] private RectTransform elementsContainer = null;
        /// <summary>
        /// The row arrays are ordered outward from the main element. Index 0 holds the neighbouring
        /// item and gets the highest alpha. Each row needs at least one element, because Awake and
        /// CreateExtraElement read index 0.
        /// </summary>
        [SerializeField] private PreviewElement mainPreviewElement = null;
        [SerializeField] private PreviewElement[] previousPreviewElements = null;
        [SerializeField] private PreviewElement[] nextPreviewElements = null;

        [Header("Previewer Settings")]
        [SerializeField, Range(0, 1)] private float displacementDuration = 0.2f;
        /// <summary>
        /// When this is false, -1 is passed as the target alpha wherever an alpha would be
        /// computed.
        /// </summary>
        [SerializeField] private bool changeElementsAlpha = true;

        public float DisplacementDuration { get { return displacementDuration; } set { displacementDuration = value; } }

        private enum DisplacementType { Incoming, Outgoing, NoDisplacement }

        /// <summary>
        /// These are clones of the first secondary element, kept as the first and last children of
        /// the container. They are never given item data.
        /// </summary>
        private PreviewElement extraPreviousElement = null;
        private PreviewElement extraNextElement = null;
        private Coroutine elementsDisplacing = null;
        /// <summary>
        /// Set when a slide starts, and used to place the container exactly at the end of the
        /// slide.
        /// </summary>
        private Vector3 targetElementsContainerPosition = Vector3.zero;
        private float mainPreviewWidth = 0f;
        private float secondaryPreviewWidth = 0f;
        private float mainPreviewScaleFactor = 0f;
        /// <summary>
        /// These resting scales are read from the previous row only and are also indexed for the
        /// next row, so the next row can't hold more elements than the previous one.
        /// </summary>
        private List<float> secondaryPreviewsScaleFactors = null;
        /// <summary>
        /// This is the index into itemsData of the item shown in the main element. MoveMenu changes
        /// it before the animation, and FinishDisplacement shows it.
        /// </summary>
        private int currentPreviewIndex = 0;

        private void Awake()
        {
            // The resting widths and scales are read once from the scene, so the elements must be
            // in their resting layout when Awake runs.
            mainPreviewWidth = mainPreviewElement.GetComponent<LayoutElement>().preferredWidth;
            secondaryPreviewWidth = previousPreviewElements[0].GetComponent<LayoutElement>().preferredWidth;
            mainPreviewScaleFactor = mainPreviewElement.PreviewLocalScale.x;
            secondaryPreviewsScaleFactors = new List<float>(previousPreviewElements.Length);
            for (int i = 0; i < previousPreviewElements.Length; i++)
            {
                secondaryPreviewsScaleFactors.Add(previousPreviewElements[i].PreviewLocalScale.x);
            }
            extraPreviousElement = CreateExtraElement(previousPreviewElements);
            extraNextElement = CreateExtraElement(nextPreviewElements);

            // The container holds the main element and both extras at main width, plus every
            // secondary at its width. For example, a main width of 200, a secondary width of 100
            // and two elements per row give 600 + 400 = 1000.
            float containerWidth = (mainPreviewWidth * 3f) + secondaryPreviewWidth * (previousPreviewElements.Length + nextPreviewElements.Length);
            elementsContainer.sizeDelta = new Vector2(containerWidth, elementsContainer.sizeDelta.y);
        }

        /// <summary>
        /// The side is chosen by comparing the array reference with previousPreviewElements. Any
        /// other array places the clone last.
        /// </summary>
        private PreviewElement CreateExtraElement(PreviewElement[] secondaryPreviews)
        {
            PreviewElement element = Instantiate(secondaryPreviews[0].gameObject, elementsContainer).GetComponent<PreviewElement>();
            element.GetComponent<LayoutElement>().preferredWidth = mainPreviewWidth;
            element.SetPreviewActive(false);

            if (secondaryPreviews == previousPreviewElements)
            {
                element.transform.SetAsFirstSibling();
            }
            else
            {
                element.transform.SetAsLastSibling();
            }
            return element;
        }

        /// <summary>
        /// Interpolates the container's world position from where it is now to targetPosition, with
        /// t = timer / displacementDuration advancing once per frame. A duration of 0 skips the
        /// loop and snaps at once.
        /// </summary>
        private IEnumerator ElementsDisplacing(Vector3 targetPosition, Action onFinish)
        {
            Vector3 currentPosition = elementsContainer.position;
            float timer = 0f;
            targetElementsContainerPosition = targetPosition;

            while (timer < displacementDuration)
            {
                elementsContainer.position = Vector3.Lerp(currentPosition, targetPosition, timer / displacementDuration);
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // The last step of the loop stops short of t = 1, so the exact target is set here
            // before onFinish runs.
            elementsContainer.transform.position = targetElementsContainerPosition;
            elementsDisplacing = null;
            onFinish?.Invoke();
        }

        private void StartDisplacing(bool advance)
        {
            // The target is read once, when the slide starts. On advance, the container slides to
            // where the first previous element stands; otherwise it slides to where the first next
            // element stands.
            Vector3 targetPosition = advance ? previousPreviewElements[0].transform.position : nextPreviewElements[0].transform.position;
            elementsDisplacing = StartCoroutine(ElementsDisplacing(targetPosition, FinishDisplacement));
        }

        private void StopDisplacing()
        {
            // A slide cut short still runs FinishDisplacement, so the elements never stay halfway
            // through an animation with the old data.
            if (elementsDisplacing != null)
            {
                StopCoroutine(elementsDisplacing);
                FinishDisplacement();
                elementsDisplacing = null;
            }
        }

        private void ResetElements()
        {
            // A duration of 0 makes every element jump to its resting width, scale and alpha at
            // once.
            mainPreviewElement.StartHighlighting(mainPreviewWidth, mainPreviewScaleFactor, 0f, 1f);
            SetSecondaryElementsHighlight(previousPreviewElements, secondaryPreviewsScaleFactors, 0f, DisplacementType.NoDisplacement);
            SetSecondaryElementsHighlight(nextPreviewElements, secondaryPreviewsScaleFactors, 0f, DisplacementType.NoDisplacement);
        }

        private void FinishDisplacement()
        {
            // The container goes back to its local origin before the looks and data are reset. The
            // shifted slots then show the new index in place of the slid content.
            elementsContainer.transform.localPosition = Vector3.zero;
            ResetElements();
            LoadAllPreviews();
        }

        /// <summary>
        /// The offset moves each element's alpha one slot: -1 for the incoming row, which moves
        /// toward the center, and +1 for the outgoing row. With three elements, the resting alphas
        /// are 0.67, 0.33 and 0. Incoming alphas are 1, 0.67 and 0.33. Outgoing alphas start at
        /// 0.33 and 0.
        /// </summary>
        private void SetSecondaryElementsHighlight(PreviewElement[] previews, List<float> scales, float duration, DisplacementType displacement)
        {
            int offset = 0;
            if (displacement != DisplacementType.NoDisplacement)
            {
                offset = displacement == DisplacementType.Incoming ? -1 : 1;
            }

            for (int i = 0; i < previews.Length; i++)
            {
                float targetWidth;
                float targetAlpha = changeElementsAlpha ? 1f - ((i + 1 + offset) / (float)previews.Length) : -1f;
                bool isIncomingMainPreview = i == 0;
                // Only element 0 of the incoming row grows to main width, because it becomes the
                // new center.
                targetWidth = displacement == DisplacementType.Incoming && isIncomingMainPreview ? mainPreviewWidth : secondaryPreviewWidth;
                previews[i].StartHighlighting(targetWidth, scales[i], duration, targetAlpha);
            }

            // The extra element on the incoming side shrinks to secondary width, and at rest it
            // returns to main width. Both use scale 1 and alpha 0. The outgoing side's extra
            // element is left as it is.
            if (displacement == DisplacementType.Incoming || displacement == DisplacementType.NoDisplacement)
            {
                float targetWidth = displacement == DisplacementType.Incoming ? secondaryPreviewWidth : mainPreviewWidth;
                if (previews == previousPreviewElements)
                {
                    extraPreviousElement.StartHighlighting(targetWidth, 1f, duration, 0f);
                }
                else
                {
                    extraNextElement.StartHighlighting(targetWidth, 1f, duration, 0f);
                }
            }
        }

        /// <summary>
        /// Collects count items stepping away from currentPreviewIndex, with slot 0 as the nearest
        /// item. Without Loop, indices past either end give null, which hides that slot.
        /// </summary>
        private IMenuItemData[] GetSecondaryPreviewsData(int count, bool forward)
        {
            IMenuItemData[] items = new IMenuItemData[count];
            for (int i = 0; i < count; i++)
            {
                int nextIndex = forward ? currentPreviewIndex + i + 1 : currentPreviewIndex - i - 1;
                if (!Loop)
                {
                    if (nextIndex >= 0 && nextIndex < itemsData.Count)
                    {
                        items[i] = itemsData[nextIndex];
                    }
                    else
                    {
                        items[i] = null;
                    }
                }
                else
                {
                    // This holds only while i < itemsData.Count. With Loop on, a list shorter than
                    // the row fills the remaining slots with null instead of repeating items. For
                    // example, two items and three slots leave slot 2 empty.
                    if (itemsData.Count - (i + 1) >= 0)
                    {
                        if (nextIndex >= itemsData.Count)
                        {
                            nextIndex %= itemsData.Count;
                        }
                        else if (nextIndex < 0)
                        {
                            // Backward wrap: with 5 items, current 0 and i = 0, the index -1
                            // becomes 5 - 1 = 4.
                            nextIndex = itemsData.Count - Mathf.Abs(nextIndex);
                        }
                    }
                    else
                    {
                        nextIndex = -1;
                    }
                    items[i] = nextIndex >= 0 ? itemsData[nextIndex] : null;
                }
            }
            return items;
        }

        private void LoadPreviews(PreviewElement[] previewElements, IMenuItemData[] previewsData)
        {
            for (int i = 0; i < previewElements.Length; i++)
            {
                // A null data array hides every element in the row.
                bool dataExists = previewsData != null && previewsData[i] != null;
                previewElements[i].SetPreviewActive(dataExists);
                if (dataExists)
                {
                    previewElements[i].SetMenuItemData(previewsData[i]);
                }
            }
        }

        private void LoadAllPreviews()
        {
            if (itemsData == null)
            {
                return;
            }

            // An empty list hides all previews, and no selection change is raised.
            bool thereAreItems = itemsData.Count > 0;
            IMenuItemData mainPreviewData = null;
            IMenuItemData[] previousPreviewsData = null;
            IMenuItemData[] nextPreviewsData = null;

            if (thereAreItems)
            {
                mainPreviewData = itemsData[currentPreviewIndex];
                previousPreviewsData = GetSecondaryPreviewsData(previousPreviewElements.Length, false);
                nextPreviewsData = GetSecondaryPreviewsData(nextPreviewElements.Length, true);
            }

            LoadPreviews(new[] { mainPreviewElement }, new[] { mainPreviewData });
            LoadPreviews(previousPreviewElements, previousPreviewsData);
            LoadPreviews(nextPreviewElements, nextPreviewsData);

            if (thereAreItems)
            {
                OnChangeSelection(itemsData[currentPreviewIndex]);
            }
        }

        protected override bool IsInLastPosition()
        {
            return currentPreviewIndex == itemsData.Count - 1;
        }

        protected override bool IsInFirstPosition()
        {
            return currentPreviewIndex == 0;
        }

        protected override void MoveMenu(bool advance)
        {
            // Any slide still running is finished first, so its reload and reset happen before the
            // new animation starts.
            StopDisplacing();

            PreviewElement[] targetPreview = null;
            PreviewElement[] invisiblePreview = null;

            // The incoming row takes the scale of the slot one step closer to the center, and the
            // outgoing row takes the scale one step farther out, repeating the last one. For
            // example, main 1 with scales [0.8, 0.6, 0.4] gives incoming [1, 0.8, 0.6] and
            // outgoing [0.6, 0.4, 0.4].
            List<float> currentSecondaryPreviewsScaleFactor = new List<float>(secondaryPreviewsScaleFactors);
            List<float> invisibleSecondaryPreviewsScaleFactor = new List<float>(secondaryPreviewsScaleFactors);
            invisibleSecondaryPreviewsScaleFactor.RemoveAt(0);
            invisibleSecondaryPreviewsScaleFactor.Add(currentSecondaryPreviewsScaleFactor[currentSecondaryPreviewsScaleFactor.Count - 1]);
            currentSecondaryPreviewsScaleFactor.Insert(0, mainPreviewScaleFactor);
            currentSecondaryPreviewsScaleFactor.RemoveAt(currentSecondaryPreviewsScaleFactor.Count - 1);

            if (advance)
            {
                // The index wraps here whatever Loop is set to. ItemsMenu refuses the move at an
                // end when Loop is off.
                currentPreviewIndex = IsInLastPosition() ? 0 : currentPreviewIndex + 1;
                targetPreview = nextPreviewElements;
                invisiblePreview = previousPreviewElements;
            }
            else
            {
                currentPreviewIndex = IsInFirstPosition() ? itemsData.Count - 1 : currentPreviewIndex - 1;
                invisiblePreview = nextPreviewElements;
                targetPreview = previousPreviewElements;
            }

            // With three elements in the row, the main element fades to 1 - 1/4 = 0.75 as it
            // shrinks into the first secondary slot.
            float targetAlpha = changeElementsAlpha ? 1f - (1f / (targetPreview.Length + 1)) : -1f;
            mainPreviewElement.StartHighlighting(secondaryPreviewWidth, secondaryPreviewsScaleFactors[0], displacementDuration, targetAlpha);
            SetSecondaryElementsHighlight(targetPreview, currentSecondaryPreviewsScaleFactor, displacementDuration, DisplacementType.Incoming);
            SetSecondaryElementsHighlight(invisiblePreview, invisibleSecondaryPreviewsScaleFactor, displacementDuration, DisplacementType.Outgoing);

            // The data isn't changed here. FinishDisplacement loads it for the new index once the
            // slide ends.
            StartDisplacing(advance);
        }

        protected override void OnLoadItems(int highlightedIndex)
        {
            // A highlighted index past the end becomes the last item's, and negative values
            // become 0.
            currentPreviewIndex = Mathf.Clamp(highlightedIndex, 0, itemsData.Count - 1);
            SetNavigationButtonActive(nextButton, Loop || currentPreviewIndex < itemsData.Count - 1);
            SetNavigationButtonActive(previousButton, Loop || currentPreviewIndex > 0);

            ResetElements();
            LoadAllPreviews();
        }

        public override MenuItem[] GetMenuItems()
        {
            MenuItem[] previews = null;
            if (previousPreviewElements != null && nextPreviewElements != null)
            {
                // The order is previous elements, then next elements, then the main element. The
                // extra elements are not included.
                previews = previousPreviewElements.Concat(nextPreviewElements.Concat(new MenuItem[] { mainPreviewElement })).ToArray();
            }
            return previews;
        }

        // This method is only public so that it can be accessible when using a button (without needing to pass in parameters from the inspector) or with the RandomElementPreviewerSelector class.
        public void MoveSelection(bool forward = true)
        {
            if (forward)
            {
                OnMoveForward();
            }
            else
            {
                OnMoveBackwards();
            }
        }
    }
}
