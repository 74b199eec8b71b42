/*
 * Starts tutorials from the numeric keypad. Keys 1 to 5 each call ActivateTutorial with a fixed
 * tutorial name.
 */
using PrivaNia.ImmersiveStage.Tutorial;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class TutorialTest : MonoBehaviour
    {
        [SerializeField]
        private TutorialControls tutorialControls;

        // Update is called once per frame
        void Update()
        {
            // The else-if chain handles at most one key per frame; when several are pressed
            // together, the lowest number wins.
            if(Input.GetKeyDown(KeyCode.Keypad1))
            {
                tutorialControls.ActivateTutorial("Tutorial General");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                tutorialControls.ActivateTutorial("Tutorial Editar");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad3))
            {
                tutorialControls.ActivateTutorial("Tutorial Editar Personaje");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                tutorialControls.ActivateTutorial("Tutorial Personaje");
            }
            else if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                tutorialControls.ActivateTutorial("Tutorial Mi Historia");
            }
        }
    }
}
