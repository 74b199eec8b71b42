// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI package): a UI element's colour, material, canvas and rect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The material set on this graphic (null when it uses the default one).</summary>
        public virtual Material material { get => m_Material; set => m_Material = value; }

        /// <summary>The canvas this graphic is drawn on: the nearest one among its parents.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>Sizes the rect to the graphic's own content; a plain graphic has none.</summary>
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }
}
