/*
 * Relays a pointer press on this object to two callbacks, the click one first and then the down
 * one. Subscribing replaces any earlier callback rather than adding to it, so each slot holds at
 * most one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// Swaps between flipX = true and flipX = false.
    /// </summary>
    public class SpriteFlipControl: MonoBehaviour, IPointerDownHandler
    {
        private Action onPointerClick;
        private Action onPointerDown;

        public void OnPointerDown(PointerEventData eventData)
        {
            onPointerClick?.Invoke();
            onPointerDown?.Invoke();
        }

        public void SubscribeToPointerClick(Action callback)
        {
            onPointerClick = callback;
        }

        public void SubscribeToPointerDown(Action callback)
        {
            onPointerDown = callback;
        }
    }
}
