/*
 * Spins this object around the negative z axis at a frame-rate independent speed.
 */
using UnityEngine;

namespace PrivaNia.UI
{
    public class LoadingSpinner : MonoBehaviour
    {
        [SerializeField] private float speed = 500f;

        private void Update()
        {
            // Rotate takes degrees, so speed is in degrees per second; at the default 500 this is
            // about 8.3 degrees per frame at 60 fps.
            transform.Rotate(Vector3.back * speed * Time.deltaTime);
        }
    }
}
