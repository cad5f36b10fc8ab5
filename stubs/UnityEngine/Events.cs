// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0> listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // Listeners in the order they were added.
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        // For Instantiate: listeners on an Object are the persistent ones a scene file holds; those on an Object inside the
        // copied hierarchy are bound to its copy, the others stay. Listeners on anything else are runtime-only and not copied.
        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in m_Calls)
                foreach (var single in call.GetInvocationList())
                    if (single.Target is Object target)
                        copy.m_Calls.Add(map.TryGetValue(target, out var clone)
                            ? Delegate.CreateDelegate(single.GetType(), clone, single.Method)
                            : single);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => m_Calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}
