// Plain stand-in for Unity's API (no engine, no rendering): GameObject, with a real hierarchy and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public int layer;

        public GameObject()
        {
            name = "New Game Object";
            Transform t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            Engine.roots.Add(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get { return active; } internal set { active = value; } }

        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.Register(mb);
                if (activeInHierarchy) Engine.Awaken(mb);
            }
            return c;
        }

        // A component of the stand-in's own kind (Text, Image, Camera, ...) is added when missing, as a scene would
        // have held it; a game component that is missing is null, as in Unity.
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return Engine.IsStandIn(typeof(T)) ? (T)(object)AddComponent(typeof(T)) : default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T found = Engine.FindInChildren<T>(transform);
            if (found == null && Engine.IsStandIn(typeof(T))) return GetComponent<T>();
            return found;
        }

        // Finds an object by name or path ("Canvas/Layout", "/UICamera"); one a scene would hold is made when missing.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            GameObject found = null;
            foreach (Transform t in Engine.AllTransforms())
            {
                if (Engine.EndsWithPath(t, parts, name.StartsWith("/")) && (found == null || !found.activeInHierarchy && t.gameObject.activeInHierarchy)) found = t.gameObject;
            }
            if (found != null) return found;
            Transform root = null;
            foreach (Transform r in Engine.roots)
            {
                if (r.name == parts[0]) root = r;
            }
            if (root == null)
            {
                root = new GameObject().transform;
                root.name = parts[0];
            }
            return parts.Length == 1 ? root.gameObject : root.Find(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
        }
    }
}
