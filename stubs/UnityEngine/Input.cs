// Stand-in for UnityEngine.Input (Unity engine): keys, mouse buttons, the mouse position as the
// player gives them, frame by frame (a key pressed now is down during the next frame, Time.frameCount).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>The frame a key went down in and the first frame it is up again.</summary>
        private static readonly Dictionary<KeyCode, (int down, int up)> keys = new Dictionary<KeyCode, (int, int)>();

        /// <summary>The keys of Unity's default input buttons.</summary>
        private static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            ["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space },
            ["Cancel"] = new[] { KeyCode.Escape },
        };

        // The player's input

        /// <summary>
        /// The player's input: the key is down during the next frame (GetKeyDown and GetKey) and up
        /// again in the frame after it (GetKeyUp).
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            int next = Time.frameCount + 1;
            keys[key] = (next, next + 1);
        }

        /// <summary>The player's input: the mouse pointer in screen pixels, (0,0) at the bottom left.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// The player's input: button 0 (left), 1 (right) or 2 (middle) goes down or up in the next
        /// frame; one let go in the frame it went down in stays down for that frame.
        /// </summary>
        public static void SetMouseButton(int button, bool down)
        {
            KeyCode key = KeyCode.Mouse0 + button;
            int next = Time.frameCount + 1;
            bool held = keys.TryGetValue(key, out var state) && state.up > next;
            if (down && !held)
            {
                keys[key] = (next, int.MaxValue);
            }
            else if (!down && held)
            {
                keys[key] = (state.down, Math.Max(next, state.down + 1));
            }
        }

        public static bool GetKey(KeyCode key) =>
            keys.TryGetValue(key, out var s) && s.down <= Time.frameCount && Time.frameCount < s.up;

        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var s) && s.down == Time.frameCount;

        public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var s) && s.up == Time.frameCount;

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        /// <summary>The player has no scroll wheel.</summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;

        /// <summary>
        /// Unity's default axes, unsmoothed: "Horizontal" (arrows left/right, A/D), "Vertical"
        /// (arrows up/down, W/S) give -1, 0 or 1; "Mouse ScrollWheel" is the scroll times 0.1 (none: the player has no wheel).
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                case "Mouse ScrollWheel":
                    return mouseScrollDelta.y * 0.1f;
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        private static float Axis(KeyCode key, KeyCode alt) => GetKey(key) || GetKey(alt) ? 1f : 0f;

        /// <summary>"Submit" (Return, keypad Enter, Space) and "Cancel" (Escape), as Unity's defaults.</summary>
        public static bool GetButtonDown(string buttonName) => ButtonKeys(buttonName).Any(GetKeyDown);

        private static KeyCode[] ButtonKeys(string buttonName) =>
            buttons.TryGetValue(buttonName, out KeyCode[] k) ? k : throw new ArgumentException("Input Button " + buttonName + " is not setup.");
    }
}
