/*
 * Gives a WordPopupController sample word positions from a parent transform, then shows a sample
 * word popup at the mouse when Space is pressed.
 */
using PrivaNia.ImmersiveStage;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class WordPopupTest : MonoBehaviour
    {
        [SerializeField]
        private WordPopupController wordPopupController;

        [SerializeField]
        private Transform sampleWordsParent;
        private void Start()
        {
            wordPopupController.SetWordPositions(sampleWordsParent);
        }
        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // The screen position is converted through the main camera, then z is set to 0 so
                // the popup sits on the z = 0 plane.
                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Vector3 zPositionedWordPosition = new Vector3(mousePosition.x, mousePosition.y, 0f);

                wordPopupController.ShowAt("Example", zPositionedWordPosition);
            }
        }
    }
}
