using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
	/// <summary>
	/// This class is to store the sprite renderers of each Scenario.
	/// </summary>
	public class ScenarioSprites : MonoBehaviour
	{
		[Header("Anchors")]
		[SerializeField] private SpriteRenderer[] leftAnchors;
		[SerializeField] private SpriteRenderer[] rightAnchors;
		[SerializeField] private SpriteRenderer[] foregroundSprites;

		public SpriteRenderer[] LeftAnchors
		{
			get
			{
				return leftAnchors;
			}
		}

		public SpriteRenderer[] RightAnchors
		{
			get
			{
				return rightAnchors;
			}
		}

		public SpriteRenderer[] ForegroundSprites
		{
			get
			{
				return foregroundSprites;
			}
		}
	}
}
