/*
 * Builds a test error from input fields and shows it by loading the "Error" scene additively over
 * the current one. The shared ErrorData is filled before the load, so the values are already in
 * place when the scene opens.
 */
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class ErrorDataTest : MonoBehaviour
    {
        [SerializeField]
        private ErrorData errorData;
        [SerializeField]
        private Sprite errorSprite;
        [SerializeField]
        private InputField testErrorTitleField;
        [SerializeField]
        private InputField testErrorDescriptionField;
        [SerializeField]
        private InputField testErrorButtonTextField;

        public void LoadTestError()
        {
            errorData.image = errorSprite;
            errorData.title = testErrorTitleField.text;
            errorData.description = testErrorDescriptionField.text;
            errorData.positiveButtonText = testErrorButtonTextField.text;

            // Runs when the positive button is used. Unloading by the same name passed to
            // LoadScene removes only the error overlay and leaves the current scene.
            errorData.positiveButtonAction = () =>
            {
                SceneManager.UnloadSceneAsync("Error");
            };

            SceneManager.LoadScene("Error", LoadSceneMode.Additive);
        }
    }
}
