using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Audio
{
    /// <summary>
    /// Plays a click sound on its own Button's onClick.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonSFX : BaseSFXTrigger
    {
        [SerializeField] private AudioClip clickSFX;

        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            // The listener is removed in OnDestroy to match this registration.
            button.onClick.AddListener(OnPointerClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnPointerClick);
        }

        public void OnPointerClick()
        {
            // O código abaixo serve para não emitir o som de clique quando o botão
            // estiver desativado ("desabilitado"). Quando no inspector o botão
            // era marcado como não interativo, o som ainda era emitido ao clicar.
            if (!button.interactable)
            {
                return;
            }

            // No clip assigned means a silent button, not an error.
            if (!clickSFX)
            {
                return;
            }
            
            PlaySFX(clickSFX);
        }

        public void SetClickAudioSFX(AudioClip value) => clickSFX = value;
    }
}
