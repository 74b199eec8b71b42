/*
 * Animates the TextMeshPro text on the same object by recoloring one character at a time. It steps
 * once every speed seconds and wraps back to the first character. Each full pass paints every
 * visible character with the current color, and the next pass uses the next entry of colors,
 * cycling to the start. The coroutine starts on each enable and ends only if colors is null or
 * empty.
 */
using UnityEngine;
using System.Collections;

using TMPro;

namespace PrivaNia.UI
{
    public class LoadingTextEffect : MonoBehaviour
    {
        [SerializeField] private Color[] colors;
        [SerializeField] private float speed;

        /// <summary>
        /// A field, so the color sequence resumes where it stopped when the object is enabled
        /// again, while the character position restarts at 0.
        /// </summary>
        private int colorIndex;
        private TMP_Text m_TextComponent;

        private Coroutine vertexColorsRoutine;

        private void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();
        }

        private void OnEnable()
        {
            StartCoroutine(AnimateVertexColors());
        }

        /// <summary>
        /// Method to animate character colors to create a ripple sequence.
        /// </summary>
        private IEnumerator AnimateVertexColors()
        {
            m_TextComponent.ForceMeshUpdate();
            var textInfo = m_TextComponent.textInfo;
            int currentCharacter = 0;
            Color32[] vertexColors;
            Color32 color = m_TextComponent.color;

            while (true)
            {
                int characterCount = textInfo.characterCount;

                // If No Characters then just yield and wait for some text to be added
                if (characterCount == 0)
                {
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }

                if (colors == null)
                {
                    yield break;
                }

                if (colors.Length == 0)
                {
                    yield break;
                }

                color = colors[colorIndex];

                // Get the index of the material / sub text object used by this character.
                int meshIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;

                // Get a reference to the vertex color
                vertexColors = textInfo.meshInfo[meshIndex].colors32;

                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;

                if (textInfo.characterInfo[currentCharacter].isVisible)
                {
                    // A visible character is a quad of four vertices, so all four get the color to
                    // keep it uniform; invisible characters such as spaces are skipped but still
                    // take one step of delay.
                    vertexColors[vertexIndex + 0] = color;
                    vertexColors[vertexIndex + 1] = color;
                    vertexColors[vertexIndex + 2] = color;
                    vertexColors[vertexIndex + 3] = color;

                    m_TextComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
                }

                // Example with 3 characters and colors A and B: characters 0, 1 and 2 turn A, then
                // colorIndex moves to 1 and the next pass paints them B.
                if (currentCharacter + 1 == characterCount)
                {
                    colorIndex++;
                    if (colorIndex >= colors.Length)
                    {
                        colorIndex = 0;
                    }
                }

                currentCharacter = (currentCharacter + 1) % characterCount;

                yield return new WaitForSeconds(speed);
            }
        }
    }
}
