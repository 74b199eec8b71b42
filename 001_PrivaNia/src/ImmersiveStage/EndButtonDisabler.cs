/*
 * Keeps the story finish button disabled while a character is selected and enabled otherwise, but
 * only between the view's finish-enabled and finish-disabled events. Start subscribes to those
 * events and OnDestroy removes the subscriptions. Update compares the selection with the button's
 * interactable state.
 */
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class EndButtonDisabler : MonoBehaviour
    {
        [SerializeField]
        private SpriteSelector spriteSelector;
        
        [SerializeField] 
        private ImmersiveStageView immersiveStageView;

        private Button button;

        private bool isEnabled;
        
        void Start()
        {
            button = GetComponent<Button>();
            immersiveStageView.OnStoryFinishEnabled += Enable;
            immersiveStageView.OnStoryFinishDisabled += Disable;
        }

        private void OnDestroy()
        {
            immersiveStageView.OnStoryFinishEnabled -= Enable;
            immersiveStageView.OnStoryFinishDisabled -= Disable;
        }

        void Update()
        {
            // Returns while any reference is missing or before OnStoryFinishEnabled has fired,
            // leaving the button as it is.
            if (!spriteSelector || !immersiveStageView || !button || !isEnabled)
            {
                return;
            }
            
            // The interactable check makes the view call happen only when the state disagrees, not
            // on every frame.
            if (spriteSelector.CharacterSelected() && button.IsInteractable())
            {
                immersiveStageView.DisableFinishButton();
            }

            if (!spriteSelector.CharacterSelected() && !button.IsInteractable())
            {
                immersiveStageView.EnableFinishButton();
            }
        }

        private void Enable()
        {
            isEnabled = true;
        }

        private void Disable()
        {
            isEnabled = false;
        }
    }
}
