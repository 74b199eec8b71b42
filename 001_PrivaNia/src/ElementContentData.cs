/*
 * Content asset for a scene element, holding its numeric id, its full-size sprite and a sound
 * clip.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Element Content Data", menuName = "ScriptableObjects/Content/Elements/Element Content Data")]
    public class ElementContentData : ScriptableObject
    {
        public int id;

        public Sprite fullSprite;

        public AudioClip sound;
    }
}
