// Stand-in for Unity's Object: instance ids, names, destroyed-equals-null, Destroy, Instantiate and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        // Every live object in creation order (ids only grow between resets).
        internal static readonly SortedDictionary<int, Object> s_Live = new SortedDictionary<int, Object>();
        internal static int s_NextId;

        private readonly int m_InstanceID;
        private string m_Name = "";
        // Lifecycle bookkeeping (never copied by Instantiate).
        internal bool m_Destroyed, m_Dying, m_DestroyQueued, m_Awoken, m_Live, m_Started;

        public Object()
        {
            m_InstanceID = ++s_NextId;
            s_Live.Add(m_InstanceID, this);
        }

        /// <summary>
        /// Reading or setting the name of a destroyed object still works here, whereas Unity throws
        /// MissingReferenceException for a destroyed object.
        /// </summary>
        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? "";
        }

        public int GetInstanceID() => m_InstanceID;

        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.m_Destroyed, yNull = y is null || y.m_Destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !(exists is null) && !exists.m_Destroyed;

        public static void Destroy(Object obj)
        {
            if (obj) Lifecycle.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) Lifecycle.DestroyNow(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Clone(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serializer.Clone(original, parent, true);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            var found = Find(type, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).ConvertAll(o => (T)o).ToArray();

        // Components and GameObjects count only when active in the hierarchy; other objects (assets) always.
        private static List<Object> Find(Type type, bool firstOnly)
        {
            var result = new List<Object>();
            // The ids only grow, so the first match is always the oldest live object here, whereas
            // Unity does not promise which match it returns.
            foreach (var o in s_Live.Values)
            {
                if (o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                if (o is Component c && (c.gameObject is null || !c.gameObject.activeInHierarchy)) continue;
                if (o is GameObject g && !g.activeInHierarchy) continue;
                result.Add(o);
                if (firstOnly) break;
            }
            return result;
        }
    }
}
