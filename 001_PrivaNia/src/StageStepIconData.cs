/*
 * Editor-created asset holding a sprite and a color for each of two states, complete and
 * incomplete.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Stage Step Icon Data", menuName = "ScriptableObjects/Stage Step Icon Data", order = 1)]
    public class StageStepIconData : ScriptableObject
    {
        #region Attributes
        #region Editor
        public Sprite completeSprite;
        public Sprite incompleteSprite;

        public Color completeColor;
        public Color incompleteColor;
        #endregion
        #endregion
    }
}
