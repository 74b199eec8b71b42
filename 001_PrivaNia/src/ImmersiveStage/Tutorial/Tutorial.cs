/*
 * Treats each child object as one slide and shows them one at a time. Enabling the tutorial resets
 * it to the first slide. Advance hides the current slide and shows the next one; moving past the
 * last slide marks the shared state asset completed and returns false. TutorialControls drives it
 * through its name, its completion flag and that return value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class Tutorial : MonoBehaviour
    {
        [SerializeField]
        private string tutorialName;
        [SerializeField]
        private TutorialStateData stateData;

        private int currentIndex;

        private void OnEnable()
        {
            ResetSlides();
        }

        private void ResetSlides()
        {
            currentIndex = 0;

            // Every slide is hidden first, so reopening the tutorial starts from slide 0 wherever
            // it stopped before.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                }
            }

            if (transform.childCount > 0)
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }

        public string GetName()
        {
            return tutorialName;
        }

        public bool GetCompleted()
        {
            return stateData.Completed;
        }

        public bool Advance()
        {
            // Calling Advance after the end only marks completion again and returns false.
            if (currentIndex >= transform.childCount)
            {
                stateData.Completed = true;
                return false;
            }

            // With 3 slides, the moves 0→1 and 1→2 return true; the move 2→3 hides the last slide,
            // marks the tutorial completed and returns false.
            transform.GetChild(currentIndex).gameObject.SetActive(false);
            currentIndex++;

            if (currentIndex >= transform.childCount)
            {
                stateData.Completed = true;
                return false;
            }

            // Enabling a slide can run a ConditionalTutorialBalloonActivator on it, which calls
            // Advance again to skip that slide.
            transform.GetChild(currentIndex).gameObject.SetActive(true);
            return true;
        }
    }
}
