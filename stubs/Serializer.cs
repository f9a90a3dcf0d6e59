// Stand-in for Unity's serializer: the defaults it gives serialized fields left null, and the copy
// that Instantiate makes of a GameObject with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Public or [SerializeField] instance fields, not readonly nor [NonSerialized], of the type
        /// and its bases.
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (!fieldsByType.TryGetValue(type, out FieldInfo[] fields))
            {
                var found = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
                }
                fieldsByType[type] = fields = found.ToArray();
            }
            return fields;
        }

        private static bool IsRecord(Type type) =>
            type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum && type != typeof(string) &&
            !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.Namespace != "UnityEngine";

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>
        /// Fills each serialized field left null with an empty string, array, List, UnityEvent or
        /// [Serializable] object, also inside serialized structs and objects.
        /// </summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string))
                    {
                        value = "";
                    }
                    else if (type.IsArray && type.GetArrayRank() == 1)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (IsList(type) || typeof(UnityEventBase).IsAssignableFrom(type) || IsRecord(type))
                    {
                        value = Activator.CreateInstance(type, true);
                    }
                    else
                    {
                        continue;
                    }
                    field.SetValue(target, value);
                }
                // Filling stops going deeper after seven levels of nested [Serializable] objects,
                // fewer than the ten levels of nesting Unity's serializer allows.
                if (IsRecord(type) && depth < 7)
                {
                    FillDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Copies the hierarchy. References to objects inside it, and event listeners on its
        /// components, point at the copies; Lists, arrays, events and [Serializable] objects are
        /// copies too.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, (Vector3, Quaternion)? placement)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (placement.HasValue)
            {
                copy.transform.position = placement.Value.Item1;
                copy.transform.rotation = placement.Value.Item2;
            }
            if (copy.activeInHierarchy)
            {
                FrameLoop.ActivationChanged(copy, true);
            }
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActiveQuietly(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in original.transform.children)
            {
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object copied) ? copied : obj;
                case UnityEventBase unityEvent:
                    return unityEvent.CopyWith(target => target is Object o && map.TryGetValue(o, out Object c) ? c : target);
                case Array array when array.Rank == 1:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when IsList(value.GetType()):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            Type type = value.GetType();
            if (!IsRecord(type))
            {
                // A value of any other type, such as a Dictionary or a class without
                // [Serializable], is passed to the copy as the same reference. Unity does not
                // serialize such fields, so its copy keeps the value the new instance was
                // constructed with.
                return value;
            }
            // A boxed struct is already a copy of its own.
            object record = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, record, map);
            return record;
        }
    }
}
