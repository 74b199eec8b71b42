// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI package): the current event system and what the pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject pointerOver;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            if (current == this) current = systems.Count > 0 ? systems[0] : null;
            base.OnDisable();
        }

        /// <summary>Whether the pointer is over an object of the UI (one the player moved it onto).</summary>
        public bool IsPointerOverGameObject() => pointerOver != null && pointerOver.activeInHierarchy;

        /// <summary>
        /// The player's pointer: moves it onto target (null: over no UI object, e.g. the bare stage), sending
        /// pointer exit to the objects it leaves and pointer enter to those it reaches, up to their common parent.
        /// </summary>
        internal void MovePointerOver(GameObject target, PointerEventData eventData)
        {
            GameObject old = pointerOver;
            if (old == target) return;
            Transform common = CommonParent(old, target);
            if (old != null)
            {
                for (Transform t = old.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, eventData, ExecuteEvents.pointerExitHandler);
                }
            }
            pointerOver = target;
            if (target != null)
            {
                for (Transform t = target.transform; t != null && t != common; t = t.parent)
                {
                    ExecuteEvents.Execute(t.gameObject, eventData, ExecuteEvents.pointerEnterHandler);
                }
            }
        }

        private static Transform CommonParent(GameObject a, GameObject b)
        {
            if (a == null || b == null) return null;
            for (Transform t = a.transform; t != null; t = t.parent)
            {
                for (Transform u = b.transform; u != null; u = u.parent)
                {
                    if (t == u) return t;
                }
            }
            return null;
        }
    }
}
