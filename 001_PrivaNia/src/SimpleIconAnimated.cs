/*
 * Cycles iconImage through spriteSheet while the sibling SelectorItemButton reports the item as
 * selected. It advances one sprite whenever the global frame count is a multiple of
 * frameRateSpeed. It subscribes to the button's selection event in OnEnable and unsubscribes in
 * OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaNia;

[RequireComponent(typeof(SelectorItemButton))]
public class SimpleIconAnimated : MonoBehaviour
{
    [SerializeField] private bool selected;
    [SerializeField] private int frameRateSpeed = 15;
    [SerializeField] private Image iconImage;
    [SerializeField] private Sprite[] spriteSheet;

    private int index;
    private SelectorItemButton button;

    private void LateUpdate()
    {
        if (selected && iconImage)
        {
            // frameRateSpeed counts frames per sprite, not frames per second: with 15 a new sprite
            // appears every 15th frame, about 4 per second at 60 fps, and 0 would throw
            // DivideByZeroException.
            if (Time.frameCount % frameRateSpeed == 0)
            {
                iconImage.sprite = spriteSheet[index];

                index++;
                // index wraps to 0 after the last sprite. Deselecting keeps both index and the
                // shown sprite, so the animation resumes there when the item is selected again.
                if (index >= spriteSheet.Length)
                {
                    index = 0;
                }
            }
        }
    }

    private void OnEnable()
    {
        button = GetComponent<SelectorItemButton>();
        button.OnSelectedStateChange += OnSelected;
    }

    private void OnDisable()
    {
        if (button)
        {
            button.OnSelectedStateChange -= OnSelected;
        }
    }

    private void OnSelected(bool value)
    {
        selected = value;
    }
}
