// Stand-in of Unity's inspector/serialization attributes, ISerializationCallbackReceiver and JsonUtility, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        /// <summary>
        /// Only this constructor is given. Unity also has a parameterless SpaceAttribute() with a
        /// default height of 8, so code written against Unity that uses [Space] with no argument
        /// does not compile against this stub.
        /// </summary>
        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// Only the single-type constructor and m_Type0 are given. Unity also has constructors
        /// taking two or three types, stored in m_Type1 and m_Type2.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                NewLine = "\n",
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    Type type = obj.GetType();
                    if (IsLeaf(type) || type.IsArray || IsList(type))
                    {
                        writer.WriteStartObject();
                        writer.WriteEndObject();
                    }
                    else
                    {
                        WriteObject(writer, obj, 0);
                    }
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            Type type = typeof(T);
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                object obj = Create(type);
                ReadObject(doc.RootElement, obj, 0);
                return (T)obj;
            }
        }

        static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            if (obj is ISerializationCallbackReceiver receiver)
            {
                receiver.OnBeforeSerialize();
            }
            writer.WriteStartObject();
            foreach (FieldInfo field in Fields(obj.GetType()))
            {
                if (IsSerialized(field.FieldType, depth))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.FieldType, field.GetValue(obj), depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                if (double.IsFinite(d))
                {
                    string text = type == typeof(float) ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
                    writer.WriteRawValue(text.Contains('.') || text.Contains('E') ? text : text + ".0");
                }
                else
                {
                    writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive || type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || IsList(type))
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, ElementType(type), item, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? Create(type), depth);
            }
        }

        static void ReadObject(JsonElement json, object obj, int depth)
        {
            foreach (FieldInfo field in Fields(obj.GetType()))
            {
                if (IsSerialized(field.FieldType, depth) && json.TryGetProperty(field.Name, out JsonElement value))
                {
                    field.SetValue(obj, ReadValue(value, field.FieldType, field.GetValue(obj), depth + 1));
                }
            }
            if (obj is ISerializationCallbackReceiver receiver)
            {
                receiver.OnAfterDeserialize();
            }
        }

        static object ReadValue(JsonElement json, Type type, object current, int depth)
        {
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : current;
            }
            if (type == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False ? json.GetBoolean() : current;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (json.ValueKind != JsonValueKind.Number && json.ValueKind != JsonValueKind.String)
                {
                    return current;
                }
                string text = json.ToString();
                try
                {
                    if (type == typeof(float))
                    {
                        return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    if (type == typeof(double))
                    {
                        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    decimal number = decimal.Truncate(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
                    if (type.IsEnum)
                    {
                        return Enum.ToObject(type, (long)number);
                    }
                    if (type == typeof(char))
                    {
                        return (char)number;
                    }
                    return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    return current;
                }
            }
            if (type.IsArray || IsList(type))
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return current;
                }
                Type elementType = ElementType(type);
                IList list = type.IsArray ? Array.CreateInstance(elementType, json.GetArrayLength()) : (IList)Activator.CreateInstance(type);
                int i = 0;
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object element = ReadValue(item, elementType, IsLeaf(elementType) ? Create(elementType) : null, depth);
                    if (type.IsArray)
                    {
                        list[i++] = element;
                    }
                    else
                    {
                        list.Add(element);
                    }
                }
                return list;
            }
            if (json.ValueKind != JsonValueKind.Object)
            {
                return current;
            }
            object obj = current ?? Create(type);
            ReadObject(json, obj, depth);
            return obj;
        }

        static List<FieldInfo> Fields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && (t == type || !IsForeign(t)); t = t.BaseType)
            {
                int at = 0;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        fields.Insert(at++, field);
                    }
                }
            }
            return fields;
        }

        static bool IsSerialized(Type type, int depth)
        {
            Type element = ElementType(type);
            return IsLeaf(element) || (depth < MaxDepth && IsComposite(element));
        }

        static bool IsLeaf(Type type)
        {
            return type.IsEnum || type == typeof(string) || (type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr));
        }

        static bool IsComposite(Type type)
        {
            if (type.IsAbstract || (IsForeign(type) && type.Namespace != "UnityEngine") || typeof(Delegate).IsAssignableFrom(type) || typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
        }

        static bool IsForeign(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns == "UnityEngine" || ns == "System" || ns.StartsWith("System.");
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : type;
            }
            return IsList(type) ? type.GetGenericArguments()[0] : type;
        }

        static object Create(Type type)
        {
            if (type == typeof(string))
            {
                return "";
            }
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
