// Stand-in for Unity's serializer: fills the serializable fields of new user objects and clones hierarchies for Instantiate.
// Types of this assembly copy all their instance fields except [NonSerialized] bookkeeping and delegates;
// user types copy what Unity serializes (public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Nested [Serializable] values are filled and copied to a depth of 7 here, whereas Unity's
        /// serialization depth limit is 10.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Assembly s_Stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsUserType(Type type) => type.Assembly != s_Stubs;

        private static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var cached)) return cached;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                    if (IsUserType(t) ? IsSerialized(f) : !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        private static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && IsSerializable(f.FieldType, false);

        private static bool IsSerializable(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
            if (IsList(t)) return !element && IsSerializable(t.GetGenericArguments()[0], true);
            if (t.IsValueType) return t.Assembly == s_Stubs || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);
            return IsSerializableClass(t);
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !typeof(UnityEventBase).IsAssignableFrom(t);

        // With the parameterless constructor when there is one (any access), else uninitialized.
        private static object New(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void Fill(object obj) => Fill(obj, 0, new HashSet<object>(ReferenceEqualityComparer.Instance));

        private static void Fill(object obj, int depth, HashSet<object> seen)
        {
            if (!seen.Add(obj)) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!IsUserType(f.DeclaringType)) continue;
                var t = f.FieldType;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if ((IsList(t) || typeof(UnityEventBase).IsAssignableFrom(t)) && !t.IsAbstract) value = Activator.CreateInstance(t, true);
                    else if (depth < MaxDepth && IsSerializableClass(t)) value = New(t);
                    else continue;
                    f.SetValue(obj, value);
                }
                if (depth < MaxDepth && IsSerializableClass(value.GetType())) Fill(value, depth + 1, seen);
            }
        }

        internal static Object Clone(Object original, Transform parent, bool hasParent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // Unity also instantiates other objects, such as materials and meshes, which throw
                // here.
                if (!(original is ScriptableObject)) throw new ArgumentException("Only GameObjects, Components and ScriptableObjects can be instantiated.");
                var so = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                map[original] = so;
                Copy(original, so, map);
                so.name = original.name + "(Clone)";
                Lifecycle.Wake(so);
                return so;
            }
            GameObject root;
            Lifecycle.s_Suspended++;
            try
            {
                root = CloneTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component) Copy(pair.Key, pair.Value, map);
                var t = root.transform;
                if (hasParent) t.SetParent(parent, false);
                else
                {
                    t.m_LocalPosition = source.transform.position;
                    t.m_LocalRotation = source.transform.rotation;
                    t.m_LocalScale = source.transform.lossyScale;
                }
            }
            finally
            {
                Lifecycle.s_Suspended--;
            }
            Lifecycle.RefreshTree(root);
            return map[original];
        }

        // Objects and components of the copy, without field values yet.
        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.m_Components)
                if (!(c is Transform)) map[c] = Lifecycle.Create(c.GetType(), go);
            foreach (var child in source.transform.m_Children)
                CloneTree(child.m_GameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        private static void Copy(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(source.GetType())) f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
        }

        // Objects inside the copied hierarchy become their copies; collections and [Serializable] values are copied.
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case UnityEventBase e:
                    return e.CloneFor(map);
                case Array a:
                    var elementType = a.GetType().GetElementType();
                    if (elementType.IsValueType) return a.Clone();
                    var array = Array.CreateInstance(elementType, a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return array;
            }
            var type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, depth));
                return list;
            }
            if (!IsSerializableClass(type)) return value;
            if (depth >= MaxDepth) return null;
            var result = New(type);
            foreach (var f in Fields(type)) f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
            return result;
        }
    }
}
