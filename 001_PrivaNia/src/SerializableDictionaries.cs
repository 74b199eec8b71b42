/*
 * Concrete, non-generic dictionary types, so Unity can serialize them in the Inspector: item lists
 * keyed by BodyType for heads, faces and bodies, and a URL string for each RuntimePlatform.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    [Serializable]
    public class HumanoidHeadsDictionary : SerializableDictionaryBase<BodyType, CharacterHeadItemDataList>
    {
    }
    
    [Serializable]
    public class HumanoidFacesDictionary : SerializableDictionaryBase<BodyType, CharacterFaceItemDataList>
    {
    }
    
    [Serializable]
    public class HumanoidBodiesDictionary : SerializableDictionaryBase<BodyType, CharacterBodyItemDataList>
    {
    }
    
    [Serializable]
    public class PlatformUrlDictionary : SerializableDictionaryBase<RuntimePlatform, string>
    {
    }
}
