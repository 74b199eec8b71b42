/*
 * An ItemList asset typed for scenario items, adding no members.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Scenarios Data List", menuName = "ScriptableObjects/Items/Scenarios/Scenario Data List")]
    public class ScenarioItemsDataList : ItemList<ScenarioItemData>
    {
    } 
}
