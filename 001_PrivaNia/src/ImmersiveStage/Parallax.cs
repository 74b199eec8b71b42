using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    /// <summary>
    /// This class creates the parallax effect to provide the stage with a sense of depth.
    /// </summary>
    public class Parallax : MonoBehaviour
    {
        private float startpos;
        private Transform cam;

        [SerializeField] private float parallaxEffect;

        private void Start()
        {
            startpos = transform.position.x;
            cam = Camera.main.transform;
        }

        /// <summary>
        /// The layer sits at its start x plus the camera x times the factor: factor 0.5 with camera
        /// at 20 places it 10 right of start. A factor of 1 keeps it fixed relative to the camera;
        /// 0 leaves it still.
        /// </summary>
        private void Update()
        {
            float dist = (cam.position.x * parallaxEffect);
            transform.position = new Vector3(startpos + dist, transform.position.y, transform.position.z);
        }
    }
}
