/*
 * Steps a horizontal ScrollRect by a fixed normalized amount from left and right buttons and
 * clamps the result to 0..1. Once an end is reached, that side's button and edge gradient are
 * hidden. Pressing one direction re-shows the opposite side's controls, and Start hides the
 * controls for any end the view already sits at.
 */
using UnityEngine;
using UnityEngine.UI;

public class CategoryScroll : MonoBehaviour
{
	ScrollRect scrollRect;

	[SerializeField] GameObject gradientLeft;
	[SerializeField] GameObject gradientRight;

	[SerializeField] GameObject buttonLeft;
	[SerializeField] GameObject buttonRight;

	/// <summary>
	/// A fraction of the whole scroll range, not pixels.
	/// </summary>
	[SerializeField] float step;

	private void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
	}

	private void Start()
	{
		if (scrollRect.horizontalNormalizedPosition <= 0)
		{
			gradientLeft.SetActive(false);
			buttonLeft.SetActive(false);
		}
		if (scrollRect.horizontalNormalizedPosition >= 1)
		{
			gradientRight.SetActive(false);
			buttonRight.SetActive(false);
		}
	}

	public void ScrollLeft()
	{
		gradientRight.SetActive(true);
		buttonRight.SetActive(true);

		scrollRect.horizontalNormalizedPosition -= step;

		// Example: with step 0.25 at position 0.1, the result -0.15 is clamped to 0 and the left
		// controls are hidden.
		if (scrollRect.horizontalNormalizedPosition <= 0)
		{
			scrollRect.horizontalNormalizedPosition = 0;

			gradientLeft.SetActive(false);
			buttonLeft.SetActive(false);
		}
	}

	public void ScrollRight()
	{
		gradientLeft.SetActive(true);
		buttonLeft.SetActive(true);

		scrollRect.horizontalNormalizedPosition += step;

		if (scrollRect.horizontalNormalizedPosition >= 1)
		{
			scrollRect.horizontalNormalizedPosition = 1;

			gradientRight.SetActive(false);
			buttonRight.SetActive(false);
		}
	}
}
