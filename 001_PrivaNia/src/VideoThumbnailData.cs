/*
 * An editor-created asset pairing a title and a thumbnail sprite with a video's data.
 */
using UnityEngine;
using PrivaNia.Presentation;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Video Thumbnail Data", menuName = "ScriptableObjects/Video Thumbnail Data")]
    public class VideoThumbnailData : ScriptableObject
    {
        public string title;
        public Sprite thumbnail;
    	public VideoData videoData;
    }
}
