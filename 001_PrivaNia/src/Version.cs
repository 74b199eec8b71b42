/*
 * Writes the application's version string into the TextMeshProUGUI on the same GameObject when it
 * wakes.
 */
using TMPro;
using UnityEngine;

namespace PrivaNia
{
    public class Version : MonoBehaviour
    {
        private TextMeshProUGUI versionTextField;

        void Awake()
        {
            // There is no RequireComponent here, so the text component must be added to the
            // GameObject by hand.
            versionTextField = GetComponent<TextMeshProUGUI>();
            versionTextField.text = Application.version;
            
        }
    }
}
