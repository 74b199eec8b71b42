// Stand-in for UnityEngine.Renderer, SpriteRenderer and SpriteDrawMode (Unity engine): draw order and
// material state; a sprite renderer's bounds come from its sprite and its transform.
namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2,
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material m_Material;
        /// <summary>Set once material has handed out this renderer's own copy.</summary>
        private bool materialIsOwn;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        /// <summary>
        /// This renderer's own material: the first read copies the shared one (or makes the default
        /// sprite material), as Unity does; later reads give the same copy.
        /// </summary>
        public Material material
        {
            get
            {
                if (!materialIsOwn)
                {
                    if (m_Material != null)
                    {
                        string sharedName = m_Material.name;
                        m_Material = new Material(m_Material) { name = sharedName + " (Instance)" };
                    }
                    else
                    {
                        m_Material = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default (Instance)" };
                    }
                    materialIsOwn = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                materialIsOwn = true;
            }
        }

        /// <summary>The material as it is, without copying it (this renderer's copy once material has made one).</summary>
        public Material sharedMaterial => m_Material;

        /// <summary>The world box the renderer covers; a renderer with nothing to draw has none.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private SpriteDrawMode m_DrawMode = SpriteDrawMode.Simple;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>Leaving Simple mode starts the size at the sprite's size, as Unity does.</summary>
        public SpriteDrawMode drawMode
        {
            get => m_DrawMode;
            set
            {
                if (m_DrawMode == SpriteDrawMode.Simple && value != SpriteDrawMode.Simple) m_Size = size;
                m_DrawMode = value;
            }
        }

        /// <summary>The drawn size in local units: the sprite's own size in Simple mode.</summary>
        public Vector2 size
        {
            get
            {
                if (m_DrawMode == SpriteDrawMode.Simple && m_Sprite != null) return m_Sprite.rect.size / m_Sprite.pixelsPerUnit;
                return m_Size;
            }
            set => m_Size = value;
        }

        /// <summary>
        /// The sprite's rectangle around its pivot (sized by size when not Simple), its 4 corners
        /// placed by the transform (position, rotation, lossyScale), and the box around them.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                Vector2 drawn = size;
                Vector2 pivot = new Vector2(m_Sprite.pivot.x / m_Sprite.rect.width, m_Sprite.pivot.y / m_Sprite.rect.height);
                Vector2 min = -Vector2.Scale(pivot, drawn);
                Vector2 max = min + drawn;
                Transform t = transform;
                var box = new Bounds(t.TransformPoint(new Vector3(min.x, min.y, 0f)), Vector3.zero);
                box.Encapsulate(t.TransformPoint(new Vector3(min.x, max.y, 0f)));
                box.Encapsulate(t.TransformPoint(new Vector3(max.x, max.y, 0f)));
                box.Encapsulate(t.TransformPoint(new Vector3(max.x, min.y, 0f)));
                return box;
            }
        }
    }
}
