/*
 * Static helpers that configure TextMeshPro input fields. The general helper chooses the character
 * limit from whether the field is multi-line. The register and login helpers each switch the field
 * to email-address content type and apply their own fixed limit.
 */
using TMPro;

namespace PrivaNia.UI
{
    public static class InputFieldLimitUtility
    {
        private const int SingleLineCharacterLimit = 255;
        private const int MultiLineCharacterLimit = 30000;
        private const int RegisterCharacterLimit = 12;
        private const int UserCodeSizeWithSeparator = 5;
        private const int LoginCharacterLimit = 17;

        public static void LimitCharactersInInputField(TMP_InputField inputField)
        {
            // A multi-line field gets 30000 characters and a single-line field gets 255, so a
            // notes box and a one-line box can share this call.
            inputField.characterLimit = inputField.multiLine ? MultiLineCharacterLimit : SingleLineCharacterLimit;
        }

        public static void FormatRegisterField(TMP_InputField inputField)
        {
            inputField.contentType = TMP_InputField.ContentType.EmailAddress;
            inputField.characterLimit = RegisterCharacterLimit;
        }

        public static void FormatLoginField(TMP_InputField inputField)
        {
            inputField.contentType = TMP_InputField.ContentType.EmailAddress;
            inputField.characterLimit = LoginCharacterLimit;
        }
    }
}
