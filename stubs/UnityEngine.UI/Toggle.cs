// Stand-in for UnityEngine.UI.Toggle and ToggleGroup (Unity UI package): isOn with its event, flipped by a click, one on per group.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Setting it raises onValueChanged when it changes; the group turns the others off.</summary>
        public bool isOn { get => m_IsOn; set => Set(value, true); }

        /// <summary>The group this toggle belongs to (a toggle joins it while enabled).</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group == value) return;
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this, true);
                }
            }
        }

        /// <summary>Sets isOn without raising onValueChanged (the group still turns the others off, silently).</summary>
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private bool InActiveGroup => m_Group != null && m_Group.isActiveAndEnabled && IsActive();

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            // A group that does not allow switching off keeps its last toggle on.
            if (!value && InActiveGroup && !m_Group.allowSwitchOff && !m_Group.AnyOtherToggleOn(this)) return;
            m_IsOn = value;
            if (m_IsOn && InActiveGroup) m_Group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) m_OnValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        /// <summary>A click flips isOn when the toggle is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>The toggles of a group: turning one on turns the others off.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        private readonly List<Toggle> toggles = new List<Toggle>();

        internal bool allowSwitchOff => m_AllowSwitchOff;

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        internal bool AnyOtherToggleOn(Toggle toggle) => toggles.Any(t => t != toggle && t.isOn);

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (Toggle other in toggles.ToList())
            {
                if (other == toggle) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }
    }
}
