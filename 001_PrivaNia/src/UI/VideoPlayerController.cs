/*
 * Plays a video from a URL through one of two UIs chosen by platform. In the editor or on
 * non-mobile platforms, a built-in player is used, with play/pause, mute and a seek slider driven
 * by VideoPlayer events. A cover panel switches between idle, loading and playing. On mobile, a
 * handheld panel shows a preview and a button that opens the OS full-screen player. Controls stay
 * non-interactive until the started event fires. Playback end and errors are reported through
 * OnCompletePlayback and OnPlaybackError.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace PrivaNia.UI
{
    [RequireComponent(typeof(VideoPlayer))]
    public class VideoPlayerController : MonoBehaviour
    {
        [Header("Main Panels")]
        [SerializeField] private GameObject builtInPlayerPanel;
        [SerializeField] private GameObject handheldPlayerPanel;

        [Header("Built-in Playback")]
        [SerializeField] private Button playButton;
        [SerializeField] private Image playButtonImage;
        [SerializeField] private Sprite playIcon;
        [SerializeField] private Sprite pauseIcon;
        [SerializeField] private Button audioButton;
        [SerializeField] private Image audioButtonImage;
        [SerializeField] private Sprite audioOnIcon;
        [SerializeField] private Sprite audioOffIcon;
        [SerializeField] private Slider videoTimeSlider;
        [SerializeField] private GameObject coverPanel;
        [SerializeField] private GameObject idleImage;
        [SerializeField] private GameObject loadingImage;

        [Header("Handheld Playback")]
        [SerializeField] private Button handheldPlayButton;
        [SerializeField] private Image handheldPreview;
        [SerializeField] private Image handheldDefaultTumbnail;
        [SerializeField] private Color handheldBackgroundColor;

        private VideoPlayer videoPlayer;
        /// <summary>
        /// Mirrors the play/pause button state; OnStart resets it to false and EndReached sets it
        /// to true.
        /// </summary>
        private bool isPaused;

        public event Action OnCompletePlayback;
        public event Action OnPlaybackError;

        private void Awake()
        {
            playButton.onClick.AddListener(ChangePlayState);
            audioButton.onClick.AddListener(ChangeAudioState);
            videoTimeSlider.onValueChanged.AddListener(ChangeTime);
            playButton.interactable = false;
            audioButton.interactable = false;
            videoTimeSlider.interactable = false;

            videoPlayer = GetComponent<VideoPlayer>();
            videoPlayer.started += OnStart;
            videoPlayer.loopPointReached += EndReached;
            videoPlayer.errorReceived += ErrorReceived;
            videoPlayer.seekCompleted += OnSeekCompleted;

            // The same platform test appears in SetUpVideo, so the panel chosen here matches the
            // playback path used later.
            if (Application.isEditor || !Application.isMobilePlatform)
            {
                EnableBuiltInPlayerUI();
                SetIdleState();
            }
            else
            {
                EnableHandheldPlayerUI();
            }
        }

        private void LateUpdate()
        {
            if (videoPlayer.isPlaying)
            {
                // Uses the silent setter so following playback does not trigger ChangeTime and
                // cause a seek on every frame.
                videoTimeSlider.SetValueWithoutNotify((float)videoPlayer.clockTime);
            }
        }

        private void OnDestroy()
        {
            playButton.onClick.RemoveListener(ChangePlayState);
            audioButton.onClick.RemoveListener(ChangeAudioState);
            videoTimeSlider.onValueChanged.RemoveListener(ChangeTime);
            videoPlayer.started -= OnStart;
            videoPlayer.loopPointReached -= EndReached;
            videoPlayer.errorReceived -= ErrorReceived;
            videoPlayer.seekCompleted -= OnSeekCompleted;
        }

        private void SetLoadingState()
        {
            coverPanel.SetActive(true);
            loadingImage.SetActive(true);
            idleImage.SetActive(false);
        }

        private void SetIdleState()
        {
            coverPanel.SetActive(true);
            loadingImage.SetActive(false);
            idleImage.SetActive(true);
        }

        private void SetPlayingState()
        {
            coverPanel.SetActive(false);
            loadingImage.SetActive(false);
            idleImage.SetActive(false);
        }

        /// <summary>
        /// Seeks to the slider value in seconds and shows the loading cover, which OnSeekCompleted
        /// removes when the seek finishes.
        /// </summary>
        private void ChangeTime(float time)
        {
            SetLoadingState();
            videoPlayer.time = time;
        }

        private void ChangePlayState()
        {
            if (!isPaused)
            {
                videoPlayer.Pause();
                playButtonImage.sprite = playIcon;
            }
            else
            {
                videoPlayer.Play();
            }

            // Flipped after either branch, so consecutive clicks alternate between pause and play.
            isPaused = !isPaused;
        }

        private void ChangeAudioState()
        {
            // Audio track 0 is toggled and then read back, so the icon reflects the player's
            // actual mute state.
            videoPlayer.SetDirectAudioMute(0, !videoPlayer.GetDirectAudioMute(0));
            audioButtonImage.sprite = videoPlayer.GetDirectAudioMute(0) ? audioOffIcon : audioOnIcon;
        }

        private void OnStart(VideoPlayer player)
        {
            SetPlayingState();
            // The slider range is the clip length in seconds, matching the clockTime values
            // written in LateUpdate.
            videoTimeSlider.maxValue = (float)player.length;
            videoTimeSlider.SetValueWithoutNotify(0);
            playButton.interactable = true;
            audioButton.interactable = true;
            videoTimeSlider.interactable = true;
            playButtonImage.sprite = pauseIcon;
            isPaused = false;
        }

        private void EndReached(VideoPlayer player)
        {
            playButtonImage.sprite = playIcon;
            isPaused = true;
            OnCompletePlayback?.Invoke();
        }

        private void ErrorReceived(VideoPlayer player, string error)
        {
            OnPlaybackError?.Invoke();
        }

        private void OnSeekCompleted(VideoPlayer source)
        {
            SetPlayingState();
        }

        private void EnableBuiltInPlayerUI()
        {
            builtInPlayerPanel.SetActive(true);
            handheldPlayerPanel.SetActive(false);
        }

        private void EnableHandheldPlayerUI()
        {
            builtInPlayerPanel.SetActive(false);
            handheldPlayerPanel.SetActive(true);
        }

        private void SetHandheldPlayer(string videoUrl, Sprite preview, bool showDefaultThumbnail)
        {
            if(preview != null)
            {
                handheldPreview.sprite = preview;
            }
            
            handheldDefaultTumbnail.gameObject.SetActive(showDefaultThumbnail);
            handheldPlayButton.gameObject.SetActive(true);

            // Existing listeners are removed first, so repeated setup binds only the latest URL to
            // the button.
            handheldPlayButton.onClick.RemoveAllListeners();
            handheldPlayButton.onClick.AddListener(() => { StartVideoInHandheld(videoUrl); });
        }

        private void PlayVideo(string videoUrl)
        {
            // Stops any current clip before switching the URL, so the new URL starts from a fresh
            // Play.
            videoPlayer.Stop();
            videoPlayer.url = videoUrl;
            videoPlayer.Play();
        }

        /// <summary>
        /// Empty or null URLs are rejected before any UI changes; preview and showDefaultThumbnail
        /// matter only on the handheld path.
        /// </summary>
        public void SetUpVideo(string videoUrl, Sprite preview = null, bool showDefaultThumbnail = true)
        {
            if (string.IsNullOrEmpty(videoUrl))
            {
                Debug.LogWarning("The video URL is null or empty.", gameObject);
                return;
            }

            if (Application.isEditor || !Application.isMobilePlatform)
            {
                StartVideoInPlayer(videoUrl);
            }
            else
            {
                SetHandheldPlayer(videoUrl, preview, showDefaultThumbnail);
            }
        }

        public void StartVideoInPlayer(string videoUrl)
        {
            if (string.IsNullOrEmpty(videoUrl))
            {
                Debug.LogWarning("The video URL is null or empty.", gameObject);
                return;
            }

            SetLoadingState();
            PlayVideo(videoUrl);
        }

        public void StartVideoInHandheld(string videoUrl)
        {
            if (string.IsNullOrEmpty(videoUrl))
            {
                Debug.LogWarning("The video URL is null or empty.", gameObject);
                return;
            }

            // Hands playback to the platform's full-screen player with full controls, bypassing
            // the VideoPlayer and its events.
            Handheld.PlayFullScreenMovie(videoUrl, handheldBackgroundColor, FullScreenMovieControlMode.Full);
        }
    }
}
