/*
 * Restyles a tab label from its Toggle. It expects a Toggle on the same object and takes the first
 * TMP_Text among its children. Whenever the toggle value changes, it applies the text color and
 * font from onData or offData. TurnOn and TurnOff are public, so callers can also set the look
 * directly, for example for the initial state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class TabModifier : MonoBehaviour
    {
        private Toggle toggle;
        private TMP_Text text;

        [SerializeField] TabModifierData onData;
        [SerializeField] TabModifierData offData;

        private void Awake()
        {
            toggle = GetComponent<Toggle>();
            text = GetComponentInChildren<TMP_Text>();
        }

        void Start()
        {
            // Only later changes are followed; the toggle's starting value is not applied here.
            toggle.onValueChanged.AddListener(ToggleOnOff);
        }

        private void OnDestroy()
        {
            toggle.onValueChanged.RemoveListener(ToggleOnOff);
        }

        private void ToggleOnOff(bool isOn)
        {
            if (isOn)
            {
                TurnOn();
            }
            else
            {
                TurnOff();
            }
        }

        public void TurnOn()
        {
            text.color = onData.textColor;
            text.font = onData.fontAsset;
        }

        public void TurnOff()
        {
            text.color = offData.textColor;
            text.font = offData.fontAsset;
        }
    }
}
