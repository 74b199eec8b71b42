/*
 * Times each left-button hold, and a short release that is not over UI tests the physics layers at
 * the mouse's world point. A hit on a SpriteTransformer selects it: its UI controls are enabled,
 * limb controls are enabled for characters, it is put on top, foreground sprites fade and
 * OnCharacterSelected fires. A miss or a UI-layer hit deselects, which undoes these steps and
 * raises OnCharacterDeselected. Movement reports from the UI controls set the drag flag and raise
 * OnSelectedCharacterMovementUpdated.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivaNia.ImmersiveStage
{
	/// <summary>
	/// Activates the controllers for the sprite when a valid object is clicked by the mouse.
	/// </summary>
	public class SpriteSelector : MonoBehaviour
	{
		[SerializeField] private LimbsControlToggle limbsControls;
		[SerializeField] private SpriteUIControls uiControls;
		[SerializeField] private LayerMask hitLayers;
		[SerializeField] private LayerMask UILayer;
		[Range(0, 1)]
		[SerializeField] private float foregroundSpritesAlpha;
		[SerializeField] private float maxClickHoldTime;

		private float clickHold = 0f;
		private bool characterSelected;
		private bool isEnabled = true;
		private bool characterDragged;

		public event Action OnCharacterSelected;
		public event Action OnCharacterDeselected;
		public event Action OnSelectedCharacterMovementUpdated;

		public SpriteRenderer[] ForegroundSprites
		{
			get;
			set;
		}

		private void Start()
		{
			uiControls.OnMoved += OnMoveCharacter;
			uiControls.OnMovementStopped += OnStopCharacterMovement;
		}

		private void OnDestroy()
		{
			uiControls.OnMoved -= OnMoveCharacter;
			uiControls.OnMovementStopped -= OnStopCharacterMovement;
		}

		private void Update()
		{
			if (Input.GetKey(KeyCode.Mouse0))
			{
				clickHold += Time.deltaTime;
			}

			if (Input.GetKeyUp(KeyCode.Mouse0))
			{
				// Only short presses count as clicks: with maxClickHoldTime 0.2, a 0.1 s press
				// tries a selection and a 0.5 s hold does nothing. The timer resets on every
				// release.
				if (clickHold < maxClickHoldTime)
				{
					if (!EventSystem.current.IsPointerOverGameObject())
					{
						TrySelectCharacter();
					}
				}

				clickHold = 0f;
			}
		}

		private void OnMoveCharacter()
		{
			characterDragged = true;
			OnSelectedCharacterMovementUpdated?.Invoke();
		}

		private void OnStopCharacterMovement()
		{
			characterDragged = false;
			OnSelectedCharacterMovementUpdated?.Invoke();
		}

		private void TrySelectCharacter()
		{
			// Only click selection is gated; direct calls to SelectSpriteTransformer and
			// DeselectCharacter ignore this flag.
			if (!isEnabled)
			{
				return;
			}

			Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), hitLayers);

			// An empty click deselects, and so does a hit on a layer in the UI mask.
			if (!hit || (UILayer & (1 << hit.gameObject.layer)) != 0)
			{
				DeselectCharacter();

				return;
			}

			SpriteTransformer spriteTransformer = hit.gameObject.GetComponent<SpriteTransformer>();

			SelectSpriteTransformer(spriteTransformer);
		}

		/// <summary>
		/// Has no guard on the current state, so an empty click with nothing selected still raises
		/// OnCharacterDeselected and its listeners run again.
		/// </summary>
		public void DeselectCharacter()
		{
			uiControls.DisableControls();

			limbsControls.DisableControls();
			limbsControls.DeactivateOthers();

			ResetForegroundAlpha();

			characterSelected = false;
			OnCharacterDeselected?.Invoke();
		}

		public void StartedControlling()
		{
			// Pushes the timer to the limit, so the release that ends a control interaction fails
			// the "clickHold < maxClickHoldTime" test and neither selects nor deselects.
			clickHold = maxClickHoldTime;
		}

		public void Enable()
		{
			isEnabled = true;
		}

		public void Disable()
		{
			isEnabled = false;
		}

		/// <summary>
		/// Selecting another object while one is selected raises no deselect event; the limb
		/// controls are just retargeted or disabled.
		/// </summary>
		public void SelectSpriteTransformer(SpriteTransformer spriteTransformer)
		{
			uiControls.EnableControls(spriteTransformer);
			characterSelected = true;

			if (spriteTransformer.GetObjectType() == StageObjectType.Character)
			{
				limbsControls.SetLimbsToControl(spriteTransformer);
				limbsControls.DeactivateOthers();
				limbsControls.EnableControls();
			}
			else
			{
				limbsControls.DisableControls();
				limbsControls.DeactivateOthers();
			}

			spriteTransformer.PutOnTop();

			ModifyForegroundAlpha();
			OnCharacterSelected?.Invoke();
		}

		public bool CharacterSelected()
		{
			return characterSelected;
		}

		public bool CharacterDragged()
		{
			return characterDragged;
		}

		/// <summary>
		/// Keeps each sprite's RGB and replaces only its alpha; with foregroundSpritesAlpha 0.3 the
		/// foreground is drawn at 30% opacity until ResetForegroundAlpha sets it back to 1.
		/// </summary>
		private void ModifyForegroundAlpha()
		{
			if (ForegroundSprites == null)
			{
				return;
			}

			foreach (SpriteRenderer foregroundSprite in ForegroundSprites)
			{
				foregroundSprite.color = new Color(foregroundSprite.color.r, foregroundSprite.color.g, foregroundSprite.color.b, foregroundSpritesAlpha);
			}
		}

		private void ResetForegroundAlpha()
		{
			if (ForegroundSprites == null)
			{
				return;
			}

			foreach (SpriteRenderer foregroundSprite in ForegroundSprites)
			{
				foregroundSprite.color = new Color(foregroundSprite.color.r, foregroundSprite.color.g, foregroundSprite.color.b, 1);
			}
		}
	}
}
