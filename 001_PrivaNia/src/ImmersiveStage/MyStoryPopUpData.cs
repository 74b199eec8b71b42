/*
 * An editor-creatable asset holding one placeholder text per story stage.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    [CreateAssetMenu(fileName = "My Story Pop Up Data", menuName = "ScriptableObjects/My Story Pop Up")]
    public class MyStoryPopUpData : ScriptableObject
    {
        /// <summary>
        /// Sized to the stage count when created; values saved in the asset take the place of this
        /// initial array.
        /// </summary>
        public TextAsset[] stagePlaceholderTexts = new TextAsset[StoryData.StagesCount];
    }
}
