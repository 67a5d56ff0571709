// Stand-in for UnityEngine.Input: keeps the axis and key state that a caller sets (the keyboard's part).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        /// <summary>The keyboard's and mouse's part (not engine API): sets an axis value until changed.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>The keyboard's part (not engine API): a key goes down (down in the next frame only) or up.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressed.Add(key);
            if (!down) held.Remove(key);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Reset()
        {
            axes.Clear();
            held.Clear();
            pressed.Clear();
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        LeftShift,
        LeftControl,
        C,
        E,
        W,
        A,
        S,
        D,
        Escape
    }
}
