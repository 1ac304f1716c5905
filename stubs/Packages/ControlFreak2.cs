// Stand-in for the ControlFreak2 touch controls (no touch screen): CF2Input reads the keys, buttons and axes that the host sets.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> buttons = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>Host side: holds an axis at a value (-1..1) until set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = System.Math.Max(-1f, System.Math.Min(1f, value));
        }

        /// <summary>Host side: holds a button down or lets it go.</summary>
        public static void SetButton(string buttonName, bool down)
        {
            if (down)
            {
                buttons.Add(buttonName);
            }
            else
            {
                buttons.Remove(buttonName);
            }
        }

        /// <summary>Host side: holds a key down or lets it go.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        /// <summary>Host side: lets everything go.</summary>
        public static void Reset()
        {
            axes.Clear();
            buttons.Clear();
            keys.Clear();
        }
    }
}
