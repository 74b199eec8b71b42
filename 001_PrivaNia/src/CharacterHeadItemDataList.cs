/*
 * Create-menu asset holding addressable references to head items; HumanoidHeadsDictionary keys
 * such lists by BodyType.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Heads Items List", menuName = "ScriptableObjects/Content/Characters/Lists/Heads List")]
    public class CharacterHeadItemDataList : ItemList<CharacterHeadItemData>
    {

    }
}
