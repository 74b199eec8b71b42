/*
 * Shows one story step in one of three looks, set through the StepStage property. None and
 * completed each swap in their own sprite and color, while in progress makes the image transparent
 * and shows a separate object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class StepView : MonoBehaviour
    {
		[SerializeField]
		private StepStage stepStage;
		public StepStage StepStage
		{
			get
			{
				return stepStage;
			}
			set
			{
				// Only this setter refreshes the visuals, so a value set in the Inspector is not
				// drawn until the property is assigned.
				stepStage = value;
				ChangeVisualStage( stepStage );
			}
		}
		[SerializeField]
		private Sprite completeSprite;
		[SerializeField]
		private Color completeColor;

		[SerializeField]
		private Sprite noneSprite;
		[SerializeField]
		private Color noneColor;

		[SerializeField]
		private Image imageStage;

		[SerializeField]
		private GameObject inprogressGO;

		private void ChangeVisualStage(StepStage value)
		{
			switch (value)
			{
				case StepStage.NONE:
					imageStage.color = noneColor;
					imageStage.sprite = noneSprite;
					
					inprogressGO.SetActive( false );
					break;
				case StepStage.COMPLETED:
					imageStage.color = completeColor;
					imageStage.sprite = completeSprite;
					
					inprogressGO.SetActive( false );
					break;
				case StepStage.INPROGRESS:
					imageStage.color = Color.clear;
					inprogressGO.SetActive( true );
					break;
			}
		}
	}
}
