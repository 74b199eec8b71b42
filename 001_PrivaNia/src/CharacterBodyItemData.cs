/*
 * Body item asset for menus that carries its own mask sprite and always reports BodyPart.Torso.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Body Item Data", menuName = "ScriptableObjects/Content/Characters/Body Item")]
    public class CharacterBodyItemData : CharacterItemData
    {
        public Sprite mask;

        public override BodyPart BodyPart => BodyPart.Torso;
    }
}
