/*
 * Shows a scaled copy of a character body prefab inside a UI container and dresses it from content
 * chosen elsewhere. ChangeBodyPart and ChangeSkinColor store the head, face expressions, current
 * expression, hair color and skin color in fields, then push them to the current CharacterBody.
 * Because the state is kept, a body loaded later through LoadNewBody gets the same look reapplied.
 * The skin color also picks the background tint behind the character. ResizeCaptureRectTransforms
 * fits the two capture rectangles to the loaded body.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
	public class CharacterPreviewer : MonoBehaviour
	{
		[SerializeField]
		private RectTransform prefabContainer;
		[SerializeField]
		private RectTransform fullCaptureRectTransform;
		[SerializeField]
		private RectTransform headCaptureRectTransform;
		[SerializeField]
		[Range(1, 100)]
		private float previewScaleFactor = 50f;

		[Header("Color setup for background")]

		[SerializeField]
		private Image characterBackground;

		[SerializeField]
		private CharacterColors skinColors;

		[SerializeField]
		private Color contrastingColorPrimary;
		[SerializeField]
		private Color contrastingColorSecondary;

		[SerializeField]
		private Color defaultBackgroundColor;

		/// <summary>
		/// Skin colors that get contrastingColorPrimary or contrastingColorSecondary as background;
		/// Awake fills them by palette index.
		/// </summary>
		private Color[] colorsToContrastWithPrimaryColor;
		private Color[] colorsToContrastWithSecondaryColor;

		/// <summary>
		/// Null until the first torso is loaded, and every Update method does nothing while it is
		/// null.
		/// </summary>
		private CharacterBody currentlyLoadedBody = null;

		private Sprite currentHead = null;
		private Sprite currentHeadMask = null;
		private Vector2 currentHeadOffset = Vector2.zero;

		private CharacterExpression currentExpression = CharacterExpression.Happy;
		private Sprite[] currentExpressions = null;

		private Color currentSkinColor;
		private Color currentHairColor;

		public RectTransform FullCaptureRectTransform
		{
			get { return fullCaptureRectTransform; }
		}
		public RectTransform HeadCaptureRectTransform
		{
			get { return headCaptureRectTransform; }
		}

		private void Awake()
		{
			// Reads palette entries up to index 23, so skinColors must hold at least 24 colors or
			// Awake throws IndexOutOfRangeException.
			colorsToContrastWithPrimaryColor = new Color[]
			{
				skinColors.colors[0],
				skinColors.colors[1],
				skinColors.colors[2],
				skinColors.colors[3],
				skinColors.colors[4],
				skinColors.colors[14],
				skinColors.colors[18],
				skinColors.colors[20],
				skinColors.colors[21],
				skinColors.colors[22],
				skinColors.colors[23]
			};

			colorsToContrastWithSecondaryColor = new Color[]
			{
				skinColors.colors[5],
				skinColors.colors[6],
				skinColors.colors[7],
				skinColors.colors[8],
				skinColors.colors[9],
				skinColors.colors[10],
				skinColors.colors[11],
				skinColors.colors[12],
				skinColors.colors[13],
				skinColors.colors[15],
				skinColors.colors[16],
				skinColors.colors[17],
				skinColors.colors[19],
			};
		}

		private void UpdateHead()
		{
			currentlyLoadedBody?.ChangeHead( currentHead, currentHeadMask, currentSkinColor, currentHairColor, currentHeadOffset );
		}

		private void UpdateFace()
		{
			var expressionPosition = (int)currentExpression;
			// Skips the update when no expression sprites are stored yet or the enum value has no
			// matching sprite, for example a value of 3 with only 3 sprites.
			if (currentExpressions != null && expressionPosition >= 0 && expressionPosition < currentExpressions.Length)
			{
				currentlyLoadedBody?.ChangeFace( currentExpressions[expressionPosition] );
			}
		}

		private void UpdateSkin()
		{
			currentlyLoadedBody?.ChangeSkinColor( currentSkinColor );
		}

		private void ChangeHead( Sprite headSprite, Sprite headMask, Vector2 offsetForFace, Color? hairColor = null )
		{
			currentHead = headSprite;
			currentHeadMask = headMask;
			currentHeadOffset = offsetForFace;
			// A null hair color keeps the hair color stored before, so swapping only the head
			// shape does not reset the hair.
			if (hairColor != null)
			{
				currentHairColor = hairColor.Value;
			}
			UpdateHead();
		}

		private void ChangeExpressions( Sprite[] faceExpressions )
		{
			currentExpressions = faceExpressions;
			UpdateFace();
		}

		private void LoadNewBody(GameObject bodyPrefab, Sprite mask)
		{
			// Unity destroys the old body at the end of the frame, so old and new bodies can both
			// sit under prefabContainer briefly.
			if (currentlyLoadedBody)
			{
				Destroy( currentlyLoadedBody.gameObject );
			}
			
			GameObject newBody = Instantiate( bodyPrefab, prefabContainer );
			// With the default factor of 50, the body is scaled to (50, 50, 50).
			newBody.transform.localScale = Vector3.one * previewScaleFactor;
			currentlyLoadedBody = newBody.GetComponent<CharacterBody>();
			
			if (currentlyLoadedBody)
			{
				currentlyLoadedBody.SetBodyMasks( mask );

				// Update available set up
				if (currentHead)
				{
					UpdateHead();
				}
				if (currentExpressions != null)
				{
					UpdateFace();
				}
				// Skin is always reapplied, while head and face are reapplied only when something
				// was stored, since those need sprites.
				UpdateSkin();

			}
			else
			{
				Debug.LogError( "The instantiated body prefab doesn't have a Character Body component.", this.gameObject );
			}
		}

		private void ChangeCurrentExpression( CharacterExpression characterExpression)
		{
			currentExpression = characterExpression;
			UpdateFace();
		}

		public void ChangeBodyPart( ICharacterContent characterContent, BodyPart bodyPart, Color? color = null )
		{
			// characterContent must be the content class matching bodyPart; otherwise the as cast
			// yields null and reading its fields throws. The color is used only for the head, as
			// hair color, and any bodyPart value other than these four does nothing.
			switch (bodyPart)
			{
				case BodyPart.Head:
					CharacterHeadContentData headData = (characterContent as CharacterHeadContentData);
					ChangeHead( headData.sprite, headData.mask, headData.jointOffset, color );
					break;
				case BodyPart.Face:
					CharacterFaceContentData faceData = (characterContent as CharacterFaceContentData);
					ChangeExpressions( faceData.facialExpressions );
					break;
				case BodyPart.Torso:
					CharacterBodyContentData torsoData = (characterContent as CharacterBodyContentData);
					LoadNewBody( torsoData.rigPrefab, torsoData.mask);
					break;
				case BodyPart.Expression:
					CharacterExpressionContentData expressionData = (characterContent as CharacterExpressionContentData);
					ChangeCurrentExpression( expressionData.expression );
					break;
			}
		}

		public void ChangeSkinColor(Color skinColor)
		{

			// Color.Equals compares exact components, so only exact palette colors match. The
			// primary list is checked first, and a color in neither list falls back to
			// defaultBackgroundColor.
			if (Array.Exists( colorsToContrastWithPrimaryColor, color => color.Equals( skinColor ) ))
			{
				characterBackground.color = contrastingColorPrimary;
			}
			else if (Array.Exists( colorsToContrastWithSecondaryColor, color => color.Equals( skinColor ) ))
			{
				characterBackground.color = contrastingColorSecondary;
			}
			else
			{
				characterBackground.color = defaultBackgroundColor;
			}

			currentSkinColor = skinColor;
			UpdateSkin();
		}

		public void ResizeCaptureRectTransforms()
		{
			// Needs a loaded body. The head rectangle is moved onto the body's head joint, then
			// sized to the head bounds.
			fullCaptureRectTransform.sizeDelta = currentlyLoadedBody.GetFullBoundsSize();
			headCaptureRectTransform.position = currentlyLoadedBody.HeadJoint.position;
			headCaptureRectTransform.sizeDelta = currentlyLoadedBody.GetHeadBoundsSize();
		}
	}
}
