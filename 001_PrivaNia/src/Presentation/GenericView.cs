/*
 * Base for screens that are driven by a data asset. Unity's Start calls ApplyData once, and
 * OnDestroy passes on to OnDestruction, so subclasses override those two hooks rather than the
 * Unity messages. The loading methods only raise events; whoever subscribes shows or hides the
 * loading UI.
 */
using System;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public abstract class GenericView : MonoBehaviour, IView
    {
        [Header("Camera")]
        [SerializeField] private Camera viewCamera;

        public event Action OnWaitingForLoadStarted;
        public event Action OnWaitingForLoadFinished;

        //Drawer methods

        protected abstract void ApplyData();

        //Default methods

        private void Start()
        {
            // Called once, at Start, so subclasses read their data asset here and not earlier.
            ApplyData();
        }

        private void OnDestroy() => OnDestruction();

        protected virtual void OnDestruction() { }

        //API methods

        public void SetActive(bool activate) => gameObject.SetActive(activate);

        /// <summary>
        /// No null check here: viewCamera must be assigned in every subclass that calls this.
        /// </summary>
        public void SetCameraActive(bool activate) => viewCamera.gameObject.SetActive(activate);

        /// <summary>
        /// Does nothing if no listener is attached.
        /// </summary>
        public void ShowLoading() => OnWaitingForLoadStarted?.Invoke();

        public void HideLoading() => OnWaitingForLoadFinished?.Invoke();
    }
}
