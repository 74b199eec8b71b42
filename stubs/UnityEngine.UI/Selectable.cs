// Stand-in for UnityEngine.UI.Selectable (Unity UI package): interactable, honouring the parent CanvasGroups, and the target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>The graphic that shows this control's state.</summary>
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

        /// <summary>The target graphic when it is an Image.</summary>
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        public Animator animator => GetComponent<Animator>();

        /// <summary>As the editor does when the component is added: the object's own graphic is the target.</summary>
        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        /// <summary>Interactable, and no enabled CanvasGroup above it (or on it) is non-interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (CanvasGroup group in GetComponentsInParent<CanvasGroup>())
            {
                if (group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }
}
