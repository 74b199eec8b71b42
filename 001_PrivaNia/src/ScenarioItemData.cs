/*
 * A menu item for a scenario, carrying a thumbnail and a scenario type. The menu shows the
 * thumbnail and the asset name, and the item is never marked new.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Scenario Item Data", menuName = "ScriptableObjects/Items/Scenarios/Scenario Item Data")]
    public class ScenarioItemData : ItemData, IMenuItemData
    {
        public Sprite thumbnailSprite;
        public ScenarioType scenarioType;

        public Sprite GetItemSprite()
        {
            return thumbnailSprite;
        }

        public string GetItemText()
        {
            return this.name;
        }

        public bool IsNew()
        {
            return false;
        }
    }
}
