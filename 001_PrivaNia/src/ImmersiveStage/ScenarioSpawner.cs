/*
 * Keeps at most one scenario under this transform: each spawn destroys the previous instance,
 * instantiates the new prefab as a child and returns its Scenario component.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
	public class ScenarioSpawner : MonoBehaviour
	{
		private Scenario spawnedScenario;

		public Scenario SpawnScenario(ScenarioContentData scenarioContentData)
		{
			if (spawnedScenario)
			{
				// Get rid of previous scenario
				Destroy(spawnedScenario.gameObject);
			}

			// Instantiate the new scenario
			GameObject scenarioInstance = Instantiate(
				scenarioContentData.scenarioPrefab,
				transform);

			spawnedScenario = scenarioInstance.GetComponent<Scenario>();
			return spawnedScenario;
		}
	}
}
