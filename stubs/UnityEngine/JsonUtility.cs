// Stand-in for UnityEngine.JsonUtility: maps serialized fields to JSON by reflection, using System.Text.Json to read and write the text.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Follows Unity's rules: public fields and [SerializeField] fields are written (base class
    /// first, declaration order); properties, static, readonly, [NonSerialized], engine objects,
    /// delegates, dictionaries and other framework types are skipped. Enums are numbers; null
    /// strings, arrays and nested objects are written as "", [] and a default instance.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> FieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            var options = new JsonWriterOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                    WriteObject(writer, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json))
                return null;
            // Unity refuses types derived from MonoBehaviour or ScriptableObject and points to
            // FromJsonOverwrite; this stub builds an instance of any type, those included.
            object obj = Create(type);
            Populate(obj, ParseRoot(json), 0);
            return obj;
        }

        private static JsonElement ParseRoot(string json)
        {
            JsonElement root;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json.TrimStart('\uFEFF')))
                    root = doc.RootElement.Clone();
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (root.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("JSON parse error: the root must be an object.");
            return root;
        }

        // ---- type rules ----

        private static bool IsNumber(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double:
                    return !t.IsEnum;
                default:
                    return false;
            }
        }

        /// <summary>Element type of T[] or List&lt;T&gt;, otherwise null.</summary>
        private static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>A [Serializable] user class or struct, or a struct of the engine (Color, Vector3...).</summary>
        private static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsAbstract || t.IsInterface || t.IsArray || t.IsPointer
                || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t))
                return false;
            if (t.IsValueType && t.Namespace == "UnityEngine")
                return true;
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static bool IsSupported(Type t)
        {
            if (t == typeof(bool) || t == typeof(string) || t.IsEnum || IsNumber(t) || IsComposite(t))
                return true;
            Type element = ElementType(t);
            return element != null && ElementType(element) == null && IsSupported(element);
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            return FieldCache.GetOrAdd(type, t =>
            {
                bool engineStruct = t.IsValueType && t.Namespace == "UnityEngine";
                var chain = new List<Type>();
                for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                {
                    if (b.Namespace == "UnityEngine" && !engineStruct)
                        break; // engine base classes (MonoBehaviour...) hold nothing of the script's
                    chain.Insert(0, b);
                }
                return chain
                    .SelectMany(b => b.GetFields(DeclaredInstance).OrderBy(f => f.MetadataToken))
                    .Where(f => !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || (!engineStruct && f.IsDefined(typeof(SerializeField), false)))
                        && IsSupported(f.FieldType))
                    .ToArray();
            });
        }

        private static object Create(Type t)
        {
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (depth >= MaxDepth && IsDeep(f.FieldType))
                    continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        private static bool IsDeep(Type t)
        {
            return IsComposite(ElementType(t) ?? t);
        }

        private static void WriteValue(Utf8JsonWriter w, Type t, object value, int depth)
        {
            if (t == typeof(bool))
                w.WriteBooleanValue((bool)value);
            else if (t == typeof(string))
                w.WriteStringValue((string)value ?? "");
            else if (t == typeof(float))
                WriteDouble(w, (float)value, true);
            else if (t == typeof(double))
                WriteDouble(w, (double)value, false);
            else if (t == typeof(ulong) || (t.IsEnum && Enum.GetUnderlyingType(t) == typeof(ulong)))
                w.WriteNumberValue(Convert.ToUInt64(value, CultureInfo.InvariantCulture));
            else if (t.IsEnum || IsNumber(t))
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (ElementType(t) is Type element)
            {
                w.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                        WriteValue(w, element, item, depth);
                w.WriteEndArray();
            }
            else
                WriteObject(w, value ?? Create(t), depth + 1);
        }

        private static void WriteDouble(Utf8JsonWriter w, double d, bool single)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture)); // JSON has no literal for these
            else if (single)
                w.WriteNumberValue((float)d);
            else
                w.WriteNumberValue(d);
        }

        // ---- reading ----

        private static void Populate(object obj, JsonElement json, int depth)
        {
            FieldInfo[] fields = SerializedFields(obj.GetType());
            foreach (JsonProperty property in json.EnumerateObject())
            {
                FieldInfo f = Array.Find(fields, x => x.Name == property.Name);
                if (f == null || (depth >= MaxDepth && IsDeep(f.FieldType)))
                    continue;
                f.SetValue(obj, ReadValue(property.Value, f.FieldType, f.GetValue(obj), depth));
            }
        }

        /// <summary>Value for a field of type t from json; a token of the wrong kind keeps current.</summary>
        private static object ReadValue(JsonElement json, Type t, object current, int depth)
        {
            JsonValueKind kind = json.ValueKind;
            if (t == typeof(bool))
                return kind == JsonValueKind.True ? true : kind == JsonValueKind.False ? false : current;
            if (t == typeof(string))
                return kind == JsonValueKind.String ? json.GetString()
                    : kind == JsonValueKind.Null ? ""
                    : kind == JsonValueKind.Number ? json.GetRawText() : current;
            if (t.IsEnum)
            {
                object number = ReadNumber(json, Enum.GetUnderlyingType(t), null);
                return number == null ? current : Enum.ToObject(t, number);
            }
            if (IsNumber(t))
                return ReadNumber(json, t, current);
            if (ElementType(t) is Type element)
            {
                if (kind != JsonValueKind.Array && kind != JsonValueKind.Null)
                    return current;
                var items = new List<object>();
                if (kind == JsonValueKind.Array)
                    foreach (JsonElement item in json.EnumerateArray())
                        items.Add(ReadValue(item, element, DefaultElement(element), depth));
                IList result = t.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                {
                    if (t.IsArray)
                        result[i] = items[i];
                    else
                        result.Add(items[i]);
                }
                return result;
            }
            if (kind == JsonValueKind.Null)
                return Create(t);
            if (kind != JsonValueKind.Object)
                return current;
            object target = current ?? Create(t);
            Populate(target, json, depth + 1);
            return target;
        }

        private static object DefaultElement(Type t)
        {
            if (t == typeof(string))
                return "";
            return t.IsValueType || IsComposite(t) ? Create(t) : null;
        }

        private static object ReadNumber(JsonElement json, Type t, object current)
        {
            try
            {
                if (json.ValueKind == JsonValueKind.String && (t == typeof(float) || t == typeof(double)))
                {
                    double parsed = double.Parse(json.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    return t == typeof(float) ? (object)(float)parsed : parsed;
                }
                if (json.ValueKind != JsonValueKind.Number)
                    return current;
                if (t == typeof(float))
                    return (float)json.GetDouble();
                if (t == typeof(double))
                    return json.GetDouble();
                if (json.TryGetInt64(out long whole))
                    return Convert.ChangeType(whole, t, CultureInfo.InvariantCulture);
                if (json.TryGetUInt64(out ulong big))
                    return Convert.ChangeType(big, t, CultureInfo.InvariantCulture);
                return Convert.ChangeType(Math.Truncate(json.GetDouble()), t, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is OverflowException || e is FormatException)
            {
                return current;
            }
        }
    }
}
