// Stand-in for Unity's player loop: script messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationPause) and destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives script messages by reflection: each type's message methods are looked up once and
    /// cached, Refresh sends Awake, OnEnable and OnDisable as activity changes, Start is queued for
    /// the next RunStarts, and destruction goes through DestroyNow, either at once or from the
    /// queue that RunDestroys drains.
    /// </summary>
    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            /// <summary>
            /// Only these eight messages are looked up, so FixedUpdate, OnGUI, OnApplicationFocus
            /// and OnApplicationQuit are never sent here, unlike in Unity.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause;
        }

        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        // Components with Update or LateUpdate, in creation order.
        internal static readonly SortedDictionary<int, Component> s_Updatables = new SortedDictionary<int, Component>();
        private static readonly List<Component> s_PendingStarts = new List<Component>();
        private static readonly List<Object> s_PendingDestroys = new List<Object>();
        // While > 0 (Instantiate copying a hierarchy) no message is sent.
        internal static int s_Suspended;

        internal static Messages For(Type type)
        {
            if (!s_Messages.TryGetValue(type, out var m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                    Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"),
                    OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                };
                s_Messages[type] = m;
            }
            return m;
        }

        // The most derived declaration at any access level; invoking it dispatches virtually.
        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethod(name, flags, null, parameters, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static void Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null) return;
            try
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static Component Create(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            var m = For(type);
            if (m.Update != null || m.LateUpdate != null) s_Updatables[c.GetInstanceID()] = c;
            return c;
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.
        internal static void Refresh(Component c)
        {
            var go = c.m_GameObject;
            if (s_Suspended > 0 || c.m_Destroyed || go is null) return;
            var m = For(c.GetType());
            if (!c.m_Awoken && IsActive(c))
            {
                c.m_Awoken = true;
                Call(c, m.Awake);
            }
            bool want = IsActive(c) && (!(c is Behaviour b) || b.m_Enabled);
            if (want && !c.m_Live)
            {
                c.m_Live = true;
                if (!c.m_Started && (m.Start != null || m.Update != null || m.LateUpdate != null)) s_PendingStarts.Add(c);
                Call(c, m.OnEnable);
            }
            else if (!want && c.m_Live)
            {
                c.m_Live = false;
                Call(c, m.OnDisable);
            }
        }

        private static bool IsActive(Component c) =>
            !c.m_Destroyed && !c.m_Dying && !c.m_GameObject.m_Dying && c.m_GameObject.activeInHierarchy;

        // Parent first, then children in order.
        internal static void RefreshTree(GameObject go)
        {
            if (s_Suspended > 0 || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) Refresh(c);
            foreach (var child in go.transform.m_Children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void Wake(ScriptableObject so)
        {
            var m = For(so.GetType());
            so.m_Awoken = so.m_Live = true;
            Call(so, m.Awake);
            if (!so.m_Destroyed) Call(so, m.OnEnable);
        }

        internal static void QueueDestroy(Object o)
        {
            if (o.m_DestroyQueued) return;
            o.m_DestroyQueued = true;
            s_PendingDestroys.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.m_Destroyed || o.m_Dying) return;
            switch (o)
            {
                case Transform t when t.m_GameObject != null && !t.m_GameObject.m_Destroyed:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                case GameObject go:
                    var all = new List<GameObject>();
                    Collect(go, all);
                    go.transform.Detach();
                    foreach (var g in all) g.m_Dying = true;
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray()) Refresh(c);
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray())
                            if (c.m_Awoken && !c.m_Destroyed) Call(c, For(c.GetType()).OnDestroy);
                    foreach (var g in all)
                    {
                        foreach (var c in g.m_Components) Kill(c);
                        Kill(g);
                    }
                    return;
                case Component c:
                    c.m_Dying = true;
                    Refresh(c);
                    if (c.m_Awoken) Call(c, For(c.GetType()).OnDestroy);
                    c.m_GameObject?.m_Components.Remove(c);
                    Kill(c);
                    return;
                case ScriptableObject so:
                    so.m_Dying = true;
                    if (so.m_Live) Call(so, For(so.GetType()).OnDisable);
                    if (so.m_Awoken) Call(so, For(so.GetType()).OnDestroy);
                    Kill(so);
                    return;
                default:
                    Kill(o);
                    return;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transform.m_Children) Collect(child.gameObject, into);
        }

        private static void Kill(Object o)
        {
            o.m_Destroyed = true;
            o.m_Live = false;
            Object.s_Live.Remove(o.GetInstanceID());
            s_Updatables.Remove(o.GetInstanceID());
        }

        // Start for every enabled component that has not started yet; Starts may enable more.
        internal static void RunStarts()
        {
            while (s_PendingStarts.Count > 0)
            {
                var batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (var c in batch)
                {
                    if (c.m_Destroyed || c.m_Started || !c.m_Live) continue;
                    c.m_Started = true;
                    Call(c, For(c.GetType()).Start);
                }
            }
        }

        /// <summary>
        /// Scripts run in instance-ID order, which is creation order, and no script execution order
        /// setting is applied as it would be in Unity.
        /// </summary>
        internal static void RunUpdates(bool late)
        {
            foreach (var c in new List<Component>(s_Updatables.Values))
            {
                if (c.m_Destroyed || !c.m_Live || !c.m_Started) continue;
                var m = For(c.GetType());
                Call(c, late ? m.LateUpdate : m.Update);
            }
        }

        // OnApplicationPause to every live script, in creation order.
        internal static void SendApplicationPause(bool paused)
        {
            foreach (var o in new List<Object>(Object.s_Live.Values))
                if (o is Component c && c.m_Live && !c.m_Destroyed) Call(c, For(c.GetType()).OnApplicationPause, paused);
        }

        internal static void RunDestroys()
        {
            while (s_PendingDestroys.Count > 0)
            {
                var batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        // Destroys every object at once (roots first, then assets), then forgets all pending work.
        internal static void DestroyAll()
        {
            for (int pass = 0; pass < 10 && Object.s_Live.Count > 0; pass++)
            {
                foreach (var root in Transform.s_Roots.ToArray()) DestroyNow(root.gameObject);
                foreach (var o in new List<Object>(Object.s_Live.Values))
                {
                    if (o is Component) Kill(o);
                    else DestroyNow(o);
                }
            }
            Object.s_Live.Clear();
            Transform.s_Roots.Clear();
            s_Updatables.Clear();
            s_PendingStarts.Clear();
            s_PendingDestroys.Clear();
            s_Suspended = 0;
            Object.s_NextId = 0;
        }
    }
}
