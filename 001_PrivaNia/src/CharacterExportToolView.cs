/*
 * Turns clicks on the back, take-photo, discard-photo and save-photo buttons into C# events for
 * other code to subscribe to. Listeners are attached in Start, and every listener on the four
 * buttons is cleared in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharacterExportToolView : MonoBehaviour
{
    [SerializeField] private Button backButton;
    [SerializeField] private Button takePhotoButton;
    [SerializeField] private Button discardPhotoButton;
    [SerializeField] private Button savePhotoButton;

    public event Action OnBackButtonPressed;
    public event Action OnTakePhotoButtonPressed;
    public event Action OnDiscardPhotoButtonPressed;
    public event Action OnSavePhotoButtonPressed;

    private void Start()
    {
        // Each lambda reads the event at click time, so subscribers added after Start still get
        // clicks, and a click with no subscribers does nothing.
        backButton.onClick.AddListener(() => OnBackButtonPressed?.Invoke());
        takePhotoButton.onClick.AddListener(() => OnTakePhotoButtonPressed?.Invoke());
        discardPhotoButton.onClick.AddListener(() => OnDiscardPhotoButtonPressed?.Invoke());
        savePhotoButton.onClick.AddListener(() => OnSavePhotoButtonPressed?.Invoke());
    }

    private void OnDestroy()
    {
        // RemoveAllListeners also drops listeners that other code added to these buttons.
        backButton.onClick.RemoveAllListeners();
        takePhotoButton.onClick.RemoveAllListeners();
        discardPhotoButton.onClick.RemoveAllListeners();
        savePhotoButton.onClick.RemoveAllListeners();
    }
}
