// Plain stand-in for Unity's API (no engine, no rendering): UnityEngine.Object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Unity's Equals treats a destroyed object as equal to null, as == does, but here Equals
        /// compares references only.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // Destroy takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if ((object)obj != null) Engine.toDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, t => { t.position = position; t.rotation = rotation; });
        }

        // A deep copy of the object (or of a component's object): children and components, placed at the root.
        static T Clone<T>(T original, Action<Transform> place) where T : Object
        {
            Component comp = original as Component;
            GameObject go = original is GameObject g ? g : comp?.gameObject;
            if (go == null)
            {
                // An object with no GameObject gets a shallow memberwise copy here, which shares
                // arrays and lists with the original, whereas Unity copies its serialized fields.
                return (T)original.MemberwiseClone();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(go, null, map);
            copy.name = go.name + "(Clone)";
            place?.Invoke(copy.transform);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            foreach (Object o in map.Values)
            {
                if (o is MonoBehaviour mb) Engine.Register(mb);
            }
            if (copy.activeInHierarchy) Engine.Activate(copy);
            return comp != null ? (T)map[comp] : (T)(Object)copy;
        }

        static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject();
            copy.name = go.name;
            copy.layer = go.layer;
            copy.activeSelf = go.activeSelf;
            Transform t = go.transform, ct = copy.transform;
            ct.CopyFrom(t);
            if (parent != null) ct.AttachTo(parent);
            map[go] = copy;
            map[t] = ct;
            foreach (Component c in go.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(c.GetType());
                ConstructorInfo ctor = c.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                ctor?.Invoke(cc, null);
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in t.children) CopyTree(child.gameObject, ct, map);
            return copy;
        }

        // Copies the fields Unity would serialize: every field of the stand-in's own components, the public fields of the
        // game's, when they hold values, strings, objects, arrays or lists (others keep what the constructor gave them);
        // references into the copied hierarchy point to the copies; events start without listeners.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool own = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    bool copied = ft.IsValueType || ft == typeof(string) || ft.IsArray || typeof(Object).IsAssignableFrom(ft) || typeof(Events.UnityEventBase).IsAssignableFrom(ft)
                        || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>);
                    // A private field marked [SerializeField] in a game component is skipped here,
                    // though Unity serializes and so copies it.
                    if (!own && !f.IsPublic || !copied || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    object value = f.GetValue(from);
                    // Unity copies an event's persistent listeners, those set in the inspector,
                    // into the clone, but here the new event starts empty.
                    if (value is Events.UnityEventBase) value = Activator.CreateInstance(value.GetType());
                    else if (value is Object o) value = map.TryGetValue(o, out Object mapped) ? mapped : o;
                    else if (value is IList list && value.GetType().IsGenericType)
                    {
                        IList copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list) copy.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
                        value = copy;
                    }
                    f.SetValue(to, value);
                }
            }
        }
    }
}
