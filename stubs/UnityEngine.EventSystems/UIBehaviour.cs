// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI package): the base of the UI components, with IsActive.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        /// <summary>Whether the component is enabled and its object active in the hierarchy.</summary>
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
