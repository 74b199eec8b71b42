/*
 * Base for components that request sound effects: the playSfxType chosen in the Inspector picks
 * which AudioSourceSFX channel PlaySFX forwards a clip to.
 */
using UnityEngine;

namespace PrivaNia.Audio
{
    public class BaseSFXTrigger : MonoBehaviour
    {
        protected enum PlaySfxType { UI, INGAME, LOCUTIONS }

        [SerializeField] protected PlaySfxType playSfxType;

        /// <summary>
        /// Virtual so subclasses can change the routing; each helper below calls the shared
        /// AudioSourceSFX instance, and locutions are queued rather than played at once.
        /// </summary>
        protected virtual void PlaySFX(AudioClip audioClip)
        {
            switch (playSfxType)
            {
                case PlaySfxType.UI:
                    PlaySFXUI(audioClip);
                    break;
                case PlaySfxType.INGAME:
                    PlaySFXInGame(audioClip);
                    break;
                case PlaySfxType.LOCUTIONS:
                    PlaySFXLocutions(audioClip);
                    break;
            }
        }

        protected void PlaySFXUI(AudioClip audioClip)
        {
            AudioSourceSFX.Instance.PlaySFXUI(audioClip);
        }

        protected void PlaySFXInGame(AudioClip audioClip)
        {
            AudioSourceSFX.Instance.PlaySFXInGame(audioClip);
        }

        protected void PlaySFXLocutions(AudioClip audioClip)
        {
            AudioSourceSFX.Instance.PlaySFXLocutionQueue(audioClip);
        }
    }
}
