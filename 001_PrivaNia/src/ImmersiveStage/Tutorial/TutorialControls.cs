/*
 * Runs one tutorial at a time, taken from Tutorial components on its direct children. Awake
 * collects and hides those tutorials and prepares a shared Next button. ActivateTutorial starts a
 * named tutorial when none is active and that tutorial isn't completed, and shows the button. Each
 * Next click advances the active tutorial. When Advance returns false, the tutorial and the button
 * are hidden, OnFinishTutorial reports the tutorial's name, and OnFinishAllTutorials fires if
 * every collected tutorial is completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialControls : MonoBehaviour
    {
        [SerializeField]
        private Button nextButton;

        private List<Tutorial> tutorials = new List<Tutorial>();
        private Tutorial activeTutorial;

        public event Action OnFinishAllTutorials;
        public event Action<string> OnFinishTutorial;

        private void Awake()
        {
            nextButton.onClick.AddListener(AdvanceCurrentTutorial);
            // Being the last sibling draws the button on top of the other UI under its parent.
            nextButton.transform.SetAsLastSibling();
            nextButton.gameObject.SetActive(false);

            // Only direct children are searched, and children without a Tutorial component are
            // skipped.
            for (int i = 0; i < transform.childCount; i++)
            {
                var tutorial = transform.GetChild(i).GetComponent<Tutorial>();
                if (tutorial != null)
                {
                    tutorials.Add(tutorial);
                }
            }

            foreach (var tutorial in tutorials)
            {
                tutorial.gameObject.SetActive(false);
            }

            // This fires inside Awake, so only handlers that are already subscribed receive it.
            if (AllTutorialsFinished())
            {
                OnFinishAllTutorials?.Invoke();
            }
        }

        private void OnDestroy()
        {
            nextButton.onClick.RemoveListener(AdvanceCurrentTutorial);
        }

        private void AdvanceCurrentTutorial()
        {
            if (activeTutorial == null)
            {
                return;
            }

            if (!activeTutorial.Advance())
            {
                nextButton.gameObject.SetActive(false);
                activeTutorial.gameObject.SetActive(false);
                // activeTutorial is cleared before the event fires, so handlers can call
                // ActivateTutorial at once to chain the next tutorial.
                string tutorialName = activeTutorial.GetName();
                activeTutorial = null;
                OnFinishTutorial?.Invoke(tutorialName);

                if (AllTutorialsFinished())
                {
                    OnFinishAllTutorials?.Invoke();
                }
            }
        }

        public bool AllTutorialsFinished()
        {
            // With no collected tutorials, TrueForAll returns true.
            return tutorials.TrueForAll((tutorial) =>
            {
                return tutorial.GetCompleted();
            });
        }

        public void ActivateTutorial(string tutorialName)
        {
            // Does nothing silently in four cases: a tutorial is already active, the name is
            // empty, the name is unknown, or the tutorial is already completed.
            if (activeTutorial != null)
            {
                return;
            }

            if (string.IsNullOrEmpty(tutorialName))
            {
                return;
            }

            Tutorial tutorial = tutorials.Find((t) =>
            {
                return t.GetName() == tutorialName;
            });

            if (tutorial == null)
            {
                return;
            }

            if (tutorial.GetCompleted())
            {
                return;
            }

            activeTutorial = tutorial;
            nextButton.gameObject.SetActive(true);
            tutorial.gameObject.SetActive(true);
        }

        public bool HasActiveTutorial()
        {
            if (activeTutorial != null)
            {
                return true;
            }

            return false;
        }
    }
}
