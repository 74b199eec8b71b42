/*
 * A concrete, serializable dictionary type mapping view kinds to scene data.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;

namespace PrivaNia
{
    [Serializable]
    public class ViewSceneDataDictionary : SerializableDictionaryBase<ViewKind, ViewSceneData>
    {
    }
}
