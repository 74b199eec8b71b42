/*
 * Face item asset for menus, set apart from the other items only by reporting BodyPart.Face.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Face Item Data", menuName = "ScriptableObjects/Content/Characters/Face Item")]
    public class CharacterFaceItemData : CharacterItemData
    {
        public override BodyPart BodyPart => BodyPart.Face;
    }
}
