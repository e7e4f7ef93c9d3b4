// Plain stand-in for Unity's API (no engine, no rendering): Input, fed by Engine's `key` and `type` lines. No mouse.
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

        public static bool anyKey { get { return Engine.keysDown.Count > 0; } }

        // The mouse is outside the window.
        public static Vector3 mousePosition { get { return new Vector3(-1f, -1f, 0f); } }

        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
    }
}
