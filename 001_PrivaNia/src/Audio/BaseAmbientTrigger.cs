/*
 * Stores an ambient clip and, on request, asks the scene's ambient manager to cross-fade to it, so
 * a null clip fades the ambient out. A manager must hold sceneInstance when the request is made.
 */
using UnityEngine;

namespace PrivaNia.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class BaseAmbientTrigger : MonoBehaviour
    {

        [SerializeField] private AudioClip ambientSound;

        public AudioClip AmbientSound { get => ambientSound; set => ambientSound = value; }

        public void PlayAmbientSoundRequest()
        {
            AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(ambientSound);
        }
    }
}
