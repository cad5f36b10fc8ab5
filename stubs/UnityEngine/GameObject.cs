// Stand-in for Unity's GameObject: components, activity (SetActive cascades to children), tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the object's components with its Transform among them, and reruns lifecycle messages
    /// through Lifecycle when SetActive changes whether the object is active in the hierarchy;
    /// unlike Unity's GameObject, it has no parameterless constructor and no static Find.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        private Transform m_Transform;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            m_Transform = (Transform)Lifecycle.Create(transformType, this);
            Transform.s_Roots.Add(m_Transform);
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag that is not
        /// defined in the project is assigned; CompareTag is likewise only a string comparison.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Lifecycle.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = Lifecycle.Create(type, this);
            if (Serializer.IsUserType(type)) Serializer.Fill(c);
            Lifecycle.Refresh(c);
            return c;
        }

        // Adding a RectTransform to an object with a plain Transform replaces it in place.
        private Transform ReplaceTransform(Type type)
        {
            var old = m_Transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Lifecycle.Create(type, this);
            m_Components.Remove(t);
            m_Components[0] = t;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            var siblings = old.m_Parent is null ? Transform.s_Roots : old.m_Parent.m_Children;
            siblings[siblings.IndexOf(old)] = t;
            foreach (var child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_GameObject = null;
            m_Transform = t;
            Lifecycle.DestroyNow(old);
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            var found = GetComponentsInParent<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy)
                    list.AddRange(t.m_GameObject.GetComponents<T>());
            return list.ToArray();
        }

        // Depth first, self before children; inactive objects (and so their subtrees) skipped unless asked.
        private static bool CollectChildren<T>(GameObject go, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (var c in go.m_Components)
                if (c is T t)
                {
                    into.Add(t);
                    if (firstOnly) return true;
                }
            foreach (var child in go.m_Transform.m_Children)
                if (CollectChildren(child.m_GameObject, includeInactive, into, firstOnly)) return true;
            return false;
        }
    }
}
