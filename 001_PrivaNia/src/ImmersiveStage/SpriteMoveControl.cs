/*
 * Reports a drag on this handle. A press sets the dragging flag and raises OnMoveStart and the
 * single down callback. Every frame until release, the drag callback gets the mouse position
 * converted to world space. The public events allow many listeners, while each Subscribe call
 * replaces its one callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// When dragged it sets the position of the sprite to the mouse position.
    /// </summary>
    public class SpriteMoveControl: MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action OnMoveStart;
        public event Action OnMoveEnd;

        private bool dragging;
        private Action<Vector3> onPointerDrag;
        private Action onPointerDown;

        private void Update()
        {
            if (dragging)
            {
                // Called once per frame while held, not only when the mouse moves, so the callback
                // can receive the same point on consecutive frames.
                onPointerDrag?.Invoke(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            dragging = true;
            OnMoveStart?.Invoke();
            onPointerDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
            OnMoveEnd?.Invoke();
        }

        public void SubscribeToPointerDrag(Action<Vector3> callback)
        {
            onPointerDrag = callback;
        }

        public void SubscribeToPointerDown(Action callback)
        {
            onPointerDown = callback;
        }
    }
}
