/*
 * Unity view for the scenario catalog. It builds the presenter from serialized data assets and
 * item lists, and turns button clicks and menu or type-group changes into presenter events. It
 * draws what the presenter sends back: item lists, type selection, preview and error prompts. When
 * it finalizes, it copies the presenter's non-null outputs into the shared stage-scenario and
 * stage-music data assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.Presentation
{
    public class ScenarioCatalogView : View<ScenarioCatalogPresenter, ScenarioCatalogScreen, ScenarioCatalogEndMessage>, IThrowErrorView
    {
        [Header("Scenario Catalog")]
        [SerializeField] private ItemSelectorMenu scenariosMenu = default;
        [SerializeField] private CategoryButtonGroup scenarioTypeButtonsGroup = default;
        [SerializeField] private Image scenarioPreview = default;
        [SerializeField] private TMP_Text scenarioNameText = default;
        [SerializeField] private Button selectScenarioButton = default;
        [SerializeField] private Button randomScenarioButton = default;
        [SerializeField] private Button returnButton = default;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = default;
        [SerializeField] private StageScenariosData stageScenariosData = default;
        [SerializeField] private StagesMusicData stagesMusicData = default;
        [SerializeField] private FoundWordsData foundWordsData = default;

        [Header("Error Data")]
        [SerializeField] private ErrorData getScenariosError = default;
        [SerializeField] private ErrorData getScenarioMusicError = default;

        [Header("Lists")]
        [SerializeField] private ScenarioItemsDataList scenarioItemsList = default;
        [SerializeField] private MusicItemsDataList musicItemsList = default;

        public event Action<ScenarioType, int> OnScenarioTypeChanged;
        public event Action<ScenarioItemData> OnScenarioSelectionConfirmed;
        public event Action<ScenarioItemData> OnScenarioSelectionChanged;
        public event Action OnChooseRandomSelected;
        public event Action OnReturned;
        public event Action<ErrorData, string[]> OnErrorThrown;

        protected override void OnInitialize()
        {
            // Each asset's data object is handed to the presenter directly, so the presenter works
            // on the same objects the assets hold.
            presenter = new ScenarioCatalogPresenter(this, new ContentRetriever<ScenarioItemData, ScenarioContentData>(this.scenarioItemsList), new ContentRetriever<MusicItemData, MusicContentData>(this.musicItemsList), storyEditionData.data, stageScenariosData.data, stagesMusicData.data, foundWordsData);
        }

        protected override void OnFinalize()
        {
            // A null output leaves the asset as it was.
            if(presenter.StageScenariosOutput != null)
            {
                stageScenariosData.data = presenter.StageScenariosOutput;
            }

            if(presenter.StagesMusicOutput != null)
            {
                stagesMusicData.data = presenter.StagesMusicOutput;
            }
        }

        protected override void OnStart()
        {
            // OnDestruction removes these listeners using the same method groups, so the two lists
            // must be changed together.
            selectScenarioButton.onClick.AddListener(OnSelectScenario);
            randomScenarioButton.onClick.AddListener(OnChooseRandomScenario);
            returnButton.onClick.AddListener(OnReturn);

            scenariosMenu.OnSelectionChanged += OnChangeScenarioSelection;
            scenarioTypeButtonsGroup.OnSelectionChanged += OnChangeScenarioType;
        }

        protected override void OnDestruction()
        {
            selectScenarioButton.onClick.RemoveListener(OnSelectScenario);
            randomScenarioButton.onClick.RemoveListener(OnChooseRandomScenario);
            returnButton.onClick.RemoveListener(OnReturn);

            scenariosMenu.OnSelectionChanged -= OnChangeScenarioSelection;
            scenarioTypeButtonsGroup.OnSelectionChanged -= OnChangeScenarioType;
        }

        /// <summary>
        /// The group's index is cast straight to ScenarioType, so the button order must match the
        /// enum values. Nothing is raised while the menu has no selection (-1). Otherwise the
        /// current index is forwarded so the new list opens at the same position.
        /// </summary>
        private void OnChangeScenarioType(int typeIndex)
        {
            if(scenariosMenu.CurrentSelectionIndex != -1)
                OnScenarioTypeChanged?.Invoke((ScenarioType) typeIndex, scenariosMenu.CurrentSelectionIndex);
        }

        /// <summary>
        /// The as cast yields null when the menu's current selection is not a ScenarioItemData, and
        /// that null is passed on.
        /// </summary>
        private void OnSelectScenario() => OnScenarioSelectionConfirmed?.Invoke(scenariosMenu.CurrentSelection as ScenarioItemData);
        private void OnChangeScenarioSelection(IMenuItemData itemData) => OnScenarioSelectionChanged?.Invoke(itemData as ScenarioItemData);
        private void OnChooseRandomScenario() => OnChooseRandomSelected?.Invoke();
        private void OnReturn() => OnReturned?.Invoke();

        public void LoadScenarios(List<ScenarioItemData> scenariosData, int selectedIndex)
        {
            scenariosMenu.LoadItems(scenariosData, selectedIndex);
        }

        /// <summary>
        /// Moves the type buttons to the given type before loading items. This is used when the
        /// presenter picks the type, as on the initial load or a random pick.
        /// </summary>
        public void LoadScenarios(List<ScenarioItemData> scenariosData, ScenarioType scenarioType, int selectedIndex)
        {
            scenarioTypeButtonsGroup.ChangeSelection((int) scenarioType, false);
            scenariosMenu.LoadItems(scenariosData, selectedIndex);
        }

        public void ChangeScenarioPreview(Sprite scenarioPreviewSprite, string scenarioName)
        {
            scenarioPreview.sprite = scenarioPreviewSprite;
            scenarioNameText.text = scenarioName;
        }

        public void ShowScenariosError()
        {
            // Both error methods pass no extra arguments. The handler of OnErrorThrown shows the
            // message from the given error data.
            OnErrorThrown?.Invoke(getScenariosError, null);
        }

        public void ShowScenarioMusicError()
        {
            OnErrorThrown?.Invoke(getScenarioMusicError, null);
        }
    }
}
