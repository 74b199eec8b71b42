/*
 * An editor-created asset holding scene data for each view kind, plus separate entries for the
 * video, error and confirmation scenes.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "PrivaNia Navigation Data", menuName = "ScriptableObjects/Navigation/PrivaNia Navigation Data", order = 1)]
    public class PrivaNiaNavigationData : ScriptableObject
    {
        [Header("Main Scenes")]
        public ViewSceneDataDictionary viewScenesData;

        [Header("Generic Scenes")]
        public ViewSceneData videoSceneData;
        public ViewSceneData errorSceneData;
        public ViewSceneData confirmationSceneData;
    }
}
