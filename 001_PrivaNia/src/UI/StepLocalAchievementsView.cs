/*
 * Turns star objects on or off by index and ignores indexes outside the stars array.
 */
using UnityEngine;

namespace PrivaNia.UI
{
    public class StepLocalAchievementsView : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] stars;

		public void ToggleStar(int index, bool value = true)
		{
			if (index >= 0 && index < stars.Length)
			{
				stars[index].SetActive( value );
			}
		}
	}
}
