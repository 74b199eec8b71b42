/*
 * Drives the scenario catalog screen of the stage editor. On construction it loads the scenario
 * items and preselects the scenario already assigned to the stage being edited, or else the first
 * Day scenario. View events switch the scenario type, update the preview, pick a random scenario,
 * confirm a choice or return. Confirming loads the scenario content and then the stage's music,
 * which is the scenario's default music if the stage has none. It then marks the new asset
 * references active, releases the stage's previous scenario and publishes the updated per-stage
 * arrays through the two output properties.
 */
using System;
using System.Collections.Generic;

namespace PrivaNia.Presentation
{
    public class ScenarioCatalogPresenter : Presenter<ScenarioCatalogView>
    {
        /// <summary>
        /// Both outputs stay null until a confirmed selection succeeds or OnReturn runs. The view
        /// writes only non-null outputs back to its data assets.
        /// </summary>
        public StageScenarios StageScenariosOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }
        /// <summary>
        /// The retriever's callback in GetAvailableScenarios fills this list. Until then it is
        /// empty, so filtering it yields empty lists.
        /// </summary>
        private List<ScenarioItemData> availableScenarios = new List<ScenarioItemData>();

        private readonly StoryEdition storyEdition;
        private readonly StageScenarios stageScenarios;
        private readonly StagesMusic stagesMusic;
        private readonly FoundWordsData foundWordsData;
        /// <summary>
        /// Both retrievers are disposed in OnDispose.
        /// </summary>
        private ContentRetriever<ScenarioItemData, ScenarioContentData> scenariosRetriever;
        private ContentRetriever<MusicItemData, MusicContentData> musicRetriever;

        public ScenarioCatalogPresenter(ScenarioCatalogView view,
        ContentRetriever<ScenarioItemData, ScenarioContentData> scenariosRetriever,
        ContentRetriever<MusicItemData, MusicContentData> musicRetriever,
        StoryEdition storyEdition, StageScenarios stageScenarios,
        StagesMusic stagesMusic, FoundWordsData foundWordsData) : base(view)
        {
            this.scenariosRetriever = scenariosRetriever;
            this.musicRetriever = musicRetriever;
            this.storyEdition = storyEdition;
            this.stageScenarios = stageScenarios;
            this.stagesMusic = stagesMusic;
            this.foundWordsData = foundWordsData;

            // This starts an asynchronous item load. The initial selection is applied in its
            // callback, not here.
            GetAvailableScenarios();
            SetInitialScreen();
        }

        protected override void OnDispose()
        {
            scenariosRetriever.Dispose();
            musicRetriever.Dispose();
        }

        protected override void AddViewListeners()
        {
            view.OnScenarioTypeChanged += OnChangeScenarioType;
            view.OnScenarioSelectionChanged += OnChangeScenarioSelection;
            view.OnChooseRandomSelected += OnSelectChooseRandomScenario;
            view.OnScenarioSelectionConfirmed += OnConfirmScenarioSelection;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnScenarioTypeChanged -= OnChangeScenarioType;
            view.OnScenarioSelectionChanged -= OnChangeScenarioSelection;
            view.OnChooseRandomSelected -= OnSelectChooseRandomScenario;
            view.OnScenarioSelectionConfirmed -= OnConfirmScenarioSelection;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(ScenarioCatalogScreen.ScenarioCatalog);
        }

        /// <summary>
        /// Filters the loaded items to one type and keeps their retrieval order. Any index sent to
        /// the view refers to this filtered list, not to availableScenarios.
        /// </summary>
        private List<ScenarioItemData> GetEligibleScenarios(ScenarioType scenarioType)
        {
            if (availableScenarios == null) return null;

            return availableScenarios.FindAll((scenario) => scenario.scenarioType == scenarioType);
        }

        private void GetAvailableScenarios()
        {
            view.ShowLoading();

            scenariosRetriever.GetItems(
                onRetrieved: (scenarioItems) =>
                {
                    view.HideLoading();
                    availableScenarios = scenarioItems;

                    // Finds the scenario already assigned to the edited stage, with -1 meaning
                    // none. When there is none, or its ObjectId is not among the loaded items,
                    // preSelectedScenario is null and SelectInitialScenario falls back to the Day
                    // list.
                    int stageIndex = storyEdition.stageBeingEditedIndex;
                    bool hasStageScenario = stageScenarios != null && stageScenarios.scenariosPerStage[stageIndex] != null;
                    int scenarioId = hasStageScenario ? stageScenarios.scenariosPerStage[stageIndex].ObjectId : -1;

                    ScenarioItemData preSelectedScenario = scenarioId != -1 ?
                            availableScenarios.Find((scenario) => scenario.id == scenarioId) : null;

                    SelectInitialScenario(preSelectedScenario);
                },
                onError: () =>
                {
                    view.HideLoading();
                    view.ShowScenariosError();
                });
        }

