// Stand-in for the Unity engine's input: the host sets the axes and the mouse, and presses keys
// and buttons for one frame.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        None,
        Escape,
        F
    }

    public static class Input {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxis(string axisName) {
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static bool GetKeyDown(KeyCode key) {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button) {
            return buttonsDown.Contains(button);
        }

        /// For the host: holds an axis at a value until it is set again.
        public static void SetAxis(string axisName, float value) {
            axes[axisName] = value;
        }

        /// For the host: the key is down during the next frame.
        public static void PressKey(KeyCode key) {
            keysDown.Add(key);
        }

        /// For the host: the mouse button is down during the next frame.
        public static void PressMouseButton(int button) {
            buttonsDown.Add(button);
        }

        internal static void EndFrame() {
            keysDown.Clear();
            buttonsDown.Clear();
        }

        internal static void Clear() {
            EndFrame();
            axes.Clear();
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        }
    }
}
