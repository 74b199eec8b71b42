/*
 * Keeps each tab's panel active exactly while its toggle is on, re-syncing all panels on any
 * toggle change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriraTro.UI
{
	[RequireComponent(typeof(ToggleGroup))]
	public class TabbedView : MonoBehaviour
	{
		[SerializeField] private TabAssociation[] tabAssociations;

		private void Start(){
			// loop through tabs and add click listeners
			for(int i=0; i<tabAssociations.Length; i++)
			{
				tabAssociations[i].toggle.onValueChanged.AddListener(ShowPanel);
			}

			// Initial sync, since listeners only fire on later changes.
			ActivatePanelsFromToggle();
		}

		private void OnDestroy(){
			for(int i=0; i<tabAssociations.Length; i++)
			{
				tabAssociations[i].toggle.onValueChanged.RemoveListener(ShowPanel);
			}
		}

		private void ShowPanel(bool isSelected)
		{
			// Ignores the flag and rescans all tabs, as one group switch changes two toggles.
			ActivatePanelsFromToggle();
		}

		private void ActivatePanelsFromToggle()
		{
			for(int i=0; i<tabAssociations.Length; i++)
			{
				tabAssociations[i].panel.SetActive(tabAssociations[i].toggle.isOn);
			}
		}
	}
}
