/*
 * Flips a bool on each click of the attached Button, swaps the icon between onSprite and
 * offSprite, and raises OnToggled with the new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ToggleButton : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Image toggleIcon;

    [Header("Settings")]
    [SerializeField] private bool isOn = true;
    [SerializeField] private Sprite onSprite;
    [SerializeField] private Sprite offSprite;

    public event Action<bool> OnToggled;

    public bool IsOn { get { return isOn; } }

    private Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener( OnToggle );
        // Shows the serialized starting state before any click; with isOn true, the icon starts as
        // onSprite.
        SetCurrentToggleState();
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener( OnToggle );
    }

    private void SetCurrentToggleState()
    {
        toggleIcon.sprite = isOn ? onSprite : offSprite;
    }

    private void OnToggle()
    {
        isOn = !isOn;
        SetCurrentToggleState();
        OnToggled?.Invoke(isOn);
    }

    /// <summary>
    /// Lets code toggle exactly as a click does, so OnToggled fires here too.
    /// </summary>
    public void ToggleState()
    {
        OnToggle();
    }
}
