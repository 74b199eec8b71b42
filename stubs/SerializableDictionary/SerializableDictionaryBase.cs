// Stand-in for RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase (the Serializable
// Dictionary package): a Dictionary whose entries are kept in two serialized lists, keys and values,
// written before serialization and read back after it.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keys = new List<TKey>(Keys);
            values = new List<TValue>(Values);
        }

        public void OnAfterDeserialize()
        {
            Clear();
            if (keys == null || values == null) return;
            for (int i = 0; i < keys.Count && i < values.Count; i++) this[keys[i]] = values[i];
        }

        // JsonUtility's serializer calls these around writing and reading the lists.
        [OnSerializing]
        private void OnSerializingJson(StreamingContext context) => OnBeforeSerialize();

        [OnDeserialized]
        private void OnDeserializedJson(StreamingContext context) => OnAfterDeserialize();
    }
}
