// Stand-in of Unity's Object.Instantiate, written for this project: clones a hierarchy, copies the fields Unity
// (or Odin, for a SerializedMonoBehaviour) would serialize, and points references inside the clone at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return original.CloneAsset();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            using (Engine.Defer())
            {
                copy = CloneObject(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map.ToList())
                    if (pair.Key is Component component)
                        CopyFields(component, pair.Value, map, IsOdin(component.GetType()), 0);
                copy.transform.SetParent(parent, false);
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
                else if (parent == null || worldPositionStays)
                {
                    copy.transform.position = source.transform.position;
                    copy.transform.rotation = source.transform.rotation;
                }
            }
            Engine.Activate(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source.components.Skip(1).Where(c => !c.destroyed))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.Attach(copy);
                Engine.ComponentAdded(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneObject(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static bool IsOdin(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.Name == "SerializedMonoBehaviour")
                    return true;
            return false;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, bool odin, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(Fields))
                    if (IsSerialized(field, odin) && TryCopy(field.GetValue(source), field.FieldType, map, odin, depth, out object value))
                        field.SetValue(target, value);
        }

        static bool IsSerialized(FieldInfo field, bool odin)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute)))
                return false;
            return field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.DeclaringType.Assembly == typeof(Object).Assembly
                || (odin && field.GetCustomAttributes().Any(a => a.GetType().Name == "OdinSerializeAttribute"));
        }

        static bool IsOwnType(Type type) => type.Assembly == typeof(Object).Assembly || !type.Assembly.GetName().Name.StartsWith("System");

        static bool CanCopy(Type type, bool odin)
        {
            if (typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return CanCopy(type.GetElementType(), odin);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return CanCopy(type.GetGenericArguments()[0], odin);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return odin && type.GetGenericArguments().All(a => CanCopy(a, odin));
            return IsOwnType(type) && !type.IsInterface && !type.IsAbstract && (odin || type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false));
        }

        static bool TryCopy(object value, Type declared, Dictionary<object, object> map, bool odin, int depth, out object result)
        {
            result = value;
            if (depth > 10 || !CanCopy(value?.GetType() ?? declared, odin))
                return false;
            // A null field stays null in the clone; Unity's own serializer, outside Odin, cannot
            // keep null for a field of a plain serializable class and gives the clone a new
            // default instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                return true;
            if (value is Object obj)
            {
                if (map.TryGetValue(obj, out object mapped))
                    result = mapped;
                return true;
            }
            // Objects already copied are reused, so two fields pointing at one plain object share
            // one copy across the whole clone; Unity's own serializer, outside Odin, gives each
            // field a separate copy.
            if (!value.GetType().IsValueType && map.TryGetValue(value, out object shared))
            {
                result = shared;
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), type.GetElementType(), map, odin, depth + 1, out object item))
                        copy.SetValue(item, i);
                result = copy;
            }
            else if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in list)
                    copy.Add(TryCopy(element, type.GetGenericArguments()[0], map, odin, depth + 1, out object item) ? item : null);
                result = copy;
            }
            else if (value is IDictionary dictionary)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    if (TryCopy(entry.Key, type.GetGenericArguments()[0], map, odin, depth + 1, out object key))
                        copy[key] = TryCopy(entry.Value, type.GetGenericArguments()[1], map, odin, depth + 1, out object item) ? item : null;
                result = copy;
            }
            else if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
                return true;
            else
            {
                object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                if (!type.IsValueType)
                    map[value] = copy;
                CopyFields(value, copy, map, odin, depth + 1);
                result = copy;
            }
            return true;
        }
    }
}
