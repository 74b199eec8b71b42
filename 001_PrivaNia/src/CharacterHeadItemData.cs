/*
 * Head item asset for menus that carries its own mask sprite and reports BodyPart.Head.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Head Item Data", menuName = "ScriptableObjects/Content/Characters/Head Item")]
    public class CharacterHeadItemData : CharacterItemData
    {
        public Sprite mask;

        public override BodyPart BodyPart => BodyPart.Head;
    }
}
