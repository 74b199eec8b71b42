/*
 * Broadcasts the mouse position every frame through a serializable UnityEvent, so listeners can be
 * connected in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PrivaNia.Tests
{
    [System.Serializable]
    public class Vector2Event : UnityEvent<Vector2> { }
    
    public class MousePosition : MonoBehaviour
    {
        public Vector2Event onMousePos = new Vector2Event();

        // Update is called once per frame
        void LateUpdate()
        {
            // Input.mousePosition is in screen pixels, and the Vector3 becomes a Vector2 by
            // dropping z.
            onMousePos?.Invoke(Input.mousePosition);
        }
    }
}
