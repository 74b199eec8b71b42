/*
 * Volume settings pop-up backed by a list of mixer volume controls. Opening it takes a snapshot of
 * each control's current linear volume. ConfirmChanges saves the live volumes to PlayerPrefs and
 * closes, while ResetVolumes puts the snapshot back and closes. LoadData, called once at start,
 * applies stored values, or records the current ones where no key exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.Audio
{
    public class AudioControlPopup : MonoBehaviour
    {
        [SerializeField]
        private List<VolumeParameter> parameterList = new List<VolumeParameter>();

        public event Action OnPopUpDismissed;

        private void OnEnable()
        {
            if (parameterList.Count > 0)
            {
                foreach (VolumeParameter parameter in parameterList)
                {
                    // This snapshot is what ResetVolumes restores if the user cancels.
                    parameter.parameterValue = parameter.volumeControl.GetLinearVolume();
                }
            }
        }

        public void ConfirmChanges()
        {
            SaveData();
            OnPopUpDismissed?.Invoke();
        }

        public void ResetVolumes()
        {
            if (parameterList.Count > 0)
            {
                foreach (VolumeParameter parameter in parameterList)
                {
                    parameter.volumeControl.ChangeVolume(parameter.parameterValue);
                }
            }

            OnPopUpDismissed?.Invoke();
        }

        private void SaveData()
        {
            foreach (VolumeParameter parameter in parameterList)
            {
                parameter.parameterValue = parameter.volumeControl.GetLinearVolume();
                // Keyed by each control's exposed parameter name, the same key LoadData reads;
                // Save runs once per entry.
                PlayerPrefs.SetFloat(parameter.volumeControl.GetParameterExposedName(), parameter.parameterValue);
                PlayerPrefs.Save();
            }
        }

        public void LoadData()
        {
            foreach (VolumeParameter parameter in parameterList)
            {
                // With no stored key yet, the mixer is left as it is and its current value is
                // recorded.
                if (PlayerPrefs.HasKey(parameter.volumeControl.GetParameterExposedName()))
                {
                    parameter.parameterValue = PlayerPrefs.GetFloat(parameter.volumeControl.GetParameterExposedName());
                    parameter.volumeControl.ChangeVolume(parameter.parameterValue);
                }
                else
                {
                    parameter.parameterValue = parameter.volumeControl.GetLinearVolume();
                }
            }
        }
    }

    [Serializable]
    public class VolumeParameter
    {
        /// <summary>
        /// Last confirmed or loaded volume; it is overwritten each time the pop-up opens.
        /// </summary>
        public float parameterValue;
        public MixerVolumeControl volumeControl;
    }
}
