// Plain stand-in for the engine (UnityEngine): Instantiate, a deep clone of a game object hierarchy as the engine
// makes it from serialized data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // the engine's rules of serialization are what is meant here
namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_engine = typeof(Object).Assembly;

        // clones the game object (or the component's game object) with its children, copies the serialized fields,
        // points references inside the original hierarchy at the clone's objects, then Awake/OnEnable as the engine does
        internal static T Instantiate<T>(T original) where T : Object
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
            if (source == null)
            {
                // An object that is neither a game object nor a component is copied member by
                // member. Reference fields such as lists and arrays are therefore shared with the
                // original. Unity clones the serialized data, so such an object would get lists
                // and arrays of its own.
                Object copy = original.ShallowCopy();
                copy.m_name = original.m_name + "(Clone)";
                copy.m_pendingDestroy = false;
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyComponent(c, (Component)pair.Value, map);
            root.m_name = source.m_name + "(Clone)";
            root.m_activeSelf = source.m_activeSelf;
            PlayerLoop.s_roots.Add(root.m_transform);
            if (root.activeInHierarchy) PlayerLoop.Activate(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_name, source.m_transform is RectTransform) { m_tag = source.m_tag, m_activeSelf = false };
            map[source] = go;
            map[source.m_transform] = go.m_transform;
            go.m_transform.CopyFrom(source.m_transform);
            foreach (Component c in source.m_components)
                if (!(c is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                }
            foreach (Transform child in source.m_transform.m_children)
            {
                GameObject clone = CloneTree(child.m_gameObject, map);
                clone.m_activeSelf = child.m_gameObject.m_activeSelf;
                clone.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(clone.m_transform);
            }
            return go;
        }

        static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
            CopyFields(source, copy, source.GetType(), map, 0);
        }

        // the engine's own types keep all their fields; scripts and [Serializable] classes their public and [SerializeField] ones
        static void CopyFields(object source, object copy, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
            {
                bool engine = t.Assembly == s_engine;
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (Convert(f.FieldType, f.GetValue(source), map, engine, depth, out object value)) f.SetValue(copy, value);
                }
            }
        }

        // false when the engine would not serialize a field of that type: the clone keeps its own initial value
        static bool Convert(Type type, object value, Dictionary<Object, Object> map, bool engine, int depth, out object result)
        {
            result = value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value is Object o && map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || depth > 8) return false;
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Type element = type.GetElementType();
                if (value == null) return true;
                var array = (Array)value;
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!Convert(element, array.GetValue(i), map, engine, depth + 1, out object item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                if (value == null) return true;
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    if (!Convert(element, item, map, engine, depth + 1, out object converted)) return false;
                    copy.Add(converted);
                }
                result = copy;
                return true;
            }
            if (type.IsValueType) return engine || type.Assembly == s_engine || IsSerializable(type);
            if (!IsSerializable(type)) return false;
            // A null field of a serializable class stays null in the clone. Unity's serializer has
            // no null for such classes, so Unity's clone gets a new default instance.
            if (value == null) return true;
            // The copy takes the value's runtime type, with a derived class's extra fields.
            // Without SerializeReference, Unity serializes such a field by its declared type, so a
            // derived instance comes back as the declared class.
            Type actual = value.GetType();
            object clone = actual.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(actual, true) : RuntimeHelpers.GetUninitializedObject(actual);
            CopyFields(value, clone, actual, map, depth + 1);
            result = clone;
            return true;
        }

        static bool IsSerializable(Type type) =>
            (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract && !type.IsInterface
            && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
    }
}
