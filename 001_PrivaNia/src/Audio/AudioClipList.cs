/*
 * Asset holding a list of audio clips, created from the ScriptableObjects/Audio menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.Audio
{
    [CreateAssetMenu(fileName = "Audio Clip List", menuName = "ScriptableObjects/Audio/Audio Clip List")]
    public class AudioClipList : ScriptableObject
    {
        public List<AudioClip> Clips = new List<AudioClip>();
    }
}
