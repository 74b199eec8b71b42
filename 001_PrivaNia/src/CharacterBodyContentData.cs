/*
 * Body content asset holding an id, exposed as Id for ICharacterContent, plus the rig prefab and
 * mask sprite for that body.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Body Content Data", menuName = "ScriptableObjects/Content/Characters/Body Content")]
    public class CharacterBodyContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public GameObject rigPrefab;
        public Sprite mask;

        public int Id => id;
    }
}
