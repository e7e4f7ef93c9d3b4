// Plain stand-in for Unity's API (no engine, no rendering): Transform, a node of the hierarchy with position,
// rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentField;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentField; } set { SetParent(value); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            AttachTo(p);
            if (worldPositionStays)
            {
                localScale = p == null ? scale : new Vector3(scale.x / p.lossyScale.x, scale.y / p.lossyScale.y, scale.z / p.lossyScale.z);
                rotation = rot;
                position = pos;
            }
            if (!was && gameObject.activeInHierarchy) Engine.Activate(gameObject);
            else if (was && !gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
        }

        internal void AttachTo(Transform p)
        {
            (parentField == null ? Engine.roots : parentField.children).Remove(this);
            parentField = p;
            (p == null ? Engine.roots : p.children).Add(this);
        }

        internal void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
            RectTransform r = (RectTransform)t, me = (RectTransform)this;
            me.pivot = r.pivot;
            me.sizeDelta = r.sizeDelta;
            me.anchoredPosition = r.anchoredPosition;
        }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get
            {
                // Unity derives lossyScale from the whole world matrix. Here only the per-axis
                // scales are multiplied, which can differ from Unity under a rotated,
                // non-uniformly scaled ancestor.
                Vector3 s = parentField == null ? Vector3.one : parentField.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            return parentField == null ? local : parentField.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((parentField == null ? p : parentField.InverseTransformPoint(p)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void SetAsFirstSibling()
        {
            List<Transform> siblings = parentField == null ? Engine.roots : parentField.children;
            siblings.Remove(this);
            siblings.Insert(0, this);
        }

        // Looks a child up by path; one a scene or prefab would hold is made when missing.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (next == null && c.name == part && !c.destroyed) next = c;
                }
                // Unity's Find returns null when a part of the path matches no child. This stub
                // instead makes a new child with that name at its parent's origin, so a lookup
                // here never yields null.
                if (next == null)
                {
                    next = new GameObject().transform;
                    next.name = part;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }
    }
}
