/*
 * Loads serialized character items into an ItemSelectorMenu and logs the text of the selection
 * each time it changes. The handler is attached before LoadItems, so changes raised during loading
 * are logged too.
 */
using System.Collections.Generic;
using UnityEngine;
using static PrivaNia.ItemSelectorMenu;

namespace PrivaNia.Tests
{
    public class ItemSelectorMenuTest : MonoBehaviour
    {
        [SerializeField]
        private ItemSelectorMenu itemSelectorMenu;
        [SerializeField]
        private List<CharacterItemData> itemsData;

        private void Start()
        {
            itemSelectorMenu.OnSelectionChanged += (selectorItemData) =>
            {
                Debug.Log("The current selection changed");
                Debug.Log($"Text: {selectorItemData.GetItemText()}");
            };

            itemSelectorMenu.LoadItems(itemsData);
        }
    }
}
