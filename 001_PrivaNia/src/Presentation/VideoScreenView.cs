/*
 * Shows a video screen from a VideoData asset when GenericView's Start calls ApplyData. It fills
 * the texts and the button, stops the background music and sets up playback. When the asset asks
 * for it, the action button stays disabled until the player reports that playback is complete.
 * Playback errors are passed on through OnErrorThrown with the videoPlaybackError asset. Pressing
 * the button restarts the background music named in bgMusicToPlay before the supplied action runs.
 * OnDestruction removes the player subscriptions and the button listeners.
 */
using System;
using PrivaNia.Audio;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Presentation
{
    public class VideoScreenView : GenericView, IThrowErrorView
    {
        [Header("Video Data")]
        [SerializeField] private VideoData videoData;
        
        [Header("Video References")]
        [SerializeField] private Image headerImage;
        [SerializeField] private TMP_Text titleField;
        [SerializeField] private TMP_Text descriptionField;
        [SerializeField] private VideoPlayerController videoPlayerController;
        [SerializeField] private TMP_Text actionButtonText;
        [SerializeField] private Button actionButton;

        [Header("Error Data")]
        [SerializeField] private ErrorData videoPlaybackError;
        
        [Header("Return Music To")]
        [SerializeField] private string bgMusicToPlay;

        public event Action<ErrorData, string[]> OnErrorThrown;

        //Drawer methods

        protected override void ApplyData()
        {
            SetHeaderImage(videoData.headerSprite);
            SetTitle(videoData.title);
            SetDescription(videoData.description);
            SetActionButtonText(videoData.buttonText);

            // With no action set, no listener is added at all, including the one that restarts the
            // music.
            if(videoData.buttonAction != null)
                SetActionButtonBehaviour(videoData.buttonAction);

            // When blocking, EnableActionButton is subscribed to completion and unsubscribes
            // itself after it first runs.
            if(videoData.blockScreenUntilFinished)
            {
                DisableActionButton();
                videoPlayerController.OnCompletePlayback += EnableActionButton;
            }

            else
                EnableActionButton();

            videoPlayerController.OnPlaybackError += OnPlaybackError;

            // The current track stops before the video is set up, and only the action button's
            // listener starts music again.
            BGMusicSceneManager.sceneInstance.StopTrack();
            SetUpVideo();
        }

        //Default methods

        protected override void OnDestruction()
        {
            // Removing EnableActionButton again is harmless if it already unsubscribed itself,
            // since removing an absent delegate does nothing.
            if(videoData.blockScreenUntilFinished)
                videoPlayerController.OnCompletePlayback -= EnableActionButton;

            videoPlayerController.OnPlaybackError -= OnPlaybackError;

            actionButton.onClick.RemoveAllListeners();
        }

        private void SetUpVideo()
        {
            string videoUrl = videoData.GetVideoUrlForCurrentPlatform();

            // The editor reads from a StreamingAssetsDynamic folder under Assets, and builds use
            // the streaming assets path; example: URL "intro.mp4" in a build gives
            // streamingAssetsPath + "/Standalone/intro.mp4".
            string rootStoragePath = Application.isEditor ? Application.dataPath + "/StreamingAssetsDynamic" : Application.streamingAssetsPath;

            videoPlayerController.SetUpVideo($"{rootStoragePath}/Standalone/{videoUrl}");
        }

        //API methods

        public void SetHeaderImage(Sprite sprite)
        {
            headerImage.sprite = sprite;
        }

        public void SetTitle(string text)
        {
            titleField.SetText(text);
        }

        public void SetDescription(string text)
        {
            descriptionField.SetText(text);
        }

        public void SetActionButtonText(string text)
        {
            actionButtonText.SetText(text);
        }

        public void SetActionButtonBehaviour(UnityEngine.Events.UnityAction action)
        {
            actionButton.onClick.RemoveAllListeners();
            // The music listener is added ahead of the supplied action.
            actionButton.onClick.AddListener(()=>{
                BGMusicSceneManager.sceneInstance.PlayTrack(bgMusicToPlay, false);
            });
            actionButton.onClick.AddListener(action);
        }

        private void EnableActionButton()
        {
            actionButton.interactable = true;

            // Unsubscribes so that any later completion leaves the button as it is.
            if(videoData.blockScreenUntilFinished)
                videoPlayerController.OnCompletePlayback -= EnableActionButton;
        }

        private void DisableActionButton() => actionButton.interactable = false;

        /// <summary>
        /// Passes null as the second argument, so handlers must accept a missing string array.
        /// </summary>
        private void OnPlaybackError() => OnErrorThrown?.Invoke(videoPlaybackError, null);
    }
}
