// Stand-in for TMPro.TMP_Text and TextMeshProUGUI (TextMeshPro package): the text, its look, and its text info computed from the text.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex RichTextTag = new Regex(@"^/?(#[0-9a-fA-F]{3,8}|[a-zA-Z][a-zA-Z-]*(\s*=.*|\s+.*)?)$");

        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private float m_fontSize = 36f;

        private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
        private string parsedText;
        private bool parsed;

        /// <summary>Setting it rebuilds the text info (the mesh), as the canvas update would.</summary>
        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value;
                ForceMeshUpdate();
            }
        }

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }

        /// <summary>The characters and lines of the current text; one instance for the text's life, refilled as it changes.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (!parsed || parsedText != m_text) ForceMeshUpdate();
                return m_textInfo;
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        /// <summary>
        /// Recomputes the text info from the text: rich-text tags are not characters (a sprite tag is one visible
        /// character, a br tag a line break); white space is invisible; lines are the line breaks plus one. The
        /// vertex colours start at the text's colour.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var visible = new List<bool>();
            int lines = 1;
            string source = m_text ?? string.Empty;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '<')
                {
                    int end = source.IndexOf('>', i + 1);
                    string tag = end > i ? source.Substring(i + 1, end - i - 1) : null;
                    if (tag != null && RichTextTag.IsMatch(tag))
                    {
                        if (tag.StartsWith("sprite")) visible.Add(true);
                        else if (tag == "br")
                        {
                            visible.Add(false);
                            lines++;
                        }
                        i = end;
                        continue;
                    }
                }
                if (c == '\n') lines++;
                visible.Add(!char.IsWhiteSpace(c));
            }

            int count = visible.Count;
            m_textInfo.characterCount = count;
            m_textInfo.lineCount = lines;
            m_textInfo.characterInfo = new TMP_CharacterInfo[count];
            for (int i = 0; i < count; i++)
            {
                m_textInfo.characterInfo[i] = new TMP_CharacterInfo { isVisible = visible[i], vertexIndex = 4 * i, materialReferenceIndex = 0 };
            }
            var colors = new Color32[4 * count];
            Color32 vertexColor = color;
            for (int i = 0; i < colors.Length; i++) colors[i] = vertexColor;
            m_textInfo.meshInfo = new[] { new TMP_MeshInfo { colors32 = colors } };
            parsedText = m_text;
            parsed = true;
        }

        /// <summary>Hands the changed vertex data to the renderer; there is none to draw here.</summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
