// Stand-in for UnityEngine.UI.ScrollRect (Unity UI package): content and viewport, the scroll axes and the horizontal scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }

        public bool vertical { get => m_Vertical; set => m_Vertical = value; }

        /// <summary>
        /// 0 with the content's left edge at the viewport's, 1 with its right edge at the viewport's. A content
        /// no wider than the viewport reads 1 when it starts right of the viewport's left edge, else 0. Setting it
        /// moves the content.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                if (m_Content == null) return 0f;
                (float viewMin, float viewMax) = HorizontalExtent(ViewRect);
                (float contentMin, float contentMax) = HorizontalExtent(m_Content);
                float hidden = (contentMax - contentMin) - (viewMax - viewMin);
                if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
                return (viewMin - contentMin) / hidden;
            }
            set
            {
                if (m_Content == null) return;
                (float viewMin, float viewMax) = HorizontalExtent(ViewRect);
                (float contentMin, float contentMax) = HorizontalExtent(m_Content);
                float hidden = (contentMax - contentMin) - (viewMax - viewMin);
                float offset = viewMin - value * hidden - contentMin;
                Vector3 p = m_Content.position;
                m_Content.position = new Vector3(p.x + offset, p.y, p.z);
            }
        }

        private RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        private static (float min, float max) HorizontalExtent(RectTransform rt)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (Mathf.Min(corners[0].x, corners[2].x), Mathf.Max(corners[0].x, corners[2].x));
        }
    }
}
