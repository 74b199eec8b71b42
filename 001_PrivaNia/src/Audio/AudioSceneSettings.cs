/*
 * Asset holding the fade-in and fade-out curves, the cross-fade length in seconds and the mixer
 * group used for scene background music.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace PrivaNia.Audio
{
    [CreateAssetMenu(menuName="ScriptableObjects/Audio/Audio Scene Settings", fileName="New Audio Scene Settings")]
    public class AudioSceneSettings : ScriptableObject
    {
        public AnimationCurve CrossFadeInBehaviour;
        public AnimationCurve CrossFadeOutBehaviour;
        public float CrossFadeDuration = 1.0f;

        public AudioMixerGroup AudioMixerGroup;
    }
}
