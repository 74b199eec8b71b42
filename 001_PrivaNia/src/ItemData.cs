/*
 * Base for item assets: a serialized name and id exposed as Name and Id, plus an addressable
 * content reference. The name field hides the inherited Object.name, so Name reads the serialized
 * value.
 */
using PrivaNia.Communication.Model;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace PrivaNia
{
    public abstract class ItemData : ScriptableObject, IDatabaseObject
    {
        public string name;

        public int id;

        public int Id => id;
        public string Name => name;

        public AssetReference contentReference;
    }
}