        /// <summary>
        /// With a known scenario, the view opens on that scenario's type, with its position in the
        /// filtered list selected. Otherwise it opens the Day list at index 0.
        /// </summary>
        private void SelectInitialScenario(ScenarioItemData scenarioData)
        {
            ScenarioType scenarioType;
            List<ScenarioItemData> eligibleScenarios;
            int selectedIndex;

            if(scenarioData != null)
            {
                scenarioType = scenarioData.scenarioType;
                eligibleScenarios = GetEligibleScenarios(scenarioType);
                selectedIndex = eligibleScenarios.FindIndex((scenario) => scenario.id == scenarioData.id);
            }
            else
            {
                scenarioType = ScenarioType.Day;
                eligibleScenarios = GetEligibleScenarios(scenarioType);
                selectedIndex = 0;
            }

            view.LoadScenarios(eligibleScenarios, scenarioType, selectedIndex);
        }

        /// <summary>
        /// Loads the content asset for one item and wraps item, content and item reference in an
        /// AddressableContent. Both references are registered as active before onFinished runs, so
        /// a caller that discards the result must release them.
        /// </summary>
        private void GetScenarioForStage(ScenarioItemData scenarioItem, int stageIndex, Action<StageScenario> onFinished, Action onError)
        {
            view.ShowLoading();

            scenariosRetriever.GetContent(scenarioItem.contentReference, 
                onRetrieved: (scenarioContentData) =>
                {
                    view.HideLoading();

                    // The item reference is looked up by the item's position in the full
                    // availableScenarios list, not in the filtered list the view shows.
                    AddressableContent<ScenarioContentData, ScenarioItemData> scenarioContent = new AddressableContent<ScenarioContentData, ScenarioItemData>
                    {
                        itemReference = scenariosRetriever.GetItemReference(availableScenarios.IndexOf(scenarioItem)), 
                        content = scenarioContentData,
                        item = scenarioItem
                    };
                    StageScenario stageScenario = new StageScenario { contentObject = scenarioContent };
                    
                    Common.Singleton<AddressableAssetsManager>.Instance.AddActiveReference(scenarioContent.ItemReference);
                    Common.Singleton<AddressableAssetsManager>.Instance.AddActiveReference(scenarioContent.ContentReference);
                    
                    onFinished?.Invoke(stageScenario);
                },
                onError: () =>
                {
                    view.HideLoading();
                    onError?.Invoke();
                });
        }

        /// <summary>
        /// If the stage already has music, it is returned at once with no loading. Otherwise the
        /// scenario's default music is fetched in two steps, the item first and then its content. A
        /// failure in either step hides the loading indicator and calls onError.
        /// </summary>
        private void GetMusicForStage(ScenarioContentData addedScenario, int stageIndex, Action<StageMusic> onFinished, Action onError)
        {
            if(stagesMusic.musicPerStage[stageIndex] == null)
            {
                view.ShowLoading();

                musicRetriever.GetItem(addedScenario.defaultMusicReference,
                onRetrieved: (musicItem) =>
                {
                    musicRetriever.GetContent(musicItem.contentReference,
                    onRetrieved: (musicContent) =>
                    {
                        view.HideLoading();

                        AddressableContent<MusicContentData, MusicItemData> defaultMusic = new AddressableContent<MusicContentData, MusicItemData>
                        {
                            itemReference = addedScenario.defaultMusicReference, content = musicContent, item = musicItem
                        };

                        StageMusic stageMusic = new StageMusic { contentObject = defaultMusic };
                        // The music references are registered as active in the same way as the
                        // scenario's, so these assets stay loaded while the stage uses them.
                        Common.Singleton<AddressableAssetsManager>.Instance.AddActiveReference(defaultMusic.ItemReference);
                        Common.Singleton<AddressableAssetsManager>.Instance.AddActiveReference(defaultMusic.ContentReference);

                        onFinished?.Invoke(stageMusic);
                    },
                    onError: () =>
                    {
                        view.HideLoading();
                        onError?.Invoke();
                    });
                },
                onError: () =>
                {
                    view.HideLoading();
                    onError?.Invoke();
                });
            } else onFinished?.Invoke(stagesMusic.musicPerStage[stageIndex]);
        }

