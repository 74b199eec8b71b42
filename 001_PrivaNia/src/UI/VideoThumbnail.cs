/*
 * Thumbnail entry for a video, with an image and a title. Clicking its button raises OnSelected
 * with the entry itself, and GetTitle reads back the title currently shown.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class VideoThumbnail : MonoBehaviour
    {
        [SerializeField] private Image thumbnail;
        [SerializeField] private TMP_Text title;
        [SerializeField] private Button button;

        public event Action<VideoThumbnail> OnSelected;
        
        private void Awake()
        {
            button.onClick.AddListener(() =>
            {
                OnSelected?.Invoke(this);
            });
        }

        private void OnDestroy()
        {
            // The click lambda is not stored, so it is cleared by removing every listener on the
            // button.
            button.onClick.RemoveAllListeners();
        }

        public void SetThumbnail(Sprite image)
        {
            thumbnail.sprite = image;
        }

        public void SetTitle(string text)
        {
            title.SetText(text);
        }

        public string GetTitle()
        {
            return title.text;
        }
    }
}
