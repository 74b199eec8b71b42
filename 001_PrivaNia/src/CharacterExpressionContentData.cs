/*
 * Expression content asset pairing an id, exposed as Id for ICharacterContent, with the
 * CharacterExpression value it selects.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Expresion Content Data", menuName = "ScriptableObjects/Content/Characters/Expression Content")]
    public class CharacterExpressionContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public CharacterExpression expression;

        public int Id => id;
    }
}
