/*
 * Gives one component access to a scenario's anchor and foreground renderers, read through
 * ScenarioSprites, and its phrases, read through HelpPhrasesSetter's FinalPhrases.
 * RequireComponent keeps both components on the object, but the fields are not looked up in code,
 * so the inspector references must point at them.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
	/// <summary>
	/// This class is to hold references to the assets neccesary from each Scenario.
	/// </summary>
	[RequireComponent(typeof(ScenarioSprites))]
	[RequireComponent(typeof(HelpPhrasesSetter))]
	public class Scenario : MonoBehaviour
	{
		[SerializeField] private ScenarioSprites scenarioSprites;
		[SerializeField] private HelpPhrasesSetter helpPhrasesSetter;
		[SerializeField] private Transform wordPositionsParent;

		public SpriteRenderer[] LeftAnchors
		{
			get
			{
				return scenarioSprites.LeftAnchors;
			}
		}

		public SpriteRenderer[] RightAnchors
		{
			get
			{
				return scenarioSprites.RightAnchors;
			}
		}

		public SpriteRenderer[] ForegroundSprites
		{
			get
			{
				return scenarioSprites.ForegroundSprites;
			}
		}

		public string[] Phrases
		{
			get
			{
				return helpPhrasesSetter.FinalPhrases;
			}
		}

		public Transform WordPositionsParent
		{
			get
			{
				return wordPositionsParent;
			}
		}
	}
}
