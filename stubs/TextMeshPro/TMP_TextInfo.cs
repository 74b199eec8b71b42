// Stand-in for TMPro.TMP_TextInfo, TMP_CharacterInfo, TMP_MeshInfo and TMP_VertexDataUpdateFlags (TextMeshPro package): the characters and lines of a text.
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>The text's characters (rich-text tags parsed out, a sprite tag counting as one), lines and vertex colours.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { colors32 = new Color32[0] } };
    }

    /// <summary>One character: visible unless white space; its quad's four vertices start at vertexIndex.</summary>
    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public int vertexIndex;
        public int materialReferenceIndex;
    }

    /// <summary>The vertex colours of one material's mesh: four per character.</summary>
    public struct TMP_MeshInfo
    {
        public Color32[] colors32;
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0, Colors32 = 16 }
}
