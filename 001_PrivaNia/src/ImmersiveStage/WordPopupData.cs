/*
 * Tuning values for WordPopupController: durations and the cooldown are in seconds, and
 * wordUpwardsSpeed is units per second along the popup's up axis.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    [CreateAssetMenu(menuName =  "ScriptableObjects/Word Popup Data")]
    public class WordPopupData : ScriptableObject
    {
        public float wordVisibilityDuration;
        public float wordUpwardsSpeed;
        public float wordFadeInDuration;
        public float wordFadeOutDuration;
        public float wordSpawnCooldown;
    }
}
