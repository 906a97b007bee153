// Stand-in for the Unity engine: Transform (hierarchy in sibling order, local and world placement).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get => parentT;
            set { setParent(value, true); Engine.awaken(gameObject); }
        }

        internal void setParent(Transform p, bool keepWorld)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (!keepWorld) return;
            position = pos;
            rotation = rot;
            Vector3 ps = p is null ? Vector3.one : p.lossyScale, ls = localScale;
            localScale = new Vector3(ps.x == 0 ? ls.x : scale.x / ps.x, ps.y == 0 ? ls.y : scale.y / ps.y, ps.z == 0 ? ls.z : scale.z / ps.z);
        }

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = parentT is null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentT is null ? local : parentT.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        // Relative to the transform's own axes.
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }

        public int childCount => children.Count;
        /// <summary>
        /// An index outside 0 to childCount - 1 throws List's ArgumentOutOfRangeException in this
        /// stub, while Unity throws a UnityException for a child index out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        // "a/b/c" through children (inactive ones too); a trailing "/" is ignored; null when missing.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.TrimEnd('/').Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) => Find(n);
    }
}
