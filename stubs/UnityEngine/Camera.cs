// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera looking down +z from its
// transform's position (its rotation is not used) over the Screen or its target texture; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic = true;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private RenderTexture m_TargetTexture;

        /// <summary>
        /// The first enabled camera (on an active object) tagged "MainCamera", or else the first
        /// enabled camera.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        public bool orthographic
        {
            get => m_Orthographic;
            set => m_Orthographic = value;
        }

        /// <summary>Half the height of the view, in world units.</summary>
        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        public float depth
        {
            get => m_Depth;
            set => m_Depth = value;
        }

        public int cullingMask
        {
            get => m_CullingMask;
            set => m_CullingMask = value;
        }

        public RenderTexture targetTexture
        {
            get => m_TargetTexture;
            set => m_TargetTexture = value;
        }

        public int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;

        public int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;

        public float aspect => (float)pixelWidth / pixelHeight;

        private Vector3 Eye => transform.position;

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 eye = Eye;
            float halfHeight = m_OrthographicSize, halfWidth = m_OrthographicSize * aspect;
            return new Vector3((position.x - eye.x) / (2f * halfWidth) + 0.5f, (position.y - eye.y) / (2f * halfHeight) + 0.5f,
                position.z - eye.z);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = Eye;
            float halfHeight = m_OrthographicSize, halfWidth = m_OrthographicSize * aspect;
            return new Vector3(eye.x + (position.x / pixelWidth - 0.5f) * 2f * halfWidth,
                eye.y + (position.y / pixelHeight - 0.5f) * 2f * halfHeight, eye.z + position.z);
        }

        /// <summary>The result's z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        /// <summary>
        /// Renders once now: the scripts on the camera's object get OnPreRender and OnPostRender;
        /// nothing is drawn, so the target stays blank.
        /// </summary>
        public void Render()
        {
            SendRenderMessages();
        }

        /// <summary>An enabled camera renders every frame, after the updates.</summary>
        private void LateUpdate()
        {
            SendRenderMessages();
        }

        private void SendRenderMessages()
        {
            foreach (string message in new[] { "OnPreRender", "OnPostRender" })
            {
                foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (script.isActiveAndEnabled) Engine.SendMessage(script, message);
                }
            }
        }
    }
}
