/*
 * Describes a video screen as an asset: header, texts, a button with its runtime action, and a
 * default video URL with per-platform overrides. CopyDataFrom copies one asset's settings into
 * another. GetVideoUrlForCurrentPlatform picks the URL for the platform currently running.
 */
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Video Data", menuName = "ScriptableObjects/Inputs-Outputs/Generic/Video Data")]
    public class VideoData : ScriptableObject
    {
        public Sprite headerSprite;
        public string title;
        [TextArea(3, 5)]
        public string description;
        public string buttonText;
        public UnityAction buttonAction;
        public string defaultVideoUrl;
        public PlatformUrlDictionary platformOverrideUrls;
        public bool blockScreenUntilFinished;

        /// <summary>
        /// Copies every field except buttonAction, so this asset's current action stays as it was.
        /// </summary>
        public void CopyDataFrom(VideoData data)
        {
            headerSprite = data.headerSprite;
            title = data.title;
            description = data.description;
            buttonText = data.buttonText;
            defaultVideoUrl = data.defaultVideoUrl;
            platformOverrideUrls = data.platformOverrideUrls;
            blockScreenUntilFinished = data.blockScreenUntilFinished;
        }

        /// <summary>
        /// Example: with an override only for Android, a run on Android gets that URL and every
        /// other platform gets defaultVideoUrl; platformOverrideUrls must not be null.
        /// </summary>
        public string GetVideoUrlForCurrentPlatform()
        {
            if(!platformOverrideUrls.ContainsKey(Application.platform))
                return defaultVideoUrl;
            
            return platformOverrideUrls[Application.platform];
        }
    }
}
