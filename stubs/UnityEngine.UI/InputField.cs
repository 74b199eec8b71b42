// Stand-in for UnityEngine.UI.InputField (Unity UI package): the legacy input field's text and events, and the player's typing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        /// <summary>Setting it raises onValueChanged when it changes.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        // The player's keyboard input
        /// <summary>
        /// A user selecting all and typing typed: nothing when the field is read-only, inactive or not
        /// interactable; cut to the character limit when there is one; onValueChanged when the text changes.
        /// </summary>
        public void SimulateTyping(string typed)
        {
            if (m_ReadOnly || !IsActive() || !IsInteractable()) return;
            string value = typed ?? string.Empty;
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            text = value;
        }

        // The player's keyboard input
        /// <summary>A user ending the edit (Enter): onEndEdit with the text, when the field is active and interactable.</summary>
        public void SimulateSubmit()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
