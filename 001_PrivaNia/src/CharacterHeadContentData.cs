using UnityEngine;

namespace PrivaNia
{
    /// <summary>
    /// Head sprite, mask and joint offset, exposed through Id.
    /// </summary>
    [CreateAssetMenu(fileName = "Head Content Data", menuName = "ScriptableObjects/Content/Characters/Head Content")]
    public class CharacterHeadContentData : ScriptableObject, ICharacterContent
    {
        public int id;
        public Sprite sprite;
        public Sprite mask;
        //for head to the joint of head to the body;
        public Vector2 jointOffset;

        public int Id => id;
    }
}
