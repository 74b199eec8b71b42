/*
 * Turns press-and-hold on this UI element into a per-frame drag callback. Pointer down stores the
 * press position and raises OnRotateStart and then onPointerDown. While held, each Update passes
 * that stored press position, not the current pointer, to the drag callback. Pointer up raises
 * OnRotateEnd.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage {

    public class LimbRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

        [SerializeField]
        Transform limbToControl;

        public event Action OnRotateStart;
        public event Action OnRotateEnd;

        public Transform LimbToControl {
            set { limbToControl = value; }
        }

        /// <summary>
        /// The press position is stored with z 0, since the event position is a Vector2.
        /// </summary>
        private Vector3 startRotPos = Vector2.zero;

        private bool dragging;

        private Action<Vector3> onPointerDrag;
        private Action onPointerDown;

        void Update () {
            if(dragging) {
                onPointerDrag?.Invoke(startRotPos);
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            startRotPos = eventData.position;
            dragging = true;
            OnRotateStart?.Invoke();
            onPointerDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData) {
            dragging = false;
            OnRotateEnd?.Invoke();
        }

        /// <summary>
        /// Assignment replaces any earlier callback, so only the last subscriber is called; the
        /// same holds for SubscribeToPointerDown.
        /// </summary>
        public void SubscribeToPointerDrag(Action<Vector3> callback) {
            onPointerDrag = callback;
        }

        public void SubscribeToPointerDown(Action callback) {
            onPointerDown = callback;
        }
    }
}
