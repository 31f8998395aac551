// Stand-in for Unity's serializer and JsonUtility: which fields are serialized, filling null
// serialized fields, copying fields on Instantiate and reading/writing JSON with the same rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldsCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object Skip = new object();

        internal static FieldInfo[] Fields(Type type)
        {
            if (!fieldsCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly;
                        if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldsCache[type] = fields;
            }
            return fields;
        }

        static bool IsList(Type t)
        {
            return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        /// <summary>A new array or List of type t holding the count items given.</summary>
        static IList NewList(Type t, int count, Func<int, object> item)
        {
            IList list = t.IsArray ? Array.CreateInstance(t.GetElementType(), count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < count; i++)
            {
                if (t.IsArray)
                {
                    list[i] = item(i);
                }
                else
                {
                    list.Add(item(i));
                }
            }
            return list;
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static object Create(Type t)
        {
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Gives every null UnityEvent, list, array or [Serializable] field a new empty value.</summary>
        internal static void FillNullFields(object obj, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (var f in Fields(obj.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(obj) == null && (typeof(UnityEventBase).IsAssignableFrom(t) || IsList(t) || IsPlainSerializable(t)) && !t.IsAbstract)
                {
                    var value = Create(t);
                    f.SetValue(obj, value);
                    if (IsPlainSerializable(t))
                    {
                        FillNullFields(value, depth + 1);
                    }
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var value = Copy(f.GetValue(from), map);
                if (value != Skip)
                {
                    f.SetValue(to, value);
                }
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            var t = value.GetType();
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            if (value is UnityEventBase)
            {
                return Activator.CreateInstance(t, true);
            }
            if (t.IsValueType || value is string)
            {
                return value;
            }
            if (IsList(t))
            {
                var source = (IList)value;
                return NewList(t, source.Count, i =>
                {
                    var item = Copy(source[i], map);
                    return item == Skip ? null : item;
                });
            }
            if (IsPlainSerializable(t))
            {
                var copy = Create(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return Skip;
        }

        /// <summary>
        /// Object references are written as null in this stub, unlike Unity's JsonUtility, which
        /// records their instance ID.
        /// </summary>
        internal static JsonNode ToNode(object value)
        {
            // A null field of a [Serializable] class is written as null here. Unity has no null
            // for such classes and writes an object with default values.
            if (value == null || value is Object || value is UnityEventBase)
            {
                return null;
            }
            var t = value.GetType();
            if (t.IsEnum)
            {
                return JsonValue.Create(Convert.ToInt64(value));
            }
            if (value is string || t.IsPrimitive)
            {
                return JsonSerializer.SerializeToNode(value, t);
            }
            if (IsList(t))
            {
                var array = new JsonArray();
                foreach (var item in (IList)value)
                {
                    array.Add(ToNode(item));
                }
                return array;
            }
            // Any other object is written field by field, whether or not its class is
            // [Serializable]. Unity leaves out fields of classes that lack the attribute.
            var obj = new JsonObject();
            foreach (var f in Fields(t))
            {
                obj[f.Name] = ToNode(f.GetValue(value));
            }
            return obj;
        }

        internal static object FromNode(JsonNode node, Type t, object existing)
        {
            if (node == null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (node is JsonValue v)
            {
                var e = v.GetValue<JsonElement>();
                if (t.IsEnum)
                {
                    return Enum.ToObject(t, e.GetInt64());
                }
                if (t == typeof(string))
                {
                    return e.GetString();
                }
                if (t == typeof(bool))
                {
                    return e.GetBoolean();
                }
                if (t == typeof(long))
                {
                    return e.GetInt64();
                }
                return Convert.ChangeType(e.GetDouble(), t);
            }
            if (node is JsonArray array)
            {
                return NewList(t, array.Count, i => FromNode(array[i], ElementType(t), null));
            }
            var target = existing ?? Create(t);
            Overwrite((JsonObject)node, target);
            return target;
        }

        internal static void Overwrite(JsonObject obj, object target)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (obj.TryGetPropertyValue(f.Name, out var child) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    var current = f.GetValue(target);
                    f.SetValue(target, FromNode(child, f.FieldType, f.FieldType.IsValueType || IsList(f.FieldType) ? null : current));
                }
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return Serializer.ToNode(obj)?.ToJsonString() ?? "{}";
        }

        /// <summary>
        /// This stub builds any T, MonoBehaviour and ScriptableObject included. Unity's FromJson
        /// throws for those types and needs FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return (T)Serializer.FromNode(JsonNode.Parse(json), typeof(T), null);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Serializer.Overwrite((JsonObject)JsonNode.Parse(json), objectToOverwrite);
        }
    }
}
