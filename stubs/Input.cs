// Stand-in for the game engine's keyboard, mouse and XR device input, written for this project
// from the scripts' calls. The host (example, tests) presses and releases keys between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only these keys exist and their values count up from 0, unlike the engine's KeyCode, whose
    /// values differ (A is 97 there).
    /// </summary>
    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Escape, Space, Return, Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), wasHeld = new HashSet<KeyCode>(), now = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }

        /// <summary>The host holds a key (or mouse button) down or lets it go; it counts from the next frame.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void BeginFrame()
        {
            wasHeld.Clear();
            wasHeld.UnionWith(now);
            now.Clear();
            now.UnionWith(held);
        }
        internal static void Clear() { held.Clear(); wasHeld.Clear(); now.Clear(); axes.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !wasHeld.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && wasHeld.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        /// <summary>
        /// An axis the host never set gives 0 here, whereas the engine throws ArgumentException for
        /// an axis name not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}

namespace UnityEngine.XR
{
    public enum XRNode { LeftHand, RightHand, Head }

    public struct InputFeatureUsage<T>
    {
        public string name;
        public InputFeatureUsage(string name) { this.name = name; }
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<bool> triggerButton = new InputFeatureUsage<bool>("TriggerButton");
        public static readonly InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
    }

    public struct InputDevice
    {
        internal XRNode node;
        public bool TryGetFeatureValue(InputFeatureUsage<bool> usage, out bool value)
        {
            bool found = InputDevices.features.TryGetValue((node, usage.name), out object v);
            value = found && (bool)v;
            return found;
        }
        public bool TryGetFeatureValue(InputFeatureUsage<Vector2> usage, out Vector2 value)
        {
            bool found = InputDevices.features.TryGetValue((node, usage.name), out object v);
            value = found ? (Vector2)v : Vector2.zero;
            return found;
        }
    }

    public static class InputDevices
    {
        internal static readonly Dictionary<(XRNode, string), object> features = new Dictionary<(XRNode, string), object>();
        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice { node = node };
        /// <summary>The host sets what a controller reports.</summary>
        public static void SetFeature<T>(XRNode node, InputFeatureUsage<T> usage, T value) => features[(node, usage.name)] = value;
    }
}
