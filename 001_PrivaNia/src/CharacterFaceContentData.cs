/*
 * Face content asset holding an id, exposed as Id for ICharacterContent, plus an ordered array of
 * facial expression sprites.
 */
using PrivaNia.Common;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Face Content Data", menuName = "ScriptableObjects/Content/Characters/Face Content")]
    public class CharacterFaceContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public Sprite[] facialExpressions;

        public int Id => id;
    }
}
