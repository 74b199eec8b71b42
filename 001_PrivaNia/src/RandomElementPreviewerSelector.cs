/*
 * Spins an ElementPreviewerMenu forward through a random number of steps, each slower than the
 * last. Meanwhile Loop is forced on and navigation is turned off. Afterwards the previous
 * displacement duration and Loop setting are restored, and navigation is turned back on.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PrivaNia
{
    [Serializable]
    public class RandomElementPreviewerSelector
    {
        [SerializeField, Range(1f, 2f)] private float spinningDuration = 1.5f;
        [SerializeField, Range(0, 100)] private int minSpins = 1;
        [SerializeField, Range(1, 100)] private int maxSpins = 2;

        public IEnumerator SelectingRandomElement(ElementPreviewerMenu menu, Action onFinish = null)
        {
            float previousDisplacementDuration = menu.DisplacementDuration;
            bool previousLoopValue = menu.Loop;
            // The integer Random.Range excludes its maximum. With 10 items, 1 minimum spin and 2
            // maximum spins, this gives 10 to 19 moves.
            int randomMoves = UnityEngine.Random.Range(minSpins * menu.ItemsDataCount, maxSpins * menu.ItemsDataCount);
            float meanDuration = spinningDuration / randomMoves;
            // With 15 moves, the mean step is 0.1 s, and steps ease from almost 0 to almost 0.2 s.
            // Their average stays close to the mean, so the whole spin takes about
            // spinningDuration.
            float minTimePerSpin = meanDuration * 0.00001f;
            float maxTimePerSpin = meanDuration * 1.99999f;
            menu.Loop = true;
            menu.SetNavigationAvailable(false);

            for (int i = 0; i < randomMoves; i++)
            {
                // One frame's time is subtracted, so the wait plus the frame already passed
                // together come close to the step time.
                float currentTimePerSpin = Mathf.SmoothStep(minTimePerSpin, maxTimePerSpin, (float)i / randomMoves) - Time.deltaTime;
                menu.DisplacementDuration = currentTimePerSpin;
                menu.MoveSelection(true);
                yield return new WaitForSeconds(currentTimePerSpin);
            }

            menu.DisplacementDuration = previousDisplacementDuration;
            menu.Loop = previousLoopValue;
            menu.SetNavigationAvailable(true);
            onFinish?.Invoke();
        }
    }
}
