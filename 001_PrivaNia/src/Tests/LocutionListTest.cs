/*
 * Builds a list of buttons, one per audio clip, each labelled with the clip's name and set to play
 * that clip when clicked.
 */
using System.Collections.Generic;
using PrivaNia.Audio;
using TMPro;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class LocutionListTest : MonoBehaviour
    {
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private ButtonSFX locutionButtonTemplate;
        [SerializeField]
        private List<AudioClip> locutionsClip = new List<AudioClip>();

        private void Awake()
        {
            foreach(AudioClip item in locutionsClip)
            {
                // Copies the template under the container; SetActive follows because the copy
                // keeps the template's active state.
                var locution =  Instantiate(locutionButtonTemplate, container);
                locution.gameObject.SetActive(true);
                locution.GetComponentInChildren<TextMeshProUGUI>().text = item.name;
                locution.SetClickAudioSFX(item);
            }
        }
    }
}
