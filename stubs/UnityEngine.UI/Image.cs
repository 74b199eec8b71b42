// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI package): a sprite or a texture shown in the UI.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        /// <summary>The canvas's reference pixels per unit (Unity's default).</summary>
        private const float ReferencePixelsPerUnit = 100f;

        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        /// <summary>Sizes the rect to the sprite's pixels (scaled by its pixels per unit against the canvas's 100).</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            float scale = m_Sprite.pixelsPerUnit / ReferencePixelsPerUnit;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width / scale, m_Sprite.rect.height / scale);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }
}
