// Stand-in for UnityEngine.Collider2D, BoxCollider2D and Physics2D (Unity engine): 2D shapes placed by
// their transform, and the point query over the live ones.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        /// <summary>The shape's centre in the collider's local space.</summary>
        public Vector2 offset
        {
            get => m_Offset;
            set => m_Offset = value;
        }

        /// <summary>The world box around the shape; a collider without a shape is a point.</summary>
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(m_Offset), Vector3.zero);

        /// <summary>Whether the world point lies in the shape (z is not looked at).</summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        /// <summary>The box's size in local units.</summary>
        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        /// <summary>The box's 4 corners placed by the transform, and the world box around them.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector2 half = m_Size * 0.5f;
                Transform t = transform;
                var box = new Bounds(t.TransformPoint(offset + new Vector2(-half.x, -half.y)), Vector3.zero);
                box.Encapsulate(t.TransformPoint(offset + new Vector2(-half.x, half.y)));
                box.Encapsulate(t.TransformPoint(offset + new Vector2(half.x, half.y)));
                box.Encapsulate(t.TransformPoint(offset + new Vector2(half.x, -half.y)));
                return box;
            }
        }

        /// <summary>Tests the point in the box's own space, so a rotated box is tested exactly.</summary>
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x - offset.x) <= Mathf.Abs(m_Size.x) * 0.5f && Mathf.Abs(local.y - offset.y) <= Mathf.Abs(m_Size.y) * 0.5f;
        }
    }

    public static class Physics2D
    {
        /// <summary>Every layer but "Ignore Raycast" (layer 2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);

        /// <summary>
        /// The enabled collider on an active object, on a layer in layerMask, that holds the point;
        /// when several do, the last one found in hierarchy order (the one listed later, as drawn
        /// over the earlier ones), or null.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            Collider2D hit = null;
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.OverlapPoint(point))
                {
                    hit = collider;
                }
            }
            return hit;
        }
    }
}
