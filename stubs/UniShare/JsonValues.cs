// Stand-in for UniShare.Json (JsonFx-style): the shared conversion between JSON and .NET values, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UniShare.Json
{
    internal static class JsonValues
    {
        private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        internal static object Parse(string text, Type type)
        {
            if (text == null || text.Trim().Length == 0)
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(text, ReadOptions))
            {
                return ToType(doc.RootElement, type);
            }
        }

        /// <summary>Untyped form: Dictionary&lt;string,object&gt;, object[], int/long/double, string, bool, null.</summary>
        internal static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = ToObject(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> items = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        items.Add(ToObject(item));
                    }
                    return items.ToArray();
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.TryGetInt32(out i))
                    {
                        return i;
                    }
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        internal static object ToType(JsonElement e, Type type)
        {
            if (type == typeof(object))
            {
                return ToObject(e);
            }
            Type nullable = Nullable.GetUnderlyingType(type);
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
            {
                return type.IsValueType && nullable == null ? Activator.CreateInstance(type) : null;
            }
            if (nullable != null)
            {
                type = nullable;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number)
                {
                    return Enum.ToObject(type, e.GetInt64());
                }
                return Enum.Parse(type, e.GetString(), true);
            }
            if (type == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
                {
                    return e.GetBoolean();
                }
                string s = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return ToNumber(e, type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                List<object> values = ReadArray(e, element);
                Array array = Array.CreateInstance(element, values.Count);
                for (int i = 0; i < values.Count; i++)
                {
                    array.SetValue(values[i], i);
                }
                return array;
            }
            Type[] dictArgs = GenericArgs(type, typeof(IDictionary<,>));
            if (dictArgs != null || typeof(IDictionary).IsAssignableFrom(type))
            {
                return ReadDictionary(e, type, dictArgs);
            }
            Type[] listArgs = GenericArgs(type, typeof(IEnumerable<>));
            if (listArgs != null)
            {
                return ReadList(e, type, listArgs[0]);
            }
            if (e.ValueKind != JsonValueKind.Object || type.IsAbstract)
            {
                return ToObject(e);
            }
            return ReadMembers(e, type);
        }

        private static object ToNumber(JsonElement e, Type type)
        {
            string text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
            {
                text = e.GetBoolean() ? "1" : "0";
            }
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
            {
                return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            long whole;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
            {
                return Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }

        private static Type[] GenericArgs(Type type, Type open)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == open)
            {
                return type.GetGenericArguments();
            }
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == open)
                {
                    return i.GetGenericArguments();
                }
            }
            return null;
        }

        private static List<object> ReadArray(JsonElement e, Type element)
        {
            if (e.ValueKind != JsonValueKind.Array)
            {
                throw new InvalidCastException("JSON " + e.ValueKind + " where an array of " + element.Name + " was expected");
            }
            List<object> values = new List<object>();
            foreach (JsonElement item in e.EnumerateArray())
            {
                values.Add(ToType(item, element));
            }
            return values;
        }

        private static object ReadList(JsonElement e, Type type, Type element)
        {
            List<object> values = ReadArray(e, element);
            Type concrete = type.IsInterface || type.IsAbstract ? typeof(List<>).MakeGenericType(element) : type;
            object list = Activator.CreateInstance(concrete);
            MethodInfo add = concrete.GetMethod("Add", new Type[] { element }) ?? concrete.GetMethod("Enqueue", new Type[] { element }) ?? concrete.GetMethod("Push", new Type[] { element });
            foreach (object value in values)
            {
                add.Invoke(list, new object[] { value });
            }
            return list;
        }

        private static object ReadDictionary(JsonElement e, Type type, Type[] args)
        {
            if (e.ValueKind != JsonValueKind.Object)
            {
                throw new InvalidCastException("JSON " + e.ValueKind + " where an object for " + type.Name + " was expected");
            }
            Type keyType = args != null ? args[0] : typeof(string);
            Type valueType = args != null ? args[1] : typeof(object);
            Type concrete = type;
            if (type.IsInterface || type.IsAbstract)
            {
                concrete = args != null ? typeof(Dictionary<,>).MakeGenericType(args) : typeof(Hashtable);
            }
            IDictionary dict = (IDictionary)Activator.CreateInstance(concrete);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                object key = p.Name;
                if (keyType.IsEnum)
                {
                    key = Enum.Parse(keyType, p.Name, true);
                }
                else if (keyType != typeof(string) && keyType != typeof(object))
                {
                    key = Convert.ChangeType(p.Name, keyType, CultureInfo.InvariantCulture);
                }
                dict[key] = ToType(p.Value, valueType);
            }
            return dict;
        }

        private static object ReadMembers(JsonElement e, Type type)
        {
            object target = Activator.CreateInstance(type, true);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo field = FindMember(type.GetFields(BindingFlags.Public | BindingFlags.Instance), p.Name) as FieldInfo;
                if (field != null && !field.IsInitOnly)
                {
                    field.SetValue(target, ToType(p.Value, field.FieldType));
                    continue;
                }
                PropertyInfo property = FindMember(type.GetProperties(BindingFlags.Public | BindingFlags.Instance), p.Name) as PropertyInfo;
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(target, ToType(p.Value, property.PropertyType));
                }
            }
            return target;
        }

        private static MemberInfo FindMember(MemberInfo[] members, string name)
        {
            foreach (MemberInfo m in members)
            {
                if (m.Name == name)
                {
                    return m;
                }
            }
            foreach (MemberInfo m in members)
            {
                if (string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return m;
                }
            }
            return null;
        }

        internal static string Write(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteValue(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal static void WriteValue(Utf8JsonWriter w, object value)
        {
            if (value == null)
            {
                w.WriteNullValue();
                return;
            }
            Type type = value.GetType();
            if (value is string || value is char || type.IsEnum)
            {
                w.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (value is float || value is double)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    w.WriteNullValue();
                }
                else if (value is float)
                {
                    w.WriteNumberValue((float)value);
                }
                else
                {
                    w.WriteNumberValue(d);
                }
            }
            else if (value is decimal)
            {
                w.WriteNumberValue((decimal)value);
            }
            else if (value is ulong)
            {
                w.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                w.WriteStringValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    WriteValue(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    WriteValue(w, item);
                }
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    w.WritePropertyName(field.Name);
                    WriteValue(w, field.GetValue(value));
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                        && property.GetGetMethod() != null && property.GetSetMethod() != null)
                    {
                        w.WritePropertyName(property.Name);
                        WriteValue(w, property.GetValue(value));
                    }
                }
                w.WriteEndObject();
            }
        }
    }
}
