/*
 * Shows and hides two animated panels together, as coroutines that wait for the slower panel's
 * animation. Awake initializes both panels so that Show and Hide can be called later. Callers run
 * StartLoading or FinishLoading through StartCoroutine or yield on them, and can continue once the
 * transition has had time to finish.
 */
using System.Collections;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public class LoadingView : MonoBehaviour
    {
        [SerializeField]
        private AnimatedPanel loadingPanel;
        [SerializeField]
        private AnimatedPanel backgroundPanel;

        private void Awake()
        {
            // Both panels are initialized before any coroutine calls Show or Hide on them.
            loadingPanel.Initialize();
            backgroundPanel.Initialize();
        }
        public IEnumerator StartLoading()
        {
            // Waits for the longer animation; with show durations of 0.3 and 0.5 seconds the
            // coroutine waits 0.5 seconds.
            float maxDuration = Mathf.Max(loadingPanel.ShowDuration, backgroundPanel.ShowDuration);

            loadingPanel.Show();
            backgroundPanel.Show();

            yield return new WaitForSeconds(maxDuration);
        }

        public IEnumerator FinishLoading()
        {
            float maxDuration = Mathf.Max(loadingPanel.HideDuration, backgroundPanel.HideDuration);

            loadingPanel.Hide();
            backgroundPanel.Hide();

            yield return new WaitForSeconds(maxDuration);
        }

        /// <summary>
        /// Toggles the panels' GameObjects directly, with no animation; a coroutine that runs on an
        /// inactive panel would have nothing visible to animate.
        /// </summary>
        public void SetLoadingActive(bool activate)
        {
            loadingPanel.gameObject.SetActive(activate);
            backgroundPanel.gameObject.SetActive(activate);
        }
    }
}
