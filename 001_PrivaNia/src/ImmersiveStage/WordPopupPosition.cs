/*
 * Marks a spot in the scene and holds the word WordPopupController shows there.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class WordPopupPosition : MonoBehaviour
    {
        [SerializeField]
        private string word;

        public string GetWord()
        {
            return word;
        }
    }
}
