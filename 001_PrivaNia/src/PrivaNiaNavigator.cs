/*
 * Drives the app's screen flow as a state machine over a stack of visited views. When a view
 * finishes, OnFinishView reads the view on top of navigationHistory and converts the generic end
 * message to that view's own enum by member name. It then hands the message to a per-view handler,
 * which does one of three things: pushes a new view, pops back one or more views, or enters a flow
 * state (authentication, main menu, a creation stage or an immersive stage) that picks the next
 * view. currentState lets the same message lead to different views depending on the phase. Video,
 * error and confirmation screens are loaded from shared data objects that the navigator fills in
 * first, and they are never pushed onto the history, so their buttons continue the flow through
 * stored delegates. Quit requests from the platform or the Escape key are held back and turned
 * into a confirmation.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.Events;
using PrivaNia.Audio;

namespace PrivaNia
{
    /// <summary>
    /// Overrides the hooks of UINavigationController. Every ViewKind passed to LoadView must have
    /// an entry in navigationData.viewScenesData, because both the forward and the backward paths
    /// look scenes up there by kind.
    /// </summary>
    public class PrivaNiaNavigator : UINavigationController
    {
        /// <summary>
        /// Supplies the scene for each ViewKind plus the error, video and confirmation scenes,
        /// which are loaded by scene data directly rather than by kind.
        /// </summary>
        [Header("Navigation Data")]
        [SerializeField] private PrivaNiaNavigationData navigationData = null;
        
        /// <summary>
        /// Shared instances overwritten on each request. Callers' data is copied into them field by
        /// field, so the assets passed in by callers keep their own button actions and only these
        /// shared objects get the navigator's wrapped delegates.
        /// </summary>
        [Header("Generic Data")]
        [SerializeField] private VideoData videoData = null;
        [SerializeField] private ErrorData errorData = null;
        [SerializeField] private ConfirmationData confirmationData = null;

        /// <summary>
        /// One video per flow step: after registration, before AddCharacter, before
        /// CharacterSheets, and before entering the second and third stages.
        /// </summary>
        [Header("Videos' Data")]
        [SerializeField] private VideoData firstTimeVideoData = null;
        [SerializeField] private VideoData firstStageVideoData = null;
        [SerializeField] private VideoData charactersVideoData = null;
        [SerializeField] private VideoData secondStageVideoData = null;
        [SerializeField] private VideoData thirdStageVideoData = null;

        /// <summary>
        /// Its accept action is wired to QuitApplication in OnStart and cleared in OnDestruction,
        /// so it only quits while this navigator is alive.
        /// </summary>
        [Header("Confirmations' Data")]
        [SerializeField] private ConfirmationData quitConfirmationData = null;

        // Flow control.
        private enum FlowState { Auth, MainMenu, FirstStage, SecondStage, ThirdStage, FirstImmersiveStage , SecondImmersiveStage, ThirdImmersiveStage };
        /// <summary>
        /// Written only by the Enter...State methods. Several finish handlers read it to send the
        /// same message to different views, for example CharacterSheets.Continued going forward in
        /// FirstStage but back in an immersive state.
        /// </summary>
        private FlowState currentState;
        /// <summary>
        /// The top entry is the view currently shown. Only LoadView(ViewKind) pushes,
        /// LoadPreviousView pops, and EnterAuthenticationState clears it.
        /// </summary>
        private Stack<ViewKind> navigationHistory = new Stack<ViewKind>();

        /* ********
         * ***** CORE BEHAVIOUR
         * ******** */

        protected override void OnStart()
        {
            // Every platform quit request now passes through OnWantsToQuitApp. Because that
            // handler returns false, the quit is cancelled until the user confirms.
            Application.wantsToQuit += OnWantsToQuitApp;
            // Setting the action here means LoadConfirmationView can later wrap it, so accepting
            // the quit dialog first unloads the overlay and then quits.
            quitConfirmationData.acceptAction = QuitApplication;
        }

        protected override void OnDestruction()
        {
            // Unsubscribes so a destroyed navigator no longer blocks or handles quit requests.
            Application.wantsToQuit -= OnWantsToQuitApp;
            quitConfirmationData.acceptAction = null;
        }

        protected override void OnUpdate()
        {
            // Escape follows the same path as a platform quit request, so it opens the quit
            // confirmation instead of leaving immediately.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnWantsToQuitApp();
            }
        }

        protected override void LoadInitialView()
        {
            // Starts from a cleared history with Login as its only entry. OnFinishView can then
            // always peek a view from the first finish onward.
            EnterAuthenticationState();
        }

        protected override void OnFinishView<T>(T endMessage)
        {
            // Dispatches on the view on top of the history, which is the one that just ended.
            // Video, error and confirmation scenes are never pushed, so they never appear here.
            switch (navigationHistory.Peek())
            {
                // A NONE entry only reaches the stack if something pushes it; finishing it causes
                // no navigation.
                case ViewKind.NONE:
                    // Do nothing.
                    break;

                case ViewKind.Login:
                    // The generic message is matched to LoginEndMessage by member name. For
                    // example, a value whose name is LoggedIn becomes LoginEndMessage.LoggedIn,
                    // while a name missing from the target enum makes Enum.Parse throw.
                    OnFinishLogin(GetSpecificMessageType<LoginEndMessage>(endMessage));
                    break;

                case ViewKind.Navigation:
                    OnFinishNavigation(GetSpecificMessageType<NavigationEndMessage>(endMessage));
                    break;

                case ViewKind.StoryStarter:
                    OnFinishStoryStarter(GetSpecificMessageType<StoryStarterEndMessage>(endMessage));
                    break;

                case ViewKind.StoryNamer:
                    OnFinishStoryNamer(GetSpecificMessageType<StoryNamerEndMessage>(endMessage));
                    break;

                case ViewKind.AddCharacter:
                    OnFinishAddCharacter(GetSpecificMessageType<AddCharacterEndMessage>(endMessage));
                    break;

                case ViewKind.CharacterEditor:
                    OnFinishCharacterEditor(GetSpecificMessageType<CharacterEditorEndMessage>(endMessage));
                    break;

                case ViewKind.CharacterSheets:
                    OnFinishCharacterSheets(GetSpecificMessageType<CharacterSheetsEndMessage>(endMessage));
                    break;

                case ViewKind.ScenarioCatalog:
                    OnFinishScenarioCatalog(GetSpecificMessageType<ScenarioCatalogEndMessage>(endMessage));
                    break;

                case ViewKind.ImmersiveStage:
                    OnFinishImmersiveStage(GetSpecificMessageType<ImmersiveStageEndMessage>(endMessage));
                    break;

                case ViewKind.ElementCatalog:
                    OnFinishElementCatalog(GetSpecificMessageType<ElementCatalogEndMessage>(endMessage));
                    break;

                case ViewKind.MusicCatalog:
                    OnFinishMusicCatalog(GetSpecificMessageType<MusicCatalogEndMessage>(endMessage));
                    break;

                case ViewKind.ActivityFullDetails:
                    OnFinishActivityFullDetails(GetSpecificMessageType<ActivityFullDetailsEndMessage>(endMessage));
                    break;

                case ViewKind.Achievements:
                    OnFinishAchievements(GetSpecificMessageType<AchievementsEndMessage>(endMessage));
                    break;

                case ViewKind.Help:
                    OnFinishHelp(GetSpecificMessageType<HelpEndMessage>(endMessage));
                    break;

                case ViewKind.StageSummary:
                    OnFinishStageSummary(GetSpecificMessageType<StageSummaryEndMessage>(endMessage));
                    break;

                case ViewKind.StorySummary:
                    OnFinishStorySummary(GetSpecificMessageType<StorySummaryEndMessage>(endMessage));
                    break;

                case ViewKind.StoryChanges:
                    OnFinishStoryChanges(GetSpecificMessageType<StoryChangesEndMessage>(endMessage));
                    break;

                case ViewKind.StoryEnd:
                    OnFinishStoryEnd(GetSpecificMessageType<StoryEndEndMessage>(endMessage));
                    break;
                
                case ViewKind.StoryPublish:
                    OnFinishStoryPublish(GetSpecificMessageType<StoryPublishEndMessage>(endMessage));
                    break;
                
                case ViewKind.ExportTool:
                    OnFinishExportTool(GetSpecificMessageType<ExportToolEndMessage>(endMessage));
                    break;

                // Any view kind not listed ends without navigation, leaving the current scene in
                // place.
                default:
                    break;
            }
        }

        protected override void OnThrowError(ErrorData errorData, string[] descriptionParams = null)
        {
            // Capture current scene.
            ViewSceneData currentScene = currentViewSceneData.Value;

            // Copies the request into the shared errorData instead of passing it on. The caller's
            // ErrorData keeps its own button actions, while the shared one receives delegates
            // bound to this navigation.
            this.errorData.image = errorData.image;
            this.errorData.title = errorData.title;
            // With parameters, the description is a format template. A template containing {0} and
            // a single parameter "x" yields the text with "x" in place of {0}.
            this.errorData.description = (descriptionParams != null) ? string.Format(errorData.description, descriptionParams) : errorData.description;
            this.errorData.errorOptions = errorData.errorOptions;

            // Only the buttons the chosen option enables get their text and action here; the
            // fields for a disabled button are left as they were.
            if (errorData.errorOptions == ErrorOptions.PositiveOnly ||
                errorData.errorOptions == ErrorOptions.Both)
            {
                this.errorData.positiveButtonText = errorData.positiveButtonText;
                // Reloads the scene captured before the error scene was loaded, so the positive
                // button returns the user to the screen that raised the error.
                this.errorData.positiveButtonAction = delegate
                {
                    // Load the captured scene.
                    LoadView(currentScene);
                };
            }

            if (errorData.errorOptions == ErrorOptions.NegativeOnly ||
                errorData.errorOptions == ErrorOptions.Both)
            {
                this.errorData.negativeButtonText = errorData.negativeButtonText;
                // The negative button goes back through the history instead of reloading the
                // captured scene.
                this.errorData.negativeButtonAction = LoadPreviousView;
            }

            // Loaded by scene data, so the error scene is never pushed onto navigationHistory and
            // the view beneath stays on top for OnFinishView.
            LoadView(navigationData.errorSceneData);
        }

        protected override void OnThrowConfirmation(ConfirmationData confirmationData)
        {
            // Confirmations requested from elsewhere reuse the same shared data and overlay as the
            // quit dialog.
            LoadConfirmationView(confirmationData);
        }

        private bool OnWantsToQuitApp()
        {
            // Skips opening the dialog when the confirmation scene is already the current scene.
            // Pressing Escape repeatedly therefore does not load the overlay again.
            if (!(currentViewSceneData.HasValue && (currentViewSceneData.Value.sceneName == navigationData.confirmationSceneData.sceneName)))
            {
                LoadConfirmationView(quitConfirmationData);
            }

            // Always false, which cancels the platform's quit. The only way out is
            // QuitApplication, which unsubscribes first.
            return false;
        }

        private void QuitApplication()
        {
            // Unsubscribing before Application.Quit is required: otherwise this handler would run
            // again, return false and cancel the very quit it was asked to do.
            Application.wantsToQuit -= OnWantsToQuitApp;
            Application.Quit();
        }

        /* ********
         * ***** HELPERS
         * ******** */

        private T GetSpecificMessageType<T>(Enum message) where T : Enum
        {
            // Converts between enums by member name, not by numeric value. Two enums that list the
            // same names in different orders still map correctly, as long as the target has a
            // member with that name.
            return (T)Enum.Parse(typeof(T), message.ToString());
        }

        /// <summary>
        /// The only method that pushes onto the history. Every forward step by ViewKind therefore
        /// records where a later Returned should go back to.
        /// </summary>
        private void LoadView(ViewKind viewKind)
        {
            // Push on to stack whatever we are navigating to.
            navigationHistory.Push(viewKind);
            // Navigate.
            LoadView(navigationData.viewScenesData[viewKind]);
        }

        /// <summary>
        /// Pops previousCount entries and reloads the view then on top without pushing it again.
        /// For example, with [Login, Navigation, StoryStarter] and previousCount 1, StoryStarter is
        /// popped and Navigation is loaded and stays on top exactly once.
        /// </summary>
        private void LoadPreviousView(int previousCount)
        {
            // Requires at least one entry to remain after popping. With [Login, Navigation] and
            // previousCount 2, the method only logs a warning and the current scene stays.
            if (navigationHistory.Count <= previousCount)
            {
                Debug.LogWarning($"Cannot load {previousCount} previous views since there is/are only {navigationHistory.Count} left at the stack.", gameObject);
                return;
            }

            // Pop out 'number of unions from the past' items from the stack.
            for (int i = 0; i < previousCount; ++i)
            {
                // Popped entries are discarded. Going forward again later pushes fresh entries.
                navigationHistory.Pop();
            }

            // Then now, peek. Do not pop out the current location (since we are staying there).
            LoadView(navigationData.viewScenesData[navigationHistory.Peek()]);
        }

        /// <summary>
        /// Default single step back, used by most Returned messages and as the negative action of
        /// errors.
        /// </summary>
        private void LoadPreviousView()
        {
            LoadPreviousView(1);
        }

        /// <summary>
        /// Because the video scene is not pushed, its button pushes nextViewKind directly above the
        /// view that came before the video. For example, StoryNamer, then the video, then
        /// AddCharacter leaves AddCharacter over StoryNamer, so AddCharacter.Returned goes back to
        /// StoryNamer.
        /// </summary>
        private void LoadVideoView(VideoData videoData, ViewKind nextViewKind)
        {
            // The shared videoData receives a copy, so the per-step assets are never given the
            // navigator's button action.
            this.videoData.CopyDataFrom(videoData);

            // When the next view has no scene name configured, no button action is assigned here.
            if (!string.IsNullOrEmpty(navigationData.viewScenesData[nextViewKind].sceneName))
            {
                this.videoData.buttonAction = delegate { LoadView(nextViewKind); };
            }

            // Loaded by scene data, so the history is untouched until the button is pressed.
            LoadView(navigationData.videoSceneData);
        }

        /// <summary>
        /// Variant for continuations that must run flow-state logic instead of loading a single
        /// view. The action runs only when the video's button is pressed, so any state change it
        /// makes happens after the video.
        /// </summary>
        private void LoadVideoView(VideoData videoData, Action continueAction)
        {
            this.videoData.CopyDataFrom(videoData);
            // Null-conditional invoke: a null continueAction makes the button do nothing.
            this.videoData.buttonAction = delegate { continueAction?.Invoke(); };

            LoadView(navigationData.videoSceneData);
        }

        /// <summary>
        /// Copies the texts into the shared confirmationData and wraps both buttons so that the
        /// overlay is unloaded before the caller's own action runs.
        /// </summary>
        private void LoadConfirmationView(ConfirmationData confirmationData)
        {
            this.confirmationData.title = confirmationData.title;
            this.confirmationData.description = confirmationData.description;
            this.confirmationData.acceptText = confirmationData.acceptText;
            this.confirmationData.cancelText = confirmationData.cancelText;
            // The lambdas read the caller's confirmationData at click time, not a copy taken now.
            // For the quit dialog this resolves to QuitApplication, as set in OnStart.
            this.confirmationData.acceptAction = delegate
            {
                // The accept action is passed to UnloadOverlayView as a callback, so it runs with
                // the overlay already being removed rather than before it.
                UnloadOverlayView(navigationData.confirmationSceneData, () => confirmationData.acceptAction?.Invoke());
            };
            this.confirmationData.cancelAction = delegate
            {
                UnloadOverlayView(navigationData.confirmationSceneData, () => confirmationData.cancelAction?.Invoke());
            };

            // Loaded by scene data and never pushed, so the view beneath remains the top of the
            // history while the dialog is shown.
            LoadView(navigationData.confirmationSceneData);
        }

        /* ********
         * ***** STATES
         * ******** */

        private void EnterAuthenticationState()
        {
            // Authentication is the root of the flow; no other state leads back into it in this
            // class.
            currentState = FlowState.Auth;

            // You can restart the history since there is no turning back from here.
            navigationHistory.Clear();
            
            // After the Clear above, Login becomes the bottom entry, so LoadPreviousView can never
            // pop below it.
            LoadView(ViewKind.Login);
        }

        /// <summary>
        /// Entered after login, and again whenever a story flow exits.
        /// </summary>
        private void EnterMainMenuState(bool firstTimeUse = false)
        {
            currentState = FlowState.MainMenu;
            
            // The history is not cleared here, so entries from earlier flows stay beneath
            // Navigation.
            if (!firstTimeUse)
            {
                LoadView(ViewKind.Navigation);
                return;
            }
            
            // First-time users see the introduction video and then go straight to StoryStarter;
            // Navigation is not pushed on this path.
            LoadVideoView(firstTimeVideoData, ViewKind.StoryStarter);
        }

        /// <summary>
        /// Maps a stage index to its stage state and starting view. isLoadingFromBeginning false
        /// means going back to where the stage was before the immersive stage, not starting it
        /// over.
        /// </summary>
        private void EnterStageState(int stageIndex, bool isLoadingFromBeginning = true)
        {
            // Stays NONE when the stage is not loaded from the beginning or the index is outside 0
            // to 2, which selects the going-back branch below.
            ViewKind viewKind = ViewKind.NONE;
            
            switch (stageIndex)
            {
                // The first stage opens on StoryNamer, where the new story gets its name.
                case 0:
                    currentState = FlowState.FirstStage;

                    if (isLoadingFromBeginning)
                    {  
                        viewKind = ViewKind.StoryNamer;
                    }
                    
                    break;

                // The second and third stages both open on StoryChanges; currentState is what
                // tells them apart later.
                case 1:
                    currentState = FlowState.SecondStage;

                    if (isLoadingFromBeginning)
                    {
                        viewKind = ViewKind.StoryChanges;
                    }
                    
                    break;

                case 2:
                    currentState = FlowState.ThirdStage;

                    if (isLoadingFromBeginning)
                    {
                        viewKind = ViewKind.StoryChanges;
                    }
                    
                    break;
            }
            
            // NONE is used only as a marker here and is never pushed by this method.
            if (viewKind != ViewKind.NONE)
            {
                LoadView(viewKind);
                return;
            }
            
            // Used when returning from the immersive stage. For example, with [..., StoryChanges,
            // ImmersiveStage] in SecondImmersiveStage, ImmersiveStage is popped and StoryChanges
            // is shown again under SecondStage.
            LoadPreviousView();
        }

        /// <summary>
        /// Sets the immersive state for the index; an index outside 0 to 2 leaves currentState
        /// unchanged. ImmersiveStage is pushed in every case.
        /// </summary>
        private void EnterImmersiveStageState(int stageIndex)
        {
            switch (stageIndex)
            {
                case 0:
                    currentState = FlowState.FirstImmersiveStage;
                    break;

                case 1:
                    currentState = FlowState.SecondImmersiveStage;
                    break;

                case 2:
                    currentState = FlowState.ThirdImmersiveStage;
                    break;
            }

            // One ViewKind serves all three immersive stages; handlers tell them apart only
            // through currentState.
            LoadView(ViewKind.ImmersiveStage);
        }

        /* ********
         * ***** VIEW FLOWCONTROL
         * ******** */

        private void OnFinishLogin(LoginEndMessage message)
        {
            // Both outcomes enter the main menu state; only the first-time flag differs.
            switch (message)
            {
                // A newly registered user gets the first-time video and then StoryStarter instead
                // of Navigation.
                case LoginEndMessage.Registered:
                    // Load video, pass function.
                    EnterMainMenuState(true);
                    break;

                case LoginEndMessage.LoggedIn:
                    EnterMainMenuState();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Routes every main menu choice. Editing an existing stage jumps straight into an
        /// immersive state without passing through its stage state.
        /// </summary>
        private void OnFinishNavigation(NavigationEndMessage message)
        {
            switch (message)
            {
                case NavigationEndMessage.StartedNewStory:
                    // Load StoryStarter. We cannot enter any Stage state since we have not assign neither a name nor a id to the raw story data. That's done in StoryStarter.
                    LoadView(ViewKind.StoryStarter);
                    break;

                // Resuming an interrupted story also goes through StoryStarter, the same as
                // starting a new one.
                case NavigationEndMessage.ContinuedInterruptedStory:
                    LoadView(ViewKind.StoryStarter);
                    break;
                
                // Sets FirstImmersiveStage directly, so a later ImmersiveStage.Returned maps to
                // stage 0 and goes back one view to Navigation.
                case NavigationEndMessage.EditedExistingStoryFirstStage:
                    EnterImmersiveStageState(0);
                    break;
                case NavigationEndMessage.EditedExistingStorySecondStage:
                    EnterImmersiveStageState(1);
                    break;
                case NavigationEndMessage.EditedExistingStoryThirdStage:
                    EnterImmersiveStageState(2);
                    break;
                
                // Resuming a stage starts it from its opening view, because isLoadingFromBeginning
                // defaults to true.
                case NavigationEndMessage.ContinuedFromFirstStage:
                    EnterStageState(0);
                    break;
                
                case NavigationEndMessage.ContinuedFromSecondStage:
                    EnterStageState(1);
                    break;
                
                case NavigationEndMessage.ContinuedFromThirdStage:
                    EnterStageState(2);
                    break;
                
                // A completed story skips the stages and opens the end view.
                case NavigationEndMessage.ContinuedCompletedStory:
                    LoadView(ViewKind.StoryEnd);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Starting a new story is the only path shown that moves from StoryStarter into the first
        /// stage.
        /// </summary>
        private void OnFinishStoryStarter(StoryStarterEndMessage message)
        {
            switch (message)
            {
                // Enters FirstStage and pushes StoryNamer on top of StoryStarter.
                case StoryStarterEndMessage.StartedNewStory:
                    EnterStageState(0);
                    break;

                case StoryStarterEndMessage.Returned:
                    // Returns directly to Main Menu State.
                    EnterMainMenuState();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// After naming, the first-stage video plays and then AddCharacter opens.
        /// </summary>
        private void OnFinishStoryNamer(StoryNamerEndMessage message)
        {
            switch (message)
            {
                case StoryNamerEndMessage.Continued:
                    // AddCharacter will sit directly above StoryNamer, since the video is not
                    // pushed.
                    LoadVideoView(firstStageVideoData, ViewKind.AddCharacter);
                    break;

                case StoryNamerEndMessage.Returned:
                    // Returns directly to Main Menu State.
                    EnterMainMenuState();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Hub for creating characters in the first stage; the editor opens from here and comes
        /// back here.
        /// </summary>
        private void OnFinishAddCharacter(AddCharacterEndMessage message)
        {
            switch (message)
            {
                case AddCharacterEndMessage.Continued:
                    // CharacterSheets ends up directly above AddCharacter, so its Returned comes
                    // back here.
                    LoadVideoView(charactersVideoData, ViewKind.CharacterSheets);
                    break;

                // Pushes CharacterEditor above AddCharacter. In FirstStage, the editor's
                // AddedCharacter then pops back here.
                case AddCharacterEndMessage.SelectedCharacterSlot:
                    LoadView(ViewKind.CharacterEditor);
                    break;

                case AddCharacterEndMessage.Returned:
                    LoadPreviousView();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Outcome depends on currentState: in FirstStage the editor returns to its caller,
        /// otherwise a new or incomplete character leads to the sheets.
        /// </summary>
        private void OnFinishCharacterEditor(CharacterEditorEndMessage message)
        {
            switch (message)
            {
                // Both messages share the state-based routing below.
                case CharacterEditorEndMessage.AddedCharacter:
                case CharacterEditorEndMessage.EditedIncompleteCharacter:
                    // Not doing nothing in case CharacterEditorEndMessage.EditedCompleteCharacter cause this case belongs to the 'show sheets' feature.
                    switch (currentState)
                    {
                        // Goes back one view, normally to AddCharacter, which pushed the editor.
                        case FlowState.FirstStage:
                            // When adding a new character, go back to the previous view cause new character was added.
                            LoadPreviousView();
                            break;
                        
                        // There is no need to cover the Second and Third immersive state since these cannot be accessed from Character Editor view.
                        
                        default:
                            // Pushes CharacterSheets above the editor. Leaving the sheets with
                            // ContinuedFromSingleSheet then pops both, returning to the view that
                            // opened the editor.
                            LoadView(ViewKind.CharacterSheets);
                            break;
                    }
                    break;

                // Both messages leave the editor by going back one view, whatever the state.
                case CharacterEditorEndMessage.Returned:
                case CharacterEditorEndMessage.EditedCompleteCharacter:
                    LoadPreviousView();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Continued moves on in the creation flow but goes back inside immersive stages; other
        /// states take no action for Continued.
        /// </summary>
        private void OnFinishCharacterSheets(CharacterSheetsEndMessage message)
        {
            switch (message)
            {
                case CharacterSheetsEndMessage.Continued:
                    switch (currentState)
                    {
                        // In the first stage, the sheets lead on to picking a scenario.
                        case FlowState.FirstStage:
                            LoadView(ViewKind.ScenarioCatalog);
                            break;
                        
                        // Inside immersive stages the sheets were opened from ImmersiveStage, so
                        // going back one view returns there.
                        case FlowState.FirstImmersiveStage:
                        case FlowState.SecondImmersiveStage:
                        case FlowState.ThirdImmersiveStage:
                            LoadPreviousView();
                            break;
                        
                        // Includes SecondStage and ThirdStage, where Continued causes no
                        // navigation.
                        default:
                            break;
                    }
                    break;
                
                // Pops two views. For example, [..., ImmersiveStage, CharacterEditor,
                // CharacterSheets] returns to ImmersiveStage, skipping the editor that pushed the
                // sheets.
                case CharacterSheetsEndMessage.ContinuedFromSingleSheet:
                    LoadPreviousView(2);
                    break;

                case CharacterSheetsEndMessage.Returned:
                    LoadPreviousView();
                    break;

                default:
                    break;
            }
        }
        
        /// <summary>
        /// Choosing a scenario enters the first immersive stage only during first-stage creation;
        /// everywhere else it returns to the caller.
        /// </summary>
        private void OnFinishScenarioCatalog(ScenarioCatalogEndMessage message)
        {
            switch (message)
            {
                case ScenarioCatalogEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                case ScenarioCatalogEndMessage.SelectedScenario:
                    switch (currentState)
                    {
                        // The first stage moves from the scenario pick into the immersive stage,
                        // pushing ImmersiveStage above ScenarioCatalog.
                        case FlowState.FirstStage:
                            EnterImmersiveStageState(0);
                            break;
                        
                        // In these states the catalog was opened from StoryChanges or
                        // ImmersiveStage, so the choice returns one view to that caller.
                        case FlowState.SecondStage:
                        case FlowState.ThirdStage:
                        case FlowState.FirstImmersiveStage:
                        case FlowState.SecondImmersiveStage:
                        case FlowState.ThirdImmersiveStage:
                            LoadPreviousView();
                            break;
                        
                        default:
                            break;
                    }
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Most choices push a tool view above ImmersiveStage, and each of those views goes back
        /// one view when it finishes.
        /// </summary>
        private void OnFinishImmersiveStage(ImmersiveStageEndMessage message)
        {
            switch (message)
            {
                case ImmersiveStageEndMessage.SelectedChangeScenario:
                    LoadView(ViewKind.ScenarioCatalog);
                    break;
                
                case ImmersiveStageEndMessage.SelectedAddMusic:
                    LoadView(ViewKind.MusicCatalog);
                    break;
                
                case ImmersiveStageEndMessage.SelectedAddElement:
                    LoadView(ViewKind.ElementCatalog);
                    break;
                
                // Adding and editing a character both open the same editor; the editor's own end
                // message later decides where to go.
                case ImmersiveStageEndMessage.SelectedAddCharacter:
                    LoadView(ViewKind.CharacterEditor);
                    break;
                
                case ImmersiveStageEndMessage.SelectedEditCharacter:
                    LoadView(ViewKind.CharacterEditor);
                    break;
                
                case ImmersiveStageEndMessage.SelectedShowCharactersSheets:
                    LoadView(ViewKind.CharacterSheets);
                    break;
                
                case ImmersiveStageEndMessage.SelectedShowActivity:
                    LoadView(ViewKind.ActivityFullDetails);
                    break;
                
                case ImmersiveStageEndMessage.SelectedShowAchievements:
                    LoadView(ViewKind.Achievements);
                    break;
                
                case ImmersiveStageEndMessage.SelectedShowHelp:
                    LoadView(ViewKind.Help);
                    break;
                
                // Stops the ambient sound and starts a track before the summary opens.
                case ImmersiveStageEndMessage.Completed:
                    AmbientSoundSceneManager.sceneInstance.StopAmbientSound(true);
                    BGMusicSceneManager.sceneInstance.PlayTrack("amb_introclean", false);
                    LoadView(ViewKind.StageSummary);
                    break;
                
                // Converts the immersive state back to its stage index so that EnterStageState
                // restores the matching stage state.
                case ImmersiveStageEndMessage.Returned:
                    int stageIndex = -1;

                    switch (currentState)
                    {
                        case FlowState.FirstImmersiveStage:
                            stageIndex = 0;
                            break;

                        case FlowState.SecondImmersiveStage:
                            stageIndex = 1;
                            break;

                        case FlowState.ThirdImmersiveStage:
                            stageIndex = 2;
                            break;
                    }
                    
                    // With false, no opening view is pushed and EnterStageState goes back one
                    // view. If currentState was not immersive, the index stays -1, currentState is
                    // left unchanged, and the result is still one step back.
                    EnterStageState(stageIndex, false);
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Both cancelling and picking an element go back one view to whichever view opened the
        /// catalog.
        /// </summary>
        private void OnFinishElementCatalog(ElementCatalogEndMessage message)
        {
            switch (message)
            {
                case ElementCatalogEndMessage.Returned:
                case ElementCatalogEndMessage.SelectedElement:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Same as the element catalog: both outcomes go back one view.
        /// </summary>
        private void OnFinishMusicCatalog(MusicCatalogEndMessage message)
        {
            switch (message)
            {
                case MusicCatalogEndMessage.Returned:
                case MusicCatalogEndMessage.SelectedMusic:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Only Returned navigates; any other message leaves the view in place.
        /// </summary>
        private void OnFinishActivityFullDetails(ActivityFullDetailsEndMessage message)
        {
            switch (message)
            {
                case ActivityFullDetailsEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }
        
        private void OnFinishAchievements(AchievementsEndMessage message)
        {
            switch (message)
            {
                case AchievementsEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }
        
        private void OnFinishHelp(HelpEndMessage message)
        {
            switch (message)
            {
                case HelpEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Branches on whether further stages remain: StorySummary for another stage, StoryEnd when
        /// finishing.
        /// </summary>
        private void OnFinishStageSummary(StageSummaryEndMessage message)
        {
            switch (message)
            {
                // StorySummary is pushed above StageSummary; the summary's own messages choose the
                // next stage.
                case StageSummaryEndMessage.ContinuedToNextStage:
                    LoadView(ViewKind.StorySummary);
                    break;
                
                case StageSummaryEndMessage.ContinuedToFinish:
                    LoadView(ViewKind.StoryEnd);
                    break;
                
                // Goes back one view, normally to ImmersiveStage, which pushed the summary.
                case StageSummaryEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                case StageSummaryEndMessage.SelectedHelp:
                    LoadView(ViewKind.Help);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Continuing to a stage plays its video first; the stage state is entered only when the
        /// video's button is pressed.
        /// </summary>
        private void OnFinishStorySummary(StorySummaryEndMessage message)
        {
            switch (message)
            {
                case StorySummaryEndMessage.Exited:
                    EnterMainMenuState();
                    break;
                
                case StorySummaryEndMessage.ContinuedToSecondStage:
                    // EnterStageState(1) sets SecondStage and pushes StoryChanges once the video
                    // ends.
                    LoadVideoView(secondStageVideoData, () => EnterStageState(1));
                    break;
                
                case StorySummaryEndMessage.ContinuedToThirdStage:
                    LoadVideoView(thirdStageVideoData, () => EnterStageState(2));
                    break;
                
                case StorySummaryEndMessage.SelectedEditFirstStage:
                    EnterImmersiveStageState(0);
                    break;

                case StorySummaryEndMessage.SelectedEditSecondStage:
                    EnterImmersiveStageState(1);
                    break;

                case StorySummaryEndMessage.SelectedEditThirdStage:
                    EnterImmersiveStageState(2);
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Continued enters the immersive stage for the current stage; the other choices open
        /// catalogs or the editor above StoryChanges.
        /// </summary>
        private void OnFinishStoryChanges(StoryChangesEndMessage message)
        {
            switch (message)
            {
                case StoryChangesEndMessage.Continued:
                    // Only SecondStage and ThirdStage are handled; in any other state Continued
                    // causes no navigation.
                    switch (currentState)
                    {
                        case FlowState.SecondStage:
                            EnterImmersiveStageState(1);
                            break;
                        
                        case FlowState.ThirdStage:
                            EnterImmersiveStageState(2);
                            break;
                    }
                    break;
                
                // In SecondStage or ThirdStage, selecting a scenario in the catalog goes back one
                // view to StoryChanges.
                case StoryChangesEndMessage.WentSomewhere:
                    LoadView(ViewKind.ScenarioCatalog);
                    break;
                
                case StoryChangesEndMessage.FoundSomeone:
                    LoadView(ViewKind.CharacterEditor);
                    break;
                
                case StoryChangesEndMessage.FoundSomething:
                    LoadView(ViewKind.ElementCatalog);
                    break;
                
                case StoryChangesEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Editing a stage from the end view re-enters an immersive state directly, as the
        /// StorySummary choices do.
        /// </summary>
        private void OnFinishStoryEnd(StoryEndEndMessage message)
        {
            switch (message)
            {
                case StoryEndEndMessage.SelectedShowActivity:
                    LoadView(ViewKind.ActivityFullDetails);
                    break;

                case StoryEndEndMessage.Continued:
                    // StoryPublish is pushed above StoryEnd.
                    LoadView(ViewKind.StoryPublish);
                    break;

                case StoryEndEndMessage.Exited:
                    EnterMainMenuState();
                    break;

                case StoryEndEndMessage.SelectedEditFirstStage:
                    EnterImmersiveStageState(0);
                    break;
                
                case StoryEndEndMessage.SelectedEditSecondStage:
                    EnterImmersiveStageState(1);
                    break;
                
                case StoryEndEndMessage.SelectedEditThirdStage:
                    EnterImmersiveStageState(2);
                    break;
                
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Three outcomes return to the main menu; only downloading characters stays in the flow.
        /// </summary>
        private void OnFinishStoryPublish(StoryPublishEndMessage message)
        {
            switch (message)
            {
               case StoryPublishEndMessage.SelectedViewStory:
                    EnterMainMenuState();
                    break;

               case StoryPublishEndMessage.Exited:
                   EnterMainMenuState();
                   break;

               case StoryPublishEndMessage.Continued:
                   EnterMainMenuState();
                   break;

               // Opens ExportTool above StoryPublish; its Returned goes back one view to
               // StoryPublish.
               case StoryPublishEndMessage.SelectedDownloadCharacters:
                   LoadView(ViewKind.ExportTool);
                   break;

                default:
                    break;
            }
        }
        
        /// <summary>
        /// Only Returned navigates, going back one view to whichever view opened the export tool.
        /// </summary>
        private void OnFinishExportTool(ExportToolEndMessage message)
        {
            switch (message)
            {
                case ExportToolEndMessage.Returned:
                    LoadPreviousView();
                    break;
                
                default:
                    break;
            }
        }
    }
}
