/*
 * Connects the sprite selector, the work-area toggle, the clean button, camera movement, blur and
 * the word popup, so none of them needs a reference to the others. Selecting a character disables
 * camera movement and shows the blur, and deselecting reverses both. Turning the toggle on
 * deselects any character and stops camera movement. Each frame it decides whether the word popup
 * is shown, and it turns reports of character movement into camera auto-scroll using the
 * selector's drag flag.
 */
using PrivaNia.ImmersiveStage.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
	/// <summary>
	/// Mediator class to communicate modules that don't reference directly each other.
	/// </summary>
	public class ImmersiveStageMediator: MonoBehaviour
	{
		[SerializeField] private WordPopupController wordPopupController;
		[SerializeField] private SpriteSelector spriteSelector;
		[SerializeField] private Blur blurEffect;
		[SerializeField] private TutorialControls tutorialControls;
		[SerializeField] private Toggle workAreaButton;
		[SerializeField] private CameraMovement cameraMovement;
		[SerializeField] private Button cleanButton;

		private void Start()
		{
			// Listener order matters here: UnityEvent calls runtime listeners in the order they
			// were added. A deselection raises OnCharacterDeselected, which re-enables camera
			// movement, and it runs before the camera check, so that check can disable movement
			// again when the toggle turns on.
			workAreaButton.onValueChanged.AddListener(DeselectCharacterIfSelected);
			workAreaButton.onValueChanged.AddListener(MediateCameraMovementActivation);

			spriteSelector.OnCharacterSelected += cameraMovement.DisableCameraMovement;
			spriteSelector.OnCharacterSelected += ActivateBlur;

			spriteSelector.OnCharacterDeselected += cameraMovement.EnableCameraMovement;
			spriteSelector.OnCharacterDeselected += DeactivateBlur;

			spriteSelector.OnSelectedCharacterMovementUpdated += OnSelectedCharacterMovementUpdate;

			cleanButton.onClick.AddListener(spriteSelector.DeselectCharacter);
		}

		/// <summary>
		/// Removes exactly the handlers added in Start; method-group delegates compare equal, so
		/// each subtraction detaches its matching subscription.
		/// </summary>
		private void OnDestroy()
		{
			workAreaButton.onValueChanged.RemoveListener(DeselectCharacterIfSelected);
			workAreaButton.onValueChanged.RemoveListener(MediateCameraMovementActivation);

			spriteSelector.OnCharacterSelected -= cameraMovement.DisableCameraMovement;
			spriteSelector.OnCharacterSelected -= ActivateBlur;

			spriteSelector.OnCharacterDeselected -= cameraMovement.EnableCameraMovement;
			spriteSelector.OnCharacterDeselected -= DeactivateBlur;

			spriteSelector.OnSelectedCharacterMovementUpdated -= OnSelectedCharacterMovementUpdate;

			cleanButton.onClick.RemoveListener(spriteSelector.DeselectCharacter);
		}

		private void Update()
		{
			MediateWordPopupController();
		}

		private void MediateCameraMovementActivation(bool toggleState)
		{
			if (toggleState && cameraMovement.IsEnabled())
			{
				cameraMovement.DisableCameraMovement();

				return;
			}

			if (!toggleState && !cameraMovement.IsEnabled())
			{
				cameraMovement.EnableCameraMovement();
			}
		}

		private void DeselectCharacterIfSelected(bool toggleState)
		{
			if (toggleState && spriteSelector.CharacterSelected())
			{
				spriteSelector.DeselectCharacter();
			}
		}

		private void MediateWordPopupController()
		{
			// Runs every frame; the IsActive checks keep Activate and Deactivate from being called
			// again while the popup is already in the wanted state.
			if (!spriteSelector.CharacterSelected() && !tutorialControls.HasActiveTutorial() && !wordPopupController.IsActive())
			{
				wordPopupController.Activate();

				return;
			}

			if (spriteSelector.CharacterSelected() || tutorialControls.HasActiveTutorial())
			{
				if (wordPopupController.IsActive())
				{
					wordPopupController.Deactivate();
				}
			}
		}

		private void ActivateBlur()
		{
			blurEffect.gameObject.SetActive(true);
			blurEffect.SetSortingOrder();
		}

		private void DeactivateBlur()
		{
			blurEffect.gameObject.SetActive(false);
		}

		private void OnSelectedCharacterMovementUpdate()
		{
			cameraMovement.DetermineAutoScroll(spriteSelector.CharacterDragged());
		}
	}
}
