/*
 * Runs the navigation screen, which shows the gallery of saved stories, the detail view of one
 * story, or a popup for an interrupted story. The constructor turns the previous screen's editing
 * data back into a StoryData when it describes an existing story, then SetInitialScreen picks the
 * first screen. The gallery is filled asynchronously: the loader fetches the stories,
 * DatabaseTranslationManager turns each into a StoryData, and the view receives the sorted list.
 * Each action that leaves the screen first calls WriteOutputs to fill the public Output properties
 * and then calls view.Finalize with an end message. The view copies those properties into its data
 * assets when it finalizes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.Common;
using PrivaNia.Communication.Model;
using PrivaNia.DataHandling;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Reacts to NavigationView events and pushes results back into the view; the storyBeingViewed
    /// and storiesData fields are the state that the handlers share.
    /// </summary>
    public class NavigationPresenter : Presenter<NavigationView>
    {
        /// <summary>
        /// WriteOutputs sets this and the Output properties below it. NavigationView.OnFinalize
        /// copies each one into its matching data asset, so a null value here clears that asset for
        /// the next screen.
        /// </summary>
        public StoryEdition StoryEditionOutput { get; private set; }

        public StoryNameEdition StoryNameEditionOutput { get; private set; }

        public StoryCharacters StoryCharactersOutput { get; private set; }
        public StageScenarios StageScenariosOutput { get; private set; }

        public StageElements StageElementsOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }

        public StoryText StoryTextOutput { get; private set; }

        /// <summary>
        /// Filled from the loader only when the written story's activityId is not -1. It is set to
        /// null when no story is written, and otherwise keeps its previous value.
        /// </summary>
        public PrivaNia.Communication.Model.Activity ActivityOutput { get; private set; }

        /// <summary>
        /// Rebuilt on every WriteOutputs call, whether or not a story is passed.
        /// </summary>
        public User UserOutput { get; private set; }

        public LocalAchievementsStatus LocalAchievementsStatusOutput { get; private set; }


        /// <summary>
        /// Gallery contents. After OnLoadAllStories, index 0 holds the null "create new story"
        /// entry. OnReturn treats a count of 0 as "gallery never loaded".
        /// </summary>
        private List<StoryData> storiesData = new();

        /// <summary>
        /// The saver and loader are picked per platform in the constructor and kept for the
        /// presenter's lifetime.
        /// </summary>
        private readonly IStorySaver storySaver;
        private readonly IStoryLoader storyLoader;

        /// <summary>
        /// Incoming user data; WriteOutputs copies only its nameCode.
        /// </summary>
        private readonly User user;
        /// <summary>
        /// When non-null, SetInitialScreen shows the interrupted-story popup ahead of everything
        /// else, and continuing it edits the stage after its lastCompletedStageIndex.
        /// </summary>
        private StoryData storyInterrupted;
        /// <summary>
        /// The story shown in the story view screen. Every viewer event handler reads it, so it
        /// must be non-null while that screen is active.
        /// </summary>
        private StoryData storyBeingViewed;
        /// <summary>
        /// True when the gallery held only the create-new entry. It becomes
        /// UserOutput.isFirstStory, and stays false if the gallery was never loaded.
        /// </summary>
        private bool noStories;

        /// <summary>
        /// The arguments are the data assets left by the previous screen. When storyEdition is
        /// non-null and not a new story, the other editing inputs are read without null checks, so
        /// they must all be present together.
        /// </summary>
        public NavigationPresenter(NavigationView view, User user, StoryEdition storyEdition, StoryNameEdition storyNameEdition, StoryCharacters storyCharacters, StageScenarios stageScenarios, StageElements stageElements, StagesMusic stagesMusic, StoryText storyText, LocalAchievementsStatus localAchievementsStatus) : base(view)
        {
            this.storySaver = DataSavingUtility.CreateStorySaverForPlatform();
            this.storyLoader = DataSavingUtility.CreateStoryLoaderForPlatform();

            this.user = user;

            if (storyEdition != null && !storyEdition.isNewStory)
            {
                // Rebuilds the story that was just edited so the screen opens on its details. The
                // story is marked completed here regardless of lastCompletedStageIndex.
                storyBeingViewed = new StoryData
                {
                    id = storyEdition.storyId,
                    name = storyNameEdition.storyName,
                    addedCharacters = storyCharacters.addedCharacters,
                    stagesScenarios = stageScenarios.scenariosPerStage,
                    elementsPerStage = stageElements.elementsPerStage,
                    stagesMusic = stagesMusic.musicPerStage,
                    stageScreenshots = stageScenarios.stageScreenshotsPerStage,
                    cameraPositions = stageScenarios.cameraPositionsPerStage,
                    lastCompletedStageIndex = storyEdition.lastCompletedStageIndex,
                    textsPerStage = storyText.textsPerStage,
                    localAchievementsUnlocked = localAchievementsStatus.unlocked,
                    stageIds = storyEdition.stagesIds,
                    stageImageIds = storyEdition.stageImagesIds,
                    storyCharactersIds = storyCharacters.storyCharactersIds,
                    phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage,
                    activityId = storyEdition.linkedActivityId,
                    completed = true
                };
            }
            else
            {
                storyBeingViewed = null;

                // release assets when there is a new story
                storyCharacters?.ReleaseAssetReferences();
                stageScenarios?.ReleaseAssetReferences();
                stageElements?.ReleaseAssetReferences();
                stagesMusic?.ReleaseAssetReferences();
            }

            // There is no interrupted story to show
            storyInterrupted = null;

            // Show loaded story characters
            if (storyCharacters != null)
            {
                // Runs even when no story is being viewed, so the character slots reflect the
                // incoming character data.
                view.LoadCharacters(storyCharacters.addedCharacters);
            }

            // Must run last, because it reads storyInterrupted and storyBeingViewed, which are set
            // above.
            SetInitialScreen();
        }

        /// <summary>
        /// Each handler added here has a matching removal in RemoveViewListeners using the same
        /// method group, so unsubscribing detaches exactly these handlers.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnEditStorySelected += OnEditStory;
            view.OnEditStageSelected += OnEditStage;
            view.OnStageDetailsSelected += OnSelectStageDetails;
            view.OnReturned += OnReturn;
            view.OnNewStoryStarted += OnStartNewStory;
            view.OnInterruptedStoryContinued += OnContinueInterruptedStory;
            view.OnInterruptedStoryDismissed += OnDismissInterruptedStory;
            view.OnContinueStoryInViewSelected += OnContinueStoryInView;
            view.OnDeleteStorySelected += OnDeleteStory;
        }

        protected override void RemoveViewListeners()
        {
            view.OnEditStorySelected -= OnEditStory;
            view.OnEditStageSelected -= OnEditStage;
            view.OnStageDetailsSelected -= OnSelectStageDetails;
            view.OnReturned -= OnReturn;
            view.OnNewStoryStarted -= OnStartNewStory;
            view.OnInterruptedStoryContinued -= OnContinueInterruptedStory;
            view.OnInterruptedStoryDismissed -= OnDismissInterruptedStory;
            view.OnContinueStoryInViewSelected -= OnContinueStoryInView;
            view.OnDeleteStorySelected -= OnDeleteStory;
        }

        /// <summary>
        /// Priority order is interrupted story, then story being viewed, then gallery. NONE is only
        /// the starting value and is always replaced before ShowScreen.
        /// </summary>
        protected override void SetInitialScreen()
        {
            var navigationScreen = NavigationScreen.NONE;

            if (storyInterrupted != null)
            {
                // Show popup with interrupted story info
                navigationScreen = NavigationScreen.StoryInterrupted;
            }
            else if (storyBeingViewed != null)
            {
                // Show story details
                navigationScreen = NavigationScreen.StoryView;
                // Fills the story view's widgets before the screen is shown.
                UpdateStoryInView(storyBeingViewed);
            }
            else
            {
                // Show stories status
                navigationScreen = NavigationScreen.Gallery;
                // The gallery screen is shown at once with a loading indicator, and its items
                // arrive when the asynchronous fetch completes.
                GetStories();
            }

            view.ShowScreen(navigationScreen);
        }



        // Get all stories for gallery
        private void GetStories()
        {
            // Every path out of this method, whether success, conversion failure or fetch failure,
            // hides this loading indicator again.
            view.ShowLoading();

            // The first callback receives the fetched list; the second runs when the fetch fails.
            storyLoader.GetStories(stories =>
            {
                LoadStories(
                stories,
                    onLoaded: () =>
                    {
                        view.HideLoading();
                        OnLoadAllStories();
                    },
                    onError: () =>
                    {
                        view.HideLoading();
                        view.ShowGetStoriesError();
                    }
                );
            }, () =>
            {
                view.HideLoading();
                view.ShowGetStoriesError();
            });
        }

        // Loads all the data of the given stories
        private void LoadStories(List<Communication.Model.Story> stories, Action onLoaded, Action onError)
        {
            // Cleared first because completion below is detected by comparing storiesData.Count
            // with the number of fetched stories.
            storiesData.Clear();

            // With no stories, onLoaded runs immediately, and the gallery ends up with only the
            // create-new entry.
            if (stories == null || stories.Count <= 0)
            {
                onLoaded?.Invoke();
            }
            else
            {
                for (int i = 0; i < stories.Count; ++i)
                {
                    // Each conversion reports back separately. When the last one is added, Count
                    // equals stories.Count and onLoaded fires; for three stories, the third
                    // onCreated sees Count 3. If a conversion reports an error instead, Count
                    // never reaches the total and onLoaded is never called.
                    SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.CreateBaseStoryData(
                        stories[i],
                        onCreated: storyData =>
                        {
                            if (storyData.thumbnailSprite == null)
                            {
                                // Stories without their own thumbnail use the view's placeholder
                                // sprite so every gallery item has an image.
                                storyData.thumbnailSprite = view.PlaceholderStoryThumbnail;
                            }

                            storiesData.Add(storyData);
                            if (storiesData.Count == stories.Count)
                            {
                                onLoaded?.Invoke();
                            }
                        },
                        onError: () => onError?.Invoke()
                    );
                }
            }
        }

        // When all stories were successfully fetched and assets collected for showing
        private void OnLoadAllStories()
        {
            // Sort gallery items so completed ones are first
            storiesData.Sort((x, y) => y.completed.CompareTo(x.completed));

            // Insert create new story item at start of the list
            storiesData.Insert(0, null);

            // Compares against 1 because of the null entry just inserted. Two stories give [null,
            // s1, s2], so Count is 3 and the result is false; no stories give [null], so the
            // result is true.
            noStories = (storiesData.Count == 1);

            // The null entry at index 0 stands for the create-new-story item in the gallery.
            view.LoadGalleryItems(storiesData);
        }

        // Update info shown in the story view with the story we're viewing
        private void UpdateStoryInView(StoryData storyData)
        {
            // Kept here so that later viewer events (edit, details, continue, delete, return) act
            // on this story.
            storyBeingViewed = storyData;

            StoryProgressState progressState;
            // Maps the last finished stage to the progress shown: 0 gives second stage, 1 gives
            // third stage, and 2 gives finished. Any other value, such as -1, shows the first
            // stage.
            switch (storyData.lastCompletedStageIndex)
            {
                case 0: progressState = StoryProgressState.EditingSecondStage; break;
                case 1: progressState = StoryProgressState.EditingThirdStage; break;
                case 2: progressState = StoryProgressState.Finished; break;
                default: progressState = StoryProgressState.EditingFirstStage; break;
            }
            view.SetStoryProgress(progressState);

            // Update story stages info
            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                // A stage id of -1 means the stage has no saved stage, so its edit button is
                // hidden. stageIds must hold at least StagesCount entries.
                view.SetEditStageButtonActive(i, (storyData.stageIds[i] != -1));
            }

            view.InitializeStoryDetailsPopUp(storyData.lastCompletedStageIndex);

            // SetStagesPreviews leaves the previews unchanged if no screenshots are present.
            view.SetStagesPreviews(storyData.stageScreenshots);

            // Update story name
            view.SetStoryName(storyData.name);

            // Update characters
            view.LoadCharacters(storyData.addedCharacters);

            // Update local achievements
            view.LoadLocalAchievements(storyData.localAchievementsUnlocked);
        }

        /// <summary>
        /// Reached only after OnEditStory has loaded the characters and all stages.
        /// </summary>
        private void ShowStoryViewScreen(StoryData storyData)
        {
            // At this point there shouldn't be any fetched assets anymore
            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.ReleaseUnusedFetchedAssets();

            UpdateStoryInView(storyData);

            // Show story in view screen
            view.ShowScreen(NavigationScreen.StoryView);
        }

        /// <summary>
        /// Maps a stage index to its edit end message. Indices outside 0 to 2 fall back to the
        /// first-stage message.
        /// </summary>
        private NavigationEndMessage GetStageEditNavigationEndMessage(int stageIndex)
        {
            switch (stageIndex)
            {
                case 0: return NavigationEndMessage.EditedExistingStoryFirstStage;
                case 1: return NavigationEndMessage.EditedExistingStorySecondStage;
                case 2: return NavigationEndMessage.EditedExistingStoryThirdStage;
                default: return NavigationEndMessage.EditedExistingStoryFirstStage;
            }
        }

        /// <summary>
        /// The argument is lastCompletedStageIndex + 1. For example, -1 gives 0 (first stage), 1
        /// gives 2 (third stage), and 2 gives 3, which falls to the default,
        /// ContinuedCompletedStory.
        /// </summary>
        private NavigationEndMessage GetContinueStoryNavigationEndMessage(int stageIndex)
        {
            switch (stageIndex)
            {
                case 0: return NavigationEndMessage.ContinuedFromFirstStage;
                case 1: return NavigationEndMessage.ContinuedFromSecondStage;
                case 2: return NavigationEndMessage.ContinuedFromThirdStage;
                default: return NavigationEndMessage.ContinuedCompletedStory;
            }
        }

        // Writes all output data
        private void WriteOutputs(StoryData storyData, int stageToEditIndex, Action onFinish)
        {
            UserOutput = new User
            {
                nameCode = this.user.nameCode,
                isFirstStory = noStories
            };

            // Story editing values are different than the story data
            if (storyData != null)
            {
                // stageBeingEditedIndex comes from the caller rather than the story, so the next
                // screen knows which stage to open.
                StoryEditionOutput = new StoryEdition
                {
                    storyId = storyData.id,
                    linkedActivityId = storyData.activityId,
                    stageBeingEditedIndex = stageToEditIndex,
                    lastCompletedStageIndex = storyData.lastCompletedStageIndex,
                    stagesIds = storyData.stageIds,
                    stageImagesIds = storyData.stageImageIds,
                    isNewStory = false,
                    isComplete = storyData.completed
                };

                StoryNameEditionOutput = new StoryNameEdition
                {
                    storyName = storyData.name
                };

                StoryCharactersOutput = new StoryCharacters
                {
                    addedCharacters = storyData.addedCharacters,
                    storyCharactersIds = storyData.storyCharactersIds,
                    phaseCharactersIdsPerStage = storyData.phaseCharactersIdsPerStage
                };

                StageScenariosOutput = new StageScenarios
                {
                    scenariosPerStage = storyData.stagesScenarios,
                    stageScreenshotsPerStage = storyData.stageScreenshots,
                    cameraPositionsPerStage = storyData.cameraPositions
                };

                StageElementsOutput = new StageElements
                {
                    elementsPerStage = storyData.elementsPerStage
                };

                StagesMusicOutput = new StagesMusic
                {
                    musicPerStage = storyData.stagesMusic
                };

                StoryTextOutput = new StoryText
                {
                    textsPerStage = storyData.textsPerStage
                };

                // Save achievements state
                SingletonMonoBehaviour<StoryEventsManager>.Instance.AchievementManager.ResetAchievements();
                for (int i = 0; i < storyData.localAchievementsUnlocked.Length; i++)
                {
                    SingletonMonoBehaviour<StoryEventsManager>.Instance.GetLocalAchievement(i).Unlocked = storyData.localAchievementsUnlocked[i];
                }

                LocalAchievementsStatusOutput = new LocalAchievementsStatus
                {
                    unlocked = storyData.localAchievementsUnlocked
                };

                // Load activity
                if (storyData.activityId != -1)
                {
                    view.ShowLoading();

                    storyLoader.GetActivity(storyData.activityId, activity =>
                    {
                        view.HideLoading();
                        ActivityOutput = activity;
                        onFinish?.Invoke();
                    }, () =>
                    {
                        view.HideLoading();
                        // This path reports the stories error, since the view has no separate
                        // activity error.
                        view.ShowGetStoriesError();
                    });
                }
                else
                {
                    onFinish?.Invoke();
                }
            }
            else
            {
                // Values used only when editing a story group are null
                StoryEditionOutput = null;
                StoryNameEditionOutput = null;
                StoryCharactersOutput = null;
                StageScenariosOutput = null;
                StageElementsOutput = null;
                StagesMusicOutput = null;
                StoryTextOutput = null;
                ActivityOutput = null;
                onFinish?.Invoke();
            }
        }



        #region Story Gallery Events

        /// <summary>
        /// Handles a gallery item being chosen. It loads the story's characters, then each stage
        /// that has an id, and opens the story view only after every stage has been counted.
        /// </summary>
        private void OnEditStory(StoryData storyData)
        {
            view.ShowLoading();

            // Story edition only works with 4 cameo characters.
            for (int i = 0; i < StoryData.StagesCount; ++i)
            {
                // Each stage's character id array is replaced with a fresh array of
                // CharacterSlotsCount entries before loading, discarding any ids the story held.
                storyData.phaseCharactersIdsPerStage[i] = new int[StoryData.CharacterSlotsCount];
            }

            // Load story characters
            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.LoadCharactersForStory(storyData,
            onLoaded: () =>
            {

                // This counter is shared by the loop and every stage callback. Stages with id -1
                // are counted during the loop, and each fetched stage is counted when it finishes
                // loading. For example, if two stage ids are -1, the view opens when the one
                // remaining fetch completes. If any stage fails, the count never reaches
                // StagesCount.
                int stagesLoadedCount = 0;
                for (int i = 0; i < StoryData.StagesCount; ++i)
                {
                    if (storyData.stageIds[i] != -1)
                    {
                        storyLoader.GetPhase(storyData.stageIds[i], phase =>
                        {
                            SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.LoadStoryStageData(storyData, phase,
                            onLoaded: () =>
                            {
                                if (++stagesLoadedCount == StoryData.StagesCount)
                                {
                                    view.HideLoading();
                                    ShowStoryViewScreen(storyData);
                                }
                            }, onError: () =>
                            {
                                view.HideLoading();
                                view.ShowGetStagesError();
                            });
                        },
                        () =>
                        {
                            view.HideLoading();
                            view.ShowGetStagesError();
                        });

                    }
                    else
                    {
                        // If every stage id is -1, the view opens during this loop without any
                        // fetch.
                        if (++stagesLoadedCount == StoryData.StagesCount)
                        {
                            view.HideLoading();
                            ShowStoryViewScreen(storyData);
                        }
                    }
                }
            }, onError: () =>
            {
                view.HideLoading();
                view.ShowGetStoryCharactersError();
            });
        }

        private void OnReturn()
        {
            OnReturn(false);
        }

        /// <summary>
        /// Expects storyBeingViewed to be non-null. Its previewed assets are released before the
        /// reference is dropped.
        /// </summary>
        private void OnReturn(bool forceGalleryRefresh)
        {
            storyBeingViewed.ReleasePreviewedAssets();
            storyBeingViewed = null;

            // Show gallery
            if (storiesData.Count == 0 || forceGalleryRefresh)
            {
                GetStories();
            }

            view.ShowScreen(NavigationScreen.Gallery);
        }

        private void OnDismissInterruptedStory()
        {
            storyInterrupted = null;

            view.ShowScreen(NavigationScreen.Gallery);
        }

        /// <summary>
        /// Passing null storyData clears the story outputs. The stage index of 0 is not used on
        /// that path.
        /// </summary>
        private void OnStartNewStory()
        {
            WriteOutputs(storyData: null, stageToEditIndex: 0, onFinish: () =>
            {
                view.Finalize(NavigationEndMessage.StartedNewStory);
            });
        }

        private void OnContinueInterruptedStory()
        {
            // Continues with the stage after the last one finished.
            // GetContinueStoryNavigationEndMessage turns that index into the end message.
            var stageIndexToEdit = storyInterrupted.lastCompletedStageIndex + 1;
            NavigationEndMessage endMessage = GetContinueStoryNavigationEndMessage(stageIndexToEdit);
            WriteOutputs(storyData: storyInterrupted, stageToEditIndex: stageIndexToEdit, onFinish: () =>
            {
                view.Finalize(endMessage);
            });
        }

        #endregion Story Gallery Events

        #region Story Viewer Events

        /// <summary>
        /// Handles an edit-stage button; the end message is chosen by the stage index.
        /// </summary>
        private void OnEditStage(int stageIndex)
        {
            NavigationEndMessage endMessage = GetStageEditNavigationEndMessage(stageIndex);
            WriteOutputs(storyData: storyBeingViewed, stageToEditIndex: stageIndex, onFinish: () =>
            {
                view.Finalize(endMessage);
            });
        }

        /// <summary>
        /// Reads the text and screenshot at this index. Both per-stage arrays must cover it.
        /// </summary>
        private void OnSelectStageDetails(int stageIndex)
        {
            // Show popup with info
            string stageText = storyBeingViewed.textsPerStage[stageIndex];
            Sprite stageImage = storyBeingViewed.stageScreenshots[stageIndex];
            view.ShowStageDetails(stageIndex, stageText, stageImage);
        }

        private void OnContinueStoryInView()
        {
            var stageIndexToEdit = storyBeingViewed.lastCompletedStageIndex + 1;
            NavigationEndMessage endMessage = GetContinueStoryNavigationEndMessage(stageIndexToEdit);
            WriteOutputs(storyData: storyBeingViewed, stageToEditIndex: stageIndexToEdit, onFinish: () =>
            {
                view.Finalize(endMessage);
            });
        }

        /// <summary>
        /// Nothing is deleted until the user accepts the confirmation.
        /// </summary>
        private void OnDeleteStory()
        {
            view.ShowDeleteStoryConfirmation(() =>
            {
                view.ShowLoading();
                storySaver.DeleteStory(storyBeingViewed.id, () =>
                {
                    // On success the loading indicator is left on, and the GetStories call made by
                    // OnReturn hides it when the refresh ends.
                    OnReturn(forceGalleryRefresh: true);
                }, () =>
                {
                    view.HideLoading();
                    view.ShowDeleteStoryError();
                });
            });
        }

        #endregion Story Viewer Events
    }
}
