// Stand-in for TMPro.TMP_InputField (TextMeshPro package): the text shown in its text component, limits, content type, events, and the player's typing.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, EmailAddress }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        /// <summary>The characters an e-mail address field takes besides ASCII letters and digits.</summary>
        private const string EmailSymbols = "!#$%&'*+-/=?^_`{|}~.@";

        [SerializeField] private TMP_Text m_TextComponent;
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private bool m_MultiLine;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

        /// <summary>The text that shows the field's text.</summary>
        public TMP_Text textComponent => m_TextComponent;

        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = value; }

        /// <summary>An e-mail address field is single-line.</summary>
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                if (value == ContentType.EmailAddress) m_MultiLine = false;
            }
        }

        public bool multiLine => m_MultiLine;

        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }

        /// <summary>Setting it shows it in the text component and raises onValueChanged when it changes.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }

        // The player's keyboard input
        /// <summary>
        /// A user selecting all and typing typed: nothing when the field is read-only, inactive or not
        /// interactable; a single-line field drops line breaks, an e-mail field the characters it does not take;
        /// cut to the character limit when there is one; onValueChanged when the text changes.
        /// </summary>
        public void SimulateTyping(string typed)
        {
            if (m_ReadOnly || !IsActive() || !IsInteractable()) return;
            string value = typed ?? string.Empty;
            if (!m_MultiLine) value = value.Replace("\r", "").Replace("\n", "");
            if (m_ContentType == ContentType.EmailAddress) value = new string(value.Where(IsEmailCharacter).ToArray());
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            text = value;
        }

        // The player's keyboard input
        /// <summary>A user pressing Enter: onSubmit then onEndEdit with the text, when the field is active and interactable.</summary>
        public void SimulateSubmit()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnSubmit.Invoke(m_Text);
            m_OnEndEdit.Invoke(m_Text);
        }

        private static bool IsEmailCharacter(char c) =>
            c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || EmailSymbols.IndexOf(c) >= 0;
    }
}
