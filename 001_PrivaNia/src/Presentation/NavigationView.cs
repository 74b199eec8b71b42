/*
 * Unity view for the navigation screen. It holds references to UI widgets and to data assets, and
 * in OnInitialize it builds the presenter from the assets' current contents. Button, gallery and
 * popup input is re-raised as public events that the presenter handles, and the presenter updates
 * the widgets through the public methods. In OnFinalize the presenter's outputs are written back
 * into the same data assets. Errors and confirmations are not displayed here; they are raised
 * through OnErrorThrown and OnConfirmationThrown, carrying ErrorData or ConfirmationData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.Common;
using PrivaNia.Communication.Model;
using PrivaNia.DataHandling;
using PrivaNia.ImmersiveStage.Tutorial;
using PrivaNia.UI;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// Meets IThrowErrorView and IThrowConfirmationView through the OnErrorThrown and
    /// OnConfirmationThrown events declared below.
    /// </summary>
    public class NavigationView : View<NavigationPresenter, NavigationScreen, NavigationEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        // GALLERY
        [Header("Gallery")]
        [SerializeField] private ItemViewerMenu galleryStoriesViewer = default;

        // STORY INTERRUPTED
        [Header("Story Interrupted")]
        [SerializeField] private Button dismissStoryButton = default;
        [SerializeField] private Button continueStoryButton = default;


        // STORY VIEWER
        [Header("Story Viewer")]
        [SerializeField] private Button returnButton = default;
        /// <summary>
        /// These array sizes are only initial values. The loops below index them up to StagesCount
        /// and up to the length of the character data, so the arrays must have at least that many
        /// entries.
        /// </summary>
        [SerializeField] private Image[] stagePreviews = new Image[StoryData.StagesCount];
        [SerializeField] private Button[] stageEditButtons = new Button[StoryData.StagesCount];
        [SerializeField] private TMPro.TMP_Text storyNameText = default;
        [SerializeField] private Button continueStoryInViewButton = default;
        /// <summary>
        /// Used for any stage preview whose screenshot is null.
        /// </summary>
        [SerializeField] private Sprite stageThumbnailPlaceholder = default;
        [SerializeField] private PrivaNia.UI.StorySummaryPopupsController storySummaryPopupsController = default;
        [SerializeField] private PrivaNia.UI.StageDetailsPopUp stageDetailsPopUp = default;
        [SerializeField] private PrivaNia.UI.StoryCharacterElement[] characterSlots = new PrivaNia.UI.StoryCharacterElement[StoryData.CharacterSlotsCount];
        [SerializeField] private StoryProgressView storyProgressView = default;
        [SerializeField] private LocalAchievementsStarsGroup localAchievementsStarsGroup = default;
        [SerializeField] private Button deleteStoryButton = default;

        // Thumbnails
        [Header("Thumbnails")]
        [SerializeField] private Sprite placeholderStoryThumbnail = default;
        /// <summary>
        /// Read by the presenter to give gallery stories without a thumbnail an image.
        /// </summary>
        public Sprite PlaceholderStoryThumbnail { get => placeholderStoryThumbnail; }

        // OUTPUT DATA
        [Header("Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = default;
        [SerializeField] private StoryNameEditionData storyNameEditionData = default;
        [SerializeField] private StoryCharactersData storyCharactersData = default;
        [SerializeField] private StageScenariosData stageScenariosData = default;
        [SerializeField] private StageElementsData stageElementsData = default;
        [SerializeField] private StagesMusicData stagesMusicData = default;
        [SerializeField] private StoryTextData storyTextData = default;
        [SerializeField] private ActivityData activityData = default;
        [SerializeField] private UserData userData = default;
        [SerializeField] private LocalAchievementsStatusData localAchievementsStatusData = default;
        /// <summary>
        /// Its Completed flag is reset on every finalize.
        /// </summary>
        [SerializeField] private TutorialStateData bigNotificationStateData = default;

        // OTHER DATA
        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData = default;

        // ERROR DATA
        [Header("Error Data")]
        [SerializeField] private ErrorData getStoriesErrorData = default;
        /// <summary>
        /// Each error asset is sent unchanged, with no format arguments, through OnErrorThrown.
        /// </summary>
        [SerializeField] private ErrorData getStagesErrorData = default;
        [SerializeField] private ErrorData getStoryCharactersErrorData = default;
        [SerializeField] private ErrorData deleteStoryErrorData = default;

        // CONFIRMATION DATA
        [Header("Confirmation Data")]
        [SerializeField] private ConfirmationData deleteStoryConfirmationData = default;

        // Events
        public event Action<StoryData> OnEditStorySelected;
        /// <summary>
        /// The presenter subscribes to these events; each private relay method below raises one of
        /// them.
        /// </summary>
        public event Action<int> OnEditStageSelected;
        public event Action<int> OnStageDetailsSelected;
        public event Action OnContinueStoryInViewSelected;
        public event Action OnDeleteStorySelected;
        public event Action OnReturned;
        public event Action OnNewStoryStarted;
        public event Action OnInterruptedStoryContinued;
        public event Action OnInterruptedStoryDismissed;
        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;

        protected override void OnInitialize()
        {
            // The presenter constructor already calls back into this view (LoadCharacters,
            // ShowScreen, possibly GetStories), so those members must be usable at this point.
            presenter = new NavigationPresenter(this, userData.data, storyEditionData.data, storyNameEditionData.data, storyCharactersData.data, stageScenariosData.data, stageElementsData.data, stagesMusicData.data, storyTextData.data, localAchievementsStatusData.data);
        }

        protected override void OnFinalize()
        {
            // Any output the presenter left null clears its asset. For example, starting a new
            // story writes null into each story data asset.
            storyEditionData.data = presenter.StoryEditionOutput;
            storyNameEditionData.data = presenter.StoryNameEditionOutput;
            storyCharactersData.data = presenter.StoryCharactersOutput;
            stageScenariosData.data = presenter.StageScenariosOutput;
            stageElementsData.data = presenter.StageElementsOutput;
            stagesMusicData.data = presenter.StagesMusicOutput;
            storyTextData.data = presenter.StoryTextOutput;
            activityData.data = presenter.ActivityOutput;
            userData.data = presenter.UserOutput;
            localAchievementsStatusData.data = presenter.LocalAchievementsStatusOutput;
            bigNotificationStateData.Completed = false;
        }

        protected override void OnStart()
        {
            // Subscribes to buttons, gallery items and the stage edit buttons. OnDestruction
            // undoes each subscription.
            storySummaryPopupsController.OnStageDetailsSelected += OnSelectStageDetails;
            AddButtonListeners();
            AddGalleryMenuItemsListeners();
            AddStageEditButtonsListeners();
        }

        protected override void OnDestruction()
        {
            storySummaryPopupsController.OnStageDetailsSelected -= OnSelectStageDetails;
            RemoveButtonListeners();
            RemoveGalleryMenuItemsListeners();
            RemoveStageEditButtonsListeners();
        }

        private void AddButtonListeners()
        {
            dismissStoryButton.onClick.AddListener(OnDismissInterruptedStory);
            continueStoryButton.onClick.AddListener(OnContinueInterruptedStory);
            returnButton.onClick.AddListener(OnReturn);
            continueStoryInViewButton.onClick.AddListener(OnSelectContinueStoryInView);
            deleteStoryButton.onClick.AddListener(OnDeleteStory);
        }

        private void RemoveButtonListeners()
        {
            dismissStoryButton.onClick.RemoveListener(OnDismissInterruptedStory);
            continueStoryButton.onClick.RemoveListener(OnContinueInterruptedStory);
            returnButton.onClick.RemoveListener(OnReturn);
            continueStoryInViewButton.onClick.RemoveListener(OnSelectContinueStoryInView);
            deleteStoryButton.onClick.RemoveListener(OnDeleteStory);
        }

        /// <summary>
        /// Each button gets its own lambda that passes its index as the stage.
        /// </summary>
        private void AddStageEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; ++i)
            {
                // A fresh local per iteration is needed because the for-loop variable is shared by
                // all iterations. Without it, every lambda would see the final value of i.
                int stageIndex = i;
                stageEditButtons[i].onClick.AddListener(() => OnSelectEditStage(stageIndex));
            }
        }

        private void RemoveStageEditButtonsListeners()
        {
            for (int i = 0; i < stageEditButtons.Length; ++i)
            {
                // The lambdas added above cannot be removed by reference, so all listeners on each
                // edit button are cleared.
                stageEditButtons[i].onClick.RemoveAllListeners();
            }
        }

        private void AddGalleryMenuItemsListeners()
        {
            // Only StoryActivityItem entries among the menu items are subscribed.
            StoryActivityItem[] menuItems = galleryStoriesViewer.GetMenuItems().OfType<StoryActivityItem>().ToArray();

            if (menuItems != null)
            {
                for (int i = 0; i < menuItems.Length; ++i)
                {
                    // Each item can report either editing its story or creating a new one.
                    menuItems[i].OnEditSelected += OnEditStory;
                    menuItems[i].OnCreateNewSelected += OnStartNewStory;
                }
            }
        }

        private void RemoveGalleryMenuItemsListeners()
        {
            StoryActivityItem[] menuItems = galleryStoriesViewer.GetMenuItems().OfType<StoryActivityItem>().ToArray();

            if (menuItems != null)
            {
                for (int i = 0; i < menuItems.Length; ++i)
                {
                    menuItems[i].OnEditSelected -= OnEditStory;
                    menuItems[i].OnCreateNewSelected -= OnStartNewStory;
                }
            }
        }

        #region EventCalls

        /// <summary>
        /// Each relay below raises its public event, and does nothing if no presenter handler is
        /// attached.
        /// </summary>
        private void OnEditStory(StoryData storyData)
        {
            OnEditStorySelected?.Invoke(storyData);
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        private void OnStartNewStory()
        {
            OnNewStoryStarted?.Invoke();
        }

        private void OnSelectEditStage(int stageIndex)
        {
            OnEditStageSelected?.Invoke(stageIndex);
        }

        private void OnSelectStageDetails(int stageIndex)
        {
            OnStageDetailsSelected?.Invoke(stageIndex);
        }

        private void OnSelectContinueStoryInView()
        {
            OnContinueStoryInViewSelected?.Invoke();
        }

        private void OnDeleteStory()
        {
            OnDeleteStorySelected?.Invoke();
        }

        private void OnContinueInterruptedStory()
        {
            OnInterruptedStoryContinued?.Invoke();
        }

        private void OnDismissInterruptedStory()
        {
            OnInterruptedStoryDismissed?.Invoke();
        }
        #endregion EventCalls

        public void InitializeStoryDetailsPopUp(int lastCompletedStageIndex)
        {
            // The popup controller receives the details popup and the last finished stage index.
            storySummaryPopupsController.Initialize(stageDetailsPopUp, lastCompletedStageIndex);
        }

        public void LoadGalleryItems(List<StoryData> storiesData)
        {
            // The list passed in starts with the null create-new entry added by the presenter.
            galleryStoriesViewer.LoadItems(storiesData, -1);
        }

        public void SetStagesPreviews(Sprite[] stageCaptures)
        {
            // With no screenshots, the previews keep whatever sprites they already show.
            if (stageCaptures == null)
            {
                return;
            }

            for (int i = 0; i < StoryData.StagesCount; ++i)
            {
                // Stages without a capture show the placeholder sprite instead of an empty image.
                stagePreviews[i].sprite = stageCaptures[i] != null ? stageCaptures[i] : stageThumbnailPlaceholder;
            }
        }

        public void SetStoryName(string storyName)
        {
            storyNameText.text = storyName;
        }

        public void SetEditStageButtonActive(int stageIndex, bool activate)
        {
            // Hides or shows the whole button GameObject, not just its interactivity.
            stageEditButtons[stageIndex].gameObject.SetActive(activate);
        }

        public void SetStoryProgress(StoryProgressState storyProgressState)
        {
            storyProgressView.SetCurrentState(storyProgressState);
        }

        /// <summary>
        /// Walks the given character array, not the slots, so characterSlots must have at least
        /// that many entries. A null character empties its slot.
        /// </summary>
        public void LoadCharacters(CharacterData[] addedCharacters)
        {
            for(int i = 0; i < addedCharacters.Length; ++i)
            {
                if(addedCharacters[i] != null)
                {
                    string characterName = addedCharacters[i].sheetData.name;
                    BodyType characterBodyType = addedCharacters[i].bodyType;
                    Sprite characterThumbnail = addedCharacters[i].thumbnailSprite;
                    characterSlots[i].SetCharacterPreview(characterName, characterBodyType, characterThumbnail, null); 
                }
                else
                {
                    characterSlots[i].SetPreviewEmpty();
                }
            }
        }

        public void LoadLocalAchievements(bool[] unlockedStates)
        {
            // Star i is toggled to match the unlock flag at index i.
            for(int i = 0; i < unlockedStates.Length; ++i)
            {
                localAchievementsStarsGroup.ToggleStar(i, unlockedStates[i]);
            }
        }

        public void ShowStageDetails(int stageIndex, string story, Sprite preview)
        {
            // stageIndex must be within stagesInfoData.stageTitles.
            string title = stagesInfoData.stageTitles[stageIndex];
            storySummaryPopupsController.ShowStageDetails(title, story, preview);
        }

        public void ShowGetStoriesError()
        {
            OnErrorThrown?.Invoke(getStoriesErrorData, null);
        }

        public void ShowGetStagesError()
        {
            OnErrorThrown?.Invoke(getStagesErrorData, null);
        }

        public void ShowGetStoryCharactersError()
        {
            OnErrorThrown?.Invoke(getStoryCharactersErrorData, null);
        }

        public void ShowDeleteStoryError()
        {
            OnErrorThrown?.Invoke(deleteStoryErrorData, null);
        }

        public void ShowDeleteStoryConfirmation(Action onAccept)
        {
            // Wraps the callback so that accepting runs only the most recent onAccept.
            deleteStoryConfirmationData.acceptAction = () => onAccept?.Invoke();
            OnConfirmationThrown?.Invoke(deleteStoryConfirmationData);
        }
    }
}
