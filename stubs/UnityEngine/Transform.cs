// Stand-in for Unity's Transform and RectTransform: parent/child TRS math (Matrix4x4), hierarchy, Find, Translate, Rotate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        // Root transforms of the scene, in the order they became roots.
        internal static readonly List<Transform> s_Roots = new List<Transform>();

        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent is null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        // As in Unity, the world rotation is the product of the local rotations (scale signs do not enter).
        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        // The world matrix with the world rotation taken out, read on its diagonal.
        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent is null) return m_LocalScale;
                var m = localToWorldMatrix;
                var inverse = Quaternion.Inverse(rotation);
                return new Vector3((inverse * m.MultiplyVector(Vector3.right)).x, (inverse * m.MultiplyVector(Vector3.up)).y,
                    (inverse * m.MultiplyVector(Vector3.forward)).z);
            }
        }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent)) return;
            for (var a = parent; a != null; a = a.m_Parent)
                if (a == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own children.");
                    return;
                }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            Detach();
            m_Parent = parent;
            (parent is null ? s_Roots : parent.m_Children).Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = parent is null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y),
                    Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != m_GameObject.activeInHierarchy) Lifecycle.RefreshTree(m_GameObject);
        }

        private static float Divide(float a, float b) => b == 0f ? a : a / b;

        // Leaves the hierarchy (parent's children or the roots).
        internal void Detach()
        {
            (m_Parent is null ? s_Roots : m_Parent.m_Children).Remove(this);
            m_Parent = null;
        }

        // A direct child by name, or a path of child names ("a/b").
        public Transform Find(string n)
        {
            var t = this;
            foreach (var segment in n.Split('/'))
            {
                if (segment.Length == 0) continue;
                t = t.m_Children.Find(c => c.name == segment);
                if (t is null) return null;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Translate(Vector3 translation) => position += TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    }
}
