/*
 * Feeds a MyStoryPopupView from test buttons. Start attaches the button listeners, and OnDestroy
 * removes the same methods. AddWord passes the typed word to the view and then clears the field.
 */
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class MyStoryPopupViewTest : MonoBehaviour
    {
        [SerializeField]
        private InputField inputField;
        [SerializeField]
        private Button addWordButton;
        [SerializeField]
        private Button addHelpPhraseButton;
        [SerializeField]
        private MyStoryPopupView myStoryPopupView;

        // Start is called before the first frame update
        void Start()
        {
            addWordButton.onClick.AddListener(AddWord);
            addHelpPhraseButton.onClick.AddListener(AddHelpPhrases);
        }
        private void OnDestroy()
        {
            addWordButton.onClick.RemoveListener(AddWord);
            addHelpPhraseButton.onClick.RemoveListener(AddHelpPhrases);
        }

        private void AddWord()
        {
            // An empty field or a missing field adds nothing, so no blank entries reach the list.
            if(inputField && !string.IsNullOrEmpty(inputField.text))
            {
                myStoryPopupView.AddWordToList(inputField.text);
                inputField.text = "";
            }
        }

        private void AddHelpPhrases()
        {
            // Builds 20 numbered sample phrases, "Demo Frase 0" to "Demo Frase 19".
            string[] helpPhrases = new string[20];

            for(int i = 0; i < helpPhrases.Length; i++)
            {
                helpPhrases[i] = $"Demo Frase {i}";
            }
        }
    }
}
