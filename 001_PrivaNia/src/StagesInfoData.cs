/*
 * An editor-created asset holding one title per stage, sized by StoryData.StagesCount.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Stages Info Data", menuName = "ScriptableObjects/Stages Info Data")]
    public class StagesInfoData : ScriptableObject 
    {
        public string[] stageTitles = new string[StoryData.StagesCount];
    }
}
