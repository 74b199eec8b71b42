/*
 * Holds a tutorial's completion flag. Deserializing the asset copies the serialized completed
 * value into the runtime-only Completed field; nothing is written back, so changes made at runtime
 * don't persist in the asset.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial State Data", menuName = "ScriptableObjects/Tutorial State Data")]
    public class TutorialStateData : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField]
        private bool completed;
        [System.NonSerialized]
        public bool Completed;
        
        public void OnAfterDeserialize()
        {
            Completed = completed;
        }

        public void OnBeforeSerialize() { }
    }
}
