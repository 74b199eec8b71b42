/*
 * An editor-created asset pairing a scenario id and prefab with an Addressables reference to the
 * scenario's default music.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Scenario Content Data", menuName = "ScriptableObjects/Content/Scenarios/Scenario Content Data")]
    public class ScenarioContentData : ScriptableObject
    {
        public int id;
        public GameObject scenarioPrefab;
        public AssetReference defaultMusicReference;
    } 
}
