// Stand-in for UnityEngine.TextAsset (Unity engine): a text file's contents as bytes and as UTF-8 text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private byte[] m_Bytes = new byte[0];

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            name = "";
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        public string text => Encoding.UTF8.GetString(m_Bytes);

        public byte[] bytes => (byte[])m_Bytes.Clone();

        public override string ToString() => text;
    }
}
