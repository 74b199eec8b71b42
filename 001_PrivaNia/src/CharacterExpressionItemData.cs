/*
 * Expression item asset for menus; apart from the base item data, all it adds is reporting
 * BodyPart.Expression.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Expresion Item Data", menuName = "ScriptableObjects/Content/Characters/Expression Item")]
    public class CharacterExpressionItemData : CharacterItemData
    {
        public override BodyPart BodyPart => BodyPart.Expression;
    }
}
