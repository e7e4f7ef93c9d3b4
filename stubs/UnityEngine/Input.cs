// Plain stand-in for Unity's API (no engine, no rendering): Input, fed by Engine's input lines: keys from `key` and
// `type`, the mouse from `click` and `hover` (the left button, 0, is down for the frame of a click on a map object).
namespace UnityEngine
{
    public enum KeyCode
    {
        A, D, F, H, J, M, P, S, V, W, X, Y, Z, Space, Tab, Escape, Return, LeftShift
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }

        public static bool GetKey(KeyCode key) { return Engine.keysDown.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return Engine.keysUp.Contains(key); }

        public static bool anyKey { get { return Engine.keysDown.Count > 0 || Engine.buttonsDown.Count > 0; } }

        public static bool GetMouseButtonDown(int button) { return Engine.buttonsDown.Contains(button); }

        public static bool GetMouseButton(int button) { return Engine.buttonsDown.Contains(button); }

        public static Vector3 mousePosition { get { return Engine.mousePosition; } }

        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
    }
}
