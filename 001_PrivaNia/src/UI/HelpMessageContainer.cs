/*
 * Fills a help message with a title and a description, and sets the click sound of its ButtonSFX
 * to the given clip.
 */
using PrivaNia.Audio;
using TMPro;
using UnityEngine;

namespace PrivaNia.UI
{
    public class HelpMessageContainer : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] private ButtonSFX buttonSfx;

        public void SetData(string title, string description, AudioClip audioClip)
        {
            titleText.text = title;
            descriptionText.text = description;
            buttonSfx.SetClickAudioSFX(audioClip);
        }


    }
}
