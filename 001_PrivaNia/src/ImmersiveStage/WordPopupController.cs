/*
 * Periodically shows a floating word at one of the word positions that are in view. While active,
 * Update counts the WordPopupData cooldown down. At zero, it picks a random visible position,
 * shows that position's word there with ShowAt, and can drop the position so it isn't reused.
 * ShowAt restarts one coroutine that raises the single shared popup, fades it in and out, and then
 * hides it; OnWordPopup reports each word shown. Nothing spawns until SetWordPositions supplies a
 * non-empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class WordPopupController : MonoBehaviour
    {
        [SerializeField]
        private WordPopup wordPopup;

        [SerializeField]
        private WordPopupData wordPopupData;

        [SerializeField]
        private bool removeAfterShowing;

        private List<WordPopupPosition> popupPositions;
        /// <summary>
        /// Set to the full cooldown in Start, so the first word appears one cooldown after
        /// Activate, not immediately.
        /// </summary>
        private float wordSpawnCounter;
        private Coroutine wordFadeRoutine;
        private bool isActive;

        public event Action<string> OnWordPopup;

        private void Start()
        {
            wordSpawnCounter = wordPopupData.wordSpawnCooldown;
        }

        private void Update()
        {
            if (popupPositions == null || popupPositions.Count == 0)
            {
                return;
            }

            WordSpawnRoutine();
        }

        public void SetWordPositions(Transform wordsParent)
        {
            // Takes only active WordPopupPosition components, including one on wordsParent itself.
            popupPositions = new List<WordPopupPosition>(wordsParent.GetComponentsInChildren<WordPopupPosition>());
        }

        public void SetWordPositions(List<WordPopupPosition> positions)
        {
            // Keeps the caller's list itself, so removals made under removeAfterShowing also
            // change that list.
            popupPositions = positions;
        }

        private void WordSpawnRoutine()
        {
            if (isActive)
            {
                // Time counts only while active; after Deactivate the remaining time is kept and
                // resumes on the next Activate.
                wordSpawnCounter -= Time.deltaTime;
            }

            if (wordSpawnCounter <= 0)
            {
                // The counter resets even if no position is visible, so an empty view waits a full
                // cooldown before the next try.
                wordSpawnCounter = wordPopupData.wordSpawnCooldown;
                SpawnWordAtRandomVisiblePosition();
            }
        }

        private void SpawnWordAtRandomVisiblePosition()
        {
            var visiblePopups = GetVisiblePopupPositions();

            if (visiblePopups.Count == 0)
            {
                return;
            }

            int selectedPosition = UnityEngine.Random.Range(0, visiblePopups.Count);
            var position = visiblePopups[selectedPosition];
            ShowAt(position.GetWord(), position.transform.position);

            if (removeAfterShowing)
            {
                // Each position then gives its word once; when the list is empty, Update stops
                // calling the spawn routine.
                popupPositions.Remove(position);
            }
        }

        private List<WordPopupPosition> GetVisiblePopupPositions()
        {
            var visiblePopups = new List<WordPopupPosition>();

            foreach (var position in popupPositions)
            {
                Vector3 posInScreen = Camera.main.WorldToViewportPoint(position.transform.position);

                // Only x and y are tested, strictly, so a point exactly on an edge (0 or 1) is
                // left out; z is not checked.
                if ((posInScreen.x > 0 && posInScreen.x < 1) &&
                    (posInScreen.y > 0 && posInScreen.y < 1))
                {
                    visiblePopups.Add(position);
                }
            }
            return visiblePopups;
        }

        public void Activate()
        {
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public bool IsActive()
        {
            return isActive;
        }

        public void ShowAt(string word, Vector3 worldPosition)
        {
            // There is one popup object, so a new word cuts off the previous word's fade and
            // reuses the popup.
            if (wordFadeRoutine != null)
            {
                StopCoroutine(wordFadeRoutine);
            }

            wordPopup.gameObject.SetActive(true);
            wordPopup.SetText(word);
            wordPopup.transform.position = worldPosition;
            OnWordPopup?.Invoke(word);

            wordFadeRoutine = StartCoroutine(WordFadeRoutine(wordPopupData.wordVisibilityDuration));
        }

        public void ShowAt(string word, float x, float y, float z)
        {
            ShowAt(word, new Vector3(x, y, z));
        }

        private IEnumerator WordFadeRoutine(float duration)
        {
            wordPopup.MakeTransparent();

            float fadeInStep = 1.0f / wordPopupData.wordFadeInDuration;
            float fadeOutStep = 1.0f / wordPopupData.wordFadeOutDuration;
            // Time counts down from duration: fading in runs during the first wordFadeInDuration
            // seconds and fading out during the last wordFadeOutDuration seconds. For example,
            // with duration 3, fade-in 0.5 and fade-out 1, alpha rises from 0 to 0.5 s, holds, and
            // then falls from 2 s to 3 s.
            float fadeInEndTimestamp = duration - wordPopupData.wordFadeInDuration;
            float fadeOutBeginTimestamp = wordPopupData.wordFadeOutDuration;

            while (duration > 0)
            {
                duration -= Time.deltaTime;

                wordPopup.transform.Translate(Vector3.up * wordPopupData.wordUpwardsSpeed * Time.deltaTime);

                if (duration > fadeInEndTimestamp)
                {
                    wordPopup.AddAlpha(fadeInStep * Time.deltaTime);
                }

                if (duration < fadeOutBeginTimestamp)
                {
                    wordPopup.SubstractAlpha(fadeOutStep * Time.deltaTime);
                }

                yield return null;
            }

            // A newer ShowAt stops this routine before it reaches this line, so only the latest
            // word hides the popup.
            wordPopup.gameObject.SetActive(false);
        }
    }
}
