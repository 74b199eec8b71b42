/*
 * Loads UI views as additive scenes. LoadView and UnloadOverlayView only queue requests, and
 * Update starts the next queued load or overlay unload when none of that kind is running. A full
 * view unloads the current scene and unhooks its view's events. An overlay instead deactivates the
 * current view and keeps it in previousViewSceneData, and that view is restored when the overlay
 * is unloaded. After each load, the first IView that FindObjectsOfType returns becomes the current
 * view and is wired to the abstract handlers and to the loading screen, which lives in its own
 * scene loaded from Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using PrivaNia.Presentation;
using System;

namespace PrivaNia
{
    public abstract class UINavigationController : MonoBehaviour
    {
        #region Attributes
        #region Editor Exposed
        [Header("Loading Scene")]
        [SerializeField] private string loadingSceneName;
        #endregion Editor Exposed

        #region GameObjects
        private LoadingView loadingView;
        #endregion GameObjects

        #region Coroutines
        /// <summary>
        /// loadingScene and unloadingScene are cleared at the end of their coroutines and act as
        /// the busy flags that Update checks. The two screen coroutines let content-loading events
        /// cancel each other.
        /// </summary>
        private Coroutine loadingScene;
        private Coroutine unloadingScene;
        private Coroutine showingLoadingScreen;
        private Coroutine hidingLoadingScreen;
        #endregion Coroutines

        #region Queue
        /// <summary>
        /// Pairs a requested view with the callback that runs once its load or unload has finished.
        /// </summary>
        private struct ViewLoadData
        {
            public ViewSceneData viewSceneData;
            public Action onLoadingFinished;
        }

        private Queue<ViewLoadData> viewsLoadQueue = new Queue<ViewLoadData>();
        private Queue<ViewLoadData> overlayViewsUnloadQueue = new Queue<ViewLoadData>();
        #endregion
        #region States
        /// <summary>
        /// previousViewSceneData holds the view hidden under an overlay. nextViewSceneData is set
        /// only while a load runs and is read by OnLoadScene.
        /// </summary>
        protected ViewSceneData? currentViewSceneData;
        protected ViewSceneData? nextViewSceneData;
        protected ViewSceneData? previousViewSceneData;
        #endregion
        #endregion Attributes

        #region Unity Methods   
        void Awake()
        {
            // Until this finishes, loadingView is unset, and LoadingView skips the loading screen.
            StartCoroutine(InitializingLoadingView());
        }

        private void Start()
        {
            SceneManager.sceneLoaded += OnLoadScene;
            OnStart();
            LoadInitialView();
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnLoadScene;
            OnDestruction();
        }

        private void Update()
        {
            // The two queues are handled independently, so an overlay unload can run in the same
            // frames as a view load.
            if (viewsLoadQueue.Count > 0 && loadingScene == null)
            {
                ViewLoadData viewLoadData = viewsLoadQueue.Dequeue();
                loadingScene = StartCoroutine(LoadingView(viewLoadData.viewSceneData, viewLoadData.onLoadingFinished));
            }
            if (overlayViewsUnloadQueue.Count > 0 && unloadingScene == null)
            {
                ViewLoadData viewLoadData = overlayViewsUnloadQueue.Dequeue();
                unloadingScene = StartCoroutine(UnloadingOverlayView(viewLoadData.viewSceneData, viewLoadData.onLoadingFinished));
            }
            OnUpdate();
        }
        #endregion Unity Methods

        #region Methods

        #region Interface
        protected abstract void LoadInitialView();
        protected abstract void OnFinishView<T>(T endMessage) where T : Enum;
        protected abstract void OnThrowError(ErrorData errorData, string[] descriptionParams = null);
        protected abstract void OnThrowConfirmation(ConfirmationData confirmationData);
        #endregion

        #region View Loader Coroutines
        private IEnumerator InitializingLoadingView()
        {
            var loadOperation = SceneManager.LoadSceneAsync(loadingSceneName, LoadSceneMode.Additive);
            loadOperation.allowSceneActivation = false;

            // With allowSceneActivation false, Unity stops async loading progress at 0.9, so this
            // waits for the scene to be ready and then lets it activate.
            yield return new WaitUntil(() => loadOperation.progress >= 0.9f);

            loadOperation.allowSceneActivation = true;

            // Activation happens on a later frame, so the search waits until the loading scene's
            // objects are there.
            yield return new WaitUntil(() => loadOperation.isDone);

            loadingView = FindObjectOfType<LoadingView>();
            loadingView.SetLoadingActive(false);
        }

        private IEnumerator LoadingView(ViewSceneData viewSceneData, Action onFinished = null)
        {
            // Example: going from "Menu" to a non-overlay "Game" sets both flags true. An overlay
            // never unloads the scene beneath it, and an empty scene name loads nothing.
            string currentSceneName = currentViewSceneData?.sceneName;
            string newSceneName = viewSceneData.sceneName;
            bool shouldLoadScene = !string.IsNullOrEmpty(newSceneName);
            bool shouldUnloadScene = !viewSceneData.isOverlay && !string.IsNullOrEmpty(currentSceneName);

            nextViewSceneData = viewSceneData;

            if (viewSceneData.showLoadingOnEnter && loadingView)
            {
                showingLoadingScreen = StartCoroutine(ShowingLoadingScreen());
                yield return showingLoadingScreen;
            }

            if (!viewSceneData.isOverlay)
                FinalizeCurrentView();
            else
                DeactivatePreviousViewScene();

            // Behind the loading screen, the old scene is unloaded before the new one loads.
            // Without it, the new scene loads first and the old one is removed afterwards, so the
            // old scene stays until its replacement exists.
            if (viewSceneData.showLoadingOnEnter && shouldUnloadScene)
                yield return StartCoroutine(UnloadingScene(currentSceneName));
            else if (!viewSceneData.showLoadingOnEnter && shouldLoadScene)
                yield return StartCoroutine(LoadingScene(newSceneName));

            // The stored view is replaced later by InitializeNewView with the view actually found
            // in the loaded scenes.
            currentViewSceneData = viewSceneData;

            if (viewSceneData.showLoadingOnEnter && shouldLoadScene)
                yield return StartCoroutine(LoadingScene(newSceneName));
            else if (!viewSceneData.showLoadingOnEnter && shouldUnloadScene)
                yield return StartCoroutine(UnloadingScene(currentSceneName));

            if (viewSceneData.showLoadingOnEnter && loadingView)
            {
                hidingLoadingScreen = StartCoroutine(HidingLoadingScreen());
                yield return hidingLoadingScreen;
            }

            // Runs after the loading screen has finished hiding, so the new view's events are
            // hooked only from this point on.
            InitializeNewView();
            nextViewSceneData = null;

            // Clearing the busy flag lets Update start the next queued load on its next call.
            loadingScene = null;
            onFinished?.Invoke();
        }

        private IEnumerator UnloadingOverlayView(ViewSceneData viewSceneData, Action onFinished = null)
        {
            string currentSceneName = viewSceneData.sceneName;
            if (viewSceneData.isOverlay && !string.IsNullOrEmpty(currentSceneName))
                yield return StartCoroutine(UnloadingScene(currentSceneName));

            // Runs even when the scene name is empty, restoring whatever
            // DeactivatePreviousViewScene stored.
            ActivatePreviousViewScene();

            unloadingScene = null;
            onFinished?.Invoke();
        }

        private IEnumerator LoadingScene(string newSceneName)
        {
            var loadOperation = SceneManager.LoadSceneAsync(newSceneName, LoadSceneMode.Additive);
            yield return new WaitUntil(() => loadOperation.isDone);
        }

        private IEnumerator UnloadingScene(string currentSceneName)
        {
            var unloadOperation = SceneManager.UnloadSceneAsync(currentSceneName);
            yield return new WaitUntil(() => unloadOperation.isDone);
        }

        private IEnumerator ShowingLoadingScreen()
        {
            loadingView.SetLoadingActive(true);
            yield return StartCoroutine(loadingView.StartLoading());
            showingLoadingScreen = null;
        }

        private IEnumerator HidingLoadingScreen()
        {
            loadingView.SetLoadingActive(true);
            yield return StartCoroutine(loadingView.FinishLoading());

            hidingLoadingScreen = null;
        }

        /// <summary>
        /// Only one level is kept, so a second overlay loaded over a first stores the first overlay
        /// here, replacing the view beneath it.
        /// </summary>
        private void ActivatePreviousViewScene()
        {
            currentViewSceneData = previousViewSceneData;
            currentViewSceneData?.view.SetActive(true);
            previousViewSceneData = null;
        }

        private void DeactivatePreviousViewScene()
        {
            previousViewSceneData = currentViewSceneData;
            previousViewSceneData?.view.SetActive(false);
            currentViewSceneData = null;
        }
        #endregion

        #region Scene events
        private void OnLoadScene(Scene scene, LoadSceneMode loadSceneMode)
        {
            // Fires for every additive load, the loading scene included, and switches off the old
            // view's camera only while a non-overlay view is coming in. For overlays, current data
            // has already been cleared.
            if (currentViewSceneData?.view != null && nextViewSceneData.HasValue && !nextViewSceneData.Value.isOverlay)
                currentViewSceneData?.view.SetCameraActive(false);
        }
        #endregion

        #region View events
        private void InitializeNewView()
        {
            // FindObjectsOfType skips inactive objects, so a view hidden under an overlay is not
            // picked up. If several active views exist, the first one returned is used.
            var views = FindObjectsOfType<MonoBehaviour>().OfType<IView>();
            if (views == null || views.Count() <= 0)
                return;

            if (currentViewSceneData == null)
            {
                Debug.LogError("There is no current view set.", this.gameObject);
                return;
            }

            // ViewSceneData sits in a nullable, and Value returns a copy, so its view can't be set
            // in place. A rebuilt struct carrying the found view replaces it.
            currentViewSceneData = new ViewSceneData
            {
                sceneName = currentViewSceneData.Value.sceneName,
                showLoadingOnEnter = currentViewSceneData.Value.showLoadingOnEnter,
                isOverlay = currentViewSceneData.Value.isOverlay,
                view = views.ElementAt(0),
            };

            var view = currentViewSceneData?.view;
            var dialogView = currentViewSceneData?.view as ISpecificView;
            var throwErrorView = currentViewSceneData?.view as IThrowErrorView;
            var throwConfirmationView = currentViewSceneData?.view as IThrowConfirmationView;

            // Every subscription made here must be matched by a removal in FinalizeCurrentView, or
            // a replaced view would keep calling this controller.
            view.OnWaitingForLoadStarted += OnLoadContentStart;
            view.OnWaitingForLoadFinished += OnLoadContentFinish;

            if (dialogView != null)
            {
                // OnFinished is hooked before Initialize, so a finish raised during initialisation
                // still reaches OnFinishView.
                dialogView.OnFinished += OnFinishView;
                dialogView.Initialize();
            }

            if (throwErrorView != null)
            {
                throwErrorView.OnErrorThrown += OnThrowError;
            }

            if (throwConfirmationView != null)
            {
                throwConfirmationView.OnConfirmationThrown += OnThrowConfirmation;
            }
        }

        private void FinalizeCurrentView()
        {
            // Overlay loads do not call this, so the view hidden under an overlay stays subscribed
            // while the overlay is up.
            if (currentViewSceneData?.view != null)
            {
                var view = currentViewSceneData?.view;
                var dialogView = currentViewSceneData?.view as ISpecificView;
                var throwErrorView = currentViewSceneData?.view as IThrowErrorView;
                var throwConfirmationView = currentViewSceneData?.view as IThrowConfirmationView;

                view.OnWaitingForLoadStarted -= OnLoadContentStart;
                view.OnWaitingForLoadFinished -= OnLoadContentFinish;

                if (dialogView != null)
                    dialogView.OnFinished -= OnFinishView;

                if (throwErrorView != null)
                {
                    throwErrorView.OnErrorThrown -= OnThrowError;
                }

                if (throwConfirmationView != null)
                {
                    throwConfirmationView.OnConfirmationThrown -= OnThrowConfirmation;
                }
            }
        }
        #endregion

        #region Loading events
        private void OnLoadContentStart()
        {
            // A repeated start while showing is ignored. A start during hiding cancels the hide
            // and shows instead, and OnLoadContentFinish mirrors this.
            if (showingLoadingScreen != null) return;

            if (hidingLoadingScreen != null)
            {
                StopCoroutine(hidingLoadingScreen);
                hidingLoadingScreen = null;
            }

            showingLoadingScreen = StartCoroutine(ShowingLoadingScreen());
        }

        private void OnLoadContentFinish()
        {
            if (hidingLoadingScreen != null) return;

            if (showingLoadingScreen != null)
            {
                StopCoroutine(showingLoadingScreen);
                showingLoadingScreen = null;
            }

            hidingLoadingScreen = StartCoroutine(HidingLoadingScreen());
        }
        #endregion

        protected virtual void OnStart()
        {

        }

        protected virtual void OnDestruction()
        {

        }

        protected virtual void OnUpdate()
        {

        }

        protected void LoadView(ViewSceneData viewSceneData, Action onLoaded = null)
        {
            // Requests run in call order, one at a time, each starting on the first Update after
            // the previous load has finished.
            viewsLoadQueue.Enqueue(new ViewLoadData { viewSceneData = viewSceneData, onLoadingFinished = onLoaded });
        }

        protected void UnloadOverlayView(ViewSceneData viewSceneData, Action onUnloaded = null)
        {
            // Only overlays use this queue; a full view is replaced by loading another view with
            // LoadView.
            if (!viewSceneData.isOverlay)
            {
                Debug.LogWarning("Cannot unload a view that is not configured as 'Is Overlay'.", this.gameObject);
                return;
            }

            overlayViewsUnloadQueue.Enqueue(new ViewLoadData { viewSceneData = viewSceneData, onLoadingFinished = onUnloaded });
        }
        #endregion Methods
    }
}
