// Stand-in for UnityEngine.Canvas, RenderMode and CanvasGroup (Unity UI module): the canvas settings and a group's alpha and interactable flags.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>An overlay canvas over the player's screen; its RectTransforms are in screen pixels.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }

        /// <summary>Texts compute their text info as they change, and there is no layout to rebuild: nothing is pending.</summary>
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>A group's alpha and flags; Selectables under a non-interactable group are not interactable.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;

        public float alpha { get => m_Alpha; set => m_Alpha = value; }

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

    }
}