        /// <summary>
        /// Reloads the list for the new type and passes the previous selection index through
        /// unchanged, so index 2 in one type's list selects index 2 in the other. This view
        /// overload leaves the type buttons as they are.
        /// </summary>
        private void OnChangeScenarioType(ScenarioType scenarioType, int currentSelectionIndex = 0)
        {
            List<ScenarioItemData> eligibleScenarios = GetEligibleScenarios(scenarioType);
            view.LoadScenarios(eligibleScenarios, currentSelectionIndex);
        }

        private void OnChangeScenarioSelection(ScenarioItemData scenarioData)
        {
            view.ChangeScenarioPreview(scenarioData.thumbnailSprite, scenarioData.name);
        }

        /// <summary>
        /// random.Next(0, 2) returns 0 or 1, so only the first two ScenarioType values can come up.
        /// The item index is drawn from 0 to Count - 1, and with an empty list Next(0, 0) returns
        /// 0.
        /// </summary>
        private void OnSelectChooseRandomScenario()
        {
            System.Random random = new System.Random();

            ScenarioType selectedType = (ScenarioType) random.Next(0, 2);
            List<ScenarioItemData> eligibleScenarios = GetEligibleScenarios(selectedType);
            int selectedIndex = random.Next(0, eligibleScenarios.Count);

            view.LoadScenarios(eligibleScenarios, selectedType, selectedIndex);
        }

        /// <summary>
        /// These locals are the same array instances held by stageScenarios and stagesMusic. The
        /// writes below therefore change the input data in place as well as the new outputs.
        /// </summary>
        private void OnConfirmScenarioSelection(ScenarioItemData scenarioItemData)
        {
            StageScenario[] currentlyAddedScenarios = stageScenarios.scenariosPerStage;
            StageMusic[] currentlyAddedMusic = stagesMusic.musicPerStage;
            int currentStageIndex = storyEdition.stageBeingEditedIndex;

            // Found words are cleared before any loading starts, so they are cleared whatever the
            // outcome of the loads.
            foundWordsData.Clear();

            GetScenarioForStage(
                scenarioItemData, currentStageIndex,
                (scenario) =>
                {
                    GetMusicForStage(scenario.contentObject.content, currentStageIndex,
                    (music) =>
                    {
                        // The stage's previous scenario is released only once both new assets are
                        // in hand. If the scenario or music load fails, the old scenario stays
                        // assigned and is not released here.
                        if (currentlyAddedScenarios[currentStageIndex] != null)
                        {
                            AddressableAssetsManager addressableAssetsManager = Common.Singleton<AddressableAssetsManager>.Instance;

                            addressableAssetsManager.AddReferenceToRemove(currentlyAddedScenarios[currentStageIndex].ItemReference);
                            addressableAssetsManager.AddReferenceToRemove(currentlyAddedScenarios[currentStageIndex].ContentReference);
                            addressableAssetsManager.ReleaseRemovedAssets();
                        }

                        currentlyAddedScenarios[currentStageIndex] = scenario;
                        currentlyAddedMusic[currentStageIndex] = music;

                        // Screenshots and camera positions are carried over from the input
                        // unchanged. Only the scenario and music arrays hold the new entry.
                        StageScenariosOutput = new StageScenarios
                        {
                            scenariosPerStage = currentlyAddedScenarios,
                            stageScreenshotsPerStage = this.stageScenarios.stageScreenshotsPerStage,
                            cameraPositionsPerStage = this.stageScenarios.cameraPositionsPerStage
                        };

                        StagesMusicOutput = new StagesMusic
                        {
                            musicPerStage = currentlyAddedMusic
                        };

                        view.Finalize(ScenarioCatalogEndMessage.SelectedScenario);
                    },
                    () =>
                    {
                        // The new backdrop is not used, so the references marked active for it are
                        // released again.
                        AddressableAssetsManager addressableAssetsManager = Common.Singleton<AddressableAssetsManager>.Instance;

                        addressableAssetsManager.AddReferenceToRemove(scenario.ItemReference);
                        addressableAssetsManager.AddReferenceToRemove(scenario.ContentReference);
                        addressableAssetsManager.ReleaseRemovedAssets();
                        view.ShowScenarioMusicError();
                    });
                },
                () => view.ShowScenariosError());
        }

        /// <summary>
        /// Returning publishes the input objects as the outputs, so the view writes the same data
        /// back.
        /// </summary>
        private void OnReturn()
        {
            StageScenariosOutput = this.stageScenarios;
            StagesMusicOutput = this.stagesMusic;
            view.Finalize(ScenarioCatalogEndMessage.Returned);
        }
    }
}
