/*
 * Loads serialized items into an ElementPreviewerMenu and logs the text of each newly selected
 * item. The handler is attached before LoadItems, so a selection change raised while loading is
 * logged too.
 */
using System.Collections.Generic;
using UnityEngine;
using static PrivaNia.ElementPreviewerMenu;

namespace PrivaNia.Tests
{
    public class ElementPreviewerMenuTest : MonoBehaviour
    {
        [SerializeField]
        private ElementPreviewerMenu previewElementMenu;
        [SerializeField]
        private List<IMenuItemData> previewsData;

        private void Start()
        {
            previewElementMenu.OnSelectionChanged += (menuItemData) =>
            {
                Debug.Log("The current preview changed");
                Debug.Log($"Text: {menuItemData.GetItemText()}");
            };

            previewElementMenu.LoadItems(previewsData);
        }
    }
}
