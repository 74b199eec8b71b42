/*
 * When this slide is enabled while its target is switched off (its own activeSelf flag), it skips
 * the slide by advancing the owning tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class ConditionalTutorialBalloonActivator : MonoBehaviour
    {
        [SerializeField]
        private Tutorial belongingTutorial;
        [SerializeField]
        private Transform target;

        private void OnEnable()
        {
            if (!target.gameObject.activeSelf)
            {
                belongingTutorial.Advance();
            }
        }
    }
}
