/*
 * Holds a text label whose transparency can be stepped up or down, keeping the text's RGB color
 * and clamping alpha to the range 0 to 1.
 */
using TMPro;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class WordPopup : MonoBehaviour
    {
        [SerializeField] private TMP_Text textMesh;

        public void SetText(string text)
        {
            textMesh.text = text;
        }

        /// <summary>
        /// A step past 0 lands exactly on 0: alpha 0.1 minus step 0.25 gives 0, not −0.15.
        /// </summary>
        public void SubstractAlpha(float step)
        {
            if (textMesh.color.a - step < 0)
            {
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0);
                return;
            }
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, textMesh.color.a - step);
        }

        public void AddAlpha(float step)
        {
            // Same clamp at the top: alpha never exceeds 1.
            if (textMesh.color.a + step > 1)
            {
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1);
                return;
            }
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, textMesh.color.a + step);
        }

        public void MakeTransparent()
        {
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0);
        }
    }
}
