/*
 * Unity view for the help screen. It has one tab per story stage, each with a title, highlight,
 * scrollable message panel and cursor changer, plus video thumbnails that play clips through a
 * video player controller. OnStart wires listeners and fills in thumbnails, titles and help
 * messages. When story edition data exists, it also opens the tab of the stage being edited and
 * locks the later ones. Returns and playback errors are passed on as events, and OnDestruction
 * removes the listeners.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using PrivaNia.UI;
using Fentetor.MouseCursor;
using UnityEngine.AddressableAssets;

namespace PrivaNia.Presentation
{
    public class HelpView : View<HelpPresenter, HelpScreen, HelpEndMessage>, IThrowErrorView
    {
        [Header("Help")]
        [SerializeField]
        private Toggle[] tabs = new Toggle[StoryData.StagesCount];

        [SerializeField]
        private TabModifier[] tabsModifiers = new TabModifier[StoryData.StagesCount];
        [SerializeField]
        private ScrollRect[] tabsPanels = new ScrollRect[StoryData.StagesCount];

        [SerializeField]
        private TMP_Text[] tabTitles = new TMP_Text[StoryData.StagesCount];

        [SerializeField]
        private MouseCursorChanger[] mouseCursorChanger = new MouseCursorChanger[StoryData.StagesCount];

        [SerializeField]
        private Button returnButton = default;

        [SerializeField]
        private VideoPlayerController videoPlayerController = default;
        [SerializeField]
        private VideoThumbnail[] videoThumbnails = default;

        [Header("Input & Output Data")]
        [SerializeField]
        private StoryEditionData storyEditionData = default;

        [Header("Error Data")]
        [SerializeField]
        private ErrorData videoPlaybackError = default;

        [Header("Other Data")]
        [SerializeField]
        private StagesInfoData stagesInfoData = default;
        [SerializeField]
        private GameObject helpMessagePrefab = default;
        [SerializeField]
        private HelpData[] helpDatas = default;
        [SerializeField]
        private VideoThumbnailData[] videoThumbnailsData = default;

        private AssetReference videoClipReference;

        public event Action OnReturned;


        public event Action<ErrorData, string[]> OnErrorThrown;


        /* --------- LIFETIME ---------- */
        protected override void OnInitialize()
        {
            presenter = new HelpPresenter(this, storyEditionData.data);
        }

        protected override void OnStart()
        {
            returnButton.onClick.AddListener(OnReturn);

            videoPlayerController.OnPlaybackError += OnPlaybackError;

            foreach (var thumbnail in videoThumbnails)
            {
                thumbnail.OnSelected += SelectThumbnail;
            }

            for (int i = 0; i < tabs.Length; i++)
            {
                // All tabs share one handler, which ignores its argument and re-reads every tab's
                // isOn.
                tabs[i].onValueChanged.AddListener(ShowMessagesPanel);
            }

            // Content is filled before the active tab is chosen, so the panel that SetActiveTab
            // shows already holds its messages.
            SetupVideoThumbnails();
            SetTabTitles();
            AddMessages();

            // If help comes from a specific story selection, open the corresponding tab
            if (storyEditionData != null && storyEditionData.data != null)
            {
                SetActiveTab(storyEditionData.data.stageBeingEditedIndex);
            }            
        }

        protected override void OnDestruction()
        {
            returnButton.onClick.RemoveListener(OnReturn);

            videoPlayerController.OnPlaybackError -= OnPlaybackError;

            foreach (var thumbnail in videoThumbnails)
            {
                thumbnail.OnSelected -= SelectThumbnail;
            }

            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].onValueChanged.RemoveListener(ShowMessagesPanel);
            }

            if (videoClipReference != null)
            {
                videoClipReference.ReleaseAsset();
            }
        }

        // Methods that listen for events
        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        /* ----- PROCESS VISUAL INFO ----- */
        public void SetTabTitles()
        {
            for (int i = 0; i < tabTitles.Length; i++)
            {
                // stageTitles needs at least as many entries as tabTitles.
                tabTitles[i].text = stagesInfoData.stageTitles[i];
            }
        }

        public void SetActiveTab(int tabIndex)
        {
            if (tabIndex < 0 || tabIndex >= tabs.Length)
            {
                Debug.LogWarning("An incorrect tab index was tried to be set.", this.gameObject);
                return;
            }
            
            // Disable tabs that are locked
            for (int i = 0; i < StoryData.StagesCount; i++)
            {
                // Tabs up to and including the given one stay usable. For example, index 1 with
                // four stages leaves tabs 0 and 1 usable, while tabs 2 and 3 become
                // non-interactable and lose their cursor change.
                tabs[i].interactable = (i <= tabIndex);
                mouseCursorChanger[i].enabled = (i <= tabIndex);
            }

            // Deselect all tabs
            foreach (var tab in tabs)
            {
                // Without notification, ShowMessagesPanel does not fire, so the panels are
                // switched by hand below.
                tab.SetIsOnWithoutNotify(false);
            }

            // Force selection
            tabs[tabIndex].SetIsOnWithoutNotify(true);

            // Set background color
            foreach (TabModifier tabModifier in tabsModifiers)
            {
                tabModifier.TurnOff();
            }
            tabsModifiers[tabIndex].TurnOn();

            // Enable/Disable corresponding message board
            foreach (ScrollRect scrollRect in tabsPanels)
            {
                scrollRect.gameObject.SetActive(false);
            }
            tabsPanels[tabIndex].gameObject.SetActive(true);
        }

        private void ShowMessagesPanel(bool isSelected)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                // Each panel follows its own tab's isOn, so several panels can show if several
                // tabs are on.
                tabsPanels[i].gameObject.SetActive(tabs[i].isOn);
            }
        }

        public void SetupVideoThumbnails()
        {
            // On a length mismatch no thumbnail is filled at all.
            if (videoThumbnails.Length != videoThumbnailsData.Length)
            {
                Debug.LogWarning("Length of video thumbnails and data do not match", this.gameObject);
                return;
            }
            
            for (int i = 0; i < videoThumbnailsData.Length; i++)
            {
                videoThumbnails[i].SetTitle(videoThumbnailsData[i].title);
                videoThumbnails[i].SetThumbnail(videoThumbnailsData[i].thumbnail);
            }
        }

        public void AddMessages()
        {
            foreach (HelpData data in helpDatas)
            {
                // A message is added if it shows from the start or has been unlocked. Its stage
                // value picks the panel by index.
                if (data.shouldAppearOnListFromStart)
                {
                    AddMessage(tabsPanels[data.stage], data);
                } else if (data.unlocked)
                {
                    AddMessage(tabsPanels[data.stage], data);
                }
            }
        }

        private void AddMessage(ScrollRect scrollRect, HelpData helpData)
        {
            // The message is parented under the panel's content, so it becomes part of the
            // scrolled area.
            GameObject help = Instantiate(helpMessagePrefab, scrollRect.content.transform);
            HelpMessageContainer helpContainer = help.GetComponent<HelpMessageContainer>();
            
            helpContainer.SetData(helpData.title, helpData.text, helpData.audio);
        }

        private void SelectThumbnail(VideoThumbnail thumbnail)
        {
            // Matches by title, so the first data entry whose title equals the thumbnail's title
            // is played.
            VideoThumbnailData thumbnailData = Array.Find(videoThumbnailsData, delegate(VideoThumbnailData data)
            {
                return data.title == thumbnail.GetTitle();
            });
            
            PlayVideo(thumbnailData);
        }

        private void PlayVideo(VideoThumbnailData videoThumbnailData)
        {
            string url = videoThumbnailData.videoData.GetVideoUrlForCurrentPlatform();

            // A built player reads from the streaming assets folder, while the editor reads from a
            // StreamingAssetsDynamic folder under the project's data path. For example, in the
            // editor a platform URL of clip.mp4 becomes that folder plus /Standalone/clip.mp4.
            string basePath = !Application.isEditor ?
                Application.streamingAssetsPath :
                Application.dataPath + "/StreamingAssetsDynamic";
                
            videoPlayerController.SetUpVideo(basePath + "/Standalone/" + url, null, true);
        }


        /* --------- EVENTS AND METHODS FOR ERROR MANAGEMENT ---------- */
        private void OnPlaybackError()
        {
            // No format arguments are passed with the error.
            OnErrorThrown?.Invoke(videoPlaybackError, null);
        }
    }
}
