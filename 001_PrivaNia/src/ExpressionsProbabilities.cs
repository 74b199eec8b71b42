/*
 * Holds one editable probability percentage per character expression and draws a random expression
 * from them. Each draw first calls MakeValid. MakeValid resizes the array to one entry per
 * expression, moves each expression back to its own index, and adjusts the entries so the total
 * ends at 100. The draw then walks the cumulative percentages and returns the first expression
 * whose running sum exceeds a random number between 0 and 100.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PrivaNia
{
	[Serializable]
	public class ExpressionsProbabilities
	{
		[SerializeField]
		private ExpressionProbabilityPair[] probabilities;

		public ExpressionsProbabilities()
		{
			// Each entry starts with the same percentage.
			float startingPercentage = 100f / 6;

			probabilities = new ExpressionProbabilityPair[(int)CharacterExpression.COUNT];
			for(int i = 0; i < probabilities.Length; ++i)
			{
				probabilities[i] = new ExpressionProbabilityPair()
				{
					expression = (CharacterExpression)i,
					probabilityPercentage = startingPercentage
				};
			}
		}

		public void MakeValid()
		{
			if(probabilities == null)
			{
				Debug.LogWarning("The array of proabbilities is null.");
				return;
			}

			if(probabilities.Length != (int)CharacterExpression.COUNT)
			{
				Debug.LogWarning("The amount of probabilities isn't the same as the amount of expressions. Fixing...");
				// Resizing keeps the existing entries and shrinks from the end. New slots start
				// null and are filled with a 0% entry for the expression at that index.
				Array.Resize(ref probabilities, (int)CharacterExpression.COUNT);

				for (int i = 0; i < probabilities.Length; ++i)
				{
					if (probabilities[i] == null)
					{
						probabilities[i] = new ExpressionProbabilityPair()
						{
							expression = (CharacterExpression)i,
							probabilityPercentage = 0f
						};
					}
				}
			}

			float probabilitySum = 0;

			//First, we iterate through each expression and make sure that they're in the right spot.
			//If it's not, it swaps the expressions so that the probabilities
			//can be kept the same, whilst the expressions are instead swapped.
			for (int i = 0; i < probabilities.Length; ++i)
			{
				CharacterExpression expressionEnum = (CharacterExpression)i;

				// Each percentage moves with its expression. For example, if index 0 holds
				// expression 1 at 30% and index 1 holds expression 0 at 10%, index 0 becomes
				// expression 0 at 10% and index 1 becomes expression 1 at 30%.
				if(probabilities[i].expression != expressionEnum)
				{
					Debug.LogWarning("The expression was set at the incorrect index. Fixing...");

					ExpressionProbabilityPair swappedPair = 
						Array.Find<ExpressionProbabilityPair>(probabilities, p => p.expression == expressionEnum);

					// If no entry holds this expression, this entry is relabelled and keeps its
					// own percentage.
					if(swappedPair != null)
					{
						CharacterExpression tempExpression = probabilities[i].expression;
						float probabilityTemp = probabilities[i].probabilityPercentage;
						probabilities[i].probabilityPercentage = swappedPair.probabilityPercentage;
						swappedPair.expression = tempExpression;
						swappedPair.probabilityPercentage = probabilityTemp;
					}
					
					probabilities[i].expression = (CharacterExpression) i;
				}

				// Trims the entry so the sum lands exactly on 100. For example, with 90 already
				// accumulated, an entry of 30 becomes 10, and every later nonzero entry becomes 0.
				if(probabilitySum + probabilities[i].probabilityPercentage > 100f)
				{
					Debug.LogWarning("The accumulated probabilities are higher than 100%. Fixing...");
					probabilities[i].probabilityPercentage = 100f - probabilitySum;
				}

				probabilitySum += probabilities[i].probabilityPercentage;
			}


			// The check rounds first, so a total of 99.7 counts as 100. Any larger shortfall is
			// added to entry 0; for example, a total of 80 gives entry 0 an extra 20.
			if(Mathf.RoundToInt(probabilitySum) != 100)
			{
				Debug.LogWarning("The accumulated probabilities are lower than 100%. Fixing...");
				probabilities[0].probabilityPercentage += 100 - probabilitySum;
			}
		}

		/// <summary>
		/// Returns COUNT when no entry is chosen.
		/// </summary>
		public CharacterExpression GetRandomBasedOnProbabilities()
		{
			CharacterExpression chosenExpression = CharacterExpression.COUNT;
			MakeValid();

	        // Unity's float Random.Range includes both ends, so a draw of exactly 100 with a total
	        // of exactly 100 matches no entry.
	        float randomNumber = Random.Range(0, 100f);
	        float runningPercentageSum = 0;

			for(int i = 0; i < probabilities.Length; ++i)
			{
				runningPercentageSum += probabilities[i].probabilityPercentage;

				// The comparison is strict, so an entry at 0% is never chosen.
				if(randomNumber < runningPercentageSum)
				{
					chosenExpression = probabilities[i].expression;
					break;
				}
			}

			return chosenExpression;

		}

		/// <summary>
		/// Nested and serializable so the inspector can edit the pairs inside the owning field.
		/// </summary>
		[Serializable]
		private class ExpressionProbabilityPair
		{
			public CharacterExpression expression;
			
			//These are special attributes we put above the field, to state what's the minimum and maximum values. The inspector then
			//Renders it like that only!
			[Range(0, 100f)]
			public float probabilityPercentage;
		}

	}
}
