/*
 * Pairs a UI toggle with the panel object it shows or hides.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriraTro.UI
{
	[System.Serializable]
	public class TabAssociation
	{
		public Toggle toggle;
		public GameObject panel;
	}
}
