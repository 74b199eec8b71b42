/*
 * Maps each UrlType to a development and a production URL stored in a ScriptableObject asset, and
 * exposes the production URL through a scene singleton. UrlsData is filled in the editor through
 * its serializable dictionary; UrlsManager holds a reference to one such asset and warns when the
 * requested entry is missing or empty.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Communication
{

    /// <summary>
    /// The attribute adds a menu entry under ScriptableObjects/Communication for creating this
    /// asset.
    /// </summary>
    [CreateAssetMenu(fileName = "URLs Data", menuName = "ScriptableObjects/Communication/URLs Data")]
    public class UrlsData : ScriptableObject
    {
        [Serializable]
        private class UrlsDictionary : SerializableDictionaryBase<UrlType, UrlsPair>
        {
        }

        [Serializable]
        private struct UrlsPair
        {
            public string development;
            public string production;
        }

        [SerializeField] private UrlsDictionary urls = new UrlsDictionary();

        public string GetDevelopmentUrl(UrlType urlType)
        {
            string url = null;

            // A missing key returns null instead of letting the indexer throw.
            if (urls.ContainsKey(urlType))
            {
                url = urls[urlType].development;
            }

            return url;
        }
        public string GetProductionUrl(UrlType urlType)
        {
            string url = null;

            if (urls.ContainsKey(urlType))
            {
                url = urls[urlType].production;
            }

            return url;
        }
    }

    public class UrlsManager : SingletonMonoBehaviour<UrlsManager>
    {
        [SerializeField] private UrlsData urlsData;

        public string GetUrl(UrlType urlType)
        {
            // Only the production entry is read; a missing key and an empty entry both log the
            // warning and still return that null or empty value.
            string url = urlsData.GetProductionUrl(urlType);

            if (string.IsNullOrEmpty(url))
            {
                Debug.LogWarning($"The URL for '{urlType.ToString()}' was not provided for the current profile.", gameObject);
            }

            return url;
        }
    }
}
