// Stand-in for UnityEngine.Material and UnityEngine.Shader (Unity engine): a material holds the colours
// and textures set on it by property name; a shader is only a name here.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>The shader of that name, one object per name.</summary>
        public static Shader Find(string name)
        {
            // Any name gets a Shader here, even one naming no real shader, whereas Unity's
            // Shader.Find returns null when it finds no shader of that name.
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private List<string> m_ColorNames = new List<string>();
        [SerializeField] private List<Color> m_Colors = new List<Color>();
        [SerializeField] private List<string> m_TextureNames = new List<string>();
        [SerializeField] private List<Texture> m_Textures = new List<Texture>();

        private Material()
        {
            name = "";
        }

        public Material(Shader shader) : this()
        {
            m_Shader = shader;
        }

        public Material(Material source) : this()
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_ColorNames.AddRange(source.m_ColorNames);
            m_Colors.AddRange(source.m_Colors);
            m_TextureNames.AddRange(source.m_TextureNames);
            m_Textures.AddRange(source.m_Textures);
        }

        public Shader shader
        {
            get => m_Shader;
            set => m_Shader = value;
        }

        public void SetColor(string name, Color value)
        {
            int i = m_ColorNames.IndexOf(name);
            if (i < 0)
            {
                m_ColorNames.Add(name);
                m_Colors.Add(value);
            }
            else
            {
                m_Colors[i] = value;
            }
        }

        public void SetTexture(string name, Texture value)
        {
            int i = m_TextureNames.IndexOf(name);
            if (i < 0)
            {
                m_TextureNames.Add(name);
                m_Textures.Add(value);
            }
            else
            {
                m_Textures[i] = value;
            }
        }

        public Texture GetTexture(string name)
        {
            int i = m_TextureNames.IndexOf(name);
            return i < 0 ? null : m_Textures[i];
        }
    }
}
