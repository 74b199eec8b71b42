/*
 * After the first frame's layout, enables scrolling on an axis only where the content is larger
 * than the viewport.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectDirectionSetter : MonoBehaviour
    {
        private ScrollRect scrollRect;

        private void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
        }

        private IEnumerator Start()
        {
            // the ideal way is just to wait for layout rebuild
            yield return new WaitForEndOfFrame();

            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content);

            // Example: content 800 wide in a 600-wide viewport enables horizontal scrolling, while
            // content 400 high in a 500-high viewport leaves vertical scrolling off.
            bool horizontal = scrollRect.content.rect.width > scrollRect.viewport.rect.width;
            bool vertical = scrollRect.content.rect.height > scrollRect.viewport.rect.height;

            scrollRect.horizontal = horizontal;
            scrollRect.vertical = vertical;
        }
    }
}
