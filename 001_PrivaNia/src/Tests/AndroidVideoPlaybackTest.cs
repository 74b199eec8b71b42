/*
 * Plays one of four sample videos. Each public method fills the folder and file slots of a URL
 * template and passes the result to PlayVideo. PlayVideo starts the video in handheld mode when
 * the fullscreen toggle is on and in the embedded player otherwise. The A clips are MP4 and the B
 * clips WebM, so together they cover both formats.
 */
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class AndroidVideoPlaybackTest : MonoBehaviour
    {
        [SerializeField]
        private VideoPlayerController videoPlayerController;
        [SerializeField]
        private Toggle fullscreenToggle;

        /// <summary>
        /// {0} takes the folder name and {1} the file name.
        /// </summary>
        private const string BaseVideosUrl = "https://assets-dev.storyapp.example/common/videos/{0}/{1}";

        private void PlayVideo(string videoUrl)
        {
            if (fullscreenToggle.isOn)
            {
                videoPlayerController.StartVideoInHandheld(videoUrl);
            }
            else
            {
                videoPlayerController.StartVideoInPlayer(videoUrl);
            }
        }

        public void PlayA1Video()
        {
            string videoUrl = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_A_1", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_A1.mp4");
            PlayVideo(videoUrl);
        }
        public void PlayA2Video()
        {
            string videoUrl = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_A_2", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_A2.mp4");
            PlayVideo(videoUrl);
        }
        public void PlayB1Video()
        {
            string videoUrl = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_B_1", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_B1.webm");
            PlayVideo(videoUrl);
        }
        public void PlayB2Video()
        {
            string videoUrl = string.Format(BaseVideosUrl, "EXPORT_PLATAFORMA_B_2", "HISTORIAS_PARA_ARMAR_ASISTENCIAS_T01C01_PLATAFORMA_B2.webm");
            PlayVideo(videoUrl);
        }
    }
}
