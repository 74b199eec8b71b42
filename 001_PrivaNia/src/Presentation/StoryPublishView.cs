/*
 * Wires the publish screen's buttons, stage preview images, description text and download popup to
 * a StoryPublishPresenter, raising one C# event per button for it to handle. The presenter is
 * created from the user, story edition, name edition and stage scenario assets. On close, its
 * StoryEditionOutput replaces storyEditionData.data, even when null. The popup's option buttons
 * only raise events; the presenter decides when to show or hide the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class StoryPublishView : View<StoryPublishPresenter, StoryPublishScreen, StoryPublishEndMessage>
    {
        [Header("Story Publish")]
        [SerializeField] private Button continueButton = default;
        [SerializeField] private Button goToWebsiteButton = default;
        [SerializeField] private Button viewStoryButton = default;
        [SerializeField] private Button downloadContentButton = default;
        [SerializeField] private Button exitButton = default;
        /// <summary>
        /// Sized to StoryData.StagesCount by default; SetStagesPreviews assumes at least that many
        /// elements.
        /// </summary>
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private TMPro.TMP_Text storyDescriptionText = default;
        /// <summary>
        /// Shown through the download content button and hidden after any export choice, while the
        /// characters choice finishes the screen instead.
        /// </summary>
        [SerializeField] private GameObject downloadPopup = default;
        [SerializeField] private Button downloadElementsButton = default;
        [SerializeField] private Button downloadCharactersButton = default;
        [SerializeField] private Button downloadCharactersSheetsButton = default;
        [SerializeField] private Button downloadStoryButton = default;

        [Header("Input & Output Data")]
        [SerializeField] private UserData userData = default;
        [SerializeField] private StoryEditionData storyEditionData = default;
        [SerializeField] private StoryNameEditionData storyNameEditionData = default;
        [SerializeField] private StageScenariosData stageScenariosData = default;

        public event Action OnShareStorySelected;
        public event Action OnGoToWebsiteSelected;
        public event Action OnViewStorySelected;
        public event Action OnExited;
        public event Action OnDownloadContentSelected;
        public event Action OnDownloadElementsSelected;
        public event Action OnDownloadCharactersSelected;
        public event Action OnDownloadCharactersSheetsSelected;
        public event Action OnDownloadStorySelected;

        protected override void OnInitialize()
        {
            // The .data values are passed as they are. The presenter tolerates a null user, name
            // edition or scenarios, but dereferences the story edition in several handlers.
            presenter = new StoryPublishPresenter(
                this,
                userData.data,
                storyEditionData.data,
                storyNameEditionData.data,
                stageScenariosData.data);
        }

        protected override void OnFinalize()
        {
            // Written unconditionally, so exiting or sharing leaves storyEditionData.data null.
            storyEditionData.data = presenter.StoryEditionOutput;
        }

        protected override void OnStart()
        {
            // continueButton and goToWebsiteButton raise different events, but the presenter
            // handles both the same way.
            continueButton.onClick.AddListener(OnSelectShareStory);
            goToWebsiteButton.onClick.AddListener(OnSelectGoToWebsite);
            exitButton.onClick.AddListener(OnExit);
            viewStoryButton.onClick.AddListener(OnSelectViewStory);
            downloadContentButton.onClick.AddListener(OnSelectDownloadContent);
            // The popup option buttons are subscribed at start whether or not the popup is
            // visible.
            downloadElementsButton.onClick.AddListener(OnSelectDownloadElements);
            downloadCharactersButton.onClick.AddListener(OnSelectDownloadCharacters);
            downloadCharactersSheetsButton.onClick.AddListener(OnSelectDownloadCharactersSheets);
            downloadStoryButton.onClick.AddListener(OnSelectDownloadStory);
        }

        protected override void OnDestruction()
        {
            // Every listener added in OnStart is removed with the same method reference.
            continueButton.onClick.RemoveListener(OnSelectShareStory);
            goToWebsiteButton.onClick.RemoveListener(OnSelectGoToWebsite);
            exitButton.onClick.RemoveListener(OnExit);
            viewStoryButton.onClick.RemoveListener(OnSelectViewStory);
            downloadContentButton.onClick.RemoveListener(OnSelectDownloadContent);
            downloadElementsButton.onClick.RemoveListener(OnSelectDownloadElements);
            downloadCharactersButton.onClick.RemoveListener(OnSelectDownloadCharacters);
            downloadCharactersSheetsButton.onClick.RemoveListener(OnSelectDownloadCharactersSheets);
            downloadStoryButton.onClick.RemoveListener(OnSelectDownloadStory);
        }

        private void OnSelectShareStory()
        {
            OnShareStorySelected?.Invoke();
        }

        private void OnSelectGoToWebsite()
        {
            OnGoToWebsiteSelected?.Invoke();
        }

        private void OnSelectViewStory()
        {
            OnViewStorySelected?.Invoke();
        }

        private void OnExit()
        {
            OnExited?.Invoke();
        }

        private void OnSelectDownloadContent()
        {
            OnDownloadContentSelected?.Invoke();
        }

        private void OnSelectDownloadElements()
        {
            OnDownloadElementsSelected?.Invoke();
        }

        private void OnSelectDownloadCharacters()
        {
            OnDownloadCharactersSelected?.Invoke();
        }

        private void OnSelectDownloadCharactersSheets()
        {
            OnDownloadCharactersSheetsSelected?.Invoke();
        }

        private void OnSelectDownloadStory()
        {
            OnDownloadStorySelected?.Invoke();
        }

        /// <summary>
        /// Set the previews of the stage scenarios.
        /// </summary>
        /// <param name="stageCaptures"></param>
        public void SetStagesPreviews(Sprite[] stageCaptures)
        {
            // Both arrays are indexed up to StoryData.StagesCount, so a shorter stageCaptures
            // throws IndexOutOfRangeException.
            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                stagePreviews[i].sprite = stageCaptures[i];
            }
        }

        /// <summary>
        /// Show the description of the story to publish.
        /// </summary>
        /// <param name="description">The description of the story.</param>
        public void SetStoryDescription(string description)
        {
            // Set once by the presenter constructor, and only when both the name edition and the
            // user are available.
            storyDescriptionText.text = description;
        }

        /// <summary>
        /// Shows the download content popup.
        /// </summary>
        public void ShowDownloadPopup()
        {
            // Only the popup object's visibility changes; its buttons keep their listeners either
            // way.
            downloadPopup.SetActive(true);
        }

        /// <summary>
        /// Hides the download content popup.
        /// </summary>
        public void HideDownloadPopup()
        {
            downloadPopup.SetActive(false);
        }
    }
}
