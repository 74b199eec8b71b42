/*
 * An editor-created asset that holds a music clip together with an id.
 */
using UnityEngine;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Music Content Data", menuName = "ScriptableObjects/Content/Audio/Music Content Data")]
    public class MusicContentData : ScriptableObject
    {
        public int id;
        public AudioClip audioClip;
    } 
}
