/*
 * Drives an exposed AudioMixer parameter from a linear volume, optionally mirrored by a slider
 * whose changes feed back into ChangeVolume.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace PrivaNia.Audio
{
    public class MixerVolumeControl : MonoBehaviour
    {
        /// <summary>
        /// The lower bound stays above zero because Log10(0) is negative infinity; 0.0001 maps to
        /// -80 dB.
        /// </summary>
        private const float minValue = 0.0001f;
        private const float maxValue = 1.0f;

        [Range(minValue, maxValue)] [SerializeField] private float volume = minValue;
        [SerializeField] private string parameterExposeName = "";

        [SerializeField] private AudioMixer audioMixer;
        [SerializeField] private Slider slider;

        private void Start()
        {
            if (slider)
            {
                slider.minValue = minValue;
                slider.maxValue = maxValue;
                slider.onValueChanged.AddListener(ChangeVolume);
            }
            
            ChangeVolume(volume);
        }

        private void OnDestroy()
        {
            if (slider)
            {
                slider.onValueChanged.RemoveListener(ChangeVolume);
            }
        }

        public void ChangeVolume(float value)
        {
            volume = Mathf.Clamp(value, minValue, maxValue);
            // Worked values: 1.0 gives 0 dB and 0.5 gives about -6.02 dB.
            audioMixer.SetFloat(parameterExposeName, LinearToDecibel(volume));

            if (slider)
            {
                // Set without notify so that updating the slider does not fire onValueChanged and
                // call this method again.
                slider.SetValueWithoutNotify(volume);
            }
        }

        public float GetLinearVolume()
        {
            return volume;
        }

        public string GetParameterExposedName()
        {
            return parameterExposeName;
        }

        private float LinearToDecibel(float value)
        {
            return Mathf.Log10(value) * 20.0f;
        }
    }
}
