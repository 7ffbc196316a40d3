// Stand-in for Unity's serialization (Unity engine): which fields are serialized, the defaults
// Unity gives them, and the field copy that Instantiate does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Type[] bases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };

        /// <summary>Public or [SerializeField] instance fields, not [NonSerialized] or readonly.</summary>
        internal static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized
                && (field.IsPublic || field.IsDefined(typeof(SerializeField)));
        }

        /// <summary>The fields that Unity keeps for a type: serialized ones of the game's types, all of the engine's own.</summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && !bases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    if (t.Assembly == engine ? !field.IsStatic && !field.IsInitOnly : IsSerialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && (type.IsSerializable || type.Assembly == engine) && type != typeof(string);
        }

        internal static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Null serialized fields get "" , empty arrays and lists, and new serializable objects.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Nested serializable objects are filled only down to depth 7 here, while Unity's
            // serializer goes down to a depth of 10.
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                if (field.DeclaringType.Assembly == engine || field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                object value = null;
                if (type == typeof(string))
                {
                    value = "";
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (IsSerializableClass(type) && !type.IsAbstract)
                {
                    value = NewInstance(type);
                    FillDefaults(value, depth + 1);
                }
                field.SetValue(target, value);
            }
        }

        /// <summary>Copies what Instantiate copies from one component to its clone.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour behaviour)
            {
                ((Behaviour)to).m_Enabled = behaviour.m_Enabled;
            }
            foreach (FieldInfo field in Fields(from.GetType()))
            {
                if (TryClone(field.GetValue(from), map, out object value))
                {
                    field.SetValue(to, value);
                }
            }
        }

        /// <summary>
        /// A copy of a serialized value: objects of the cloned hierarchy are pointed at their clones,
        /// other objects kept, arrays, lists and serializable objects deep-copied.
        /// </summary>
        static bool TryClone(object value, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                case string _:
                case ValueType _:
                    return true;
                case Object obj:
                    copy = map.TryGetValue(obj, out object mapped) ? mapped : obj;
                    return true;
                // Delegate fields are copied here, with targets in the cloned hierarchy pointed at
                // their clones. Unity does not serialize plain delegate fields, so a Unity clone's
                // delegate holds only what its own initializer gives.
                case Delegate del:
                    copy = Delegate.Combine(del.GetInvocationList()
                        .Select(d => d.Target is Object target && map.TryGetValue(target, out object t)
                            ? Delegate.CreateDelegate(d.GetType(), t, d.Method)
                            : d)
                        .ToArray());
                    return true;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        TryClone(array.GetValue(i), map, out object element);
                        newArray.SetValue(element, i);
                    }
                    copy = newArray;
                    return true;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        TryClone(item, map, out object element);
                        newList.Add(element);
                    }
                    copy = newList;
                    return true;
            }
            if (!IsSerializableClass(value.GetType()))
            {
                return false;
            }
            // A plain serializable object reached twice is copied once and shared in the clone.
            // Unity serializes such objects inline, so after Instantiate in Unity each reference
            // holds its own separate copy.
            if (map.TryGetValue(value, out object done))
            {
                copy = done;
                return true;
            }
            copy = NewInstance(value.GetType());
            map[value] = copy;
            foreach (FieldInfo field in Fields(value.GetType()))
            {
                if (TryClone(field.GetValue(value), map, out object fieldValue))
                {
                    field.SetValue(copy, fieldValue);
                }
            }
            return true;
        }
    }
}
