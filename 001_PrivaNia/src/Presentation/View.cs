/*
 * Generic base view for a multi-screen flow that owns a presenter. Start hides every screen and
 * then calls OnStart, and OnDestroy disposes the presenter before OnDestruction. ShowScreen treats
 * the enum S as an index into the screens array, with -1 meaning no screen. Initialize and
 * Finalize bracket the view's work, and Finalize reports its message through OnFinished. The
 * loading and reset methods only raise events for subscribers.
 */
using System;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public abstract class View<P, S, EM> : MonoBehaviour, ISpecificView
        where P : IDisposable
        where S : Enum
        where EM : Enum
    {
        [Header("Camera")]
        [SerializeField]
        protected Camera viewCamera;

        [Header("Screens")]
        [SerializeField]
        private GameObject[] screens;

        public event Action<Enum> OnFinished;
        public event Action OnOutputReset;

        public event Action OnWaitingForLoadStarted;
        public event Action OnWaitingForLoadFinished;

        /// <summary>
        /// Must be assigned before the object is destroyed, because OnDestroy calls Dispose on it.
        /// </summary>
        protected P presenter;
        /// <summary>
        /// Before ShowScreen is first called, this holds the enum's default value, whose integer
        /// form is 0.
        /// </summary>
        protected S currentScreenType;

        protected bool wasInitialized;

        private void Start()
        {
            // Screens are hidden before OnStart so that a subclass can show its first screen from
            // a known state.
            DeactivateAllScreens();
            OnStart();
        }

        private void OnDestroy()
        {
            presenter.Dispose();
            OnDestruction();
        }

        protected virtual void OnInitialize() { }
        protected virtual void OnFinalize() { }

        protected virtual void OnStart() { }
        protected virtual void OnDestruction() { }

        // Common methods

        private void DeactivateAllScreens()
        {
            for(int i = 0; i < screens.Length; i++)
                screens[i].SetActive(false);
        }

        // API methods

        public void ShowScreen(S screenType)
        {
            // Each enum value's integer must equal the index of its screen in the array; example:
            // moving from value 2 to value 0 hides screens[2] and shows screens[0].
            if(Convert.ToInt32(currentScreenType) != -1)
                screens[Convert.ToInt32(currentScreenType)].SetActive(false);

            currentScreenType = screenType;

            if(Convert.ToInt32(currentScreenType) != -1)
                screens[Convert.ToInt32(currentScreenType)].SetActive(true);
        }

        public void Initialize() 
        { 
            wasInitialized = true;
            OnInitialize();
        }

        /// <summary>
        /// OnFinalize runs before listeners hear OnFinished, and the message is passed to them as a
        /// plain Enum.
        /// </summary>
        public void Finalize(EM message)
        {
            OnFinalize();
            OnFinished?.Invoke(message);
        }

        public void ResetOutput() => OnOutputReset?.Invoke();

        public void SetActive(bool activate) => gameObject.SetActive(activate);

        public void SetCameraActive(bool activate)
        {
            // Unlike GenericView, this checks for a missing camera, so views without a camera are
            // allowed.
            if(viewCamera)
                viewCamera.gameObject.SetActive(activate);
        }
        public void ShowLoading() => OnWaitingForLoadStarted?.Invoke();

        public void HideLoading() => OnWaitingForLoadFinished?.Invoke();
    }
}
