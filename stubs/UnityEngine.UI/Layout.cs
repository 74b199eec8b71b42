// Stand-in for UnityEngine.UI.LayoutElement, LayoutRebuilder and AspectRatioFitter (Unity UI package): layout settings; no layout engine runs.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_PreferredWidth = -1f;

        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }

        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
    }

    public sealed class LayoutRebuilder
    {
        /// <summary>There is no layout engine: the rects already are what they were set to.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    /// <summary>With HeightControlsWidth, keeps the rect's width at aspectRatio times its height.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, HeightControlsWidth }

        [SerializeField] private AspectMode m_AspectMode;
        [SerializeField] private float m_AspectRatio = 1f;

        public AspectMode aspectMode
        {
            get => m_AspectMode;
            set
            {
                m_AspectMode = value;
                UpdateRect();
            }
        }

        public float aspectRatio
        {
            get => m_AspectRatio;
            set
            {
                m_AspectRatio = value;
                UpdateRect();
            }
        }

        private void UpdateRect()
        {
            var rt = (RectTransform)transform;
            Rect r = rt.rect;
            if (m_AspectMode == AspectMode.HeightControlsWidth)
            {
                rt.sizeDelta = new Vector2(rt.sizeDelta.x + r.height * m_AspectRatio - r.width, rt.sizeDelta.y);
            }
        }
    }
}
