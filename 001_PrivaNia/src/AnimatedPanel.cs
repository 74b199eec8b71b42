/*
 * Drives a panel's show and hide animations through Animator triggers and reports the end of each
 * by waiting out the matching clip's length on a coroutine. Initialize must run before Show or
 * Hide, because it caches the Animator and reads the clip durations that the wait uses. Only one
 * transition is tracked at a time. Starting a new one stops the running coroutine, so the earlier
 * onComplete never runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivaNia
{
    [RequireComponent(typeof(Animator))]
    public class AnimatedPanel : MonoBehaviour
    {
        [Header("Panel Animation Fields")]

        // Fields.
        [SerializeField]
        private bool deactivateOnHide = true;
        private Animator animator;
        private Coroutine transitionRoutine;
        private float showDuration;
        private float hideDuration;

        // Constants.
        private const string ShowPanelTriggerName = "Show";
        private const string HidePanelTriggerName = "Hide";

        // Accessors.
        public float ShowDuration { get { return showDuration; } }
        public float HideDuration { get { return hideDuration; } }
        public bool IsTransitioning { get { return transitionRoutine != null; } }

        // Public methods.
        public void Initialize()
        {
            animator = GetComponent<Animator>();

            // Clips are matched by substring of the trigger name, so a clip named, for example,
            // "PanelShow" counts. Array.Find returns the first match, and a missing clip leaves a
            // duration of 0, so the wait ends almost at once.
            AnimationClip showAnimClip = Array.Find(animator.runtimeAnimatorController.animationClips, clip => clip.name.Contains(ShowPanelTriggerName));
            AnimationClip hideAnimClip = Array.Find(animator.runtimeAnimatorController.animationClips, clip => clip.name.Contains(HidePanelTriggerName));

            showDuration = showAnimClip != null ? showAnimClip.length : 0f;
            hideDuration = hideAnimClip != null ? hideAnimClip.length : 0f;
        }
        private IEnumerator Transitioning(float transitionDuration, Action onComplete)
        {
            yield return new WaitForSeconds(transitionDuration);

            // Cleared before the callback, so IsTransitioning is already false inside onComplete,
            // and a Show or Hide called from it starts fresh instead of stopping itself.
            transitionRoutine = null;

            onComplete?.Invoke();
        }
        public void Show(Action onComplete = null)
        {
            if (IsTransitioning)
            {
                StopCoroutine(transitionRoutine);
            }

            // Activated first, because a coroutine cannot be started on an inactive GameObject and
            // the Animator does not run while inactive.
            gameObject.SetActive(true);
            animator.SetTrigger(ShowPanelTriggerName);

            transitionRoutine = StartCoroutine(Transitioning(showDuration, onComplete));
        }
        public void Hide(Action onComplete = null)
        {
            if (IsTransitioning)
            {
                StopCoroutine(transitionRoutine);
            }

            if (deactivateOnHide)
            {
                // The deactivation is appended to the caller's callback, so it runs after it, once
                // the hide clip's length has elapsed.
                onComplete += () => gameObject.SetActive(false);
            }

            animator.SetTrigger(HidePanelTriggerName);
            transitionRoutine = StartCoroutine(Transitioning(hideDuration, onComplete));
        }
    }
}
